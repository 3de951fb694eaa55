/*
 * Keeps the XML request and response of an NFe submission with its parsed reply, set once in the
 * constructor.
 */
using System.Xml;

using Veltatec.NFe.Model.Servicos;
using Veltatec.NFe.Model.Servicos.Recepcao;


namespace Veltatec.NFe.Business.Service.WsResults
{
    public class WsRetEnviNFe : WsRetGenerico
    {
        /// <summary>
        /// Typed as the IRetEnviNFe interface, so any reply type implementing it fits here.
        /// </summary>
        public IRetEnviNFe RetEnviNFe { get; private set; }


        public WsRetEnviNFe(XmlNode xmlRequest, XmlNode xmlResponse, IRetEnviNFe retEnviNFe)
        {
            this.XmlRequest = xmlRequest;
            this.XmlResponse = xmlResponse;

            this.RetEnviNFe = retEnviNFe;
        }
    }
}
