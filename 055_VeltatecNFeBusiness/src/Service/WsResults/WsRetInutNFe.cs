/*
 * Bundles the XML exchanged for a number invalidation request and the parsed RetInutNFe, set in
 * the constructor.
 */
using System.Xml;
using Veltatec.NFe.Model.Servicos.Inutilizacao;


namespace Veltatec.NFe.Business.Service.WsResults
{
    public class WsRetInutNFe : WsRetGenerico
    {
        /// <summary>
        /// Callers can read this but not replace it.
        /// </summary>
        public RetInutNFe RetInutNFe { get; private set; }

        public WsRetInutNFe(XmlNode xmlRequest, XmlNode xmlResponse, RetInutNFe retInutNFe)
        {
            this.XmlRequest = xmlRequest;
            this.XmlResponse = xmlResponse;

            this.RetInutNFe = retInutNFe;
        }
    }
}
