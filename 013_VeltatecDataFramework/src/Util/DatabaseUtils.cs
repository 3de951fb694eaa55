/*
 * Builds connection strings from a composite-format template and creates provider-specific
 * connections from an entity manager's connection info.
 */
using Veltatec.Data.Framework.Manager;
using System;
using System.Data.Common;

namespace Veltatec.Data.Framework.Util
{
    /// <summary>
    /// Arquivo da classe DatabaseUtils.
    /// </summary>
    public static class DatabaseUtils
    {
        #region Get connection parameters
        public static string GetConnectionString(string connectionStringBase, string server, string database, string user, string password, string additionalParameter, Func<string> getDbConnectionIdentity)
        {
            // Placeholders {0} to {5} receive server, database, user, password, the additional
            // parameter and the delegate's result. A null delegate leaves {5} empty. A template
            // with an index above 5 throws FormatException.
            var connectionString = string.Format(connectionStringBase, server, database, user, password, additionalParameter, getDbConnectionIdentity?.Invoke());
            return connectionString;
        }

        public static DbConnection CreateConnection(IEntityManager em)
        {
            var dbProviderFactory = em.ConnectionInfo.DbProviderFactory;
            // Sets no connection string and does not open the connection; the caller owns it and
            // must dispose it.
            var connection = dbProviderFactory.CreateConnection();
            return connection;
        }
        #endregion
    }
}
