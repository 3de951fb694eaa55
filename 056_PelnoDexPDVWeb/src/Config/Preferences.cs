/*
 * Exposes configuration values as static properties, each read through ConfigJson.GetInstance with
 * the site's root physical path from MapPath("~"). Every access therefore needs the ASP.NET
 * hosting environment. ApplicationType is parsed from its configured text into the enum, with
 * Unknown as the fallback.
 */
using Veltatec.Data;
using Veltatec.Integrator.Lib.Enums;
using System;

namespace PelnoDex.PDV.Web.Config
{
    public static class Preferences
    {
        public static string ServerName => GetInstance().ServerName;

        public static string DatabaseName => GetInstance().DataBaseName;

        public static string Username => GetInstance().Username;

        public static string Password => GetInstance().Password;

        public static bool IsUsarEmpresasInterSafe => GetInstance().UsarEmpresasInterSafe;

        public static bool IsEstoqueFilaSafe => GetInstance().EstoqueFilaSafe;

        public static bool IsValidarAberturaRegistradora => GetInstance().ValidarAberturaRegistradoraSafe;


        public static ApplicationType ApplicationType => GetApplicationType();

        private static ConfigJson GetInstance()
        {
            var path = System.Web.Hosting.HostingEnvironment.MapPath("~");

            return ConfigJson.GetInstance(path);
        }

        private static ApplicationType GetApplicationType()
        {
            try
            {
                var applicationType = GetInstance().ApplicationType;

                if(string.IsNullOrEmpty(applicationType))
                {
                    return ApplicationType.Unknown;
                }

                // A name that is not in the enum makes Enum.Parse throw, and the catch below turns
                // that into Unknown, as it does for any failure while reading the configuration.
                return (ApplicationType)Enum.Parse(typeof(ApplicationType), applicationType);
            }
            catch
            {
                return ApplicationType.Unknown;
            }
        }
    }
}
