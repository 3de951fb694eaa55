/*
 * Bundles the XML exchanged with the status service and the parsed RetConsStatServ, all assigned
 * once in the constructor.
 */
using System.Xml;

using Veltatec.NFe.Model.Servicos.Status;


namespace Veltatec.NFe.Business.Service.WsResults
{
    public class WsRetConsStatServ : WsRetGenerico
    {
        /// <summary>
        /// Callers outside the class cannot reassign this.
        /// </summary>
        public RetConsStatServ RetConsStatServ { get; private set; }

        public WsRetConsStatServ(XmlNode xmlRequest, XmlNode xmlResponse, RetConsStatServ retConsStatServ)
        {
            this.XmlRequest = xmlRequest;
            this.XmlResponse = xmlResponse;

            this.RetConsStatServ = retConsStatServ;
        }
    }
}
