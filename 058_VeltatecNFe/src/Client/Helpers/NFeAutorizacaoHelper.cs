/*
 * Submits an NF-e to the SEFAZ service and turns every reply into an NFeAutorizacaoResult, or an
 * NFeAbortException for the codes that must stop processing. AutorizarNFeAsync sends the document
 * and branches on the send status. It polls a receipt through ConsultarReciboNFeAsync, reads the
 * protocol returned inline, or falls to RecuperarAutorizacaoNFeAsync when a duplicate is reported.
 * RecuperarAutorizacaoNFeAsync queries the protocol by access key and may call AutorizarNFeAsync
 * again, so the two methods can alternate. Every branch ends in GetEnvioNFeResult or in the small
 * builders below, which set Estado, the receipt and protocol numbers and a "date - cStat -
 * xMotivo" message.
 */
using Veltatec.Base.Utils;
using Veltatec.NFe.Client.Exceptions;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Business.BusinessArgs;
using Veltatec.NFe.Model;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Model.InfNFe.Identificacao;
using Veltatec.NFe.Model.InfProt;
using Veltatec.NFe.Model.Servicos;
using Veltatec.NFe.Model.Servicos.Consulta;
using Veltatec.NFe.Model.Servicos.Recepcao;
using Veltatec.NFe.Model.Servicos.Recepcao.Retorno;
using Veltatec.NFe.Util.Utils;
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using NFeUtils = Veltatec.NFe.Util.Utils.NFeUtils;

namespace Veltatec.NFe.Client.Helpers
{
    public static class NFeAutorizacaoHelper
    {
        /// <summary>
        /// Blocking wrapper: runs the async flow through TaskUtils.Run and passes no cancellation
        /// token, so the polling delays cannot be cancelled from here.
        /// </summary>
        public static NFeAutorizacaoResult AutorizarNFe(this ISefazServico service, EnviarNFeArgs args, X509Certificate2 certificado, int? timeout = null)
        {
            return TaskUtils.Run(() => AutorizarNFeAsync(service, args, certificado, timeout));
        }

