/*
 * Wraps log4net. It gets loggers by type or by a method's declaring type, and it loads
 * configuration from log4net.config in the application root. The log helpers do nothing when the
 * logger is null.
 */
using System;
using System.IO;
using System.Reflection;
using System.Web.Hosting;
using Veltatec.Base.Utils;
using log4net;
using log4net.Config;

namespace PelnoDex.PDV.Web.Utils
{
    public static class LoggerUtils
    {
        /// <summary>
        /// Uses DeclaringType, so every method of the same class shares that class's logger.
        /// </summary>
        public static ILog GetLogger(MethodBase methodBase)
        {
            return LoggerUtils.GetLogger(methodBase.DeclaringType);
        }

        public static ILog GetLogger(Type type)
        {
            return LogManager.GetLogger(type);
        }

        /// <summary>
        /// The empty catch swallows any error here, for example Path.Combine throwing when MapPath
        /// returns null outside a hosted application.
        /// </summary>
        public static void ConfigureLogger()
        {
            try
            {
                var fileInfo = new FileInfo(GetLogFileName());
                XmlConfigurator.Configure(LogManager.GetRepository(Assembly.GetAssembly(typeof(LogManager))), fileInfo);
            }
            catch { }
        }

        public static string GetLogFileName()
        {
            return Path.Combine(HostingEnvironment.MapPath("~"), "log4net.config");
        }

        public static void LogWarn(ILog logger, string message)
        {
            if (logger == null) return;
            logger.Warn(message);
        }

        public static void LogError(ILog logger, string message)
        {
            if (logger == null) return;
            logger.Error(message);
        }

        public static void LogError(ILog logger, string message, Exception ex)
        {
            // Only the exception's message is appended after one newline; its type and stack trace
            // are not logged.
            var newMessage = message + StringUtils.NewLine(1) + ex.Message;            
            if (logger == null) return;
            logger.Error(newMessage);
        }
    }
}
