/*
 * Issues an NF-e (model 55) or NFC-e (model 65) for a sale, prints its DANFE, and wraps the calls
 * to the remote management system and the local NF-e records. GerarAssinarValidarEnviarNFe runs in
 * order: it reserves a number remotely for model 55, starts the local NF-e record, builds and
 * signs the XML, sends it for authorization or falls back to offline contingency for NFC-e,
 * finalizes the record, and then prints. Printing goes through ImprimirNFe, which chooses the
 * DANFE layout from the model in the access key and builds the printer configuration from
 * AppConfig. The other helpers read the NFC-e series from AppConfig, fetch remote data with fixed
 * timeouts, and delete or query local NF-e rows.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.NFe.Business;
using Veltatec.NFe.Business.BusinessArgs;
using Veltatec.NFe.Client.Exceptions;
using Veltatec.NFe.Client.Helpers;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Impressao.NFCe;
using Veltatec.NFe.Impressao.NFe;
using Veltatec.NFe.Impressao.Utils;
using Veltatec.NFe.Impressao.WinForms.Utils;
using Veltatec.NFe.Model.InfNFe.Identificacao;
using Veltatec.NFe.Util.Utils;
using Veltatec.Serialization;
using Veltatec.Win.UI;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using Veltatec.Win.UI.Extensions;
using Newtonsoft.Json.Linq;
using PelnoDex.PDV.Args;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Sistema;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Linq.Expressions;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Newtonsoft.Json;
using PelnoDex.PDV.Business;

namespace PelnoDex.PDV.Helpers
{
    /// <summary>
    ///     Esta classe é responsável por realizar todo o processo de preenchimento, validação, assinatura e envio da NFe/NFCe.
    /// </summary>
    public static partial class NFeHelper
    {
        #region GerarAssinarValidarEnviarNFe

        private static readonly object _serviceLock = new object();

        /// <summary>
        /// Progress is reported only through the optional callbacks in actions. Validation and
        /// generation failures surface as XmlException, and a refused or failed authorization
        /// surfaces as NFeProcessoException. Declining the management-system question raises
        /// OperationCanceledException. A record that already holds a protocol is finalized and
        /// printed without being rebuilt or resent.
        /// </summary>
        private static async Task GerarAssinarValidarEnviarNFe(VendaVO venda,
                                                               NFeOpcaoEmissaoData opcaoEmissaData,
                                                               X509Certificate2 certificado,
                                                               BusinessArgs.GerarAssinarValidarEnviarNFeActtions actions)
        {
            // Each callback may be null and is only invoked through ?., so a caller can pass just
            // the ones it displays. For onAntesImprimirNFe, a null callback counts as consent to
            // print.
            var onIniciaNFeNoGestor = actions.OnIniciaNFeNoGestor;
            var onGeraAssinaValidaXml = actions.OnGeraAssinaValidaXml;
            var onEnviaNFe = actions.OnEnviaNFe;
            var onFalhaEnvioNFe = actions.OnFalhaEnvioNFe;
            var onRecebeProtocolo = actions.OnRecebeProtocolo;
            var onGeraNFeEmContingencia = actions.OnGeraNFeEmContingencia;
            var onAntesImprimirNFe = actions.OnAntesImprimirNFe;
            var onGravaNFe = actions.OnGravaNFe;
            var onImprimeNFe = actions.OnImprimeNFe;
            var onFalhaImpressaoNFe = actions.OnFalhaImpressaoNFe;

            // 1ª Recupera o modelo.
            var modelo = GetModeloDocumento(venda);

            // 2ª Inicia NF-e/NFC-e pendente no sistema gestor.
            var owner = Global.FrmMain;
            // A model 55 number is reserved remotely when the sale has no series, still carries
            // the NFC-e series, or has no number. For example, a sale moved from NFC-e to NF-e
            // that keeps series AppConfig.Nfce.Serie gets a new series and number here.
            if (IsModelo55(modelo) && (string.IsNullOrEmpty(venda.Serie) || venda.Serie == AppConfig.Nfce.Serie || (venda.NumeroNf == null)))
            {
                onIniciaNFeNoGestor?.Invoke($@"Iniciando {modelo.Description()} no Sistema Gestor");

                try
                {
                    var nfeIniciadaResult = IniciarNFeNoSistemaGestor(venda);
                    // The series and number returned by the management system are written onto the
                    // sale before the local NF-e record is started from it.
                    VendaBusiness.AlterarModeloVenda(venda, (int)modelo, nfeIniciadaResult.Serie, nfeIniciadaResult.Numero);
                }
                catch (Exception ex)
                {
                    // ShowQuestion shows the error and asks whether to continue. Answering No
                    // aborts the whole emission before NfeBusiness.IniciarNFe runs. Answering Yes
                    // carries on with the sale's current series and number.
                    if (!ShowQuestion(ex.Message))
                        throw new OperationCanceledException();
                }
            }

            // The receipt, protocol and XML already stored on this record seed the locals below.
            // This is what lets a second call on a protocolled record skip straight to finalizing
            // and printing.
            var nfe = NfeBusiness.IniciarNFe(venda);

            int? cStat = null;
            string xMotivo = null;
            string nRec = nfe.NumeroRecibo;
            string nProt = nfe.NumeroProtocolo;
            string procNFeXml = nfe.XmlProcessoNFe;
            string nfeXml = nfe.XmlNFe;
            // When a protocol already exists, the whole generate-and-send block is skipped. In
            // that case chNFe stays empty and cStat and xMotivo stay null when passed to
            // FinalizarNFe.
            var isProtocolada = !string.IsNullOrEmpty(nProt);
            var chNFe = string.Empty;
            var modeloDescricao = modelo.Description();
            var dataHoraEmissao = GetDataHoraEmissaoNFe(venda, opcaoEmissaData);

            if (!isProtocolada)
            {
                NFeXmlResult nfeGeradaResult;
                try
                {
                    // An NFC-e whose emission time is more than four minutes old is switched to
                    // offline contingency before the XML is built. Because the type is then no
                    // longer Normal, the send block below is skipped.
                    if (IsDataHoraEmissaoRequerEmissaoNFCeEmContingencia(modelo, dataHoraEmissao))
                        AtribuirTipoEmissaoNFe(nfe, TipoEmissao.ContingenciaOffLine);

                    nfeGeradaResult = GerarVersaoAssinadaValidada(nfe);
                }
                catch (System.Xml.Schema.XmlSchemaValidationException ex)
                {
                    var msgFalha = GetMensagemFalhaGerarAssinarValidarNFe(nfe, ex);
                    LogHelper.GravarLogTask(ex, msgFalha, SistemaLogTipoEnum.Erro);
                    VendaHelper.IncluirFalhaVenda(venda, ex);
                    if (IsModelo55(modelo))
                        throw new XmlException(msgFalha, ex);

                    var pMsg = Debugger.IsAttached ? msgFalha : @"Falha de validação de schema XML";
                    nfeGeradaResult = GerarVersaoAssinadaValidada(nfe, pMsg);
                }
                catch (XmlException ex)
                {
                    // XML errors are logged and recorded as a sale failure, then rethrown
                    // unchanged. Any other exception gets the same logging and is wrapped in
                    // XmlException, so generation failures reach the caller as one exception type.
                    LogHelper.GravarLogTask(ex, GetMensagemFalhaGerarAssinarValidarNFe(nfe, ex), SistemaLogTipoEnum.Erro);
                    VendaHelper.IncluirFalhaVenda(venda, ex);
                    throw;
                }
                catch (Exception ex)
                {
                    var msgFalha = GetMensagemFalhaGerarAssinarValidarNFe(nfe, ex);
                    LogHelper.GravarLogTask(ex, msgFalha, SistemaLogTipoEnum.Erro);
                    VendaHelper.IncluirFalhaVenda(venda, ex);
                    throw new XmlException(msgFalha, ex);
                }

                var isGerarNFeEmContingencia = false;
                // Only a Normal emission type is sent or checked against the service status. A
                // record already in contingency keeps its locally generated XML.
                if (GetTipoEmissao(nfe.TipoEmissao) == TipoEmissao.Normal)
                {
                    if (IsModelo65(modelo) && !AppConfig.Nfce.IsOnlineServicoSefaz)
                    {
                        //*************************************************
                        //* NFCe - Servidor SEFAZ consta como offline.
                        //*************************************************
                        var cStatusServicoSefaz = AppConfig.Nfce.cStatusServicoSefaz;
                        var xMotivoServicoSefaz = AppConfig.Nfce.xMotivoServicoSefaz;
                        // When the cached service status code is one of the listed values, no
                        // contingency is generated. Since nothing was protocolled, the NFC-e
                        // branch below then cancels the sale by throwing.
                        isGerarNFeEmContingencia = !cStatusServicoSefaz.In(252, 280, 281, 282, 284, 285, 286, 289);
                        xMotivo = $@"Consulta Status Servidor: {cStatusServicoSefaz} - {xMotivoServicoSefaz}";
                    }
                    else
                    {
                        onEnviaNFe?.Invoke($@"Enviando {modeloDescricao}");
                        // Verifica o STATUS.
                        var isProcessado = false;
                        var progress = new Progress<string>(message => { LogHelper.GravarLogTask(MethodBase.GetCurrentMethod(), message, SistemaLogTipoEnum.Informacoes); });

                        // The loop ends only through a branch that sets isProcessado. A generic
                        // exception records the message and ends the loop without a protocol.
                        do
                        {
                            try
                            {
                                // ConfigureAwait(false) lets the rest of this method, including
                                // the later callbacks, FinalizarNFe and the print request,
                                // continue on a thread-pool thread rather than the UI thread.
                                var nfeAutorizacaoResult = await AutorizarNFeAsync(nfeGeradaResult.NFeXmlAssinado, modelo, progress).ConfigureAwait(false);

                                cStat = nfeAutorizacaoResult.cStat;
                                xMotivo = nfeAutorizacaoResult.xMotivo;

                                // Only an authorized status counts as protocolled. A denied status
                                // stores the receipt, protocol and proc XML, but isProtocolada
                                // stays false, so the block below throws before anything is
                                // finalized.
                                isProtocolada = NFeStatusHelper.IsAutorizada(cStat);

                                // This check comes before the authorized or denied test. A status
                                // it accepts therefore always leads to contingency, whatever the
                                // other checks would say.
                                if (NfeBusiness.IsStatusQuePermiteOffline(cStat))
                                {
                                    // Só gera offline caso o status permite.
                                    isGerarNFeEmContingencia = true;
                                    isProcessado = true;
                                }
                                else if (NFeStatusHelper.IsAutorizada(cStat) || NFeStatusHelper.IsDenegada(cStat))
                                {
                                    isProcessado = true;
                                    nRec = nfeAutorizacaoResult.nRec;
                                    nProt = nfeAutorizacaoResult.nProt;
                                    procNFeXml = nfeAutorizacaoResult.NFeProcXml?.OuterXml;

                                    onRecebeProtocolo?.Invoke($@"{cStat} - {xMotivo}");
                                }
                                else
                                {
                                    isProcessado = true;
                                }
                            }
                            catch (WebException ex)
                            {
                                // Transport failures and timeouts are treated as reasons to issue
                                // the NFC-e offline. They get the fixed codes 999 and 997, which
                                // then appear in the failure text.
                                cStat = 999; // Erro Web Service
                                xMotivo = ex.Message;
                                isGerarNFeEmContingencia = true;
                                isProcessado = true;
                            }
                            catch (OperationCanceledException ex)
                            {
                                cStat = 997; // Tempo Resposta Sefaz
                                xMotivo = ex.Message;
                                isGerarNFeEmContingencia = true;
                                isProcessado = true;
                            }
                            catch (Exception ex)
                            {
                                // Any other error records its message but leaves cStat unchanged
                                // and does not set contingency. For an NFC-e this ends in
                                // cancellation, with text such as "0 - <message>" because of cStat
                                // ?? 0.
                                xMotivo = ex.Message;
                                isProcessado = true;
                            }
                        }
                        while (!isProcessado);
                    }

                    if (!isProtocolada)
                    {
                        var xMotivoFalha = $@"{cStat ?? 0} - {xMotivo}";
                        var msgFalhaAoProtocolarProcessar = $@"Falha ao autorizar {modeloDescricao} série {nfe.Serie} número {nfe.NumeroNf}";

                        // Model 55 never falls back to contingency. Any unprotocolled result,
                        // including a denial, throws NFeProcessoException with the series, number
                        // and reason.
                        if (IsModelo55(modelo))
                        {
                            cancelarVenda();
                        }
                        else if (isGerarNFeEmContingencia)
                        {
                            // The XML is regenerated as offline contingency, and the result
                            // replaces nfeGeradaResult, so the contingency XML and key are the
                            // ones saved below.
                            nfeGeradaResult = GerarVersaoAssinadaValidada(nfe, xMotivo);
                        }
                        else
                        {
                            cancelarVenda();
                        }

                        // cancelarVenda always throws. Because of that, the diagnostic log that
                        // follows runs only on the contingency path.
                        void cancelarVenda()
                        {
                            var msgFalha = $@"{msgFalhaAoProtocolarProcessar}: {xMotivoFalha}";
                            throw new NFeProcessoException(msgFalha);
                        }

                        var msgLog = $@"{msgFalhaAoProtocolarProcessar}: {xMotivoFalha}";
                        LogHelper.GravarLogTask(MethodBase.GetCurrentMethod(), msgLog, SistemaLogTipoEnum.Diagnostico);
                    }
                }
                // The signed XML is preferred. The unsigned XML is used only when nfeXml is still
                // empty, which happens when the stored XmlNFe was empty and no signed XML was
                // produced.
                if (!string.IsNullOrEmpty(nfeGeradaResult.NFeXmlAssinado?.OuterXml))
                    nfeXml = nfeGeradaResult.NFeXmlAssinado.OuterXml;

                if (string.IsNullOrEmpty(nfeXml) && !string.IsNullOrEmpty(nfeGeradaResult.NFeXml?.OuterXml))
                    nfeXml = nfeGeradaResult.NFeXml.OuterXml;

                // The access key comes from the last generation, so after a contingency rebuild it
                // is the key of the contingency XML.
                chNFe = nfeGeradaResult.chNFe;
            }

            // Finaliza e salva NF-e autorizada (ou NF-e "impressa", quando NFC-e em contingência).
            onGravaNFe?.Invoke($@"Concluindo envio da {modeloDescricao}");
            // Whatever the outcome of authorization, the record is finalized with the values
            // collected above. Failed cases do not reach this point because they threw earlier.
            NfeBusiness.FinalizarNFe(nfe, nfeXml, chNFe, cStat, xMotivo, nRec, nProt, procNFeXml);
            onGravaNFe?.Invoke($@"{modeloDescricao} concluída");

            //***************
            // IMPRESSÃO NFE
            //***************
            var podeImprimirDanfe = isProtocolada || (IsModelo65(modelo) && IsTipoEmissaoOffLine(nfe.TipoEmissao));
            // Without a protocol, only an NFC-e whose emission type counts as offline may be
            // printed. Other cases return after finalizing.
            if (!podeImprimirDanfe)
                return;

            // Dá a chance do usuário não imprimir a DANFE.
            var isConfirmouImpressaDanfe = onAntesImprimirNFe?.Invoke(modeloDescricao) ?? true;
            if (isConfirmouImpressaDanfe)
                ImprimirNFe(nfe, onImprimeNFe, onFalhaImpressaoNFe);

            // Builds, signs and validates the XML. A contingency reason first turns the NFC-e
            // into an offline emission, and that XML is not checked against the schema again.
            NFeXmlResult GerarVersaoAssinadaValidada(NfeVO nfeGerar, string motivoContingencia = null)
            {
                // IsValidarXml also requires AppConfig.Nfce.IsValidarXml to be on, and this
                // setting applies to model 55 as well.
                if (motivoContingencia != null)
                {
                    onGeraNFeEmContingencia?.Invoke($@"Gerando {modeloDescricao} em contingência: {motivoContingencia}");
                    AtribuirTipoEmissaoNFe(nfeGerar, TipoEmissao.ContingenciaOffLine);
                }

                onGeraAssinaValidaXml?.Invoke($@"Gerando {modeloDescricao}");
                var args = new BusinessArgs.GerarNfeBusinessArgs
                {
                    Venda = venda,
                    NFe = nfeGerar,
                    DataHoraEmissao = dataHoraEmissao,
                    IsValidarXml = motivoContingencia == null && AppConfig.Nfce.IsValidarXml
                };
                return GerarAssinarValidarNFeXml(GetCertificadoDigital(), args);
            }

            string GetMensagemFalhaGerarAssinarValidarNFe(NfeVO nfeFalha, Exception ex)
            {
                return $@"Falha ao gerar {modeloDescricao} série {nfeFalha.Serie} número {nfeFalha.NumeroNf}: {ex.Message}";
            }

            bool ShowQuestion(string msg)
            {
                // The dialog runs on the owner form's thread through InvokeIfRequired, and only a
                // Yes answer returns true. Two line breaks separate the error text from the
                // question.
                return owner.InvokeIfRequired(form => PMessageBox.Show(form, msg + NewLine(2) + "Deseja continuar?", modelo.Description(),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes);
            }
        }

        #endregion GerarAssinarValidarEnviarNFe

        #region [ImprimirNFe *]

        /// <summary>
        /// The logo is read from a path relative to the current working directory and re-encoded as
        /// JPEG. A missing file or any read or decode error yields an empty array, so printing
        /// continues without a logo.
        /// </summary>
        private static byte[] GetLogomarca()
        {
            // Obtém a logomarca do cupom fiscal.
            try
            {
                var fileInfo = new FileInfo(@"Imagens\ImgLogoNFCe.jpg");
                if (!fileInfo.Exists)
                    return new byte[0];

                using (var img = Image.FromFile(fileInfo.FullName))
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        img.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                        return memoryStream.ToArray();
                    }
                }
            }
            catch
            {
                return new byte[0];
            }
        }

        /// <summary>
        /// This overload accepts only NFC-e XML: the model is taken from the access key inside the
        /// document, and model 55 is rejected.
        /// </summary>
        private static void ImprimirNFe(XmlDocument xmlDoc)
        {
            var chave = NFeUtils.GetChaveFromXml(xmlDoc);
            var modelo = NFeUtils.GetModeloFromChave(chave);
            if (IsModelo55(modelo))
                throw new InvalidOperationException($@"Modelo '{modelo}' inválido para essa operação.");

            var conf = GetConfiguracaoDanfeNfce();
            DanfeUtils.ImprimirDanfeNfce(xmlDoc, conf);
        }

        /// <summary>
        /// A null record is ignored. A model 55 record without proc XML is refused before any
        /// printing starts. The print work and its completion handler are handed to
        /// TaskUtils.RunContinueWith on TaskScheduler.Default, and CompletePrintingTask logs the
        /// outcome and reports it through the callbacks.
        /// </summary>
        public static void ImprimirNFe(NfeVO nfe, Action<string> onImprimeNFe, Action<string> onFalhaImpressaoNFe)
        {
            if (nfe == null)
                return;

            if (IsModelo55(nfe.Modelo) && string.IsNullOrEmpty(nfe.XmlProcessoNFe))
                throw new InvalidOperationException($@"NF-e modelo {nfe.Modelo} série {nfe.Serie} número {nfe.NumeroNf} não protocolada.");

            var modeloDescricao = GetModeloDocumento(nfe.Modelo).Description();
            TaskUtils.RunContinueWith(DoPrintingTask, CompletePrintingTask, TaskScheduler.Default);

            void DoPrintingTask()
            {
                onImprimeNFe?.Invoke($@"Imprimindo {modeloDescricao} série {nfe.Serie} número {nfe.NumeroNf}");
                // The proc XML is what gets printed for both models. ImprimirProcessoNFe picks the
                // NF-e or NFC-e layout from the key inside it.
                ImprimirProcessoNFe(nfe.XmlProcessoNFe.GetXmlDocument());
            }

            void CompletePrintingTask(TaskCompletionResult result)
            {
                if (result.Exception == null)
                {
                    var msg = $@"{modeloDescricao} série {nfe.Serie} número {nfe.NumeroNf} impressa";
                    LogHelper.GravarLogTask(MethodBase.GetCurrentMethod(), msg, SistemaLogTipoEnum.Informacoes);
                    onImprimeNFe?.Invoke(msg);
                }
                else
                {
                    var msg = $@"Falha ao imprimir {modeloDescricao} série {nfe.Serie} número {nfe.NumeroNf}: {result.Exception.Message}";
                    LogHelper.GravarLogTask(MethodBase.GetCurrentMethod(), msg, SistemaLogTipoEnum.Erro);
                    onFalhaImpressaoNFe?.Invoke(msg);
                }
            }
        }

        /// <summary>
        ///     Imprime o processo de NF-e/NFCe.
        /// </summary>
        public static void ImprimirNFe(VendaVO venda, Action<string> onImprimeNFe, Action<string> onFalhaImpressaoNFe)
        {
            // A sale without an Id returns silently. Otherwise the sale's NF-e is loaded in its
            // own entity manager, and the method throws when there is no NF-e row or no generated
            // XML.
            if (venda?.Id == null)
                return;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var nfe = new NfeVO();
                // Only the XML, model, series and number columns are loaded for the NF-e that belongs to this sale.
                nfe = EntityUtils.GetEntityByCriteria(em, nfe, ExpressionList.New(() => nfe.XmlNFe, () => nfe.XmlProcessoNFe, () => nfe.Modelo, () => nfe.Serie, () => nfe.NumeroNf), DetachedCriteria.New(() => nfe.Venda.Id == venda.Id));

                if (nfe == null)
                    throw new InvalidOperationException($@"Não foi gerada NF-e para a venda '{venda.Id}'.");

                if (nfe.XmlNFe == null)
                    throw new InvalidOperationException($@"Não foi gerado XML para a NF-e modelo {nfe.Modelo} série {nfe.Serie} número {nfe.NumeroNf}.");

                //***************
                // IMPRESSÃO NFE
                //***************
                ImprimirNFe(nfe, onImprimeNFe, onFalhaImpressaoNFe);
            }
        }

        /// <summary>
        /// The DANFE layout and its configuration come from the model encoded in the access key,
        /// not from the record's Modelo field. Any model other than 55 is printed as NFC-e.
        /// </summary>
        private static void ImprimirProcessoNFe(XmlDocument xmlDoc)
        {
            var chave = NFeUtils.GetChaveFromXml(xmlDoc);
            var modelo = NFeUtils.GetModeloFromChave(chave);
            // 55 - NFe
            // 65 - NFCe
            if (IsModelo55(modelo))
            {
                var conf = GetConfiguracaoDanfeNfe();
                DanfeUtils.ImprimirDanfeNfe(xmlDoc, conf);
            }
            else
            {
                var conf = GetConfiguracaoDanfeNfce();
                DanfeUtils.ImprimirDanfeNfce(xmlDoc, conf);
            }
        }

        private static ConfiguracaoDanfeNfce GetConfiguracaoDanfeNfce()
        {
            // The NFC-e configuration uses the NFC-e printer setting, the logo, the line spacing
            // between coupons, and the one-line item detail flags from AppConfig.Nfce.
            var conf = new ConfiguracaoDanfeNfce(DanfePathUtils.GetDanfePath(""), GetLogomarca(), GetLinhasEntreCupons())
            {
                Impressora = PrintEngineHelper.GetPrinterName(AppConfig.Nfce.Impressora),
                IsDetalheEmUmaLinha = AppConfig.Nfce.IsImprimirDetalheUmaLinhaDanfe,
                IsDetalheEmUmaLinhaConcatenada = AppConfig.Nfce.IsImprimirDetalheUmaLinhaConcatenadaDanfe
            };
            return conf;
        }

        private static ConfiguracaoDanfeNfe GetConfiguracaoDanfeNfe()
        {
            // The NF-e configuration uses the same DANFE path and logo but the printer from
            // AppConfig.Nfe, and it has no coupon or detail-line options.
            var conf = new ConfiguracaoDanfeNfe(DanfePathUtils.GetDanfePath(""), GetLogomarca())
            {
                Impressora = PrintEngineHelper.GetPrinterName(AppConfig.Nfe.Impressora)
            };
            return conf;
        }

        #endregion [ImprimirNFe *]

        #region [AtualizarUltimoNumeroNFCe *]

        public static bool ContemSerieNFCeValida()
        {
            // The configured series must parse as an integer greater than zero. For example, "1"
            // and "001" are valid, while "0", "" and "A" are not.
            return int.TryParse(AppConfig.Nfce.Serie, out var serie) && serie > 0;
        }

        public static bool ContemSerieNFCeValida(out int serieOut)
        {
            return int.TryParse(AppConfig.Nfce.Serie, out serieOut) && serieOut > 0;
        }

        /// <summary>
        ///     Atualiza o número da última NFC-e da série do dispositivo.
        /// </summary>
        public static void AtualizarUltimoNumeroNFCe(Form owner)
        {
            // The parsed number is converted back to text, so a configured series "001" is sent as
            // "1". With no valid series, nothing is requested.
            if (ContemSerieNFCeValida(out var serie))
                _AtualizarUltimoNumeroNFCe(Convert.ToString(serie), owner);
        }

        private static void _AtualizarUltimoNumeroNFCe(string serie, Form owner)
        {
            // The request uses a 15_000 timeout and the variant that does not throw, and failures
            // are reported with the series in the message.
            DataSyncHelper.ReceiveWithoutThrowException(owner, r => r.AtualizarUltimoNumeroNFCe(serie), 15_000,
                () => $@"Falha ao atualizar último número da NFC-e série {serie}", true);
        }

        public static double ReceiveAndGetNfceUltimoNumero(int empresaId, string ip, string porta, string diretorioVirtual, string serie)
        {
            var receive = new ReceiveData();
            receive.Configure(15_000, empresaId, ip, porta, diretorioVirtual);
            // The error handler rethrows the sync error from inside the event, so a receive
            // failure surfaces as an exception from this call instead of being swallowed.
            receive.SyncDataError += (sender, e) => throw e.Error;
            return receive.ReceberNFCeUltimoNumero(serie);
        }

        #endregion [AtualizarUltimoNumeroNFCe *]

        #region [Sistema Gestor]

        public static IList<Model.Models.Operacoes.NotaFiscalPropria.NFePendenteDtoResult> GetNFesPendentes()
        {
            // The variant that does not throw is used with a 15_000 timeout, so a failed lookup is
            // reported through its message delegate rather than raised to the caller.
            return DataSyncHelper.ReceiveWithoutThrowException(
                r => r.GetNFesPendentes(),
                15_000,
                () => @"Falha ao obter NF-es pendentes no Sistema Gestor",
                false);
        }

        public static Model.Models.Operacoes.PreVenda.NFeIniciadaResult IniciarNFeNoSistemaGestor(VendaVO venda)
        {
            // This uses the throwing Send with a 100_000 timeout. GerarAssinarValidarEnviarNFe
            // catches the failure and lets the user decide whether to go on.
            return DataSyncHelper.Send(s => s.IniciarNFe(venda), 100_000, () => @"Falha ao iniciar NF-e no Sistema Gestor");
        }

        public static void AbandonarNFeNoSistemaGestor(VendaVO venda)
        {
            // Abandoning is requested only for a model 55 sale that already has a model, series
            // and number. Anything else returns without contacting the management system.
            if (venda == null) return;

            if (string.IsNullOrEmpty(venda.Modelo) || string.IsNullOrEmpty(venda.Serie) || venda.NumeroNf == null)
                return;

            if (!IsModelo55(venda))
                return;

            DataSyncHelper.SendWithoutThrowException(
                s => s.AbandonarNFe(venda),
                15_000,
                () => $@"Falha ao abandonar NF-e série {venda.Serie} número {venda.NumeroNf} no Sistema Gestor",
                false);
        }

        #endregion [Sistema Gestor]

        #region [NFe *]

        public static NfeVO GetNFeValida(IEntityManager em, VendaVO venda)
        {
            return NfeBusiness.GetNFeValida(em, venda);
        }

        public static bool ContemNFeValida(IEntityManager em, VendaVO venda)
        {
            return NfeBusiness.ContemNFeValida(em, venda);
        }

        /// <summary>
        ///     Retorna se a venda contém NF-e válida.
        /// </summary>
        public static bool ContemNFeValida(VendaVO venda)
        {
            return NfeBusiness.ContemNFeValida(venda);
        }

        /// <summary>
        /// A null sale counts as success. When the sale still has a valid NF-e, the method returns
        /// false before anything is deleted or committed. Otherwise the NF-e is deleted and the
        /// sale's model is changed within one transaction, which is rolled back and rethrown on any
        /// error.
        /// </summary>
        public static bool ExcluirNFe(VendaVO venda)
        {
            if (venda == null) return true;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    // The check takes the same entity manager so that it runs inside this
                    // transaction.
                    if (NfeBusiness.ContemNFeValida(em, venda))
                        return false;

                    NfeBusiness.ExluirNFe(em, venda);
                    VendaBusiness.AlterarModeloVenda(venda, "2", "D");

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return true;
        }

        #endregion [NFe *]

        private static void AtribuirTipoEmissaoNFe(NfeVO Nfe, TipoEmissao tipoEmissao)
        {
            // The enum is passed as its integer value.
            NfeBusiness.AtribuirTipoEmissaoNFe(Nfe, (int)tipoEmissao);
        }

        public static bool IsGerarNfeOuNfceComPagamentoCartaoOuPix(VendaVO venda)
        {
            return IsGerarNfeOuNfceComPagamentoCartaoOuPix(venda, out _, out _);
        }

        /// <summary>
        /// Card payment takes precedence over Pix. When the card setting and a card payment both
        /// apply, contemPix is reported as false even if the sale also has a Pix payment, and each
        /// check needs its AppConfig.Venda switch turned on.
        /// </summary>
        public static bool IsGerarNfeOuNfceComPagamentoCartaoOuPix(VendaVO venda, out bool contemCartao, out bool contemPix)
        {
            contemCartao = AppConfig.Venda.IsGerarNfceAposPagamentosCartao && VendaBusiness.ContemVendaPagamentoCartao(venda);
            if (contemCartao)
            {
                contemPix = false;
                return contemCartao;
            }

            contemPix = AppConfig.Venda.IsGerarNfceAposPagamentosPix && VendaBusiness.ContemVendaPagamentoPix(venda);
            return contemPix;
        }

        private static string NewLine(int total = 1) => StringUtils.NewLine(total);

        private static DateTime GetDataHoraEmissaoNFe(VendaVO venda, NFeOpcaoEmissaoData opcaoEmissaData)
        {
            // Choosing DataAtual uses the current time, so the four-minute contingency check
            // cannot trigger. Any other option keeps the sale's own DataHora.
            return opcaoEmissaData == NFeOpcaoEmissaoData.DataAtual ? DateTime.Now : venda.DataHora;
        }

        private static bool IsDataHoraEmissaoRequerEmissaoNFCeEmContingencia(ModeloDocumento modelo, DateTime dataHoraEmissao)
        {
            if (!IsModelo65(modelo)) return false;
            // Only NFC-e is affected, and the age must be strictly over four minutes. For example,
            // a sale at 10:00 checked at 10:05 is 5 minutes old and returns true, while one
            // checked at 10:04 is exactly 4 minutes old and returns false.
            return DateTime.Now.Subtract(dataHoraEmissao).TotalMinutes > 4;
        }
    }
}
