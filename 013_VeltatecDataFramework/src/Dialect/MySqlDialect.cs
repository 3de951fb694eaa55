using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;

using System.Linq;
using System.Text;

using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Data;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;

namespace Veltatec.Data.Framework.Dialect
{
    /// <summary>
    /// Extensão para o banco de dados MySQL.
    /// </summary>
    public class MySqlDialect : Dialect
    {
        /// <summary>
        /// Se a default INSERT STATEMENT não suporta, então usa uma el AppendStatement com select scalar.
        /// </summary>
        public override bool IsInsertUsingScalar
        {
            // MySQL has no output parameter for generated keys, so the insert is followed by a
            // SELECT that returns the new id as a scalar; see InsertReturnStatement.
            get { return true; }
        }

        /// <summary>
        /// MySQL and MariaDB refuse a join of more than 61 tables.
        /// </summary>
        public override int? MaxJoinTables
        {
            get { return 61; }
        }

        public override bool HasOutputParameter
        {
            get { return false; }
        }

        public override string IdentityCommand
        {
            get { return "SELECT LAST_INSERT_ID()"; }
        }

        /// <summary>
        /// MySQL reports a unique or primary key violation as "Duplicate entry '...' for key '...'".
        /// </summary>
        public override bool IsMessageErrorKeyViolated(string msg)
        {
            return msg.StartsWith("Duplicate entry") || base.IsMessageErrorKeyViolated(msg);
        }

        #region ISqlTag Members

        /// <summary>
        /// Fecha a declaração do Objeto de BD. Ex: "].
        /// </summary>
        public override string CloseQuote
        {
            // MySQL quotes identifiers with backticks on both sides, so open and close quotes are
            // the same character.
            get { return "`"; }
        }

        /// <summary>
        /// Abre a declaração do Objeto de BD. Ex: ["
        /// </summary>
        public override string OpenQuote
        {
            get { return "`"; }
        }

        #endregion ISqlTag Members

        #region Select Query

        /// <summary>
        /// Cria a declaração de SELECT da Query.
        /// </summary>
        public override string SelectStructure(QueryCommand query, int? maxRows = null)
        {
            //MySql Command LIMIT
            string commandLimit = "";
            // LIMIT is only put in the inner select when nothing is skipped; with SkipRows above
            // zero the limit is left to PagingQueryStructure, so LIMIT and OFFSET are emitted
            // together on the outer query. A null or negative maxRows means no limit.
            if ((maxRows != null && maxRows >= 0) && query.SkipRows == 0)
            {
                // Example: maxRows 20 and SkipRows 0 gives "LIMIT 20".
                commandLimit = string.Format("LIMIT {0}", maxRows);
            }

            /*
             *  As orderByNames
             *  Não está relacionado às OrderByCollection e sim externo
             *  Esse comando é externo, pois a OrderBy do SqlServer deve vir antes da consulta propriamente dita
             */
            var orderByNames = "";
            // Caso não deva imprimir o Order Pelo HQL
            if (!query.IsNotPrintOrderBy && query.OrderByCollection.Count > 0)
            {
                orderByNames = query.OrderByCollection.ToString();
            }

            // Empty parts still leave their spaces in the text, e.g. "SELECT a FROM t    " when
            // there is no where, order or limit; the database ignores the extra whitespace.
            var sql = string.Format("SELECT {0} {1} {2} {3} {4}",
                query.GetFieldsQuoted(),
                query.FromToString(query.TableAliases),
                query.WhereString(),
                orderByNames,
                commandLimit
                );

            return sql;
        }

