/*
 * Thin wrappers over Newtonsoft.Json and XmlSerializer, which HttpClientUtils uses for request and
 * response bodies. Both readers return default for null or empty text instead of throwing.
 */
using Newtonsoft.Json;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Veltatec.Api.Shared.Utils
{
    public static class SerializationUtils
    {
        public static string ObjectToJson(this object obj) => JsonConvert.SerializeObject(obj);

        public static T JsonToObject<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
                return default;
            else
                return JsonConvert.DeserializeObject<T>(json);
        }

        public static string ObjectToXml<T>(T obj)
        {
            // The serializer is built from the runtime type of obj rather than from T, so a
            // derived instance keeps its own members.
            var serializer = new XmlSerializer(obj.GetType());
            string xmls;

            using (var memoryStream = new MemoryStream())
            using (var reader = new StreamReader(memoryStream, System.Text.Encoding.UTF8))
            {
                serializer.Serialize(memoryStream, obj);
                // Rewinding is needed because the reader reads from the current stream position,
                // which is the end once serialization has finished.
                memoryStream.Position = 0;

                var doc = XElement.Load(reader);
                // Drops attributes whose local name is xsd or xsi, which are the namespace
                // declarations XmlSerializer adds to the root, and writes the result on one line
                // without an XML declaration.
                doc.Attributes().Where(x => x.Name.LocalName.Equals("xsd") || x.Name.LocalName.Equals("xsi")).Remove();
                xmls = doc.ToString(SaveOptions.DisableFormatting);
            }
            return xmls;
        }

        public static T XmlToObject<T>(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return default;
            var serializer = new XmlSerializer(typeof(T));
            using (var streamReader = new StringReader(xml))
                return (T)serializer.Deserialize(streamReader);
        }
    }
}