        /// <summary>
        /// Reads the key, XML and model from args, which it may also change: NumeroRecibo is filled
        /// in from the SEFAZ reason text on the duplicate paths before recovery.
        /// </summary>
        public static async Task<NFeAutorizacaoResult> AutorizarNFeAsync(this ISefazServico service, EnviarNFeArgs args, X509Certificate2 certificado, int? timeout = null, CancellationToken cancellationToken = default)
        {
            RetConsReciNFe _retConsReciNFe;

            // The batch id is the series text followed by the number after PadLeftZero(9), read as
            // a long; for example, series 1 and number 123 padded to 000000123 give lote
            // 1000000123.
            long idLote = ConvertibleUtils.ToLong(args.Serie + args.Numero.PadLeftZero(9));
            string xml = args.XmlNFe;
            string modelo = args.Modelo;
            string chNFe = args.Chave;

            // Synchronous mode is requested, yet the switch below still handles a reply that only
            // carries a receipt number (103), which then has to be polled.
            IRetEnviNFe retEnviNFe = (await service.NFeAutorizacaoAsync(idLote, IndicadorSincronizacao.Sincrono, xml, modelo, certificado, timeout, cancellationToken).ConfigureAwait(false)).RetornoServico;

            ProtNFe protNFe;
            switch (retEnviNFe.cStat)
            {
                case 103:
                    // The receipt number is taken first from infRec of a RetEnviNFe, and only when
                    // that is empty from a reply that is a RetConsReciNFe; with neither, the send
                    // is rejected with the send status.
                    string nRec = null;

                    RetEnviNFe _retEnviNFe = retEnviNFe as RetEnviNFe;
                    if (_retEnviNFe != null)
                        nRec = _retEnviNFe.infRec?.nRec;
                    if (string.IsNullOrEmpty(nRec) && (_retConsReciNFe = retEnviNFe as RetConsReciNFe) != null)
                    {
                        nRec = _retConsReciNFe.nRec;
                    }

                    if (string.IsNullOrEmpty(nRec))
                    {
                        return RejeitarEnvioNFe(chNFe, xml, retEnviNFe.dhRecbto, retEnviNFe.cStat, retEnviNFe.xMotivo);
                    }

                    // Polls the receipt (at most three queries, three seconds apart), so this call
                    // can take nine seconds or more before the checks below run.
                    RetConsReciNFe retConsReciNFe = await ConsultarReciboNFeAsync(service, nRec, modelo, certificado, timeout, cancellationToken).ConfigureAwait(false);
                    // Still in processing after the last poll: the result is Enviada and carries
                    // nRec and chNFe, so the caller can query the receipt again later instead of
                    // treating the note as failed.
                    if (retConsReciNFe.cStat == 105)
                    {
                        return new NFeAutorizacaoResult
                        {
                            cStat = retConsReciNFe.cStat,
                            xMotivo = retConsReciNFe.xMotivo,
                            Mensagem = $"{retConsReciNFe.dhRecbto} - {retConsReciNFe.cStat} - {retConsReciNFe.xMotivo}",
                            nRec = nRec,
                            chNFe = chNFe,
                            Estado = NFeEstado.Enviada
                        };
                    }

                    // Only 104 from the receipt query means a protocol should be present; any
                    // other status, and a 104 without infProt, is rejected with the receipt
                    // query's own date and reason.
                    if (retConsReciNFe.cStat != 104)
                    {
                        return RejeitarEnvioNFe(chNFe, xml, retConsReciNFe.dhRecbto, retConsReciNFe.cStat, retConsReciNFe.xMotivo);
                    }

                    protNFe = retConsReciNFe.protNFe?.FirstOrDefault();
                    if (!PossuiInfProt(protNFe))
                    {
                        return RejeitarEnvioNFe(chNFe, xml, retConsReciNFe.dhRecbto, retConsReciNFe.cStat, retConsReciNFe.xMotivo);
                    }

                    // The date passed is the send reply's dhRecbto; GetEnvioNFeResult uses it only
                    // if it ends in a rejection.
                    return GetEnvioNFeResult(service, nRec, chNFe, xml, retEnviNFe.dhRecbto, protNFe);

                case 104:
                    // Synchronous reply: the protocol comes inside the send response itself, and
                    // only its first entry is read.
                    protNFe = retEnviNFe.protNFe?.FirstOrDefault();
                    if (!PossuiInfProt(protNFe))
                    {
                        return RejeitarEnvioNFe(chNFe, xml, retEnviNFe.dhRecbto, retEnviNFe.cStat, retEnviNFe.xMotivo);
                    }

                    // Se a Sefaz retornou "NF-e Duplicada" (204), o protocolo que ela devolveu pode não ser o da NF-e que tentamos enviar,
                    // e sim o protocolo da NF-e que já foi protocolada anteriormente. Ao chamar o RecuperarAutorizacaoNFeAsync, ela
                    // retornará o protocolo correto dessa NF-e.
                    if (protNFe?.infProt?.cStat == 204)
                    {
                        // A receipt number the caller already supplied is kept; otherwise it is
                        // parsed from the protocol's reason text so the recovery path can query
                        // the receipt if the key query returns 217 or 999.
                        if (string.IsNullOrEmpty(args.NumeroRecibo))
                        {
                            args.NumeroRecibo = protNFe.infProt.xMotivo.GetNumeroReciboFromMotivo();
                        }
                        // Recovery queries the protocol by access key, so the result describes the
                        // NF-e with that key rather than the duplicate protocol returned here.
                        return await RecuperarAutorizacaoNFeAsync(service, args, certificado, timeout, cancellationToken).ConfigureAwait(false);
                    }

                    return GetEnvioNFeResult(service, null, chNFe, xml, retEnviNFe.dhRecbto, protNFe);

                // Duplicate reported at batch level rather than in a protocol: handled the same
                // way, with the receipt number parsed from the reply's own xMotivo.
                case 204:
                    if (string.IsNullOrEmpty(args.NumeroRecibo))
                    {
                        args.NumeroRecibo = retEnviNFe.xMotivo.GetNumeroReciboFromMotivo();
                    }
                    return await RecuperarAutorizacaoNFeAsync(service, args, certificado, timeout, cancellationToken).ConfigureAwait(false);

                default:
                    // Any other send status goes through RejeitarEnvioNFe, which may throw instead
                    // of returning.
                    return RejeitarEnvioNFe(chNFe, xml, retEnviNFe.dhRecbto, retEnviNFe.cStat, retEnviNFe.xMotivo);
            }
        }

