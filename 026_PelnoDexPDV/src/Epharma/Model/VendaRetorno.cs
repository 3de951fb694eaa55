/*
 * Maps the sale reply. Every member stays as received text, including the public fields
 * CodigoRedePBMS and VersaoLayout, which XmlSerializer reads as it does properties.
 */
using System.Xml.Serialization;

namespace PelnoDex.PDV.Epharma.Model
{
    [XmlRoot(ElementName = "Epharma", Namespace = "http://xsd.epharma.com.br/autorizador")]
    public class VendaRetorno
    {

        public string? CodigoRedePBMS;

        public string? VersaoLayout;

        public string? Transacao { get; set; }

        public string? CodigoProcessamento { get; set; }

        public string? NSUPos { get; set; }

        public string? TipoTransacao { get; set; }

        public string? CodigoFarmacia { get; set; }

        public string? CodigoResposta { get; set; }

        public string? NSUHost { get; set; }

        public string? Mensagem { get; set; }

        public string? CupomImpresso { get; set; }

        public string? CNPJConvenio { get; set; }

        public string? CodigoRegraNegocio { get; set; }

        /// <summary>
        /// Wraps a single Paciente element, in the same shape as CancelamentoVendaRetorno.
        /// </summary>
        public DadosPacientes? DadosPacientes { get; set; }
    }
}
