/*
 * A list of EntitySerializableObject that sets IsChanged when items are added, removed or replaced
 * through its own members.
 */
using System;
using System.Collections.Generic;

namespace Veltatec.Serialization.Serializable
{
    [Serializable()]
    public class EntitySerializableObjectCollection : List<EntitySerializableObject>
    {
        public bool IsChanged { get; set; }

        /// <summary>
        /// These members hide List's with new, so calls made through a List or interface reference
        /// leave IsChanged untouched.
        /// </summary>
        public new void Add(EntitySerializableObject item)
        {
            base.Add(item);

            IsChanged = true;
        }

        public new void Remove(EntitySerializableObject item)
        {
            base.Remove(item);

            // Set even when the item was not in the list.
            IsChanged = true;
        }

        public new EntitySerializableObject this[int index]
        {
            get { return base[index]; }
            set
            {
                base[index] = value;

                IsChanged = true;
            }
        }
    }
}
