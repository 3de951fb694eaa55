/*
 * Wraps one ADO.NET connection created through DbProviderFactories and runs queries, stored
 * procedures and non-query commands on it. ConnectionString and ProviderName must be set, and
 * CreateConnection called, before any other member. Every query path opens the connection on
 * demand and builds its command through GetCommand, which attaches whatever transaction Transacao
 * holds. Read methods leave the connection open afterward. ExecuteCommand always closes it, while
 * ExecuteCommandWithoutTransaction closes it unless a transaction begun earlier is still pending.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Veltatec.Util.Lib.Data
{
    public class DbModule
    {
        const string MSG_NAO_NULA = "A instrução SQL não deve ser nula.";

        /// <summary>
        /// Created by CreateConnection and owned by this instance; DbModuleManager.Dispose disposes
        /// it.
        /// </summary>
        public DbConnection Connection { get; private set; }

        /// <summary>
        /// Holds the last transaction begun here, whether by BeginTransaction or by ExecuteCommand;
        /// it stays set after commit, and GetCommand attaches it to every new command.
        /// </summary>
        public DbTransaction Transacao { get; private set; }

        /// <summary>
        /// Set by DbModuleManager before CreateConnection; changing it later does not touch a
        /// Connection that already exists.
        /// </summary>
        public string ConnectionString { get; internal set; }

        public string ProviderName { get; internal set; }

        internal void CreateConnection()
        {
            // The connection comes back closed and is only opened later by OpenConnection.
            Connection = GetFactory().CreateConnection();
            Connection.ConnectionString = ConnectionString;
        }

        private DbProviderFactory GetFactory()
        {
            // The factory is resolved from ProviderName on every call, so connections, parameters
            // and adapters all come from the same registered provider.
            return DbProviderFactories.GetFactory(ProviderName);
        }

        private void OpenConnection()
        {
            // Está fechada, abri!
            if (Connection?.State == ConnectionState.Closed)
            {
                Connection.Open();
            }
        }

        /// <summary>
        /// Closes only an Open connection and discards any exception from Close. As a result,
        /// calling it from the finally blocks below never replaces an exception that is already
        /// propagating.
        /// </summary>
        public void CloseConnection()
        {
            try
            {
                //Se estiver aberta, fecha!
                if (Connection?.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
            }
            catch
            {
            }
        }

        public void BeginTransaction()
        {
            OpenConnection();
            // Every command built afterward by GetCommand enlists in this ReadCommitted
            // transaction. While it is pending, ExecuteCommandWithoutTransaction keeps the
            // connection open.
            Transacao = Connection.BeginTransaction(IsolationLevel.ReadCommitted);
        }

        /// <summary>
        /// Retorna um comando que será executado em uma transaction.
        /// </summary>
        /// <param name="commandText" type="string">
        ///     <para>
        ///      Command text, it is the SQL command or the Stored Procedure in a schema name format.
        /// </para>
        /// </param>
        /// <param name="commandType" type="System.Data.CommandType">
        ///     <para>
        ///      Type of command. See all types in System.Data.CommandType.
        /// </para>
        /// </param>
        /// <param name="listParameter" type="List{DbParameter}">
        ///     <para>
        ///     All parameters for the command.
        /// </para>
        /// </param>
        /// <returns></returns>
        public DbCommand GetCommand(string commandText, CommandType commandType, List<DbParameter> listParameter)
        {
            // An empty or null text is rejected before Connection is touched; Connection must
            // already exist from CreateConnection.
            if (string.IsNullOrEmpty(commandText))
            {
                throw new Exception(MSG_NAO_NULA);
            }

            // Cria o comando.
            DbCommand dbCommand = Connection.CreateCommand();

            dbCommand.CommandText = commandText;
            dbCommand.CommandType = commandType;
            // Transacao may be null, in which case the command runs outside any transaction.
            dbCommand.Transaction = Transacao;
            // Zero removes the command timeout, so long-running statements wait without limit.
            dbCommand.CommandTimeout = 0;

            // A null list means the command gets no parameters.
            if (listParameter != null)
            {
                foreach (var item in listParameter)
                {
                    dbCommand.Parameters.Add(item);
                }
            }

            return dbCommand;
        }

        /// <summary>
        /// Retorna um comando que será executado em uma transaction.
        /// </summary>
        /// <param name="commandText" type="string">
        ///     <para>
        ///      Command text, it is the SQL command or the Stored Procedure in a schema name format.
        /// </para>
        /// </param>
        /// <param name="commandType" type="System.Data.CommandType">
        ///     <para>
        ///      Type of command. See all types in System.Data.CommandType.
        /// </para>
        /// </param>
        /// <returns></returns>
        public DbCommand GetCommand(string commandText, CommandType commandType)
        {
            return GetCommand(commandText, commandType, null);
        }

        /// <summary>
        /// Retorna um comando que será executado em uma transaction.
        /// </summary>
        /// <param name="commandText" type="string">
        ///     <para>
        ///      Command text, it is the SQL command or the Stored Procedure in a schema name format.
        /// </para>
        /// </param>
        /// <returns></returns>
        public DbCommand GetCommand(string commandText)
        {
            // Defaults to plain SQL text with no parameters.
            return GetCommand(commandText, CommandType.Text, null);
        }

        /// <summary>
        /// Cria um parâmetro que poderá ser passado para um comando que será executado em uma transaction.
        /// </summary>
        /// <param name="parameterName" type="string">
        ///     <para>
        ///     Parameter name.
        /// </para>
        /// </param>
        /// <param name="parameterType">
        ///     <para>
        ///     The type of the parameter, see all types in System.Data.DbType.
        /// </para>
        /// </param>
        /// <param name="parameterValue">
        ///     <para>
        ///     The parameter value.
        /// </para>
        /// </param>
        /// <returns></returns>
        public DbParameter CreateParameter(string parameterName, DbType parameterType, object parameterValue)
        {
            // Se o parâmetro for do tipo caractere, verifica se é nulo ou vazio.
            // Se for, adiciona DBNull.
            if (parameterType.Equals(DbType.String))
            {
                // Convert.ToString turns null into an empty string, so for DbType.String both null
                // and "" become DBNull.Value, while "abc" is kept. Values of other types pass
                // through unchanged.
                parameterValue = string.IsNullOrEmpty(Convert.ToString(parameterValue)) ? DBNull.Value : parameterValue;
            }

            // Cria um parâmetro.
            DbParameter dbParameter = GetFactory().CreateParameter();

            // Configura o parâmetro.
            dbParameter.ParameterName = parameterName;
            dbParameter.DbType = parameterType;
            dbParameter.Value = parameterValue;

            // Retorna o parâmetro.
            return dbParameter;
        }

        /// <summary>
        /// Builds the parameter exactly as the three-argument overload does, DBNull substitution
        /// included, then sets Size on top.
        /// </summary>
        public DbParameter CreateParameter(string parameterName, DbType parameterType, object parameterValue, int size)
        {
            DbParameter dbParameter = CreateParameter(parameterName, parameterType, parameterValue);

            dbParameter.Size = size;

            return dbParameter;
        }

        /// <summary>
        /// Runs text SQL through a data reader and loads the rows into a new DataTable.
        /// </summary>
        public DataTable GetDataTable(string sql, List<DbParameter> listParameter)
        {
            // Open the connection.
            OpenConnection();

            // Cria um comando.
            var cmd = GetCommand(sql, CommandType.Text, listParameter);

            // Execute.
            DataTable result = new DataTable();
            // Disposing the reader frees the connection for the next command but does not close
            // it, so the connection stays open after this method.
            using (DbDataReader dr = cmd.ExecuteReader())
            {
                result.Load(dr);
            }

            return result;
        }

        public DataTable GetDataTable(string sql)
        {
            // Chama o método reavhado com parâmetros, porém sem parâmetros.
            return GetDataTable(sql, null);
        }

        /// <summary>
        /// campos defaults to * and where to none, giving SELECT * FROM tabela.
        /// </summary>
        public DataTable GetDataTableSelect(string tabela, string campos = "*", string where = null)
        {
            return GetDataTable(SqlSelect(tabela, campos, where));
        }

        /// <summary>
        /// Here sql is the stored procedure name, run as CommandType.StoredProcedure and filled
        /// through a provider adapter. Because OpenConnection opened the connection first, Fill
        /// leaves it open.
        /// </summary>
        public DataTable GetDataSpTable(string sql, List<DbParameter> listParameter)
        {
            OpenConnection();

            // Resultado.
            DataTable result = new DataTable();

            // Adaptador.
            using (DbDataAdapter da = GetFactory().CreateDataAdapter())
            {
                // Comando.
                da.SelectCommand = GetCommand(sql, CommandType.StoredProcedure, listParameter);

                // Aciona o adaptador para carregar o resultado.
                da.Fill(result);
            }

            // Retorna o DataTable com o resultado.
            return result;
        }

        /// <summary>
        /// Fills the results of text SQL into a DataSet; the first result set becomes a table named
        /// Result, and any further ones get numbered names such as Result1.
        /// </summary>
        public DataSet GetDataSet(string sql)
        {
            OpenConnection();

            // Resultado.
            DataSet result = new DataSet();

            // Adaptador.
            using (DbDataAdapter da = GetFactory().CreateDataAdapter())
            {
                // Comando.
                da.SelectCommand = GetCommand(sql, CommandType.Text);

                // Aciona o adaptador para carregar o resultado.
                da.Fill(result, "Result");
            }

            // Retorna o DataSet com o resultado.
            return result;
        }

        public DataSet GetDataSetSelect(string tabela, string campos = "*", string where = null)
        {
            return GetDataSet(SqlSelect(tabela, campos, where));
        }

        /// <summary>
        /// Executa uma instrução SQL sem transaction.
        /// </summary>
        /// <param name="sql">
        ///     <para>
        ///     Execute a SQL command without transaction in the database.
        /// </para>
        /// </param>
        /// <param name="listParameter" type="List{DbParameter}">
        ///     <para>
        ///     All parameters for the command.
        /// </para>
        /// </param>
        /// <returns></returns>
        public bool ExecuteCommandWithoutTransaction(string sql, CommandType tipo, List<DbParameter> listParameter)
        {
            // fSucesso is true only when ExecuteNonQuery reports at least one affected row; a
            // result of 0, or -1 for statements that report no row count, gives false.
            bool fSucesso;

            try
            {
                // Open the connection.
                OpenConnection();

                // Obtém o comando.
                DbCommand dbCommand = GetCommand(sql, tipo, listParameter);

                // Executa o comando.
                fSucesso = dbCommand.ExecuteNonQuery() > 0;
            }
            finally
            {
                // Mantém a conexão aberta enquanto houver transação pendente.
                if (Transacao?.Connection == null)
                {
                    // Closing is skipped while Transacao still reports its connection, so a
                    // transaction begun with BeginTransaction survives between calls; with no
                    // transaction the connection is closed every time.
                    CloseConnection();
                }
            }

            // Retorna.
            return fSucesso;
        }

        /// <summary>
        /// Executa uma instrução SQL sem transaction.
        /// </summary>
        /// <param name="sql" type="string">
        ///     <para>
        ///     Execute a SQL command without transaction in the database.
        /// </para>
        /// </param>
        /// <returns></returns>
        public bool ExecuteCommandWithoutTransaction(string sql)
        {
            return ExecuteCommandWithoutTransaction(sql, CommandType.Text, null);
        }

        /// <summary>
        /// Executa uma instrução SQL em uma transaction.
        /// </summary>
        /// <param name="sql">
        ///     <para>
        ///     Execute a SQL command in a transaction in the database.
        /// </para>
        /// </param>
        /// <param name="listParameter" type="List{DbParameter}">
        ///     <para>
        ///     All parameters for the command.
        /// </para>
        /// </param>
        /// <returns></returns>
        public bool ExecuteCommand(string sql, CommandType tipo, List<DbParameter> listParameter)
        {
            // Each call starts its own ReadCommitted transaction, overwriting Transacao, and
            // commits only after ExecuteNonQuery returns. The finally always closes the
            // connection. If execution throws, Commit is not reached and the exception propagates
            // after the close. The >0 rule for fSucesso matches ExecuteCommandWithoutTransaction.
            bool fSucesso;

            try
            {
                // Open the connection.
                OpenConnection();

                // Begin the transaction.
                Transacao = Connection.BeginTransaction(IsolationLevel.ReadCommitted);

                // Obtém o comando.
                DbCommand dbCommand = GetCommand(sql, tipo, listParameter);

                // Executa o comando.
                int retExec = dbCommand.ExecuteNonQuery();

                // Commit na transação quando sem erro.
                Transacao.Commit();

                // Verifica.
                fSucesso = retExec > 0;
            }
            finally
            {
                // Close the connection if is opened.
                CloseConnection();
            }

            // Retorna.
            return fSucesso;
        }

        /// <summary>
        /// Executa uma instrução SQL em uma transaction.
        /// </summary>
        /// <param name="sql" type="string">
        ///     <para>
        ///     Execute a SQL command in a transaction in the database.
        /// </para>
        /// </param>
        /// <returns></returns>
        public bool ExecuteCommand(string sql)
        {
            return ExecuteCommand(sql, CommandType.Text, null);
        }

        /// <summary>
        /// Names and the where text are interpolated as given. Example: SqlSelect("Clientes", "Id,
        /// Nome", "Ativo = 1") gives "SELECT Id, Nome FROM Clientes WHERE 1 = 1 AND Ativo = 1"; a
        /// null or empty where adds no WHERE clause.
        /// </summary>
        public static string SqlSelect(string tabela, string campos, string where = null)
        {
            string sqlResult = $"SELECT {campos} FROM {tabela}";

            if (!string.IsNullOrEmpty(where))
            {
                sqlResult += " WHERE 1 = 1 AND " + where;
            }

            return sqlResult;
        }
    }
}
