/*
 * Reads metadata attached to the members of DatabaseTypeEnum. Each method uses reflection to find
 * the field named by the enum value and returns one property of the matching attribute: the
 * dialect name, the connection string or the provider name.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;
using System;

namespace Veltatec.Data.Framework.Extensions
{
    public static class AttributesExtension
    {
        public static string Dialect(this DatabaseTypeEnum value) {
            Type type = value.GetType();
            var info = type.GetField(value.ToString());
            var attributes = (DialectAttribute[])info.GetCustomAttributes(typeof(DialectAttribute), false);
            // Only the first attribute found is read, and a member that carries none yields null
            // rather than an exception.
            return attributes.Length > 0 ? attributes[0].Name : null;
        }

        public static string ConnectionString(this DatabaseTypeEnum value) {
            Type type = value.GetType();
            var info = type.GetField(value.ToString());
            var attributes = (ConnectionStringAttribute[])info.GetCustomAttributes(typeof(ConnectionStringAttribute), false);
            return attributes.Length > 0 ? attributes[0].Value : null;
        }

        public static string DatabaseProvider(this DatabaseTypeEnum value) {
            Type type = value.GetType();
            var info = type.GetField(value.ToString());
            var attributes = (DatabaseProviderAttribute[])info.GetCustomAttributes(typeof(DatabaseProviderAttribute), false);
            return attributes.Length > 0 ? attributes[0].Name : null;
        }
    }
}
