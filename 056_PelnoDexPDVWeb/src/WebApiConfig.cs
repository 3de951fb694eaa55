/*
 * Makes Web API use JSON only, and route by attribute first and then by the
 * api/controller/action/id convention.
 */
using System.Net.Http.Formatting;
using System.Web.Http;

namespace PelnoDex.PDV.Web
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Limpa os formatadores, deixa apenas o JSON.
            config.Formatters.Clear();
            config.Formatters.Insert(0, new JsonMediaTypeFormatter());

            // Web API rotas
            config.MapHttpAttributeRoutes();

            // Because the action is part of the template, conventional routes pick actions by name
            // and not by HTTP verb alone. The id segment is optional.
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{action}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
        }
    }
}
