/*
 * Wraps a DbConnection and a company id, set through Configure or copied from another repository,
 * and runs SQL through Dapper to return entities, scalars or CSV exports. CSV text is built in two
 * ways: by reading a data reader row by row for a raw select, or by reading already loaded
 * entities through reflection, with optional callbacks that see the whole collection and then each
 * entity. Both ways write a header row, use the same delimiter and line end, and turn every value
 * into text with ConvertToString so numbers, dates and booleans come out the same whatever the
 * server culture. Configure must run before any query, and disposing closes the connection and
 * clears the reference.
 */
using Dapper;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Model.Contracts;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    /// <summary>
    /// Implementa métodos para acesso ao repositório de dados.
    /// </summary>
    public class Repository : IRepository, IDisposable
    {
        // Atributos constantes.
        private const string DELIMITER = ";";
        /// <summary>
        /// NewCsvResult attaches both constants to every result, and ConvertToString strips them
        /// out of string values so a single field cannot add an extra column or line.
        /// </summary>
        private const string NEW_LINE = "\r\n";

        /// <summary>
        /// A conexão com o repositório de dados.
        /// </summary>
        public DbConnection Connection { get; private set; }

        /// <summary>
        /// A empresa.
        /// </summary>
        public int EmpresaId { get; private set; }

        /// <inheritdoc/>
        public Repository() { }

        /// <inheritdoc/>
        public void Configure(DbConnection dbConnection, int empresaId)
        {
            // The connection is stored as given, without being opened or checked, and every query
            // method uses it directly.
            this.Connection = dbConnection;
            this.EmpresaId = empresaId;
        }

        /// <inheritdoc/>
        public void ConfigureFromRepository(IRepository repository)
        {
            // A null source leaves the current connection and company unchanged.
            if (repository == null)
            {
                return;
            }

            // Both repositories then share one connection object, so disposing either one closes
            // it for the other.
            Configure(repository.Connection, repository.EmpresaId);
        }

        /// <inheritdoc/>
        public IEnumerable<T> GetEntities<T>(Query<T> query) where T : IEntity
        {
            // Query<T>.ToString supplies the whole SQL text and no parameters are passed, so any
            // filter values must already be in that text.
            return Connection.Query<T>(query.ToString());
        }

        /// <inheritdoc/>
        public IEnumerable<T> GetEntities<T>(T entity, string selectQuery) where T : IEntity
        {
            // The entity argument only lets the compiler infer T; GetCsvResult(Query) passes
            // query.GetModel() for that reason.
            return Connection.Query<T>(selectQuery);
        }

        /// <inheritdoc/>
        public IEnumerable<T> GetEntities<T>(T entity, string selectQuery, IDictionary<string, object> parameters) where T : IEntity
        {
            return Connection.Query<T>(selectQuery, ConvertToDynamicParameters(parameters));
        }

        /// <inheritdoc/>
        public T ExecuteScalar<T>(string sql, IDictionary<string, object> parameters)
        {
            return Connection.ExecuteScalar<T>(sql, ConvertToDynamicParameters(parameters));
        }

        /// <inheritdoc/>
        public T GetEntity<T>(Query<T> query) where T : IEntity
        {
            // With no matching row this returns default(T), and any rows after the first are
            // ignored.
            return Connection.QueryFirstOrDefault<T>(query.ToString());
        }

        /// <inheritdoc/>
        public T GetEntity<T>(string selectQuery) where T : IEntity
        {
            return Connection.QueryFirstOrDefault<T>(selectQuery);
        }

        /// <inheritdoc/>
        protected CsvResult GetCsvResult<T>() where T : IEntity
        {
            // Gives a result named after the entity type with no CSV text and a count of zero.
            return NewCsvResult(typeof(T).Name, null, 0);
        }

        /// <inheritdoc/>
        protected CsvResult GetCsvResult<T>(T entity, string selectQuery, IDictionary<string, string> fieldsDict) where T : IEntity
        {
            var name = typeof(T).Name;
            // Only the dictionary's Names become the header; GetCsv writes the reader's columns by
            // position, so the select's column list must match those names in number and order.
            var headers = (IList<string>)fieldsDict.From().Names;

            var csv = GetCsv(selectQuery, headers, out int count);

            return NewCsvResult(name, csv, count);
        }

        /// <inheritdoc/>
        protected CsvResult GetCsvResult<T>(T entity, IList<T> entities, IDictionary<string, string> fieldsDict) where T : IEntity
        {
            var name = typeof(T).Name;
            var fields = fieldsDict.From();

            // Names become the header cells and Aliases are the property names read from each
            // entity; the two defaults mean no validation callbacks run.
            var csv = GetCsv(entities, fields.Names, fields.Aliases, default, default, out int count);
            return NewCsvResult(name, csv, count);
        }

        /// <inheritdoc/>
        protected CsvResult GetCsvResult<T>(Query<T> query) where T : IEntity
        {
            // Loads every row into memory first, then builds the CSV from the properties named by
            // the query's aliases.
            var entities = GetEntities(query.GetModel(), query.ToString());
            return GetCsvResult(entities, query.Fields.Names, query.Fields.Aliases, default, default);
        }

        /// <inheritdoc/>
        protected CsvResult GetCsvResult<T>((Query<T>, Action<T>) tuple) where T : IEntity
        {
            var (query, onValidateEntity) = tuple;
            var entities = GetEntities(query.GetModel(), query.ToString());
            // The callback runs on each entity just before its row is written, so any value it
            // changes goes into the file.
            return GetCsvResult(entities, query.Fields.Names, query.Fields.Aliases, default, onValidateEntity);
        }

        /// <inheritdoc/>
        protected CsvResult GetCsvResult<T>((Query<T>, Action<IEnumerable<T>>, Action<T>) tuple) where T : IEntity
        {
            var (query, onValidateEntities, onValidateEntity) = tuple;
            var entities = GetEntities(query.GetModel(), query.ToString());
            // onValidateEntities sees the whole collection before the header is written; if it
            // throws, no CSV is produced.
            return GetCsvResult(entities, query.Fields.Names, query.Fields.Aliases, onValidateEntities, onValidateEntity);
        }

        /// <inheritdoc/>
        protected static string GetModelName<T>(T model) where T : IEntity
        {
            return model.GetType().Name;
        }

        /// <inheritdoc/>
        private CsvResult GetCsvResult<T>(IEnumerable<T> entities, IList<string> headers, IList<string> properties,
            Action<IEnumerable<T>> onValidateEntities, Action<T> onValidateEntity) where T : IEntity
        {
            var name = typeof(T).Name;

            var csv = GetCsv(entities, headers, properties, onValidateEntities, onValidateEntity, out int count);

            return NewCsvResult(name, csv, count);
        }

        /// <inheritdoc/>
        private CsvResult NewCsvResult(string name, string csv, int count)
        {
            return new CsvResult(name, csv, count)
            {
                Delimiter = DELIMITER,
                NewLine = NEW_LINE
            };
        }

        /// <summary>
        /// Retorna o csv da consulta.
        /// </summary>
        private string GetCsv(string selectQuery, IList<string> headers, out int count)
        {
            count = default;
            string csv;

            // The using declaration keeps the reader open until the method returns, after the
            // writers are done.
            using var dataReader = Connection.ExecuteReader(selectQuery);
            var csvConfiguration = new CsvHelper.Configuration.CsvConfiguration(CultureInfo.InvariantCulture)
            {
                HasHeaderRecord = true,
                Delimiter = DELIMITER,
                NewLine = NEW_LINE
            };
            var hasRecord = false;

            using (var writer = new StringWriter())
            using (var csvWriter = new CsvHelper.CsvWriter(writer, csvConfiguration))
            {
                foreach (var item in headers)
                {
                    csvWriter.WriteField(item);
                }
                csvWriter.NextRecord();

                // Each row writes every reader column by index, whatever the number of headers.
                while (dataReader.Read())
                {
                    hasRecord = true;

                    for (int i = 0; i < dataReader.FieldCount; i++)
                    {
                        var value = dataReader[i];
                        csvWriter.WriteField(ConvertToString(value));
                    }

                    csvWriter.NextRecord();
                    count++;
                }

                csvWriter.Flush();
                csv = writer.ToString();
            }

            // With no rows the header-only text is dropped and an empty string is returned, while
            // count stays 0.
            if (!hasRecord)
            {
                csv = string.Empty;
            }

            return csv;
        }

        /// <summary>
        /// Retorna o csv da entidade.
        /// </summary>
        private string GetCsv<T>(IEnumerable<T> entities, IList<string> headers, IList<string> properties,
            Action<IEnumerable<T>> onValidateEntities, Action<T> onValidateEntity, out int count) where T : IEntity
        {
            count = default;

            onValidateEntities?.Invoke(entities);

            var csvConfiguration = new CsvHelper.Configuration.CsvConfiguration(CultureInfo.InvariantCulture)
            {
                HasHeaderRecord = true,
                Delimiter = DELIMITER,
                NewLine = NEW_LINE
            };
            string csv;
            using (var writer = new StringWriter())
            using (var csvWriter = new CsvHelper.CsvWriter(writer, csvConfiguration))
            {
                foreach (var item in headers)
                {
                    csvWriter.WriteField(item);
                }
                csvWriter.NextRecord();

                // Unlike the reader path, an empty collection still returns the header line with a
                // count of 0.
                foreach (var item in entities)
                {
                    onValidateEntity?.Invoke(item);

                    foreach (var property in properties)
                    {
                        // The property is looked up by exact name on the entity's runtime type; a
                        // name with no matching property writes no cell, so every alias must match
                        // a property for values to line up under their headers.
                        var info = item.GetType().GetProperty(property);
                        if (info is null)
                        {
                            continue;
                        }

                        var value = info.GetValue(item, null);
                        csvWriter.WriteField(ConvertToString(value));
                    }
                    csvWriter.NextRecord();
                    count++;
                }

                csvWriter.Flush();
                csv = writer.ToString();
            }

            return csv;
        }

        /// <summary>
        /// Converte o dicionário de parâmetros para o Dapper.
        /// </summary>
        private static DynamicParameters ConvertToDynamicParameters(IDictionary<string, object> parameters)
        {
            // A null return lets Dapper run the statement with no parameters, for both a null and
            // an empty dictionary.
            if (parameters is null || parameters.Count == 0)
            {
                return null;
            }

            return new DynamicParameters(parameters);
        }

        /// <summary>
        /// Converte o valor para string.
        /// </summary>
        private static string ConvertToString(object value)
        {
            // DBNull comes from the reader path and null from unset entity properties; both become
            // an empty field.
            if (value == null || value == DBNull.Value)
            {
                return string.Empty;
            }

            string result;
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    result = string.Format(CultureUtils.EN_US, "{0}", Convert.ToDouble(value));
                    break;

                case TypeCode.DateTime:
                    // Year first, 24-hour clock, whole seconds, no fraction or offset; the slashes
                    // in the custom format are date separators taken from CultureUtils.EN_US.
                    result = string.Format(CultureUtils.EN_US, "{0:yyyy/MM/dd HH:mm:ss}", value);
                    break;

                case TypeCode.Boolean:
                    // 0 = false, 1 = true
                    result = string.Format(CultureUtils.EN_US, "{0}", Convert.ToInt16(value));
                    break;

                case TypeCode.String:
                    //avoid break csv by changing delimiter in values
                    var ajustedValue = ((string)value).Replace(DELIMITER, "|");
                    // After each semicolon becomes "|", CRLF pairs, backslashes and double quotes
                    // are removed and the ends trimmed, so a;b"c followed by CRLF becomes a|bc; a
                    // lone CR or LF is kept.
                    result = ajustedValue.Replace(NEW_LINE, string.Empty).Replace("\\", string.Empty)
                                .Replace("\"", string.Empty).Trim();
                    break;

                default:
                    // Integer types, characters, Guids and any other type use their default text
                    // form under CultureUtils.EN_US.
                    result = string.Format(CultureUtils.EN_US, "{0}", value);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Fecha a conexão com o repositório.
        /// </summary>
        protected void CloseConnection()
        {
            try
            {
                // Only an open connection is closed, and any exception from Close is swallowed, so
                // disposal does not throw from here.
                if (Connection?.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
            }
            catch
            {
                // SKIP
            }
        }

        /// <inheritdoc/>
        ~Repository() => Dispose(false);

        /// <inheritdoc/>
        public void Dispose()
        {
            // Runs the full cleanup, then stops the finalizer from running, since Dispose(false)
            // would do nothing anyway.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc/>
        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose touches the connection; from the finalizer the connection
            // object is left alone.
            if (disposing)
            {
                CloseConnection();
                // With the reference cleared, any later query on this repository fails instead of
                // reusing the closed connection.
                Connection = null;
            }
        }
    }
}
