/*
 * Talks to the SEFAZ web services for NF-e: status, authorization, receipt query, protocol query,
 * number-range voiding, the cancellation, correction and recipient-manifestation events, and DFe
 * distribution. Most operations run in three steps. A Prepare method builds the request XML with
 * XmlDocumentHelper from the instance's Ambiente, Estado and per-service version, looks up the
 * endpoint with NFeServiceUrl and creates the matching INFeServico. Execute or ExecuteAsync then
 * sends the request, logs request and response through SalvarArquivoXml, and wraps failures with
 * the service name and URL. A Complete method deserializes the reply and pairs it with the sent
 * and received XML in a Ws* result. The sync and async variants share the Prepare and Complete
 * steps, so only the transport call differs between them.
 */
using System;
using System.IO;
using System.Xml;
using Veltatec.Base.Utils;
using Veltatec.NFe.Client.Exceptions;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Model.Servicos;
using Veltatec.NFe.Model.Servicos.Consulta;
using Veltatec.NFe.Model.Servicos.DistribuicaoDFe;
using Veltatec.NFe.Model.Servicos.Evento;
using Veltatec.NFe.Model.Servicos.Inutilizacao;
using Veltatec.NFe.Model.Servicos.Recepcao;
using Veltatec.NFe.Model.Servicos.Recepcao.Retorno;
using Veltatec.NFe.Model.Servicos.Status;
using Veltatec.NFe.Url.Urls;
using Veltatec.NFe.Util.Utils;
using Veltatec.NFe.Wsdl;
using Veltatec.NFe.Wsdl.Servicos.Autorizacao;
using Veltatec.NFe.Wsdl.Servicos.ConsultaProtocolo;
using Veltatec.NFe.Wsdl.Servicos.DistribuicaoDFe;
using Veltatec.NFe.Wsdl.Servicos.Inutilizacao;
using Veltatec.NFe.Wsdl.Servicos.Recepcao;
using Veltatec.NFe.Wsdl.Servicos.Status;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Veltatec.NFe.Business.Helpers;
using Veltatec.NFe.Url.Enums;
using Estado = Veltatec.NFe.Model.Enums.Estado;

namespace Veltatec.NFe.Client.Servicos
{
    public class SefazServico : ISefazServico
    {
        /// <summary>
        /// Fallback used by GetTimeout whenever a caller passes null, zero or a negative timeout.
        /// </summary>
        private const int CLIENT_TIME_OUT = 10 * 1000; //10 segundos

        /// <summary>
        /// Cast to int and passed to every XML builder and every NFeServiceUrl lookup, so it
        /// selects both the request content and the endpoint. Nothing is cached, so a change takes
        /// effect on the next call.
        /// </summary>
        public TipoAmbiente Ambiente { get; set; }
        /// <summary>
        /// Within this class it is read only by ToString.
        /// </summary>
        public PacoteLiberacao PacoteLiberacao { get; set; }

        /// <summary>
        /// Drives the endpoint lookup and the request XML of every service. The manifestation path
        /// replaces it with RS or AN, and the distribution path looks up its URL with AN. The
        /// setter is reachable only from this class and derived classes.
        /// </summary>
        public Estado Estado { get; protected set; }

        /// <summary>
        /// Within this class it is read only by ToString. Each service uses its own Versao*
        /// property instead.
        /// </summary>
        public VersaoServico VersaoNFe { get; protected set; }

        /// <summary>
        /// Also used by the receipt query (PrepareNFeRetAutorizacao), so changing it changes both
        /// the authorization and the receipt requests.
        /// </summary>
        public VersaoServico VersaoAutorizacao { get; protected set; }
        public VersaoServico VersaoConsultaProtocolo { get; protected set; }
        public VersaoServico VersaoStatusServico { get; protected set; }
        /// <summary>
        /// Each event type carries its own version, passed to both the XML builder and the
        /// NFeRecepcaoEvento4 service for that event.
        /// </summary>
        public VersaoServico VersaoRecepcaoEventoCancNFe { get; protected set; }
        public VersaoServico VersaoRecepcaoEventoCCe { get; protected set; }
        public VersaoServico VersaoRecepcaoEventoManifestaDest { get; protected set; }
        /// <summary>
        /// Despite the event-style name, this version is used by the DFe distribution request and
        /// the NFeDistribuicaoDFe service.
        /// </summary>
        public VersaoServico VersaoRecepcaoEventoNFeDistDFe { get; protected set; }
        public VersaoServico VersaoInutilizacao { get; protected set; }

        /// <summary>
        /// Handed to every XML builder together with GetType(), and used as the root of the log
        /// folder. When empty, SalvarArquivoXml writes nothing.
        /// </summary>
        public string ServerPath { get; protected set; }
        /// <summary>
        /// When false, SalvarArquivoXml skips writing, so no request or response file is written,
        /// although the logging callbacks still run.
        /// </summary>
        public bool IsGravarLogRequestResponse { get; protected set; }

        /// <summary>
        /// The main services default to Versao400, the three events to Versao100 and distribution
        /// to Versao101. Derived classes can overwrite these through the protected setters.
        /// </summary>
        public SefazServico()
        {
            VersaoNFe = VersaoServico.Versao400;
            VersaoAutorizacao = VersaoServico.Versao400;
            VersaoConsultaProtocolo = VersaoServico.Versao400;
            VersaoStatusServico = VersaoServico.Versao400;
            VersaoInutilizacao = VersaoServico.Versao400;

            VersaoRecepcaoEventoCancNFe = VersaoServico.Versao100;
            VersaoRecepcaoEventoCCe = VersaoServico.Versao100;
            VersaoRecepcaoEventoManifestaDest = VersaoServico.Versao100;
            VersaoRecepcaoEventoNFeDistDFe = VersaoServico.Versao101;
        }

        #region Métodos Sincronos

        /// <summary>
        /// Método que consulta o status do serviço do SEFAZ
        /// </summary>
        /// <param name="modelo">Modelo da nota fiscal</param>
        /// <param name="certificado">Certificado</param>
        /// <param name="timeout">Time out em milissegundos. Default = 10 segundos</param>
        /// <returns></returns>
        public WsRetConsStatServ NFeStatusServico(string modelo, X509Certificate2 certificado, int? timeout = null)
        {
            // GetTimeout turns null, zero or a negative value into 10000 ms. For example, 30000
            // passes through unchanged and -1 becomes 10000.
            return GetNFeStatusServico(modelo, certificado, GetTimeout(timeout));
        }

