using System.Xml;

namespace Veltatec.NFe.Util.Extensions
{
    /// <summary>
    /// Extension forms of the NF-e utilities for XML documents.
    /// </summary>
    public static class NFeExtensions
    {
        /// <summary>
        /// The name of the document's root element, as "inutNFe".
        /// </summary>
        public static string GetRootAttributeName(this XmlDocument doc)
        {
            return doc.DocumentElement?.Name;
        }
    }
}
