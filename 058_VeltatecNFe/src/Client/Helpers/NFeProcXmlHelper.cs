using System.Xml;
using Veltatec.NFe.Business.Helpers;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Model;
using System.Security.Cryptography.X509Certificates;

namespace Veltatec.NFe.Client.Helpers
{
    /// <summary>
    /// Builds the authorized invoice XML by attaching the protocol returned from a status query.
    /// </summary>
    public static class NFeProcXmlHelper
    {
        /// <summary>
        /// Cria o NFeProc Xml caso esteja autorizada ou uso denegado.
        /// </summary>
        /// <param name="chNFe">Chave de acesso da NF-e deve ser informado para realizar nova consulta</param>
        /// <param name="nfeXml">XML da NF-e alterada conforme Xml de Resposta do autorizada, Ambiente, etc.</param>
        /// <param name="certificado">Certificado digital A1 necessário para autenticação do Web Service</param>
        /// <returns>NF-e Xml autorizada ou denegada.</returns>
        public static XmlDocument GerarNFeProcXml(this ISefazServico service, string chNFe, string nfeXml, X509Certificate2 certificado)
        {
            var consResult = service.NFeConsultaProtocolo(chNFe, certificado).RetornoServico;
            // An authorized or denied status builds the XML; any other status returns null.
            if (NFeStatusHelper.IsAutorizada(consResult.cStat) || NFeStatusHelper.IsDenegada(consResult.cStat))
            {
                return service.GerarNFeProcXml(nfeXml, consResult.protNFe);
            }

            return null;
        }

        /// <summary>
        /// Cria o NFeProc Xml caso esteja autorizada ou uso denegado.
        /// </summary>
        /// <param name="nfeXml">XML da NF-e alterada conforme Xml de Resposta do autorizada, Ambiente, etc.</param>
        /// <param name="protNFe">Protocolo da NF-e</param>
        /// <returns>NF-e Xml autorizada ou denegada.</returns>
        internal static XmlDocument GerarNFeProcXml(this ISefazServico service, string nfeXml, ProtNFe protNFe)
        {
            // A null protocol yields null instead of a document.
            return protNFe == null ? null : XmlDocumentHelper.GerarNFeProcXml(nfeXml, protNFe, service.VersaoNFe);
        }
    }
}
