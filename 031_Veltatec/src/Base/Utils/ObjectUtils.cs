/*
 * Extension helpers for null and membership checks on any value. Each membership check is a plain
 * Contains call, so with no listed values IsIn returns false and IsNotIn returns true.
 */
using System.Collections.Generic;
using System.Linq;

namespace Veltatec.Base.Utils
{
    public static class ObjectUtils
    {
        public static bool IsNotNull<T>(this T t) where T : class
        {
            return t != null;
        }

        public static bool IsNotIn<T>(this T t, params T[] values)
        {
            return !values.Contains(t);
        }

        public static bool IsIn<T>(this T t, params T[] values)
        {
            return values.Contains(t);
        }

        /// <summary>
        /// On an IQueryable, Contains goes through the query's provider, which may run it as part
        /// of a query instead of in memory.
        /// </summary>
        public static bool IsIn<T>(this T t, IQueryable<T> query)
        {
            return query.Contains(t);
        }

        public static bool IsIn<T>(this T t, IEnumerable<T> query)
        {
            return query.Contains(t);
        }
    }
}
