using PelnoDex.PDV.Epharma.Model;
using System.Xml.Serialization;

namespace PelnoDex.PDV.Epharma.Model
{
    /// <summary>
    /// Informações da autorização a ser cancelada (EP0200)
    /// </summary>
    [XmlRoot(ElementName = "Epharma", Namespace = "http://xsd.epharma.com.br/autorizador")]
    public class CancelamentoAutorizacao : Autorizador
    {
        private string nsuHost;

        /// <summary>
        /// NSU da transação de autorização a ser cancelada.
        /// </summary>
        public string NSUHost
        {
            get { return nsuHost; }
            // Twelve digits, zero-padded. This must be the NSUHost returned by the authorization
            // being cancelled.
            set { nsuHost = (value ?? "").PadLeft(12, '0'); }
        }

        public InformacaoFiscal InformacaoFiscal { get; set; }

        public CancelamentoAutorizacao()
        {
            // Same 0100 transaction as Autorizacao. Only TipoTransacao "2" marks it as a
            // cancellation.
            Transacao = "0100"; // 0100 – Venda comum
            TipoTransacao = "2"; // Cancelamento
        }
    }
}
