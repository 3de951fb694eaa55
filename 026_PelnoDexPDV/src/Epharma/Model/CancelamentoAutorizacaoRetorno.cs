/*
 * Response model for a cancellation, read from the same Epharma root element and namespace as the
 * requests. All fields are plain strings kept as received.
 */
using System.Xml.Serialization;

namespace PelnoDex.PDV.Epharma.Model
{
    [XmlRoot(ElementName = "Epharma", Namespace = "http://xsd.epharma.com.br/autorizador")]
    public class CancelamentoAutorizacaoRetorno
    {
        public string Transacao { get; set; }
        public string CodigoProcessamento { get; set; }
        public string NSUPos { get; set; }
        public string CopiaReceita { get; set; }
        public string CodigoControle { get; set; }
        public string CodigoRedePBMS { get; set; }
        public string VersaoLayout { get; set; }
        public string CodigoFarmacia { get; set; }
        public string CodigoResposta { get; set; }
        public string Mensagem { get; set; }

        /// <summary>
        /// Shows the response code when present; when it is null, object's ToString returns the
        /// full type name instead.
        /// </summary>
        public override string ToString()
        {
            return this.CodigoResposta ?? base.ToString();
        }
    }
}
