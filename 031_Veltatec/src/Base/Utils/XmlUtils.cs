/*
 * XML helpers around XmlDocument. LoadXml and its wrappers parse text and treat null or empty
 * input as no document. The lookups search by tag name and return text or attribute values, or
 * null when the document, root or element is missing. The single-tag value lookup and
 * EditElementValueByTagName throw when more than one element matches, unless the lookup is told to
 * ignore extras. The node-based forms take the first suitable node. PrintXML reparses text and
 * writes it back without indentation.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Linq;

namespace Veltatec.Base.Utils
{
    public static class XmlUtils
    {
        public static XmlDocument LoadXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;

            var doc = new XmlDocument();
            // A null XmlResolver stops the parser from fetching external resources the text refers
            // to, such as DTDs. Malformed text throws XmlException.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            return doc;
        }

        public static XmlDocument GetXmlDocument(this string xml) => LoadXml(xml);

        /// <summary>
        /// Reads the whole file as text first, so an empty file returns null rather than throwing.
        /// File.OpenText decodes as UTF-8 unless a byte-order mark says otherwise.
        /// </summary>
        public static XmlDocument LoadXmlFromFile(string filename)
        {
            string xml;
            using (var file = File.OpenText(filename))
            {
                xml = file.ReadToEnd();
            }
            return LoadXml(xml);
        }

        public static bool HasElements(this XmlDocument xml, string name)
        {
            if (xml == null)
                return false;

            // Searches the whole document, root included; one or more matches gives true.
            return xml.GetElementsByTagName(name).Cast<XmlElement>().ToArray().Any();
        }

        /// <summary>
        /// Retorna o conteúdo de um elemento do xml.
        /// </summary>
        /// <param name="xml">XmlDocument que contém o elemento a ser acessado</param>
        /// <param name="name">Nome do elemento a ser acessado</param>
        /// <returns>Texto contido no elemento</returns>
        public static string GetElementValueByTagName(this XmlDocument xml, string name)
        {
            if (xml == null)
                return null;

            // Starting from DocumentElement searches only the root's descendants, never the root
            // itself. A document with no root returns null.
            return xml.DocumentElement.GetElementValueByTagName(name);
        }

        /// <summary>
        /// The cast needs an element node, and any other node kind throws InvalidCastException.
        /// Null passes through and returns null.
        /// </summary>
        public static string GetElementValueByTagName(this XmlNode xml, string name, bool ignoreMultipleResult = false)
        {
            return ((XmlElement)xml).GetElementValueByTagName(name, ignoreMultipleResult);
        }

        public static string GetElementValueByTagName(this XmlElement xml, string name, bool ignoreMultipleResult = false)
        {
            if (xml == null)
                return null;

            string val = null;
            // Matches are descendants with this tag at any depth, in document order.
            var nodeElements = xml.GetElementsByTagName(name).Cast<XmlElement>().ToArray();
            if (nodeElements.Length > 0)
            {
                // More than one match throws unless ignoreMultipleResult is set, and then the
                // first in document order wins. No match gives null.
                if (nodeElements.Length > 1 && !ignoreMultipleResult)
                {
                    throw new System.Exception(string.Format("Foi encontrada mais que uma ocorrência para a tag '{0}'.", name));
                }
                // InnerXml keeps child markup and escaping, so the text a & b comes back as "a
                // &amp; b".
                val = nodeElements[0].InnerXml;
            }
            return val;
        }

        public static string GetElementValueByTagName(this XmlDocument xml, string nodeName, string tagName)
        {
            if (xml == null)
                return null;
            
            return xml.DocumentElement.GetElementValueByTagName(nodeName, tagName);
        }

        /// <summary>
        /// Scans nodes named nodeName in document order and returns the tag's value from the first
        /// one that contains tagName. That inner lookup still throws if this node holds the tag
        /// more than once. Example: two item nodes where only the second has a price return the
        /// second's price.
        /// </summary>
        public static string GetElementValueByTagName(this XmlElement xml, string nodeName, string tagName)
        {
            if (xml == null)
                return null;

            string val = null;
            var nodeElements = xml.GetElementsByTagName(nodeName).Cast<XmlElement>().ToArray();
            foreach (var element in nodeElements)
            {
                if (element.GetElementsByTagName(tagName).Count > 0)
                {
                    val = element.GetElementValueByTagName(tagName);
                    break;
                }
            }
            return val;
        }

        /// <summary>
        /// Searches the whole document, root included. Setting InnerText replaces the element's
        /// children with one text node and escapes markup characters. No match leaves the document
        /// unchanged; more than one throws before any edit.
        /// </summary>
        public static void EditElementValueByTagName(this XmlDocument xml, string name, string newValue)
        {
            if (xml == null)
                return;

            var nodeElements = xml.GetElementsByTagName(name).Cast<XmlElement>().ToArray();
            if (nodeElements.Length > 0)
            {
                if (nodeElements.Length > 1)
                {
                    throw new System.Exception(string.Format("Foi encontrada mais que uma ocorrência para a tag '{0}'.", name));
                }
                nodeElements[0].InnerText = newValue;
            }
        }

        /// <summary>
        /// Reads the named attribute of this element itself, not of a child, and returns null when
        /// it is absent.
        /// </summary>
        public static string GetAttributeValueByTagName(this XmlElement xml, string name)
        {
            if (xml == null)
                return null;

            string val = null;
            var att = xml.Attributes[name];
            if (att != null)
                val = att.Value;

            return val;
        }

        public static string GetAttributeValueByTagName(this XmlDocument xml, string nodeName, string atributeName)
        {
            if (xml == null)
                return null;

            return xml.DocumentElement.GetAttributeValueByTagName(nodeName, atributeName);
        }

        /// <summary>
        /// Uses only the first descendant named nodeName, even if a later one carries the
        /// attribute. Null comes back when there is no such node or it lacks the attribute.
        /// </summary>
        public static string GetAttributeValueByTagName(this XmlElement xml, string nodeName, string atributeName)
        {
            if (xml == null)
                return null;

            string val = null;
            var nodeElements = xml.GetElementsByTagName(nodeName).Cast<XmlElement>().ToArray();
            if (nodeElements.Length > 0)
                val = nodeElements[0].GetAttributeValueByTagName(atributeName);

            return val;
        }
        
        /// <summary>
        /// Looks only at direct children and compares Name exactly, case and any prefix included.
        /// Null comes back when none match.
        /// </summary>
        public static XmlNode GetChildNode(this XmlNode xml, string name)
        {
            return xml.ChildNodes
                .Cast<XmlNode>()
                .Where(n => n.Name.Equals(name))
                .FirstOrDefault();
        }            

        /// <summary>
        /// Inserts the declaration before the root and returns the same document it changed. The
        /// null standalone argument leaves the standalone attribute out.
        /// </summary>
        public static XmlDocument CreateXmlDeclaration(XmlDocument xml, string version = "1.0", string encoding = "utf-8")
        {
            XmlDeclaration xmldecl = xml.CreateXmlDeclaration(version, encoding, null);

            XmlElement root = xml.DocumentElement;
            xml.InsertBefore(xmldecl, root);
            return xml;
        }

        /// <summary>
        /// The document is loaded without PreserveWhitespace, so whitespace-only text between
        /// elements is dropped and the output comes back compact. Null or empty input makes LoadXml
        /// return null, and the write then fails with NullReferenceException.
        /// </summary>
        public static string PrintXML(string xml)
        {
            string result = string.Empty;

            // Encoding.Unicode makes the bytes UTF-16, and StreamReader recognises them from the
            // byte-order mark when reading back.
            using (var ms = new MemoryStream())
            using (var writer = new XmlTextWriter(ms, Encoding.Unicode) { Formatting = System.Xml.Formatting.None })
            {
                var document = LoadXml(xml);

                document.WriteContentTo(writer);
                writer.Flush();
                ms.Flush();

                // Rewinding is required; without it the reader starts at the end and returns an
                // empty string.
                ms.Position = 0;

                using (var reader = new StreamReader(ms))
                {
                    result = reader.ReadToEnd();
                }
                ms.Close();
            }

            return result;
        }
    }
}
