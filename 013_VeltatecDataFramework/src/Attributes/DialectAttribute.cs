/*
 * Names a dialect class on a field, written as a full type name.
 */
using System;
namespace Veltatec.Data.Framework.Attributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class DialectAttribute : Attribute
    {
        public String Name { get; set; }
    }
}
