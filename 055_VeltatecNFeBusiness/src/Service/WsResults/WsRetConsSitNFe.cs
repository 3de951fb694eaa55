/*
 * Keeps the XML request and response of a situation query together with the parsed RetConsSitNFe,
 * filling the inherited XML properties in the constructor.
 */
using System.Xml;

using Veltatec.NFe.Model.Servicos.Consulta;
using Veltatec.NFe.Model.Servicos.Recepcao;


namespace Veltatec.NFe.Business.Service.WsResults
{
    public class WsRetConsSitNFe : WsRetGenerico
    {
        /// <summary>
        /// The private setter leaves callers able to read it but not replace it.
        /// </summary>
        public RetConsSitNFe RetConsSitNFe { get; private set; }

        public WsRetConsSitNFe(XmlNode xmlRequest, XmlNode xmlResponse, RetConsSitNFe retConsSitNFe)
        {
            this.XmlRequest = xmlRequest;
            this.XmlResponse = xmlResponse;

            this.RetConsSitNFe = retConsSitNFe;
        }
    }
}
