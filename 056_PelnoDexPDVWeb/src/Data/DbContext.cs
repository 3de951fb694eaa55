/*
 * Builds and checks the database connection for one company id. CreateConnection(int) takes a
 * server and database name from SafeEntityUtils.Databases when the application type is Safe and
 * the id is mapped; otherwise it leaves both names empty. The private overload then fills any
 * empty name from the current EntityManagerHelper configuration and formats the SQL Server
 * connection string. The connection is stored in Connection without being opened. CreateConnection
 * must run before TestConnection, which otherwise returns false.
 */
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using PelnoDex.PDV.Web.Config;
using Veltatec.Data;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Extensions;
using Veltatec.Data.Framework.Enum;
using Veltatec.Integrator.Lib.Enums;
using Safe.Data.Utils;

namespace PelnoDex.PDV.Web.Data
{
    public class DbContext : IDbContext
    {
        public DbConnection Connection { get; private set; }

        public bool HasConfiguration()
        {
            return EntityManagerHelper.HasConfiguration();
        }

        /// <summary>
        /// For any other application type, or an id missing from the map, both names stay empty, so
        /// the configured default server and database are used.
        /// </summary>
        public void CreateConnection(int empresaId)
        {
            string serverName = string.Empty;
            string databaseName = string.Empty;

            switch (Preferences.ApplicationType)
            {
                case ApplicationType.Safe:
                    if (SafeEntityUtils.Databases.Count != 0 && SafeEntityUtils.Databases.ContainsKey(empresaId))
                    {
                        var target = SafeEntityUtils.Databases[empresaId];
                        serverName = target.ServerName;
                        databaseName = target.DatabaseName;
                    }

                    break;
            }

            Connection = CreateConnection(serverName, databaseName);
        }

        /// <summary>
        /// Each name is replaced by the configured value only when it is null or empty, so a mapped
        /// entry with no database name pairs its server with the default database. User and
        /// password always come from the configuration, filled into the template after server and
        /// database.
        /// </summary>
        private static DbConnection CreateConnection(string serverName, string databaseName)
        {
            var configuration = EntityManagerHelper.GetCurrentConfiguration();

            if (string.IsNullOrEmpty(serverName))
            {
                serverName = configuration.Server;
            }

            if (string.IsNullOrEmpty(databaseName))
            {
                databaseName = configuration.Database;
            }

            var user = configuration.User;
            var password = configuration.Password;
            var connectionString = string.Format(DatabaseTypeEnum.MssqlServer.ConnectionString(), serverName, databaseName, user, password);
            var factory = configuration.DbProviderFactory;
            var connection = factory.CreateConnection();
            connection.ConnectionString = connectionString;
            return connection;
        }

        /// <summary>
        /// Opens the connection only if it is closed and reports whether that worked; any exception
        /// gives false. The finally block closes the connection whenever it is open, so it ends
        /// closed even if it was already open on entry.
        /// </summary>
        public bool TestConnection()
        {
            if (Connection == null)
            {
                return false;
            }

            try
            {
                if (Connection.State == ConnectionState.Closed)
                {
                    Connection.Open();
                }

                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
            }
        }
    }
}
