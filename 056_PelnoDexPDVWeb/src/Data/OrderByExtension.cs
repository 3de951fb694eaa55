/*
 * Fluent helpers that create and extend an OrderBy. New and NewDesc start an instance in one
 * direction. Asc and Desc append to the ascending or descending list of an existing instance and
 * return it for chaining. The expression overloads reduce each lambda to a member name through
 * GetMemberName; New<T> and NewDesc<T> route their expressions through Asc and Desc.
 */
using System;
using System.Linq.Expressions;
using PelnoDex.PDV.Model.Contracts;
using PelnoDex.PDV.Web.Data.Extensions;

namespace PelnoDex.PDV.Web.Data
{
    public static class OrderByExtension
    {
        /// <summary>
        /// An empty OrderBy has Count 0, so Query&lt;T&gt; adds no ORDER BY clause for it.
        /// </summary>
        public static OrderBy New()
        {
            return new OrderBy();
        }

        public static OrderBy New(string field)
        {
            var orderBy = New();
            orderBy.OrderByAsc.Add(field);
            return orderBy;
        }

        /// <summary>
        /// Called with no expressions, this returns an empty OrderBy rather than failing.
        /// </summary>
        public static OrderBy New<T>(params Expression<Func<T>>[] expressions)
        {
            var orderBy = New();
            foreach (var expression in expressions)
            {
                Asc(orderBy, expression);
            }

            return orderBy;
        }

        public static OrderBy NewDesc(string field)
        {
            var orderBy = New();
            orderBy.OrderByDesc.Add(field);
            return orderBy;
        }

        public static OrderBy NewDesc<T>(params Expression<Func<T>>[] expressions)
        {
            var orderBy = New();
            foreach (var expression in expressions)
            {
                Desc(orderBy, expression);
            }

            return orderBy;
        }

        /// <summary>
        /// The field string goes into the SQL text unchanged, so it must already be a valid column
        /// name or expression.
        /// </summary>
        public static OrderBy Asc(this OrderBy orderBy, string field)
        {
            orderBy.OrderByAsc.Add(field);
            return orderBy;
        }

        /// <summary>
        /// Each lambda, such as () =&gt; item.Nome, contributes one member name, appended in
        /// argument order after any ascending terms already present.
        /// </summary>
        public static OrderBy Asc<T>(this OrderBy orderBy, params Expression<Func<T>>[] expressions)
        {
            foreach (var expression in expressions)
            {
                orderBy.Asc(expression.GetMemberName());
            }

            return orderBy;
        }

        public static OrderBy Asc<T>(this OrderBy orderBy, params Expression<Func<T, object>>[] expressions) where T : IEntity
        {
            foreach (var expression in expressions)
            {
                orderBy.Asc(expression.GetMemberName());
            }

            return orderBy;
        }

        /// <summary>
        /// Descending terms are rendered after all ascending ones, however early Desc is called.
        /// </summary>
        public static OrderBy Desc(this OrderBy orderBy, string field)
        {
            orderBy.OrderByDesc.Add(field);
            return orderBy;
        }

        public static OrderBy Desc<T>(this OrderBy orderBy, params Expression<Func<T>>[] expressions)
        {
            foreach (var expression in expressions)
            {
                orderBy.Desc(expression.GetMemberName());
            }

            return orderBy;
        }

        public static OrderBy Desc<T>(this OrderBy orderBy, params Expression<Func<T, object>>[] expressions) where T : IEntity
        {
            foreach (var expression in expressions)
            {
                orderBy.Desc(expression.GetMemberName());
            }

            return orderBy;
        }
    }
}
