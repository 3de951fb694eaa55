/*
 * Contract resolver that camel-cases JSON property names with the ToCamelCase extension. Members
 * that carry PascalChildJsonProperty or JsonProperty keep the name from the base resolver.
 */
using System.Linq;
using System.Reflection;
using Veltatec.Base.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PelnoDex.Web.UI.Entity.Converters
{
    public class MyCamelCasePropertyNamesContractResolver : DefaultContractResolver
    {
        public MyCamelCasePropertyNamesContractResolver()
        { }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty jsonProperty = base.CreateProperty(member, memberSerialization);
            var pascalChildAttribute = member.GetCustomAttributes(typeof(PascalChildJsonPropertyAttribute), true);
            var jsonProperties = member.GetCustomAttributes(typeof(JsonPropertyAttribute),true);


            // Attributes are searched with inherit set to true. The empty branch leaves the base
            // name unchanged for attributed members.
            if (pascalChildAttribute.Any() || jsonProperties.Any())
            { }
            else if (jsonProperty.PropertyName != null)
                jsonProperty.PropertyName = jsonProperty.PropertyName.ToCamelCase();

            return jsonProperty;
        }
    }
}
