/*
 * Wraps System.Xml.Serialization behind the project's interfaces. Serializing writes to a memory
 * stream and reloads the result as an XElement to strip the xsd and xsi namespace declarations. It
 * then returns the XML unindented and without a declaration. Deserializing reads straight from the
 * string.
 */
namespace Veltatec.Serialization.Serializers
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Serialization;


    public class XmlSerializer : ISerializer, ISerializer<string>
    {
        public string Serialize<T>(T obj)
        {
            return Serialize<T>(obj, new XmlWriterSettings());
        }

        private string Serialize<T>(T obj, XmlWriterSettings xmlWriterSettings)
        {
            // The runtime type is used instead of T, so a derived object serializes all its
            // members. A null obj throws here.
            var xmlSerializer = new System.Xml.Serialization.XmlSerializer(obj.GetType());
            XElement xElement;

            using (var ms = new MemoryStream())
            using (var sr = new StreamReader(ms, System.Text.Encoding.UTF8))
            {
                xmlSerializer.Serialize(ms, obj);
                // Rewinding makes the reader start at the beginning of what was just written.
                ms.Position = 0;
                xElement = XElement.Load(sr);
                xElement.Attributes().Where(x => x.Name.LocalName.Equals("xsd") || x.Name.LocalName.Equals("xsi")).Remove();
                return xElement.ToString(SaveOptions.DisableFormatting);
            }
        }

        public T Deserialize<T>(string data)
        {
            var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
            using (var stringReader = new StringReader(data))
            {
                return (T)xmlSerializer.Deserialize(stringReader);
            }
        }

        public object Deserialize(string data, Type objectType)
        {
            var xmlSerializer = new System.Xml.Serialization.XmlSerializer(objectType);
            using (var stringReader = new StringReader(data))
            {
                return xmlSerializer.Deserialize(stringReader);
            }
        }
    }
}
