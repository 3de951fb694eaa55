/*
 * Marks a property or field, at most once, whose JSON name the camel-case resolver keeps.
 */
using System;

namespace PelnoDex.Web.UI.Entity.Converters
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class PascalChildJsonPropertyAttribute : Attribute
    {
        public PascalChildJsonPropertyAttribute() { }
    }
}
