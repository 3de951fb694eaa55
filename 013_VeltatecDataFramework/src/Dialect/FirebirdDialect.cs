/*
 * Builds Firebird SQL text for the framework by overriding the base Dialect's quoting, date
 * formats and statement shapes. QueryStructure first renders the inner select with SelectStructure
 * and then wraps it in PagingQueryStructure. The two count commands wrap those same strings in
 * SELECT COUNT(*). Column and alias names come back uppercased after the base class has quoted
 * them. Insert support is limited to a RETURNING suffix for keys that still have no value.
 */
using System;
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
    public class FirebirdDialect : Dialect
    {
        /// <summary>
        /// Empty column quotes leave column names bare, so GetColumnQuoted changes them only by
        /// uppercasing. Only table aliases get double quotes.
        /// </summary>
        public override string OpenQuote
        {
            get { return ""; }
        }

        public override string CloseQuote
        {
            get { return ""; }
        }

        public override string OpenTableAliasQuoteChar
        {
            get { return "\""; }
        }

        public override string CloseTableAliasQuoteChar
        {
            get { return "\""; }
        }

        /// <summary>
        /// These are .NET format strings that use dots between date parts. The time part uses a
        /// 24-hour clock.
        /// </summary>
        public override string GetDateFormat
        {
            get { return "yyyy.MM.dd"; }
        }

        public override string GetDateTimeFormat
        {
            get { return "yyyy.MM.dd HH:mm:ss"; }
        }

        /// <summary>
        /// Uppercases whatever the base returns, quote characters included, so unquoted names line
        /// up with Firebird's uppercase storage of unquoted identifiers.
        /// </summary>
        public override string GetColumnQuoted(string name)
        {
            return base.GetColumnQuoted(name).ToUpper();
        }

        public override string GetTableAliasQuoted(string name)
        {
            return base.GetTableAliasQuoted(name).ToUpper();
        }

        /// <summary>
        /// FIRST n goes right after SELECT, and only when no rows are skipped and maxRows is not
        /// negative. When rows are skipped, the limit is left to PagingQueryStructure. ORDER BY is
        /// added only when it is not suppressed and the collection has entries.
        /// </summary>
        public override string SelectStructure(QueryCommand query, int? maxRows = null)
        {
            string maxRowsExpr = "";
            if (maxRows != null && maxRows >= 0 && query.SkipRows == 0)
            {
                maxRowsExpr = string.Format("FIRST {0}", maxRows);
            }

            string orderby = "";
            if (!query.IsNotPrintOrderBy && query.OrderByCollection.Count > 0)
            {
                orderby = query.OrderByCollection.ToString();
            }

            var stmt = string.Format("SELECT {4} {0} {1} {2} {3}", query.GetFieldsQuoted(), query.FromToString(query.TableAliases), query.WhereString(), orderby, maxRowsExpr);

            return stmt;
        }

        /// <summary>
        /// Wraps the whole select as a derived table and applies FIRST and SKIP outside it.
        /// Example: MaxRows 10 and SkipRows 20 give "SELECT FIRST 10 SKIP 20 * FROM (...)". A null
        /// or zero MaxRows adds no FIRST, because the lifted comparison is false.
        /// </summary>
        public override string PagingQueryStructure(QueryCommand queryCommand, string selectStructure)
        {
            string firstClauseExpr = "";
            if (queryCommand.MaxRows > 0)
            {
                firstClauseExpr = string.Format("FIRST {0}", queryCommand.MaxRows);
            }

            string skipClauseExpr = "";
            if (queryCommand.SkipRows > 0)
            {
                skipClauseExpr = string.Format("SKIP {0}", queryCommand.SkipRows);
            }

            var stmt = string.Format("SELECT {1} {2} * FROM ({0})",selectStructure, firstClauseExpr, skipClauseExpr);

            return stmt;
        }

        /// <summary>
        /// Lists the raw ColumnName values without quoting and drops the trailing comma. Unlike
        /// SelectStructure, it applies FIRST even when rows are skipped. Example: MaxRows 5,
        /// SkipRows 10 and columns A and B give "SELECT FIRST 5 SKIP 10 A,B FROM" followed by the
        /// table name.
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
            if (query.MaxRows != null && query.MaxRows >= 0)
            {
                firstClauseExpr = string.Format("FIRST {0}", query.MaxRows);
            }
            string skipClauseExpr = "";
            if (query.SkipRows > 0)
            {
                skipClauseExpr = string.Format("SKIP {0}", query.SkipRows);
            }

            clause.Append(string.Format("SELECT {2} {3} {0} FROM {1}", sbSelect, query.EntityInstance.TableAttribute.Name, firstClauseExpr, skipClauseExpr));

            if (query.Criteria != null)
            {
                //garante a montagem da clausula where para os critérios com outras tabelas
                DetachedCriteria criteria = DetachedCriteria.SetPrintTableNameAsAlias(query.Criteria, true);
                clause.Append(" WHERE " + criteria.ToSqlString());
            }

            // This is appended whenever ordering is not suppressed, even when the collection is
            // empty.
            if (!query.IsNotPrintOrderBy)
            {
                clause.Append(" " + (query.OrderByCollection.ToSimpleString()));
            }

            return clause.ToString();
        }

        /// <summary>
        /// With no skip, the inner select already holds FIRST n and the outer wrapper repeats the
        /// same limit.
        /// </summary>
        public override string QueryStructure(QueryCommand queryCommand)
        {
            return PagingQueryStructure(queryCommand, SelectStructure(queryCommand, queryCommand.MaxRows));
        }

        /// <summary>
        /// Passes no maxRows, so no FIRST is added and the count covers every matching row
        /// regardless of paging.
        /// </summary>
        public override string CountCommand(QueryCommand queryCommand)
        {
            string stmt = string.Format("SELECT COUNT(*) FROM ({0}) QUERY", SelectStructure(queryCommand));

            return stmt;
        }

        /// <summary>
        /// Counts only the rows of the current page, because the wrapper's FIRST and SKIP are
        /// applied before COUNT.
        /// </summary>
        public override string CountPagingCommand(QueryCommand queryCommand)
        {
            string stmt = string.Format("SELECT COUNT(*) FROM ({0}) QUERY", PagingQueryStructure(queryCommand, SelectStructure(queryCommand)));

            return stmt;
        }

        /// <summary>
        /// The existence check needs a procedural IF, so the script runs in an EXECUTE BLOCK. The
        /// CREATE TABLE goes through EXECUTE STATEMENT because PSQL cannot run DDL directly. The
        /// name is compared with UPPER and created through GetColumnQuoted, which also uppercases
        /// it, so the check finds the table the script created.
        /// </summary>
        public override string GetVerifyTableScript()
        {
            StringBuilder script = new StringBuilder();
            script.Append("EXECUTE BLOCK AS BEGIN ");
            script.Append("IF (NOT EXISTS(SELECT 1 FROM rdb$relations WHERE rdb$relation_name = UPPER('" + "TbSys_Verify" + "'))) THEN BEGIN ");
            script.Append("  EXECUTE STATEMENT ");
            script.Append("    'CREATE TABLE " + GetColumnQuoted("TbSys_Verify") + " ( ");
            script.Append("     TableName VARCHAR(300) NOT NULL, ");
            script.Append("     MD5Hash VARCHAR(32) NOT NULL, ");
            script.Append("     PRIMARY KEY(TableName) ");
            script.Append("    )';");
            script.Append("  END ");
            script.Append("END ");

            return script.ToString();
        }

        /// <summary>
        /// Sums the Identity column with nulls counted as 0. The outer COALESCE turns the null that
        /// SUM returns for an empty table into 0.
        /// </summary>
        public override string GetFieldSumScript(string tableName)
        {
            return string.Format("SELECT COALESCE(CAST(SUM(COALESCE({0}, 0)) AS NUMERIC(15)), 0) FROM {1}", GetColumnQuoted("Identity"), GetTableAliasQuoted(tableName));
        }

        /// <summary>
        /// Returns null when there is no parameter name or when the key property already holds a
        /// value. Only inserts whose key the database must generate get " RETURNING" plus the
        /// parameter name.
        /// </summary>
        public override string InsertReturnStatement(IEntityManager entityManager, IManagedEntity entityInstance, IncrementalKeyAttribute incrementalKey, string parameterName)
        {
            if (parameterName == null)
                return null;

            if (incrementalKey.Column.Property.GetValue(entityInstance, null) != null)
                return null;

            return " RETURNING " + parameterName;
        }
    }
}
