/*
 * Declares the contract for an electronic invoice (NF-e) web-service client: status and situation
 * queries, batch submission and receipt lookup, number voiding, cancellation, correction and
 * recipient events, and document distribution, with all these calls taking an X509 certificate and
 * returning a typed result. Implementers also expose their target environment, release package and
 * state, plus helpers that build and sign XML and return WSDL addresses.
 */
using Veltatec.NFe.Business.BusinessArgs;
using Veltatec.NFe.Business.Service.WsResults;
using Veltatec.NFe.Model;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Model.Servicos.Enums;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

namespace Veltatec.NFe.Business.Service
{
    public interface IWsService
    {
        /// <summary>
        /// Version and state are read-only, while environment and release package can be changed
        /// after construction.
        /// </summary>
        string VersaoNFe { get; }
        TipoAmbiente Ambiente { get; set; }
        PacoteLiberacao PacoteLiberacao { get; set; }
        Estado Estado { get; }

        WsRetConsStatServ ConsultarStatusServidor(string modelo, X509Certificate2 certificado);
        WsRetConsSitNFe ConsultarSituacaoNFe(string chNFe, X509Certificate2 certificado);
        WsRetEnviNFe EnviarLoteNFe(long idLote, IndicadorSincronizacao indSinc, string nfeXml, string modelo, X509Certificate2 certificado, int timeout);
        WsRetConsReciNFe ConsultarLoteNFe(string nRec, string modelo, X509Certificate2 certificado);
        WsRetInutNFe InutilizarNFe(string cnpj, string modelo, string serie, int nNFIni, int nNFFin, string xJust, X509Certificate2 certificado);
        /// <summary>
        /// Cancellation and correction both return the same event result type, as does recipient
        /// manifestation.
        /// </summary>
        WsRetEnvEvento CancelarNFe(string nProt, string xJust, string cnpj, string chNFe, int nSeqEvento, long idlote, X509Certificate2 certificado, int timeout);
        WsRetEnvEvento CartaCorrecaoNFe(string xCorrecao, string cnpj, string chNFe, int nSeqEvento, long idLote, X509Certificate2 certificado);
        WsRetEnvEvento ManifestacaoDestinatarioNFe(string xJust, string cnpj, string chNFe, int nSeqEvento, long idLote, TipoEventoManifestacaoDestinatario tipoEvento, X509Certificate2 certificado);
        WsRetDistDFeInt DistribuicaoDFeInteresse(string cnpj, string chNFe, string ultNSU, X509Certificate2 certificado);
        XmlDocument GerarNFeProcXml(string nfeXml, protNFe protNFe);
        GerarAssinarValidarNFeXmlResult GerarAssinarValidarNFeXml(InfNFeArgs args, X509Certificate2 certificado);
        /// <summary>
        /// These WSDL getters take the same model string that the service calls above receive.
        /// </summary>
        string GetRecepcaoEventoWsdlUrl(string modelo);
        string GetInutilizacaoWsdl(string modelo);
        string GetConsultaWsdl(string modelo);
        string GetAutorizacaoWsdlUrl(string modelo);
        string GetRetAutorizacaoWsdl(string modelo);
        string GetStatusServicoWsdl(string modelo);
        string GetNFeDistribuicaoDFeWsdl(string modelo);
    }
}
