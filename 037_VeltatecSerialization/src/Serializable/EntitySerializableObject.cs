/*
 * Represents one serialized entity as its primary key, type name, load and delete flags, and a
 * list of keyed items. Callers can reach any item, even one inside a nested relationship object,
 * through a property-access lambda. GetField and SetField both resolve the item through
 * GetEntitySerializableItem, then either convert its Value or overwrite it.
 */
namespace Veltatec.Serialization.Serializable
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Linq;

    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Util;

    [Serializable]
    public class EntitySerializableObject
    {
        public string PrimaryKey { get; set; }

        public bool IsLoaded { get; set; }

        public bool IsDeleted { get; set; }

        public string TypeFullName { get; set; }

        public List<EntitySerializableItem> EntityItemList { get; set; }

        public EntitySerializableObject()
        {
            // Starting with an empty list lets Add and the lookups work on a freshly built object.
            this.EntityItemList = new List<EntitySerializableItem>();
        }

        public override string ToString()
        {
            return PrimaryKey + " : " + TypeFullName;
        }

        public void Add(EntitySerializableItem entitySerializableItem)
        {
            this.EntityItemList.Add(entitySerializableItem);
        }

        public EntitySerializableItem GetEntitySerializableItem(Expression<Func<object>> expression)
        {
            // The first parsed segment is dropped. Every other segment except the last selects an
            // item by Key, and the search then moves into that item's nested object. For example,
            // segments [root, Customer, Name] find "Customer" here and then "Name" in its object.
            // A missing intermediate key makes Find return null and the next dereference throw. A
            // missing last key returns null.
            string propertyAccessPath = ExpressionProcessor.GetFullQualifiedAccessPath(expression);
            List<string> accessPathList = ManagedEntityUtils.ParseAccessPath(propertyAccessPath).Skip(1).ToList();

            var currentEntityItemList = this.EntityItemList;

            var accessPathLast = accessPathList.Last();

            for(int i = 0; i < accessPathList.Count - 1; i++)
            {
                string accessPathSequential = accessPathList[i];

                currentEntityItemList = currentEntityItemList
                    .Find(x => x.Key == accessPathSequential)
                    .EntitySerializableObject.EntityItemList;
            }

            var entitySerializableItem = currentEntityItemList.Find(x => x.Key == accessPathLast);

            return entitySerializableItem;
        }

        /// <summary>
        /// The Value is converted to T by ConvertUtils rather than cast, so a stored string can be
        /// read as a number. A missing item throws a NullReferenceException.
        /// </summary>
        public T GetField<T>(Expression<Func<object>> expression)
        {
            var value = this.GetEntitySerializableItem(expression).Value;

            return (T)ConvertUtils.ConvertType(value, typeof(T));
        }

        public void SetField(Expression<Func<object>> expression, object value)
        {
            this.GetEntitySerializableItem(expression).Value = value;
        }
    }
}
