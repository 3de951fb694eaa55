using System.Data.Common;
using System.Reflection;
using MySql.Data.MySqlClient;
using Veltatec.Data.Framework.Enum;

namespace PelnoDex.Update.Database.Forms.Config
{
    /// <summary>
    /// Settings of this run: the ERP folder and its IIS application, the entity assembly whose
    /// mappings give the schema, and the database server.
    /// </summary>
    public static class UpdaterConfig
    {
        public static string ERPPath { get; set; }

        public static string ApplicationPoolName { get; set; }

        public static string ApplicationName { get; set; }

        public static Assembly Assembly { get; set; }

        public static string ServerName { get; set; }

        public static string DataBaseName { get; set; }

        public static DatabaseTypeEnum DataBaseDialect { get; set; }

        public static string ServerUser { get; set; }

        public static string ServerPassword { get; set; }

        /// <summary>
        /// The client of the database server: MySQL's for MySql, else SQL Server's.
        /// </summary>
        public static DbProviderFactory DbProviderFactory => DataBaseDialect == DatabaseTypeEnum.MySql
            ? (DbProviderFactory)MySqlClientFactory.Instance
            : System.Data.SqlClient.SqlClientFactory.Instance;
    }
}
