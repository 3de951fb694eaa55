/*
 * Sets up MVC routing. The empty root URL and any path through .ashx, .aspx, .asmx or .axd are
 * ignored and left to their handlers. Attribute routes are mapped next, and everything else falls
 * to controller/action/id, with Home/Index as the default.
 */
using System.Web.Mvc;
using System.Web.Routing;

namespace PelnoDex.PDV.Web
{
    public static class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("");
            // The optional "(/.*)?" also matches paths that continue after the extension, e.g.
            // "svc/Report.ashx/extra".
            routes.IgnoreRoute("{*allashx}", new { allashx = @".*\.ashx(/.*)?" });
            routes.IgnoreRoute("{*allaspx}", new { allaspx = @".*\.aspx(/.*)?" });
            routes.IgnoreRoute("{*allasmx}", new { allasmx = @".*\.asmx(/.*)?" });
            routes.IgnoreRoute("{*allaxd}", new { allaxd = @".*\.axd(/.*)?" });

            routes.MapMvcAttributeRoutes();

            routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Home", action = "Index", id = UrlParameter.Optional });
        }
    }
}
