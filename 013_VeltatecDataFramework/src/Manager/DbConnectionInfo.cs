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

        /// <summary>
        /// A connection info stands for its connection string. This also makes a bare null passed
        /// to the overloads that take either (EntityManagerHelper.CreateEntityManager) pick the
        /// connection info, so the configuration's own connection is used.
        /// </summary>
        public static implicit operator string(DbConnectionInfo connectionInfo)
        {
            return connectionInfo?.DatabaseConnectionString;
        }
    }
}