        /// <summary>
        /// Recovers the final state of an already-sent NF-e from a protocol query by access key,
        /// without sending it again unless the key is unknown and no receipt number is available.
        /// </summary>
        public static async Task<NFeAutorizacaoResult> RecuperarAutorizacaoNFeAsync(this ISefazServico service, EnviarNFeArgs args, X509Certificate2 certificado, int? timeout = null, CancellationToken cancellationToken = default)
        {
            string chNFe = args.Chave;
            // The key is the only input the query needs, so its absence is an argument error
            // rather than a rejection result.
            if (string.IsNullOrEmpty(chNFe))
            {
                throw new ArgumentException($"Chave de acesso da NF-e (args.Chave) deve ser informada para recuperar o protocolo da NF-e.");
            }

            RetConsSitNFe retConsSitNFe = (await service.NFeConsultaProtocoloAsync(chNFe, certificado, timeout, cancellationToken).ConfigureAwait(false)).RetornoServico;
            string xml = args.XmlNFe;

            // The other-issuer check runs before the XML check, so a protocol for a different key
            // yields the 999 result even when args.XmlNFe is null.
            if (NFeStatusHelper.IsAutorizada(retConsSitNFe.cStat))
            {
                if (IsProtocoloDeOutroEmitente(retConsSitNFe.protNFe, chNFe))
                {
                    return RejeitarEnvioNFeErroNaoCatalogado();
                }

                ValidarXmlNFe(xml);

                DateTime? dhEmi = NFeUtils.GetDataHoraEmissaoFromXml(xml);
                // The emission date/time is read from the NF-e XML; a receipt date on an earlier
                // calendar day rejects the note with 212 instead of authorizing it.
                if (IsDataRecebimentoMenorQueEmissao(retConsSitNFe.protNFe?.infProt?.dhRecbto, dhEmi))
                {
                    return RejeitarEnvioNFeDataEmissaoPosteriorDataRecebimento(dhEmi.Value, retConsSitNFe.protNFe.infProt.dhRecbto);
                }

                return AutorizarUsoNFe(service, xml, retConsSitNFe.protNFe);
            }
            else if (NFeStatusHelper.IsCancelada(retConsSitNFe.cStat))
            {
                // Cancellation needs no XML: the result is built from the query reply and its
                // event list.
                return HomologarCancelamentoNFe(retConsSitNFe);
            }
            else if (NFeStatusHelper.IsDenegada(retConsSitNFe.cStat))
            {
                // Denial, like authorization, builds the processed XML, so the NF-e XML must be
                // present here too.
                ValidarXmlNFe(xml);
                return DenegarUsoNFe(service, xml, retConsSitNFe.protNFe);
            }
            else if (CollectionUtils.In(retConsSitNFe.cStat, 217, 999))
            {
                // On 217 or 999 from the key query: without a stored receipt number the NF-e is
                // sent again through AutorizarNFeAsync; with one, the receipt is polled instead.
                string nRec = args.NumeroRecibo;
                if (string.IsNullOrEmpty(nRec))
                {
                    return await AutorizarNFeAsync(service, args, certificado, timeout, cancellationToken).ConfigureAwait(false);
                }

                string modelo = args.Modelo;
                RetConsReciNFe retConsReciNFe = await ConsultarReciboNFeAsync(service, nRec, modelo, certificado, timeout, cancellationToken).ConfigureAwait(false);

                ProtNFe protNFe = retConsReciNFe.protNFe?.FirstOrDefault();
                infProt infProt = protNFe?.infProt;
                // A receipt reply without a protocol is rejected with the receipt status, for
                // example a poll that still answers 105 after its three tries.
                if (infProt == null)
                {
                    return RejeitarEnvioNFe(chNFe, xml, retConsReciNFe.dhRecbto, retConsReciNFe.cStat, retConsReciNFe.xMotivo);
                }

                return GetEnvioNFeResult(service, nRec, chNFe, xml, retConsReciNFe.dhRecbto, protNFe);
            }
            else
            {
                // Every other query status is passed to RejeitarEnvioNFe with the query's date and
                // reason.
                return RejeitarEnvioNFe(chNFe, xml, retConsSitNFe.dhRecbto, retConsSitNFe.cStat, retConsSitNFe.xMotivo);
            }
        }

