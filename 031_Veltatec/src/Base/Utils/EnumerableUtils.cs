namespace Veltatec.Base.Utils
{
    using System.Collections.Generic;

    public static class EnumerableUtils
    {
        /// <summary>
        /// Runs action eagerly on each item, in order; an exception from action stops the loop.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> enumerable, System.Action<T> action)
        {
            foreach (var item in enumerable)
                action(item);
        }

        /// <summary>
        ///     Returns a enumarable with this and all next.
        /// </summary>
        /// <param name="canContinue">Condition checked before each item is returned.</param>
        /// <example>
        /// <code>
        /// var enumerable = from hierarchy (myClass) where (t -> t != null) t.InnerType;
        /// </code>
        /// </example>
        public static IEnumerable<TSource> FromHierarchy<TSource>(TSource source,
            System.Func<TSource, TSource> nextItem, System.Func<TSource, bool> canContinue)
        {
            // canContinue is tested before each yield, the source included, so a failing source
            // gives an empty sequence; nothing runs until enumerated.
            for (var current = source; canContinue(current); current = nextItem(current))
            {
                yield return current;
            }
        }

        /// <summary>
        ///     Returns a enumerable with all items from hierarchy deep
        /// </summary>
        /// <example>
        /// Type[] types = from hierarchy(type of class) where(t -> t != null) t.BaseType
        /// </example>
        /// Returns only valid items (not null)
        public static IEnumerable<TSource> FromHierarchy<TSource>(TSource source, System.Func<TSource, TSource> nextItem)
            where TSource : class
        {
            // Ends at the first null; a null source yields nothing.
            return FromHierarchy(source, nextItem, s => s != null);
        }
    }
}
