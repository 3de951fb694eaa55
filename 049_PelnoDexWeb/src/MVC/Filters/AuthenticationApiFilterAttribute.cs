/*
 * Web API authorization filter that answers 401 when the session's logged-in user is missing or
 * has id 0, or when the lookup throws.
 */
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.UI.Utils;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http.Filters;
using System.Web.Mvc;

namespace PelnoDex.Web.MVC.Filters
{
    public class AuthenticationApiFilterAttribute : AuthorizationFilterAttribute
    {
        public override void OnAuthorization(System.Web.Http.Controllers.HttpActionContext actionContext)
        {
            try
            {
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(HttpContext.Current.Session);

                // With no user in the session the lookup gives a bare user of id 0 (see PageUtils.TryGetUsuarioLogadoId).
                if ((usuario?.Id ?? 0) == 0)
                {
                    actionContext.Response = new HttpResponseMessage(HttpStatusCode.Unauthorized);
                }
            }
            catch
            {
                actionContext.Response = new HttpResponseMessage(HttpStatusCode.Unauthorized);
            }
            finally 
            {
                // Runs in finally, so the base handling happens whether the lookup succeeded or
                // failed; a Response set above stops the action from running.
                base.OnAuthorization(actionContext);
            }
        }
    }
}
