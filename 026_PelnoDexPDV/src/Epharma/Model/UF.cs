/*
 * Sigla maps to the element's text, so each entry serializes as a bare value inside a UF element.
 */
using System.Xml.Serialization;

namespace PelnoDex.PDV.Epharma.Model
{
    public class UF
    {
        [XmlText]
        public string? Sigla { get; set; }
    }
}
