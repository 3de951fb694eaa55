/*
 * Holds the parts of a SELECT for entity type T: columns, WHERE conditions, ordering and a row
 * limit. ToString assembles them into SQL text. The parameterless constructor creates empty
 * Fields, Where and OrderBy collections, and both model constructors chain to it, so those
 * collections are never null. The table name comes from an explicit argument, from the model's
 * runtime type, or from typeof(T) as a fallback.
 */
using PelnoDex.PDV.Model.Contracts;
using Veltatec.Data;
using Veltatec.Data.Framework.Enum;

namespace PelnoDex.PDV.Web.Data
{
    public class Query<T> where T : IEntity
    {
        private readonly T model;
        private string tableName;

        /// <summary>
        /// Uses the compile-time type T, which can differ from a table name taken from the model's
        /// runtime type.
        /// </summary>
        internal string Name => typeof(T).Name;

        internal Fields Fields { get; }

        internal Where Where { get; }

        internal OrderBy OrderBy { get; }

        internal int Limit { get; set; }

        internal Query()
        {
            Fields = FiedsExtension.New();
            Where = WhereExtension.New();
            OrderBy = OrderByExtension.New();
        }

        internal Query(T model) : this()
        {
            this.model = model;

            // GetType returns the runtime type, so passing a subclass instance as T queries a
            // table named after the subclass.
            tableName = model.GetType().Name;
        }

        internal Query(T model, string tableName) : this()
        {
            this.model = model;
            this.tableName = tableName;
        }

        internal T GetModel()
        {
            return model;
        }

        /// <summary>
        /// Each empty collection leaves its clause out, and having no fields gives "*". Example:
        /// table Produto, no fields or conditions, ascending Nome and Limit 0 produce "SELECT  *
        /// FROM Produto ORDER BY Nome ASC". The double space appears because the empty limit still
        /// gets its separator.
        /// </summary>
        public override string ToString()
        {
            // Stores typeof(T).Name in tableName when no table name was set, as after the
            // parameterless constructor or a null or empty table argument.
            if (string.IsNullOrEmpty(tableName))
            {
                tableName = typeof(T).Name;
            }

            var join = "*";
            if (Fields?.Count > 0)
            {
                join = Fields.ToString();
            }

            var where = string.Empty;
            if (Where?.Count > 0)
            {
                where = Where.ToString();
            }

            var orderBy = string.Empty;
            if (OrderBy?.Count > 0)
            {
                orderBy = OrderBy.ToString();
            }

            var limit = string.Empty;
            // Zero or a negative limit means no TOP clause. A limit of 10 gives "SELECT TOP 10 *
            // FROM ..."; on MySQL/MariaDB (the configured database) it gives "... LIMIT 10".
            var isMySql = EntityManagerHelper.GetCurrentConfiguration()?.DatabaseType == DatabaseTypeEnum.MySql;
            if (Limit > 0 && !isMySql)
            {
                limit = string.Format("TOP {0}", Limit);
            }

            var sql = "SELECT " + limit + " " + join + " FROM " + tableName;
            if (!string.IsNullOrEmpty(where))
            {
                sql += " WHERE " + where;
            }

            if (!string.IsNullOrEmpty(orderBy))
            {
                sql += " ORDER BY " + orderBy;
            }

            if (Limit > 0 && isMySql)
            {
                sql += " LIMIT " + Limit;
            }

            return sql;
        }
    }
}
