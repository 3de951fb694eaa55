/*
 * Pairs the raw XML request and response of a receipt query with their parsed RetConsReciNFe, all
 * set in the constructor.
 */
using System.Xml;

using Veltatec.NFe.Model.Servicos.Recepcao;


namespace Veltatec.NFe.Business.Service.WsResults
{
    public class WsRetConsReciNFe : WsRetGenerico
    {
        /// <summary>
        /// Only the constructor sets this in the shown code.
        /// </summary>
        public RetConsReciNFe RetConsReciNFe { get; private set; }

        public WsRetConsReciNFe(XmlNode xmlRequest, XmlNode xmlResponse, RetConsReciNFe retConsReciNFe)
        {
            this.XmlRequest = xmlRequest;
            this.XmlResponse = xmlResponse;

            this.RetConsReciNFe = retConsReciNFe;
        }
    }
}
