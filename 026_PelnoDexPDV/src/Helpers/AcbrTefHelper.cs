/*
 * Connects the point-of-sale to the OpenAC.Net TEF component. It builds and configures an OpenTEF
 * instance, activates it on a worker task while the calling thread waits in timed blocks and asks
 * the operator whether to keep waiting, then keeps the instance in Global.OpenTef for later calls.
 * Library events for messages, focus and receipt printing are routed to the open WinForms windows.
 * During activation, the sale-state query is answered from the terminal's latest sale or
 * non-fiscal entry. After a transaction, the response fields are parsed into a payment modality
 * and matched to payment-form, card-network and card-brand records, with lookup problems gathered
 * into one error buffer that is logged and returned.
 */
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui;
using OpenAC.Net.TEF;
using OpenAC.Net.TEF.Events;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Enums;
using PelnoDex.PDV.Business.Operacoes.ECF;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.BusinessResult;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Exceptions;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PelnoDex.PDV.Helpers
{

    /// <summary>
    /// The only state the class relies on lives in Global.OpenTef and Global.FrmMain, so every
    /// member is static and works on that shared instance or on one passed in.
    /// </summary>
    public static class AcbrTefHelper
    {

        /// <summary>
        /// Seconds the calling thread waits on the activation task before asking the operator
        /// whether to keep waiting; the wait then repeats in blocks of this size.
        /// </summary>
        private const int TimeoutAtivacaoTefSegundos = 60;

        /// <summary>
        /// Picks the window that will own dialogs and toasts. With isPreferirFrmMain it returns the
        /// first open FrmMain; otherwise, or when no FrmMain is open, it returns the last entry of
        /// Application.OpenForms. At least one form must be open: with none the index is -1 and the
        /// indexer throws, which each event handler's catch block absorbs.
        /// </summary>
        private static Form GetCurrentForm(bool isPreferirFrmMain = false)
        {

            var openForms = Application.OpenForms;

            if (isPreferirFrmMain)
            {
                foreach (Form form in openForms)
                {
                    if (form is FrmMain)
                        return form;
                }
            }

            return openForms[openForms.Count - 1];
        }

        /// <summary>
        /// Line breaks for operator messages come from StringUtils.NewLine; total is passed through
        /// as the number of breaks, and NewLine(2) is used between paragraphs.
        /// </summary>
        private static string NewLine(int total = 1)
        {
            return StringUtils.NewLine(total);
        }

        #region Events OpenTef

        /// <summary>
        /// Shows library messages to the operator. Plain messages get an OK box and questions get a
        /// Yes/No box, and the DialogResult is cast to ModalResult so the library reads the
        /// operator's choice. InvokeIfRequired moves the dialog onto the form's thread when the
        /// event arrives on another thread, such as the activation worker. Any other Operacao
        /// leaves e.Result untouched. Any exception, including having no open form, answers Cancel.
        /// </summary>
        private static void OnExibeMensagem(object sender, OpenAC.Net.TEF.Events.ExibeMensagemEventArgs e)
        {

            try
            {

                switch (e.Operacao)
                {
                    case OpenAC.Net.TEF.OperacaoMensagem.MostrarMensagem:
                        e.Result = (ModalResult)GetCurrentForm()
                            .InvokeIfRequired(form => Veltatec.Win.UI.Gui.CustomMessageBox.PMessageBox.Show(form, e.Mensagem, "Informação", MessageBoxButtons.OK, MessageBoxIcon.Information));

                        break;

                    case OpenAC.Net.TEF.OperacaoMensagem.MostrarMensagemPerguntaSimNao:
                        e.Result = (ModalResult)GetCurrentForm()
                            .InvokeIfRequired(form => Veltatec.Win.UI.Gui.CustomMessageBox.PMessageBox.Show(form, e.Mensagem, "Informação", MessageBoxButtons.YesNo, MessageBoxIcon.Information));
                        break;
                }

            }
            catch
            {
                e.Result = ModalResult.Cancel;
            }
        }

        /// <summary>
        /// Gives focus back to the current window. e.Tratado is set on both success and failure, so
        /// a focus error is swallowed here and is not reported back to the library.
        /// </summary>
        private static void OnRestauraFocoAplicacao(object sender, ExecutaAcaoEventArgs e)
        {

            try
            {
                // Restaurar o foco no PDV
                GetCurrentForm()
                    .InvokeIfRequired(form => form.Focus());
                e.Tratado = true;
            }
            catch
            {
                e.Tratado = true;
            }
        }

        /// <summary>
        /// Shows a toast for the receipt copy number and prints it. The toast goes to FrmMain when
        /// one is open and to the top form otherwise. e.Retorno becomes NaoProcessado only when
        /// this synchronous part throws.
        /// </summary>
        private static void OnComandaVendaImprimeVia(object sender, ComandaVendaImprimeViaEventArgs e)
        {

            try
            {

                var currentForm = GetCurrentForm(isPreferirFrmMain: true);

                // Mostrar mensagem de impressão de comprovante TEF
                if (currentForm is FrmMain formMain)
                {
                    formMain.ShowToastInfo($"Imprimindo comprovante TEF ({e.Via}º via)");
                }
                else if (currentForm != null)
                {
                    ToastHelper.ShowToastInfo(currentForm, $"Imprimindo comprovante TEF ({e.Via}º via)");
                }

                // Imprimir em segundo plano
                Task.Run(() =>
                {

                    try
                    {
                        PrintEngineHelper.ImprimirCupomTef(e.ImagemComprovante, e.Via);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.GravarLogTask("OnComandaVendaImprimeVia", $"Erro ao imprimir comprovante: {ex.Message}", SistemaLogTipoEnum.Erro);
                    }
                });

                e.Retorno = OpenAC.Net.TEF.RetornoEvento.Processado;
            }
            catch
            {
                e.Retorno = OpenAC.Net.TEF.RetornoEvento.NaoProcessado;
            }

        }

        /// <summary>
        /// Attached to TEFCliSiTef only while InitializarAtivar runs Inicializar. The empty body
        /// leaves the event args untouched.
        /// </summary>
        internal static void OnExibeMenu(object sender, ExibeMenuEventArgs e)
        {
        }

        /// <summary>
        /// Same lifetime as OnExibeMenu: attached only during Inicializar, and the field request
        /// args are left as the library supplied them.
        /// </summary>
        internal static void OnObtemCampo(object sender, ObtemCampoEventArgs e)
        {
        }

        #endregion Events OpenTef

        #region Novo Tef

        /// <summary>
        /// Creates an OpenTEF with no back end selected (TEFNenhum) and with multiple cards,
        /// withdrawal and discount support enabled. Confirmation is set to follow the receipts, and
        /// the copy count comes from AppConfig.Tef.NumeroVias. Inicializar later selects the back
        /// end. Most notification events are wired to empty lambdas. Those that expect an answer
        /// get fixed ones: blocking mouse and keyboard is reported handled, opening a linked
        /// receipt reports success, and the sale command reports Processado.
        /// </summary>
        private static OpenTEF NewWithDefault()
        {

            var openTef = new OpenTEF
            {
                GpAtual = TEFTipo.TEFNenhum,
                MultiplosCartoes = true,
                SuportaSaque = true,
                SuportaDesconto = true,
                ConfirmarDepoisDosComprovantes = true,
                NumVias = AppConfig.Tef.NumeroVias,
                IsDFe = false
            };

            // The application name and version reported to the TEF come from the running
            // assembly's metadata, so they track each build.
            var asm = System.Reflection.Assembly.GetExecutingAssembly();
            openTef.Identificacao.RazaoSocial = "EXEMPLO SISTEMAS SA";
            openTef.Identificacao.SoftwareHouse = "EXEMPLO SISTEMAS";
            openTef.Identificacao.NomeAplicacao = Veltatec.Base.Utils.AssemblyUtils.GetFriendlyName(asm);
            openTef.Identificacao.VersaoAplicacao = Veltatec.Base.Utils.AssemblyUtils.GetVersion(asm, true);

            // The establishment CNPJ is taken from the company configuration, so it must be filled
            // in before TEF is created.
            openTef.TEFCliSiTef.CnpjEstabelecimento = AppConfig.Empresa.Cnpj;
            openTef.TEFCliSiTef.CnpjAutomacao = "00000000000000";

            // These handlers receive the notification and do nothing; they are subscribed but
            // carry no logic.
            openTef.OnLimpaTeclado += (sender, args) => { };

            openTef.OnBloqueiaMouseTeclado += (sender, args) => args.Tratado = true;

            openTef.OnAntesFinalizarRequisicao += (sender, args) => { };

            openTef.OnAntesCancelarTransacao += (sender, args) => { };

            openTef.OnDepoisConfirmarTransacoes += (sender, args) => { };

            openTef.OnDepoisCancelarTransacoes += (sender, args) => { };

            openTef.OnMudaEstadoReq += (sender, args) => { };

            openTef.OnMudaEstadoResp += (sender, args) => { };

            openTef.OnAguardaResp += (sender, args) => { };

            // Focus, messages and receipt printing go to the static handlers above, which all need
            // an open WinForms window.
            openTef.OnRestauraFocoAplicacao += OnRestauraFocoAplicacao;

            openTef.OnExibeMensagem += OnExibeMensagem;

            openTef.OnComandaVendaImprimeVia += OnComandaVendaImprimeVia;

            //Comanda Venda
            openTef.OnComandaVendaAbreVinculado += (sender, args) => args.RetornoECF = true;

            openTef.OnComandaVenda += (sender, args) => args.Retorno = RetornoEvento.Processado;

            return openTef;
        }

        /// <summary>
        /// Sets the CliSiTef server, store code and terminal from AppConfig.Tef and calls
        /// Inicializar with the configured type. The sale-state callback and the two CliSiTef
        /// handlers are attached only for the duration of Inicializar and are removed in finally,
        /// even when it throws. A reused Global.OpenTef therefore gains no duplicate subscriptions,
        /// and the callback does not keep answering later queries with this call's captured venda
        /// and lancamentoNaoFiscal.
        /// </summary>
        private static void InitializarAtivar(OpenTEF openTef, VendaVO venda, EcfLancamentoNaoFiscalVO lancamentoNaoFiscal)
        {
            // CliSiTef preferences are applied before the connection fields below are assigned.
            PreferencesHelper.ConfigureTefCliSiTefPreferences();

            // The closure captures this activation's sale and non-fiscal entry. If computing the
            // state throws, the library is told Cancelada instead of receiving the exception.
            EventHandler<InfoVendaEventArgs> onInfoVenda = (sender, e) =>
            {

                try
                {
                    e.EstadoVenda = InfoVendaStatus(e.Operacao, venda, lancamentoNaoFiscal);
                }
                catch
                {
                    e.EstadoVenda = EstadoVenda.Cancelada;
                }
            };

            try
            {

                // IsDFe is reset here too, because an instance taken from Global.OpenTef did not
                // come through NewWithDefault on this call.
                openTef.IsDFe = false;

                openTef.TEFCliSiTef.EnderecoIP = AppConfig.Tef.CliSiTefIpServidor;
                openTef.TEFCliSiTef.CodigoLoja = AppConfig.Tef.CliSiTefCodigoLoja;
                openTef.TEFCliSiTef.NumeroTerminal = AppConfig.Tef.CliSiTefNumeroTerminal;

                openTef.OnInfoVenda += onInfoVenda;

                openTef.TEFCliSiTef.OnExibeMenu += OnExibeMenu;

                openTef.TEFCliSiTef.OnObtemCampo += OnObtemCampo;

                // AppConfig.Tef.Tipo selects the back end. The rest of the class branches on
                // openTef.GpAtual after activation, for example the pinpad check and the response
                // parsing.
                openTef.Inicializar(AppConfig.Tef.Tipo);
            }
            finally
            {
                openTef.OnInfoVenda -= onInfoVenda;

                openTef.TEFCliSiTef.OnExibeMenu -= OnExibeMenu;

                openTef.TEFCliSiTef.OnObtemCampo -= OnObtemCampo;
            }
        }

        /// <summary>
        /// Answers the library's InfoVenda query. Only InfoVenda.EstadoVenda is answered from data;
        /// any other query, or having neither record, gives Cancelada. When only one record exists,
        /// that record decides. When both exist, the one with the later DataHora decides, and equal
        /// times go to the sale. Example: a sale at 10:00 and a non-fiscal entry at 10:05 means the
        /// entry's state is reported.
        /// </summary>
        private static EstadoVenda InfoVendaStatus(InfoVenda infoVenda, VendaVO venda, EcfLancamentoNaoFiscalVO lancamentoNaoFiscal)
        {
            if (infoVenda != InfoVenda.EstadoVenda)
                return EstadoVenda.Cancelada;

            if (venda == null && lancamentoNaoFiscal == null)
                return EstadoVenda.Cancelada;

            var somenteVenda = venda != null && lancamentoNaoFiscal == null;
            var somenteLancamentoNaoFiscal = lancamentoNaoFiscal != null && venda == null;

            if (somenteLancamentoNaoFiscal)
                return InfoVendaStatus(lancamentoNaoFiscal);

            if (somenteVenda)
                return InfoVendaStatus(venda);

            return lancamentoNaoFiscal.DataHora > venda.DataHora
                ? InfoVendaStatus(lancamentoNaoFiscal)
                : InfoVendaStatus(venda);
        }

        /// <summary>
        /// A non-fiscal entry that is Finalizado or Cancelado means the terminal is free (Livre).
        /// Every other state is reported as Cancelada.
        /// </summary>
        private static EstadoVenda InfoVendaStatus(EcfLancamentoNaoFiscalVO lancamentoNaoFiscal)
        {
            switch (lancamentoNaoFiscal.Estado)
            {
                case OperacaoNaoFiscalEstadoEnum.Finalizado:
                case OperacaoNaoFiscalEstadoEnum.Cancelado:
                    return EstadoVenda.Livre;
            }

            return EstadoVenda.Cancelada;
        }

        /// <summary>
        /// Same rule for sales: Finalizada or Cancelada gives Livre, and every other
        /// VendaEstadoEnum value gives Cancelada.
        /// </summary>
        private static EstadoVenda InfoVendaStatus(VendaVO venda)
        {
            switch (venda.Estado)
            {
                case VendaEstadoEnum.Finalizada:
                case VendaEstadoEnum.Cancelada:
                    return EstadoVenda.Livre;
            }

            return EstadoVenda.Cancelada;
        }

        /// <summary>
        /// Activates TEF if a back end is configured and returns silently otherwise. It reuses
        /// Global.OpenTef or builds a default instance, then loads the last sale and last
        /// non-fiscal entry for this terminal's serial number. Inicializar runs on a worker task
        /// while this thread waits and prompts through owner. On success the instance is stored
        /// globally. For TEFSiTef, a missing pinpad is reported through onShowWarning, which may be
        /// null. Errors reach the caller after being unwrapped with GetInnerException.
        /// </summary>
        public static void InitializarAtivar(Form owner, Action<string> onShowMessage, Action<string> onShowWarning)
        {

            try
            {
                if (!ContemTef())
                    return;

                // onShowMessage is invoked without a null check, so callers must pass it.
                onShowMessage("Ativando TEF (" + GetDescription() + ")");

                OpenTEF openTef = Global.OpenTef ?? NewWithDefault();

                // The token goes to Task.Run and is checked in the wait loop. Cancelling does not
                // interrupt an Inicializar call that has already started; it only makes this
                // method stop waiting and throw OperationCanceledException.
                using (var cTokenSource = new CancellationTokenSource())
                {
                    var ct = cTokenSource.Token;
                    var task = Task.Run(() =>
                    {

                        try
                        {
                            var venda = VendaBusiness.GetUltimaVendaPorNumeroSerie(PelnoDex.PDV.Config.AppConfig.Ambiente.NumeroSerie);
                            var lancamentoNaoFiscal = ComprovanteNaoFiscalBusiness.GetUltimoGetLancamentoNaoFiscalPorNumeroSerie(PelnoDex.PDV.Config.AppConfig.Ambiente.NumeroSerie);
                            InitializarAtivar(openTef, venda, lancamentoNaoFiscal);
                        }
                        catch (OperationCanceledException)
                        {
                            // A cancellation passes through unchanged. Any other failure is
                            // wrapped in a TefException that carries all nested messages from
                            // ExceptionUtils.GetMessages.
                            throw;
                        }
                        catch (Exception e)
                        {
                            throw new TefException(ExceptionUtils.GetMessages(e));
                        }
                    }, ct);

                    // Each pass first throws if the previous pass asked to cancel, then waits up
                    // to TimeoutAtivacaoTefSegundos. A fault is rethrown, and completion ends the
                    // loop; otherwise the operator is asked. Yes loops again. No rechecks the
                    // task, since it may have ended while the box was open, and otherwise cancels
                    // so the next pass throws. Example: the task takes 90 s and the operator
                    // answers Yes at 60 s; the second wait returns at 90 s and the loop breaks.
                    while (!task.IsCompleted)
                    {

                        if (ct.IsCancellationRequested)
                        {
                            openTef = null;
                        }

                        ct.ThrowIfCancellationRequested();

                        // Wait(TimeSpan) returns false on timeout without throwing and returns
                        // early when the task ends. If the task faulted, Wait itself throws an
                        // AggregateException, which the outer catch unwraps.
                        task.Wait(TimeSpan.FromSeconds(TimeoutAtivacaoTefSegundos));

                        if (task.IsFaulted)
                            throw ExceptionUtils.GetInnerException(task.Exception);

                        if (task.IsCompleted)
                            break;

                        var msg = $"Ativando TEF ({GetDescription()}):{NewLine(2)}O {SistemaUtils.GetFriendlyName()} aguardou sem resposta por '{TimeoutAtivacaoTefSegundos}' segundos.{NewLine(2)}Dejesa continuar aguardando?";
                        // The prompt is shown on owner's thread, so owner must be a live, non-null
                        // Form.
                        var dialogResult = owner.InvokeIfRequired(form => Veltatec.Win.UI.Gui.CustomMessageBox.PMessageBox.Show(form, msg, "Atenção", MessageBoxButtons.YesNo, MessageBoxIcon.Warning));

                        // Any result other than Yes, including closing the box, is treated as a
                        // request to stop waiting.
                        if (dialogResult != DialogResult.Yes)
                        {
                            if (task.IsFaulted)
                                throw ExceptionUtils.GetInnerException(task.Exception);

                            if (task.IsCompleted)
                                break;

                            // Sinalizar pedido de cancelamento e aguardar continuar ou não com o cancelamento
                            if (!ct.IsCancellationRequested)
                                cTokenSource.Cancel();
                        }
                    }
                }

                // Even a newly created instance is stored here, so pending-transaction, CPF and
                // pinpad calls elsewhere find it in Global.OpenTef.
                Global.OpenTef = openTef;

                // Only the TEFSiTef back end gets the pinpad presence check. A missing pinpad is a
                // warning to the operator, not an activation failure.
                if (openTef.GpAtual == TEFTipo.TEFSiTef && !VerificaPresencaPinPad(openTef))
                    onShowWarning?.Invoke($"TEF {GetDescription()}: Pinpad não encontrado.");
            }
            catch (Exception e)
            {
                // Rethrows what ExceptionUtils.GetInnerException extracts from e, the same
                // unwrapping used on task faults inside the loop.
                throw ExceptionUtils.GetInnerException(e);
            }

        }

        /// <summary>
        /// Builds the same pinpad-not-found text used in InitializarAtivar. With
        /// mostrarVerificarPinpad, a second paragraph asks the operator to check the connection and
        /// configuration.
        /// </summary>
        public static string GetPinPadNaoEncontradoMsg(bool mostrarVerificarPinpad = false)
        {
            var msg = $"TEF {GetDescription()}: Pinpad não encontrado.";

            if (mostrarVerificarPinpad)
                msg += $"{NewLine(2)}Verifique se o Pinpad está conectado e configurado corretamente.";

            return msg;
        }

        /// <summary>
        /// Describes the configured TEF type for operator messages. It reflects AppConfig, not the
        /// active instance's GpAtual.
        /// </summary>
        public static string GetDescription()
        {
            return AppConfig.Tef.Tipo.Description();
        }

        /// <summary>
        /// Reads a CPF on the pinpad through Global.OpenTef, which must already be activated. While
        /// the pinpad read fails, the returned text is shown and the operator is asked to retype;
        /// empty text or No returns false. A successful read is checked with ValidarCpf, and an
        /// invalid CPF asks again, with Yes restarting the whole read. The method returns true only
        /// with a valid CPF in resposta.
        /// </summary>
        public static bool ObtemCpfPinPad(out string resposta)
        {
            resposta = null;

            while (true)
            {
                while (!Global.OpenTef.TEFCliSiTef.ObtemCpfPinPad(out resposta))
                {
                    if (string.IsNullOrEmpty(resposta) || !ConfirmarDigitacaoTef(resposta))
                    {
                        return false;
                    }
                }

                if (resposta.ValidarCpf())
                    return true;

                if (!ConfirmarDigitacaoTef($"CPF [{resposta}] inválido."))
                    return false;
            }
        }

        /// <summary>
        /// Shows pResposta followed by a retype question on Global.FrmMain's thread; only Yes
        /// returns true.
        /// </summary>
        internal static bool ConfirmarDigitacaoTef(string pResposta)
        {
            var msg = pResposta + NewLine(2) + "Deseja digitar novamente?";

            return Global.FrmMain.InvokeIfRequired(form => Veltatec.Win.UI.Gui.CustomMessageBox.PMessageBox.Show(form, msg, "Atenção", MessageBoxButtons.YesNo, MessageBoxIcon.Warning)) == DialogResult.Yes;
        }

        /// <summary>
        /// Queries the CliSiTef component of the given instance directly, so it must be an
        /// activated, non-null OpenTEF.
        /// </summary>
        public static bool VerificaPresencaPinPad(OpenTEF openTef)
        {
            return openTef.TEFCliSiTef.VerificaPresencaPinPad();
        }

        /// <summary>
        /// TEF counts as configured whenever AppConfig.Tef.Tipo is anything other than TEFNenhum.
        /// </summary>
        public static bool ContemTef()
        {
            return AppConfig.Tef.Tipo != TEFTipo.TEFNenhum;
        }

        public static bool ContemTransacoesPendentes(OpenTEF openTef)
        {
            return RespostasPendentesQuantidade(openTef) > 0;
        }

        /// <summary>
        /// A null instance or one with no back end counts as zero pending responses. This makes the
        /// cancel and print helpers do nothing before activation.
        /// </summary>
        public static int RespostasPendentesQuantidade(OpenTEF openTef)
        {

            if (openTef == null || openTef.GpAtual == TEFTipo.TEFNenhum)
                return 0;

            return openTef.RespostasPendentes.Count;
        }

        /// <summary>
        /// Cancels pending transactions with no operator approval and no prompt.
        /// </summary>
        public static void EnviarComandoCancelarTransacoesPendentes(OpenTEF openTef)
        {
            if (ContemTransacoesPendentes(openTef))
            {
                openTef.CancelarTransacoesPendentes();
            }
        }

        /// <summary>
        /// Interactive variant. It totals ValorTotal over the pending responses and requires a
        /// supervisor login before cancelling. Example: two pending responses of 50.00 and 30.00
        /// give qtd 2 and valor 80.00, with plural wording. If the supervisor refuses, nothing is
        /// cancelled and the caller receives OperationCanceledException.
        /// </summary>
        public static void EnviarComandoCancelarTransacoesPendentes(IWin32Window owner, OpenTEF openTef)
        {
            if (ContemTransacoesPendentes(openTef))
            {

                var qtd = openTef.RespostasPendentes.Count;
                var valor = openTef.RespostasPendentes.Sum(t => t.ValorTotal);

                if (!AutenticarSupervisorTransacoesPendentes(owner, qtd, valor))
                {
                    throw new OperationCanceledException(); // manter mensagem click
                }

                openTef.CancelarTransacoesPendentes();
            }
        }

        /// <summary>
        /// Uses Global.OpenTef as the instance for the interactive cancel.
        /// </summary>
        public static void EnviarComandoCancelarTransacoesPendentes(IWin32Window owner)
        {
            EnviarComandoCancelarTransacoesPendentes(owner, Global.OpenTef);
        }

        /// <summary>
        /// Uses Global.FrmMain as the owner, so the supervisor dialog is parented to the main
        /// window.
        /// </summary>
        public static void EnviarComandoCancelarTransacoesPendentes()
        {
            EnviarComandoCancelarTransacoesPendentes(Global.FrmMain);
        }

        /// <summary>
        /// The callback fires only when something is pending, and before
        /// ImprimirTransacoesPendentes starts.
        /// </summary>
        public static void EnviarComandoImprimirTransacoesPendentes(Action onImprimirTransacoesPendentes)
        {
            var openTef = Global.OpenTef;
            if (ContemTransacoesPendentes(openTef))
            {
                onImprimirTransacoesPendentes?.Invoke(); // informar início
                openTef.ImprimirTransacoesPendentes();
                // Não precisa informar fim, tratamento igual ao de uma venda
            }
        }

        /// <summary>
        /// Chooses singular or plural wording from qtd and formats the total as currency with two
        /// decimals. owner is cast to Form, so an IWin32Window that is not a Form causes an
        /// InvalidCastException.
        /// </summary>
        private static bool AutenticarSupervisorTransacoesPendentes(IWin32Window owner, int qtd, decimal valor)
        {
            var extra = qtd > 1
                ? $"Cancelamento de Transações Pendentes{NewLine(2)}Valor Transações: {FormaterUtils.FormatCurrency(valor, 2)}"
                : $"Cancelamento de Transação Pendente{NewLine(2)}Valor Transação: {FormaterUtils.FormatCurrency(valor, 2)}";

            return ((Form)owner).InvokeIfRequired(form => FrmAutenticaPessoa.AutenticarSupervisor(form, "TEF", extra, SupervisorCredencialEnum.Cancelamento, MessageExtraIcon.Warning));
        }

        /// <summary>
        /// Maps the code read from field 11 for TEFDial and TEFGetNet. Some codes share a modality:
        /// "10" and "30" both give CreditoAVista, and "21" and "24" both give DebitoPreDatado.
        /// Unlisted or missing codes stay DESCONHECIDO, which TratarRespostaTef later turns into
        /// PIX or Debito.
        /// </summary>
        private static ModalidaPagamentoTefEnum LeInformacaoAsModalidadeDial(RetornoTEF resposta)
        {
            var modalidadePagamento = ModalidaPagamentoTefEnum.DESCONHECIDO;

            switch (resposta.LeInformacaoAsString(11))
            {
                case "10":
                case "30":
                    modalidadePagamento = ModalidaPagamentoTefEnum.CreditoAVista;
                    break;
                case "11":
                    modalidadePagamento = ModalidaPagamentoTefEnum.CreditoPreDatado;
                    break;
                case "12":
                    modalidadePagamento = ModalidaPagamentoTefEnum.CreditoParceladoemprestimo;
                    break;
                case "20":
                case "40":
                    modalidadePagamento = ModalidaPagamentoTefEnum.Debito;
                    break;
                case "21":
                case "24":
                    modalidadePagamento = ModalidaPagamentoTefEnum.DebitoPreDatado;
                    break;
                case "22":
                    modalidadePagamento = ModalidaPagamentoTefEnum.DebitoParcelado;
                    break;
                case "60":
                    modalidadePagamento = ModalidaPagamentoTefEnum.Voucher;
                    break;
            }

            return modalidadePagamento;
        }

        /// <summary>
        /// Maps the four-character code read from field 100 for TEFSiTef. For example, "0102",
        /// "0302" and "9902" all give DebitoParcelado. Only this table can produce Cheque and
        /// Dinheiro.
        /// </summary>
        private static ModalidaPagamentoTefEnum LeInformacaoAsModalidadeSiTef(RetornoTEF resposta)
        {
            var modalidadePagamento = ModalidaPagamentoTefEnum.DESCONHECIDO;

            switch (resposta.LeInformacaoAsString(100))
            {
                case "0000":
                case "0001":
                    modalidadePagamento = ModalidaPagamentoTefEnum.Cheque;
                    break;
                case "0100":
                case "9900":
                    modalidadePagamento = ModalidaPagamentoTefEnum.Debito;
                    break;
                case "0101":
                case "0301":
                case "9901":
                    modalidadePagamento = ModalidaPagamentoTefEnum.DebitoPreDatado;
                    break;
                case "0102":
                case "0302":
                case "9902":
                    modalidadePagamento = ModalidaPagamentoTefEnum.DebitoParcelado;
                    break;
                case "0200":
                    modalidadePagamento = ModalidaPagamentoTefEnum.CreditoAVista;
                    break;
                case "0202":
                    modalidadePagamento = ModalidaPagamentoTefEnum.CreditoPreDatado;
                    break;
                case "0203":
                    modalidadePagamento = ModalidaPagamentoTefEnum.CreditoParceladoemprestimo;
                    break;
                case "0300":
                    modalidadePagamento = ModalidaPagamentoTefEnum.Voucher;
                    break;
                case "9800":
                    modalidadePagamento = ModalidaPagamentoTefEnum.Dinheiro;
                    break;
            }

            return modalidadePagamento;
        }

        /// <summary>
        /// Wraps the common parse. For approved TEFSiTef responses, it also checks the fields the
        /// code documents as a prepaid phone top-up. IsRecargaCelular and its values are set only
        /// when operator, phone and authorization are non-empty and the value is positive. Field
        /// 591 is divided by 100, so a reading of 2500 becomes 25.00.
        /// </summary>
        public static RespostaTefAdmResult TratarRespostaTefAdm(OpenTEF openTef)

        {
            var respostaTefResult = TratarRespostaTef(openTef);
            var respostaTefAdmResult = new RespostaTefAdmResult(respostaTefResult);

            if (openTef.GpAtual != TEFTipo.TEFSiTef)
                return respostaTefAdmResult;

            var resposta = openTef.Resposta;

            if (!resposta.TransacaoAprovada)
                return respostaTefAdmResult;

            var nrAutorizacao = resposta.LeInformacaoAsString(134);     // NSU da Recarga ou equivalente da Operadora
            var operadora = resposta.LeInformacaoAsString(590);         // Operadora do Celular
            var celular = resposta.LeInformacaoAsString(592);           // Celular de destino da Recarga Pré-paga
            var valorRecarga = (resposta.LeInformacaoAsDecimal(591)) / 100; // Valor da Recarga do Celular

            if (!String.IsNullOrEmpty(operadora) && !String.IsNullOrEmpty(celular) && !String.IsNullOrEmpty(nrAutorizacao) && valorRecarga > 0)
            {
                respostaTefAdmResult.NrDoc = nrAutorizacao;
                respostaTefAdmResult.Celular = celular;
                respostaTefAdmResult.Operadora = operadora;
                respostaTefAdmResult.ValorRecarga = valorRecarga;
                respostaTefAdmResult.ValorSaque = resposta.Saque;
                respostaTefAdmResult.IsRecargaCelular = true;
            }

            return respostaTefAdmResult;
        }

        /// <summary>
        /// For card transactions, the common parse is wrapped in RespostaTefCrtResult with no extra
        /// fields.
        /// </summary>
        public static RespostaTefCrtResult TratarRespostaTefCrt(OpenTEF openTef)
        {
            var respostaTefResult = TratarRespostaTef(openTef);
            return new RespostaTefCrtResult(respostaTefResult);
        }

        /// <summary>
        /// Parses openTef.Resposta in three stages. First it reads network, installments, NSU,
        /// authorization, brand and card number from field numbers that depend on the back end; any
        /// GpAtual other than TEFDial, TEFGetNet or TEFSiTef throws before anything else. Next it
        /// collects both receipt copies and the backup file text. Last it matches the modality,
        /// network and brand to database records. Problems accumulate in StringBuilderErro, are
        /// logged once and are returned in Erros; a result is returned either way.
        /// </summary>
        private static RespostaTefResult TratarRespostaTef(OpenTEF openTef)
        {
            var resposta = openTef.Resposta;
            var modalidadePagamento = ModalidaPagamentoTefEnum.DESCONHECIDO;
            string rede;
            int quantidadeParcelas;
            string nrNsu;
            string nrAutorizacao;
            string nrCartao;
            string administradora;
            // pix and endToEnd are set only on the TEFSiTef path; TEFDial and TEFGetNet keep false
            // and null.
            bool pix = false;
            string endToEnd = null;

            switch (openTef.GpAtual)
            {
                case TEFTipo.TEFDial:
                case TEFTipo.TEFGetNet:
                    modalidadePagamento = LeInformacaoAsModalidadeDial(resposta);
                    rede = resposta.LeInformacaoAsString(10);           // Rede de Aceitação do Cartão. Utilizar a tabela do programa auxiliar ESC_REDE_NOME_0411.xlsx, localizado na pasta Documentos\Arquivos de Configuracao
                    quantidadeParcelas = resposta.LeInformacaoAsInt32(18);
                    nrNsu = resposta.LeInformacaoAsString(12);          // NSU do comprovante de venda, Este é o número do comprovante gerado pela TEF.
                    nrAutorizacao = resposta.LeInformacaoAsString(13);  // Autorizacao da transacao, é o número de autorização fornecido pela administradora do cartão.
                    administradora = resposta.LeInformacaoAsString(40);
                    nrCartao = resposta.LeInformacaoAsString(740);      // PAN ou número do Cartão

                    // An empty network or the value "CERTIF" is replaced with "OUTRA" before the
                    // network lookup.
                    if (StringUtils.IsEmpty(rede) || rede.Equals("CERTIF"))
                    {
                        rede = "OUTRA";
                    }

                    break;

                case TEFTipo.TEFSiTef:
                    modalidadePagamento = LeInformacaoAsModalidadeSiTef(resposta);
                    rede = GetRedeDescricaoCliSiTef(resposta.LeInformacaoAsString(158)); // Rede de Aceitação do Cartão. Utilizar a tabela do programa auxiliar ESC_REDE_NOME_0411.xlsx, localizado na pasta Documentos\Arquivos de Configuracao
                    quantidadeParcelas = resposta.LeInformacaoAsInt32(505);
                    nrNsu = resposta.LeInformacaoAsString(134);         // NSU do comprovante de venda, Este é o número do comprovante gerado pela TEF.
                    nrAutorizacao = resposta.LeInformacaoAsString(135); // Autorizacao da transacao, é o número de autorização fornecido pela administradora do cartão.
                    administradora = resposta.LeInformacaoAsString(156);
                    nrCartao = resposta.LeInformacaoAsString(136);      // PAN ou número do Cartão
                    // Field 156 feeds both administradora and the PIX flag. An upper-cased "PIX"
                    // there affects the modality only when the modality code was not recognised.
                    pix = resposta.LeInformacaoAsString(156)?.ToUpper() == "PIX";
                    endToEnd = resposta.LeInformacaoAsString(4249);

                    // A non-empty field 4077 that differs from field 134 replaces the NSU read
                    // from 134.
                    var rede4077 = resposta.LeInformacaoAsString(4077);

                    if (!String.IsNullOrEmpty(rede4077) && rede4077 != nrNsu)
                    {
                        nrNsu = rede4077;
                    }

                    break;

                default:
                    throw new InvalidOperationException("TEF '" + openTef.GpAtual.Description() + "' não suportado.");
            }

            string imagemComprovante1aVia = null;
            string imagemComprovante2aVia = null;
            string imagemArquivo = null;
            // Collects every non-fatal problem in this parse. The same builder is handed to the
            // lookups below and ends up in the result's Erros.
            var StringBuilderErro = new StringBuilder();

            // Each copy's lines are joined with line breaks in its own try block. If one copy
            // fails, it stays null and an error is recorded, while the other copy and the backup
            // file are still read.
            try
            {
                var sb = new StringBuilder();
                foreach (var line in resposta.ImagemComprovante1aVia)
                {
                    sb.AppendLine(line);
                }

                imagemComprovante1aVia = sb.ToString();
            }
            catch (Exception e)
            {
                // {1} appears twice, so the exception message sits between two line breaks under
                // its heading.
                StringBuilderErro.AppendFormat("Falha ao obter 1 VIA:{1}{0}{1}", e.Message, NewLine());
            }

            try
            {
                var sb = new StringBuilder();
                foreach (var line in resposta.ImagemComprovante2aVia)
                {
                    sb.AppendLine(line);
                }

                imagemComprovante2aVia = sb.ToString();
            }
            catch (Exception e)
            {
                StringBuilderErro.AppendFormat("Falha ao obter 2 VIA:{1}{0}{1}", e.Message, NewLine());
            }

            // Reads the whole backup file named by ArqBackup. A missing or unreadable file only
            // records an error and leaves imagemArquivo null.
            try
            {
                var arqBackup = openTef.Resposta.ArqBackup;
                var linhas = File.ReadAllLines(arqBackup);

                var sb = new StringBuilder();
                foreach (string linha in linhas)
                {
                    sb.AppendLine(linha);
                }

                imagemArquivo = sb.ToString();
            }
            catch (Exception e)
            {
                StringBuilderErro.AppendFormat("Falha ao obter imagem do arquivo:{1}{0}{1}", e.Message, NewLine());
            }

            // Ajuste Pix
            if (modalidadePagamento == ModalidaPagamentoTefEnum.DESCONHECIDO)
            {
                // An unrecognised modality becomes PIX when the PIX flag was set and Debito
                // otherwise, so the switch below never receives DESCONHECIDO.
                if (pix)
                {
                    modalidadePagamento = ModalidaPagamentoTefEnum.PIX;
                }
                else
                {
                    modalidadePagamento = ModalidaPagamentoTefEnum.Debito;
                }
            }

            // Zero installments is changed to 1, and that value goes to the credit lookup and into
            // the result.
            if (quantidadeParcelas == 0)
                quantidadeParcelas = 1;

            // One entity manager serves every lookup below and is disposed when the result is
            // returned.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {

                FinanceiroFormaPagamentoVO formaPagamentoVO;

                // Dinheiro goes straight to the cash form. Cheque, PIX, the credit group (which
                // includes Voucher) and Debito/DebitoPreDatado have their own lookups, each
                // falling back to the cash form when nothing matches. Any other modality, such as
                // DebitoParcelado, takes the default branch: it gets the cash form plus an
                // explicit error line.
                switch (modalidadePagamento)
                {
                    case ModalidaPagamentoTefEnum.Dinheiro:
                        formaPagamentoVO = GetFormaPagamentoPorModalidade(em);
                        break;
                    case ModalidaPagamentoTefEnum.Cheque:
                        formaPagamentoVO = GetFormaPagamentoCheque(em, StringBuilderErro, ref modalidadePagamento);
                        break;
                    case ModalidaPagamentoTefEnum.PIX:
                        formaPagamentoVO = GetFormaPagamentoPix(em, StringBuilderErro, ref modalidadePagamento);
                        break;
                    case ModalidaPagamentoTefEnum.CreditoPreDatado:
                    case ModalidaPagamentoTefEnum.CreditoAVista:
                    case ModalidaPagamentoTefEnum.CreditoParceladoemprestimo:
                    case ModalidaPagamentoTefEnum.Voucher:
                        formaPagamentoVO = GetFormaPagamentoCredito(em, quantidadeParcelas, StringBuilderErro, ref modalidadePagamento);
                        break;
                    case ModalidaPagamentoTefEnum.Debito:
                    case ModalidaPagamentoTefEnum.DebitoPreDatado:
                        formaPagamentoVO = GetFormaPagamentoDebito(em, StringBuilderErro, ref modalidadePagamento);
                        break;
                    default:
                        formaPagamentoVO = GetFormaPagamentoPorModalidade(em);
                        StringBuilderErro.AppendFormat("Não foi encontrado nenhum plano de pagamento para a modalidade '{0}'.{1}", modalidadePagamento.Description(), NewLine());
                        break;
                }

                // Network and brand lookups run for every modality, cash and PIX included, so they
                // may add error lines to those results as well.
                var redeCartao = GetRedeCartao(em, rede, StringBuilderErro);
                var bandeiraCartao = GetBandeiraCartao(em, administradora, StringBuilderErro);

                // Empty strings become null, so absent data reaches the result as null rather than
                // "". A null value passes through unchanged.
                if (nrCartao?.Length == 0)
                    nrCartao = null;

                if (imagemComprovante1aVia?.Length == 0)
                    imagemComprovante1aVia = null;

                if (imagemComprovante2aVia?.Length == 0)
                    imagemComprovante2aVia = null;

                if (imagemArquivo?.Length == 0)
                    imagemArquivo = null;

                var respostaTefResult = new RespostaTefResult()
                {
                    RedeCartao = redeCartao,
                    BandeiraCartao = bandeiraCartao,
                    FormaPagamento = formaPagamentoVO,
                    QuantidadeParcelas = quantidadeParcelas,
                    NrAutorizacao = nrAutorizacao,
                    NrNsu = nrNsu,
                    NrCartao = nrCartao,
                    Rede = rede,
                    Administradora = administradora,
                    ImagemComprovante1aVia = imagemComprovante1aVia,
                    ImagemComprovante2aVia = imagemComprovante2aVia,
                    ImagemArquivo = imagemArquivo,
                    ModalidaPagamentoTef = modalidadePagamento,
                    Erros = StringBuilderErro,
                    EndToEndPix = endToEnd
                };

                // The log entry is written through GravarLogTask under this method's name, and the
                // caller still receives the same errors in Erros.
                if (StringBuilderErro.Length > 0)
                {
                    LogHelper.GravarLogTask("TratarRespostaTef", StringBuilderErro.ToString(), SistemaLogTipoEnum.Erro);
                }

                return respostaTefResult;
            }
        }

        /// <summary>
        /// Turns the TEFSiTef network field into the name used for the network lookup. Numeric
        /// codes 4 and 125 map to the same name, and 0 or any unlisted number gives "OUTRA".
        /// Non-numeric "AP" maps to the same name as 4, and any other text is returned as is.
        /// Example: "125" gives the same name as "4", while "7" gives "OUTRA".
        /// </summary>
        private static string GetRedeDescricaoCliSiTef(string campo)
        {
            var valido = Veltatec.Base.Utils.ConvertibleUtils.TryParse(campo, out int codigo);

            if (valido)
            {

                switch (codigo)
                {
                    case 0:
                        return "OUTRA";
                    case 4:
                    case 125:
                        return "CIELO";
                    case 5:
                        return "REDECARD";
                    case 6:
                        return "AMEX";
                    case 21:
                        return "BANRISUL";
                    default:
                        return "OUTRA";
                }
            }

            if (campo.Equals("AP"))
            {
                return "CIELO";
            }

            return campo;
        }

        /// <summary>
        /// Only appends a plan-not-found line naming the modality when the list is empty. The
        /// modality is read for the message and is left unchanged.
        /// </summary>
        private static void BuscaCriterioAlternativo(IList<FinanceiroFormaPagamentoVO> formaPagamentoList, StringBuilder pErrorList, ref ModalidaPagamentoTefEnum modalidadePagamento)
        {
            if (formaPagamentoList.Count == 0)
            {
                pErrorList.AppendFormat("Plano de pagamento para a modalidade '{0}' não encontrado.{1}", modalidadePagamento.Description(), NewLine());
            }
        }

        /// <summary>
        /// Fallback shared by every lookup. It asks for a single payment form whose MeioPagamento
        /// is flagged Dinheiro (offset 0, one row) and returns null if none exists.
        /// </summary>
        internal static FinanceiroFormaPagamentoVO GetFormaPagamentoPorModalidade(IEntityManager pEm)
        {
            var formaPagamentoVO = new FinanceiroFormaPagamentoVO();
            return pEm.Query(formaPagamentoVO, DetachedCriteria.New(() => formaPagamentoVO.MeioPagamento.Dinheiro == true), 0, 1).ToArray<FinanceiroFormaPagamentoVO>().FirstOrDefault();
        }

        /// <summary>
        /// Asks for one form flagged Cheque. If there is none, an error line is recorded and the
        /// cash form is returned.
        /// </summary>
        private static FinanceiroFormaPagamentoVO GetFormaPagamentoCheque(IEntityManager pEm, StringBuilder pErroList, ref ModalidaPagamentoTefEnum modalidadePagamento)
        {
            var formaPagamentoVO = new FinanceiroFormaPagamentoVO();
            var formaPagamentoList = pEm.Query(formaPagamentoVO, DetachedCriteria.New(() => formaPagamentoVO.MeioPagamento.Cheque == true), 0, 1).ToArray<FinanceiroFormaPagamentoVO>();
            BuscaCriterioAlternativo(formaPagamentoList, pErroList, ref modalidadePagamento);
            return formaPagamentoList.Length == 0 ? GetFormaPagamentoPorModalidade(pEm) : formaPagamentoList.FirstOrDefault();
        }

        /// <summary>
        /// Same pattern as the cheque lookup, using the Pix flag on MeioPagamento.
        /// </summary>
        private static FinanceiroFormaPagamentoVO GetFormaPagamentoPix(IEntityManager pEm, StringBuilder pErroList, ref ModalidaPagamentoTefEnum modalidadePagamento)
        {
            var formaPagamentoVO = new FinanceiroFormaPagamentoVO();
            var formaPagamentoList = pEm.Query(formaPagamentoVO, DetachedCriteria.New(() => formaPagamentoVO.MeioPagamento.Pix == true), 0, 1).ToArray<FinanceiroFormaPagamentoVO>();
            BuscaCriterioAlternativo(formaPagamentoList, pErroList, ref modalidadePagamento);
            return formaPagamentoList.Length == 0 ? GetFormaPagamentoPorModalidade(pEm) : formaPagamentoList.FirstOrDefault();
        }

        /// <summary>
        /// First tries the credit forms matching the installment count. If none match, it retries
        /// without the count, ordered by QuantidadeParcelas ascending, so the form with the fewest
        /// installments comes first. A Voucher modality then prefers forms whose description
        /// contains "VOUCHER"; if none match, or for other credit modalities, non-voucher forms are
        /// used. Example: Voucher with only non-voucher forms records one error line but still
        /// returns a credit form. The cash form is the last resort.
        /// </summary>
        private static FinanceiroFormaPagamentoVO GetFormaPagamentoCredito(IEntityManager pEm, int pParcelas, StringBuilder pErroList, ref ModalidaPagamentoTefEnum modalidadePagamento)
        {
            var formaPagamentoVO = new FinanceiroFormaPagamentoVO();
            var formaPagamentoList = pEm.GetAllArray(formaPagamentoVO, FinanceiroFormaPagamentoBusiness.GetFormaPagamentoCartaoCreditoCriteria(formaPagamentoVO, pParcelas));

            if (pParcelas > 0 && formaPagamentoList.Length == 0)
            {
                // Caso não encontre a forma de pagamento com o número de parcela, busca posteriormente pela forma de pagamento com a menor quantidade de parcela
                formaPagamentoList = pEm.GetAllArray(formaPagamentoVO, OrderBy.New(() => formaPagamentoVO.QuantidadeParcelas), FinanceiroFormaPagamentoBusiness.GetFormaPagamentoCartaoCreditoCriteria(formaPagamentoVO));
            }

            IList<FinanceiroFormaPagamentoVO> formaPagamentoListaFinal = new List<FinanceiroFormaPagamentoVO>();

            if (modalidadePagamento == ModalidaPagamentoTefEnum.Voucher)
            {
                // Descriptions are upper-cased before the check, so "Voucher" and "VOUCHER" match
                // alike.
                formaPagamentoListaFinal = formaPagamentoList.Where(f => f.Descricao.ToUpper().Contains("VOUCHER")).ToArray();
                BuscaCriterioAlternativo(formaPagamentoListaFinal, pErroList, ref modalidadePagamento);
            }

            if (formaPagamentoListaFinal.Count == 0)
            {
                formaPagamentoListaFinal = formaPagamentoList.Where(f => !f.Descricao.ToUpper().Contains("VOUCHER")).ToArray();
                BuscaCriterioAlternativo(formaPagamentoListaFinal, pErroList, ref modalidadePagamento);
            }

            return formaPagamentoListaFinal.Count > 0 ? formaPagamentoListaFinal.FirstOrDefault() : GetFormaPagamentoPorModalidade(pEm);
        }

        /// <summary>
        /// Returns the first form matching the debit criteria, for both Debito and DebitoPreDatado.
        /// If none match, it records an error line and returns the cash form.
        /// </summary>
        private static FinanceiroFormaPagamentoVO GetFormaPagamentoDebito(IEntityManager pEm, StringBuilder pErroList, ref ModalidaPagamentoTefEnum modalidadePagamento)
        {
            var formaPagamentoVO = new FinanceiroFormaPagamentoVO();
            var formaPagamentoList = pEm.GetAllArray(formaPagamentoVO, FinanceiroFormaPagamentoBusiness.GetFormaPagamentoCartaoDebitoCriteria(formaPagamentoVO));

            if (formaPagamentoList.Length == 0)
            {
                BuscaCriterioAlternativo(formaPagamentoList, pErroList, ref modalidadePagamento);
            }

            return formaPagamentoList.Length != 0 ? formaPagamentoList.FirstOrDefault() : GetFormaPagamentoPorModalidade(pEm);
        }

        /// <summary>
        /// Searches for a network whose Descricao or Rede starts with the upper-cased,
        /// FormatString-processed name, ordered by Descricao then Rede, taking one row. For
        /// example, "OUTRA" matches a description beginning with "OUTRA". If nothing matches, an
        /// error is recorded and the first row of the table is used, so the result is non-null
        /// whenever any network exists.
        /// </summary>
        internal static FinanceiroRedeCartaoVO GetRedeCartao(IEntityManager pEm, string pRede, StringBuilder pErroList)
        {
            var redeTemp = pRede.FormatString().ToUpper();

            var redeCartaoVO = new FinanceiroRedeCartaoVO();
            var disjunction = Restrictions.Disjunction();
            disjunction.Add(() => redeCartaoVO.Descricao.IsLike(redeTemp, MatchMode.Start));
            disjunction.Add(() => redeCartaoVO.Rede.IsLike(redeTemp, MatchMode.Start));

            var searchCriteria = new DetachedCriteria()
            {
                Conjunction = Restrictions.Conjunction()
            };
            searchCriteria.Conjunction.Add(disjunction);

            var orderBy = OrderBy.NewArray(
                OrderBy.New(() => redeCartaoVO.Descricao),
                OrderBy.New(() => redeCartaoVO.Rede));

            var redeCartao = pEm.Query(redeCartaoVO, searchCriteria, orderBy, 0, 1)
                .ToArray<FinanceiroRedeCartaoVO>()
                .FirstOrDefault();

            if (redeCartao == null)
            {
                pErroList.AppendFormat("Rede de cartão '{0}' não encontrada.{1}", pRede, NewLine());

                // Obter a primeira da lista não ordenada
                redeCartao = pEm.Query(redeCartaoVO, 1)
                .ToArray<FinanceiroRedeCartaoVO>()
                .FirstOrDefault();
            }

            return redeCartao;
        }

        /// <summary>
        /// Same prefix search on Descricao or Bandeira. Unlike the network lookup there is no
        /// fallback: an unmatched brand returns null, with an error line recorded.
        /// </summary>
        internal static FinanceiroBandeiraCartaoVO GetBandeiraCartao(IEntityManager pEm, string pBandeira, StringBuilder pErroList)
        {
            var bandeiraTemp = pBandeira.FormatString().ToUpper();

            var bandeiraCartaoVO = new FinanceiroBandeiraCartaoVO();
            var disjunction = Restrictions.Disjunction();
            disjunction.Add(() => bandeiraCartaoVO.Descricao.IsLike(bandeiraTemp, MatchMode.Start));
            disjunction.Add(() => bandeiraCartaoVO.Bandeira.IsLike(bandeiraTemp, MatchMode.Start));

            var searchCriteria = new DetachedCriteria()
            {
                Conjunction = Restrictions.Conjunction()
            };
            searchCriteria.Conjunction.Add(disjunction);

            var orderBy = OrderBy.NewArray(
                OrderBy.New(() => bandeiraCartaoVO.Descricao),
                OrderBy.New(() => bandeiraCartaoVO.Bandeira));

            var bandeiraCartao = pEm.Query(bandeiraCartaoVO, searchCriteria, orderBy, 0, 1)
                .ToArray<FinanceiroBandeiraCartaoVO>()
                .FirstOrDefault();

            if (bandeiraCartao == null)
            {
                pErroList.AppendFormat("Bandeira de cartão '{0}' não encontrada.{1}", pBandeira, NewLine());
            }

            return bandeiraCartao;
        }

        #endregion Novo Tef
    }
}
