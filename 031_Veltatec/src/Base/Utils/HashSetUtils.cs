/*
 * Small HashSet helpers: one adds a key only when it is absent, and the other projects a sequence
 * into a new set through a selector, where duplicate keys collapse under the default comparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Veltatec.Base.Utils
{
    public static class HashSetUtils
    {
        public static void AddUnique<K>(this HashSet<K> hashSet, K key)
        {
            if (!hashSet.Contains(key))
            {
                hashSet.Add(key);
            }
        }

        public static HashSet<TKey> ToHashSet<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
        {
            var hashSet = new HashSet<TKey>();

            foreach (var item in source)
            {
                var key = selector(item);

                hashSet.Add(key);
            }

            return hashSet;
        }
    }
}
