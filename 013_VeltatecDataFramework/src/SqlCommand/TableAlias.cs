/*
 * Pairs an entity type with a query alias and, when the table is reached through a property, with
 * that property. From these it produces the "TableName Alias" text and a unique key.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Mapping;
using Veltatec.Data.Framework.Util;
using System;

namespace Veltatec.Data.Framework.SqlCommand
{
    /// <summary>
    /// Store a detailed alias (alias + reflection) to use on query commands.
    /// </summary>
    public class TableAlias
    {
        public System.Reflection.PropertyInfo Property { get; set; }
        public Type Type { get; set; }
        public string Alias { get; set; }
        public string TableName
        {
            get
            {
                // Read from the type's TableAttribute on every access, so the value is not cached.
                return ManagedEntityUtils.GetTableAttribute(Type).Name;
            }
        }

        /// <summary>
        /// Convert to string.
        /// </summary>
        /// <returns>TableName Alias</returns>
        public override string ToString()
        {
            return string.Format("{0} {1}", TableName, Alias);
        }

        /// <summary>
        /// Without a Property the key is just the table name. With one, the key is the table name,
        /// the declaring type's name and the property name, joined by the dialect's
        /// InternalAliasSeparator. This gives different keys to the same table reached through
        /// different properties.
        /// </summary>
        public string GetUniqueKey()
        {
            // The dialect comes from the configuration registered under the name of the entity
            // type's assembly.
            if (Property != null)
                return TableName + ConfigurationEnvironment.ConfigurationsByAssembly[Type.Assembly.GetName().Name].Dialect.InternalAliasSeparator + Property.DeclaringType.Name + ConfigurationEnvironment.ConfigurationsByAssembly[Type.Assembly.GetName().Name].Dialect.InternalAliasSeparator + Property.Name;
            else
                return TableName;
        }
    }
}
