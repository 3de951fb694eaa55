// Stand-in for the Jet OLEDB provider (Microsoft.Jet.OLEDB.4.0, "Excel 8.0") that Windows gives
// through System.Data.OleDb: the factory and connection of an ADO.NET provider reading the Excel
// file named by the connection string's Data Source. Registered in an exe.config's
// <system.data><DbProviderFactories> under the invariant name JetOleDb.
using System;
using System.Data;
using System.Data.Common;
using System.IO;

namespace JetOleDb
{
    public sealed class JetOleDbFactory : DbProviderFactory
    {
        public static readonly JetOleDbFactory Instance = new JetOleDbFactory();

        public override DbConnection CreateConnection() => new JetOleDbConnection();
    }

    public sealed class JetOleDbConnection : DbConnection
    {
        private ConnectionState state = ConnectionState.Closed;

        public override string ConnectionString { get; set; }

        /// <summary>
        /// The Excel file, as the connection string's Data Source names it.
        /// </summary>
        public override string DataSource => new DbConnectionStringBuilder { ConnectionString = ConnectionString }.TryGetValue("Data Source", out var arquivo) ? Convert.ToString(arquivo) : null;

        public override string Database => string.Empty;

        public override string ServerVersion => "Excel 8.0";

        public override ConnectionState State => state;

        public override void Open()
        {
            if (!File.Exists(DataSource))
                throw new FileNotFoundException($"The file '{DataSource}' does not exist.", DataSource);
            state = ConnectionState.Open;
        }

        public override void Close() => state = ConnectionState.Closed;

        public override void ChangeDatabase(string databaseName) => throw new NotSupportedException();

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw new NotSupportedException("An Excel file takes no transactions.");

        protected override DbCommand CreateDbCommand() => new JetOleDbCommand { Connection = this };
    }
}