        /// <summary>
        /// Maps one protocol to a result by its infProt.cStat; dhRecbto is used only for the final
        /// rejection, since the other branches take their dates from infProt. The caller must
        /// ensure protNFe.infProt is not null, as PossuiInfProt does before each call.
        /// </summary>
        private static NFeAutorizacaoResult GetEnvioNFeResult(ISefazServico service, string nRec, string chNFe, string xml, DateTime dhRecbto, ProtNFe protNFe)
        {
            infProt infProt = protNFe.infProt;

            if (NFeStatusHelper.IsAutorizada(infProt.cStat))
            {
                // A protocol whose chNFe differs from the key that was sent is not accepted as
                // this note's authorization and becomes the 999 result.
                if (IsProtocoloDeOutroEmitente(protNFe, chNFe))
                {
                    return RejeitarEnvioNFeErroNaoCatalogado();
                }

                DateTime? dhEmi = NFeUtils.GetDataHoraEmissaoFromXml(xml);
                if (IsDataRecebimentoMenorQueEmissao(protNFe.infProt?.dhRecbto, dhEmi))
                {
                    return RejeitarEnvioNFeDataEmissaoPosteriorDataRecebimento(dhEmi.Value, protNFe.infProt.dhRecbto);
                }

                return AutorizarUsoNFe(service, nRec, xml, protNFe);
            }
            else if (NFeStatusHelper.IsCancelada(infProt.cStat))
            {
                return HomologarCancelamentoNFe(protNFe);
            }
            else if (NFeStatusHelper.IsDenegada(infProt.cStat))
            {
                return DenegarUsoNFe(service, nRec, xml, protNFe);
            }
            else
            {
                // Not authorized, cancelled or denied: the protocol's own cStat and reason decide
                // the rejection state or exception.
                return RejeitarEnvioNFe(chNFe, xml, dhRecbto, infProt.cStat, infProt.xMotivo);
            }
        }

        /// <summary>
        /// Polls the receipt until the status is no longer 105 or three queries have been made; a
        /// null reply is treated as 105 and retried.
        /// </summary>
        private async static Task<RetConsReciNFe> ConsultarReciboNFeAsync(ISefazServico service, string nRec, string modelo, X509Certificate2 certificado, int? timeout, CancellationToken cancellationToken)
        {
            int tentativa = 0;
            RetConsReciNFe retConsReciNFe;

            do
            {
                // Waits before every query, including the first, so a receipt is never queried
                // right after it is issued; cancelling the token ends the wait with an exception
                // from Task.Delay.
                await Task.Delay(TimeSpan.FromSeconds(3), cancellationToken).ConfigureAwait(false);

                retConsReciNFe = (await service.NFeRetAutorizacaoAsync(nRec, modelo, certificado, timeout, cancellationToken).ConfigureAwait(false)).RetornoServico;
                tentativa++;
            } while (((retConsReciNFe?.cStat ?? 105) == 105) && tentativa < 3);

            return retConsReciNFe;
        }

