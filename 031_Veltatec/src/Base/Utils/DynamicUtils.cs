/*
 * Builds and merges dynamic objects whose members live in an IDictionary<string, object>, such as
 * ExpandoObject.
 */
using System.Collections.Generic;
using System.Dynamic;

namespace Veltatec.Base.Utils
{
    public static class DynamicUtils
    {
        public static object ToExpandoObject(this IDictionary<string, object> data)
        {
            IDictionary<string, object> expando = new ExpandoObject();
            foreach (var item in data)
                expando.Add(item);

            return expando;
        }

        public static object Combine(this List<object> listFirst, List<object> listSecond)
        {
            // Merges by position: element i of listSecond overrides keys in element i of
            // listFirst. Extra listSecond elements are appended, and listFirst itself is changed
            // and returned.
            var index = 0;
            foreach (var item in listSecond)
            {
                if (index < listFirst.Count)
                {
                    dynamic dtoFirst = listFirst[index];
                    dynamic dtoSecond = item;
                    Combine(dtoFirst, dtoSecond);
                    index++;
                    continue;
                }

                listFirst.Add(item);
                index++;
            }

            return listFirst;
        }

        public static object Combine(object item1, object item2)
        {
            // Both arguments must implement IDictionary<string, object> or the casts throw.
            // item2's values win on shared keys, and item1 is changed in place.
            IDictionary<string, object> objectOne = (IDictionary<string, object>)item1;
            foreach (var item in (IDictionary<string, object>)item2)
            {
                objectOne.AddOverride(item.Key, item.Value);
            }

            return objectOne;
        }
    }
}
