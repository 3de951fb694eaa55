/*
 * Writes an entity as one line of values, without keys, in the order its plain form yields them.
 * Each value is followed by the field separator, and the entity separator ends the line. Reading
 * flattens a blank entity of the target type to get the same item order, assigns the split values
 * by position and rebuilds the entity. Both sides must therefore share the same mapping and column
 * order.
 */
namespace Veltatec.Serialization.Serializers
{
    using System;
    using Veltatec.Serialization.Serializable;
    using Veltatec.Base.Utils;
    using Veltatec.Domain.Contracts.Contracts;
    using Veltatec.Data.Framework.Util;
    using System.Text.RegularExpressions;

    public class SequentialSerializer : ISerializer, ISerializer<string>
    {
        public string Serialize<T>(T obj)
        {
            // A T that is not an IEntity fails this cast with an InvalidCastException, and a null
            // entity gives null.
            return Serialize<IEntity>((IEntity)(object)obj, new EntityTextSerializerConfig());
        }

        public T Deserialize<T>(string data)
        {
            // A delegate to the generic Deserialize is built only to get its MethodInfo, which is
            // then closed over T, because T here lacks the IEntity constraint. Exceptions thrown
            // inside surface wrapped in TargetInvocationException.
            return (T)((Func<string, EntityTextSerializerConfig, IEntity>)this.Deserialize<IEntity>).Method
                .GetGenericMethodDefinition().MakeGenericMethod(typeof(T))
                .Invoke(this, new object[] { data, new EntityTextSerializerConfig() });
        }
        
        /// <summary>
        /// The runtime type picks the generic form, so the fields are read in the entity's order.
        /// </summary>
        public object Deserialize(string data, Type objectType)
        {
            return GetType().GetMethod(nameof(Deserialize), new[] { typeof(string), typeof(EntityTextSerializerConfig) })
                .MakeGenericMethod(objectType)
                .Invoke(this, new object[] { data, new EntityTextSerializerConfig() });
        }

        public string Serialize<T>(T entity, EntityTextSerializerConfig entityTextSerializerConfig) where T : IEntity
        {
            if (entityTextSerializerConfig == null)
            {
                entityTextSerializerConfig = new EntityTextSerializerConfig();
            }

            if (entity == null)
            {
                return null;
            }

            var entityPlainObject = entity.EntityPlainSerialize();

            var result = "";
            foreach (var item in entityPlainObject.EntityPlainItems.Values)
            {
                // Values are regex-escaped and any field separator inside them is written as a
                // \u escape, so it is not split on read; null values become empty strings.
                result += Regex.Replace(Regex.Escape(System.Convert.ToString(item.Value)), @"\\.|.",
                    m => m.Value.IndexOf(entityTextSerializerConfig.FieldSeparator) >= 0
                        ? "\\u" + ((int)entityTextSerializerConfig.FieldSeparator).ToString("X4")
                        : m.Value,
                    RegexOptions.Singleline);
                result += entityTextSerializerConfig.FieldSeparator.ToString();
            }

            result += entityTextSerializerConfig.EntitySeparator.ToString();

            return result;
        }

        public T Deserialize<T>(string serializedEntity,
            EntityTextSerializerConfig entityTextSerializerConfig) where T : IEntity
        {
            try
            {
                if (entityTextSerializerConfig == null)
                {
                    entityTextSerializerConfig = new EntityTextSerializerConfig();
                }
                
                // A blank entity's plain form supplies the item order and each item's declared
                // Type to convert to.
                var entity = TypeUtils.New<Entity>(typeof(T)).EntityPlainSerialize();

                // Splitting "a¬b¬§" gives three entries. The trailing entity separator is never
                // read, because the loop stops at the item count.
                var values = serializedEntity.Split(entityTextSerializerConfig.FieldSeparator);

                var valueIndex = 0;

                foreach (var item in entity.EntityPlainItems.Values)
                {
                    item.Value = ConvertUtils.ConvertType(Regex.Unescape(values[valueIndex]), item.Type);
                    valueIndex++;
                }

                return entity.EntityPlainDeserialize<T>();
            }
            catch
            {
                throw;
            }
        }
    }
}
