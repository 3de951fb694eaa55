/*
 * Holds a connection string pattern on a field, as the DatabaseTypeEnum members use it.
 */
using System;
namespace Veltatec.Data.Framework.Attributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class ConnectionStringAttribute : Attribute
    {
        public string Value { get; set; }
    }
}