        /// <summary>
        /// Builds a Cancelada result from a protocol query reply; the message uses the query's
        /// date, while dhRecbto and nProt come from the protocol when it is present.
        /// </summary>
        private static NFeAutorizacaoResult HomologarCancelamentoNFe(RetConsSitNFe retConsSitNFe)
        {
            NFeAutorizacaoResult nfeResult = new NFeAutorizacaoResult
            {
                cStat = retConsSitNFe.cStat,
                xMotivo = retConsSitNFe.xMotivo,
                Mensagem = $"{retConsSitNFe.dhRecbto} - {retConsSitNFe.cStat} - {retConsSitNFe.xMotivo}",
                Estado = NFeEstado.Cancelada
            };
            if (retConsSitNFe.protNFe != null)
            {
                infProt infProt = retConsSitNFe.protNFe.infProt;
                // No receipt number exists on this path, so the Replicate("9", 15) value fills
                // nRec, as in the other protocol-only builders.
                nfeResult.nRec = StringUtils.Replicate("9", 15);
                nfeResult.nProt = infProt.nProt;
                nfeResult.dhRecbto = infProt.dhRecbto;
            }
            // The cancellation event is read, else the first event. Its retEvento.infEvento must be present.
            if ((retConsSitNFe.procEventoNFe?.Length ?? 0) != 0)
            {
                ProcEventoNFe procEventoNFe = retConsSitNFe.procEventoNFe.FirstOrDefault(p => p.evento?.infEvento?.tpEvento == 110111) ?? retConsSitNFe.procEventoNFe[0];
                nfeResult.nProtEventoNFeCancelamento = procEventoNFe.retEvento.infEvento.nProt;
                // The chosen event is stored as serialized XML next to its protocol number, so the
                // caller can keep the cancellation event with the NF-e.
                nfeResult.ProcEventoNFeCancelamentoXml = SerializerUtils.XmlSerialize(procEventoNFe, false, true);
            }
            return nfeResult;
        }

        /// <summary>
        /// Builds a Cancelada result from a protocol alone, so no cancellation event number or XML
        /// is filled in.
        /// </summary>
        private static NFeAutorizacaoResult HomologarCancelamentoNFe(ProtNFe protNFe)
        {
            infProt infProt = protNFe.infProt;
            return new NFeAutorizacaoResult
            {
                cStat = infProt.cStat,
                xMotivo = infProt.xMotivo,
                nRec = StringUtils.Replicate("9", 15),
                nProt = infProt.nProt,
                Estado = NFeEstado.Cancelada,
                Mensagem = $"{infProt.dhRecbto} - {infProt.cStat} - {infProt.xMotivo}",
                dhRecbto = infProt.dhRecbto
            };
        }

