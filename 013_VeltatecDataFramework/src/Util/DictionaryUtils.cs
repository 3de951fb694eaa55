/*
 * Extension helpers over dictionaries for the framework's mapping and SQL-building code. Get
 * returns a default instead of throwing. The AddUnique overloads keep the first value stored for a
 * key, and the AddOverride overloads keep the last. Overloads within each group share one body and
 * differ only in value type.
 */
using Veltatec.Data.Framework.Args;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Mapping;
using Veltatec.Data.Framework.SqlCommand;
using System.Collections.Generic;
using System.Data.Common;
using System.Reflection;

namespace Veltatec.Data.Framework.Util
{
    /// <summary>
    /// Arquivo da classe DictionaryUtils.
    /// </summary>
    internal static class DictionaryUtils
    {
        #region Helper Dictionaries
        public static V Get<K, V>(this IDictionary<K, V> dictionary, K key)
        {
            // A missing key gives default(V): null for reference values, 0 for numbers. On a
            // Dictionary, a null key throws ArgumentNullException.
            if (!dictionary.ContainsKey(key))
            {
                return default(V);
            }

            return dictionary[key];
        }
        #endregion

        #region Extensions - Unique Methods
        public static void AddUnique(this IDictionary<string, string> dictionary, string key, string value)
        {
            // A duplicate key is ignored without error, so a later add never replaces an earlier
            // value.
            if (!dictionary.ContainsKey(key))
                dictionary.Add(key, value);
        }

        public static void AddUnique(this IDictionary<string, DbParameter> dictionary, string key, DbParameter value)
        {
            if (!dictionary.ContainsKey(key))
                dictionary.Add(key, value);
        }

        public static void AddUnique(this IDictionary<string, TableAlias> dictionary, string key, TableAlias value)
        {
            if (!dictionary.ContainsKey(key))
                dictionary.Add(key, value);
        }

        public static void AddUnique(this IDictionary<string, ColumnAttribute> dictionary, string key, ColumnAttribute value)
        {
            if (!dictionary.ContainsKey(key))
                dictionary.Add(key, value);
        }

        public static void AddUnique(this IDictionary<string, BelongsToAttribute> dictionary, string key, BelongsToAttribute value)
        {
            if (!dictionary.ContainsKey(key))
                dictionary.Add(key, value);
        }

        public static void AddUnique(this IDictionary<string, PropertyInfo> dictionary, string key, PropertyInfo value)
        {
            if (!dictionary.ContainsKey(key))
                dictionary.Add(key, value);
        }

        public static void AddUnique(this IDictionary<string, QueryCommandArgs> dictionary, string key, QueryCommandArgs value)
        {
            if (!dictionary.ContainsKey(key))
                dictionary.Add(key, value);
        }

        public static void AddUnique(this IDictionary<string, IMapping> dictionary, string key, IMapping value)
        {
            if (!dictionary.ContainsKey(key))
                dictionary.Add(key, value);
        }
        #endregion

        #region Extensions - Override Methods
        public static void AddOverride(this Dictionary<string, string> dictionary, string key, string value)
        {
            // Has the same effect as dictionary[key] = value: new keys are inserted and existing
            // ones replaced.
            if (!dictionary.ContainsKey(key))
                dictionary.Add(key, value);
            else
                dictionary[key] = value;
        }

        public static void AddOverride(this Dictionary<string, QueryCommandArgs> dictionary, string key, QueryCommandArgs value)
        {
            if (!dictionary.ContainsKey(key))
                dictionary.Add(key, value);
            else
                dictionary[key] = value;
        }
        #endregion
    }
}
