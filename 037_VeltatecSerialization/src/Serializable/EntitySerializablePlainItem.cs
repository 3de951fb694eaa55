/*
 * Holds one keyed value of an entity for serialization and takes its data type from the value's
 * runtime type whenever a value is present.
 */
using Veltatec.Base.Enums;
using Veltatec.Data.Framework.Manager;
using Veltatec.Serialization.Utils;
using System;

namespace Veltatec.Serialization.Serializable
{
    [Serializable()]
    public class EntitySerializablePlainItem
    {
        /// <summary>
        /// Skipped by binary serialization, so after deserializing with a null Value, DataType
        /// reads as the enum default.
        /// </summary>
        [NonSerialized()]
        private DataType dataType;

        [NonSerialized()]
        public Type Type;
        public IManagedEntity Entity { get; set; }
        public string Key { get; set; }
        public object Value { get; set; }
        public DataType DataType
        {
            get
            {
                // While Value is non-null, the stored field is ignored and the setter has no
                // visible effect.
                if (Value != null)
                {
                    return DataTypeUtils.GetDataType(Value.GetType());
                }
                return dataType;
            }
            set
            {
                dataType = value;
            }
        }

        public override string ToString()
        {
            return Key + " : " + Value?.ToString();
        }
    }
}
