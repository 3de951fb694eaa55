/*
 * Service contract that holds authentication state and executes an XML string, returning an
 * XmlNode.
 */
using System.Xml;
namespace PelnoDex.PDV.Epharma.Wsdl
{
    public interface IEpharmaServico
    {
        Autenticacao Autenticacao { get; set; }
        XmlNode Execute(string xml);
    }
}
