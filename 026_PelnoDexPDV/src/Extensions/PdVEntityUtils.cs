/*
 * Builds select queries from an entity, a list of column expressions and optional filter, order
 * and paging, and returns the rows as a DataTable. Each public overload builds a QueryCommand in
 * the order select, where, order by, then skip and max. Each one ends in the private ToDataTable,
 * which turns the query into SQL text and runs it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;

namespace PelnoDex.PDV.Extensions
{
    public static class PdvEntityUtils
    {
        /// <summary>
        /// Runs the query as SQL text through the entity manager. It renames the resulting table
        /// after the entity's table attribute, so the returned DataTable carries the database table
        /// name.
        /// </summary>
        private static DataTable ToDataTable(this IEntityManager em, QueryCommand query)
        {
            DataTable dataTable = em.GetDataTable(query.ToSqlString());
            dataTable.TableName = query.EntityInstance.TableAttribute.Name;
            return dataTable;
        }

        public static DataTable GetDataTable(this IEntityManager em, IManagedEntity entity,
            IEnumerable<Expression<Func<object>>> expressions, DetachedCriteria criteria)
        {
            QueryCommand query = QueryCommand.Of(em, entity).Select(expressions).Where(criteria);
            return em.ToDataTable(query);
        }

        public static DataTable GetDataTable(this IEntityManager em, IManagedEntity entity,
            IEnumerable<Expression<Func<object>>> expressions, DetachedCriteria criteria, OrderBy orderBy)
        {
            QueryCommand query = QueryCommand.Of(em, entity).Select(expressions).Where(criteria);
            if (orderBy != null)
            {
                query = query.OrderBy(orderBy);
            }

            return em.ToDataTable(query);
        }

        public static DataTable GetDataTable(this IEntityManager em, IManagedEntity entity,
            IEnumerable<Expression<Func<object>>> expressionsUsed, OrderBy orderBy, int skip, int max)
        {
            QueryCommand query = QueryCommand.Of(em, entity).Select(expressionsUsed);
            if (orderBy != null)
            {
                query = query.OrderBy(orderBy);
            }

            query = query.Skip(skip).Max(max);
            return em.ToDataTable(query);
        }

        public static DataTable GetDataTable(this IEntityManager em, IManagedEntity entity,
            IEnumerable<Expression<Func<object>>> expressionsUsed, int max)
        {
            return em.GetDataTable(entity, expressionsUsed, (OrderBy)null, 0, max);
        }
    }
}
