/*
 * Builds SQL Server statements for the framework: insert fragments that capture a generated key,
 * select, paging and count statements, and schema helper scripts. Paging uses ROW_NUMBER.
 * SelectStructure adds a ROWNUMBER column to the inner select, and PagingQueryStructure filters on
 * it in an outer query, so the two must agree on when that column exists. Key capture spans three
 * calls. GetInsertClause declares @IDTable, GetValuesClause adds an OUTPUT into it, and
 * InsertReturnStatement reads the key back from it or from SCOPE_IDENTITY.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;

namespace Veltatec.Data.Framework.Dialect
{
    public class MsSql2008Dialect : Dialect
    {
        #region Insert

        /// <summary>Gets the insert clause.</summary>
        /// <param name="column">The column.</param>
        /// <returns>This property is used to get the mssql2008 version of the insert clause.</returns>
        public override string GetInsertClause(ColumnAttribute column = null)
        {
            if (column != null)
            {
                return "DECLARE @IDTable TABLE (ID " + column.GetColumnTypeScript() + ");\nINSERT";
            }
            return "INSERT";
        }

        public override string GetIntoClause()
        {
            return " INTO";
        }

        /// <summary>Gets the insert values clause.</summary>
        /// <param name="outputParameterName">Name of the output parameter.</param>
        /// <returns>This property is used to get the mssql2008 version of the insert values clause.</returns>
        public override string GetValuesClause(string outputParameterName = null)
        {
            if (outputParameterName != null)
            {
                return "\nOUTPUT INSERTED." + outputParameterName + " INTO @IDTable\nVALUES";
            }
            return base.GetValuesClause(outputParameterName);
        }

        #endregion Insert

        #region Dialect

        #region OpenCloseQuotes

        /// <summary>Gets the close quote.</summary>
        public override string CloseQuote
        {
            get { return "]"; }
        }

        /// <summary>Gets the open quote.</summary>
        public override string OpenQuote
        {
            get { return "["; }
        }

        /// <summary>Gets the column separator.</summary>
        public override string ColumnSeparator
        {
            get { return ", "; }
        }

        /// <summary>Gets the null value.</summary>
        public override string GetNullValue
        {
            get { return "null"; }
        }

        /// <summary>Defaults the schema.</summary>
        public override string DefaultSchema()
        {
            return "dbo";
        }

        #endregion OpenCloseQuotes

        #region QueryStructure

        public override string SelectStructure(QueryCommand query, int? maxRows = null)
        {
            string innerRowsCtr = "";
            // ROWNUMBER follows the ORDER BY when there is one, because ROW_NUMBER() OVER
            // requires one. Without it, ROWNUMBER is produced only when rows are skipped, in no
            // given order; otherwise PagingQueryStructure adds no row filters.
            if (!query.IsNotPrintOrderBy)
            {
                if (query.OrderByCollection.Count > 0)
                {
                    innerRowsCtr = string.Format("ROW_NUMBER() OVER ({0}) as [ROWNUMBER],", query.OrderByCollection);
                }
            }
            if (innerRowsCtr == "" && query.SkipRows > 0)
                innerRowsCtr = "ROW_NUMBER() OVER (ORDER BY (SELECT 0)) as [ROWNUMBER],";

            string firstClauseExpr = "";
            // TOP applies only when nothing is skipped and no ROWNUMBER is produced. Otherwise every
            // row must reach the outer ROWNUMBER filter.
            if (maxRows != null && maxRows >= 0 && query.SkipRows == 0 && innerRowsCtr == "")
            {
                firstClauseExpr = string.Format("TOP {0}", maxRows);
            }

            // TOP, when present, comes right after SELECT and before the ROWNUMBER column. The
            // statement carries no ORDER BY of its own, so ordering reaches the rows only through
            // ROWNUMBER.
            var stmt = string.Format("SELECT {4} {0} {1} {2} {3}", innerRowsCtr, query.GetFieldsQuoted(), query.FromToString(query.TableAliases), query.WhereString(), firstClauseExpr);

            return stmt;
        }

        /// <summary>
        /// Example: SkipRows 20 and MaxRows 10 give "WHERE 1=1 AND [QUERY].[ROWNUMBER] &gt; 20 AND
        /// [QUERY].[ROWNUMBER] &lt;= 30". The "1=1" lets each filter begin with AND whether or not
        /// the other filter is present.
        /// </summary>
        public override string PagingQueryStructure(QueryCommand queryCommand, string selectStructure)
        {
            string skipClauseExpr = "";
            if (queryCommand.SkipRows > 0)
                skipClauseExpr = string.Format("AND [QUERY].[ROWNUMBER] > {0}", queryCommand.SkipRows);

            string rowsClauseExpr = "";

            // These are the same conditions under which SelectStructure adds ROWNUMBER, so the
            // outer filter never names a column the inner select lacks. A null MaxRows makes the
            // inner comparison false, which leaves only the lower bound.
            if (queryCommand.SkipRows > 0 || (!queryCommand.IsNotPrintOrderBy && queryCommand.OrderByCollection.Count > 0))
                if (queryCommand.MaxRows > 0)
                    rowsClauseExpr = string.Format("AND [QUERY].[ROWNUMBER] <= {0}", queryCommand.SkipRows + queryCommand.MaxRows);

            var stmt = string.Format("SELECT * FROM ({0}) [QUERY] WHERE 1=1 {1} {2}", selectStructure, skipClauseExpr, rowsClauseExpr);

            return stmt;
        }

        public override string QueryStructure(QueryCommand queryCommand)
        {
            // MaxRows reaches SelectStructure, which uses TOP only when no ROWNUMBER is produced.
            // Otherwise the outer ROWNUMBER filter limits the rows.
            return PagingQueryStructure(queryCommand, SelectStructure(queryCommand, queryCommand.MaxRows));
        }

        #endregion QueryStructure

        #region CountCommand

        /// <summary>
        /// No maxRows is passed, so no TOP is added and every matching row is counted.
        /// </summary>
        public override string CountCommand(QueryCommand queryCommand)
        {
            string stmt = string.Format("SELECT COUNT(*) FROM ({0}) [QUERY]", SelectStructure(queryCommand));

            return stmt;
        }

        /// <summary>
        /// Counts the rows left inside the ROWNUMBER bounds, which is the current page.
        /// </summary>
        public override string CountPagingCommand(QueryCommand queryCommand)
        {
            string stmt = string.Format("SELECT COUNT(*) FROM ({0}) [QUERY]", PagingQueryStructure(queryCommand, SelectStructure(queryCommand)));

            return stmt;
        }

        #endregion CountCommand

        #region Verify

        /// <summary>
        /// Gets the verify table script.
        /// </summary>
        public override string GetVerifyTableScript()
        {
            string script =
            @"IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'TbSys_Verify') AND type in (N'U'))
                            BEGIN
                            CREATE TABLE " + GetColumnQuoted("TbSys_Verify") + @" (
                                TableName VARCHAR(300) NOT NULL,
                                MD5Hash VARCHAR(32) NOT NULL,
                                PRIMARY KEY(TableName)     
                            )
                            END";

            return script;
        }

        /// <summary>
        /// Sums the Identity column with nulls counted as 0, and returns 0 rather than null for an
        /// empty table.
        /// </summary>
        public override string GetFieldSumScript(string tableName)
        {
            return string.Format("SELECT COALESCE(CAST(SUM(COALESCE({0}, 0)) AS NUMERIC), 0) FROM {1}", GetColumnQuoted("Identity"), GetTableAliasQuoted(tableName));
        }

        #endregion Verify

        #endregion Dialect

        #region InsertUsingSelect

        public override string InsertReturnStatement(IEntityManager entityManager, IManagedEntity entityInstance, IncrementalKeyAttribute incrementalKey, string parameterName)
        {
            if (parameterName == null)
                return null;

            if (incrementalKey.Column.Property.GetValue(entityInstance, null) != null)
                return null;
            
            if (incrementalKey.GenerationMethod == IdGenerationMethodEnum.Identity)
                return "; SET " + ParameterPrefix + parameterName + " = SCOPE_IDENTITY();";

            return "; SELECT TOP 1 " + ParameterPrefix + parameterName + " = ID FROM @IDTable";
        }

        #endregion InsertUsingSelect
    }
}
