using System;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;

namespace Veltatec.Data.Framework.Dialect
{
    /// <summary>
    /// Base for the engine-specific SQL generators. Subclasses must implement the select, paging,
    /// query and count builders. The defaults here assume SQL Server-style quoting, the '@'
    /// parameter prefix and SCOPE_IDENTITY.
    /// </summary>
    public abstract class Dialect
    {
        /// <summary>
        /// Index-aligned with PossibleClosedQuoteChars: the opener at position i pairs with the
        /// closer at position i, for example '[' with ']'.
        /// </summary>
        public const string PossibleQuoteChars = "`'\"[";
        public const string PossibleClosedQuoteChars = "`'\"]";

        /// <summary>
        /// Constructs the SELECT part of the SQL command string
        /// </summary>
        /// <param name="query">The QueryCommand class defining the query</param>
        /// <param name="maxRows">The maximum number of rows to include in the select. It is applied only when no rows are skipped.</param>
        public abstract string SelectStructure(QueryCommand query, int? maxRows = null);

        /// <summary>
        /// Creates a paging query on top of the pre-generated non-paging query.
        /// </summary>
        /// <param name="queryCommand">The QueryCommand class defining the query</param>
        /// <param name="selectStructure">The pre-generated non-paging query. <see cref="SelectStructure"/></param>
        public abstract string PagingQueryStructure(QueryCommand queryCommand, string selectStructure);

        /// <summary>
        /// Builds a query based on a SQL command and takes care of the number of rows to skip and max rows to return
        /// </summary>
        /// <param name="queryCommand">The QueryCommand class defining the query</param>
        public abstract string QueryStructure(QueryCommand queryCommand);

        /// <summary>
        /// Creates a query that returns the total number of records from the SQL-Query (not taking paging into account)
        /// </summary>
        /// <param name="queryCommand">The QueryCommand class defining the query</param>
        public abstract string CountCommand(QueryCommand queryCommand);

        /// <summary>
        /// Generates the function that casts the field to a date in the select
        /// </summary>
        /// <param name="fieldName">The field to apply the function</param>
        public virtual string CastFieldDateFunction(string fieldName)
        {
            // Example: "d.Created" becomes "CAST(d.Created AS DATE)".
            return string.Format("CAST({0} AS DATE)", fieldName);
        }

        /// <summary>
        /// Returns whether the output parameters output is supported by the dialect
        /// </summary>
        public virtual bool HasOutputParameter
        {
            get { return true; }
        }

        /// <summary>
        /// Returns the prefix used by the db provider for parameterized queries;
        /// e.g. MS SQL Server: '@'; Oracle: ':'
        /// </summary>
        public virtual string ParameterPrefix
        {
            get { return "@"; }
        }

        /// <summary>
        /// The closing quote character that must be used for quoting identifiers
        /// </summary>
        public virtual string CloseQuote
        {
            get { return "\""; }
        }

        /// <summary>
        /// The opening quote character that must be used for quoting identifiers
        /// </summary>
        public virtual string OpenQuote
        {
            get { return "\""; }
        }

        /// <summary>
        /// The character used for open the string.
        /// This char must be used when the query is using parameterized mode.
        /// </summary>
        public virtual string StringQuote
        {
            get { return "'"; }
        }

        /// <summary>
        /// Gets/Sets the block string when a Criteria of many criterions occur
        /// </summary>
        public virtual string OpenBlock
        {
            get { return ""; }
        }

        /// <summary>
        /// Gets/Sets the block string when a Criteria of many criterions occur
        /// </summary>
        public virtual string CloseBlock
        {
            get { return ""; }
        }

        /// <summary>
        /// Gets/Sets the column separator of the column clause
        /// </summary>
        public virtual string ColumnSeparator
        {
            get { return ", "; }
        }

        /// <summary>
        /// Gets/Sets the null value of the attribute typed as string
        /// </summary>
        public virtual string GetNullValue
        {
            get { return "null"; }
        }

        /// <summary>
        /// Gets/Sets the null value of the attribute typed as ForeignKey
        /// </summary>
        public virtual string GetForeignKeyNullValue
        {
            get { return "null"; }
        }

        /// <summary>
        /// Gets/Sets the default datetime format of the database
        /// </summary>
        public virtual string GetDateTimeFormat
        {
            get { return "yyyy-MM-dd HH:mm:ss"; }
        }

        /// <summary>
        /// Gets/Sets the default date format of the database
        /// </summary>
        public virtual string GetDateFormat
        {
            get { return "yyyy-MM-dd"; }
        }

        /// <summary>
        /// Gets/Sets the default time format of the database
        /// </summary>
        public virtual string GetTimeFormat
        {
            get { return "HH:mm:ss"; }
        }

        /// <summary>
        /// Gets/Sets the default database schema
        /// </summary>
        public virtual string DefaultSchema()
        {
            // The empty string means no schema prefix is applied.
            return "";
        }

        /// <summary>
        /// Gets the separator used inside internal aliases
        /// </summary>
        public virtual string InternalAliasSeparator
        {
            // Example: joining "Customer" and "Name" gives "Customer__Name".
            get { return "__"; }
        }

        /// <summary>
        /// Gets the separator character that the database engine uses to separate the Table aliase name and the column name.
        /// </summary>
        public virtual string TableAliasSeparator
        {
            get { return "."; }
        }

