/*
 * Dictionary of Field objects keyed by string. AddUnique keeps the first value for a key, while
 * MergeDictionaries copies a source into a destination, with source values overwriting those under
 * equal keys.
 */
using Veltatec.Data.Framework.Attributes;
using System.Collections.Generic;

namespace Veltatec.Data.Framework.SqlCommand
{
    public class FieldDictionary : Dictionary<string, Field> {
		public void AddUnique (string key, Field value)
		{
			if (!ContainsKey (key)) {
				Add (key, value);
			}
		}

		public static void MergeDictionaries(FieldDictionary destinyDictionary, FieldDictionary sourceDictionary)
		{
			foreach (KeyValuePair<string, Field> item in sourceDictionary)
			{
				if (destinyDictionary.ContainsKey(item.Key))
				{
					destinyDictionary[item.Key] = item.Value;
				}
				else
				{
					destinyDictionary.Add(item.Key, item.Value);
				}
			}
		}
	}
}
