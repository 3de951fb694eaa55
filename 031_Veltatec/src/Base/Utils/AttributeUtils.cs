/*
 * Extension lookups for one attribute type on any reflection target. Each passes inherit = true to
 * GetCustomAttributes, so attributes inherited from base members also count. The single-result
 * helpers take the first match and fall back to null or a default when none is found.
 */
#region

using System;
using System.Linq;
using System.Reflection;

#endregion

namespace Veltatec.Base.Utils
{
    public static class AttributeUtils
    {
        public static TValue GetAttributeValue<TAttribute, TValue>(
            this ICustomAttributeProvider type,
            Func<TAttribute, TValue> valueSelector)
            where TAttribute : Attribute
        {
            var attribute = type.GetCustomAttributes(typeof(TAttribute), true).FirstOrDefault() as TAttribute;
            // The selector runs only when an attribute was found; otherwise the default of TValue
            // comes back, for example 0 for int.
            return attribute == null ? default(TValue) : valueSelector(attribute);
        }

        public static TAttribute GetAttribute<TAttribute>(this ICustomAttributeProvider provider)
            where TAttribute : Attribute
        {
            return provider.GetCustomAttributes(typeof(TAttribute), true).FirstOrDefault() as TAttribute;
        }

        public static TAttribute[] GetAttributes<TAttribute>(this ICustomAttributeProvider type)
            where TAttribute : Attribute
        {
            return type.GetCustomAttributes(typeof(TAttribute), true).Cast<TAttribute>().ToArray();
        }

        public static bool HasAttribute<T>(this ICustomAttributeProvider provider) where T : Attribute
        {
            var attrs = provider.GetCustomAttributes(typeof(T), true);
            return attrs.Length > 0;
        }
    }
}
