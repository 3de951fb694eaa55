/*
 * Reflection and membership helpers. The New overloads create instances by full type name through
 * Assembly.CreateInstance, GetPureType strips Nullable wrapping, and IsIn and IsNotIn test whether
 * a value appears among others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Veltatec.Base.Utils
{
    public static class TypeUtils
    {
        public static T New<T>()
        {
            var type = typeof(T);
            return type.New<T>();
        }

        /// <summary>
        /// CreateInstance needs a public parameterless constructor and returns null when the name
        /// is not found. The cast then yields null for a reference type and throws for a value
        /// type.
        /// </summary>
        public static T New<T>(this Type type)
        {
            return (T)type.Assembly.CreateInstance(type.FullName);
        }

        /// <summary>
        /// Looks fullName up in the assembly that defines T, so the named type must live there and
        /// be assignable to T.
        /// </summary>
        public static T New<T>(string fullName)
        {
            return New<T>(Assembly.GetAssembly(typeof(T)), fullName);
        }

        public static T New<T>(Assembly assembly, string fullName)
        {
            return (T)assembly.CreateInstance(fullName);
        }

        public static Type GetPureType(this Type type)
        {
            // int? gives int; a non-nullable type comes back unchanged.
            return Nullable.GetUnderlyingType(type) ?? type;
        }

        public static bool IsNotIn<T>(T t, params T[] values)
        {
            return !values.Contains(t);
        }

        public static bool IsIn<T>(T t, params T[] values)
        {
            return values.Contains(t);
        }

        /// <summary>
        /// Because IQueryable is more specific, this overload is chosen for queries. It lets the
        /// provider evaluate Contains instead of enumerating in memory.
        /// </summary>
        public static bool IsIn<T>(T t, IQueryable<T> query)
        {
            return query.Contains(t);
        }

        public static bool IsIn<T>(T t, IEnumerable<T> query)
        {
            return query.Contains(t);
        }
    }
}
