/*
 * MVC authentication filter. It marks the request unauthorized when the session has no logged-in
 * user or the lookup throws. The challenge step then turns that outcome into a redirect to
 * Sistema/FrmLogin.aspx through the Default route.
 */
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.UI.Utils;
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Filters;
using System.Web.Routing;

namespace PelnoDex.Web.MVC.Filters
{
    public class AuthenticationFilterAttribute
                        : FilterAttribute, IAuthenticationFilter
    {
        void IAuthenticationFilter.OnAuthentication(AuthenticationContext context)
        {
            try
            {
                var usuario = PageUtils.GetUsuarioLogado(HttpContext.Current.Session);

                // Only a null user is rejected here; any user object passes, whatever its id.
                if (usuario == null)
                {
                    context.Result = new HttpUnauthorizedResult();
                }
            }
            catch
            {
                context.Result = new HttpUnauthorizedResult();
            }
        }

        void IAuthenticationFilter.OnAuthenticationChallenge(AuthenticationChallengeContext context)
        {
            // An unauthorized or absent result becomes the login redirect; any other result passes
            // through unchanged.
            if (context.Result == null || context.Result is HttpUnauthorizedResult)
            {
                context.Result = new RedirectToRouteResult(
                    "Default", new RouteValueDictionary
                {
                    { "controller", "Sistema" },
                    { "action", "FrmLogin.aspx" }
                });
            }
        }
    }
}
