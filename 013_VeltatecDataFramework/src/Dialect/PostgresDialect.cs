using System.Data.Common;
using System.Data.SqlTypes;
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
    /// Extensão para o banco de dados PostgreSQL.
    /// </summary>
    public class PostgresDialect : Dialect
    {
        #region ISqlTag

        /// <summary>
        /// Fecha a declaração do Objeto de BD. Ex: "].
        /// </summary>
        public override string CloseQuote
        {
            // Empty quotes leave identifiers bare, so PostgreSQL folds them to lower case; names
            // must be created and queried in the same case.
            get { return ""; }
        }

        /// <summary>
        /// Abre a declaração do Objeto de BD. Ex: ["
        /// </summary>
        public override string OpenQuote
        {
            get { return ""; }
        }

        #endregion ISqlTag Members

        #region DefaultSchema

        public override string DefaultSchema()
        {
            // Tables without an explicit schema are resolved against PostgreSQL's default "public"
            // schema.
            return "public";
        }

        #endregion DefaultSchema

        #region Select Query

        /// <summary>
        /// Cria a declaração de SELECT da Query.
        /// </summary>
        public override string SelectStructure(QueryCommand query, int? maxRows = null)
        {
            // Command LIMIT
            string commandLimit = "";
            // Same rule as the MySQL dialect: the inner LIMIT is dropped when rows are skipped, so
            // the outer query handles LIMIT and OFFSET together.
            if ((maxRows != null && maxRows > 0) && query.SkipRows == 0)
            {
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

            var sql = string.Format("SELECT {0} {1} {2} {3} {4}",
                query.GetFieldsQuoted(),
                query.FromToString(query.TableAliases),
                query.WhereString(),
                orderByNames,
                commandLimit
                );

            return sql;
        }

        public override string PagingQueryStructure(QueryCommand queryCommand, string selectStructure)
        {
            string limitString = "";
            // A MaxRows of zero adds no LIMIT.
            if (queryCommand.MaxRows > 0)
            {
                limitString = string.Format("LIMIT {0}", queryCommand.MaxRows);
            }

            var skipString = "";
            if (queryCommand.SkipRows > 0)
            {
                skipString = string.Format("OFFSET {0}", queryCommand.SkipRows);
            }

            // sql executar junto da Query fechando os limite horario
            var sql = string.Format("SELECT * FROM ({0}) QUERY {1} {2}", selectStructure, limitString, skipString);

            return sql;
        }

        /// <summary>
        /// Usado apenas para Query em tela que exige paginação.
        /// </summary>
        public override string QueryStructure(QueryCommand queryCommand)
        {
            // The select gets the limit only if nothing is skipped; the outer query then adds
            // LIMIT/OFFSET for the page.
            var sql = PagingQueryStructure(
                queryCommand,
                SelectStructure(queryCommand, queryCommand.MaxRows)
            );

            return sql;
        }

        #endregion Select Query

        #region Count Query

        /// <summary>
        /// Contagem de resultados.
        /// </summary>
        public override string CountCommand(QueryCommand queryCommand)
        {
            var sql = string.Format("SELECT COUNT(*) FROM ({0}) QUERY", SelectStructure(queryCommand));

            return sql;
        }

        /// <summary>
        /// Contagem de resultados.
        /// </summary>
        public override string CountPagingCommand(QueryCommand queryCommand)
        {
            // Counts only the rows of the current page, because the paging clauses are applied
            // before COUNT.
            var pagingCommand = PagingQueryStructure(queryCommand, SelectStructure(queryCommand));

            var sql = string.Format("SELECT COUNT(*) FROM ({0}) QUERY", pagingCommand);

            return sql;
        }

        #endregion

        #region MD5 Script

        public override string GetVerifyTableScript()
        {
            StringBuilder sb = new StringBuilder();

            // An anonymous DO block is used to get conditional table creation through pg_class.
            sb.AppendLine("DO $$ BEGIN ");
            // relname is compared with lower() because the unquoted CREATE TABLE below stores the
            // name in lower case; relkind 'r' restricts the check to ordinary tables.
            sb.AppendLine(string.Format("IF NOT EXISTS (SELECT 1 FROM pg_class WHERE relname = lower('{0}') and relkind = 'r') THEN ", "TbSys_Verify"));
            sb.AppendLine("  CREATE TABLE TbSys_Verify ( ");
            sb.AppendLine("    TableName VARCHAR(300) NOT NULL, ");
            sb.AppendLine("    MD5Hash VARCHAR(32) NOT NULL, ");
            sb.AppendLine("    PRIMARY KEY(TableName) ");
            sb.AppendLine("  ); ");
            sb.AppendLine("END IF; ");
            sb.AppendLine("END$$; ");

            return sb.ToString();
        }

        #endregion

        #region Identity Sum

        public override string GetFieldSumScript(string tableName)
        {
            var sqlBuilder = new StringBuilder();
            // NUMERIC(15) keeps whole numbers only; nulls count as 0 and an empty table returns 0.
            sqlBuilder.Append("SELECT COALESCE(CAST(SUM(COALESCE("
                              + GetColumnQuoted("Identity")
                              + ", 0)) AS NUMERIC(15)), 0) FROM " + GetTableAliasQuoted(tableName));

            return sqlBuilder.ToString();
        }

        #endregion
    }
}
