/*
 * Builds the authorization-query request. The constructor sets transaction "0100" with type "4";
 * Saldo uses the same transaction code, so TipoTransacao alone tells the two apart.
 */
using System.Xml.Serialization;

namespace PelnoDex.PDV.Epharma.Model;

[XmlRoot(ElementName = "Epharma", Namespace = "http://xsd.epharma.com.br/autorizador")]
public class ConsultaAutorizacao : Autorizador
{
    public InformacaoConsultaReceita? InformacaoConsultaReceita { get; set; }

    public ConsultaAutorizacao() : base()
    {
        Transacao = "0100";
        TipoTransacao = "4";
    }
}