        /// <summary>
        /// Método que permite o envio das NF-e para SEFAZ para serem autorizadas
        /// </summary>
        /// <param name="idLote">Codigo do lote</param>
        /// <param name="indSinc">Indicador de Sincronização tipo 1 que para Sim</param>
        /// <param name="nfeXml">OuterXml da NF-e assinada</param>
        /// <param name="modelo">Modelo da nota fiscal</param>
        /// <param name="certificado">Certificado</param>
        /// <param name="timeout">Time out em milissegundos. Default = 10 segundos</param>
        /// <returns></returns>
        public WsRetEnviNFe NFeAutorizacao(long idLote, IndicadorSincronizacao indSinc, string nfeXml, string modelo, X509Certificate2 certificado, int? timeout = null)
        {
            // PrepareNFeAutorizacao may change indSinc according to modelo and Estado. The result
            // can wrap either a RetEnviNFe or a RetConsReciNFe, depending on the root element of
            // the reply.
            return GetNFeAutorizacao(idLote, indSinc, nfeXml, modelo, certificado, GetTimeout(timeout));
        }

        /// <summary>
        /// Método para retornar o recibo da consulta gerado pelo SEFAZ do servidor.
        /// </summary>
        /// <param name="nRec">Número do recibo de envio</param>
        /// <param name="modelo">Modelo da nota fiscal</param>
        /// <param name="certificado">Certificado</param>
        /// <param name="timeout">Time out em milissegundos. Default = 10 segundos</param>
        /// <returns></returns>
        public WsRetConsReciNFe NFeRetAutorizacao(string nRec, string modelo, X509Certificate2 certificado, int? timeout = null)
        {
            // If the reply carries cStat 105, or its root element is not the RetConsReciNFe one,
            // the result holds a generated "Lote em processamento" object instead of the
            // deserialized reply.
            return GetNFeRetAutorizacao(nRec, modelo, certificado, GetTimeout(timeout));
        }

        /// <summary>
        /// Método para consultar o protocolo de autorização da Nota Fiscal Eletrônica
        /// </summary>
        /// <param name="chNFe">Chave da NF-e</param>
        /// <param name="certificado">Certificado</param>
        /// <param name="timeout">Time out em milissegundos. Default = 1 minuto</param>
        /// <returns></returns>
        public WsRetConsSitNFe NFeConsultaProtocolo(string chNFe, X509Certificate2 certificado, int? timeout = null)
        {
            // The default is 60000 ms. GetTimeout is not applied here, so any non-null value,
            // including zero or a negative number, reaches the service unchanged.
            timeout = timeout ?? Convert.ToInt32(TimeSpan.FromMinutes(1).TotalMilliseconds);
            return GetNFeConsultaProtocolo(chNFe, certificado, timeout.Value);
        }

        /// <summary>
        /// Método para Inutillizar uma Faixa de Numeração.
        /// </summary>
        /// <param name="cnpj">CNPJ da empresa</param>
        /// <param name="modelo">Modelo da nota fiscal</param>
        /// <param name="serie">Série</param>
        /// <param name="nNFIni">Número da nota fiscal inicial</param>
        /// <param name="nNFFin">Número da nota fiscal final</param>
        /// <param name="xJust">Justificativa</param>
        /// <param name="certificado">Certificado</param>
        /// <param name="timeout">Time out em milissegundos. Default = 10 segundos</param>
        /// <returns></returns>
        public WsRetInutNFe NFeInutilizacao(string cnpj, string modelo, string serie, int nNFIni, int nNFFin, string xJust, X509Certificate2 certificado, int? timeout = null)
        {
            // The request Id read from the built XML becomes the prefix of the log file names for
            // this call.
            return GetNFeInutilizacao(cnpj, modelo, serie, nNFIni, nNFFin, xJust, certificado, GetTimeout(timeout));
        }

        /// <summary>
        /// Método para a Recepção do Cancelamento de NF-e já autorizada
        /// </summary>
        /// <param name="nProt">Número do protocolo que autorizou a NF-e</param>
        /// <param name="xJust">Justificativa do Cancelamento</param>
        /// <param name="cnpj">CNPJ da empresa</param>
        /// <param name="chNFe">Chave da NF-e</param>
        /// <param name="nSeqEvento">Número Sequencial do evento</param>
        /// <param name="idlote">Numero do lote</param>
        /// <param name="certificado">Certificado</param>
        /// <param name="timeout">Time out em milissegundos. Default = 10 segundos</param>
        /// <returns></returns>
        public WsRetEnvEvento NFeRecepcaoEventoCancelamento(string nProt, string xJust, string cnpj, string chNFe, int nSeqEvento, long idlote, X509Certificate2 certificado, int? timeout = null)
        {
            // The model used for the endpoint lookup comes from the access key, not from a
            // parameter.
            return GetNFeRecepcaoEventoCancelamento(nProt, xJust, cnpj, chNFe, nSeqEvento, idlote, certificado, GetTimeout(timeout));
        }

        /// <summary>
        /// Método para a Recepção da Carta de Correção
        /// </summary>
        /// <param name="xCorrecao">Correção a ser considerada</param>
        /// <param name="cnpj">CNPJ da empresa</param>
        /// <param name="chNFe">Chave da NF-e</param>
        /// <param name="nSeqEvento">Numero da sequencia do evento</param>
        /// <param name="idLote">Numero do lote</param>
        /// <param name="certificado">Certificado</param>
        /// <param name="timeout">Time out em milissegundos. Default = 10 segundos</param>
        /// <returns></returns>
        public WsRetEnvEvento NFeRecepcaoEventoCartaCorrecao(string xCorrecao, string cnpj, string chNFe, int nSeqEvento, long idLote, X509Certificate2 certificado, int? timeout = null)
        {
            // Same event pipeline as cancellation, only with the CCe XML builder and
            // VersaoRecepcaoEventoCCe.
            return GetNFeRecepcaoEventoCartaCorrecao(xCorrecao, cnpj, chNFe, nSeqEvento, idLote, certificado, GetTimeout(timeout));
        }

        /// <summary>
        /// Método para a Recepção da Manifestação de Destinatário
        /// </summary>
        /// <param name="xJust">Justificativa do Desconhecimento (quando aplicável)</param>
        /// <param name="cnpj">CNPJ do destinatário da NFe</param>
        /// <param name="chNFe">Chave da NFe (44 caracteres)</param>
        /// <param name="nSeqEvento">Número sequencial do evento para o mesmo tipo de evento</param>
        /// <param name="idLote">Número de controle do lote</param>
        /// <param name="tipoEvento">Tipo do evento</param>
        /// <param name="certificado">Certificado</param>
        /// <param name="timeout">Time out em milissegundos. Default = 10 segundos</param>
        /// <returns></returns>
        public WsRetEnvEvento NFeRecepcaoEventoManifestacaoDestinatario(string xJust, string cnpj, string chNFe, int nSeqEvento, long idLote, TipoEventoManifestacaoDestinatario tipoEvento, X509Certificate2 certificado, int? timeout = null)
        {
            // The private method takes tipoEvento before chNFe, unlike this public signature. All
            // arguments are positional, so any reordering must keep the two lists in step.
            return GetNFeRecepcaoEventoManifestacaoDestinatario(xJust, cnpj, tipoEvento, chNFe, nSeqEvento, idLote, certificado, GetTimeout(timeout));
        }