        /// <summary>
        /// Cria a declaração de SELECT da Query.
        /// </summary>
        public override string PagingQueryStructure(QueryCommand queryCommand, string selectStructure)
        {
            string limitString = "";
            // Zero MaxRows means no limit here, while SimpleSelectStructure treats zero as "LIMIT
            // 0".
            if (queryCommand.MaxRows > 0)
            {
                limitString = string.Format("LIMIT {0}", queryCommand.MaxRows);
            }
            else if (queryCommand.SkipRows > 0)
            {
                limitString = string.Format("LIMIT {0}", ulong.MaxValue);
            }

            var skipString = "";
            if (queryCommand.SkipRows > 0)
            {
                // Example: MaxRows 10 and SkipRows 30 gives "SELECT * FROM (...) QUERY LIMIT 10
                // OFFSET 30", the fourth page of ten rows.
                skipString = string.Format("OFFSET {0}", queryCommand.SkipRows);
            }

            // sql executar junto da Query fechando os limite horario
            var sql = string.Format("SELECT * FROM ({0}) QUERY {1} {2}", selectStructure, limitString, skipString);

            return sql;
        }


        public override string SimpleSelectStructure(QueryCommand query)
        {
            var s = new StringBuilder();

            foreach (var field in query.SelectFieldsCollection)
            {
                // Column names are written unquoted and without a table alias, so this form only
                // suits a single-table select.
                s.Append(string.Format("{0},", field.Value.ColumnName));
            }

            // Removes the trailing comma left by the loop; with no fields the column list stays
            // empty and the SQL is invalid.
            if (s.Length > 0)
                s.Remove(s.Length - 1, 1);

            var sql = new StringBuilder();
            sql.Append(string.Format("SELECT {0} FROM {1}", s, query.EntityInstance.TableAttribute.Name));

            if (query.Criteria != null)
            {
                // The criteria print the table name instead of the type alias, because the FROM
                // clause here has no alias.
                DetachedCriteria dc = DetachedCriteria.SetPrintTableNameAsAlias(query.Criteria, true);
                sql.Append(" WHERE " + dc.ToSqlString());
            }

            if (!query.IsNotPrintOrderBy)
            {
                sql.Append(" " + query.OrderByCollection.ToSimpleString());
            }

            // Zero is accepted and yields "LIMIT 0", which returns no rows; only a negative
            // MaxRows omits the limit.
            if (query.MaxRows >= 0)
            {
                sql.Append(string.Format(" LIMIT {0}", query.MaxRows));
            }
            else if (query.SkipRows > 0)
            {
                sql.Append(string.Format(" LIMIT {0}", ulong.MaxValue));
            }

            if (query.SkipRows > 0)
            {
                sql.Append(string.Format(" OFFSET {0}", query.SkipRows));
            }

            return sql.ToString();
        }

        /// <summary>
        /// Usado apenas para Query em tela que exige paginação.
        /// </summary>
        public override string QueryStructure(QueryCommand queryCommand)
        {
            // MariaDB drops the ORDER BY of a derived table and lets no subquery inside one see the
            // outer query's aliases (the correlated column subqueries), so the select itself takes
            // the LIMIT (and OFFSET for a skipped page) rather than a wrapping query.
            if (queryCommand.SkipRows > 0)
            {
                return string.Format("{0} LIMIT {1} OFFSET {2}", SelectStructure(queryCommand),
                    queryCommand.MaxRows > 0 ? queryCommand.MaxRows.ToString() : "18446744073709551615", queryCommand.SkipRows);
            }

            var sql = SelectStructure(queryCommand, queryCommand.MaxRows);

            return sql;
        }

        #endregion

        #region Count Query

        /// <summary>
        /// Contagem de resultados. 
        /// </summary>
        public override string CountCommand(QueryCommand queryCommand)
        {
            // No row limit is passed, so the count covers every row the filter matches.
            var sql = string.Format("SELECT COUNT(*) FROM ({0}) QUERY", SelectStructure(queryCommand));

            return sql;
        }

        /// <summary>
        /// Contagem de resultados. 
        /// </summary>
        public override string CountPagingCommand(QueryCommand queryCommand)
        {
            // The count respects LIMIT/OFFSET, so it returns the number of rows on the current
            // page, not the total.
            var pagingCommand = PagingQueryStructure(queryCommand, SelectStructure(queryCommand));

            var sql = string.Format("SELECT COUNT(*) FROM ({0}) QUERY", pagingCommand);

            return sql;
        }

        #endregion Count Query

