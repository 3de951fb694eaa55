/*
 * Before an action of a BaseAuthenticatedApiController runs, this filter sets HttpContext.Current
 * to the context that the controller captured in its constructor. It does this only when
 * HttpContext.Current is null at that point.
 */
using System.Web.Http.Controllers;

namespace PelnoDex.Web.MVC.Controllers
{
    using System.Web.Http.Filters;
    using System.Web;

    public class HttpContextProviderAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            if (actionContext.ControllerContext.Controller is BaseAuthenticatedApiController)
            {
                var hameController = actionContext.ControllerContext.Controller as BaseAuthenticatedApiController;

                if (HttpContext.Current == null)
                {
                    HttpContext.Current = hameController.HttpContextCurrent;
                }
            }
        }
    }
}
