using System;
using System.Configuration;

namespace Veltatec.Api.Shared.Utils
{
    /// <summary>
    /// Points the vendor API base addresses at another host: the app setting (or environment
    /// variable) VeltatecApiHost, e.g. "http://127.0.0.1:8085", replaces scheme, host and port of
    /// every base address and keeps its path. Without the setting the fixed addresses stand.
    /// </summary>
    public static class ApiUrlUtils
    {
        public const string HOST_SETTING = "VeltatecApiHost";

        public static string Resolve(string urlBase)
        {
            var host = ConfigurationManager.AppSettings[HOST_SETTING] ?? Environment.GetEnvironmentVariable(HOST_SETTING);
            if (string.IsNullOrEmpty(host))
                return urlBase;

            return host.TrimEnd('/') + new Uri(urlBase).AbsolutePath;
        }
    }
}