        /// <summary>
        /// Gets the character that the database engine uses to open a quote for Table alias.
        /// </summary>
        public virtual string OpenTableAliasQuoteChar
        {
            get { return ""; }
        }

        /// <summary>
        /// Gets the character that the database engine uses to close a quote for Table alias.
        /// </summary>
        public virtual string CloseTableAliasQuoteChar
        {
            get { return ""; }
        }

        /// <summary>
        /// Gets a property that returns whether this database supports Inserts using a Scalar Function.
        /// </summary>
        public virtual bool IsInsertUsingScalar { get; }

        /// <summary>
        /// Gets the Table alias name already quoted for the Database engine.
        /// </summary>
        /// <param name="name">The Tablen name.</param>
        /// <returns>The quoted string.</returns>
        public virtual string GetTableAliasQuoted(string name)
        {
            return this.OpenTableAliasQuoteChar + name + this.CloseTableAliasQuoteChar;
        }

        /// <summary>
        /// Gets the Table alias name already unquoted for the Database engine.
        /// </summary>
        /// <param name="name">The Table alias name.</param>
        /// <returns>The unquoted string.</returns>
        public virtual string GetTableAliasUnQuoted(string name)
        {
            // Strips exactly one character from each end whenever a quote is configured, without
            // checking that the character is really a quote. The input must be in the form
            // GetTableAliasQuoted produced; an empty name with quotes configured throws.
            if (this.OpenTableAliasQuoteChar.Length > 0)
                name = name.Substring(1, name.Length - 1);

            if (this.CloseTableAliasQuoteChar.Length > 0)
                name = name.Substring(0, name.Length - 1);

            return name;
        }

        /// <summary>
        /// Gets the column name already quoted for the Database engine.
        /// </summary>
        /// <param name="name">The column name.</param>
        /// <returns>The quoted string.</returns>
        public virtual string GetColumnQuoted(string name)
        {
            return this.OpenQuote + name + this.CloseQuote;
        }

        public virtual string GetColumnQuotedSensitive(string name)
        {
            return this.OpenQuote + name + this.CloseQuote;
        }

        /// <summary>
        /// Gets the column name already unquoted for the Database engine.
        /// </summary>
        /// <param name="name">The column name.</param>
        /// <returns>The unquoted string.</returns>
        public virtual string GetColumnUnquoted(string name)
        {
            // Removes every occurrence of the quote characters, not just the outer pair. If either
            // quote is empty, String.Replace throws ArgumentException.
            return name.Replace(this.OpenQuote, "").Replace(this.CloseQuote, "");
        }

        /// <summary>
        /// A null result signals that this dialect has no simplified select.
        /// </summary>
        public virtual string SimpleSelectStructure(QueryCommand query)
        {
            return null;
        }

        /// <summary>
        /// Creates a query that returns the total number of records from the SQL-Query considering paging.
        /// </summary>
        /// <param name="queryCommand">That class defines the rules of this Command.</param>
        public virtual string CountPagingCommand(QueryCommand queryCommand)
        {
            // The empty string means paging-aware counting is not supplied by this dialect.
            return "";
        }

        public virtual string GetInsertClause(ColumnAttribute column = null)
        {
            return "INSERT";
        }

        public virtual string GetIntoClause()
        {
            return " INTO";
        }

        public virtual string GetValuesClause(string outputParameterName = null)
        {
            return " VALUES";
        }

        /// <summary>
        /// Classifies a provider error message by its SQL Server message prefix. The match is
        /// case-sensitive, and a null msg throws.
        /// </summary>
        public virtual bool IsMessageErrorKeyViolated(string msg)
        {
            if (msg.StartsWith("Violation of UNIQUE KEY constraint"))
                return true;
            if (msg.StartsWith("Violation of PRIMARY KEY constraint"))
                return true;
            if (msg.StartsWith("Cannot insert duplicate key row in object"))
                return true;

            return false;
        }

        public virtual string GetVerifyTableScript()
        {
            // The empty string means this dialect has no verify-table setup script.
            return "";
        }

        public virtual string GetFieldSumScript(string tableName)
        {
            return "";
        }

        /// <summary>
        /// Returns the SQL fragment appended after an INSERT to read back the generated key into
        /// the output parameter. It returns null when there is no parameter, or when the key
        /// property already holds a value so nothing is generated.
        /// </summary>
        public virtual string InsertReturnStatement(IEntityManager entityManager, IManagedEntity entityInstance, IncrementalKeyAttribute incrementalKey, string parameterName)
        {
            if (parameterName == null)
                return null;

            if (incrementalKey.Column.Property.GetValue(entityInstance, null) != null)
                return null;

            // For identity columns, SCOPE_IDENTITY reads the value created in the current scope,
            // which triggers cannot alter.
            if (incrementalKey.GenerationMethod == Enum.IdGenerationMethodEnum.Identity)
                return "; SET " + ParameterPrefix + parameterName + " = SCOPE_IDENTITY();";

            // Other generation methods compute the key with a max-id command, writing it into the
            // prefixed parameter name.
            return "; " + IdGenerationMethod.GetMaxIdCommand(entityManager, entityInstance, ParameterPrefix + parameterName, false);
        }

        /// <summary>
        /// Shared instance, used wherever no specific engine dialect applies.
        /// </summary>
        public static Dialect Universal = new UniversalDialect();
    }
}
