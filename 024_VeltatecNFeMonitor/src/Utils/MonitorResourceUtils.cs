/*
 * Reads resources embedded in the executing assembly, such as the embedded App.config file.
 */
using System;
using System.IO;
using System.Reflection;

namespace Veltatec.NFe.Monitor.Utils
{
    internal static class MonitorResourceUtils
    {
        /// <summary>
        /// The resource name is the assembly name plus the given name. A missing resource throws
        /// InvalidOperationException instead of returning null.
        /// </summary>
        private static Stream GetResourceStream(string name)
        {
            var assemblyExecuting = Assembly.GetExecutingAssembly();
            var resourceName = $"{assemblyExecuting.GetName().Name}.{name}";
            var resourceStream = assemblyExecuting.GetManifestResourceStream(resourceName);
            return resourceStream ?? throw new InvalidOperationException($"Recurso '{name}' não encontrado.");
        }

        public static Stream GetConfigurationFile()
        {
            return GetResourceStream($"Resources.Config.App.config");
        }
    }
}
