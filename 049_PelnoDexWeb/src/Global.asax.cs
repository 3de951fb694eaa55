using System;
using System.Data.Common;
using System.Web;
using System.Web.Http;
using System.Web.Http.WebHost;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using MySql.Data.MySqlClient;
using PelnoDex.Business.Preferencias;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.Logger;
using PelnoDex.Web.Recursos;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using PelnoDex.Web.Util.Services.Pessoa;
using Veltatec.Data;
using Veltatec.Data.Framework.Enum;

namespace PelnoDex.Web
{
    /// <summary>
    /// The ERP site: at start it connects the entities to the database of config.json, loads the
    /// companies, users and their modules, registers the Web API and MVC routes and starts the
    /// automatic services.
    /// </summary>
    public class Global : HttpApplication
    {
        /// <summary>
        /// The release of the site, carried by the names of its versioned scripts and styles.
        /// </summary>
        public const string VERSAO = "1.2025.11.1";

        /// <summary>
        /// Who uses a database connection (user and host of the current request).
        /// </summary>
        public static string GetDbConnectionIdentity()
        {
            return PageUtils.GetDbConnectionIdentity(typeof(Global).Assembly);
        }

        protected void Application_Start(object sender, EventArgs e)
        {
            DbProviderFactory dbProviderFactory = DbConfigUtils.DataBaseDialectEnum == DatabaseTypeEnum.MySql
                ? (DbProviderFactory)MySqlClientFactory.Instance
                : System.Data.SqlClient.SqlClientFactory.Instance;
            var configuration = EntityManagerHelper.AddConfiguration("PelnoDex", typeof(PelnoDexEntity).Assembly,
                DbConfigUtils.ServerName, DbConfigUtils.DataBaseName, DbConfigUtils.DataBaseDialectEnum, dbProviderFactory,
                DbConfigUtils.User, DbConfigUtils.Password);
            configuration.GetDbConnectionIdentity = GetDbConnectionIdentity;
            EntityManagerHelper.SetCurrentConfiguration("PelnoDex");

            PreferenciaBusiness.InitParametros();
            try
            {
                Repository.Init();
            }
            catch (Exception ex)
            {
                // A company whose contract can't be read stops the modules of the companies after it;
                // the site still starts, and its main page refuses them (the licence check).
                new FileLogWriter("~/Logs", "/LogGlobal.log").WriteError(ex.ToString());
            }

            ConfigBI.Init(DbConfigUtils.AnalysisServerName, DbConfigUtils.AnalysisServerCatalog);
            ReportUtils.Init(Server);
            PessoaServiceUtils.Init();

            GlobalConfiguration.Configure(config =>
            {
                config.MapHttpAttributeRoutes();
                config.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{action}/{id}", new { id = RouteParameter.Optional });
            });
            // The api/ controllers read the logged user and company from the session.
            ((Route)RouteTable.Routes["DefaultApi"]).RouteHandler = new SessaoRouteHandler();
            RouteTable.Routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            RouteTable.Routes.MapMvcAttributeRoutes();
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}",
                new { controller = "Home", action = "Index", id = UrlParameter.Optional });

            VeltatecServiceManager.InitServices();
        }
    }

    /// <summary>
    /// The Web API route's handler, asking ASP.NET for the session.
    /// </summary>
    public class SessaoRouteHandler : IRouteHandler
    {
        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            return new SessaoControllerHandler(requestContext.RouteData);
        }

        private class SessaoControllerHandler : HttpControllerHandler, IRequiresSessionState
        {
            public SessaoControllerHandler(RouteData routeData) : base(routeData)
            {
            }
        }
    }
}
