/*
 * Runs Dapper queries on the connection given to the constructor, and turns the results into CSV
 * text wrapped in a CsvResultDTO that uses a semicolon delimiter and CRLF line endings. The
 * Query<T> overloads take their SQL from query.ToString(). CSV comes from one of two paths: the
 * SQL path writes every reader column in SELECT order, and the entity path reads the named
 * properties of mapped entities by reflection. Both paths format each value through
 * ConvertToString. Dispose closes the connection and clears the Connection property, so the
 * instance can't run queries after it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using CsvHelper;
using CsvHelper.Configuration;
using Dapper;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Model.Contracts;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Model.DTOs.Csv;

namespace PelnoDex.PDV.Web.Repository
{
	/// <summary>Repositório canônico PDV. Fornece consultas e exportação CSV.</summary>
    public class Repository : IRepository
    {
		/// <summary>
		/// Used both as the CsvHelper delimiter and in ConvertToString, which turns ";" inside
		/// string values into "|".
		/// </summary>
		private const string DELIMITER = ";";
		/// <summary>
		/// ConvertToString removes only this two-character pair from strings. A lone "\r" or "\n"
		/// is left in the value.
		/// </summary>
		private const string NEW_LINE = "\r\n";

		/// <summary>
		/// The setter is private so that Dispose can set it to null.
		/// </summary>
		protected System.Data.Common.DbConnection Connection { get; private set; }
		protected int EmpresaId { get; }

        public Repository(System.Data.Common.DbConnection connection, int empresaId)
        {
            Connection = connection;
			EmpresaId = empresaId;
        }

        public IEnumerable<T> GetEntities<T>( Query<T> query ) where T : IEntity
        {
            var entities = Connection.Query<T>( query.ToString(), transaction: null );

            return entities;
        }


        public IEnumerable<T> GetEntities<T>( T entity, string selectQuery ) where T : IEntity
        {
			var entities = Connection.Query<T>( selectQuery, transaction: null );

			return entities;
        }


		public IEnumerable<T> GetEntities<T>(T entity, string selectQuery, IDictionary<string, object> parameters) where T : IEntity
        {
			// This is null when the dictionary is null or empty, and Dapper then runs the SQL with
			// no parameters.
			DynamicParameters dynamicParameters = ConvertToDynamicParameters( parameters );

            var entities = Connection.Query<T>(selectQuery, dynamicParameters, transaction: null);

			return entities;
        }

        public T ExecuteScalar<T>(string sql, IDictionary<string, object> parameters)
        {
			DynamicParameters dynamicParameters = ConvertToDynamicParameters( parameters );

			var value = Connection.ExecuteScalar<T>( sql, dynamicParameters, transaction: null );

			return value;
        }

        public T GetEntity<T>( Query<T> query ) where T : IEntity
        {
            // Dapper returns default(T) when there are no rows, which is null for reference types.
            var entity = Connection.QueryFirstOrDefault<T>(query.ToString());

            return entity;
        }

		public T GetEntity<T>( string selectQuery ) where T : IEntity
		{
            var entity = Connection.QueryFirstOrDefault<T>(selectQuery);

			return entity;
        }

		/// <summary>
		/// Get a csv result. Entity name is the class type name
		/// </summary>
		protected CsvResultDTO GetCsvResult<T>() where T : IEntity
		{
			// No query runs here. The result carries the type name and a null csv.
			CsvResultDTO csvResult = NewCsvResult( typeof( T ).Name, csv: null );

			return csvResult;
		}

		/// <summary>
		/// Get a csv result. Entity name is the class type name
		/// </summary>
		protected CsvResultDTO GetCsvResult<T>( T entity, string selectQuery, IDictionary<string, string> fieldsDict ) where T : IEntity
		{
			var entityName = typeof( T ).Name;

			// Only the header row uses these names. The rows come from the reader columns in
			// SELECT order, so the fields line up only if the SELECT has the same number and order
			// of columns.
			IList<string> headers = FiedsExtension.From( fieldsDict ).Names;

			var csv = GetCsv( selectQuery, headers );

			CsvResultDTO csvResult = NewCsvResult( entityName, csv );

			return csvResult;
		}

		/// <summary>
		/// Get a csv result. Entity name is the class type name
		/// </summary>
		protected CsvResultDTO GetCsvResult<T>( Query<T> query ) where T : IEntity
		{
			// Passing query.GetModel() picks the overload that infers T.
			IEnumerable<T> entities = GetEntities( query.GetModel(), query.ToString() );

			// Names and Aliases are matched by position. With Names ["Código"] and Aliases ["Id"],
			// the header is "Código" and each row takes entity.Id.
			CsvResultDTO csvResult = GetCsvResult( entities, query.Fields.Names, query.Fields.Aliases, onValidateEntities: null, onValidateEntity: null );

			return csvResult;
		}

		/// <summary>
		/// Get a csv result. Entity name is the class type name
		/// </summary>
		protected CsvResultDTO GetCsvResult<T>(( Query<T> query, Action<T> onValidateEntity ) tuple) where T : IEntity
		{
			Query<T> query = tuple.query;

			IEnumerable<T> entities = GetEntities( query.GetModel(), query.ToString() );

			CsvResultDTO csvResult = GetCsvResult( entities, query.Fields.Names, query.Fields.Aliases, onValidateEntities: null, onValidateEntity: tuple.onValidateEntity );

			return csvResult;
		}

		/// <summary>
		/// onValidateEntities runs once on the whole sequence before any row is written.
		/// onValidateEntity runs for each entity just before its fields are written.
		/// </summary>
		protected CsvResultDTO GetCsvResult<T>(( Query<T> query, Action<IEnumerable<T>> onValidateEntities, Action<T> onValidateEntity ) tuple) where T : IEntity
        {
			Query<T> query = tuple.query;

			IEnumerable<T> entities = GetEntities( query.GetModel(), query.ToString() );

			CsvResultDTO csvResult = GetCsvResult( entities, query.Fields.Names, query.Fields.Aliases, tuple.onValidateEntities, tuple.onValidateEntity );

			return csvResult;
        }

		protected string GetModelName<T>( T model ) where T : IEntity
		{
			var name = model.GetType().Name;

			return name;
		}

		private CsvResultDTO GetCsvResult<T>( IEnumerable<T> entities, IList<string> headers, IList<string> properties, Action<IEnumerable<T>> onValidateEntities, Action<T> onValidateEntity ) where T : IEntity
		{
			string entityName = typeof( T ).Name;

			var csv = GetCsv( entities, headers, properties, onValidateEntities, onValidateEntity );

			CsvResultDTO csvResult = NewCsvResult( entityName, csv );

			return csvResult;
		}

		/// <summary>
		/// Delimiter and NewLine are set on the result so that a consumer can split the text the
		/// same way it was written.
		/// </summary>
		private CsvResultDTO NewCsvResult( string name, string csv )
		{
			CsvResultDTO csvResult = new CsvResultDTO( name, csv )
			{
				Delimiter = DELIMITER,
				NewLine = NEW_LINE
			};

			return csvResult;
		}

		private string GetCsv( string selectQuery, IList<string> headers )
		{
			string csv;
			var hasItem = false;

			var conn = Connection;

			// The reader is disposed when this using block ends, even if writing throws.
			using ( IDataReader reader = conn.ExecuteReader( selectQuery, transaction: null ) )
			{
				CsvConfiguration csvConfig = new CsvConfiguration( CultureInfo.InvariantCulture )
				{
					HasHeaderRecord = true,
					Delimiter = DELIMITER,
					NewLine = NEW_LINE
				};

				using ( var writer = new StringWriter() )
				using ( var csvWriter = new CsvWriter( writer, csvConfig, leaveOpen: false ) )
				{
					//Write header
					foreach ( var header in headers )
					{
						csvWriter.WriteField( header );
					}
					csvWriter.NextRecord();

					while ( reader.Read() )
					{
						hasItem = true;

						//Write record values
						for ( int i = 0; i < reader.FieldCount; ++i )
						{
							var value = reader[i];

							csvWriter.WriteField( ConvertToString( value ) );
						}
						csvWriter.NextRecord();
					}

					// Flush pushes CsvHelper's buffered fields into the StringWriter before
					// ToString reads it.
					csvWriter.Flush();

					csv = writer.ToString();
				}
			}

			// With no rows, even the header line is dropped and an empty string is returned. The
			// entity-based GetCsv below returns the header line even when there are no entities.
			if ( !hasItem )
			{
				csv = string.Empty;
			}

			return csv;
		}

		private string GetCsv<T>( IEnumerable<T> entities, IList<string> headers, IList<string> properties, Action<IEnumerable<T>> onValidateEntities, Action<T> onValidateEntity ) where T : IEntity
		{
			// A callback that throws stops the export before any text is produced.
			onValidateEntities?.Invoke( entities );

			CsvConfiguration csvConfig = new CsvConfiguration( CultureInfo.InvariantCulture )
			{
				HasHeaderRecord = true,
				Delimiter = DELIMITER,
				NewLine = NEW_LINE
			};

			string csv;

			using ( var writer = new StringWriter() )
			using ( var csvWriter = new CsvWriter( writer, csvConfig, leaveOpen: false ) )
			{
				//Write header
				foreach ( var header in headers )
				{
					csvWriter.WriteField( header );
				}
				csvWriter.NextRecord();

				//Write entity by entity using declared properties
				foreach ( T entity in entities )
				{
					onValidateEntity?.Invoke( entity );

					foreach ( var propertyName in properties )
					{
						// The property is looked up on the runtime type of each entity. A missing
						// name writes no field, so with properties [A, X, B] and X missing, the
						// row is "a;b" under three headers.
						PropertyInfo propertyInfo = entity.GetType().GetProperty( propertyName );
						if ( propertyInfo == null )
						{
							continue;
						}

						var value = propertyInfo.GetValue( entity );

						csvWriter.WriteField( ConvertToString( value ) );
					}
					csvWriter.NextRecord();
				}

				csvWriter.Flush();

				csv = writer.ToString();
			}

			return csv;
		}

		private DynamicParameters ConvertToDynamicParameters( IDictionary<string, object> parameters )
		{
			if ( parameters == null || parameters.Count == 0 )
			{
				return null;
			}

			DynamicParameters dynamicParameters = new DynamicParameters( parameters );

			return dynamicParameters;
		}

		private string ConvertToString( object value )
		{
			// Both null and DBNull become an empty field.
			if ( value == null || value == DBNull.Value )
			{
				return string.Empty;
			}

			var valueType = value.GetType();

			var typeCode = Type.GetTypeCode( valueType );

			switch ( typeCode )
			{
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					// Each value is converted to double and formatted with EN_US, so 12.5m becomes
					// "12.5".
					return string.Format( CultureUtils.EN_US, "{0}", Convert.ToDouble( value ) );
				case TypeCode.DateTime:
					return string.Format( CultureUtils.EN_US, "{0:yyyy/MM/dd HH:mm:ss}", value );
				case TypeCode.Boolean:
					// True becomes "1" and false becomes "0".
					return string.Format( CultureUtils.EN_US, "{0}", Convert.ToInt16( value ) );
				case TypeCode.String:
					// The input " a;b\"c " becomes "a|bc": the delimiter is swapped for "|", the
					// quote is removed, and the result is trimmed.
					var strVal = ( (string)value ).Replace( DELIMITER, "|" );
					var strValEscaped = strVal.Replace( NEW_LINE, string.Empty )
											  .Replace( "\\", string.Empty )
											  .Replace( "\"", string.Empty );
					var encodedStrVal = string.Format( CultureUtils.EN_US, "{0}", strValEscaped ).Trim();
					return encodedStrVal;
			}

			// All other types, such as integers, are formatted with EN_US.
			return string.Format( CultureUtils.EN_US, "{0}", value );
		}

		#region IDispose

		protected void CloseConnection()
		{
			try
			{
				// Only an open connection is closed. Any exception is swallowed so that Dispose
				// can't throw.
				if ( Connection?.State == ConnectionState.Open )
				{
					Connection.Close();
				}
			}
			catch { }
		}

		/// <summary>
		/// Dispose(false) touches nothing, so the finalizer leaves the connection alone.
		/// </summary>
		~Repository()
		{
			Dispose( false );
		}

		public void Dispose()
		{
			Dispose( true );

			GC.SuppressFinalize( this );
		}

		protected virtual void Dispose( bool disposing )
		{
			if ( disposing )
			{
				CloseConnection();

				// After this, the Connection property is null for the rest of the instance's life.
				Connection = null;
			}
		}

		#endregion
    }
}
