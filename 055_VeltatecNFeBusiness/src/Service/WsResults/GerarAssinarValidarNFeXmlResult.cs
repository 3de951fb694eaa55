using System.Xml;

namespace Veltatec.NFe.Business.Service.WsResults
{
    /// <summary>
    /// Keeps the unsigned and signed documents apart; nothing here ties them to each other or to
    /// ChaveNFe and Versao.
    /// </summary>
    public class GerarAssinarValidarNFeXmlResult
    {
        //------------------------------

        /// <summary>
        /// Versao do layout da NFe
        /// </summary>
        public string Versao { get; set; }

        //------------------------------

        /// <summary>
        /// Chave da NFe
        /// </summary>
        public string ChaveNFe { get; set; }

        //------------------------------

        /// <summary>
        /// Xml Nfe
        /// </summary>
        public XmlDocument NFeXml { get; set; }

        //------------------------------

        /// <summary>
        /// Xml Nfe Assinada
        /// </summary>
        public XmlDocument NFeXmlAssinada { get; set; }
    }
}
