using System.Net.Http.Formatting;
using Newtonsoft.Json;

namespace PelnoDex.Web.UI.Entity.Converters
{
    /// <summary>
    /// The JSON formatter of the web pages: its settings resolve members through
    /// JsonContractResolver. Serialize and Deserialize turn the parameters that pages pass to one
    /// another (a report's filters, for example) into text and back.
    /// </summary>
    public class VeltatecJsonMediaTypeFormatter : JsonMediaTypeFormatter
    {
        public VeltatecJsonMediaTypeFormatter()
        {
            SerializerSettings.ContractResolver = new JsonContractResolver(this);
        }

        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, new VeltatecJsonMediaTypeFormatter().SerializerSettings);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, new VeltatecJsonMediaTypeFormatter().SerializerSettings);
        }
    }
}