        /// <summary>
        /// Método para a Distribuição das Notas Fiscais Disponibilizadas para o CPF/CNPJ do Destinatários
        /// </summary>
        /// <param name="cnpj">CNPJ do destinatário da NFe</param>
        /// <param name="chNFe">Chave da NFe</param>
        /// <param name="ultNSU">Último NSU</param>
        /// <param name="certificado">Certificado</param>
        /// <param name="timeout">Time out em milissegundos. Default = 1 minuto</param>
        /// <returns></returns>
        public WsRetDistDFeInt NFeDistribuicaoDFe(string cnpj, string chNFe, string ultNSU, X509Certificate2 certificado, int? timeout = null)
        {
            // Same one-minute default as the protocol query. A supplied value bypasses GetTimeout.
            timeout = timeout ?? Convert.ToInt32(TimeSpan.FromMinutes(1).TotalMilliseconds);
            return GetNFeDistribuicaoDFe(cnpj, chNFe, ultNSU, certificado, timeout.Value);
        }

        #endregion

        #region Métodos Assincronos

        /// <summary>
        /// Método Assincrono que consulta o status do serviço do SEFAZ
        /// </summary>
        /// <param name="modelo">Modelo da nota fiscal</param>
        /// <param name="certificado">Certificado</param>
        /// <param name="timeout">Time out em milissegundos. Default = 10 segundos</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<WsRetConsStatServ> NFeStatusServicoAsync(string modelo, X509Certificate2 certificado, int? timeout = null, CancellationToken cancellationToken = default)
        {
            // ConfigureAwait(false) lets the continuation run without the caller's synchronization
            // context. The result is the same object the sync path would return.
            return await GetNFeStatusServicoAsync(modelo, certificado, GetTimeout(timeout), cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Método Assincrono que permite o envio das NF-e para SEFAZ para serem autorizadas
        /// </summary>
        /// <param name="idLote">Codigo do lote</param>
        /// <param name="indSinc">Indicador de Sincronização tipo 1 que para Sim</param>
        /// <param name="nfeXml">OuterXml da NF-e assinada</param>
        /// <param name="modelo">Modelo da nota fiscal</param>
        /// <param name="certificado">Certificado</param>
        /// <param name="timeout">Time out em milissegundos. Default = 10 segundos</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<WsRetEnviNFe> NFeAutorizacaoAsync(long idLote, IndicadorSincronizacao indSinc, string nfeXml, string modelo, X509Certificate2 certificado, int? timeout = null, CancellationToken cancellationToken = default)
        {
            // Shares PrepareNFeAutorizacao and CompleteNFeAutorizacao with the sync version, so
            // the indSinc overrides and the reply-type choice are identical.
            return await GetNFeAutorizacaoAsync(idLote, indSinc, nfeXml, modelo, certificado, GetTimeout(timeout), cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Método Assincrono para retornar o recibo da consulta gerado pelo SEFAZ do servidor.
        /// </summary>
        /// <param name="nRec">Número do recibo de envio</param>
        /// <param name="modelo">Modelo da nota fiscal</param>
        /// <param name="certificado">Certificado</param>
        /// <param name="timeout">Time out em milissegundos. Default = 10 segundos</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<WsRetConsReciNFe> NFeRetAutorizacaoAsync(string nRec, string modelo, X509Certificate2 certificado, int? timeout = null, CancellationToken cancellationToken = default)
        {
            return await GetNFeRetAutorizacaoAsync(nRec, modelo, certificado, GetTimeout(timeout), cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Método Assincrono para consultar o protocolo de autorização da Nota Fiscal Eletrônica
        /// </summary>
        /// <param name="chNFe">Chave da NF-e</param>
        /// <param name="certificado">Certificado</param>
        /// <param name="timeout">Time out em milissegundos. Default = 1 minuto</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<WsRetConsSitNFe> NFeConsultaProtocoloAsync(string chNFe, X509Certificate2 certificado, int? timeout = null, CancellationToken cancellationToken = default)
        {
            // Mirrors the sync default of 60000 ms. A supplied value, including zero or a negative
            // one, is passed through as-is.
            timeout = timeout ?? Convert.ToInt32(TimeSpan.FromMinutes(1).TotalMilliseconds);
            return await GetNFeConsultaProtocoloAsync(chNFe, certificado, timeout.Value, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Método Assincrono para Inutillizar uma Faixa de Numeração.
        /// </summary>
        /// <param name="cnpj">CNPJ da empresa</param>
        /// <param name="modelo">Modelo da nota fiscal</param>
        /// <param name="serie">Série</param>
        /// <param name="nNFIni">Número da nota fiscal inicial</param>
        /// <param name="nNFFin">Número da nota fiscal final</param>
        /// <param name="xJust">Justificativa</param>
        /// <param name="certificado">Certificado</param>
        /// <param name="timeout">Time out em milissegundos. Default = 10 segundos</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<WsRetInutNFe> NFeInutilizacaoAsync(string cnpj, string modelo, string serie, int nNFIni, int nNFFin, string xJust, X509Certificate2 certificado, int? timeout = null, CancellationToken cancellationToken = default)
        {
            return await GetNFeInutilizacaoAsync(cnpj, modelo, serie, nNFIni, nNFFin, xJust, certificado, GetTimeout(timeout), cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Método Assincrono para a Recepção do Cancelamento de NF-e já autorizada
        /// </summary>
        /// <param name="nProt">Número do protocolo que autorizou a NF-e</param>
        /// <param name="xJust">Justificativa do Cancelamento</param>
        /// <param name="cnpj">CNPJ da empresa</param>
        /// <param name="chNFe">Chave da NF-e</param>
        /// <param name="nSeqEvento">Número Sequencial do evento</param>
        /// <param name="idlote">Numero do lote</param>
        /// <param name="certificado">Certificado</param>
        /// <param name="timeout">Time out em milissegundos. Default = 10 segundos</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<WsRetEnvEvento> NFeRecepcaoEventoCancelamentoAsync(string nProt, string xJust, string cnpj, string chNFe, int nSeqEvento, long idlote, X509Certificate2 certificado, int? timeout = null, CancellationToken cancellationToken = default)
        {
            // The cancellation token only reaches the service call. Building the event XML before
            // it runs synchronously and cannot be cancelled.
            return await GetNFeRecepcaoEventoCancelamentoAsync(nProt, xJust, cnpj, chNFe, nSeqEvento, idlote, certificado, GetTimeout(timeout), cancellationToken).ConfigureAwait(false);
        }

        #endregion

        #region Utils

        /// <summary>
        /// The message holds the service's runtime type name, a line break, the messages
        /// ExceptionUtils.GetMessages collects from ex, another line break, and the service URL.
        /// </summary>
        private static string GetFalhaAoComsumirWebservice(INFeServico servico, Exception ex)
        {
            return $"Falha ao consumir webservice: {servico.GetType().Name}{StringUtils.NewLine(1)}{ExceptionUtils.GetMessages(ex)}{StringUtils.NewLine(1)}URL: {servico.Url}";
        }

        /// <summary>
        /// Runs one request and returns the raw reply node. Deserialization happens in the caller,
        /// so errors from that step are not wrapped with the service name and URL.
        /// </summary>
        private static XmlNode Execute(INFeServico servico, XmlNode nfeDadosMsg, Action<XmlNode> onRequest, Action<XmlNode> onResponse)
        {
            try
            {
                // The request is logged before sending, so it stays on disk even when the call
                // fails.
                onRequest?.Invoke(nfeDadosMsg);
                var responseNode = servico.Execute(nfeDadosMsg);
                // The response is logged only after a successful call, so a failed call leaves a
                // request file with no reply file.
                onResponse?.Invoke(responseNode);
                return responseNode;
            }
            catch (NFeAbortException)
            {
                // NFeAbortException is rethrown untouched, keeping its type and stack instead of
                // being folded into the generic wrapper below.
                throw;
            }
            catch (WebException ex)
            {
                // The new WebException keeps Status and Response from the original, so callers can
                // still inspect the HTTP outcome. The original becomes the InnerException.
                throw new WebException(GetFalhaAoComsumirWebservice(servico, ex), ex, ex.Status, ex.Response);
            }
            catch (Exception ex)
            {
                // Any other failure becomes a plain Exception with the enriched message, and the
                // original is kept as InnerException.
                throw new Exception(GetFalhaAoComsumirWebservice(servico, ex), ex);
            }
        }

        /// <summary>
        /// Async twin of Execute with the same logging order and exception mapping, except that a
        /// call the cancellationToken cancelled (or aborted) ends in OperationCanceledException.
        /// The cancellationToken is passed only to the service call.
        /// </summary>
        private static async Task<XmlNode> ExecuteAsync(INFeServico servico, XmlNode nfeDadosMsg, Action<XmlNode> onRequest, Action<XmlNode> onResponse, CancellationToken cancellationToken = default)
        {
            try
            {
                onRequest?.Invoke(nfeDadosMsg);
                // The token goes only to the transport call. Neither logging callback observes it.
                var responseNode = await servico.ExecuteAsync(nfeDadosMsg, cancellationToken).ConfigureAwait(false);
                onResponse?.Invoke(responseNode);
                return responseNode;
            }
            catch (NFeAbortException)
            {
                throw;
            }
            catch (OperationCanceledException)
            {
                // This clause must come before the generic catch, otherwise a cancellation
                // (including a TaskCanceledException) would be wrapped into a plain Exception.
                throw;
            }
            catch (WebException ex) when (cancellationToken.IsCancellationRequested)
            {
                // The token is attached to the exception so callers can tell which token caused
                // the cancellation, and the enriched message and the original WebException are
                // kept.
                throw new OperationCanceledException(GetFalhaAoComsumirWebservice(servico, ex), ex, cancellationToken);
            }
            catch (WebException ex)
            {
                throw new WebException(GetFalhaAoComsumirWebservice(servico, ex), ex, ex.Status, ex.Response);
            }
            catch (Exception ex)
            {
                throw new Exception(GetFalhaAoComsumirWebservice(servico, ex), ex);
            }
        }

        #endregion

        #region NFeStatusServico

        /// <summary>
        /// A 14-digit local timestamp precise to the second. Two status calls in the same second
        /// produce the same name, and the later file overwrites the earlier one.
        /// </summary>
        private static string FormatPedSta()
        {
            return $"{DateTime.Now:yyyyMMddHHmmss}-ped-sta.xml";
        }

        /// <summary>
        /// Called separately when the reply arrives, so its timestamp can differ from the request
        /// file's timestamp by the duration of the call.
        /// </summary>
        private static string FormatSta()
        {
            return $"{DateTime.Now:yyyyMMddHHmmss}-sta.xml";
        }

        /// <summary>
        /// Builds the status request and the NFeStatusServico4 client. The modelo parameter only
        /// affects the endpoint lookup; the request XML does not use it.
        /// </summary>
        private (XmlNode nfeDadosMsg, INFeServico servico) PrepareNFeStatusServico(string modelo, X509Certificate2 certificado, int timeout)
        {
            var consStatServXml = XmlDocumentHelper.GetConsStatServXml((int)Ambiente, Estado, VersaoStatusServico, GetType(), ServerPath, false);

            var nfeServiceUrl = NFeServiceUrl.GetNFeServiceUrl((int)Ambiente, TipoServico.StatusServico, Estado, modelo);
            var servico = new NFeStatusServico4(nfeServiceUrl.Url, nfeServiceUrl.Metodo, Estado, VersaoStatusServico, certificado, timeout);

            return (consStatServXml, servico);
        }

        private static WsRetConsStatServ CompleteNFeStatusServico(XmlNode consStatServXml, XmlNode retConsStatServXml)
        {
            // Deserializes from OuterXml. A reply that does not match RetConsStatServ throws here,
            // outside Execute's wrapping.
            var retConsStatServ = SerializerUtils.XmlDeserialize<RetConsStatServ>(retConsStatServXml.OuterXml);
            return new WsRetConsStatServ(consStatServXml, retConsStatServXml, retConsStatServ);
        }

        private WsRetConsStatServ GetNFeStatusServico(string modelo, X509Certificate2 certificado, int timeout)
        {
            var prep = PrepareNFeStatusServico(modelo, certificado, timeout);

            // The logging callbacks compute their file names lazily, at the moment each one runs.
            var retConsStatServXml = Execute(prep.servico, prep.nfeDadosMsg, node => SalvarArquivoXml(FormatPedSta(), node), node => SalvarArquivoXml(FormatSta(), node));

            return CompleteNFeStatusServico(prep.nfeDadosMsg, retConsStatServXml);
        }

        private async Task<WsRetConsStatServ> GetNFeStatusServicoAsync(string modelo, X509Certificate2 certificado, int timeout, CancellationToken cancellationToken)
        {
            var prep = PrepareNFeStatusServico(modelo, certificado, timeout);

            var retConsStatServXml = await ExecuteAsync(prep.servico, prep.nfeDadosMsg, node => SalvarArquivoXml(FormatPedSta(), node), node => SalvarArquivoXml(FormatSta(), node), cancellationToken).ConfigureAwait(false);

            return CompleteNFeStatusServico(prep.nfeDadosMsg, retConsStatServXml);
        }

        #endregion

        #region NFeAutorizacao

        /// <summary>
        /// Log names for authorization are keyed by the access key taken from the signed NF-e.
        /// Resending the same note overwrites both of its earlier log files.
        /// </summary>
        private static string FormatPedEnvLot(string chNFe)
        {
            return $"{chNFe}-ped-env-lot.xml";
        }

        private static string FormatEnvLot(string chNFe)
        {
            return $"{chNFe}-env-lot.xml";
        }

        /// <summary>
        /// Returns the access key along with the message and service, so that the logging callbacks
        /// can name their files.
        /// </summary>
        private (XmlNode nfeDadosMsg, INFeServico servico, string chNFe) PrepareNFeAutorizacao(long idLote, IndicadorSincronizacao indSinc, string nfeXml, string modelo, X509Certificate2 certificado, int timeout)
        {
            // For example, modelo "55" with Estado BA and Sincrono is switched to Assincrono. The
            // comparison is an exact string match, so a value such as "55 " would skip this
            // override.
            if (modelo == "55" && Estado == Estado.BA && indSinc == IndicadorSincronizacao.Sincrono)
            {
                indSinc = IndicadorSincronizacao.Assincrono;
            }
            // Any state sending modelo "65" with Assincrono is switched to Sincrono. Every other
            // combination keeps the caller's choice.
            if (modelo == "65" && indSinc == IndicadorSincronizacao.Assincrono)
            {
                indSinc = IndicadorSincronizacao.Sincrono;
            }

            // The request is built with indSinc as possibly overridden above, not with the
            // caller's original value.
            var enviNFeXml = XmlDocumentHelper.GetEnviNFeXml(Estado, VersaoAutorizacao, idLote, indSinc, nfeXml, GetType(), ServerPath, false);

            var nfeServiceUrl = NFeServiceUrl.GetNFeServiceUrl((int)Ambiente, TipoServico.Autorizacao, Estado, modelo);
            var servico = new NFeAutorizacao4(nfeServiceUrl.Url, nfeServiceUrl.Metodo, Estado, VersaoAutorizacao, certificado, timeout);
            // In this class the key is used only for log file names. It plays no part in the
            // request or in the endpoint.
            var chNfe = NFeUtils.GetChaveFromXml(nfeXml);

            return (enviNFeXml, servico, chNfe);
        }

        private static WsRetEnviNFe CompleteNFeAutorizacao(XmlNode enviNFeXml, XmlNode retEnviNFeXml)
        {
            IRetEnviNFe retEnviNFe;
            // The reply's root name is compared with the root name declared on RetEnviNFe. Any
            // other root is treated as a RetConsReciNFe, and both types satisfy IRetEnviNFe.
            if (retEnviNFeXml.Name == NFeUtils.GetRootAttributeName(typeof(RetEnviNFe)))
            {
                retEnviNFe = SerializerUtils.XmlDeserialize<RetEnviNFe>(retEnviNFeXml.OuterXml);
            }
            else
            {
                retEnviNFe = SerializerUtils.XmlDeserialize<RetConsReciNFe>(retEnviNFeXml.OuterXml);
            }

            return new WsRetEnviNFe(enviNFeXml, retEnviNFeXml, retEnviNFe);
        }

        private WsRetEnviNFe GetNFeAutorizacao(long idLote, IndicadorSincronizacao indSinc, string nfeXml, string modelo, X509Certificate2 certificado, int timeout)
        {
            var prep = PrepareNFeAutorizacao(idLote, indSinc, nfeXml, modelo, certificado, timeout);
            var retEnviNFeXml = Execute(prep.servico, prep.nfeDadosMsg, node => SalvarArquivoXml(FormatPedEnvLot(prep.chNFe), node), node => SalvarArquivoXml(FormatEnvLot(prep.chNFe), node));
            return CompleteNFeAutorizacao(prep.nfeDadosMsg, retEnviNFeXml);
        }

        private async Task<WsRetEnviNFe> GetNFeAutorizacaoAsync(long idLote, IndicadorSincronizacao indSinc, string nfeXml, string modelo, X509Certificate2 certificado, int timeout, CancellationToken cancellationToken)
        {
            var prep = PrepareNFeAutorizacao(idLote, indSinc, nfeXml, modelo, certificado, timeout);
            var retEnviNFeXml = await ExecuteAsync(prep.servico, prep.nfeDadosMsg, node => SalvarArquivoXml(FormatPedEnvLot(prep.chNFe), node), node => SalvarArquivoXml(FormatEnvLot(prep.chNFe), node), cancellationToken).ConfigureAwait(false);
            return CompleteNFeAutorizacao(prep.nfeDadosMsg, retEnviNFeXml);
        }

        #endregion

        #region NFeRetAutorizacao

        private static string FormatPedRec(string nRec)
        {
            return $"{nRec}-ped-rec.xml";
        }

        private static string FormatRec(string nRec)
        {
            return $"{nRec}-rec.xml";
        }

        /// <summary>
        /// Uses VersaoAutorizacao, not a separate receipt version, for both the request XML and
        /// NFeRetAutorizacao4.
        /// </summary>
        private (XmlNode nfeDadosMsg, INFeServico servico) PrepareNFeRetAutorizacao(string nRec, string modelo, X509Certificate2 certificado, int timeout)
        {
            var consReciNFeXml = XmlDocumentHelper.GetConsReciNFeXml(VersaoAutorizacao, (int)Ambiente, nRec, GetType(), ServerPath, false);
            var nfeServiceUrl = NFeServiceUrl.GetNFeServiceUrl((int)Ambiente, TipoServico.RetAutorizacao, Estado, modelo);
            var servico = new NFeRetAutorizacao4(nfeServiceUrl.Url, nfeServiceUrl.Metodo, Estado, VersaoAutorizacao, certificado, timeout);
            return (consReciNFeXml, servico);
        }

        private static WsRetConsReciNFe CompleteNFeRetAutorizacao(XmlNode consReciNFeXml, XmlNode retConsReciNFeXml)
        {
            RetConsReciNFe retConsReciNFe;
            if (retConsReciNFeXml.Name == NFeUtils.GetRootAttributeName(typeof(RetConsReciNFe)))
            {
                // Reads the cStat element's text and converts it to an integer before choosing
                // between deserializing the reply and building a placeholder.
                var cStat = XmlUtils.GetElementValueByTagName(retConsReciNFeXml, "cStat", true).ToInteger();
                // For example, cStat 104 is deserialized normally, while cStat 105 skips
                // deserialization and yields a placeholder stamped with the local DateTime.Now.
                if (cStat != 105)
                {
                    retConsReciNFe = SerializerUtils.XmlDeserialize<RetConsReciNFe>(retConsReciNFeXml.OuterXml);
                }
                else
                {
                    retConsReciNFe = new RetConsReciNFe
                    {
                        cStat = 105,
                        xMsg = "Lote em processamento",
                        dhRecbto = DateTime.Now
                    };
                }
            }
            else
            {
                // A reply whose root is not the RetConsReciNFe root also becomes the cStat 105
                // placeholder. The caller therefore sees "still processing" rather than an error.
                retConsReciNFe = new RetConsReciNFe
                {
                    cStat = 105,
                    xMsg = "Lote em processamento",
                    dhRecbto = DateTime.Now
                };
            }

            // The raw reply is always kept in the result, even when the parsed object is the
            // placeholder, so the real content stays available for inspection.
            return new WsRetConsReciNFe(consReciNFeXml, retConsReciNFeXml, retConsReciNFe);
        }

        private WsRetConsReciNFe GetNFeRetAutorizacao(string nRec, string modelo, X509Certificate2 certificado, int timeout)
        {
            var prep = PrepareNFeRetAutorizacao(nRec, modelo, certificado, timeout);
            var retConsReciNFeXml = Execute(prep.servico, prep.nfeDadosMsg, node => SalvarArquivoXml(FormatPedRec(nRec), node), node => SalvarArquivoXml(FormatRec(nRec), node));
            return CompleteNFeRetAutorizacao(prep.nfeDadosMsg, retConsReciNFeXml);
        }

        private async Task<WsRetConsReciNFe> GetNFeRetAutorizacaoAsync(string nRec, string modelo, X509Certificate2 certificado, int timeout, CancellationToken cancellationToken)
        {
            var prep = PrepareNFeRetAutorizacao(nRec, modelo, certificado, timeout);
            var retConsReciNFeXml = await ExecuteAsync(prep.servico, prep.nfeDadosMsg, node => SalvarArquivoXml(FormatPedRec(nRec), node), node => SalvarArquivoXml(FormatRec(nRec), node), cancellationToken).ConfigureAwait(false);
            return CompleteNFeRetAutorizacao(prep.nfeDadosMsg, retConsReciNFeXml);
        }

        #endregion

        #region NFeConsultaProtocolo

        private static string FormatPedSit(string chNFe)
        {
            return $"{chNFe}-ped-sit.xml";
        }

        /// <summary>
        /// Log names are keyed by the queried access key, so repeated queries for the same note
        /// overwrite each other's files.
        /// </summary>
        private static string FormatSit(string chNFe)
        {
            return $"{chNFe}-sit.xml";
        }

        /// <summary>
        /// The model is derived from the access key with NFeUtils.GetModeloFromChave instead of
        /// being passed in, and only that model chooses the endpoint.
        /// </summary>
        private (XmlNode nfeDadosMsg, INFeServico servico, string modelo) PrepareNFeConsultaProtocolo(string chNFe, X509Certificate2 certificado, int timeout)
        {
            var modelo = NFeUtils.GetModeloFromChave(chNFe);
            var consSitNFeXml = XmlDocumentHelper.GetConsSitNFeXml(VersaoConsultaProtocolo, (int)Ambiente, chNFe, GetType(), ServerPath, false);

            var nfeServiceUrl = NFeServiceUrl.GetNFeServiceUrl((int)Ambiente, TipoServico.Consulta, Estado, modelo);
            var servico = new NFeConsultaProtocolo4(nfeServiceUrl.Url, nfeServiceUrl.Metodo, Estado, VersaoConsultaProtocolo, certificado, timeout);

            return (consSitNFeXml, servico, modelo);
        }

        private static WsRetConsSitNFe CompleteNFeConsultaProtocolo(XmlNode consSitNFeXml, XmlNode retConsSitNFeXml)
        {
            var retConsSitNFe = SerializerUtils.XmlDeserialize<RetConsSitNFe>(retConsSitNFeXml.OuterXml);
            return new WsRetConsSitNFe(consSitNFeXml, retConsSitNFeXml, retConsSitNFe);
        }

        private WsRetConsSitNFe GetNFeConsultaProtocolo(string chNFe, X509Certificate2 certificado, int timeout)
        {
            var prep = PrepareNFeConsultaProtocolo(chNFe, certificado, timeout);
            var retConsSitNFeXml = Execute(prep.servico, prep.nfeDadosMsg, node => SalvarArquivoXml(FormatPedSit(chNFe), node), node => SalvarArquivoXml(FormatSit(chNFe), node));
            return CompleteNFeConsultaProtocolo(prep.nfeDadosMsg, retConsSitNFeXml);
        }

        private async Task<WsRetConsSitNFe> GetNFeConsultaProtocoloAsync(string chNFe, X509Certificate2 certificado, int timeout, CancellationToken cancellationToken)
        {
            var prep = PrepareNFeConsultaProtocolo(chNFe, certificado, timeout);
            var retConsSitNFeXml = await ExecuteAsync(prep.servico, prep.nfeDadosMsg, node => SalvarArquivoXml(FormatPedSit(chNFe), node), node => SalvarArquivoXml(FormatSit(chNFe), node), cancellationToken).ConfigureAwait(false);
            return CompleteNFeConsultaProtocolo(prep.nfeDadosMsg, retConsSitNFeXml);
        }

        #endregion

        #region NFeInutilizacao

        /// <summary>
        /// numId is the Id read from the built voiding request, so the log names follow whatever Id
        /// XmlDocumentHelper produced.
        /// </summary>
        private static string FormatPedInu(string numId)
        {
            return $"{numId}-ped-inu.xml";
        }

        private static string FormatInu(string numId)
        {
            return $"{numId}-inu.xml";
        }

        private (XmlNode nfeDadosMsg, INFeServico servico, string numId) PrepareNFeInutilizacao(string cnpj, string modelo, string serie, int nNFIni, int nNFFin, string xJust, X509Certificate2 certificado, int timeout)
        {
            // Unlike the other builders in this class, this one receives the certificate and a
            // final true argument.
            var inutNFeXml = XmlDocumentHelper.GetInutNFeXml(VersaoInutilizacao, (int)Ambiente, Estado, cnpj, modelo, serie, nNFIni, nNFFin, xJust, certificado, GetType(), ServerPath, true);

            var nfeServiceUrl = NFeServiceUrl.GetNFeServiceUrl((int)Ambiente, TipoServico.Inutilizacao, Estado, modelo);
            var servico = new NFeInutilizacao4(nfeServiceUrl.Url, nfeServiceUrl.Metodo, Estado, VersaoInutilizacao, certificado, timeout);
            // The builder's result is assigned to an XmlNode variable so it fits the tuple's
            // shared message type.
            XmlNode nfeDadosMsg = inutNFeXml;
            // The Id is read after building, so the log file names match the Id inside the request
            // that is sent.
            var numId = NFeUtils.GetInutilizacaoIdFromXml(inutNFeXml);
            return (nfeDadosMsg, servico, numId);
        }

        private static WsRetInutNFe CompleteNFeInutilizacao(XmlNode inutNFeXml, XmlNode retInutNFeXml)
        {
            var retInutNFe = SerializerUtils.XmlDeserialize<RetInutNFe>(retInutNFeXml.OuterXml);
            return new WsRetInutNFe(inutNFeXml, retInutNFeXml, retInutNFe);
        }

        private WsRetInutNFe GetNFeInutilizacao(string cnpj, string modelo, string serie, int nNFIni, int nNFFin, string xJust, X509Certificate2 certificado, int timeout)
        {
            var prep = PrepareNFeInutilizacao(cnpj, modelo, serie, nNFIni, nNFFin, xJust, certificado, timeout);
            var retInutNFeXml = Execute(prep.servico, prep.nfeDadosMsg, node => SalvarArquivoXml(FormatPedInu(prep.numId), node), node => SalvarArquivoXml(FormatInu(prep.numId), node));
            return CompleteNFeInutilizacao(prep.nfeDadosMsg, retInutNFeXml);
        }

        private async Task<WsRetInutNFe> GetNFeInutilizacaoAsync(string cnpj, string modelo, string serie, int nNFIni, int nNFFin, string xJust, X509Certificate2 certificado, int timeout, CancellationToken cancellationToken)
        {
            var prep = PrepareNFeInutilizacao(cnpj, modelo, serie, nNFIni, nNFFin, xJust, certificado, timeout);
            var retInutNFeXml = await ExecuteAsync(prep.servico, prep.nfeDadosMsg, node => SalvarArquivoXml(FormatPedInu(prep.numId), node), node => SalvarArquivoXml(FormatInu(prep.numId), node), cancellationToken).ConfigureAwait(false);
            return CompleteNFeInutilizacao(prep.nfeDadosMsg, retInutNFeXml);
        }

        #endregion

        #region NFeRecepcaoEvento

        private static string FormatPedEve(string numId)
        {
            return $"{numId}-ped-eve.xml";
        }

        private static string FormatEve(string numId)
        {
            return $"{numId}-eve.xml";
        }

        /// <summary>
        /// The state is a parameter rather than the Estado property, because the manifestation path
        /// selects a different state. That state drives both the URL lookup and the service.
        /// </summary>
        private (INFeServico servico, string numId) PrepareNFeRecepcaoEvento(XmlDocument envEventoXml, string modelo, VersaoServico versaoServico, Estado estado, X509Certificate2 certificado, int timeout)
        {
            var nfeServiceUrl = NFeServiceUrl.GetNFeServiceUrl((int)Ambiente, TipoServico.RecepcaoEvento, estado, modelo);
            var servico = new NFeRecepcaoEvento4(nfeServiceUrl.Url, nfeServiceUrl.Metodo, estado, versaoServico, certificado, timeout);

            // The event Id read from the built envelope keys the pair of log files for this event.
            var numId = NFeUtils.GetEventoIdFromXml(envEventoXml);

            return (servico, numId);
        }

        /// <summary>
        /// The XmlDocument itself is stored as the request in the result, so later changes to it
        /// would also show in the result.
        /// </summary>
        private static WsRetEnvEvento CompleteNFeRecepcaoEvento(XmlDocument envEventoXml, XmlNode retEnvEventoXml)
        {
            var retEnvEvento = SerializerUtils.XmlDeserialize<RetEnvEvento>(retEnvEventoXml.OuterXml);
            return new WsRetEnvEvento(envEventoXml, retEnvEventoXml, retEnvEvento);
        }

        private WsRetEnvEvento GetNFeRecepcaoEvento(XmlDocument envEventoXml, string modelo, VersaoServico versaoServico, Estado estado, X509Certificate2 certificado, int timeout)
        {
            var prep = PrepareNFeRecepcaoEvento(envEventoXml, modelo, versaoServico, estado, certificado, timeout);
            // The built XmlDocument is sent directly as the message node. It is used both for the
            // call and for the request log.
            var retEnvEventoXml = Execute(prep.servico, envEventoXml, node => SalvarArquivoXml(FormatPedEve(prep.numId), node), node => SalvarArquivoXml(FormatEve(prep.numId), node));
            return CompleteNFeRecepcaoEvento(envEventoXml, retEnvEventoXml);
        }

        private async Task<WsRetEnvEvento> GetNFeRecepcaoEventoAsync(XmlDocument envEventoXml, string modelo, VersaoServico versaoServico, Estado estado, X509Certificate2 certificado, int timeout, CancellationToken cancellationToken)
        {
            var prep = PrepareNFeRecepcaoEvento(envEventoXml, modelo, versaoServico, estado, certificado, timeout);
            var retEnvEventoXml = await ExecuteAsync(prep.servico, envEventoXml, node => SalvarArquivoXml(FormatPedEve(prep.numId), node), node => SalvarArquivoXml(FormatEve(prep.numId), node), cancellationToken).ConfigureAwait(false);
            return CompleteNFeRecepcaoEvento(envEventoXml, retEnvEventoXml);
        }

        #endregion

        #region NFeCancelamento

        private WsRetEnvEvento GetNFeRecepcaoEventoCancelamento(string nProt, string xJust, string cnpj, string chNFe, int nSeqEvento, long idLote, X509Certificate2 certificado, int timeout)
        {
            var envEventoXml = XmlDocumentHelper.GetEnvEventoCancelamentoXml(VersaoRecepcaoEventoCancNFe, nProt, xJust, Estado, (int)Ambiente, cnpj, chNFe, nSeqEvento, idLote, certificado, ServerPath, false);
            // The endpoint model is derived from the key, so cancelling an NFC-e key and an NF-e
            // key can reach different URLs.
            var modelo = NFeUtils.GetModeloFromChave(chNFe);
            return GetNFeRecepcaoEvento(envEventoXml, modelo, VersaoRecepcaoEventoCancNFe, Estado, certificado, timeout);
        }

        private async Task<WsRetEnvEvento> GetNFeRecepcaoEventoCancelamentoAsync(string nProt, string xJust, string cnpj, string chNFe, int nSeqEvento, long idLote, X509Certificate2 certificado, int timeout, CancellationToken cancellationToken)
        {
            var envEventoXml = XmlDocumentHelper.GetEnvEventoCancelamentoXml(VersaoRecepcaoEventoCancNFe, nProt, xJust, Estado, (int)Ambiente, cnpj, chNFe, nSeqEvento, idLote, certificado, ServerPath, false);
            var modelo = NFeUtils.GetModeloFromChave(chNFe);
            return await GetNFeRecepcaoEventoAsync(envEventoXml, modelo, VersaoRecepcaoEventoCancNFe, Estado, certificado, timeout, cancellationToken).ConfigureAwait(false);
        }

        #endregion

        #region NFeCartaCorrecao

        private WsRetEnvEvento GetNFeRecepcaoEventoCartaCorrecao(string xCorrecao, string cnpj, string chNFe, int nSeqEvento, long idLote, X509Certificate2 certificado, int timeout)
        {
            // Shares the event pipeline with cancellation. Only the builder, its correction text
            // and the version differ.
            var envEventoXml = XmlDocumentHelper.GetEnvEventoEventoCartaCorrecaoXml(VersaoRecepcaoEventoCCe, xCorrecao, Estado, (int)Ambiente, cnpj, chNFe, nSeqEvento, idLote, certificado, ServerPath, false);
            var modelo = NFeUtils.GetModeloFromChave(chNFe);
            return GetNFeRecepcaoEvento(envEventoXml, modelo, VersaoRecepcaoEventoCCe, Estado, certificado, timeout);
        }

        #endregion

        #region NFeManifestacaoDestinatario

        /// <summary>
        /// Note that tipoEvento comes before chNFe in this signature, which the public wrapper
        /// follows when it calls it.
        /// </summary>
        private WsRetEnvEvento GetNFeRecepcaoEventoManifestacaoDestinatario(string xJust, string cnpj, TipoEventoManifestacaoDestinatario tipoEvento, string chNFe, int nSeqEvento, long idLote, X509Certificate2 certificado, int timeout)
        {
            // Only RS keeps its own state; any other Estado, for example SP, becomes Estado.AN for
            // the XML, the endpoint and the service alike.
            var estado = Estado == Estado.RS ? Estado.RS : Estado.AN;
            var envEventoXml = XmlDocumentHelper.GetEnvEventoManifestacaoDestinatarioXml(VersaoRecepcaoEventoManifestaDest, xJust, estado, (int)Ambiente, cnpj, tipoEvento, chNFe, nSeqEvento, idLote, certificado, ServerPath, false);
            var modelo = NFeUtils.GetModeloFromChave(chNFe);
            return GetNFeRecepcaoEvento(envEventoXml, modelo, VersaoRecepcaoEventoManifestaDest, estado, certificado, timeout);
        }

        #endregion

        #region NFeDistribuicaoDFe

        /// <summary>
        /// Runs inline rather than through Prepare and Complete helpers, and has no async variant
        /// here.
        /// </summary>
        private WsRetDistDFeInt GetNFeDistribuicaoDFe(string cnpj, string chNFe, string ultNSU, X509Certificate2 certificado, int timeout)
        {
            var distDFeIntXml = XmlDocumentHelper.GetDistDFeIntXml(VersaoRecepcaoEventoNFeDistDFe, (int)Ambiente, Estado, cnpj, chNFe, ultNSU, ServerPath, false);
            // The endpoint is always looked up for Estado.AN and model "55", regardless of the
            // configured Estado. The service on the next line still receives the configured
            // Estado.
            var nfeServiceUrl = NFeServiceUrl.GetNFeServiceUrl((int)Ambiente, TipoServico.NFeDistribuicaoDFe, Estado.AN, "55");

            var servico = new NFeDistribuicaoDFe(nfeServiceUrl.Url, nfeServiceUrl.Metodo, Estado, VersaoRecepcaoEventoNFeDistDFe, certificado, timeout);
            // The timestamp is taken once, so the request file and the reply file share the same
            // prefix. The status service instead takes a separate timestamp for each file.
            var dataId = $"{DateTime.Now:yyyyMMddHHmmss}";
            var retDistDFeIntXml = Execute(servico, distDFeIntXml, node => SalvarArquivoXml($"{dataId}-ped-distDFeInt.xml", node), node => SalvarArquivoXml($"{dataId}-distDFeInt.xml", node));

            // Deserialization errors here are not wrapped with the service name and URL, because
            // this step runs after Execute has returned.
            var retDistDFeInt = SerializerUtils.XmlDeserialize<RetDistDFeInt>(retDistDFeIntXml.OuterXml);
            return new WsRetDistDFeInt(distDFeIntXml, retDistDFeIntXml, retDistDFeInt);
        }

        #endregion

        #region Util

        /// <summary>
        /// Looks up an Estado by its enum member name through EnumUtils. It is protected static, so
        /// derived classes can use it without an instance.
        /// </summary>
        protected static Estado GetEstadoPorNome(string uf)
        {
            return EnumUtils.GetEnumByName<Estado>(uf);
        }

        private void SalvarArquivoXml(string nomeArquivo, XmlNode xml)
        {
            try
            {
                // All four conditions must hold before anything is written. With an empty
                // ServerPath, an empty name or a null node, the call quietly does nothing.
                if (IsGravarLogRequestResponse && !string.IsNullOrEmpty(ServerPath) && !string.IsNullOrEmpty(nomeArquivo) && xml != null)
                {
                    // Files land in ServerPath/NFeLog/<month folder>/nomeArquivo. The month folder
                    // is named with the "MM-yyyy" pattern, so each month gets its own directory.
                    var serverPath = Path.Combine(ServerPath, "NFeLog");
                    if (!Directory.Exists(serverPath))
                    {
                        Directory.CreateDirectory(serverPath);
                    }

                    serverPath = Path.Combine(serverPath, FormaterUtils.FormatDate(DateTime.Now, "MM-yyyy"));
                    if (!Directory.Exists(serverPath))
                    {
                        Directory.CreateDirectory(serverPath);
                    }

                    // StreamWriter(path) replaces any existing file of the same name. Names that
                    // collide (same key, same second) keep only the last write.
                    using (var sw = new StreamWriter(Path.Combine(serverPath, nomeArquivo)))
                    {
                        // Writes the node's OuterXml followed by a line break.
                        sw.WriteLine(xml.OuterXml);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every logging failure is swallowed and only printed to the console, so a disk
                // problem never interrupts or fails the web service call.
                Console.WriteLine(@"Falha ao gravar arquivo '" + nomeArquivo + @"': " + ex.Message);
            }
        }

        private static int GetTimeout(int? timeout)
        {
            // Examples: null → 10000, 0 → 10000, -500 → 10000, 45000 → 45000.
            return timeout == null || timeout <= 0 ? CLIENT_TIME_OUT : timeout.Value;
        }

        #endregion

        public override string ToString()
        {
            // Combines the Description() texts of Estado, Ambiente and PacoteLiberacao with
            // VersaoNFe's enum name, so it describes the configuration rather than any call
            // result.
            return $@"{Estado.Description()} - {Ambiente.Description()} - {VersaoNFe} ({PacoteLiberacao.Description()})";
        }
    }
}
