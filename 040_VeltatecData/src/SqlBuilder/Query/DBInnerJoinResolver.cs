using System.Collections.Generic;
using System.Linq;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;

namespace Veltatec.Data.SqlBuilder.Query
{
    /// <summary>
    /// Joins to a query the tables that a criteria names and the query lacks, so that the
    /// criteria's SQL can be appended to the query's. Each such table is reached from the given
    /// entity (else from a table the query joins) through the association that refers to it, on
    /// that association's key columns.
    /// </summary>
    public static class DBInnerJoinResolver
    {
        public static DBSelectQuery Resolve(DBSelectQuery query, Configuration configuration, DetachedCriteria criteria, IManagedEntity entity)
        {
            var present = new HashSet<string>(query.SourceNames);
            foreach (string table in criteria.GetTableNames())
            {
                if (present.Contains(table))
                {
                    continue;
                }

                // The entity's own association first, else one of a table the query already joins.
                var owner = new[] { configuration.Mappings[entity.GetType()] }.Concat(configuration.Mappings.Values.Where(x => present.Contains(x.Table.Name)))
                    .FirstOrDefault(x => x.ColumnNameToColumn.Values.OfType<BelongsToAttribute>().Any(column => column.ForeignTableName == table));
                if (owner == null)
                {
                    continue;
                }
                BelongsToAttribute association = owner.ColumnNameToColumn.Values.OfType<BelongsToAttribute>().First(column => column.ForeignTableName == table);

                var foreignKeys = new Dictionary<string, string>();
                Configuration.GetForeignKeys(foreignKeys, association.Property);
                DBClause[] on = foreignKeys.Select(key => (DBClause)DBComparison.Equal(DBField.Column(table, key.Key), DBField.Column(owner.Table.Name, key.Value))).ToArray();

                query.InnerJoin(DBTable.Table(table), DBComparison.All(on));
                present.Add(table);
            }
            return query;
        }
    }
}
