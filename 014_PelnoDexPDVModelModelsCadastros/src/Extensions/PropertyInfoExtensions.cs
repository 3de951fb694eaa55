using System.Reflection;
using Newtonsoft.Json;
using Veltatec.Base.Utils;

namespace PelnoDex.PDV.Model.Extensions
{
    /// <summary>
    /// Helpers the PDV server's query builder uses to turn model properties into columns.
    /// </summary>
    public static class PropertyInfoExtensions
    {
        /// <summary>
        /// A property left out of the JSON exchanged with the PDV is no column either.
        /// </summary>
        public static bool HasIgnoreAttribute(this PropertyInfo propertyInfo)
        {
            return propertyInfo.HasAttribute<JsonIgnoreAttribute>();
        }
    }
}
