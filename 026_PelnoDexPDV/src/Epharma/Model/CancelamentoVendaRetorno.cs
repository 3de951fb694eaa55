/*
 * Receives the reply to a sale cancellation. Every member is a nullable string or a nested object,
 * so values arrive exactly as the XML sends them, with no padding or parsing.
 */
using System.Xml.Serialization;

namespace PelnoDex.PDV.Epharma.Model
{
    [XmlRoot(ElementName = "Epharma", Namespace = "http://xsd.epharma.com.br/autorizador")]
    public class CancelamentoVendaRetorno
    {
        public string? Transacao { get; set; }
        public string? CodigoProcessamento { get; set; }
        public string? NSUPos { get; set; }
        public string? CodigoControle { get; set; }
        public string? CodigoRedePBMS { get; set; }
        public string? VersaoLayout { get; set; }
        public string? CodigoFarmacia { get; set; }
        public string? CodigoResposta { get; set; }
        public string? NSUHost { get; set; }
        /// <summary>
        /// This nested element holds a single Paciente, while ConsultaAutorizacaoRetorno and
        /// SaldoRetorno map the same element name to a list.
        /// </summary>
        public DadosPacientes? DadosPacientes { get; set; }
        public string? CupomImpresso { get; set; }
        public string? Mensagem { get; set; }
    }
}
