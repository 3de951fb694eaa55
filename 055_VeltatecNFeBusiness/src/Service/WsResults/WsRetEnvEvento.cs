/*
 * Pairs the XML sent and received for an event submission with its parsed RetEnvEvento, set in the
 * constructor.
 */
using System.Xml;

using Veltatec.NFe.Model.Servicos.Evento;

namespace Veltatec.NFe.Business.Service.WsResults
{
    public class WsRetEnvEvento : WsRetGenerico
    {
        /// <summary>
        /// Only the constructor sets this in the shown code.
        /// </summary>
        public RetEnvEvento RetEnvEvento { get; private set; }

        public WsRetEnvEvento(XmlNode xmlRequest, XmlNode xmlResponse, RetEnvEvento retEnvEvento)
        {
            this.XmlRequest = xmlRequest;
            this.XmlResponse = xmlResponse;

            this.RetEnvEvento = retEnvEvento;
        }
    }
}
