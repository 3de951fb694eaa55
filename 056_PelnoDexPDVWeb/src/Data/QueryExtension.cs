/*
 * Fluent extension methods that fill in a Query<T> in place. Of creates the query from an entity.
 * Every other method writes into one part of that query (Fields, Where, OrderBy or Limit) and
 * returns the same instance, so calls chain freely. Filtering goes through WhereExtension, which
 * reduces each expression to a column name with GetMemberName. As a result, the entity lambda
 * forms, the closure forms such as () => model.Codigo and the plain string forms all end up as the
 * same kind of criterion.
 */
using System;
using System.Linq.Expressions;
using PelnoDex.PDV.Model.Contracts;
using PelnoDex.PDV.Web.Data.Extensions;

namespace PelnoDex.PDV.Web.Data
{
    /// <summary>
    /// Extension for T so that it can be used like below.
    /// <para>T entity = new T(id);</para><br />
    /// <para>new Query&lt;T&gt; query = entity.Of&lt;T&gt;();</para><br />
    /// <para>new Query&lt;T&gt; query = entity.Of&lt;T&gt;(tableName);</para><br />
    /// <para>new Query&lt;T&gt; query = new T().Of&lt;T&gt;();</para><br />
    /// <para>Query&lt;T&gt; query = new T().Of&lt;T&gt;(tableName);</para>
    ///<para>Note: This is similar to a `ToQuery` method.</para>
    /// </summary>
    public static class QueryExtension
    {
        /// <summary>
        /// Passes the table name through to the Query&lt;T&gt; constructor; the overload below
        /// leaves that choice to Query&lt;T&gt;.
        /// </summary>
        public static Query<T> Of<T>(this T entity, string tableName) where T : IEntity
        {
            return new Query<T>(entity, tableName);
        }

        public static Query<T> Of<T>(this T entity) where T : IEntity
        {
            return new Query<T>(entity);
        }

        public static Query<T> Select<T>(this Query<T> query, params Expression<Func<T, object>>[] expressions)
            where T : IEntity
        {
            // Hands the whole expression array to Fields in one call, so a single Select can name
            // several columns.
            query.Fields.Add(expressions);
            return query;
        }

        /// <summary>
        /// Closure form, for selectors written as () =&gt; model.Prop over an existing instance
        /// rather than over a lambda parameter.
        /// </summary>
        public static Query<T> Select<T>(this Query<T> query, params Expression<Func<object>>[] expressions)
            where T : IEntity
        {
            query.Fields.Add(expressions);
            return query;
        }

        /// <summary>
        /// String form: the field text is used exactly as given, with an equality test and no
        /// attribute lookup.
        /// </summary>
        public static Query<T> WhereAnd<T, TProp>(this Query<T> query, string field, TProp value) where T : IEntity
        {
            query.Where.And(field, value);
            return query;
        }

        public static Query<T> WhereAnd<T, TProp>(this Query<T> query, Expression<Func<TProp>> expression, TProp value)
            where T : IEntity
        {
            // Where.And runs GetMemberName on this parameterless expression, so () =>
            // model.DataHora.AsDate() also compares only the date part here.
            query.Where.And(expression, value);
            return query;
        }

        public static Query<T> WhereAnd<T, TProp>(this Query<T> query, Expression<Func<T, TProp>> expression,
            TProp value)
            where T : IEntity
        {
            query.Where.And(expression, value);
            return query;
        }

        /// <param name="expressions"> An array of tuple expression [T => T.Prop, prop value].</param>
        public static Query<T> WhereAnd<T>(this Query<T> query, params (Expression<Func<T, object>> expression, object value)[] expressions) where T : IEntity
        {
            // Each tuple becomes one equality criterion joined by AND, in array order; an empty
            // array adds nothing.
            query.Where.And(expressions);
            return query;
        }

        public static Query<T> WhereAnd<T>(this Query<T> query, params (Expression<Func<object>> expression, object value)[] expressions) where T : IEntity
        {
            query.Where.And(expressions);
            return query;
        }

        public static Query<T> WhereAndGt<T, TProp>(this Query<T> query, Expression<Func<T, TProp>> expression,
            TProp value) where T : IEntity
        {
            // Strict greater-than, added to the same AND group as every other WhereAnd criterion.
            query.Where.AndGt(expression, value);
            return query;
        }

        public static Query<T> WhereAndGe<T, TProp>(this Query<T> query, string field, TProp value) where T : IEntity
        {
            query.Where.AndGe(field, value);
            return query;
        }

        public static Query<T> WhereAndGe<T, TProp>(this Query<T> query, Expression<Func<T, TProp>> expression,
            TProp value) where T : IEntity
        {
            query.Where.AndGe(expression, value);
            return query;
        }

