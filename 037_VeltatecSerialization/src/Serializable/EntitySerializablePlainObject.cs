/*
 * Groups an entity's keyed items under its primary key and type name, with SortedKeys listing the
 * keys newest first.
 */
using System;
using System.Collections.Generic;

namespace Veltatec.Serialization.Serializable
{
    [Serializable()]
    public class EntitySerializablePlainObject
    {
        public string PrimaryKey { get; set; }
        public string TypeFullName { get; set; }

        public Dictionary<string, EntitySerializablePlainItem> EntityPlainItems { get; set; }
        public List<string> SortedKeys { get; set; }

        public EntitySerializablePlainObject()
        {
            EntityPlainItems = new Dictionary<string, EntitySerializablePlainItem>();
            SortedKeys = new List<string>();
        }

        public override string ToString()
        {
            return PrimaryKey +  " : " + TypeFullName;
        }

        public void Add(EntitySerializablePlainItem entitySerializablePlainItem)
        {
            // Dictionary.Add throws on a duplicate key before SortedKeys changes, so the two stay
            // in step.
            EntityPlainItems.Add(entitySerializablePlainItem.Key, entitySerializablePlainItem);
            // Inserting at 0 reverses insertion order: adding A then B gives [B, A].
            SortedKeys.Insert(0, entitySerializablePlainItem.Key);
        }

        public void AddUnique(EntitySerializablePlainItem entitySerializablePlainItem)
        {
            // An existing key is kept and the new item is dropped.
            if (EntityPlainItems.ContainsKey(entitySerializablePlainItem.Key))
            {
            }
            else
                Add(entitySerializablePlainItem);
        }
    }
}
