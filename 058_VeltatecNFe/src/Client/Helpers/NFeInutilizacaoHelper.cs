/*
 * Requests the voiding of an NF-e number or range through extension overloads on ISefazServico
 * that all lead to one async method. Single-number overloads pass the number as both start and
 * end, overloads without xJust pass null, and the synchronous ones run the async version through
 * TaskUtils.Run. Before voiding, an optional delegate may supply an access key whose situation is
 * queried; an authorized, denied or cancelled note stops the process and reports that situation
 * instead. Otherwise the voiding request is sent and its reply is mapped onto
 * NFeInutilizacaoResult, with a ProcInutNFe XML built on success.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Veltatec.Base.Utils;
using Veltatec.NFe.Client.Exceptions;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Model.InfNFe.Identificacao;
using Veltatec.NFe.Model.Servicos.Inutilizacao;
using Veltatec.NFe.Util.Utils;

namespace Veltatec.NFe.Client.Helpers
{
    public static class NFeInutilizacaoHelper
    {
        public static NFeInutilizacaoResult InutilizarNFe(
            this ISefazServico service, string serie, int nNF, string cnpj,
            X509Certificate2 certificado, string modelo, Func<string> obterChaveAntesExecutaServico = null)
        {
            return InutilizarNFe(service, serie, nNF, cnpj, null, certificado, modelo, obterChaveAntesExecutaServico);
        }

        /// <summary>
        /// Solicita a inutilização de números de NF-e referentes a falhas ocorridas na geração das NF-e,
        /// ou na impossibilidade de uso dos respectivos números de NF-e.
        /// </summary>
        /// <param name="serie">Série da NF-e.</param>
        /// <param name="modelo">Modelo da NF-e; 55-NF-e; 65-NFC-e.</param>
        /// <param name="nNF">Número da NF-e.</param>
        /// <param name="cnpj">Número da inscrição do Emitente.</param>
        /// <param name="xJust">Oferece à Receita Federal informações referentes a inutilização. Ex: Justificativa da inutilização da faixa informada.</param>
        /// <param name="certificado">Certificado digital A1 necessário para autenticação do Web Service</param>
        /// <param name="obterChaveAntesExecutaServico">Delegate chamado antes da inutilização para obter a chave de acesso a ser consultada.</param>
        public static NFeInutilizacaoResult InutilizarNFe(this ISefazServico service, string serie, int nNF, string cnpj, string xJust,
            X509Certificate2 certificado, string modelo, Func<string> obterChaveAntesExecutaServico = null)
        {
            return InutilizarNFe(service, serie, nNF, nNF, cnpj, xJust, certificado, modelo, obterChaveAntesExecutaServico);
        }

        public static NFeInutilizacaoResult InutilizarNFe(this ISefazServico service, string serie, int nNFIni, int nNFFin, string cnpj, string xJust,
            X509Certificate2 certificado, string modelo, Func<string> obterChaveAntesExecutaServico = null)
        {
            // Delegates to the async range overload without passing a cancellation token, so the
            // default token applies.
            return TaskUtils.Run(() => InutilizarNFeAsync(service, serie, nNFIni, nNFFin, cnpj, xJust,
                certificado, modelo, obterChaveAntesExecutaServico));
        }

        public static Task<NFeInutilizacaoResult> InutilizarNFeAsync(
            this ISefazServico service, string serie, int nNF, string cnpj,
            X509Certificate2 certificado, string modelo, Func<string> obterChaveAntesExecutaServico = null,
            CancellationToken cancellationToken = default)
        {
            return InutilizarNFeAsync(service, serie, nNF, cnpj, null, certificado, modelo, obterChaveAntesExecutaServico, cancellationToken);
        }

        public static Task<NFeInutilizacaoResult> InutilizarNFeAsync(
            this ISefazServico service, string serie, int nNF, string cnpj, string xJust,
            X509Certificate2 certificado, string modelo, Func<string> obterChaveAntesExecutaServico = null,
            CancellationToken cancellationToken = default)
        {
            return InutilizarNFeAsync(service, serie, nNF, nNF, cnpj, xJust,
                certificado, modelo, obterChaveAntesExecutaServico, cancellationToken);
        }

        public static async Task<NFeInutilizacaoResult> InutilizarNFeAsync(this ISefazServico service, string serie, int nNFIni, int nNFFin, string cnpj, string xJust,
            X509Certificate2 certificado, string modelo, Func<string> obterChaveAntesExecutaServico = null,
            CancellationToken cancellationToken = default)
        {
            var result = new NFeInutilizacaoResult();

            // The pre-check runs only when a delegate is given and it returns a non-empty key;
            // otherwise the voiding request is sent directly.
            if (obterChaveAntesExecutaServico != null)
            {
                string chNFe = obterChaveAntesExecutaServico();
                if (!string.IsNullOrEmpty(chNFe))
                {
                    while (true)
                    {
                        // Each pass queries the current key. The reply's dhRecbto feeds the
                        // message, falling back to the local clock when it is absent.
                        var consResult = service.NFeConsultaProtocolo(chNFe, certificado).RetornoServico;
                        DateTime dataHora = consResult.dhRecbto ?? DateTime.Now;

                        // A note that is already authorized, denied or cancelled must not have its
                        // number voided. The method returns the query status, the authorization
                        // protocol and, when events exist, the protocol of the event with tpEvento
                        // 110111, or else of the first event.
                        if (NFeStatusHelper.IsAutorizada(consResult.cStat) || NFeStatusHelper.IsDenegada(consResult.cStat) || NFeStatusHelper.IsCancelada(consResult.cStat))
                        {
                            result.cStat = consResult.cStat;
                            result.xMotivo = consResult.xMotivo;
                            result.Mensagem = string.Format("{0} - {1} - {2}", dataHora, consResult.cStat, consResult.xMotivo);
                            result.nProt = consResult.protNFe?.infProt?.nProt;
                            result.nProtEventoNFeCancelamento = (consResult.procEventoNFe?.FirstOrDefault(p => p.evento?.infEvento?.tpEvento == 110111) ?? consResult.procEventoNFe?.FirstOrDefault())?.retEvento?.infEvento?.nProt;
                            return result;
                        }

                        // A key whose emission type is ContingenciaOffLine is converted by
                        // GerarChaveAcessoNFeEmissaoNormal and queried again on the next pass. Any
                        // other emission type ends the pre-check and continues to the voiding
                        // request.
                        if (chNFe.GetTipoEmissaoFromChave() == TipoEmissao.ContingenciaOffLine)
                        {
                            chNFe = chNFe.GerarChaveAcessoNFeEmissaoNormal();
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            // A null or empty justification defaults to "Sequencia fora de faixa". Either way the
            // text is upper-cased before sending.
            xJust = (string.IsNullOrEmpty(xJust) ? "Sequencia fora de faixa" : xJust).ToUpper();
            var inutilizacaoNFeResult = await service.NFeInutilizacaoAsync(
                cnpj, modelo, serie, nNFIni, nNFFin, xJust, certificado, timeout:null, cancellationToken).ConfigureAwait(false);
            var retInutNFe = inutilizacaoNFeResult.RetornoServico;
            var infInut = retInutNFe.infInut;

            // Status 656 is raised as NFeAbortException carrying the "dhRecbto - cStat - xMotivo"
            // message, instead of being returned in the result.
            if (infInut.cStat == 656)
            {
                throw new NFeAbortException(string.Format("{0} - {1} - {2}", infInut.dhRecbto, infInut.cStat, infInut.xMotivo));
            }

            // For every other status, cStat, xMotivo and the formatted message come straight from
            // infInut. For example, a reply with cStat 206 yields Mensagem "<dhRecbto> - 206 -
            // <xMotivo>" and no protocol.
            result.cStat = infInut.cStat;
            result.xMotivo = infInut.xMotivo;
            result.Mensagem = string.Format("{0} - {1} - {2}", infInut.dhRecbto, infInut.cStat, infInut.xMotivo);

            // A Numeração foi Inutilizada com Sucesso, gerar ProcInutNFe
            if (infInut.cStat == 102)
            {
                // Pairs the request and response, each parsed back from the XML the service call
                // captured. The pair is serialized into ProcInutNFe alongside the protocol number.
                var procInutNFe = new ProcInutNFe
                {
                    versao = retInutNFe.versao,
                    inutNFe = SerializerUtils.XmlDeserialize<InutNFe>(inutilizacaoNFeResult.XmlRequest.OuterXml),
                    retInutNFe = SerializerUtils.XmlDeserialize<RetInutNFe>(inutilizacaoNFeResult.XmlResponse.OuterXml)
                };

                var procInutNFeXml = SerializerUtils.XmlSerialize(procInutNFe, false, true);

                result.nProtInutNFe = infInut.nProt;
                result.ProcInutNFe = procInutNFeXml;

                return result;
            }
            else if (infInut.cStat == 206)
            {
                //206 - Numero já inutilizado no sistema
            }
            else if (infInut.cStat == 563)
            {
                // Extrair NProt do Motivo.
                result.nProtInutNFe = infInut.xMotivo.GetNumeroProtocoloFromMotivo();
            }

            // Reached for every status except 102. Status 206 leaves the protocol unset, 563 has
            // it extracted from xMotivo, and any other status carries only the copied status and
            // message.
            return result;
        }
    }
}
