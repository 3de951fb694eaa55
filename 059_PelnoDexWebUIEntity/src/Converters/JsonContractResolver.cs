/*
 * Json.NET contract resolver that applies a Web API formatter's required-member rules to each
 * property as it is created.
 */
using System.Net.Http.Formatting;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PelnoDex.Web.UI.Entity.Converters
{
    public class JsonContractResolver : DefaultContractResolver
    {
       
        private readonly MediaTypeFormatter _formatter;

        public JsonContractResolver(MediaTypeFormatter formatter)
        {
            _formatter = formatter;
            // With this set to false, types marked Serializable are serialized by their fields
            // instead of their properties.
            IgnoreSerializableAttribute = false;
        }

        private void ConfigureProperty(MemberInfo member, JsonProperty property)
        {
            if (_formatter.RequiredMemberSelector != null && _formatter.RequiredMemberSelector.IsRequiredMember(member))
            {
                // Required members must appear in the JSON but may be null, and they are written
                // out even when they hold a default or null.
                property.Required = Required.AllowNull;
                property.DefaultValueHandling = DefaultValueHandling.Include;
                property.NullValueHandling = NullValueHandling.Include;
            }
            else
            {
                // All other members are left out of the output when null.
                property.NullValueHandling = NullValueHandling.Ignore;
            }
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            ConfigureProperty(member, property);
            return property;
        }
    }
}
