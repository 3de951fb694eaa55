/*
 * Creates log4net loggers named after a type and loads the log4net configuration file kept beside
 * the executable.
 */
using Veltatec.Common.Utils;
using log4net;
using System;
using System.IO;
using System.Reflection;

namespace Veltatec.NFe.Monitor.Utils
{
    internal static class LoggerUtils
    {
        public static ILog GetLogger(MethodBase methodBase)
        {
            // The logger is named after the method's declaring type, not the method.
            return GetLogger(methodBase.DeclaringType);
        }

        /// <summary>
        /// Uses the runtime type of the instance, which can be a subclass of T.
        /// </summary>
        public static ILog GetLogger<T>(this T t) where T : class
        {
            return LogManager.GetLogger(t.GetType());
        }

        public static ILog GetLogger(Type type)
        {
            return LogManager.GetLogger(type);
        }

        public static void ConfigureLogger()
        {
            try
            {
                var logFileNameFileInfo = new FileInfo(GetLogFileName());
                log4net.Config.XmlConfigurator.Configure(LogManager.GetRepository(Assembly.GetAssembly(typeof(LogManager))),
                    logFileNameFileInfo);
            }
            catch (Exception ex)
            {
                // Failures go to the trace output and are not rethrown, so startup continues with
                // log4net unconfigured.
                LogUtils.TracerWriteLine(MethodInfo.GetCurrentMethod(), "Falha ao configurar Log4Net: " + ex.Message);
            }
        }

        public static string GetLogFileName()
        {
            // Resolved from the assembly location, not the current directory.
            string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return Path.Combine(folder, "log4net.config");
        }
    }
}
