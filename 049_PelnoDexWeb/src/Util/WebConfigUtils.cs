/*
 * Exposes typed appSettings values, each read again from configuration every time its property is
 * used.
 */
using System;
using System.Configuration;

namespace PelnoDex.Web.Util
{
    internal static class WebConfigUtils
    {
        /// <summary>
        /// Only the exact lower-case "true" counts, so "True" or a missing key gives false.
        /// </summary>
        public static bool IsDebug => GetAppSetting("IsDebug") == "true";

        public static string LiberacaoServiceURL => GetAppSetting("LiberacaoServiceURL");

        public static string AtualizarNcmServiceURL => GetAppSetting("AtualizarNcmServiceURL");

        public static string AtualizarCestServiceURL => GetAppSetting("AtualizarCestServiceURL");

        public static string PessoaServiceURL => GetAppSetting("PessoaServiceURL");

        /// <summary>
        /// A missing key yields 0, because Convert.ToInt32 of null returns 0; a value that is not
        /// numeric throws FormatException.
        /// </summary>
        public static int SessionTimeOut => Convert.ToInt32(GetAppSetting("SessionTimeOut"));

        private static string GetAppSetting(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
