/*
 * Holds one keyed value of a serialized entity: either a plain value with its data type, or a
 * nested serialized object when the key names a relationship. The data type is computed from the
 * value unless it was set explicitly.
 */
namespace Veltatec.Serialization.Serializable
{
    using System;
    using Veltatec.Base.Enums;
    using Veltatec.Serialization.Utils;

    [Serializable]
    public class EntitySerializableItem
    {
        [System.NonSerialized]
        private DataType dataType;
        public string Key { get; set; }
        public object Value { get; set; }

        public DataType DataType
        {
            // An explicitly set type other than Null or Default is returned as is. Otherwise a
            // non-null Value's runtime type decides, and a null Value gives Null.
            get 
            { 
                // After a round trip the field holds the enum's first member (Default), not Null.
                if(this.dataType != DataType.Null && this.dataType != DataType.Default)
                    return this.dataType;

                if (this.Value != null)
                    return DataTypeUtils.GetDataType(this.Value.GetType());

                return DataType.Null;
            }
            set 
            {
                this.dataType = value; 
            }
        }

        // Referências a relacionamentos
        public EntitySerializableObject EntitySerializableObject { get; set; }

        public EntitySerializableItem()
        {
        }

        public override string ToString()
        {
            return Key + " : " + Value?.ToString();
        }
    }
}
