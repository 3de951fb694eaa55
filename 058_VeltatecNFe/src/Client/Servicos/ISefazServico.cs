using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Model.Enums;

namespace Veltatec.NFe.Client.Servicos
{
    /// <summary>
    /// Contract for the SEFAZ web service calls. The synchronous calls have async counterparts,
    /// except correction letter, recipient acknowledgement and DFe distribution.
    /// </summary>
    public interface ISefazServico
    {        /// <summary>
        /// Ambiente para efetuar o acesso aos webservices.
        /// </summary>
        TipoAmbiente Ambiente { get; set; }

        /// <summary>
        /// Pacote de liberação
        /// </summary>
        PacoteLiberacao PacoteLiberacao { get; set; }

        /// <summary>
        /// Estado de acesso aos recursos (Webservices) 
        /// </summary>
        Estado Estado { get; }

        /// <summary>
        /// Versão da NFe (modelo 55)
        /// </summary>
        VersaoServico VersaoNFe { get; }

        /// <summary>
        /// Versão do serviço de autorização
        /// </summary>
        VersaoServico VersaoAutorizacao { get; }

        /// <summary>
        /// Versão do serviço de consulta protocolo
        /// </summary>
        VersaoServico VersaoConsultaProtocolo { get; }

        /// <summary>
        /// Versão do serviço de status serviço
        /// </summary>
        VersaoServico VersaoStatusServico { get; }

        /// <summary>
        /// Versão do serviço de evento cancelamento NFe
        /// </summary>
        VersaoServico VersaoRecepcaoEventoCancNFe { get; }

        /// <summary>
        /// Versão do serviço de evento carta de correção
        /// </summary>
        VersaoServico VersaoRecepcaoEventoCCe { get; }

        /// <summary>
        /// Versão do serviço de evento manifestação do destinatario
        /// </summary>
        VersaoServico VersaoRecepcaoEventoManifestaDest { get; }

        /// <summary>
        /// Versão do serviço de evento consulta de NF-e destinadas ao destinatario
        /// </summary>
        VersaoServico VersaoRecepcaoEventoNFeDistDFe { get; }

        /// <summary>
        /// Versão do serviço de evento inutilização
        /// </summary>
        VersaoServico VersaoInutilizacao { get; }

        /// <summary>
        /// Caminho físico dos XSD's
        /// </summary>
        string ServerPath { get; }

        /// <summary>
        /// Consulta o status do serviço da SEFAZ
        /// </summary>
        /// <param name="modelo">55: NFe</param>
        /// <param name="certificado">Certificado para acesso à SEFAZ</param>
        /// <param name="timeout">Tempo limite para a requisição</param>
        WsRetConsStatServ NFeStatusServico(string modelo, X509Certificate2 certificado, int? timeout = null);

        /// <summary>
        /// Efetua a autorização do(s) NFe(s) em um lote
        /// </summary>
        /// <param name="idLote">Identificador do lote</param>
        /// <param name="indSinc">Indicador de processamento síncrono</param>
        /// <param name="nfeXml">Lista dos NFe em XMLs</param>
        /// <param name="modelo">55: NFe, 65: NFC-e</param>
        /// <param name="certificado">Certificado para acesso à SEFAZ</param>
        /// <param name="timeout">Tempo limite para a requisição</param>
        WsRetEnviNFe NFeAutorizacao(long idLote,
                                    IndicadorSincronizacao indSinc,
                                    string nfeXml,
                                    string modelo,
                                    X509Certificate2 certificado,
                                    int? timeout = null);

        /// <summary>
        /// Consulta o processamento dos NFe enviados pelo(s) lote(s)
        /// </summary>
        /// <param name="nRec">Número do recibo obtido no processamento do(s) lote(s) de NFe</param>
        /// <param name="modelo">55: NFe</param>
        /// <param name="certificado">Certificado para acesso à SEFAZ</param>
        /// <param name="timeout">Tempo limite para a requisição</param>
        WsRetConsReciNFe NFeRetAutorizacao(string nRec, string modelo, X509Certificate2 certificado, int? timeout = null);

        /// <summary>
        /// Requisição para consultar a situação dos NFe's na base nacional do SEFAZ para autorização de uso.
        /// </summary>
        /// <param name="chNFe">Chave de acesso do NFe</param>
        /// <param name="certificado">Certificado digital válido para acesso à SEFAZ</param>
        /// <param name="timeout">Tempo limite para a requisição</param>
        WsRetConsSitNFe NFeConsultaProtocolo(string chNFe, X509Certificate2 certificado, int? timeout = null);

        /// <summary>
        /// Solicita a inutilização de um ou mais números de NFe no Web Service da SEFAZ
        /// </summary>
        /// <param name="certificado">Certificado para acesso à SEFAZ</param>
        /// <param name="timeout">Tempo limite para a requisição</param>
        WsRetInutNFe NFeInutilizacao(string cnpj,
                                     string modelo,
                                     string serie,
                                     int nNFIni,
                                     int nNFFin,
                                     string xJust,
                                     X509Certificate2 certificado,
                                     int? timeout = null);

