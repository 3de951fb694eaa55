/*
 * Keeps a list of attributes in step with two lookups, one keyed by the attribute instance and one
 * by its runtime type. The constructor, Add and Remove each update all three together.
 */
using System;
using System.Collections.Generic;

namespace Veltatec.Base.FastDeepCloner
{
    public class AttributesCollections : List<Attribute>
    {
        internal Dictionary<Attribute, Attribute> ContainedAttributes = new Dictionary<Attribute, Attribute>();            
        internal Dictionary<Type, Attribute> ContainedAttributestypes = new Dictionary<Type, Attribute>();            

        /// <summary>
        /// Null input leaves the collection empty. A repeated instance or runtime type throws
        /// ArgumentException midway, and the items added before it stay in place.
        /// </summary>
        public AttributesCollections(List<Attribute> attrs)
        {
            if (attrs == null)
                return;

            foreach (var attribute in attrs)
            {
                ContainedAttributes.Add(attribute, attribute);
                ContainedAttributestypes.Add(attribute.GetType(), attribute);
                base.Add(attribute);
            }
        }

        public new void Add(Attribute attr)
        {
            ContainedAttributes.Add(attr, attr);
            ContainedAttributestypes.Add(attr.GetType(), attr);
            base.Add(attr);
        }

        public new void Remove(Attribute attr)
        {
            base.Remove(attr);

            ContainedAttributes.Remove(attr);
            ContainedAttributestypes.Remove(attr.GetType());
        }
    }
}
