/*
 * Starts the web application once per app domain. Logging is configured first so that later steps
 * can log. MVC, dependency injection, Web API, filters and routes are wired next, and all
 * databases are set up last. Failures during startup and unhandled request errors are caught and
 * written through a lazily created logger instead of being rethrown, so a failed step leaves the
 * application running with only part of its setup. The other lifecycle handlers are empty.
 */
using System;
using System.Reflection;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;
using log4net;
using PelnoDex.PDV.Web.Helpers;
using PelnoDex.PDV.Web.Utils;

namespace PelnoDex.PDV.Web
{
    public class Global : HttpApplication
    {
        #region Private Properties

        private static ILog _logger;

        #endregion

        protected void Application_Start(object sender, EventArgs e)
        {
            // Must run first, because every LogError call below depends on logging already being
            // configured.
            ConfigureLogger();

            InitMvc();
            // Runs after InitMvc, and any exception is logged and swallowed. BaseApiController's
            // static constructor calls the same helper again.
            ConfigureAllDatabases();
        }

        protected void Session_Start(object sender, EventArgs e)
        {

        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {

        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {

        }

        protected void Application_Error(object sender, EventArgs e)
        {
            // Only logs the error. Server.ClearError is not called, so ASP.NET's normal error
            // handling still runs afterwards.
            try
            {
                Exception exception = Server.GetLastError();

                if (exception != null)
                {
                    LogError(MethodBase.GetCurrentMethod(), exception);
                }
            }
            catch (Exception ex)
            {
                LogError(MethodBase.GetCurrentMethod(), ex);
            }
        }

        protected void Session_End(object sender, EventArgs e)
        {

        }

        protected void Application_End(object sender, EventArgs e)
        {

        }

        #region Private Static Methods

        private static ILog GetLogger()
        {
            // The logger is created on the first call and cached in the static field. It is named
            // from GetLogger itself, not from the method that failed.
            return _logger ?? (_logger = LoggerUtils.GetLogger(MethodBase.GetCurrentMethod()));
        }

        private static void ConfigureLogger() =>
            LoggerUtils.ConfigureLogger();

        private static void ConfigureAllDatabases()
        {
            try
            {
                DatabaseHelper.ConfigureAllDatabases();
            }
            catch (Exception ex)
            {
                LogError(MethodBase.GetCurrentMethod(), ex);
            }
        }

        private static void InitMvc()
        {
            try
            {
                // A throw at any step skips the steps after it. For example, a failure in
                // UnityConfig leaves Web API, filters and routes unregistered.
                AreaRegistration.RegisterAllAreas();

                UnityConfig.RegisterComponents();

                GlobalConfiguration.Configure(WebApiConfig.Register);

                FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
                RouteConfig.RegisterRoutes(RouteTable.Routes);
            }
            catch (Exception ex)
            {
                LogError(MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// The message holds only the method name, the exception type name and the message, e.g.
        /// "Metodo: InitMvc - Tipo: InvalidOperationException - Ex: ...". Stack traces and inner
        /// exceptions are not logged.
        /// </summary>
        private static void LogError(MethodBase method, Exception ex) =>
            LoggerUtils.LogError(GetLogger(), "Metodo: " + method.Name + " - Tipo: " + ex.GetType().Name + " - Ex: " + ex.Message);

        #endregion
    }
}
