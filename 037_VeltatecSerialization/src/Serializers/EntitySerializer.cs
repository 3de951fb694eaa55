/*
 * Converts entities to and from two intermediate shapes. The plain shape flattens an entity graph
 * into one keyed item collection whose keys are access paths joined by the dialect's alias
 * separator. The nested shape, EntitySerializableObject, mirrors relationships as child objects.
 * Both walk the mapped columns of the runtime type by reflection and recurse into entity-typed
 * properties, and the deserializers rebuild entities from stored type names. A last group flattens
 * entities into column-name dictionaries, with related entities reduced to their key.
 */
namespace Veltatec.Serialization.Serializers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Veltatec.Data.Framework.Attributes;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.Data.Framework.Mapping;
    using Veltatec.Data.Framework.Util;
    using Veltatec.Domain.Contracts.Contracts;
    using Veltatec.Serialization.Serializable;
    using Veltatec.Serialization.Utils;

    using Veltatec.Base.Utils;
    using System.Linq.Expressions;
    using Veltatec.Base.Enums;
    using Veltatec.Data.Framework.Cfg;

    public static class EntitySerializer
    {
        /// <summary>
        /// Each entity gets a new plain object carrying its full type name, and is flattened with
        /// its short type name as the root path.
        /// </summary>
        public static IEnumerable<EntitySerializablePlainObject> EntityPlainSerializeEnumerable(
            this IEnumerable<IManagedEntity> entityList)
        {
            var entitySerializedList = new List<EntitySerializablePlainObject>();

            foreach (var item in entityList)
            {
                var entityPlainObject = new EntitySerializablePlainObject();
                entityPlainObject.TypeFullName = item.GetType().FullName;

                entitySerializedList.Add(item.EntityPlainSerialize(entityPlainObject, item.GetType().Name));
            }

            return entitySerializedList;
        }

        /// <summary>
        /// Like the overload above, but each entity contributes only the listed access paths.
        /// </summary>
        public static IEnumerable<EntitySerializablePlainObject> EntityPlainSerializeEnumerable(
            this IEnumerable<IManagedEntity> entityList, IEnumerable<string> accessPathList)
        {
            var entitySerializedList = new List<EntitySerializablePlainObject>();

            foreach (var item in entityList)
            {
                var entityPlainObject = new EntitySerializablePlainObject();
                entityPlainObject.TypeFullName = item.GetType().FullName;

                entitySerializedList.Add(item.EntityPlainSerialize(accessPathList, entityPlainObject));
            }

            return entitySerializedList;
        }

        public static EntitySerializablePlainObject EntityPlainSerialize(
            this IManagedEntity entity, IEnumerable<string> accessPathList)
        {
            // A null path list means every mapped column is flattened.
            if (accessPathList == null)
            {
                return entity.EntityPlainSerialize();
            }

            var entityPlainObject = new EntitySerializablePlainObject();
            entityPlainObject.TypeFullName = entity.GetType().FullName;

            return entity.EntityPlainSerialize(accessPathList, entityPlainObject);
        }

        /// <summary>
        /// Serializes only the listed paths. The path equal to the entity's short type name is the
        /// root, so it is skipped. Each item's Value begins as the entity's primary key and is then
        /// replaced by the property value. Items are added with AddUnique, not Add.
        /// </summary>
        private static EntitySerializablePlainObject EntityPlainSerialize(
            this IManagedEntity entity, IEnumerable<string> accessPathList, EntitySerializablePlainObject entityPlainObject)
        {
            if (entity == null)
            {
                return null;
            }

            foreach (var item in accessPathList)
            {
                if (item == entity.GetType().Name)
                {
                    continue;
                }

                var entityPlainItem = new EntitySerializablePlainItem { Key = item, Value = entity.PrimaryKey };

                // The column attribute and the value are both resolved from the full access path,
                // so a path can reach into related entities.
                var columnAttribute = ManagedEntityUtils.GetColumnAttribute(item);
                var value = ManagedEntityUtils.GetPropertyValue(entity, item);

                // A related entity is stored as its primary key in Value, and the object itself is
                // kept in Entity.
                if (value is IEntity)
                {
                    var entityValue = value as IEntity;

                    // Grava a primary key
                    entityPlainItem.Entity = entityValue;
                    value = entityValue.PrimaryKey;
                }

                entityPlainItem.Value = value;
                // DataType and Type come from the declared property type, not from the runtime
                // value.
                entityPlainItem.DataType = DataTypeUtils.GetDataType(columnAttribute.Property.PropertyType);
                entityPlainItem.Type = columnAttribute.Property.PropertyType;

                entityPlainObject.AddUnique(entityPlainItem);
            }

            return entityPlainObject;
        }

        public static EntitySerializablePlainObject EntityPlainSerialize(this IManagedEntity entity)
        {
            var entityPlainObject = new EntitySerializablePlainObject();
            entityPlainObject.TypeFullName = entity.GetType().FullName;

            return entity.EntityPlainSerialize(entityPlainObject, entity.GetType().Name);
        }

        /// <summary>
        /// Walks every mapped column. A key is the parent path, the separator and the property
        /// name, so root Order with property Customer gives Order, separator, Customer, and
        /// Customer's Name extends that key again.
        /// </summary>
        private static EntitySerializablePlainObject EntityPlainSerialize(
            this IManagedEntity entity,EntitySerializablePlainObject entityPlainObject, string accessPath)
        {
            if (entity == null)
            {
                return null;
            }

            var type = entity.GetType();

            IMapping mapping = (entity.Configuration.Mappings[type]);
            foreach (var columnAttribute in mapping.ColumnNameToColumn.Values)
            {
                var prop = columnAttribute.Property.Name;

                var entityPlainItem =
                    new EntitySerializablePlainItem
                    {
                        Key = accessPath + ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + prop,
                        Value = entity.PrimaryKey
                    };

                // The recursion runs first, so a related entity's own columns are added before the
                // item that points to it. A null related entity returns at once, and its item
                // keeps the parent's primary key as Value with DataType Entity.
                if (DbTypeUtils.IsEntityClass(columnAttribute.Property.PropertyType))
                {
                    var currentEntity = (IEntity)columnAttribute.Property.GetValue(entity);

                    EntityPlainSerialize(
                        currentEntity, entityPlainObject, accessPath + ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + prop);

                    entityPlainItem.DataType = DataType.Entity;
                    if (currentEntity != null)
                    {
                        entityPlainItem.Entity = currentEntity;
                        entityPlainItem.Value = currentEntity.PrimaryKey;
                    }
                }
                else
                {
                    entityPlainItem.Value = columnAttribute.Property.GetValue(entity);
                    entityPlainItem.DataType = DataTypeUtils.GetDataType(columnAttribute.Property.PropertyType);
                }

                entityPlainItem.Type = columnAttribute.Property.PropertyType;
                entityPlainObject.Add(entityPlainItem);
            }

            return entityPlainObject;
        }

        /// <summary>
        /// Rebuilds an entity from a plain object. It adds a root item that holds the new instance,
        /// then walks SortedKeys and sets each property on the Entity found under its declaring
        /// path. SortedKeys must visit a parent path before its children so that the parent's
        /// Entity already exists. The input object is modified by the added root item.
        /// </summary>
        public static T EntityPlainDeserialize<T>(this EntitySerializablePlainObject entityPlainObject) where T : IEntity
        {
            if (entityPlainObject == null)
            {
                return default(T);
            }

            var entity = ManagedEntityUtils.InitializeEntity<T>(entityPlainObject.TypeFullName);

            var entityPlainItem =
                new EntitySerializablePlainItem()
                {
                    Key = entity.GetType().Name,
                    DataType = DataType.Entity,
                    Entity = entity
                };
            // Top-level columns have the type name as their declaring path, so this root item is
            // what they resolve to.
            entityPlainObject.Add(entityPlainItem);

            foreach (var item in entityPlainObject.SortedKeys)
            {
                var tempEntityPlainItem = entityPlainObject.EntityPlainItems[item];

                if (item == entity.GetType().Name)
                {
                    continue;
                }

                var columnAttribute = ManagedEntityUtils.GetColumnAttribute(item);

                var declaringPath = ManagedEntityUtils.ParseDeclaringPath(item);

                if (DbTypeUtils.IsEntityClass(columnAttribute.Property.PropertyType))
                {
                    // An item filled by serialization already holds the original related object.
                    // Otherwise a blank instance of the declared property type is created, so
                    // later child paths have something to set on.
                    if (entityPlainObject.EntityPlainItems[item].Entity == null)
                        entityPlainObject.EntityPlainItems[item].Entity =
                            ManagedEntityUtils.InitializeEntity<IEntity>(
                                columnAttribute.Property.PropertyType.FullName);

                    columnAttribute.Property.SetValue(
                        entityPlainObject.EntityPlainItems[declaringPath].Entity,
                        entityPlainObject.EntityPlainItems[item].Entity);
                }
                else
                {
                    ManagedEntityUtils.SetEntityValueByDataType(
                        columnAttribute,
                        entityPlainObject.EntityPlainItems[declaringPath].Entity,
                        tempEntityPlainItem.Value, tempEntityPlainItem.DataType);
                }
            }

            return entity;
        }

        /// <summary>
        /// Nested form, starting with no parent item.
        /// </summary>
        public static EntitySerializableObject EntitySerialize(this IEntity entity)
        {
            return EntitySerialize(entity, null);
        }

        /// <summary>
        /// Copies the key, the type name and IsLoaded. It then copies every mapped column marked
        /// serializable and skips the others. Entity-typed columns become a child object, which is
        /// null when the related entity is null, with DataType Entity. Other columns keep the raw
        /// value and a type taken from the declared property type.
        /// </summary>
        private static EntitySerializableObject EntitySerialize(IEntity entity, EntitySerializableItem fatherEntitySerializableItem)
        {
            if(entity == null)
                return null;

            var type = entity.GetType();

            IMapping mapping = (entity.Configuration.Mappings[type]);
            var entityPlainObject = new EntitySerializableObject { PrimaryKey = entity.PrimaryKey, TypeFullName = type.FullName, IsLoaded = entity.IsLoaded};

            foreach (var columnAttribute in mapping.ColumnNameToColumn.Values)
            {
                if (!columnAttribute.IsSerializable)
                {
                    continue;
                }

                var prop = columnAttribute.Property.Name;

                var entityPlainItem =
                    new EntitySerializableItem 
                    { 
                        Key = prop,
                    };

                if (DbTypeUtils.IsEntityClass(columnAttribute.Property.PropertyType))
                {
                    entityPlainItem.EntitySerializableObject = EntitySerialize((IEntity)columnAttribute.Property.GetValue(entity), entityPlainItem);
                    entityPlainItem.DataType = DataType.Entity;
                }
                else
                {
                    entityPlainItem.Value = columnAttribute.Property.GetValue(entity);
                    entityPlainItem.DataType = DataTypeUtils.GetDataType(columnAttribute.Property.PropertyType);
                }
                
                entityPlainObject.EntityItemList.Add(entityPlainItem);
            }

            return entityPlainObject;
        }
        
        /// <summary>
        /// Each entity is serialized on its own, so a related entity shared by several owners is
        /// written once under each owner.
        /// </summary>
        public static EntitySerializableObjectCollection EntityCollectionSerialize(this IEnumerable<IEntity> entities)
        {
            var entityCollectionSerializableObject = new EntitySerializableObjectCollection();
            foreach(IEntity entity in entities)
            {
                var entitySerializableObject = entity.EntitySerialize();

                entityCollectionSerializableObject.Add(entitySerializableObject);
            }

            return entityCollectionSerializableObject;
        }

        /// <summary>
        /// Creates the entity from TypeFullName and sets IsLoaded by reflection on the runtime
        /// type. Each item is then matched to its column by property name. A child object is
        /// rebuilt recursively, and a null child leaves the property null. Other values are set
        /// according to their stored data type.
        /// </summary>
        public static T EntitySerializableObjectDeserialize<T>(this EntitySerializableObject entitySerializableObject) where T : IEntity
        {
            var entity = ManagedEntityUtils.InitializeEntity<T>(entitySerializableObject.TypeFullName);
            entity.GetType().GetProperty(nameof(entity.IsLoaded)).SetValue(entity, entitySerializableObject.IsLoaded);

            foreach (var item in entitySerializableObject.EntityItemList)
            {
                var columnAttribute = ManagedEntityUtils.GetColumnAttributeByPropertyName(item.Key, entity.GetType());

                if (DbTypeUtils.IsEntityClass(columnAttribute.Property.PropertyType))
                {
                    IEntity compositionEntity = null;
                    if (item.EntitySerializableObject != null)
                        compositionEntity = item.EntitySerializableObject.EntitySerializableObjectDeserializeRecursive(columnAttribute.Property.PropertyType);

                    columnAttribute.Property.SetValue(entity, compositionEntity);

                }
                else
                {
                    ManagedEntityUtils.SetEntityValueByDataType(
                        columnAttribute,
                        entity,
                        item.Value,
                        item.DataType);
                }
            }

            return entity;
        }

        /// <summary>
        /// Same steps as the public form, but the child's type name is resolved in the assembly of
        /// the declared property type, and the result is returned as IEntity.
        /// </summary>
        private static IEntity EntitySerializableObjectDeserializeRecursive(
            this EntitySerializableObject entitySerializableObject,
            Type entityType)
        {
            var entity = ManagedEntityUtils.InitializeEntity<IEntity>(entityType.Assembly, entitySerializableObject.TypeFullName);
            entity.GetType().GetProperty(nameof(entity.IsLoaded)).SetValue(entity, entitySerializableObject.IsLoaded);

            foreach (var item in entitySerializableObject.EntityItemList)
            {
                var columnAttribute = ManagedEntityUtils.GetColumnAttributeByPropertyName(item.Key, entity.GetType());

                if (DbTypeUtils.IsEntityClass(columnAttribute.Property.PropertyType))
                {
                    IEntity compositionEntity = null;
                    if (item.EntitySerializableObject != null)
                        compositionEntity = item.EntitySerializableObject.EntitySerializableObjectDeserializeRecursive(columnAttribute.Property.PropertyType);

                    columnAttribute.Property.SetValue(entity, compositionEntity);

                }
                else
                {
                    ManagedEntityUtils.SetEntityValueByDataType(
                        columnAttribute,
                        entity,
                        item.Value,
                        item.DataType);
                }
            }

            return entity;
        }

        /// <summary>
        /// The output keeps the input order, one entity per serialized object.
        /// </summary>
        public static List<T> EntitySerializableObjectCollectionDeserialize<T>(this IEnumerable<EntitySerializableObject> entitySerializableObjectCollection) where T : IEntity
        {
            var entityList = new List<T>();

            foreach (var entitySerializableObject in entitySerializableObjectCollection)
            {
                entityList.Add(entitySerializableObject.EntitySerializableObjectDeserialize<T>());
            }

            return entityList;
        }

        /// <summary>
        /// Entries are keyed by the serialized PrimaryKey, and Dictionary.Add throws if two objects
        /// share a key.
        /// </summary>
        public static Dictionary<string, T> EntitySerializableObjectDictionaryDeserialize<T>(this IEnumerable<EntitySerializableObject> entitySerializableObjectCollection) where T : IEntity
        {
            var entityDictionary = new Dictionary<string, T>();

            foreach (var entitySerializableObject in entitySerializableObjectCollection)
            {
                var entity = entitySerializableObject.EntitySerializableObjectDeserialize<T>();

                entityDictionary.Add(entitySerializableObject.PrimaryKey, entity);
            }

            return entityDictionary;
        }

        /// <summary>
        /// Flattens one entity into column name → value. Related entities become their FirstKey,
        /// strings are trimmed, and DateTime values are formatted as yyyy-MM-dd. A null entity
        /// gives null, and a null related entity gives a null entry.
        /// </summary>
        public static Dictionary<string, object> EntityToSingleDictionary(this IManagedEntity entity)
        {
            var dataRawDictionaryResult = new Dictionary<string, object>();

            if (entity == null)
                return null;

            var type = entity.GetType();

            IMapping mapping = (entity.Configuration.Mappings[type]);
            foreach (var columnAttribute in mapping.ColumnNameToColumn.Values)
            {
                var tableColumnName = columnAttribute.Name;

                if (DbTypeUtils.IsEntityClass(columnAttribute.Property.PropertyType))
                {
                    var compositionEntity = (Entity)columnAttribute.Property.GetValue(entity);

                    if (compositionEntity == null)
                    {
                        dataRawDictionaryResult.Add(tableColumnName, null);
                        continue;
                    }

                    // Every '|' is removed, so a FirstKey of "A|1" is stored as "A1".
                    var compositionPrimaryKey = compositionEntity.FirstKey.Replace("|", "");
                    dataRawDictionaryResult.Add(tableColumnName, compositionPrimaryKey);
                }
                else
                {
                    var value = columnAttribute.Property.GetValue(entity);

                    if (value is string)
                    {
                        value = value.ToString().Trim();
                    }

                    if (value is DateTime)
                    {
                        value = FormaterUtils.FormatDate((DateTime)value, "yyyy-MM-dd");
                    }

                    dataRawDictionaryResult.Add(tableColumnName, value);
                }
            }

            return dataRawDictionaryResult;
        }

        /// <summary>
        /// The result has one dictionary per entity in input order, and a null entity gives a null
        /// entry.
        /// </summary>
        public static IList<Dictionary<string, object>> EntityCollectionToSingleDictionaryCollection(this IEnumerable<IManagedEntity> entities)
        {
            return entities.Select(entity => entity.EntityToSingleDictionary()).ToList();
        }
    }
}
