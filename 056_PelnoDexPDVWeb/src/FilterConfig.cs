/*
 * Applies HandleErrorAttribute to every MVC action, so unhandled exceptions render the Error view
 * when custom errors are enabled.
 */
using System.Web.Mvc;

namespace PelnoDex.PDV.Web
{
    public static class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
    }
}
