/*
 * Drives the NF-e exchanges with SEFAZ through an IWsService. It covers sending a batch,
 * recovering an earlier send, cancelling, voiding number ranges, pulling documents of interest,
 * manifesting as recipient, sending correction letters and building the processed XML. Most
 * operations first query the note's situation by key and branch on its cStat, so a repeated call
 * reports what is already registered instead of acting again. Sending runs from EnviarLoteNFe
 * through receipt polling in ConsultarLoteNFe into GetEnvioNFeResult, which picks the authorize,
 * deny, cancel or reject builder; RecuperarEnvioLoteNFe and EnviarLoteNFe can call each other.
 * Every rejection passes through RejeitarEnvioNFe, which either throws AbortException or maps the
 * status to an NFeEstado. The class has no fields, and EnviarNFeArgs.NumeroRecibo is the only
 * argument member the code writes back.
 */
using Veltatec.Base.Utils;
using Veltatec.NFe.Business.BusinessArgs;
using Veltatec.NFe.Business.Exceptions;
using Veltatec.NFe.Business.Service;
using Veltatec.NFe.Business.Service.WsResults;
using Veltatec.NFe.Model;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Model.InfNFe.Identificacao;
using Veltatec.NFe.Model.Servicos;
using Veltatec.NFe.Model.Servicos.Consulta;
using Veltatec.NFe.Model.Servicos.DistribuicaoDFe;
using Veltatec.NFe.Model.Servicos.DistribuicaoDFe.Schemas;
using Veltatec.NFe.Model.Servicos.Enums;
using Veltatec.NFe.Model.Servicos.Evento;
using Veltatec.NFe.Model.Servicos.Inutilizacao;
using Veltatec.NFe.Model.Servicos.Recepcao;
using Veltatec.NFe.Util.Utils;
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace Veltatec.NFe.Business.Helpers
{
    /// <summary>
    /// Static entry points; each public method takes the service and certificate it needs, and the
    /// private builders only shape results from answers already received.
    /// </summary>
    public static class NFeHelper
    {
        #region EnviarNFe

        /// <summary>
        /// Envia o Lote de NFe para a SEFAZ. <para />
        /// Obs.: Essa função roda no modo síncrono independememente do indicador (indSinc).
        /// </summary>
        /// <param name="service"></param>
        /// <param name="args"></param>
        /// <param name="certificado"></param>
        /// <param name="indSinc"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public static EnvioNFeResult EnviarLoteNFe(IWsService service, EnviarNFeArgs args, X509Certificate2 certificado, IndicadorSincronizacao indSinc, int timeout = 10000)
        {
            // The batch id joins the series with the number left-padded by PadLeftZero and parses
            // the result as a long. If that padding gives "000000123", series "1" with number 123
            // yields 1000000123, so resending the same note reuses the same id.
            var idLote = (args.Serie+StringUtils.PadLeftZero(args.Numero, 9)).ToLong();
            var xmlNFe = args.XmlNFe;
            var modelo = args.Modelo;
            var chave = args.Chave;

            // The cStat of this one answer picks the branch below. The timeout is passed only to
            // this call; the receipt polls and situation queries made afterwards do not get it.
            var wsEnviarLoteNFeResult = service.EnviarLoteNFe(idLote, indSinc, xmlNFe, modelo, certificado, timeout);

            IRetEnviNFe retEnviNFe = wsEnviarLoteNFeResult.RetEnviNFe;

            protNFe protNFe;

            // 103 leads to polling by receipt and 104 reads the protocol straight from this
            // answer. 204 recovers the send from the note's situation, and any other status goes
            // to RejeitarEnvioNFe with this answer's time and reason.
            switch (retEnviNFe.cStat)
            {
                case 103:

                    string nRec = null;

                    // Indica que o lote foi recebido com sucesso         
                    var retEnviNFeRecebido = retEnviNFe as RetEnviNFe;
                    if (retEnviNFeRecebido != null)
                    {
                        // The receipt comes from infRec when the answer is a RetEnviNFe. A missing
                        // infRec leaves nRec null instead of throwing.
                        nRec = retEnviNFeRecebido.infRec?.nRec;
                    }

                    // When the service answered with a RetConsReciNFe instead, its own nRec field
                    // supplies the receipt.
                    if (string.IsNullOrEmpty(nRec) && retEnviNFe is RetConsReciNFe)
                    {
                        var retEnviNFeRecebidoFind = retEnviNFe as RetConsReciNFe;
                        nRec = retEnviNFeRecebidoFind.nRec;
                    }


                    // Without a receipt there is nothing to poll, so the 103 answer itself is
                    // mapped by RejeitarEnvioNFe.
                    if (string.IsNullOrEmpty(nRec))
                    {
                        return RejeitarEnvioNFe(chave, xmlNFe, retEnviNFe.dhRecbto, retEnviNFe.cStat, retEnviNFe.xMotivo);
                    }

                    // Consultar Recibo (nRec) do Lote NFe
                    RetConsReciNFe retConsReciNFe = ConsultarLoteNFe(service, nRec, modelo, certificado);

                    // mote is the same status that ConsultarLoteNFe keeps retrying on.
                    const int mote = 105;

                    // If mote is still the answer after the last poll, the note is reported as
                    // Enviado with its receipt and key and no protocol, leaving the final outcome
                    // open.
                    if (retConsReciNFe.cStat == mote)
                    {
                        return new EnvioNFeResult
                        {
                            cStat = retConsReciNFe.cStat,
                            xMotivo = retConsReciNFe.xMotivo,
                            Mensagem = $"{retConsReciNFe.dhRecbto} - {retConsReciNFe.cStat} - {retConsReciNFe.xMotivo}",
                            NumeroRecibo = nRec,
                            Chave = chave,
                            Estado = NFeEstado.Enviado
                        };
                    }

                    // Any poll status other than 104 or mote is taken as the batch's final answer
                    // and rejected with the poll's own time and reason.
                    if (retConsReciNFe.cStat != 104)
                    {
                        return RejeitarEnvioNFe(chave, xmlNFe, retConsReciNFe.dhRecbto, retConsReciNFe.cStat, retConsReciNFe.xMotivo);
                    }

                    // Only the first protocol is read, since the batch holds the single XML sent
                    // above.
                    protNFe = retConsReciNFe.protNFe?.FirstOrDefault();
                    // A protocol without infProt cannot be classified, so the poll's status
                    // decides through RejeitarEnvioNFe.
                    if (!IsProtNFe(protNFe))
                    {
                        return RejeitarEnvioNFe(chave, xmlNFe, retConsReciNFe.dhRecbto, retConsReciNFe.cStat, retConsReciNFe.xMotivo);
                    }

                    // The send answer's dhRecbto, not the poll's, becomes the fallback time for
                    // any rejection built inside GetEnvioNFeResult.
                    return GetEnvioNFeResult(service, nRec, chave, xmlNFe, retEnviNFe.dhRecbto, protNFe);


                case 104:

                    // On this path the send answer already carries the protocol, and no receipt
                    // polling happens.
                    protNFe = retEnviNFe.protNFe?.FirstOrDefault();
                    if (!IsProtNFe(protNFe))
                    {
                        return RejeitarEnvioNFe(chave, xmlNFe, retEnviNFe.dhRecbto, retEnviNFe.cStat, retEnviNFe.xMotivo);
                    }

                    // A protocol whose own status is 204 is handled like a batch-level 204: a
                    // receipt is taken from the protocol's reason text unless the caller already
                    // set one, and the send is then recovered.
                    if (protNFe?.infProt?.cStat == 204)
                    {
                        if (string.IsNullOrEmpty(args.NumeroRecibo))
                        {
                            // This writes into the caller's args object, so the receipt stays
                            // there after the call returns.
                            args.NumeroRecibo = NFeUtils.GetNumeroReciboFromMotivo(protNFe.infProt.xMotivo);
                        }
                        return RecuperarEnvioLoteNFe(service, args, certificado, indSinc);
                    }

                    // No receipt exists on this path, so nRec is null and the authorize or deny
                    // builders put the Replicate("9", 15) value in its place.
                    return GetEnvioNFeResult(service, null, chave, xmlNFe, retEnviNFe.dhRecbto, protNFe);


                case 204:
                    // A receipt already on args wins over one parsed from this answer's reason
                    // text.
                    if (string.IsNullOrEmpty(args.NumeroRecibo))
                    {
                        args.NumeroRecibo = NFeUtils.GetNumeroReciboFromMotivo(retEnviNFe.xMotivo);
                    }
                    return RecuperarEnvioLoteNFe(service, args, certificado, indSinc);

                default:
                    // Statuses not listed above, including errors, are mapped by RejeitarEnvioNFe,
                    // which may throw AbortException instead of returning.
                    return RejeitarEnvioNFe(chave, xmlNFe, retEnviNFe.dhRecbto, retEnviNFe.cStat, retEnviNFe.xMotivo);
            }
        }

        /// <summary>
        /// Recupera o Envio Lote NFe. <para />
        /// Obs.: Essa função roda no modo síncrono independememente do indicador (indSinc).
        /// </summary>
        /// <param name="service"></param>
        /// <param name="args"></param>
        /// <param name="certificado"></param>
        /// <param name="indSinc"></param>
        /// <returns></returns>
        public static EnvioNFeResult RecuperarEnvioLoteNFe(IWsService service, EnviarNFeArgs args, X509Certificate2 certificado, IndicadorSincronizacao indSinc)
        {
            // The access key alone drives the situation query; the XML is needed only when a
            // processed XML must be built.
            var chave = args.Chave;

            // A NFe já foi enviada anteriormente.
            var retConsSitNFe = service.ConsultarSituacaoNFe(chave, certificado).RetConsSitNFe;

            // When the note is authorized, the protocol must belong to this key and must not have
            // been received on a day before the XML's emission date.
            if (NFeStatus.IsAutorizada(retConsSitNFe.cStat))
            {
                // A protocol for a different key becomes the synthetic 999 rejection, and the
                // returned result carries no key.
                if (IsProtocoloDeOutroEmitente(retConsSitNFe.protNFe, chave))
                {
                    return RejeitarEnvioNFeErroNaoCatalogado();
                }

                var xmlNFe = args.XmlNFe;
                // This path throws a plain Exception when the XML is missing; GetEnvioNFeResult
                // makes no such check.
                if (xmlNFe == null)
                {
                    throw new Exception("args.XmlNFe não pode ser nulo.");
                }

                //Recupera a Data / Hora de Emissão do XML da NF-e
                var emissao = NFeUtils.GetDataHoraEmissaoFromXml(xmlNFe);

                // emissao.Value is read only after IsDataRecebimentoMenorQueEmissao returned true,
                // which requires both dates to be present.
                if (IsDataRecebimentoMenorQueEmissao(retConsSitNFe.protNFe?.infProt?.dhRecbto, emissao))
                {
                    return RejeitarEnvioNFeDataEmissaoPosteriorDataRecebimento(emissao.Value, retConsSitNFe.protNFe.infProt.dhRecbto);
                }

                // No receipt is known here, so the result carries the Replicate("9", 15) value as
                // NumeroRecibo.
                return AutorizarUsoNFe(service, xmlNFe, retConsSitNFe.protNFe);
            }

            if (NFeStatus.IsCancelada(retConsSitNFe.cStat))
            {
                // Uses the situation answer as a whole, so the cancellation event's protocol and
                // XML are included when the answer lists events.
                return HomologarCancelamentoNFe(retConsSitNFe);
            }

            if (NFeStatus.IsDenegada(retConsSitNFe.cStat))
            {
                // The denied case needs the XML to build the processed document, the same as the
                // authorized one.
                var xmlNFe = args.XmlNFe;
                if (xmlNFe == null)
                {
                    throw new Exception("args.XmlNFe não pode ser nulo.");
                }

                return DenegarUsoNFe(service, xmlNFe, retConsSitNFe.protNFe);
            }

            // For situation statuses 217 and 999 the outcome comes from the receipt instead: it is
            // polled when known, otherwise the batch is sent again.
            if (retConsSitNFe.cStat.In(217, 999))
            {
                var nRec = args.NumeroRecibo;

                if (string.IsNullOrEmpty(nRec))
                {
                    // This resubmits with the same args. A 204 answer then gives the receipt from its
                    // reason text; without one there, the two methods call each other again.
                    return EnviarLoteNFe(service, args, certificado, indSinc);
                }

                // The model picks which receipt service ConsultarLoteNFe queries.
                var modelo = args.Modelo;

                // Recupera o Recibo do Lote
                var retConsReciNFe = ConsultarLoteNFe(service, nRec, modelo, certificado);

                // The poll's first protocol decides the result; without infProt the poll status
                // itself is mapped by RejeitarEnvioNFe.
                var protNFe = retConsReciNFe.protNFe?.FirstOrDefault();
                var infProt = protNFe?.infProt;
                if (infProt == null)
                {
                    return RejeitarEnvioNFe(chave, args.XmlNFe, retConsReciNFe.dhRecbto, retConsReciNFe.cStat, retConsReciNFe.xMotivo);
                }

                // The receipt passed here is the one used for polling, so an authorization from
                // this path carries a real receipt number.
                return GetEnvioNFeResult(service, nRec, chave, args.XmlNFe, retConsReciNFe.dhRecbto, protNFe);
            }

            // Any other situation status is mapped with the situation's own time and reason.
            return RejeitarEnvioNFe(chave, args.XmlNFe, retConsSitNFe.dhRecbto, retConsSitNFe.cStat, retConsSitNFe.xMotivo);
        }
        /// <summary>
        /// Classifies a protocol by infProt.cStat. protNFe and infProt must be non-null, which
        /// callers check first with IsProtNFe or an infProt test. nRec may be null; chNFe feeds the
        /// other-emitter check and the rejection, and dhRecbto is used only as the rejection time.
        /// The authorized branch applies the same key and date checks as RecuperarEnvioLoteNFe.
        /// </summary>
        private static EnvioNFeResult GetEnvioNFeResult(IWsService service, string nRec, string chNFe, string xml, DateTime dhRecbto, protNFe protNFe)
        {
            var infProt = protNFe.infProt;

            if (NFeStatus.IsAutorizada(infProt.cStat))
            {
                if (IsProtocoloDeOutroEmitente(protNFe, chNFe))
                {
                    return RejeitarEnvioNFeErroNaoCatalogado();
                }

                //Recupera a Data / Hora de Emissão do XML da NF-e
                var emissao = NFeUtils.GetDataHoraEmissaoFromXml(xml);

                if (IsDataRecebimentoMenorQueEmissao(protNFe.infProt?.dhRecbto, emissao))
                {
                    return RejeitarEnvioNFeDataEmissaoPosteriorDataRecebimento(emissao.Value, protNFe.infProt.dhRecbto);
                }

                // nRec is forwarded so the result shows the real receipt when one was polled.
                return AutorizarUsoNFe(service, nRec, xml, protNFe);
            }

            if (NFeStatus.IsCancelada(infProt.cStat))
            {
                // This overload builds from the protocol only, so no cancellation protocol or
                // event XML is set.
                return HomologarCancelamentoNFe(protNFe);
            }

            if (NFeStatus.IsDenegada(infProt.cStat))
            {
                // Denial keeps the processed XML and protocol, with the state set to
                // AutorizadoUsoDenegado.
                return DenegarUsoNFe(service, nRec, xml, protNFe);
            }

            // A protocol status that is neither authorized, cancelled nor denied is rejected with
            // the protocol's status and reason, but with the batch-level time.
            return RejeitarEnvioNFe(chNFe, xml, dhRecbto, infProt.cStat, infProt.xMotivo);
        }

        /// <summary>
        /// Polls the receipt up to three times with a 3-second pause before each query. A null
        /// answer counts as mote and keeps the loop going. For example, with answers 105, 105, 104
        /// the loop returns the 104 answer after about 9 seconds; with three 105 answers it stops
        /// at tentativa 3 and returns the last 105.
        /// </summary>
        private static RetConsReciNFe ConsultarLoteNFe(IWsService service, string nRec, string modelo, X509Certificate2 certificado)
        {
            const int mote = 105;
            RetConsReciNFe retConsReciNFe;

            int tentativa = 0;
            do
            {
                // The pause comes before every query, the first included, so each call blocks the
                // thread for at least 3 seconds.
                Thread.Sleep(TimeSpan.FromSeconds(3));

                // Recupera o Recibo do Lote
                retConsReciNFe = service.ConsultarLoteNFe(nRec, modelo, certificado).RetConsReciNFe;

                // The counter rises after the query, so the condition tentativa < 3 allows exactly
                // three queries at most.
                tentativa++;
            }
            while ((retConsReciNFe?.cStat ?? mote) == mote && tentativa < 3);

            return retConsReciNFe;
        }

        /// <summary>
        /// Maps a non-authorized status to a result, or throws. The order matters: the throwing
        /// lists are checked first, then the NFeStatus and fixed-state groups, then the statuses
        /// whose cause is read from xMotivo. Only the 204 and 539/562/613 branches set Chave.
        /// dataHora falls back to the current time when null, and xmlNFe is read only for 383, 725
        /// and 778.
        /// </summary>
        private static EnvioNFeResult RejeitarEnvioNFe(string chNFe, string xmlNFe, DateTime? dataHora, int cStat, string xMotivo)
        {
            // These four groups end the flow with AbortException carrying time, status and reason,
            // and no result is returned to the caller.
            if (cStat.In(203, 207, 209, 252))
            {
                throw new AbortException($"{dataHora ?? DateTime.Now} - {cStat} - {xMotivo}");
            }

            if (cStat.In(213, 796))
            {
                throw new AbortException($"{dataHora ?? DateTime.Now} - {cStat} - {xMotivo}");
            }

            if (cStat.In(595))
            {
                throw new AbortException($"{dataHora ?? DateTime.Now} - {cStat} - {xMotivo}");
            }

            if (cStat.In(656))
            {
                throw new AbortException($"{dataHora ?? DateTime.Now} - {cStat} - {xMotivo}");
            }

            // Checked before 106 and the rest, so any status that NFeStatus counts as cancelled
            // becomes Cancelado even when it also appears in a later list.
            if (NFeStatus.IsCancelada(cStat))
            {
                return CriarResultado(NFeEstado.Cancelado);
            }

            // 106 is reported as Enviado with no receipt or key.
            if (cStat == 106)
            {
                return CriarResultado(NFeEstado.Enviado);
            }

            // Service-paused statuses, 202, 215, 243, 293 and 999 all give EnviadoNaoProcessado,
            // the same state used for the synthetic 999 from RejeitarEnvioNFeErroNaoCatalogado if
            // no earlier check claims it.
            if (NFeStatus.IsServicoParalisado(cStat))
            {
                return CriarResultado(NFeEstado.EnviadoNaoProcessado);
            }

            if (cStat == 202)
            {
                return CriarResultado(NFeEstado.EnviadoNaoProcessado);
            }

            if (cStat.In(215, 243, 293))
            {
                return CriarResultado(NFeEstado.EnviadoNaoProcessado);
            }

            if (cStat == 999)
            {
                return CriarResultado(NFeEstado.EnviadoNaoProcessado);
            }

            // Both statuses share one cause text appended to the message, and the state is
            // Rejeitado.
            if (cStat == 299 || cStat == 402)
            {
                return RejeitarComCausa("Existência de caractere inválido ou letra acentuada");
            }

            if (cStat == 502)
            {
                return CriarResultado(NFeEstado.Rejeitado);
            }

            // 204 is reported as Enviado, with a receipt parsed from the reason text and the
            // caller's key attached.
            if (cStat == 204)
            {
                var returnEnvio = CriarResultado(NFeEstado.Enviado);
                returnEnvio.NumeroRecibo = NFeUtils.GetNumeroReciboFromMotivo(xMotivo);
                returnEnvio.Chave = chNFe;
                return returnEnvio;
            }

            // These statuses end as Enviado when a key can be parsed from the reason text, and
            // that key replaces the caller's. Without one, an FSDA key is swapped for its
            // normal-emission key and also ends as Enviado; any other key ends as Rejeitado with
            // the caller's key.
            if (cStat.In(539, 562, 613))
            {
                var returnEnvio = CriarResultado(NFeEstado.Rejeitado);
                returnEnvio.Chave = NFeUtils.GetChaveFromMotivo(xMotivo);

                if (!string.IsNullOrEmpty(returnEnvio.Chave))
                {
                    returnEnvio.Estado = NFeEstado.Enviado;
                }
                else
                {
                    // Reached only when no key was parsed, so chNFe must be a valid key here for
                    // its emission type to be read.
                    var tipoEmissao = NFeUtils.GetTipoEmissaoFromChave(chNFe);

                    if (tipoEmissao == TipoEmissao.FSDA)
                    {
                        returnEnvio.Chave = NFeUtils.GerarChaveAcessoNFeEmissaoNormal(chNFe);
                        returnEnvio.Estado = NFeEstado.Enviado;
                    }
                    else
                    {
                        returnEnvio.Estado = NFeEstado.Rejeitado;
                        returnEnvio.Chave = chNFe;
                    }
                }

                return returnEnvio;
            }

            if (cStat == 216)
            {
                return RejeitarComCausa("Tentativa de enviar NF-e em modo contingência já protocolada em modo normal");
            }

            // The next three statuses name the offending product when GetProdutoIdFromMotivo finds
            // its code in the reason and the XML; otherwise they give a plain Rejeitado without a
            // cause.
            if (cStat == 383)
            {
                var idProduto = NFeUtils.GetProdutoIdFromMotivo(xMotivo, xmlNFe);
                if (!string.IsNullOrEmpty(idProduto))
                {
                    return RejeitarComCausa($"Produto (Código: {idProduto}) com CSOSN indevido");
                }

                return Rejeitar();
            }
            else if (cStat == 725)
            {
                var idProduto = NFeUtils.GetProdutoIdFromMotivo(xMotivo, xmlNFe);
                if (!string.IsNullOrEmpty(idProduto))
                {
                    return RejeitarComCausa($"Produto (Código: {idProduto}) com CFOP indevido");
                }

                return Rejeitar();
            }
            else if (cStat == 778)
            {
                var idProduto = NFeUtils.GetProdutoIdFromMotivo(xMotivo, xmlNFe);
                if (!string.IsNullOrEmpty(idProduto))
                {
                    return RejeitarComCausa($"Produto (Código: {idProduto}) com NCM indevido");
                }

                return Rejeitar();
            }

            // Any status not matched above ends as Rejeitado with the service's time, status and
            // reason in the message.
            return Rejeitar();

            // The message format "time - status - reason" is shared by every result built here.
            string GetMensagem() => $"{dataHora ?? DateTime.Now} - {cStat} - {xMotivo}";

            EnvioNFeResult CriarResultado(NFeEstado pEstado)
            {
                return new EnvioNFeResult
                {
                    cStat = cStat,
                    xMotivo = xMotivo,
                    Estado = pEstado,
                    Mensagem = GetMensagem()
                };
            }

            EnvioNFeResult CriarResultadoComCausa(NFeEstado pEstado, string pCausa)
            {
                var msg = new StringBuilder(GetMensagem());
                // The cause goes on a second line, stamped with the current time rather than
                // dataHora.
                msg.AppendFormat("\n{0} - Causa: {1}", DateTime.Now, pCausa);
                return new EnvioNFeResult
                {
                    cStat = cStat,
                    xMotivo = xMotivo,
                    Estado = pEstado,
                    Mensagem = msg.ToString()
                };
            }

            EnvioNFeResult Rejeitar() => CriarResultado(NFeEstado.Rejeitado);

            EnvioNFeResult RejeitarComCausa(string pCausa) => CriarResultadoComCausa(NFeEstado.Rejeitado, pCausa);
        }


        /// <summary>
        /// Retorna a rejeição por erro não catalogado.
        /// </summary>
        /// <returns></returns>
        private static EnvioNFeResult RejeitarEnvioNFeErroNaoCatalogado()
        {
            // Goes through the full RejeitarEnvioNFe cascade with status 999 and no key or XML, so
            // the result has no Chave.
            return RejeitarEnvioNFe(null, null, DateTime.Now, 999, "Erro nao catalogado");
        }

        /// <summary>
        /// Retorna que a data da NFe é posterior ao recebimento pela SEFAZ.
        /// </summary>
        /// <param name="dataEmissao"></param>
        /// <param name="dataRebibo"></param>
        /// <returns></returns>
        private static EnvioNFeResult RejeitarEnvioNFeDataEmissaoPosteriorDataRecebimento(DateTime dataEmissao, DateTime dataRebibo)
        {
            // The message shows both dates as formatted by FormaterUtils.FormatDate.
            var msgRetorno = "Data de emissao (" + FormaterUtils.FormatDate(dataEmissao) +
                ") da NF-e posterior a data de recebimento (" + FormaterUtils.FormatDate(dataRebibo) + ")";

            // Status 212 is in none of the explicit lists in RejeitarEnvioNFe, so unless an
            // NFeStatus check claims it the result is Rejeitado with this message as xMotivo.
            return RejeitarEnvioNFe(null, null, DateTime.Now, 212, msgRetorno);
        }

        /// <summary>
        /// Autoriza o Uso da NFe efetuado pelo Servico SEFAZ, retorna o XML da NFeProc
        /// </summary>
        /// <param name="service"></param>
        /// <param name="xmlNFe"></param>
        /// <param name="protNFe"></param>
        /// <returns></returns>
        private static EnvioNFeResult AutorizarUsoNFe(IWsService service, string xmlNFe, protNFe protNFe)
        {
            // Forwards with a null receipt, so the result carries the Replicate("9", 15) value.
            return AutorizarUsoNFe(service, null, xmlNFe, protNFe);
        }

        /// <summary>
        /// Autoriza o Uso da NFe efetuado pelo Servico SEFAZ, retorna o XML da NFeProc
        /// </summary>
        /// <param name="service"></param>
        /// <param name="nRec"></param>
        /// <param name="xmlNFe"></param>
        /// <param name="protNFe"></param>
        /// <returns></returns>
        private static EnvioNFeResult AutorizarUsoNFe(IWsService service, string nRec, string xmlNFe, protNFe protNFe)
        {
            // protNFe and its infProt must be non-null. The processed XML is the OuterXml of what
            // GerarNFeProcXml builds from the note XML and this protocol, and DataAutorizacao is
            // the protocol's receipt time.
            var infProt = protNFe.infProt;

            return new EnvioNFeResult
            {
                cStat = infProt.cStat,
                xMotivo = infProt.xMotivo,
                NumeroRecibo = nRec ?? StringUtils.Replicate("9", 15),
                NumeroProtocolo = infProt.nProt,
                Estado = NFeEstado.Autorizado,
                XmlProcessoNFe = service.GerarNFeProcXml(xmlNFe, protNFe).OuterXml,
                Mensagem = $"{infProt.dhRecbto} - {infProt.cStat} - {infProt.xMotivo}",
                DataAutorizacao = infProt.dhRecbto,
                ProtNFe = protNFe,
            };
        }

        /// <summary>
        /// Denega o Uso da NFe efetuado pelo Servico SEFAZ, retorna o XML da NFeProc
        /// </summary>
        /// <param name="service"></param>
        /// <param name="xmlNFe"></param>
        /// <param name="protNFe"></param>
        /// <returns></returns>
        private static EnvioNFeResult DenegarUsoNFe(IWsService service, string xmlNFe, protNFe protNFe)
        {
            // Forwards with a null receipt, as the authorize overload does.
            return DenegarUsoNFe(service, null, xmlNFe, protNFe);
        }

        /// <summary>
        /// Denega o Uso da NFe efetuado pelo Servico SEFAZ, retorna o XML da NFeProc
        /// </summary>
        /// <param name="service"></param>
        /// <param name="nRec"></param>
        /// <param name="xmlNFe"></param>
        /// <param name="protNFe"></param>
        /// <returns></returns>
        private static EnvioNFeResult DenegarUsoNFe(IWsService service, string nRec, string xmlNFe, protNFe protNFe)
        {
            // Same fields as AutorizarUsoNFe; only Estado differs.
            var infProt = protNFe.infProt;

            return new EnvioNFeResult
            {
                cStat = infProt.cStat,
                xMotivo = infProt.xMotivo,
                NumeroRecibo = nRec ?? StringUtils.Replicate("9", 15),
                NumeroProtocolo = infProt.nProt,
                Estado = NFeEstado.AutorizadoUsoDenegado,
                XmlProcessoNFe = service.GerarNFeProcXml(xmlNFe, protNFe).OuterXml,
                Mensagem = $"{infProt.dhRecbto} - {infProt.cStat} - {infProt.xMotivo}",
                DataAutorizacao = infProt.dhRecbto,
                ProtNFe = protNFe,
            };
        }

        /// <summary>
        /// Returns true only when protocol, key and infProt are all present and the protocol's key
        /// differs by ordinal string comparison. A missing protocol or key counts as a match, so
        /// the check never blocks in that case.
        /// </summary>
        private static bool IsProtocoloDeOutroEmitente(protNFe protNFe, string chNFe)
        {
            if (protNFe == null || string.IsNullOrEmpty(chNFe))
            {
                return false;
            }

            var infProt = protNFe.infProt;
            return infProt != null && infProt.chNFe != chNFe;
        }

        /// <summary>
        /// Compares calendar days only. A receipt at 23:59 on the emission day returns false; a
        /// receipt on the day before emission returns true. When either date is missing the result
        /// is false, so the date check is skipped.
        /// </summary>
        private static bool IsDataRecebimentoMenorQueEmissao(DateTime? dhRecbto, DateTime? dhEmi)
        {
            if (!dhRecbto.HasValue || !dhEmi.HasValue)
            {
                return false;
            }

            return dhRecbto.Value.Date < dhEmi.Value.Date;
        }

        /// <summary>
        /// True when both the protocol and its infProt exist; GetEnvioNFeResult relies on this
        /// before reading infProt.
        /// </summary>
        internal static bool IsProtNFe(protNFe pProtNFe) => pProtNFe?.infProt != null;

        #endregion EnviarNFe

        #region RecuperarNFe

        /// <summary>
        /// Returns the cancellation event of the status query, else its first event, or null when
        /// there is none. Callers treat that event as the cancellation event.
        /// </summary>
        private static procEventoNFe GetProcEventoNFe(RetConsSitNFe retConsSitNFe)
        {
            // An empty or null event array makes both lookups null, and callers then fall back to
            // placeholder or null values.
            return retConsSitNFe.procEventoNFe?.FirstOrDefault(p => p.evento?.infEvento?.tpEvento == 110111) ?? retConsSitNFe.procEventoNFe?.FirstOrDefault();
        }

        #endregion RecuperarNFe

        #region CancelarNFe

        /// <summary>
        /// Este método deverá ser utilizado para cancelar uma NF-e
        /// </summary>
        /// <param name="service"></param>
        /// <param name="nProt">Número do protocolo de autorização da NF-e a ser cancelada.</param>
        /// <param name="chNFe">Chave da NF-e que se está cancelando.</param>
        /// <param name="cnpj">Cnpj do Emitente</param>
        /// <param name="certificado"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public static CancelamentoNFeResult CancelarNFe(IWsService service, string nProt, string chNFe, string cnpj, X509Certificate2 certificado, int timeout = 10000)
        {
            // Passing a null justification makes the main overload use its default text.
            return CancelarNFe(service, nProt, chNFe, null, cnpj, certificado, timeout);
        }

        /// <summary>
        /// Este método deverá ser utilizado para cancelar uma NF-e
        /// </summary>
        /// <param name="service"></param>
        /// <param name="nProt">Número do protocolo de autorização da NF-e a ser cancelada.</param>
        /// <param name="chNFe">Chave da NF-e que se está cancelando.</param>
        /// <param name="xJust">Justificativa da solicitação do cancelamento com número mínimo de 15 e máximo de 255 caracteres.</param>
        /// <param name="cnpj">Cnpj do Emitente</param>
        /// <param name="certificado"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public static CancelamentoNFeResult CancelarNFe(IWsService service, string nProt, string chNFe, string xJust, string cnpj, X509Certificate2 certificado, int timeout = 10000)
        {
            // Consultar a NFe antes de executar o cancelamento, pelo fato de gravar no banco a proc de cancelamento
            RetConsSitNFe retConsSitNFe = service.ConsultarSituacaoNFe(chNFe, certificado).RetConsSitNFe;

            // Status 656 from the situation query aborts before anything is sent.
            if (retConsSitNFe.cStat == 656)
            {
                throw new AbortException($"{retConsSitNFe.dhRecbto} - {retConsSitNFe.cStat} - {retConsSitNFe.xMotivo}");
            }

            // An already cancelled note is reported from its existing event, so repeating the call
            // sends nothing. The time is the event's registration time, then the situation's
            // receipt time, then the current time.
            if (NFeStatus.IsCancelada(retConsSitNFe.cStat))
            {
                var procEventoNFe = GetProcEventoNFe(retConsSitNFe);

                var dhRegEvento = GetDhRegEvento(retConsSitNFe) ?? DateTime.Now;
                return HomologarCancelamentoNFe(retConsSitNFe.cStat, retConsSitNFe.xMotivo, dhRegEvento, procEventoNFe);
            }

            // Starts from the situation answer; Chave is set only when that status is 613, through
            // GetChaveFromRetConsSitNFe.
            var result = new CancelamentoNFeResult
            {
                cStat = retConsSitNFe.cStat,
                xMotivo = retConsSitNFe.xMotivo,
                Mensagem = $"{DateTime.Now} - {retConsSitNFe.cStat} - {retConsSitNFe.xMotivo}",
                Chave = GetChaveFromRetConsSitNFe(retConsSitNFe.cStat, retConsSitNFe.xMotivo),
            };

            if (NFeStatus.IsAutorizada(retConsSitNFe.cStat))
            {
                // Request -> Start
                nProt = nProt ?? retConsSitNFe.protNFe?.infProt?.nProt;

                // An empty justification becomes a fixed default, and the text is upper-cased with
                // the current culture before sending.
                xJust = (string.IsNullOrEmpty(xJust) ? "Erro no lancamento dos produtos" : xJust).ToUpper();

                var serie = NFeUtils.GetSerieFromChave(chNFe);
                var numero = NFeUtils.GetNumeroFromChave(chNFe);
                // Builds the same series-plus-padded-number id as the send batch, here with
                // Convert.ToInt64.
                long id = Convert.ToInt64(serie + StringUtils.PadLeftZero(numero, 9));
                const int tpEvento = 1;

                // Request -> End
                // Response -> Start

                var RetEnvEvento = service.CancelarNFe(nProt, xJust, cnpj, chNFe, tpEvento, id, certificado, timeout).RetEnvEvento;

                // The batch-level answer replaces the situation values, so a failed send reports
                // the service's status and not the situation's.
                result.cStat = RetEnvEvento.cStat;
                result.xMotivo = RetEnvEvento.xMotivo;
                result.Mensagem = $"{DateTime.Now} - {RetEnvEvento.cStat} - {RetEnvEvento.xMotivo}";

                // Response -> End

                if (RetEnvEvento.cStat == 128)
                {
                    // Only the first event answer is read; without one the batch-level status is
                    // returned.
                    var infEvento = RetEnvEvento.retEvento?.FirstOrDefault()?.infEvento;

                    if (infEvento == null)
                    {
                        return result;
                    }

                    // The event's registration time is parsed with CultureUtils.PT_BR and used in
                    // the message and, if the cancellation is confirmed, in the final result.
                    var dhRegEvento = ConvertibleUtils.ToDateTime(infEvento.dhRegEvento, CultureUtils.PT_BR);

                    result.cStat = infEvento.cStat;
                    result.xMotivo = infEvento.xMotivo;
                    result.Mensagem = $"{dhRegEvento} - {infEvento.cStat} - {infEvento.xMotivo}";

                    // Once the event is registered, the situation is queried again so the stored
                    // cancellation event and its XML come from the service. If the note still is
                    // not cancelled, the new situation status replaces the event status.
                    if (NFeStatus.IsEventoRegistradoVinculadoNFe(infEvento.cStat))
                    {
                        retConsSitNFe = service.ConsultarSituacaoNFe(chNFe, certificado).RetConsSitNFe;

                        if (NFeStatus.IsCancelada(retConsSitNFe.cStat))
                        {
                            var procEventoNFeParaGravar = GetProcEventoNFe(retConsSitNFe);
                            return HomologarCancelamentoNFe(retConsSitNFe.cStat, retConsSitNFe.xMotivo, dhRegEvento, procEventoNFeParaGravar);
                        }

                        result.cStat = retConsSitNFe.cStat;
                        result.xMotivo = retConsSitNFe.xMotivo;
                        result.Mensagem = $"{DateTime.Now} - {retConsSitNFe.cStat} - {retConsSitNFe.xMotivo}";
                        result.Chave = GetChaveFromRetConsSitNFe(retConsSitNFe.cStat, retConsSitNFe.xMotivo);
                    }
                }
                return result;
            }

            // Any situation status that is neither authorized, cancelled, voided nor 217 is
            // reported as 217, keeping the situation's reason text.
            if (!NFeStatus.IsInutilizada(retConsSitNFe.cStat) && retConsSitNFe.cStat != 217)
            {
                result.cStat = 217;
            }
            return result;
        }

        /// <summary>
        /// Builds the cancellation result from a stored event. The protocol and serialized event
        /// XML come from the event answer when present; otherwise the protocol is the
        /// Replicate("9", 15) value and the XML stays null.
        /// </summary>
        private static CancelamentoNFeResult HomologarCancelamentoNFe(int cStat, string xMotivo, DateTime dataHora, procEventoNFe procEventoNFe)
        {
            string nProt = null;
            string procEventoXml = null;

            if (procEventoNFe?.retEvento?.infEvento != null)
            {
                nProt = procEventoNFe.retEvento.infEvento.nProt;
                procEventoXml = procEventoNFe.XmlSerialize().OuterXml;
            }

            nProt = nProt ?? StringUtils.Replicate("9", 15);
            return new CancelamentoNFeResult
            {
                cStat = cStat,
                xMotivo = xMotivo,
                NumeroProtocoloCancelamento = nProt,
                XmlProcessoCancelamentoNFe = procEventoXml,
                Mensagem = $"{dataHora} - {cStat} - {xMotivo}"
            };
        }

        /// <summary>
        /// Used when recovering a send finds the note cancelled. Authorization fields come from
        /// protNFe when present, cancellation fields from the event chosen by GetProcEventoNFe.
        /// </summary>
        private static EnvioNFeResult HomologarCancelamentoNFe(RetConsSitNFe retConsSitNFe)
        {
            var envio = new EnvioNFeResult
            {
                cStat = retConsSitNFe.cStat,
                xMotivo = retConsSitNFe.xMotivo,
                Mensagem = $"{retConsSitNFe.dhRecbto} - {retConsSitNFe.cStat} - {retConsSitNFe.xMotivo}",
                Estado = NFeEstado.Cancelado,
            };

            if (retConsSitNFe.protNFe != null)
            {
                var infProt = retConsSitNFe.protNFe.infProt;
                // With no receipt available here, the Replicate("9", 15) value takes its place
                // whenever a protocol exists.
                envio.NumeroRecibo = StringUtils.Replicate("9", 15);
                envio.NumeroProtocolo = infProt.nProt;
                envio.DataAutorizacao = infProt.dhRecbto;
                envio.ProtNFe = retConsSitNFe.protNFe;
            }

            if (retConsSitNFe.procEventoNFe?.Length > 0)
            {
                procEventoNFe procEventoNFe = GetProcEventoNFe(retConsSitNFe);

                // This assumes the event always has retEvento and infEvento; a null there
                // throws NullReferenceException.
                envio.NumeroProtocoloCancelamento = procEventoNFe.retEvento.infEvento.nProt;
                envio.XmlProcessoCancelamentoNFe = procEventoNFe.XmlSerialize().OuterXml;
            }

            return envio;
        }

        /// <summary>
        /// Builds from the protocol alone; protNFe and infProt must be non-null, and the
        /// cancellation protocol and XML stay unset.
        /// </summary>
        private static EnvioNFeResult HomologarCancelamentoNFe(protNFe protNFe)
        {
            var infProt = protNFe.infProt;

            return new EnvioNFeResult
            {
                cStat = infProt.cStat,
                xMotivo = infProt.xMotivo,
                NumeroRecibo = StringUtils.Replicate("9", 15),
                NumeroProtocolo = infProt.nProt,
                Estado = NFeEstado.Cancelado,
                Mensagem = $"{infProt.dhRecbto} - {infProt.cStat} - {infProt.xMotivo}",
                DataAutorizacao = infProt.dhRecbto,
                ProtNFe = protNFe,
            };
        }

        #endregion CancelarNFe

        #region InutilizarNFe
        /// <summary>
        /// Forwards with a null justification, which the main overload replaces with its default
        /// text.
        /// </summary>
        public static InutilizacaoNFeResult InutilizarNFe(IWsService service, string serie, int nNF, string cnpj, X509Certificate2 certificado, string modelo
            , Func<string> obterChaveAntesExecutaServico = null)
        {
            return InutilizarNFe(service, serie, nNF, cnpj, null, certificado, modelo, obterChaveAntesExecutaServico);
        }

        public static InutilizacaoNFeResult InutilizarNFe(IWsService service, string serie, int nNF, string cnpj, string xJust, X509Certificate2 certificado, string modelo
            , Func<string> obterChaveAntesExecutaServico = null)
        {
            // A single number becomes a range whose first and last numbers are the same.
            var nNFIni = nNF;
            var nNFFin = nNF;
            return InutilizarNFe(service, serie, nNFIni, nNFFin, cnpj, xJust, certificado, modelo, obterChaveAntesExecutaServico);
        }

        /// <summary>
        /// Optionally checks a note's key before voiding. If that note is authorized, denied or
        /// cancelled, its status is returned and nothing is voided. Otherwise the range is voided
        /// and the result depends on the service's status.
        /// </summary>
        public static InutilizacaoNFeResult InutilizarNFe(IWsService service, string serie, int nNFIni, int nNFFin, string cnpj, string xJust, X509Certificate2 certificado, string modelo
            , Func<string> obterChaveAntesExecutaServico = null)
        {
            var tcb = new InutilizacaoNFeResult();

            if (obterChaveAntesExecutaServico != null)
            {
                // The callback runs once, and only when supplied. An empty or null key skips the
                // check.
                for (var chave = obterChaveAntesExecutaServico(); !string.IsNullOrEmpty(chave);)
                {
                    var retConsSitNFe = service.ConsultarSituacaoNFe(chave, certificado).RetConsSitNFe;

                    var dhRecbto = retConsSitNFe.dhRecbto ?? DateTime.Now;

                    // A note in any of these states is not voided; its authorization and
                    // cancellation protocols are returned instead, where present.
                    if (NFeStatus.IsAutorizada(retConsSitNFe.cStat) || NFeStatus.IsDenegada(retConsSitNFe.cStat) || NFeStatus.IsCancelada(retConsSitNFe.cStat))
                    {
                        tcb.cStat = retConsSitNFe.cStat;
                        tcb.xMotivo = retConsSitNFe.xMotivo;
                        tcb.Mensagem = $"{dhRecbto} - {retConsSitNFe.cStat} - {retConsSitNFe.xMotivo}";

                        tcb.NumeroProtocolo = retConsSitNFe.protNFe?.infProt?.nProt;
                        tcb.NumeroProtocoloCancelamento = GetProcEventoNFe(retConsSitNFe)?.retEvento?.infEvento?.nProt;

                        return tcb;
                    }

                    // Only FSDA keys are retried. The loop replaces the key with its
                    // normal-emission form and queries again, and goes on only while the new key
                    // is still FSDA.
                    if (NFeUtils.GetTipoEmissaoFromChave(chave) != TipoEmissao.FSDA)
                    {
                        break;
                    }

                    chave = NFeUtils.GerarChaveAcessoNFeEmissaoNormal(chave);
                }
            }

            // Executa o Serviço

            xJust = (string.IsNullOrEmpty(xJust) ? "Sequencia fora de faixa" : xJust).ToUpper();

            // Neither the situation queries above nor this call receives a timeout.
            var wsRetInutNFe = service.InutilizarNFe(cnpj, modelo, serie, nNFIni, nNFFin, xJust, certificado);

            var retInutNFe = wsRetInutNFe.RetInutNFe;

            var infInut = retInutNFe.infInut;

            // Status 656 aborts with the service's time, status and reason, and no result is
            // returned.
            if (infInut.cStat == 656)
            {
                throw new AbortException($"{infInut.dhRecbto} - {infInut.cStat} - {infInut.xMotivo}");
            }

            tcb.cStat = infInut.cStat;
            tcb.xMotivo = infInut.xMotivo;
            tcb.Mensagem = $"{infInut.dhRecbto} - {infInut.cStat} - {infInut.xMotivo}";

            // On success the stored document joins the sent request and the received response,
            // both re-read from the raw XML, under the response's version.
            if (infInut.cStat == 102)
            {

                var procInutNFe = new procInutNFe
                {
                    versao = retInutNFe.versao,
                    inutNFe = wsRetInutNFe.XmlRequest.OuterXml.XmlDeserialize<inutNFe>(),
                    retInutNFe = wsRetInutNFe.XmlResponse.OuterXml.XmlDeserialize<RetInutNFe>(),
                };

                var xmlInutNFe = procInutNFe.XmlSerialize();

                tcb.NumeroProtocoloInutilizacao = infInut.nProt;
                tcb.XmlProcessoInutilizacaoNFe = xmlInutNFe.OuterXml;
                return tcb;
            }

            // For 563 a protocol number is parsed from the reason text.
            if (infInut.cStat == 563)
            {
                tcb.NumeroProtocoloInutilizacao = NFeUtils.GetNumeroProtocoloFromMotivo(infInut.xMotivo);
            }

            // The raw service answer is attached only when the status is not 102.
            tcb.WsRetInutNFe = wsRetInutNFe;
            return tcb;
        }
        #endregion InutilizarNFe

        #region NFeDownload

        /// <summary>
        /// Realiza a distribuição das informações das NF-e de interesse do destinatário resultantes da consulta do serviço. <para />
        /// Obs.: Necessário habilitar o TLS v1.2 da execução.
        /// </summary>
        /// <param name="service"></param>
        /// <param name="ultNSU"></param>
        /// <param name="cnpj"></param>
        /// <param name="certificado"></param>
        /// <param name="onDocumentosLocalizados"></param>
        /// <returns></returns>
        public static NFeDistDFeInteresseResult RequererNFeDistDFeInteresse(IWsService service, string ultNSU, string cnpj, X509Certificate2 certificado
            , Action<NFeDistDFeInteresseLoteResult> onDocumentosLocalizados = null)
        {
            // Pages through the documents of interest by NSU, calling onDocumentosLocalizados for
            // each authorized document found. The advanced ultNSU is kept locally and not
            // returned, so the caller sees NSUs only through the callback.
            var result = new NFeDistDFeInteresseResult();

            bool requererNFeDistDFeInteresse = true;

            while (requererNFeDistDFeInteresse)
            {
                try
                {
                    // Requer a distribuição das informações das NF-e de interesse do destinatário. 5.5.1.3 / 7.3.14
                    var wsRetDistDFeInt = service.DistribuicaoDFeInteresse(cnpj, null, ultNSU, certificado);
                    var retDistDFeInt = wsRetDistDFeInt.RetDistDFeInt;

                    // Until the first document is found, each page overwrites the status; after
                    // that the result keeps the status of the page that held the first document.
                    if (result.Count == 0)
                    {
                        result.cStat = retDistDFeInt.cStat;
                        result.xMotivo = retDistDFeInt.xMotivo;
                    }

                    // Only 138 yields documents. Any other status ends the loop, and when no
                    // document was found before, that status is returned.
                    if (retDistDFeInt.cStat == 138)
                    {
                        // Descompacta os arquivos para serem analisados e extraídas as informações.
                        if (retDistDFeInt.loteDistDFeInt == null || retDistDFeInt.loteDistDFeInt.Length == 0)
                        {
                            // A 138 answer with an empty batch throws; this is not a WebException,
                            // so it is not caught below.
                            throw new InvalidOperationException("Falha no Processamento da Requisição de Distribuição de DF-e.");
                        }

                        for (int i = 0; i < retDistDFeInt.loteDistDFeInt.Length; i++)
                        {
                            var loteDistDFeInt = retDistDFeInt.loteDistDFeInt[i];

                            var schema = loteDistDFeInt.schema;
                            // Each document arrives compressed and is unpacked before its schema
                            // decides how it is read.
                            var descompactado = CompressUtils.UnZip(loteDistDFeInt.XmlNfe);

                            var nsu = Convert.ToString(loteDistDFeInt.NSU);

                            string chNFe = null;
                            DateTime? dhEmi = null;
                            DateTime? dhRecbto = null;
                            decimal vNF = 0;
                            string xNome = null;

                            // Procura a Nota de Entrada / Emitida e Autorizada
                            if (schema.StartsWith("resNFe")) // Resumo de NF-e // [NS: http://www.portalfiscal.inf.br/nfe] v1.01
                            {
                                var resNFe = descompactado.XmlDeserialize<resNFe>();

                                // Only summaries with tpNF 1 and cSitNFe 1 are reported; all other
                                // summaries and schemas leave chNFe null and are skipped.
                                if (resNFe.tpNF == 1 && resNFe.cSitNFe == 1)
                                {
                                    chNFe = resNFe.chNFe;
                                    dhEmi = resNFe.dhEmi;
                                    dhRecbto = resNFe.dhRecbto;
                                    xNome = resNFe.xNome;
                                    vNF = resNFe.vNF;
                                }
                            }

                            if (string.IsNullOrEmpty(chNFe)) // se chNFe não esta preenchido provavelmente veio como a nota final do distribuições
                            {
                                continue;
                            }

                            var nFeDistDFeInteresseLoteResult = new NFeDistDFeInteresseLoteResult
                            {
                                NSU = nsu,
                                chNFe = chNFe,
                                dhEmi = dhEmi,
                                dhRecbto = dhRecbto,
                                xNome = xNome,
                                vNF = vNF,
                            };

                            result.Count += 1;

                            // The callback runs synchronously for each document, before the next
                            // one is unpacked.
                            onDocumentosLocalizados?.Invoke(nFeDistDFeInteresseLoteResult);
                        }
                    }
                    else
                    {
                        break;
                    }


                    // The next request resumes from the last NSU the service reported.
                    ultNSU = Convert.ToString(retDistDFeInt.ultNSU);

                    // The loop goes on while the reported last NSU does not exceed maxNSU; equal
                    // values still cause one more request.
                    requererNFeDistDFeInteresse = retDistDFeInt.ultNSU <= retDistDFeInt.maxNSU; // NSU - Número Seqüencial Único
                }
                catch (WebException)
                {
                    // A network failure after at least one document has been reported returns what
                    // was collected so far; before that, the exception propagates.
                    if (result.Count > 0)
                    {
                        return result;
                    }

                    throw;
                }
            }

            return result;
        }

        public static DownloadNFeResult DownloadNFe(IWsService service, string chNFe, string cnpj, X509Certificate2 certificado)
        {
            // Requer a distribuição das informações das NF-es recebidas pelo destinatário 5.5.1.4 / 7.3.14
            var wsRetDistDFeInt = service.DistribuicaoDFeInteresse(cnpj, chNFe, "0", certificado);
            // The query passes the key and ultNSU "0", so the service answers for this one note.
            var retDistDFeInt = wsRetDistDFeInt.RetDistDFeInt;

            var result = new DownloadNFeResult
            {
                cStat = retDistDFeInt.cStat,
                xMotivo = retDistDFeInt.xMotivo,
            };

            // Without 138 the service's status and reason are returned and no XML is set.
            if (retDistDFeInt.cStat == 138)
            {
                // Descompacta os arquivos para serem analisados e extraídas as informações
                if (retDistDFeInt.loteDistDFeInt == null || retDistDFeInt.loteDistDFeInt.Length == 0)
                {
                    throw new InvalidOperationException("Falha no Processamento da Requisição de Distribuição de DF-e.");
                }

                // Percorre a quantidade de Resultados encontrados na distribuição
                for (int i = 0; i < retDistDFeInt.loteDistDFeInt.Length; i++)
                {
                    var loteDistDFeInt = retDistDFeInt.loteDistDFeInt[i];

                    var schema = loteDistDFeInt.schema;
                    var descompactado = CompressUtils.UnZip(loteDistDFeInt.XmlNfe);

                    // The first procNFe document is taken and the loop stops; summaries and other
                    // schemas are ignored.
                    if (schema.StartsWith("procNFe")) // [NS: http://www.portalfiscal.inf.br/nfe] v4.00
                    {
                        nfeProc nfeProc = descompactado.XmlDeserialize<nfeProc>();

                        result.nfeProc = nfeProc;
                        // DownloadNFeXml holds only the NFe part re-serialized, while
                        // DownloadProcessoXml keeps the unpacked text as received.
                        result.DownloadNFeXml = nfeProc.NFe.XmlSerialize().OuterXml;
                        result.DownloadProcessoXml = descompactado;
                        break;
                    }
                }

                // A 138 answer with no full document is reported with status 633 and a fixed
                // reason.
                if (result.nfeProc == null)
                {
                    result.cStat = 633;
                    result.xMotivo = "NF-e indisponível para download devido a ausência de Manifestação do Destinatário.";
                }
            }

            return result;
        }
        #endregion NFeDownload

        #region ManifestacaoDestinatarioNFe

        /// <summary>
        /// O objetivo deste serviço é permitir que o destinatário declare para o ambiente 
        /// nacional se a operação descrita na NF-e deu origem a uma transferência de
        /// propriedade ou não, mesmo quando a NF-e não foi emitida contra o CNPJ do
        /// destinatário.
        /// </summary>
        /// <param name="sequenciaEvento">Manifestação do Destinatário: Sequencia do Evento inicial para cada NFe recebida: 1
        /// Diligência SEFAZ (Uruguai): Não informar
        /// </param>
        /// <param name="chaveNFe">
        /// Manifestação do Destinatário: Chave de acesso da NF-e para qual o ator deseja apresentar a manifestação
        /// Diligência SEFAZ (Uruguai): Não informar
        /// </param>
        /// <param name="tipoEvento">
        /// Manifestação do Destinatário: Evento de Manifestação escolhido pelo transportador, nas opções 210200, 210210, 210220, 210240 e 210241
        /// Diligência SEFAZ (Uruguai): Não informar
        /// </param>
        /// <param name="justificativa">
        /// Manifestação do Destinatário: Justificativa somente para Operação não Realizada(210240).
        /// Diligência SEFAZ (Uruguai): Justificativa do Evento de CCe(não utilizar caracter 'acento')
        /// </param>
        /// <param name="cnpj">CNPJ do Transportador</param>
        public static ManifestacaoDestinatarioResult ManifestacaoDestinatario(IWsService service, int sequenciaEvento, string chaveNFe,
            TipoEventoManifestacaoDestinatario tipoEvento, string justificativa, string cnpj, X509Certificate2 certificado)
        {
            // The result first holds the batch-level answer and the raw service answer; the event
            // status replaces it only when an event answer exists.
            var result = new ManifestacaoDestinatarioResult();

            // Gerar codigo do lote
            var serie = NFeUtils.GetSerieFromChave(chaveNFe);
            var numero = NFeUtils.GetNumeroFromChave(chaveNFe);
            // The lot id is built from the key's series and padded number, as for cancellation.
            long id = Convert.ToInt64(serie + StringUtils.PadLeftZero(numero, 9));

            var wsRetEnvEvento = service.ManifestacaoDestinatarioNFe(justificativa, cnpj, chaveNFe, sequenciaEvento, id, tipoEvento, certificado);
            var retEnvEvento = wsRetEnvEvento.RetEnvEvento;

            result.cStat = retEnvEvento.cStat;
            result.xMotivo = retEnvEvento.xMotivo;
            result.WsRetEnvEvento = wsRetEnvEvento;
            result.Mensagem = $"{DateTime.Now} - {retEnvEvento.cStat} - {retEnvEvento.xMotivo}";

            // Only the first event answer is read, and only when the batch status is 128.
            if (retEnvEvento.cStat == 128 && retEnvEvento.retEvento?.Length > 0)
            {
                var infEvento = retEnvEvento.retEvento.FirstOrDefault()?.infEvento;
                if (infEvento != null)
                {
                    // The registration time is parsed with CultureUtils.PT_BR and appears only in
                    // the message.
                    var dhRegEvento = ConvertibleUtils.ToDateTime(infEvento.dhRegEvento, CultureUtils.PT_BR);
                    result.cStat = infEvento.cStat;
                    result.xMotivo = infEvento.xMotivo;
                    result.Mensagem = $"{dhRegEvento} - {infEvento.cStat} - {infEvento.xMotivo}";
                }
            }

            return result;
        }


        #endregion ManifestacaoDestinatarioNFe

        #region CartaCorrecaoNFe

        /// <summary>
        /// O objetivo deste serviço é permitir aos contribuintes o envio de Cartas de Correção Eletrônica (CCe), 
        /// vinculadas à respectiva NF-e, com vistas a regularizar erro ocorrido na emissão de um documento fiscal.
        /// </summary>
        /// <param name="sequenciaEvento">
        /// Carta de Correção: Sequencia de Cce: Informe a sequência do evento começando de 1.
        /// Diligência SEFAZ (Uruguai): Não informar
        /// </param>
        /// <param name="chNFe">
        /// Carta de Correção: Chave da Nota que recebera a Carta de Correção
        /// Diligência SEFAZ (Uruguai): Chave da Nota que recebera a Carta de Correção
        /// </param>
        /// <param name="correcao">
        /// Carta de Correção: Correção com o número mínimo de 15 e máximo de 1000 caracteres.
        /// Diligência SEFAZ (Uruguai): Correção com o número mínimo de 15 e máximo de 1000 caracteres. (não utilizar caracter 'acento')
        /// </param>
        /// <param name="cnpj">CNPJ do Transportador</param>
        /// <param name="certificado"></param>
        public static CartaCorrecaoNFeResult CartaCorrecaoNFe(IWsService service, int sequenciaEvento, string chNFe, string correcao, string cnpj, X509Certificate2 certificado)
        {
            // Consultar a NFe antes de executar a carta de correção
            RetConsSitNFe retConsSitNFe = service.ConsultarSituacaoNFe(chNFe, certificado).RetConsSitNFe;

            // A note that is not authorized returns its situation status and nothing is sent.
            var result = new CartaCorrecaoNFeResult
            {
                cStat = retConsSitNFe.cStat,
                xMotivo = retConsSitNFe.xMotivo,
                Mensagem = $"{DateTime.Now} - {retConsSitNFe.cStat} - {retConsSitNFe.xMotivo}",
            };

            if (NFeStatus.IsAutorizada(retConsSitNFe.cStat))
            {
                // Evento de Carta de Correção já registrado na SEFAZ
                // Validação por causa que se erre algo na carta, não tem como recuperar o que foi enviado.
                // Será impresso a caca da primeira carta independente de quantas forem feitas depois
                var procEventoNFe = retConsSitNFe.procEventoNFe?.FirstOrDefault(p => p.evento?.infEvento?.tpEvento == 110110 && p.evento.infEvento.nSeqEvento == sequenciaEvento);
                // An event already stored with the same sequence is returned as it stands, and no
                // new letter is sent. Its retEvento and infEvento must be present.
                if (procEventoNFe != null)
                {
                    var infEvento = procEventoNFe.retEvento.infEvento;
                    var dhRegEvento = ConvertibleUtils.ToDateTime(infEvento.dhRegEvento, CultureUtils.PT_BR);
                    result.cStat = infEvento.cStat;
                    result.xMotivo = infEvento.xMotivo;
                    result.Mensagem = $"{dhRegEvento} - {infEvento.cStat} - {infEvento.xMotivo}";
                    result.InfEvento = infEvento;
                    result.Evento = procEventoNFe.evento;
                    return result;
                }

                #region Request

                // Gerar codigo do lote
                var serie = NFeUtils.GetSerieFromChave(chNFe);
                var numero = NFeUtils.GetNumeroFromChave(chNFe);
                // The lot id is built from the key's series and padded number, as for
                // cancellation.
                long id = Convert.ToInt64(serie + StringUtils.PadLeftZero(numero, 9));

                #endregion Request

                #region Response

                // The batch answer replaces the situation values before the event status is
                // checked.
                var wsRetEnvEvento = service.CartaCorrecaoNFe(correcao, cnpj, chNFe, sequenciaEvento, id, certificado);
                var retEnvEvento = wsRetEnvEvento.RetEnvEvento;
                result.cStat = retEnvEvento.cStat;
                result.xMotivo = retEnvEvento.xMotivo;
                result.Mensagem = $"{DateTime.Now} - {retEnvEvento.cStat} - {retEnvEvento.xMotivo}";

                // With status 128 and an event answer, the event status replaces the batch status
                // and both the event answer and the sent event are attached.
                if (retEnvEvento.cStat == 128 && retEnvEvento.retEvento?.Length > 0)
                {
                    var infEvento = retEnvEvento.retEvento.FirstOrDefault()?.infEvento;
                    if (infEvento != null)
                    {
                        var dhRegEvento = ConvertibleUtils.ToDateTime(infEvento.dhRegEvento, CultureUtils.PT_BR);
                        result.cStat = infEvento.cStat;
                        result.xMotivo = infEvento.xMotivo;
                        result.Mensagem = $"{dhRegEvento} - {infEvento.cStat} - {infEvento.xMotivo}";
                        result.InfEvento = infEvento;

                        // The sent event is read back from the raw request XML, so Evento holds
                        // exactly what was sent.
                        var envEvento = wsRetEnvEvento.XmlRequest.OuterXml.XmlDeserialize<envEvento>();
                        result.Evento = envEvento?.evento?.FirstOrDefault();

                    }
                }

                #endregion Response
            }

            return result;
        }

        #endregion CartaCorrecaoNFe

        #region ProcessoNFe
        /// <summary>
        /// Returns the processed XML only for an authorized note, and null for any other status.
        /// Unlike the send paths, it does not apply the other-emitter or date checks.
        /// </summary>
        public static string GerarProcessoNFe(IWsService service, string chNFe, string xml, X509Certificate2 certificado)
        {
            var retConsSitNFe = service.ConsultarSituacaoNFe(chNFe, certificado).RetConsSitNFe;

            if (NFeStatus.IsAutorizada(retConsSitNFe.cStat))
            {
                return AutorizarUsoNFe(service, xml, retConsSitNFe.protNFe).XmlProcessoNFe;
            }
            return null;
        }
        #endregion ProcessoNFe

        #region Helpers

        /// <summary>
        /// Returns the chosen event's registration time parsed with CultureUtils.PT_BR. Without an
        /// event answer it falls back to the situation's receipt time, which may also be null.
        /// </summary>
        private static DateTime? GetDhRegEvento(RetConsSitNFe retConsSitNFe)
        {
            var procEventoNFe = GetProcEventoNFe(retConsSitNFe);
            var infEvento = procEventoNFe?.retEvento?.infEvento;
            var dhRegEvento = infEvento != null ? ConvertibleUtils.ToDateTime(infEvento.dhRegEvento, CultureUtils.PT_BR) : (DateTime?)null;
            return dhRegEvento ?? retConsSitNFe.dhRecbto;
        }

        /// <summary>
        /// Only status 613 yields a key, parsed from the reason text; every other status returns
        /// null.
        /// </summary>
        internal static string GetChaveFromRetConsSitNFe(int pcStat, string pxMotivo)
        {
            if (pcStat == 613)
            {
                return NFeUtils.GetChaveFromMotivo(pxMotivo);
            }

            return null;
        }
        #endregion Helpers
    }
}