        /// <summary>
        /// Maps a SEFAZ status to a rejection result or throws. The checks run in order and the
        /// first match wins, so the abort codes at the top take precedence over the NFeStatusHelper
        /// checks further down. A code matched by no branch ends as ErroAutorizacao.
        /// </summary>
        private static NFeAutorizacaoResult RejeitarEnvioNFe(string chNFe, string nfeXml, DateTime? dataHora, int cStat, string xMotivo)
        {
            // 207, 209, 252, 213, 796, 595 and 656 abort with NFeAbortException instead of
            // returning a result; the message falls back to DateTime.Now when no date is given.
            if (cStat == 207 || cStat == 209 || cStat == 252)
            {
                throw new NFeAbortException($"{dataHora ?? DateTime.Now} - {cStat} - {xMotivo}");
            }
            else if (cStat == 213 || cStat == 796)
            {
                throw new NFeAbortException($"{dataHora ?? DateTime.Now} - {cStat} - {xMotivo}");
            }
            else if (cStat == 595)
            {
                throw new NFeAbortException($"{dataHora ?? DateTime.Now} - {cStat} - {xMotivo}");
            }
            else if (cStat == 656)
            {
                throw new NFeAbortException($"{dataHora ?? DateTime.Now} - {cStat} - {xMotivo}");
            }
            else if (NFeStatusHelper.IsCancelada(cStat))
            {
                return Rejeitar(NFeEstado.Cancelada, dataHora, cStat, xMotivo);
            }
            else if (cStat == 106)
            {
                // 106 leaves the NF-e as Enviada, so it is reported as still pending and is not
                // marked as an authorization error.
                return Rejeitar(NFeEstado.Enviada, dataHora, cStat, xMotivo);
            }
            else if (NFeStatusHelper.IsServicoParalisado(cStat))
            {
                return Rejeitar(NFeEstado.ErroNaoCatalogado, dataHora, cStat, xMotivo);
            }
            else if (cStat == 202)
            {
                return Rejeitar(NFeEstado.ErroNaoCatalogado, dataHora, cStat, xMotivo);
            }
            else if (cStat == 215 || cStat == 243 || cStat == 293)
            {
                return Rejeitar(NFeEstado.ErroNaoCatalogado, dataHora, cStat, xMotivo);
            }
            else if (cStat == 999)
            {
                return Rejeitar(NFeEstado.ErroNaoCatalogado, dataHora, cStat, xMotivo);
            }
            else if (cStat == 299 || cStat == 402)
            {
                // 299 and 402 add a fixed cause line about invalid or accented characters to the
                // message.
                return RejeitarAutorizacao("Existência de caractere inválido ou letra acentuada", dataHora, cStat, xMotivo);
            }
            else if (cStat == 502)
            {
                return Rejeitar(NFeEstado.ErroAutorizacao, dataHora, cStat, xMotivo);
            }
            else if (cStat == 204)
            {
                // For 204 the result keeps the NF-e as Enviada and carries the receipt number
                // parsed from the reason text and the key that was sent, so it can be recovered
                // later.
                NFeAutorizacaoResult nfeResult = Rejeitar(NFeEstado.Enviada, dataHora, cStat, xMotivo);
                nfeResult.nRec = xMotivo.GetNumeroReciboFromMotivo();
                nfeResult.chNFe = chNFe;
                return nfeResult;
            }
            else if (CollectionUtils.In(cStat, 539, 562, 613))
            {
                // For 539, 562 and 613, a key found in the reason text makes the result Enviada
                // with that key. Failing that, an offline-contingency key is replaced by the key
                // GerarChaveAcessoNFeEmissaoNormal builds from it, also as Enviada. Any other key
                // stays as sent with ErroAutorizacao.
                NFeAutorizacaoResult nfeResult = Rejeitar(NFeEstado.ErroAutorizacao, dataHora, cStat, xMotivo);
                nfeResult.chNFe = xMotivo.GetChaveFromMotivo();
                if (!string.IsNullOrEmpty(nfeResult.chNFe))
                {
                    nfeResult.Estado = NFeEstado.Enviada;
                }
                else if (NFeUtils.GetTipoEmissaoFromChave(chNFe) == TipoEmissao.ContingenciaOffLine)
                {
                    nfeResult.chNFe = NFeUtils.GerarChaveAcessoNFeEmissaoNormal(chNFe);
                    nfeResult.Estado = NFeEstado.Enviada;
                }
                else
                {
                    nfeResult.Estado = NFeEstado.ErroAutorizacao;
                    nfeResult.chNFe = chNFe;
                }
                return nfeResult;
            }
            else if (cStat == 216)
            {
                return RejeitarAutorizacao("Tentativa de enviar NF-e em modo contingência já protocolada em modo normal", dataHora, cStat, xMotivo);
            }
            else if (cStat == 383)
            {
                // 383, 725 and 778 look for the product code using the reason text and the NF-e
                // XML; when one is found, the cause line names that product, otherwise the plain
                // authorization rejection is returned.
                string prodId = xMotivo.GetProdutoIdFromMotivo(nfeXml);
                if (!string.IsNullOrEmpty(prodId))
                {
                    return RejeitarAutorizacao("Produto (Código: " + prodId + ") com CSOSN indevido", dataHora, cStat, xMotivo);
                }
                return RejeitarAutorizacao(dataHora, cStat, xMotivo);
            }
            else if (cStat == 725)
            {
                string prodId = xMotivo.GetProdutoIdFromMotivo(nfeXml);
                if (!string.IsNullOrEmpty(prodId))
                {
                    return RejeitarAutorizacao("Produto (Código: " + prodId + ") com CFOP indevido", dataHora, cStat, xMotivo);
                }
                return RejeitarAutorizacao(dataHora, cStat, xMotivo);
            }
            else if (cStat == 778)
            {
                string prodId = xMotivo.GetProdutoIdFromMotivo(nfeXml);
                if (!string.IsNullOrEmpty(prodId))
                {
                    return RejeitarAutorizacao("Produto (Código: " + prodId + ") com NCM indevido", dataHora, cStat, xMotivo);
                }
                return RejeitarAutorizacao(dataHora, cStat, xMotivo);
            }
            return RejeitarAutorizacao(dataHora, cStat, xMotivo);
        }

