/*
 * Wraps log4net: loggers are fetched per type or per a method's declaring type, configuration is
 * read from log4net.config at the web application's root, and the extension methods do nothing
 * when given a null logger.
 */
using log4net;
using System;
using System.IO;
using System.Reflection;
using System.Web.Hosting;

namespace PelnoDex.Web.Util
{
    public static class LoggerUtils
    {
        public static ILog GetLogger(System.Reflection.MethodBase methodBase)
        {
            return GetLogger(methodBase.DeclaringType);
        }
        public static ILog GetLogger(Type type)
        {
            return LogManager.GetLogger(type);
        }
        public static void ConfigureLogger()
        {
            try
            {
                var fi = new FileInfo(GetLogFileName());
                // Any error while configuring is ignored, so a missing or bad file leaves log4net
                // without this configuration and does not stop the caller.
                log4net.Config.XmlConfigurator.Configure(LogManager.GetRepository(Assembly.GetAssembly(typeof(LogManager))), fi);
            }
            catch { }
        }
        public static string GetLogFileName()
        {
            // Relies on the ASP.NET hosting environment to map "~" to the application's physical
            // root.
            return Path.Combine(HostingEnvironment.MapPath("~"), "log4net.config");
        }
        public static void LogWarn(this ILog logger, string message)
        {
            if (logger == null) return;
            logger.Warn(message);
        }
        public static void LogError(this ILog logger, string message)
        {
            if (logger == null) return;
            logger.Error(message);
        }
        public static void LogError(this ILog logger, string message, Exception ex)
        {
            // Joins the message and the exception's Message with StringUtils.NewLine, so only the
            // message text is logged, not the stack trace.
            var msg = $"{message}{Veltatec.Base.Utils.StringUtils.NewLine()}{ex.Message}";
            if (logger == null) return;
            logger.Error(msg);
        }
    }
}
