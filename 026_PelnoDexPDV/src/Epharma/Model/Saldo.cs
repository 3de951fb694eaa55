/*
 * Builds the balance request, which has no fields of its own and differs from ConsultaAutorizacao
 * only by TipoTransacao "3" under transaction "0100".
 */
using OpenAC.Net.Core.Extensions;
using System.Xml.Serialization;

namespace PelnoDex.PDV.Epharma.Model
{
    [XmlRoot(ElementName = "Epharma", Namespace = "http://xsd.epharma.com.br/autorizador")]
    public class Saldo : Autorizador
    {
        public Saldo() : base()
        {
            Transacao = "0100";
            TipoTransacao = "3";
        }
    }
}