        /// <summary>
        /// Passes cStat 999 with a fixed reason and no key or XML through RejeitarEnvioNFe, so the
        /// result comes from whichever of its branches matches 999.
        /// </summary>
        private static NFeAutorizacaoResult RejeitarEnvioNFeErroNaoCatalogado()
        {
            return RejeitarEnvioNFe(null, null, DateTime.Now, 999, "Erro nao catalogado");
        }

        /// <summary>
        /// Produces a 212 result whose reason shows both dates as formatted by FormatDate; with no
        /// explicit branch for 212 it normally ends as ErroAutorizacao.
        /// </summary>
        private static NFeAutorizacaoResult RejeitarEnvioNFeDataEmissaoPosteriorDataRecebimento(DateTime dataEmissao, DateTime dataRebibo)
        {
            return RejeitarEnvioNFe(null, null, DateTime.Now, 212, $"Data de emissao ({dataEmissao.FormatDate()}) da NF-e posterior a data de recebimento ({dataRebibo.FormatDate()})");
        }

        /// <summary>
        /// Entry point for callers without a receipt number; passes null so nRec falls back to the
        /// Replicate value.
        /// </summary>
        internal static NFeAutorizacaoResult AutorizarUsoNFe(ISefazServico service, string nfeXml, ProtNFe protNFe)
        {
            return AutorizarUsoNFe(service, null, nfeXml, protNFe);
        }

        /// <summary>
        /// Authorized result: the protocol supplies cStat, nProt and dhRecbto, and
        /// NFeProcXmlHelper.GerarNFeProcXml builds NFeProcXml from the sent XML and this protocol.
        /// </summary>
        private static NFeAutorizacaoResult AutorizarUsoNFe(ISefazServico service, string nRec, string nfeXml, ProtNFe protNFe)
        {
            infProt infProt = protNFe.infProt;
            return new NFeAutorizacaoResult
            {
                cStat = infProt.cStat,
                xMotivo = infProt.xMotivo,
                nRec = nRec ?? StringUtils.Replicate("9", 15),
                nProt = infProt.nProt,
                Estado = NFeEstado.Autorizada,
                NFeProcXml = NFeProcXmlHelper.GerarNFeProcXml(service, nfeXml, protNFe),
                Mensagem = $"{infProt.dhRecbto} - {infProt.cStat} - {infProt.xMotivo}",
                dhRecbto = infProt.dhRecbto
            };
        }

        private static NFeAutorizacaoResult DenegarUsoNFe(ISefazServico service, string nfeXml, ProtNFe protNFe)
        {
            return DenegarUsoNFe(service, null, nfeXml, protNFe);
        }

        /// <summary>
        /// Same shape as AutorizarUsoNFe but with Estado Denegada; the processed XML is built for
        /// denied notes too.
        /// </summary>
        private static NFeAutorizacaoResult DenegarUsoNFe(ISefazServico service, string nRec, string nfeXml, ProtNFe protNFe)
        {
            infProt infProt = protNFe.infProt;
            return new NFeAutorizacaoResult
            {
                cStat = infProt.cStat,
                xMotivo = infProt.xMotivo,
                nRec = nRec ?? StringUtils.Replicate("9", 15),
                nProt = infProt.nProt,
                Estado = NFeEstado.Denegada,
                NFeProcXml = NFeProcXmlHelper.GerarNFeProcXml(service, nfeXml, protNFe),
                Mensagem = $"{infProt.dhRecbto} - {infProt.cStat} - {infProt.xMotivo}",
                dhRecbto = infProt.dhRecbto
            };
        }

