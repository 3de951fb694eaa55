// Stand-in for FastReport's data dictionary: the template's parameters and its data connections
// with their tables and command parameters (a MySQL connection's tables read from its database).
using System.Collections.Generic;
using System.Linq;

namespace FastReport.Data
{
    public class Parameter : Base
    {
        public object Value { get; set; }

        public string Expression { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The .NET type the template declares for the value.
        /// </summary>
        public System.Type DataType { get; set; }

        public string FullName => Name;

        /// <summary>
        /// The parameter's own sub-parameters.
        /// </summary>
        public ParameterCollection Parameters { get; } = new ParameterCollection();

        /// <summary>
        /// Forgets the expression; the value stays (the site sets it before Clear as well as after).
        /// </summary>
        public void Clear()
        {
            Expression = null;
        }
    }

    public class ParameterCollection : List<Parameter>
    {
        public Parameter FindByName(string name)
            => this.FirstOrDefault(p => string.Equals(p.Name, name, System.StringComparison.OrdinalIgnoreCase));
    }

    public class CommandParameter : Base
    {
        public string DefaultValue { get; set; }

        /// <summary>
        /// The value given to the command: [name] takes the report parameter's value.
        /// </summary>
        public string Expression { get; set; }

        internal object Value => string.IsNullOrEmpty(Expression) ? DefaultValue : Report.Valor(Expression) ?? DefaultValue;
    }

    /// <summary>
    /// A table of a connection: the command that fills it and the command's parameters.
    /// </summary>
    public class TableDataSource : Base
    {
        public string SelectCommand { get; set; }

        public List<CommandParameter> Parameters { get; } = new List<CommandParameter>();
    }

    public class DataConnectionBase : Base
    {
        public string ConnectionString { get; set; }

        public int CommandTimeout { get; set; } = 30;

        public List<TableDataSource> Tables { get; } = new List<TableDataSource>();

        /// <summary>
        /// The database connection the tables are read through; none for a plain connection.
        /// </summary>
        protected virtual System.Data.Common.DbConnection CreateConnection() => null;

        /// <summary>
        /// Each table with a command is read from the database, its parameters given their
        /// values, and registered in the report under its name.
        /// </summary>
        internal void FillTables()
        {
            var tabelas = Tables.Where(t => !string.IsNullOrEmpty(t.SelectCommand)).ToList();
            if (tabelas.Count == 0)
                return;

            using (var conexao = CreateConnection())
            {
                if (conexao == null)
                    return;
                conexao.ConnectionString = ConnectionString;
                conexao.Open();
                foreach (var tabela in tabelas)
                {
                    using (var comando = conexao.CreateCommand())
                    {
                        comando.CommandText = tabela.SelectCommand;
                        comando.CommandTimeout = CommandTimeout;
                        foreach (var parametro in tabela.Parameters)
                        {
                            var parametroComando = comando.CreateParameter();
                            parametroComando.ParameterName = parametro.Name;
                            parametroComando.Value = parametro.Value ?? System.DBNull.Value;
                            comando.Parameters.Add(parametroComando);
                        }
                        var dados = new System.Data.DataTable(tabela.Name);
                        using (var leitor = comando.ExecuteReader())
                            dados.Load(leitor);
                        Report.RegisterData(dados, tabela.Name);
                    }
                }
            }
        }
    }

    public class XmlDataConnection : DataConnectionBase
    {
    }

    /// <summary>
    /// A MySQL connection, through the MySql.Data provider the program carries.
    /// </summary>
    public class MySqlDataConnection : DataConnectionBase
    {
        protected override System.Data.Common.DbConnection CreateConnection()
            => (System.Data.Common.DbConnection)System.Activator.CreateInstance(System.Type.GetType("MySql.Data.MySqlClient.MySqlConnection, MySql.Data", true));
    }

    public class FirebirdDataConnection : DataConnectionBase
    {
    }

    public enum TotalType
    {
        Sum,
        Min,
        Max,
        Avg,
        Count
    }

    /// <summary>
    /// A total of an expression over the rows of the band that evaluates it, printed with
    /// [name] where PrintOn is.
    /// </summary>
    public class Total : Base
    {
        public BandBase Evaluator { get; set; }
        public BandBase PrintOn { get; set; }
        public TotalType TotalType { get; set; }
        public string Expression { get; set; }
    }

    public class Dictionary
    {
        private readonly Report report;

        internal Dictionary(Report report)
        {
            this.report = report;
        }

        public List<DataConnectionBase> Connections { get; } = new List<DataConnectionBase>();

        public List<Total> Totals { get; } = new List<Total>();

        /// <summary>
        /// The table becomes a data source of the report under the name.
        /// </summary>
        public void RegisterData(System.Data.DataTable data, string name, bool enabled)
        {
            report.RegisterData(data, name);
        }

        public void Clear()
        {
            Connections.Clear();
            Totals.Clear();
        }
    }
}
