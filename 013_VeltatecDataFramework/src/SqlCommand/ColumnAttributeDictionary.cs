/*
 * Maps column names to ColumnReference entries, with insert-if-absent and replace semantics and a
 * merge in which the source wins.
 */
using System.Collections.Generic;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Models;
using Veltatec.Data.Framework.Util;

namespace Veltatec.Data.Framework.SqlCommand
{
	public class ColumnAttributeDictionary : Dictionary<string, ColumnReference>
	{
        /// <summary>
        /// A bare ColumnAttribute is wrapped in a new ColumnReference with no nullability or
        /// default override, so both fall back to the column's own values.
        /// </summary>
        public void AddUnique(string columnName, ColumnAttribute value)
        {
            if (!ContainsKey(columnName)) Add(columnName, new ColumnReference { Column = value });
        }

        public void AddUnique(string columnName, ColumnReference value)
        {
            if (!ContainsKey(columnName)) Add(columnName, value);
        }

        /// <summary>
        /// Replacing with a wrapped attribute also drops any override the previous reference held.
        /// </summary>
        public void AddOverride(string columnName, ColumnAttribute value)
        {
            if (!ContainsKey(columnName)) Add(columnName, new ColumnReference { Column = value });
            else this[columnName] = new ColumnReference { Column = value };
        }

        public void AddOverride(string columnName, ColumnReference value)
        {
            if (!ContainsKey(columnName)) Add(columnName, value);
            else this[columnName] = value;
        }

        /// <summary>
        /// Mutates the destination in place; for each duplicate key the source's reference replaces
        /// the existing one.
        /// </summary>
        public static void MergeFieldValueDictionaries(ColumnAttributeDictionary destinyDictionary, ColumnAttributeDictionary sourceDictionary)
        {
            foreach (KeyValuePair<string, ColumnReference> item in sourceDictionary)
            {
                if (destinyDictionary.ContainsKey(item.Key)) destinyDictionary[item.Key] = item.Value;
                else destinyDictionary.Add(item.Key, item.Value);
            }
        }
    }
}