        /// <summary>
        /// True only when a protocol, a key and infProt are all present and the protocol's chNFe
        /// differs from the key; any missing part counts as the same issuer.
        /// </summary>
        private static bool IsProtocoloDeOutroEmitente(ProtNFe protNFe, string chNFe)
        {
            if (protNFe == null || string.IsNullOrEmpty(chNFe)) return false;
            infProt infProt = protNFe.infProt;
            return infProt != null && infProt.chNFe != chNFe;
        }

        private static bool IsDataRecebimentoMenorQueEmissao(DateTime? dhRecbto, DateTime? dhEmi)
        {
            // With either date missing the check passes, so a note whose XML has no readable
            // emission date is never rejected here.
            if (!dhRecbto.HasValue || !dhEmi.HasValue) return false;

            // A data de recebimento (dhRecbto) vem com hora apenas quando a NF-e é autorizada, 
            // quando é denegada ou cancelada essas datas não vem a hora, portanto, para validar só
            // comparamos com a data.
            return dhRecbto.Value.Date < dhEmi.Value.Date;
        }

        /// <summary>
        /// Null-safe on both levels: a missing protNFe and a protNFe without infProt both count as
        /// no protocol.
        /// </summary>
        internal static bool PossuiInfProt(ProtNFe pProtNFe) => pProtNFe?.infProt != null;

        /// <summary>
        /// Only null is refused; an empty string passes and reaches the XML readers.
        /// </summary>
        private static void ValidarXmlNFe(string xml)
        {
            if (xml == null)
            {
                throw new ArgumentException("args.XmlNFe não pode ser nulo.");
            }
        }

        /// <summary>
        /// Shared "date - cStat - reason" format; a null date is replaced by the current local
        /// time.
        /// </summary>
        private static string FormatarMensagem(DateTime? dataHora, int cStat, string xMotivo)
        {
            return $"{dataHora ?? DateTime.Now} - {cStat} - {xMotivo}";
        }

        /// <summary>
        /// Result for rejections with no extra data: nRec, nProt, chNFe and the XML fields keep
        /// their defaults.
        /// </summary>
        private static NFeAutorizacaoResult Rejeitar(NFeEstado pEstado, DateTime? pDataHora, int pCStat, string pXMotivo)
        {
            return new NFeAutorizacaoResult
            {
                cStat = pCStat,
                xMotivo = pXMotivo,
                Estado = pEstado,
                Mensagem = FormatarMensagem(pDataHora, pCStat, pXMotivo)
            };
        }

        private static NFeAutorizacaoResult RejeitarComCausa(NFeEstado pEstado, string pCausa, DateTime? pDataHora, int pCStat, string pXMotivo)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(FormatarMensagem(pDataHora, pCStat, pXMotivo));
            // Appends a second line with the current time and the cause, for example "date - 778 -
            // reason" followed by a new line, the time, " - Causa: " and the cause text.
            stringBuilder.AppendFormat("\n{0} - Causa: {1}", (object)DateTime.Now, (object)pCausa);
            return new NFeAutorizacaoResult
            {
                cStat = pCStat,
                xMotivo = pXMotivo,
                Estado = pEstado,
                Mensagem = stringBuilder.ToString()
            };
        }

        /// <summary>
        /// Plain rejection with Estado ErroAutorizacao and no cause line.
        /// </summary>
        private static NFeAutorizacaoResult RejeitarAutorizacao(DateTime? pDataHora, int pCStat, string pXMotivo) => Rejeitar(NFeEstado.ErroAutorizacao, pDataHora, pCStat, pXMotivo);

        /// <summary>
        /// Same state as the plain overload, with the cause line added to the message.
        /// </summary>
        private static NFeAutorizacaoResult RejeitarAutorizacao(string pCausa, DateTime? pDataHora, int pCStat, string pXMotivo) => RejeitarComCausa(NFeEstado.ErroAutorizacao, pCausa, pDataHora, pCStat, pXMotivo);
    }
}
