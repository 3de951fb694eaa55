using System.Collections.Generic;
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
    /// Extensão para o banco de dados SQLite.
    /// </summary>
    public class SQLiteDialect : Dialect
    {
        /// <summary>
        /// SQLite gives no output parameters, so generated values cannot come back through
        /// parameters.
        /// </summary>
        public override bool HasOutputParameter
        {
            get { return false; }
        }

        #region ISqlTag

        /// <summary>
        /// Fecha a declaração do Objeto de BD. Ex: "].
        /// </summary>
        public override string CloseQuote
        {
            // Square brackets are accepted by SQLite as identifier quotes, for example [Name].
            get { return "]"; }
        }

        /// <summary>
        /// Abre a declaração do Objeto de BD. Ex: ["
        /// </summary>
        public override string OpenQuote
        {
            get { return "["; }
        }

        public override string ColumnSeparator
        {
            get { return ", "; }
        }

        public override string GetNullValue
        {
            get { return "null"; }
        }

        #endregion ISqlTag Members

        #region DefaultSchema

        public override string DefaultSchema()
        {
            // SQLite has no schemas, so the prefix is empty.
            return "";
        }

        #endregion DefaultSchema

        public override string GetDateTimeFormat
        {
            // Dates are written as text in this fixed sortable format, e.g. 2020-01-31 13:05:00
            // style.
            get { return "yyyy-MM-dd HH:mm:ss"; }
        }

        #region Select Query

        /// <summary>
        /// Apenas para consultas simples sem paginação.
        /// </summary>
        public override string SelectStructure(QueryCommand query, int? maxRows = null)
        {
            var orderByNames = "";
            // Unlike the other dialects this does not check that the collection has items; an
            // empty collection must render as an empty string.
            if (!query.IsNotPrintOrderBy)
            {
                orderByNames = query.OrderByCollection.ToString();
            }

            var sql = string.Format("SELECT {0} {1} {2} {3}",
                    query.GetFieldsQuoted(),
                    query.FromToString(query.TableAliases),
                    query.WhereString(),
                    orderByNames
            );

            // A null maxRows makes the comparison false in C#, so no LIMIT is added; zero gives
            // "LIMIT 0".
            if (maxRows >= 0)
                sql += string.Format(" LIMIT {0}", maxRows);
            else if (query.SkipRows > 0)
                sql += " LIMIT -1";

            // SQLite only accepts OFFSET after LIMIT, so a skip with no limit uses "LIMIT -1"
            // above.
            if (query.SkipRows > 0)
                sql += string.Format(" OFFSET {0}", query.SkipRows);

            return sql;
        }


        public override string SimpleSelectStructure(QueryCommand query)
        {
            StringBuilder s = new StringBuilder();

            foreach (var field in query.SelectFieldsCollection)
            {
                s.Append(string.Format("{0},", field.Value.ColumnName));
            }

            if (s.Length > 0)
                s.Remove(s.Length - 1, 1);

            var sql = new StringBuilder();
            sql.Append(string.Format("SELECT {0} FROM {1}", s, query.EntityInstance.TableAttribute.Name));

            if (query.Criteria != null)
            {
                DetachedCriteria dc = DetachedCriteria.SetPrintTableNameAsAlias(query.Criteria, true);
                sql.Append(" WHERE " + dc.ToSqlString());
            }

            if (!query.IsNotPrintOrderBy)
            {
                sql.Append(" " + query.OrderByCollection.ToSimpleString());
            }

            // As in MySQL, zero gives "LIMIT 0" and only a negative value omits it.
            if (query.MaxRows >= 0)
            {
                sql.Append(string.Format(" LIMIT {0}", query.MaxRows));
            }
            else if (query.SkipRows > 0)
            {
                sql.Append(" LIMIT -1");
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
        public override string PagingQueryStructure(QueryCommand queryCommand, string selectStructure)
        {
            // Paging is already done inside SelectStructure, so this wrapper adds no LIMIT or
            // OFFSET; "WHERE 1=1" lets callers append more "AND" conditions.
            var sql = $"SELECT * FROM ({selectStructure}) [QUERY] WHERE 1=1 ";
            
            return sql;
        }

        public override string QueryStructure(QueryCommand queryCommand)
        {
            var sql = PagingQueryStructure(queryCommand, SelectStructure(queryCommand, queryCommand.MaxRows));

            return sql;
        }

        #endregion Select Query

        #region Count Query

        /// <summary>
        /// Contagem de resultados.
        /// </summary>
        public override string CountCommand(QueryCommand queryCommand)
        {
            // The inner select gets no maxRows, and SkipRows is cleared while it is built so that
            // no OFFSET leaves skipped rows out of the count; the caller's query keeps its skip.
            var skipRows = queryCommand.SkipRows;
            queryCommand.SkipRows = 0;
            var sql = string.Format("SELECT COUNT(*) FROM ({0}) [QUERY]", SelectStructure(queryCommand));
            queryCommand.SkipRows = skipRows;

            return sql;
        }

        #endregion

        #region "Scalar de ID"

        /// <summary>
        /// Repositório Statement do Scalar CommandText.
        /// </summary>
        public override string InsertReturnStatement(IEntityManager entityManager, IManagedEntity entityInstance, IncrementalKeyAttribute incrementalKey, string parameterName)
        {
            // Nunca tem Scalar no SQLite
            return null;
        }

        #endregion
    }
}
