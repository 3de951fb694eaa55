/*
 * Describes a medicine requested in a sale. The quantity is an int hidden from XML, exchanged
 * through a proxy that formats it with FormatInteger at width 2 and parses it back with ToInteger.
 */
using System.Xml.Serialization;

namespace PelnoDex.PDV.Epharma.Model
{
    public class MedicamentoVenda
    {
        public string? TipoMedicamento { get; set; }

        public string? CodigoMedicamento { get; set; }
        [XmlIgnore]
        public int QuantidadeSolicitada { get; set; }

        [XmlElement(ElementName = "QuantidadeSolicitada")]
        public string? ProxydQuantidadeSolicitada
        {
            get => Utils.FormaterUtils.FormatInteger(QuantidadeSolicitada, 2);
            set => QuantidadeSolicitada = Utils.ConverterUtils.ToInteger(value);
        }
    }
}
