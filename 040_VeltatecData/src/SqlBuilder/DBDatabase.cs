using System;
using System.Data.Common;

namespace Veltatec.Data.SqlBuilder
{
    /// <summary>
    /// The database a query is written for. The provider name picks the SQL form: MySQL for the
    /// MySql provider, SQL Server for any other.
    /// </summary>
    public class DBDatabase
    {
        internal DbProviderFactory Factory { get; private set; }

        internal bool IsMySql { get; private set; }

        public static DBDatabase Create(string name, DbProviderFactory factory, string connectionString, string providerName)
        {
            return new DBDatabase { Factory = factory, IsMySql = providerName != null && providerName.StartsWith("MySql", StringComparison.OrdinalIgnoreCase) };
        }
    }
}
