/*
 * MVC action filter whose before-action and after-action hooks have empty bodies, so applying it
 * leaves the request unchanged.
 */
using Kendo.Mvc.UI;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using System.Web;
using System.Web.Mvc;

namespace PelnoDex.Web.MVC.Filters
{
    public class GridFilterAttribute : FilterAttribute, IActionFilter
    {
        public void OnActionExecuting(ActionExecutingContext filterContext)
        {
        }

        public void OnActionExecuted(ActionExecutedContext filterContext)
        {
        }
    }
}
