/*
 * Small collection helpers: membership testing against a parameter list, minimum of a parameter
 * list, copying to an ArrayList, and adding only non-null items.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Veltatec.Base.Utils {
    public static class CollectionUtils {
        public static bool In<T>(this T objValue, params T[] objArray)
        {
            // Uses default equality, so 3.In(1, 2, 3) is true.
            return objArray.Contains(objValue);
        }

        public static T Min<T>(params T[] objArray)
        {
            // Enumerable.Min throws InvalidOperationException on an empty array.
            return objArray.Min();
        }

        public static ArrayList ToArrayList(this ICollection collection)
        {
            var list = new ArrayList();
            list.AddRange(collection);
            return list;
        }

        public static void AddIfNotNull<T>(this ICollection<T> collection, T value) {
            // For non-nullable value types this check never succeeds, so every value is added.
            if (value == null) {
                return;
            }

            collection.Add(value);
        }
    }
}
