/*
 * Names a data provider on a field, as the DatabaseTypeEnum members use it.
 */
using System;
namespace Veltatec.Data.Framework.Attributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class DatabaseProviderAttribute : Attribute
    {
        public String Name { get; set; }
    }
}
