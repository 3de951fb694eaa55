/*
 * Holds the XML request and response of a document distribution call together with the parsed
 * RetDistDFeInt, filling the inherited properties in the constructor.
 */
using Veltatec.NFe.Model.Servicos.DistribuicaoDFe;
using System.Xml;

namespace Veltatec.NFe.Business.Service.WsResults
{
    public class WsRetDistDFeInt : WsRetGenerico
    {
        /// <summary>
        /// With only a getter, this can be assigned just in the constructor and stays fixed
        /// afterwards.
        /// </summary>
        public RetDistDFeInt RetDistDFeInt { get; }

        /// <param name="xmlRequest"></param>
        /// <param name="xmlResponse"></param>
        /// <param name="retDistDFeInt"></param>
        public WsRetDistDFeInt(XmlNode xmlRequest, XmlNode xmlResponse, RetDistDFeInt retDistDFeInt)
        {
            this.XmlRequest = xmlRequest;
            this.XmlResponse = xmlResponse;
            this.RetDistDFeInt = retDistDFeInt;
        }
    }
}
