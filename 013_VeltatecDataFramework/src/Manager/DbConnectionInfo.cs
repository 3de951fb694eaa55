using System.Data.Common;

namespace Veltatec.Data.Framework.Manager
{
    public class DbConnectionInfo
    {
        public string DatabaseConnectionString { get; set; }

        public string DatabaseIsolation { get; set; }

        /// <summary>
        /// Kept as text, so it must be converted before it is used as a number.
        /// </summary>
        public string DatabaseCommandTimeout { get; set; }

        public DbProviderFactory DbProviderFactory { get; set; }
    }
}
