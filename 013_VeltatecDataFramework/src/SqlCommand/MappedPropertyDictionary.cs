/*
 * Maps column names to property nodes under two insertion rules. AddUnique keeps the first node
 * stored for a name and ignores later ones. MergeDictionaries copies every source entry into the
 * destination, replacing existing names, so the source wins on duplicates.
 */
using System.Collections.Generic;

using Veltatec.Data.Framework.Util;
using Veltatec.Data.Framework.Manager;

namespace Veltatec.Data.Framework.SqlCommand {

    public class MappedPropertyDictionary : Dictionary<string, PropertyNode> {

        public void AddUnique(string columnName, PropertyNode value) {
            if (!this.ContainsKey(columnName))
                this.Add(columnName, value);
        }

        public static void MergeDictionaries(MappedPropertyDictionary destinyDictionary, MappedPropertyDictionary sourceDictionary) {
            foreach (KeyValuePair<string, PropertyNode> kvp in sourceDictionary) {
                if (destinyDictionary.ContainsKey(kvp.Key))
                    destinyDictionary[kvp.Key] = kvp.Value;
                else
                    destinyDictionary.Add(kvp.Key, kvp.Value);
            }
        }
    }
}
