/*
 * Lists the supported database kinds. Each member carries a display description, the full type
 * name of its dialect class, a provider name, and a connection string pattern with numbered
 * placeholders. Members take implicit values by order, from MssqlServer 0 to SqliteAndroid 8, so
 * inserting a member shifts every value after it.
 */
using System;
using System.ComponentModel;

namespace Veltatec.Data.Framework.Enum
{
     public enum DatabaseTypeEnum
	{
		/// <summary>
		/// By its keys, the pattern uses {0} for the server, {1} for the database, {2} for the user
		/// and {3} for the password, with pooling off.
		/// </summary>
		[Description("SQL Server 2008")]
		[Attributes.Dialect (Name = "Veltatec.Data.Framework.Dialect.MsSql2008Dialect")]
		[Attributes.DatabaseProvider (Name = "System.Data.SqlClient")]
		[Attributes.ConnectionString(Value = "Data Source={0}; Initial Catalog={1}; Persist Security Info=false; User Id={2}; Password={3}; Pooling=false" )]
		MssqlServer,

		/// <summary>
		/// Adds Application Name at {5} and skips {4}. Formatting this pattern with string.Format
		/// therefore needs at least six arguments, or it throws FormatException.
		/// </summary>
		[Description("SQL Server 2012")]
		[Attributes.Dialect (Name = "Veltatec.Data.Framework.Dialect.MsSql2012Dialect")]
		[Attributes.DatabaseProvider (Name = "System.Data.SqlClient")]
		[Attributes.ConnectionString(Value = "Data Source={0}; Initial Catalog={1}; Persist Security Info=false; User Id={2}; Password={3}; Pooling=false; Application Name={5}" )]
		MssqlServer2012,

		/// <summary>
		/// The port is fixed at 5432 in the pattern, not taken from a placeholder.
		/// </summary>
		[Description("Postgres SQL")]
        [Attributes.Dialect (Name = "Veltatec.Data.Framework.Dialect.PostgresDialect")]
		[Attributes.DatabaseProvider (Name = "Npgsql")]
		[Attributes.ConnectionString(Value = "Host={0}; Database={1}; Port=5432; User Id={2}; Password={3}; Pooling=false" )]
		Postgres,

		/// <summary>
		/// Does not set pooling. It enables local infile loading and user variables.
		/// </summary>
		[Description("MySQL")]
		[Attributes.Dialect (Name = "Veltatec.Data.Framework.Dialect.MySqlDialect")]
		[Attributes.DatabaseProvider (Name = "MySql.Data.MySqlClient")]
		[Attributes.ConnectionString(Value = "Server={0}; Database={1}; Uid={2}; Pwd={3}; AllowLoadLocalInfile=True; AllowUserVariables=True" )]
		MySql,

		/// <summary>
		/// Oracle has none of the attributes, so looking up its description, dialect, provider or
		/// connection string finds nothing.
		/// </summary>
		Oracle,
		
		/// <summary>
		/// Uses only {1}, the database, as the data source.
		/// </summary>
		[Description("SQLite")]
		[Attributes.Dialect (Name = "Veltatec.Data.Framework.Dialect.SQLiteDialect")]
		[Attributes.DatabaseProvider (Name = "System.Data.SQLite")]
		[Attributes.ConnectionString(Value = "Data Source={1}; Version=3;" )]
		Sqlite,

		[Description("Firebird SQL")]
		[Attributes.Dialect (Name = "Veltatec.Data.Framework.Dialect.FirebirdDialect")]
		[Attributes.DatabaseProvider (Name = "FirebirdSql.Data.FirebirdClient")]
		[Attributes.ConnectionString(Value = "Data Source={0}; Database={1}; User={2}; Password={3}; Dialect=3; Pooling=false" )]
		Firebird,

		/// <summary>
		/// Shares the dialect and provider of Firebird, and adds {4} as the client library with
		/// ServerType=1.
		/// </summary>
		[Description("Firebird SQL Embedded")]
		[Attributes.Dialect (Name = "Veltatec.Data.Framework.Dialect.FirebirdDialect")]
		[Attributes.DatabaseProvider (Name = "FirebirdSql.Data.FirebirdClient")]
		[Attributes.ConnectionString(Value = "Data Source={0}; Database={1}; User={2}; Password={3}; Dialect=3; ClientLibrary={4}; ServerType=1; Charset=NONE;")]
		FirebirdEmbedded,
		
		/// <summary>
		/// Same dialect as Sqlite, but with the Mono.Data.Sqlite provider and no Version key.
		/// </summary>
		[Description("SQLiteAndroid")]
		[Attributes.Dialect (Name = "Veltatec.Data.Framework.Dialect.SQLiteDialect")]
		[Attributes.DatabaseProvider (Name = "Mono.Data.Sqlite")]
		[Attributes.ConnectionString(Value = "Data Source={1};" )]
		SqliteAndroid
	}
}