        /// <summary>
        /// Solicita o cancelamento de uma NFe no Web Service da SEFAZ
        /// </summary>
        /// <param name="nSeqEvento">Numeração sequêncial dos eventos enviados no mesmo dia</param>
        /// <param name="idlote">Identificador do evento do cancelamento do NFe</param>
        /// <param name="certificado">Certificado para acesso à SEFAZ</param>
        /// <param name="timeout">Tempo limite para a requisição</param>
        WsRetEnvEvento NFeRecepcaoEventoCancelamento(string nProt,
                                                     string xJust,
                                                     string cnpj,
                                                     string chNFe,
                                                     int nSeqEvento,
                                                     long idlote,
                                                     X509Certificate2 certificado,
                                                     int? timeout = null);

        /// <summary>
        /// Solicita o evento de carta de correção de uma NFe no Web Service da SEFAZ
        /// </summary>
        /// <param name="nSeqEvento">Numeração sequêncial dos eventos enviados no mesmo dia</param>
        /// <param name="idLote">Identificador do evento de carta correção do NFe</param>
        /// <param name="certificado">Certificado para acesso à SEFAZ</param>
        /// <param name="timeout">Tempo limite para a requisição</param>
        WsRetEnvEvento NFeRecepcaoEventoCartaCorrecao(string xCorrecao,
                                                      string cnpj,
                                                      string chNFe,
                                                      int nSeqEvento,
                                                      long idLote,
                                                      X509Certificate2 certificado,
                                                      int? timeout = null);

        /// <summary>
        /// Solicita o evento de manifestação para o destinatário da NFe no Web Service da SEFAZ
        /// </summary>
        /// <param name="nSeqEvento">Numeração sequêncial dos eventos enviados no mesmo dia</param>
        /// <param name="idLote">Identificador do evento de manifestação para destinatário</param>
        /// <param name="certificado">Certificado para acesso à SEFAZ</param>
        /// <param name="timeout">Tempo limite para a requisição</param>
        WsRetEnvEvento NFeRecepcaoEventoManifestacaoDestinatario(string xJust,
                                                                 string cnpj,
                                                                 string chNFe,
                                                                 int nSeqEvento,
                                                                 long idLote,
                                                                 TipoEventoManifestacaoDestinatario tipoEvento,
                                                                 X509Certificate2 certificado,
                                                                 int? timeout = null);

        /// <summary>
        /// Solicita para o NFe a distribuição do documento de acordo com o ultimo NSU
        /// </summary>
        /// <param name="certificado">Certificado para acesso à SEFAZ</param>
        /// <param name="timeout">Tempo limite para a requisição</param>
        WsRetDistDFeInt NFeDistribuicaoDFe(string cnpj,
                                           string chNFe,
                                           string ultNSU,
                                           X509Certificate2 certificado,
                                           int? timeout = null);

        #region Async Methods

        /// <summary>
        /// Consulta o status do serviço da SEFAZ (async)
        /// </summary>
        /// <param name="modelo">55: NFe</param>
        /// <param name="certificado">Certificado para acesso à SEFAZ</param>
        /// <param name="timeout">Tempo limite para a requisição</param>
        /// <param name="cancellationToken">Token de cancelamento</param>
        Task<WsRetConsStatServ> NFeStatusServicoAsync(string modelo,
                                                      X509Certificate2 certificado,
                                                      int? timeout = null,
                                                      CancellationToken cancellationToken = default);

        /// <summary>
        /// Efetua a autorização do(s) NFe(s) em um lote (async)
        /// </summary>
        Task<WsRetEnviNFe> NFeAutorizacaoAsync(long idLote,
                                               IndicadorSincronizacao indSinc,
                                               string nfeXml,
                                               string modelo,
                                               X509Certificate2 certificado,
                                               int? timeout = null,
                                               CancellationToken cancellationToken = default);

        /// <summary>
        /// Consulta o processamento dos NFe enviados pelo(s) lote(s) (async)
        /// </summary>
        Task<WsRetConsReciNFe> NFeRetAutorizacaoAsync(string nRec,
                                                      string modelo,
                                                      X509Certificate2 certificado,
                                                      int? timeout = null,
                                                      CancellationToken cancellationToken = default);

        /// <summary>
        /// Requisição para consultar a situação dos NFe's na base nacional do SEFAZ (async)
        /// </summary>
        Task<WsRetConsSitNFe> NFeConsultaProtocoloAsync(string chNFe,
                                                        X509Certificate2 certificado,
                                                        int? timeout = null,
                                                        CancellationToken cancellationToken = default);

        /// <summary>
        /// Solicita a inutilização de um ou mais números de NFe no Web Service da SEFAZ (async)
        /// </summary>
        Task<WsRetInutNFe> NFeInutilizacaoAsync(string cnpj,
                                                string modelo,
                                                string serie,
                                                int nNFIni,
                                                int nNFFin,
                                                string xJust,
                                                X509Certificate2 certificado,
                                                int? timeout = null,
                                                CancellationToken cancellationToken = default);

        /// <summary>
        /// Solicita o cancelamento de uma NFe no Web Service da SEFAZ (async)
        /// </summary>
        Task<WsRetEnvEvento> NFeRecepcaoEventoCancelamentoAsync(string nProt,
                                                                string xJust,
                                                                string cnpj,
                                                                string chNFe,
                                                                int nSeqEvento,
                                                                long idlote,
                                                                X509Certificate2 certificado,
                                                                int? timeout = null,
                                                                CancellationToken cancellationToken = default);

        #endregion
    }
}
