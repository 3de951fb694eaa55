/*
 * Pairs chNFe and Versao with two XmlDocument slots, NFeXml and NFeXmlAssinado, all set by
 * callers.
 */
using Veltatec.NFe.Model;
using System.Xml;

namespace Veltatec.NFe.Client.Results
{
    public class NFeXmlResult 
    {
        public string Versao { get; set; }
        public string chNFe { get; set; }
        public XmlDocument NFeXml { get; set; }
        public XmlDocument NFeXmlAssinado { get; set; }
    }
}
