/*
 * Exposes the connection settings as static read-only properties. Each property forwards to one
 * ConfigJson instance, which is loaded on the first read and reused by every later read.
 */
using PelnoDex.Web.Config;
using Veltatec.Data.Framework.Enum;

namespace PelnoDex.Web.Util
{
    /// <summary>
    /// The site's database settings, read once from config.json (ConfigJson).
    /// </summary>
    public static class DbConfigUtils
    {
        private static ConfigJson config;

        /// <summary>
        /// The first read calls LoadInstance and stores the result in the field. Later reads return
        /// that stored instance and never reload the file.
        /// </summary>
        private static ConfigJson Config => config ?? (config = ConfigJson.LoadInstance());

        public static string ServerName => Config.ServerName;

        public static string DataBaseName => Config.DataBaseName;

        public static string User => Config.User;

        public static string Password => Config.Password;

        public static DatabaseTypeEnum DataBaseDialectEnum => Config.DataBaseDialectEnum;

        public static string AnalysisServerName => Config.AnalysisServerName;

        public static string AnalysisServerCatalog => Config.AnalysisServerCatalog;
    }
}
