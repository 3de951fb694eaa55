using Veltatec.Data.Framework.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Veltatec.Data.Utils
{
    /// <summary>
    /// Extension methods for raw SQL and stored procedure calls on an entity manager.
    /// </summary>
    public static class DataUtils
    {
        /// <summary>
        /// Permite executar instruções do tipo SELECT, SELECT INTO, etc. e retorna um <see cref="DataTable">.
        /// </summary>
        public static DataTable ExecuteSelectStatement(this IEntityManager em, string selectQuery)
        {
            return em.GetDataTable(selectQuery);
        }

        /// <summary>
        /// Permite executar comandos SQL que retornam escalares.
        /// </summary>
        public static T ExecuteScalar<T>(this IEntityManager em, string selectQuery)
        {
            // The reader is disposed before returning, so only the first column of the first row
            // is read.
            using (var reader = em.GetDataReader(selectQuery))
            {
                if (!reader.HasRows)
                    return default(T);

                if (!reader.Read())
                    return default(T);

                // A NULL in that column and an empty result both give default(T), so a zero or
                // null result cannot be told apart from no row; a value of another type (MariaDB
                // gives a COUNT as a long) is converted to T.
                if (reader[0] is DBNull)
                    return default(T);
                return reader[0] is T valor ? valor : (T)Convert.ChangeType(reader[0], Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
            }
        }

        /// <summary>
        /// Permite executar Storege Procedures e retorna um valor escalar.
        /// </summary>
        /// <exception cref="InvalidCastException">Various.</exception>
        public static T ExecuteProcedureScalar<T>(this IEntityManager em, string name, IEnumerable<DbParameter> parameters)
        {
            // Opens the connection only when it is closed and leaves it open afterwards; other
            // states such as Broken are passed on unchanged.
            if (em.Connection.State == ConnectionState.Closed)
            {
                em.Connection.Open();
            }

            var command = DataModule.GetCommand(em, name, CommandType.StoredProcedure, parameters);
            // A direct unboxing cast, so T must match the provider's returned type exactly, and a
            // null result fails for value types.
            var returnValue = (T)command.ExecuteScalar();
            return returnValue;
        }

        /// <summary>
        /// Permite executar Storege Procedures e retorna uma <see cref="DbDataReader"/>.
        /// </summary>
        public static DbDataReader ExecuteProcedureReader(this IEntityManager em, string name, IEnumerable<DbParameter> parameters)
        {
            if (em.Connection.State == ConnectionState.Closed)
            {
                em.Connection.Open();
            }

            var command = DataModule.GetCommand(em, name, CommandType.StoredProcedure, parameters);
            // The reader is returned open, so the caller must dispose it; output parameter values
            // are normally not available until it is closed.
            var returnValue = command.ExecuteReader();
            return returnValue;
        }

        public static bool Any(this IEntityManager em, QueryCommand query)
        {
            return em.Any(query.ToSqlString());
        }

        public static bool Any(this IEntityManager em, string selectQuery)
        {
            using (var reader = em.GetDataReader(selectQuery))
            {
                // HasRows is checked before Read, so an empty result returns false without
                // reading.
                return reader.HasRows && reader.Read();
            }
        }

        /// <summary>
        /// Adiciona um <see cref="DbParameter"/> de "entrada" à lista de Parameters.
        /// </summary>
        public static void AddInputParameter(this IList<DbParameter> parameters, IEntityManager em, string parameterName, DbType parameterType, object parameterValue)
        {
            DbParameter parameter = em.CreateParameter(parameterName, parameterType, parameterValue, null);
            parameter.Direction = ParameterDirection.Input;
            parameters.Add(parameter);
        }
        /// <summary>
        /// Adiciona um <see cref="DbParameter"/> de "saída" à lista de Parameters.
        /// </summary>
        public static void AddOutputParameter(this IList<DbParameter> parameters, IEntityManager em, string parameterName, DbType parameterType)
        {
            DbParameter parameter = em.CreateParameter(parameterName, parameterType, null, null);
            parameter.Direction = ParameterDirection.Output;
            parameters.Add(parameter);
        }
        /// <summary>
        /// Retorna o valor do <see cref="DbParameter"/> de retorno na lista de Parameters.
        /// </summary>
        public static object GetOutputParameterValue(this IList<DbParameter> parameters, string parameterName, object defaultValue)
        {
            // Names are matched exactly and case-sensitively, so any prefix such as @ must match
            // the name given when the parameter was added.
            var parameter = parameters.Where(p => p.ParameterName == parameterName).FirstOrDefault();
            if (parameter == null)
                throw new Exception("Parâmetro '" + parameterName + "' inválido.");

            // A DBNull output value comes back as defaultValue; a plain null is returned as it is.
            return Convert.IsDBNull(parameter.Value) ? defaultValue : parameter.Value;
        }
    }
}
