using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.NFe.Client.Exceptions;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Model.Enums;
using Safe.Domain.Contracts;
using Safe.Domain.Entities.Operacao.NFe;

namespace Veltatec.NFe.Monitor.Integrator
{
    public partial class SafeIntegrator
    {
        /// <summary>
        /// Picks up to five notes of this model that wait for the authority: not issued yet, with
        /// their XML made, or sent without a final answer; voided and cancelled notes are left out.
        /// Ordered by series and number.
        /// </summary>
        private static IList<SafeNotaFiscalPropriaVO> GetNFeProntaAutorizarList(string database, string modelo)
        {
            using (var em = Integrator.CreateEntityManager(database, typeof(SafeEntity)))
            {
                SafeNotaFiscalPropriaVO nfeSafeVO = new SafeNotaFiscalPropriaVO();

                return QueryCommand.Of(em, nfeSafeVO)
                    .Select(ExpressionList.New(() => nfeSafeVO))
                    .Where(DetachedCriteria.New(() => nfeSafeVO.Modelo == modelo,
                                                () => RestrictionExtensions.In(nfeSafeVO.Estado, (int)NFeEstado.NaoEmitida, (int)NFeEstado.Gerado, (int)NFeEstado.Enviada),
                                                () => nfeSafeVO.NFeInutilizada == false,
                                                () => nfeSafeVO.NFeCancelada == false))
                    .OrderBy(OrderBy.NewArray(() => nfeSafeVO.Serie, () => nfeSafeVO.NumeroNF))
                    .Max(5)
                    .ToArray<SafeNotaFiscalPropriaVO>();
            }
        }

        /// <summary>
        /// Sends the note (or recovers an earlier sending) and records the answer on it: state,
        /// status, reason, receipt and, when the authority authorised or denied it, the protocol
        /// and the recipient XML. A network failure leaves the note as it was, to be sent again; an
        /// InvalidOperationException from the client surfaces as a WebException, and an
        /// NFeAbortException becomes an InvalidOperationException, which stops the pass.
        /// </summary>
        private async Task<NFeAutorizacaoResult> AutorizarNFe(string database, SafeNotaFiscalPropriaVO nfeSafe, ISefazServico service, X509Certificate2 certificado)
        {
            try
            {
                var retorno = await AutorizarNFe(service, ToEnviarNFeArgs(nfeSafe), certificado, (NFeEstado)(nfeSafe.Estado ?? 0)).ConfigureAwait(false);

                // A key returned for a contingency note replaces the stored one.
                if (!string.IsNullOrEmpty(retorno.chNFe))
                {
                    nfeSafe.NFeNumero = retorno.chNFe;
                }

                nfeSafe.Estado = (int)retorno.Estado;
                nfeSafe.CodigoStatus = FormaterUtils.FormatInteger(retorno.cStat);
                nfeSafe.Motivo = retorno.Mensagem;
                nfeSafe.NFeRecibo = retorno.nRec ?? nfeSafe.NFeRecibo;

                if (retorno.NFeProcXml != null)
                {
                    nfeSafe.NFeProtocolo = retorno.nProt;
                    nfeSafe.NFeXMLDestinatario = retorno.NFeProcXml.OuterXml;
                    nfeSafe.NFeDenegada = retorno.Estado == NFeEstado.Denegada;
                }
                else if (retorno.Estado == NFeEstado.Cancelada)
                {
                    nfeSafe.NFeProtocolo = retorno.nProt;
                    nfeSafe.NFeProtocoloCancelamento = retorno.nProtEventoNFeCancelamento;
                    nfeSafe.NFeXMLCancelamento = retorno.ProcEventoNFeCancelamentoXml?.OuterXml;
                    nfeSafe.NFeCancelada = true;
                    nfeSafe.Cancelada = true;
                }

                Save(database, nfeSafe, () => nfeSafe.NFeNumero, () => nfeSafe.Estado, () => nfeSafe.CodigoStatus, () => nfeSafe.Motivo,
                    () => nfeSafe.NFeRecibo, () => nfeSafe.NFeProtocolo, () => nfeSafe.NFeXMLDestinatario, () => nfeSafe.NFeDenegada,
                    () => nfeSafe.NFeProtocoloCancelamento, () => nfeSafe.NFeXMLCancelamento, () => nfeSafe.NFeCancelada, () => nfeSafe.Cancelada);

                return retorno;
            }
            catch (WebException)
            {
                throw;
            }
            catch (System.InvalidOperationException ex)
            {
                throw new WebException(ex.Message);
            }
            catch (NFeAbortException ex)
            {
                throw new System.InvalidOperationException(ex.Message);
            }
        }
    }
}
