/*
 * Builds SQL Server statements that page with OFFSET/FETCH. SelectStructure renders the select
 * with its ORDER BY last, and PagingQueryStructure appends OFFSET and FETCH to that same text
 * instead of wrapping it. The count commands wrap the select in SELECT COUNT(*) after temporarily
 * replacing the command's OrderByCollection with a new one, then put the original back. Generated
 * keys are captured in three steps: GetInsertClause declares @IDTable, GetValuesClause outputs
 * into it, and InsertReturnStatement reads from it or from SCOPE_IDENTITY.
 */
using System.Collections.Generic;
using System.Text;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;

namespace Veltatec.Data.Framework.Dialect
{
    public class MsSql2012Dialect : Dialect
    {
        #region Insert

        /// <summary>Gets the insert clause.</summary>
        /// <param name="column">The column.</param>
        /// <returns>This property is used to get the mssql2012 version of the insert clause.</returns>
        public override string GetInsertClause(ColumnAttribute column = null)
        {
            if(column != null)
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
        /// <returns>This property is used to get the mssql2012 version of the insert values clause.</returns>
        public override string GetValuesClause(string outputParameterName = null)
        {
            if (outputParameterName != null)
            {
                return "\nOUTPUT INSERTED." + outputParameterName + " INTO @IDTable\nVALUES";
            }
            return base.GetValuesClause(outputParameterName);
        }

        #endregion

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
            return"dbo";
        }

        #endregion

        #region QueryStructure

        /// <summary>
        /// TOP is used only when nothing is skipped, and OFFSET only when rows are skipped, so the
        /// two never appear together; SQL Server rejects that combination in one query. ORDER BY
        /// goes last so PagingQueryStructure can append OFFSET/FETCH right after it. Format item
        /// {0} is always an empty string.
        /// </summary>
        public override string SelectStructure(QueryCommand query, int? maxRows = null)
        {
            string firstClauseExpr = "";
            string orderby = "";
            if (maxRows != null && maxRows >= 0  && query.SkipRows == 0)
            {
                firstClauseExpr = string.Format("TOP {0}", maxRows);
            }

            if (!query.IsNotPrintOrderBy)
            {
                orderby = query.OrderByCollection.ToString();
            }

            var stmt = string.Format("SELECT {4} {0} {1} {2} {3} {5}", "", query.GetFieldsQuoted(), query.FromToString(query.TableAliases), query.WhereString(), firstClauseExpr, orderby);

            return stmt;
        }

        /// <summary>
        /// Appends to the select text rather than nesting it, because OFFSET/FETCH must follow the
        /// statement's own ORDER BY.
        /// </summary>
        public override string PagingQueryStructure(QueryCommand queryCommand, string selectStructure)
        {
            string offsetClauseExpr = "";
            string fetchClauseExpr = "";

            // OFFSET/FETCH is added only when there is an ORDER BY and SkipRows > 0. A null
            // MaxRows makes the comparison false, so only the OFFSET is added. Example: SkipRows 20 and
            // MaxRows 10 give "OFFSET 20 ROWS FETCH NEXT 10 ROWS ONLY".
            if (queryCommand.OrderByCollection.Count > 0 && queryCommand.SkipRows > 0)
            {
                offsetClauseExpr = string.Format("OFFSET {0} ROWS", queryCommand.SkipRows);
                if (queryCommand.MaxRows >= 0)
                    fetchClauseExpr = string.Format("FETCH NEXT {0} ROWS ONLY", queryCommand.MaxRows);
            }

            var stmt = string.Format("{0} {1} {2}", selectStructure, offsetClauseExpr, fetchClauseExpr);

            return stmt;
        }

