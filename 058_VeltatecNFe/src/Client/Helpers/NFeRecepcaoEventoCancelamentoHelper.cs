/*
 * Cancels an NF-e through extension overloads on ISefazServico that all lead to one async method;
 * overloads without xJust pass null, and the synchronous one runs the async version through
 * TaskUtils.Run. The note's situation is queried first. A note that is already cancelled is
 * reported from its stored event, while an authorized one gets a cancellation event sent and, when
 * that event is registered and linked, a second query confirms the cancellation. Every confirmed
 * cancellation is turned into a result by HomologarCancelamentoNFe, using GetProcEventoNFe to pick
 * the event from a query reply. Other situations return the query status, set to 217 unless the
 * note is voided.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Veltatec.Base.Utils;
using Veltatec.NFe.Client.Exceptions;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Util.Utils;

namespace Veltatec.NFe.Client.Helpers
{
    public static class NFeRecepcaoEventoCancelamentoHelper
    {
        public static NFeRecepcaoEventoCancelamentoResult CancelarNFe(
            this ISefazServico service, string nProt, string chNFe, string cnpj,
            X509Certificate2 certificado, int? timeout = null)
        {
            return CancelarNFe(service, nProt, chNFe, null, cnpj, certificado, timeout);
        }

        public static NFeRecepcaoEventoCancelamentoResult CancelarNFe(
            this ISefazServico service, string nProt, string chNFe, string xJust, string cnpj,
            X509Certificate2 certificado, int? timeout = null)
        {
            return TaskUtils.Run(() => CancelarNFeAsync(service, nProt, chNFe, xJust, cnpj, certificado, timeout));
        }

        public static Task<NFeRecepcaoEventoCancelamentoResult> CancelarNFeAsync(
            this ISefazServico service, string nProt, string chNFe, string cnpj,
            X509Certificate2 certificado, int? timeout = null, CancellationToken cancellationToken = default)
        {
            return CancelarNFeAsync(service, nProt, chNFe, null, cnpj, certificado, timeout, cancellationToken);
        }

        public static async Task<NFeRecepcaoEventoCancelamentoResult> CancelarNFeAsync(
            this ISefazServico service, string nProt, string chNFe, string xJust, string cnpj,
            X509Certificate2 certificado, int? timeout = null, CancellationToken cancellationToken = default)
        {
            // Status 656 from the initial query aborts with NFeAbortException instead of producing
            // a result.
            var consResult = (await service.NFeConsultaProtocoloAsync(chNFe, certificado, timeout, cancellationToken).ConfigureAwait(false)).RetornoServico;
            if (consResult.cStat == 656)
            {
                throw new NFeAbortException(string.Format("{0} - {1} - {2}", consResult.dhRecbto, consResult.cStat, consResult.xMotivo));
            }

            // An already cancelled note is not cancelled again. Its date comes from the chosen
            // event's dhRegEvento, then the query's dhRecbto, then the local clock.
            if (NFeStatusHelper.IsCancelada(consResult.cStat))
            {
                var procEventoNFe = GetProcEventoNFe(consResult);
                DateTime dataHora = GetDhRegEvento(consResult) ?? DateTime.Now;
                return HomologarCancelamentoNFe(consResult.cStat, consResult.xMotivo, dataHora, procEventoNFe);
            }

            // This result is the fallback for every path that does not end in a confirmed
            // cancellation. chNFe is filled only when the status is 613, parsed out of xMotivo.
            var result = new NFeRecepcaoEventoCancelamentoResult
            {
                cStat = consResult.cStat,
                xMotivo = consResult.xMotivo,
                Mensagem = string.Format("{0} - {1} - {2}", DateTime.Now, consResult.cStat, consResult.xMotivo),
                chNFe = GetChaveFromMotivo(consResult.cStat, consResult.xMotivo)
            };

            if (NFeStatusHelper.IsAutorizada(consResult.cStat))
            {
                // An nProt passed by the caller takes priority over the authorization protocol
                // returned by the query.
                nProt = nProt ?? consResult.protNFe?.infProt?.nProt;

                // A null or empty justification defaults to "Erro no lancamento dos produtos", and
                // the text is upper-cased either way.
                xJust = (string.IsNullOrEmpty(xJust) ? "Erro no lancamento dos produtos" : xJust).ToUpper();

                string serie = chNFe.GetSerieFromChave();
                string numero = chNFe.GetNumeroFromChave();
                // The lot id concatenates the series with the number left-padded with zeros to
                // nine digits. For example, series "1" and number "123" give "1" + "000000123",
                // which is 1000000123.
                long idLote = Convert.ToInt64(serie + numero.PadLeftZero(9));
                var retEvento = (await service.NFeRecepcaoEventoCancelamentoAsync(
                    nProt, xJust, cnpj, chNFe, 1, idLote, certificado, timeout, cancellationToken).ConfigureAwait(false)).RetornoServico;

                result.cStat = retEvento.cStat;
                result.xMotivo = retEvento.xMotivo;
                result.Mensagem = string.Format("{0} - {1} - {2}", DateTime.Now, retEvento.cStat, retEvento.xMotivo);
                if (retEvento.cStat == 128) // Lote de Evento Processado
                {
                    // 135 - Evento registrado e vinculado a NF-e
                    // 136 - Evento registrado, mas não vinculado a NF-e
                    // 155 - Cancelamento homologado fora de prazo
                    var infEvento = retEvento.retEvento?.FirstOrDefault()?.infEvento;

                    // With status 128 but no event info, the result keeps the lot-level 128 status
                    // and message.
                    if (infEvento == null)
                    {
                        return result;
                    }

                    // dhRegEvento is parsed with the pt-BR culture and reused as the cancellation
                    // date if the follow-up query confirms the cancellation.
                    DateTime dataHora = infEvento.dhRegEvento.ToDateTime(CultureUtils.PT_BR);

                    result.cStat = infEvento.cStat;
                    result.xMotivo = infEvento.xMotivo;
                    result.Mensagem = string.Format("{0} - {1} - {2}", dataHora, infEvento.cStat, infEvento.xMotivo);

                    // Only a registered-and-linked event triggers the second query. Any other
                    // event status returns with the event's own status and message.
                    if (NFeStatusHelper.IsEventoRegistradoVinculadoNFe(infEvento.cStat))
                    {
                        consResult = (await service.NFeConsultaProtocoloAsync(chNFe, certificado, timeout, cancellationToken).ConfigureAwait(false)).RetornoServico;

                        if (NFeStatusHelper.IsCancelada(consResult.cStat))
                        {
                            var procEventoNFe = GetProcEventoNFe(consResult);
                            return HomologarCancelamentoNFe(consResult.cStat, consResult.xMotivo, dataHora, procEventoNFe);
                        }

                        // If the note is still not reported as cancelled, the result switches to
                        // the second query's status and message, plus the key parsed for status
                        // 613.
                        result.cStat = consResult.cStat;
                        result.xMotivo = consResult.xMotivo;
                        result.Mensagem = string.Format("{0} - {1} - {2}", DateTime.Now, consResult.cStat, consResult.xMotivo);
                        result.chNFe = GetChaveFromMotivo(consResult.cStat, consResult.xMotivo);
                    }
                }

                return result;
            }

            // A note that is neither authorized nor cancelled reports 217 unless its status is a
            // voided one. xMotivo and Mensagem keep the original query text either way.
            if (!NFeStatusHelper.IsInutilizada(consResult.cStat) && consResult.cStat != 217)
            {
                result.cStat = 217;
            }

            return result;
        }

        /// <summary>
        /// When the event's retEvento info exists, nProt and the serialized event XML are taken
        /// from it. Otherwise the XML stays null and nProt becomes fifteen '9' characters.
        /// </summary>
        private static NFeRecepcaoEventoCancelamentoResult HomologarCancelamentoNFe(int cStat, string xMotivo, DateTime dataHora, Model.Servicos.Consulta.ProcEventoNFe procEventoNFe)
        {
            string nProt = null;
            XmlDocument procEventoNFeCancelamentoXml = null;

            if (procEventoNFe?.retEvento?.infEvento != null)
            {
                nProt = procEventoNFe.retEvento.infEvento.nProt;
                procEventoNFeCancelamentoXml = SerializerUtils.XmlSerialize(procEventoNFe, false, true);
            }

            nProt = nProt ?? StringUtils.Replicate("9", 15);

            return new NFeRecepcaoEventoCancelamentoResult
            {
                cStat = cStat,
                xMotivo = xMotivo,
                nProt = nProt,
                ProcEventoNFeCancelamentoXml = procEventoNFeCancelamentoXml,
                Mensagem = string.Format("{0} - {1} - {2}", dataHora, cStat, xMotivo)
            };
        }

        private static Model.Servicos.Consulta.ProcEventoNFe GetProcEventoNFe(Model.Servicos.Consulta.RetConsSitNFe retConsSitNFe)
        {
            if (retConsSitNFe.procEventoNFe?.Length > 0)
            {
                // Prefers the event with tpEvento 110111, else the first event. A null or empty
                // array yields null.
                return retConsSitNFe.procEventoNFe.FirstOrDefault(p => p.evento?.infEvento?.tpEvento == 110111) ?? retConsSitNFe.procEventoNFe.FirstOrDefault();
            }
            return null;
        }

        private static DateTime? GetDhRegEvento(Model.Servicos.Consulta.RetConsSitNFe retConsSitNFe)
        {
            var procEventoNFe = GetProcEventoNFe(retConsSitNFe);
            return procEventoNFe?.retEvento?.infEvento?.dhRegEvento.ToDateTime(CultureUtils.PT_BR)
                ?? retConsSitNFe.dhRecbto;
        }

        /// <summary>
        /// Only status 613 yields a key, taken from the message by the string extension of the same
        /// name; every other status gives null.
        /// </summary>
        internal static string GetChaveFromMotivo(int pcStat, string pxMotivo)
        {
            return pcStat == 613 ? pxMotivo.GetChaveFromMotivo() : null;
        }
    }
}