        /// <summary>
        /// The column comes from a parameterless expression over the model, e.g.
        /// () => model.DataHora.AsDate() compares the date part of DataHora.
        /// </summary>
        public static Query<T> WhereAndGe<T, TProp>(this Query<T> query, Expression<Func<TProp>> expression,
            TProp value) where T : IEntity
        {
            // The name is resolved here and the string overload of AndGe is used, because
            // WhereExtension has no AndGe that takes a parameterless expression.
            query.Where.AndGe(expression.GetMemberName(), value);
            return query;
        }

        public static Query<T> WhereAndLe<T, TProp>(this Query<T> query, Expression<Func<TProp>> expression,
            TProp value) where T : IEntity
        {
            // Paired with the WhereAndGe above it, this gives an inclusive date range such as
            // CAST(DataHora AS DATE) >= start AND CAST(DataHora AS DATE) <= end.
            query.Where.AndLe(expression.GetMemberName(), value);
            return query;
        }

        public static Query<T> WhereAndLe<T, TProp>(this Query<T> query, string field, TProp value) where T : IEntity
        {
            query.Where.AndLe(field, value);
            return query;
        }

        public static Query<T> WhereAndLe<T, TProp>(this Query<T> query, Expression<Func<T, TProp>> expression,
            TProp value) where T : IEntity
        {
            query.Where.AndLe(expression, value);
            return query;
        }

        public static Query<T> WhereIsLike<T>(this Query<T> query, Expression<Func<T, string>> expression, string value)
            where T : IEntity
        {
            // The value goes into LIKE as given, so any pattern characters must already be in it;
            // single quotes are doubled when the criterion is rendered.
            query.Where.AndIsLike(expression, value);
            return query;
        }

        public static Query<T> WhereOr<T, TProp>(this Query<T> query, Expression<Func<T, TProp>> expression,
            TProp value) where T : IEntity
        {
            // Goes to the Disjunction. Or criteria are joined with OR among themselves, and that
            // group is then ANDed with the AND criteria, giving (A = 1) AND (B = 2 OR C = 3)
            // rather than A = 1 OR B = 2.
            query.Where.Or(expression, value);
            return query;
        }

        public static Query<T> WhereOr<T, TProp>(this Query<T> query, Expression<Func<TProp>> expression,
            TProp value) where T : IEntity
        {
            query.Where.Or(expression, value);
            return query;
        }

        public static Query<T> WhereOr<T>(this Query<T> query, params (Expression<Func<object>> expression, object value)[] expressions) where T : IEntity
        {
            query.Where.Or(expressions);
            return query;
        }

        /// <summary>
        /// Unlike the neighbouring overloads, this array parameter is not params, so callers must
        /// pass an explicit array.
        /// </summary>
        public static Query<T> OrderBy<T, TProp>(this Query<T> query, Expression<Func<TProp>>[] expressions)
            where T : IEntity
        {
            query.OrderBy.Asc(expressions);
            return query;
        }

        public static Query<T> OrderBy<T>(this Query<T> query, params Expression<Func<T, object>>[] expressions)
            where T : IEntity
        {
            query.OrderBy.Asc(expressions);
            return query;
        }

        public static Query<T> OrderBy<T>(this Query<T> query, params Expression<Func<object>>[] expressions)
            where T : IEntity
        {
            query.OrderBy.Asc(expressions);
            return query;
        }

        public static Query<T> OrderByDesc<T, TProp>(this Query<T> query, Expression<Func<TProp>>[] expressions)
            where T : IEntity
        {
            query.OrderBy.Desc(expressions);
            return query;
        }


        public static Query<T> OrderByDesc<T>(this Query<T> query, params Expression<Func<T, object>>[] expressions)
            where T : IEntity
        {
            query.OrderBy.Desc(expressions);
            return query;
        }


        public static Query<T> OrderByDesc<T>(this Query<T> query, params Expression<Func<object>>[] expressions)
            where T : IEntity
        {
            query.OrderBy.Desc(expressions);
            return query;
        }

        /// <summary>
        /// A further ascending order key after OrderBy.
        /// </summary>
        public static Query<T> Then<T>(this Query<T> query, params Expression<Func<T, object>>[] expressions)
            where T : IEntity
        {
            query.OrderBy.Asc(expressions);
            return query;
        }

        /// <summary>
        /// Marks a date-time column to be compared by its date part only (CAST(column AS DATE));
        /// it is read inside query expressions, never run.
        /// </summary>
        public static DateTime AsDate(this DateTime value) => value.Date;

        public static Query<T> Limit<T>(this Query<T> query, int limit) where T : IEntity
        {
            // The value is assigned rather than accumulated, so the last Limit call wins.
            query.Limit = limit;
            return query;
        }
    }
}
