/*
 * Converts between response text and objects: XML goes through the serializer factory and JSON
 * through Newtonsoft.Json, with an empty JSON body mapping to the default value.
 */
using Veltatec.Serialization.Enums;
using Veltatec.Serialization.Serializers;
using Newtonsoft.Json;

namespace Veltatec.Api.HubDev.Client.Utils
{
    internal static class SerializationUtils
    {
        public static T XmlToObject<T>(string contentString)
        {
            // Every double-quote character is removed, including any inside attribute values or
            // element text, before parsing.
            contentString = contentString.Replace("\"", "");

            ISerializer serializer = SerializerFactory.CreateSerializer(SerializationType.Xml);
            // If the factory's XML serializer does not implement ISerializer<string>, this cast
            // throws InvalidCastException.
            return ((ISerializer<string>)serializer).Deserialize<T>(contentString);
        }

        public static string ObjectToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T JsonToObject<T>(string contentString)
        {
            // Null or empty input returns default, which is null for the class types the HTTP
            // helpers request.
            if (string.IsNullOrEmpty(contentString))
                return default(T);

            return JsonConvert.DeserializeObject<T>(contentString);
        }
    }
}
