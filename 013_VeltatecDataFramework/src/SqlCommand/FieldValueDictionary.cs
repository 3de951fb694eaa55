/*
 * Holds FieldValueItem entries keyed by column name; FieldBasedCommand fills this with a command's
 * columns and values. It carries a From tag set at construction, defaulting to FromEnum.Default.
 * AddUnique keeps the first item for a name.
 */
using Veltatec.Data.Framework.Attributes;
using System.Collections.Generic;
using System.Linq;

namespace Veltatec.Data.Framework.SqlCommand
{
    public class FieldValueDictionary : Dictionary<string, FieldValueItem> 
    {
        public FromEnum From { get; set; }

        public FieldValueDictionary(FromEnum from = FromEnum.Default)
        {
            From = from;
        }

        public void AddUnique (string columnName, FieldValueItem value)
		{
			if (!ContainsKey(columnName))
				Add(columnName, value);			
		}

        /// <summary>
        /// Only entries are copied, and source items replace destination items under equal names;
        /// the destination's From value is left unchanged.
        /// </summary>
        public static void MergeFieldValueDictionaries(FieldValueDictionary destinyDictionary, FieldValueDictionary sourceDictionary)
        {
            foreach (KeyValuePair<string, FieldValueItem> item in sourceDictionary)
            {
                if (destinyDictionary.ContainsKey(item.Key))
                    destinyDictionary[item.Key] = item.Value;
                else
                    destinyDictionary.Add(item.Key, item.Value);
            }
        }
    }
}