        /// <summary>
        /// Columns are the raw ColumnName values joined by commas, and the table is the mapped
        /// name; neither is quoted.
        /// </summary>
        public override string SimpleSelectStructure(QueryCommand query)
        {
            StringBuilder sbSelect = new StringBuilder();
            foreach (KeyValuePair<string, Field> field in query.SelectFieldsCollection)
            {
                sbSelect.Append(string.Format("{0},", field.Value.ColumnName));
            }
            if (sbSelect.Length > 0)
                sbSelect.Remove(sbSelect.Length - 1, 1);

            StringBuilder clause = new StringBuilder();

            string firstClauseExpr = "";
            if (query.MaxRows != null && query.MaxRows >= 0 && query.SkipRows == 0)
            {
                firstClauseExpr = string.Format("TOP {0}", query.MaxRows);
            }

            clause.Append(string.Format("SELECT {2} {0} FROM {1}", sbSelect, query.EntityInstance.TableAttribute.Name, firstClauseExpr));

            if (query.Criteria != null)
            {
                //garante a montagem da clausula where para os critérios com outras tabelas
                DetachedCriteria criteria = DetachedCriteria.SetPrintTableNameAsAlias(query.Criteria, true);
                clause.Append(" WHERE " + criteria.ToSqlString());
            }

            if (!query.IsNotPrintOrderBy)
            {
                clause.Append(" " + (query.OrderByCollection.ToSimpleString()));
            }

            //for SQL Server 2012
            if (StringUtils.IsEmpty(firstClauseExpr))
            {
                // Requires SkipRows > 0, which already rules out TOP, so this branch runs only in
                // the OFFSET case. Example: SkipRows 40 and MaxRows 20 append " OFFSET 40 ROWS
                // FETCH NEXT 20 ROWS ONLY" after the ORDER BY.
                if (query.OrderByCollection.Count > 0 && query.SkipRows > 0)
                {
                    clause.Append(string.Format(" OFFSET {0} ROWS", query.SkipRows));
                    if (query.MaxRows >= 0)
                        clause.Append(string.Format(" FETCH NEXT {0} ROWS ONLY", query.MaxRows));
                }
            }

            return clause.ToString();
        }

        /// <summary>
        /// MaxRows becomes TOP only when SkipRows is 0. When rows are skipped, it becomes FETCH
        /// NEXT in PagingQueryStructure.
        /// </summary>
        public override string QueryStructure(QueryCommand queryCommand)
        {
            return PagingQueryStructure(queryCommand, SelectStructure(queryCommand, queryCommand.MaxRows));
        }

        #endregion

        #region CountCommand

        public override string CountCommand(QueryCommand queryCommand)
        {
            // não deve imprimir a clausula order by para não dar erro de banco de dados.
            // deve "limpar" temporariamente o OrderbyCollection do Query.
            var orderByCollection = queryCommand.OrderByCollection;
            // The swap changes the caller's command itself. The original is put back only if
            // SelectStructure returns, because no try/finally guards the restore.
            queryCommand.OrderByCollection = new OrderByCollection();

            string stmt = string.Format("SELECT COUNT(*) FROM ({0}) [QUERY]", SelectStructure(queryCommand));

            // Without this line the command would keep the replacement collection, and later
            // statements built from it would have no ordering.
            queryCommand.OrderByCollection = orderByCollection;

            return stmt;
        }

        public override string CountPagingCommand(QueryCommand queryCommand)
        {
            // não deve imprimir a clausula order by para não dar erro de banco de dados.
            // deve "limpar" temporariamente o OrderbyCollection do Query.
            var orderByCollection = queryCommand.OrderByCollection;
            queryCommand.OrderByCollection = new OrderByCollection();

            // PagingQueryStructure also sees the replacement collection. Its OFFSET/FETCH branch
            // therefore depends on that collection's Count, not on the real ordering.
            string stmt = string.Format("SELECT COUNT(*) FROM ({0}) [QUERY]", PagingQueryStructure(queryCommand, SelectStructure(queryCommand)));

            queryCommand.OrderByCollection = orderByCollection;

            return stmt;
        }

        #endregion

        #region Verify

        /// <summary>
        /// Gets the verify table script.
        /// </summary>
        public override string GetVerifyTableScript()
        {
            // Creates the table only after sys.objects shows no user table with that name, so
            // running the script again does nothing.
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
        /// Nulls count as 0, and the outer COALESCE returns 0 instead of null when the table has no
        /// rows.
        /// </summary>
        public override string GetFieldSumScript(string tableName)
        {
            return string.Format("SELECT COALESCE(CAST(SUM(COALESCE({0}, 0)) AS NUMERIC), 0) FROM {1}", GetColumnQuoted("Identity"), GetTableAliasQuoted(tableName));
        }
        #endregion

        #endregion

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

        #endregion
    }
}
