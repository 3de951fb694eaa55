/*
 * Static ADO.NET helpers that run SQL for an IEntityManager. Every execution path builds its
 * DbCommand through the connection-level GetCommand, which attaches the manager's connection and,
 * when present, its transaction. The result is then read as a reader, scalar, row count, DataSet
 * or DataTable. Adapters, command builders and parameters come from the configuration's
 * DbProviderFactory, so they match the configured provider. GetDataReader, GetDataSet and
 * GetDataTable open the connection before running; the other executing methods run on the
 * connection as they find it. CreateParameter normalizes null, date and TimeSpan values before
 * they are bound.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Veltatec.Base;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;

namespace Veltatec.Data.Framework.Data
{
    /// <summary>
    /// Para criar um DbCommand deve-se orquestrar:
    ///
    /// 1. Has Connection
    /// 2. CreateCommand
    /// 3. Set CommandText
    /// 4. Set CommandType
    /// 5. Has Transaction
    /// 6. Add in Command Params
    /// </summary>
    public static class DataModule
    {
        /// <summary>
        /// Abre a conexão.
        /// </summary>
        private static void OpenConnection(IEntityManager entityManager)
        {
            entityManager.OpenConnection();
        }

        #region GetCommand

        /// <summary>
        /// Retorna um DbCommand       
        /// </summary>
        public static DbCommand GetCommand(IEntityManager entityManager, string commandText, CommandType commandType)
        {
            return GetCommand(entityManager, commandText, commandType, null);
        }

        public static DbCommand GetCommand(IEntityManager entityManager, string commandText, CommandType commandType, IEnumerable<DbParameter> parameters)
        {
            // Binds the command to the manager's current connection and transaction; the
            // connection is not opened here.
            return GetCommand(entityManager.Connection, entityManager.Transaction, commandText, commandType, parameters);
        }

        public static DbCommand GetCommand(DbConnection dbConnection, DbTransaction transaction, string commandText, CommandType commandType, IEnumerable<DbParameter> parameters)
        {
            // Both null and empty text throw ArgumentNullException, before any command is created.
            if (string.IsNullOrEmpty(commandText))
            {
                throw new ArgumentNullException("commandText");
            }

            // DbCommand
            DbCommand command;
            command = dbConnection.CreateCommand();
            command.CommandText = commandText;
            command.CommandType = commandType;
            // Zero is the ADO.NET value for no time limit, so long scripts and procedures run
            // until the server finishes.
            command.CommandTimeout = 0;

            if (transaction != null) command.Transaction = transaction;

            if (parameters != null)
            {
                // Parameters are added in enumeration order; a null sequence adds none.
                foreach (var parameter in parameters)
                {
                    command.Parameters.Add(parameter);
                }
            }

            return command;
        }

        #endregion GetCommand

        #region CommandBuilder

        public static DbCommandBuilder GetCommandBuilder(IEntityManager entityManager, DbDataAdapter dataAdapter)
        {
            var dbFactory = entityManager.Configuration.DbProviderFactory;

            // The builder derives the insert, update and delete commands from the adapter's
            // SelectCommand, so the adapter must already have one, as GetAdapter provides.
            var cmdBuilder = dbFactory.CreateCommandBuilder();
            cmdBuilder.DataAdapter = dataAdapter;

            // Ajusta o DataAdapter para as novas especificações do modulo.
            dataAdapter.InsertCommand = cmdBuilder.GetInsertCommand();
            dataAdapter.UpdateCommand = cmdBuilder.GetUpdateCommand();
            dataAdapter.DeleteCommand = cmdBuilder.GetDeleteCommand();

            return cmdBuilder;
        }

        #endregion CommandBuilder

        #region DataAdapter

        /// <summary>
        /// Retorna um DataAdapter configurado de acordo com o caminho do provedor.
        /// </summary>
        public static DbDataAdapter GetAdapter(IEntityManager entityManager, string sql)
        {
            var provider = entityManager.Configuration.DbProviderFactory;
            // The adapter is returned unfilled, with a select command on the manager's connection
            // and transaction; nothing is opened or executed here.
            var command = GetCommand(entityManager, sql, CommandType.Text);

            var dataAdapter = provider.CreateDataAdapter();
            dataAdapter.SelectCommand = command;

            return dataAdapter;
        }

        #endregion DataAdapter

        #region DataReader

        /// <summary>
        /// Retorna um IDataReader. 
        /// <para>O usuario deve fechar o reader obtido em algum momento, 
        /// para isso utilize o metodo IDataReader.Dispose().</para>
        /// </summary>
        public static DbDataReader GetDataReader(IEntityManager entityManager, string sql)
        {
            OpenConnection(entityManager);
            var command = GetCommand(entityManager, sql, CommandType.Text);

            return command.ExecuteReader();
        }

        #endregion DataReader

        #region DataSet

        /// <summary>
        /// Obtem um DataSet utilizando um Command Text.
        /// </summary>
        public static DataSet GetDataSet(IEntityManager entityManager, string sql, string dataSetName = null)
        {
            // Because the connection is opened first, Fill finds it open and leaves it open
            // afterwards instead of opening and closing it around the fill. A null dataSetName
            // gives a DataSet with the default name.
            OpenConnection(entityManager);

            DataSet dataSet = dataSetName == null ? new DataSet() : new DataSet(dataSetName);
            var providerFactory = entityManager.Configuration.DbProviderFactory;
            DbCommand command = GetCommand(entityManager, sql, CommandType.Text);
            DbDataAdapter adapter = providerFactory.CreateDataAdapter();
            adapter.SelectCommand = command;

            adapter.Fill(dataSet);

            return dataSet;
        }

        #endregion DataSet

        #region DataTable

        /// <summary>
        /// Obtem um DataTable utilizando um Command Text.
        /// </summary>
        public static DataTable GetDataTable(IEntityManager entityManager, string sql)
        {
            // As in GetDataSet, the connection stays open after Fill; the returned table holds the
            // columns and rows of the first result set.
            OpenConnection(entityManager);

            DataTable dataTable = new DataTable();
            var providerFactory = entityManager.Configuration.DbProviderFactory;
            DbCommand command = GetCommand(entityManager, sql, CommandType.Text);
            DbDataAdapter adapter = providerFactory.CreateDataAdapter();
            adapter.SelectCommand = command;

            adapter.Fill(dataTable);

            return dataTable;
        }

        /// <summary>
        /// Clona um DataTable e retorna com suas devidas informações.
        /// </summary>
        public static DataTable CloneDataTable(this DataTable dataTableOrigin)
        {
            // Create a new DataTable and generate it's columns
            DataTable newTable = new DataTable(dataTableOrigin.TableName);
            // Only each column's name and type are copied; keys, constraints, defaults and
            // expressions of the origin are not, and the locale is set to the invariant culture
            // rather than taken from the origin.
            newTable.Locale = CultureInfo.InvariantCulture;
            foreach (DataColumn column in dataTableOrigin.Columns)
            {
                newTable.Columns.Add(column.ColumnName, column.DataType);
            }

            // Copy all the rows from our original to our cloned table
            newTable.BeginLoadData();
            // Rows are copied value by value between BeginLoadData and EndLoadData, which hold
            // back notifications, index upkeep and constraint checks until the load ends; each
            // copy is a new row in Added state, whatever the source row's state.
            foreach (DataRow sourceRow in dataTableOrigin.Rows)
            {
                DataRow newRow = newTable.NewRow();
                foreach (DataColumn sourceColumn in dataTableOrigin.Columns)
                {
                    newRow[sourceColumn.ColumnName] = sourceRow[sourceColumn.ColumnName];
                }
                newTable.Rows.Add(newRow);
            }
            newTable.EndLoadData();

            // Return the cloned DataTable
            return newTable;
        }

        #endregion DataTable

        #region *** Métodos com Retorno Var ***

        /// <summary>
        /// Obtem o valor da primeira coluna da primeira linha do resultado da consulta.
        /// </summary>
        public static Object ExecuteScalar(IEntityManager entityManager, string sql)
        {
            // Runs on the manager's connection as it stands, without opening it; the result is the
            // first column of the first row, null when there are no rows and DBNull.Value when
            // that value is SQL NULL.
            DbCommand command = GetCommand(entityManager, sql, CommandType.Text);

            return command.ExecuteScalar();
        }

        #endregion *** Métodos com Retorno Var ***

        #region *** Métodos com Retorno void ***

        /// <summary>
        /// Executa uma consulta de acao (INSERT, UPDATE, or DELETE).
        /// </summary>
        public static int ExecuteStatement(DbConnection connection, string sql)
        {
            return ExecuteStatement(connection, null, sql, null, CommandType.Text, false);
        }

        /// <summary>
        /// Executa uma consulta de acao (INSERT, UPDATE, or DELETE).
        /// </summary>
        public static int ExecuteStatement(DbConnection connection, DbTransaction transaction, string sql)
        {
            return ExecuteStatement(connection, transaction, sql, null, CommandType.Text, false);
        }

        /// <summary>
        /// Executa uma consulta de acao (INSERT, UPDATE, or DELETE).
        /// </summary>
        public static int ExecuteStatement(IEntityManager entityManager, string sql)
        {
            return ExecuteStatement(entityManager, sql, null);
        }
        /// <summary>
        /// Executa uma consulta de acao (INSERT, UPDATE, or DELETE).
        /// </summary>
        public static int ExecuteStatement(IEntityManager entityManager, string sql, IEnumerable<DbParameter> parameters)
        {
            return ExecuteStatement(entityManager, sql, parameters, CommandType.Text, false);
        }
        /// <summary>
        /// Executa uma consulta de acao (INSERT, UPDATE, or DELETE).
        /// </summary>
        public static int ExecuteStatement(IEntityManager entityManager, string sql, IEnumerable<DbParameter> parameters, bool useScalar)
        {
            return ExecuteStatement(entityManager, sql, parameters, CommandType.Text, useScalar);
        }

        /// <summary>
        /// Executa uma consulta de acao (INSERT, UPDATE, or DELETE).
        /// </summary>
        public static int ExecuteStatement(IEntityManager entityManager, string sql, IEnumerable<DbParameter> parameters, CommandType commandType, bool useScalar)
        {
            return ExecuteStatement(entityManager.Connection, entityManager.Transaction, sql, parameters, commandType, useScalar);
        }

        /// <summary>
        /// Executa uma consulta de acao (INSERT, UPDATE, or DELETE).
        /// </summary>
        public static int ExecuteStatement(DbConnection dbConnection, DbTransaction transaction, string sql, IEnumerable<DbParameter> parameters, CommandType commandType, bool useScalar)
        {
            // A null or empty sql throws here, naming the parameter sql rather than commandText.
            if (string.IsNullOrEmpty(sql))
            {
                throw new ArgumentNullException("sql");
            }

            DbCommand dbCommand = GetCommand(dbConnection, transaction, sql, commandType, parameters);

            // With useScalar, the first value of the first row is converted to int, so a batch
            // ending in a SELECT of a generated key, such as "; SELECT LAST_INSERT_ID();", returns
            // that key; a null result gives 0, and a DBNull or non-numeric result throws.
            if (useScalar)
            {

                return Convert.ToInt32(dbCommand.ExecuteScalar());
            }

            return dbCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Executa uma procedure.
        /// </summary>
        public static int ExecuteProcedure(IEntityManager entityManager, string name, IEnumerable<DbParameter> parameters)
        {
            // name is the procedure name, sent with CommandType.StoredProcedure; the result is the
            // row count reported by ExecuteNonQuery.
            DbCommand command = GetCommand(entityManager, name, CommandType.StoredProcedure, parameters);
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Executa uma lista de sql's.
        /// </summary>
        public static bool ExecuteStatementList(IEntityManager entityManager, IList<string> sqlList)
        {
            // Statements run one by one in list order, each as its own command in the manager's
            // transaction. The counts are summed and the method reports whether the total is
            // positive: counts 0, 2 and 1 give 3 and true, while an empty list gives false. A
            // failing statement throws and stops the loop, and the earlier ones stay executed.
            int result = 0;

            foreach (string sql in sqlList)
            {
                DbCommand command = GetCommand(entityManager, sql, CommandType.Text);
                result = result + command.ExecuteNonQuery();
            }

            return result > 0;
        }

        public static DbParameter CreateParameter(IEntityManager entityManager, string parameterName, DbType parameterType, object parameterValue, ColumnAttribute column = null)
        {
            // Verifica necessidade de tratamento de caso em Date e DateTime
            if (parameterValue == null)
            {
                // A null value becomes DBNull.Value, which is how ADO.NET sends SQL NULL; the
                // DbType is still set from parameterType.
                parameterValue = DBNull.Value;
            }
            else if (parameterType.Equals(DbType.Date) || parameterType.Equals(DbType.DateTime))
            {
                // Date values are converted with the configured culture, so string values are
                // parsed by that culture's date format, while a DateTime passes through unchanged.
                var cultureInfo = entityManager.Configuration.CultureInfo;

                // Essa consistência é feita apenas para quando o parameterValue vier como DateTime ou String
                if (column != null && column.IsOnlyDatePart)
                {
                    // IsOnlyDatePart drops the time of day, keeping midnight of the same date.
                    parameterValue = System.Convert.ToDateTime(parameterValue, cultureInfo).Date;
                }
                else
                {
                    parameterValue = System.Convert.ToDateTime(parameterValue, cultureInfo);
                }

                var dt = (DateTime)parameterValue;

                // Values outside the SqlDateTime range are clamped to its nearest end, so
                // DateTime.MinValue is sent as SqlDateTime.MinValue rather than as is.
                if (dt < System.Convert.ToDateTime(SqlDateTime.MinValue.Value, cultureInfo))
                {
                    parameterValue = System.Convert.ToDateTime(SqlDateTime.MinValue.Value, cultureInfo);
                }
                else if (dt > System.Convert.ToDateTime(SqlDateTime.MaxValue.Value, cultureInfo))
                {
                    parameterValue = System.Convert.ToDateTime(SqlDateTime.MaxValue.Value, cultureInfo);
                }
            }
            else if (parameterValue is TimeSpan)
            {
                // TimeSpan values are sent as hh:mm:ss text, so 1 h 2 min 3 s becomes "01:02:03";
                // the hours field holds only the hours component, so a span of 1 day 2 h becomes
                // "02:00:00".
                parameterValue = string.Format(@"{0:hh\:mm\:ss}", parameterValue);
            }

            var dbProviderFactory = entityManager.Configuration.DbProviderFactory;
            DbParameter dbParameter = dbProviderFactory.CreateParameter();
            // Spaces in the name become underscores, so "Data Inicio" becomes "Data_Inicio".
            dbParameter.ParameterName = parameterName.Replace(" ", "_");
            dbParameter.DbType = parameterType;
            dbParameter.Value = parameterValue;

            return dbParameter;
        }

        public static int ExecuteResource(IEntityManager entityManager, Assembly assembly, string resourceName)
        {
            var sb = new StringBuilder();
            // The resource is looked up by its full manifest name; a missing one throws with the
            // resource and assembly names.
            using (var stm = assembly.GetManifestResourceStream(resourceName))
            {
                if (stm == null)
                {
                    throw new System.Exception(string.Format("Stream do resource [{0}] do assembly [{1}] é inexistente.", resourceName, assembly.GetName().Name));
                }

                // The script is read as ASCII line by line and rebuilt with AppendLine, so every
                // line ends with Environment.NewLine. The whole text then runs through
                // ExecuteStatement as one command in the manager's transaction, and its
                // affected-row count is returned.
                using (var reader = new StreamReader(stm, Encoding.ASCII))
                {
                    string line = string.Empty;
                    while ((line = reader.ReadLine()) != null)
                        sb.AppendLine(line);
                }
            }
            return ExecuteStatement(entityManager, sb.ToString());
        }

        #endregion *** Métodos com Retorno void ***
    }
}
