/*
 * Reports the web application's name and version from the assembly that contains the class
 * global.asax inherits from. Both methods return an empty string when that assembly cannot be
 * found.
 */
using Veltatec.Base.Utils;
using System.Reflection;
using System.Web.Compilation;

namespace PelnoDex.PDV.Web.Utils
{
    public static class AssemblyUtils
    {
        public static string GetAppVersion()
        {
            var globalAsaxType = BuildManager.GetGlobalAsaxType();
            // ASP.NET compiles global.asax into a generated type in a separate dynamic assembly,
            // so the base type is used to reach the application's own assembly.
            var assembly = globalAsaxType.BaseType?.Assembly;

            if (assembly != null)
            {
                return Veltatec.Base.Utils.AssemblyUtils.GetVersion(assembly, false);
            }

            return string.Empty;
        }

        public static string GetAppName()
        {
            var globalAsaxType = BuildManager.GetGlobalAsaxType();
            var assembly = globalAsaxType.BaseType?.Assembly;

            if (assembly != null)
            {
                return assembly.GetName().Name;
            }

            return string.Empty;
        }
    }
}