        #region MD5 Script

        public override string GetVerifyTableScript()
        {
            StringBuilder sb = new StringBuilder();
            // IF NOT EXISTS lets the script run again and again without failing when the table is
            // already there.
            sb.AppendLine("  CREATE TABLE IF NOT EXISTS TbSys_Verify ( ");
            sb.AppendLine("    TableName VARCHAR(300) NOT NULL, ");
            // Width 32 fits an MD5 hash written as hex text.
            sb.AppendLine("    MD5Hash VARCHAR(32) NOT NULL, ");
            sb.AppendLine("    PRIMARY KEY(TableName) ");
            sb.AppendLine("  ); ");

            return sb.ToString();
        }

        #endregion

        #region Identity Sum

        public override string GetFieldSumScript(string tableName)
        {
            var sqlBuilder = new StringBuilder();
            // The inner COALESCE counts null values as 0, and the outer one returns 0 instead of
            // NULL when the table has no rows. Example: values 3, null and 5 give 8.
            sqlBuilder.Append("SELECT COALESCE(CAST(SUM(COALESCE("
                              + GetColumnQuoted("Identity")
                              + ", 0)) AS DECIMAL(15)), 0) FROM " + GetTableAliasQuoted(tableName));

            return sqlBuilder.ToString();
        }

        #endregion


        #region Column DDL

        /// <summary>
        /// MySQL form of the T-SQL column types: MAX text and binary become LONGTEXT and LONGBLOB,
        /// N-types plain ones (the server's character set is unicode), BIT the TINYINT(1) that the
        /// driver reads as a boolean, NUMERIC DECIMAL.
        /// </summary>
        public override string GetColumnType(string columnType)
        {
            switch (columnType)
            {
                case "VARCHAR(MAX)":
                case "NVARCHAR(MAX)":
                    return "LONGTEXT";
                case "VARBINARY(MAX)":
                    return "LONGBLOB";
                case "BIT":
                    return "TINYINT(1)";
            }

            if (columnType.StartsWith("NVARCHAR") || columnType.StartsWith("NCHAR"))
                return columnType.Substring(1);

            if (columnType.StartsWith("NUMERIC"))
                return "DECIMAL" + columnType.Substring("NUMERIC".Length);

            return columnType;
        }

        public override string IdentityScript
        {
            get { return " AUTO_INCREMENT"; }
        }

        /// <summary>
        /// MySQL names the type of a generated column, e.g. "Total DECIMAL(16,2) AS ((A + B))", and
        /// quotes the names of the expression with backticks, not brackets.
        /// </summary>
        public override string GetComputedColumnScript(string quotedName, string columnType, string computed)
        {
            return string.Format("{0} {1} AS ({2})", quotedName, columnType, computed.Replace('[', '`').Replace(']', '`'));
        }

        public override string GetDefaultLiteral(string value)
        {
            return value == "GETDATE()" ? "CURRENT_TIMESTAMP" : value;
        }

        #endregion

        #region "Scalar de ID"

        /// <summary>
        /// Repositório Statement do Scalar CommandText.
        /// </summary>
        public override string InsertReturnStatement(IEntityManager entityManager, IManagedEntity entityInstance, IncrementalKeyAttribute incrementalKey, string parameterName)
        {
            // A null parameter name means the caller expects no returned id.
            if (parameterName == null)
                return null;

            // Se o Scalar não é necessário já que o campo já foi definido
            if (incrementalKey.Column.Property.GetValue(entityInstance, null) != null)
                return null;

            if (incrementalKey.GenerationMethod == IdGenerationMethodEnum.Identity)
            {
                // LAST_INSERT_ID is scoped to the connection, so this must run on the same
                // connection as the insert, which is why it is appended to the same command text.
                return "; SELECT LAST_INSERT_ID();";
            }
            
            // For keys not generated by the database, the new id is read back with the max-id
            // query on the same command.
            return "; " + IdGenerationMethod.GetMaxIdCommand(entityManager, entityInstance, null, false);

        }

        #endregion
    }
}
