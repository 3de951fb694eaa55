/*
 * Runs a card payment (CRT) or an administrative (ADM) TEF operation inside a borderless modal
 * form that shows a loader and the operator and customer messages raised by the shared OpenTEF
 * instance. The static Crt and Adm entry points build the form, subscribe its handlers to the
 * global OpenTEF events, set the operation fields, show it modally and always unsubscribe in
 * finally; they return true only when the dialog closes with OK. When shown, the form hands
 * CrtTask or AdmTask to TaskUtils.RunContinueWith, and AdmCrtTaskCompleted closes it with the
 * task's result. Closing is refused until the private Close overload sets podeFechar, and Escape
 * while busy sets isInterromper, which OnAguardaResp turns into one interruption request.
 */
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using Veltatec.Win.UI.Gui.UserControls.Loaders;
using Veltatec.Win.UI.Helpers;
using Veltatec.Win.UI.Utils;
using OpenAC.Net.Core.Extensions;
using OpenAC.Net.TEF;
using OpenAC.Net.TEF.Events;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.BusinessResult;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Sistema;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.TEF
{
    public partial class FrmTef : FrmGenerico
    {
        /// <summary>
        /// Chooses which of CrtTask or AdmTask FrmTef_Shown starts.
        /// </summary>
        private enum OperacaoTef
        {
            [Description("CRT")]
            Crt,

            [Description("ADM")]
            Adm
        }

        /// <summary>
        /// Black, borderless overlay with no taskbar entry and manual positioning, so
        /// MakeMaskedDialog can lay it exactly over the owner form to shade it while the TEF form
        /// is open.
        /// </summary>
        private sealed class MaskedDialog : Form
        {
            public MaskedDialog()
            {
                FormBorderStyle = FormBorderStyle.None;
                BackColor = Color.Black;
                ShowInTaskbar = false;
                StartPosition = FormStartPosition.Manual;
            }
        }

        /// <summary>
        /// Assigned only by the FrmTef(OpenTEF) constructor; the tasks, event handlers and key
        /// handler all dereference it, so the parameterless constructor alone leaves a form that
        /// cannot run an operation.
        /// </summary>
        private readonly OpenTEF acbrTef;

        /// <summary>
        /// Set by FrmTef_KeyDown and consumed once by OnAguardaResp, which clears it after
        /// requesting the interruption.
        /// </summary>
        private bool isInterromper;

        /// <summary>
        /// Zero, the default and what Adm leaves it at, means no overlay is shown; only a positive
        /// value makes ShowMaskedDialog create one.
        /// </summary>
        private double MaskedOpacity { get; set; }

        private OperacaoTef OperacaoTipo { get; set; }

        private decimal Valor { get; set; }

        private string IndiceEcf { get; set; }

        private string DocumentoVinculado { get; set; }

        private string Cpf { get; set; }

        /// <summary>
        /// Applied to the CliSiTef client only when greater than zero.
        /// </summary>
        private int OperacaoAdm { get; set; }

        private int OperacaoCRT { get; set; }

        /// <summary>
        /// True from FrmTef_Shown until AdmCrtTaskCompleted runs; Escape only requests an
        /// interruption while it is true.
        /// </summary>
        private bool IsBusy { get; set; }

        /// <summary>
        /// Filled only after an approved CRT; Crt returns it to the caller.
        /// </summary>
        private RespostaTefCrtResult RespostaTefCrt { get; set; }
        /// <summary>
        /// Filled by the first OnComandaVendaImprimeVia call during AdmTask; later calls keep the
        /// first value.
        /// </summary>
        private RespostaTefAdmResult RespostaTefAdm { get; set; }

        /// <summary>
        /// While false, FrmTef_FormClosing cancels every close attempt; only Close(DialogResult)
        /// sets it.
        /// </summary>
        private bool podeFechar;

        /// <summary>
        /// Lives inside pnlLoader and shows the current stage text passed to ShowLoader.
        /// </summary>
        private readonly LeftSingleLoader loader;

        private MaskedDialog maskedDialog;

        /// <summary>
        /// These two flags decide which message labels are visible, and pnlDisplay is visible when
        /// either is set.
        /// </summary>
        private bool contemMensagemOperador;
        private bool contemMensagemCliente;

        /// <summary>
        /// All message labels and the display panel start hidden with empty text; they appear only
        /// once OnExibeMensagem receives a non-empty message.
        /// </summary>
        public FrmTef()
        {
            InitializeComponent();

            podeFechar = false;

            FontSizeHelper.SetContentFontSize(lblMensagemOperadorInfo, FontStyle.Bold);
            FontSizeHelper.SetContentFontSize(lblMensagemClienteInfo, FontStyle.Bold);

            FontSizeHelper.SetLargeFontSize(lblMensagemOperador, FontStyle.Regular);
            FontSizeHelper.SetLargeFontSize(lblMensagemCliente, FontStyle.Regular);

            lblMensagemOperador.Text = string.Empty;
            lblMensagemOperador.Visible = false;
            lblMensagemOperadorInfo.Visible = false;
            lblMensagemCliente.Text = string.Empty;
            lblMensagemCliente.Visible = false;
            lblMensagemClienteInfo.Visible = false;
            pnlDisplay.Visible = false;
            pnlDisplay.BackColor = Color.WhiteSmoke;

            loader = new LeftSingleLoader
            {
                Dock = DockStyle.Fill,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };
            // Uses the form's font family with the loader's own font size.
            loader.Font = new Font(Font.Name, loader.Font.Size);
            pnlLoader.Controls.Add(loader);
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so controls and the loader exist before
        /// the TEF instance is stored.
        /// </summary>
        public FrmTef(OpenTEF acbrTef) : this()
        {
            this.acbrTef = acbrTef;
            ControlUtils.SetAutoSizeModelWhithAllParents(pnlLayout, AutoSizeMode.GrowAndShrink);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            borderColor = Color.Silver;
        }

        public static bool Crt(Form owner, decimal valor, string documentoVinculado, int operacaoCrt, double opacity, out RespostaTefCrtResult pagamentoCartaoResult)
        {
            // Same as the full overload with no CPF.
            return Crt(owner, valor, documentoVinculado, operacaoCrt, null, opacity, out pagamentoCartaoResult);
        }

        /// <summary>
        /// Returns false with a null result when the pinpad check fails, when the dialog ends in
        /// anything but OK, or when the CRT is cancelled or not approved inside CrtTask.
        /// </summary>
        public static bool Crt(Form owner, decimal valor, string documentoVinculado, int operacaoCrt, string cpf, double opacity, out RespostaTefCrtResult pagamentoCartaoResult)
        {
            pagamentoCartaoResult = null;

            // Left-pads with zeros to six characters, e.g. "123" becomes "000123"; a null value
            // skips this and reaches the form as null.
            if (!string.IsNullOrEmpty(documentoVinculado))
            {
                documentoVinculado = documentoVinculado.PadLeftZero(6);
            }

            // A value still longer than six characters after padding, e.g. a seven-digit document,
            // is replaced by an empty string.
            if ((documentoVinculado ?? string.Empty).Length > 6)
            {
                documentoVinculado = string.Empty;
            }

            var result = false;

            var pAcbrTef = Global.OpenTef;
            // Set on the shared instance on every call and never reset here.
            pAcbrTef.IsDFe = true;

            // The pinpad check runs only for CliSiTef when enabled in config, and a failure
            // returns before the form exists, so no handlers are attached.
            if (pAcbrTef.GpAtual == TEFTipo.CliSiTef && AppConfig.Tef.CliSiTefVerificarPinPad)
            {
                if (!BackgroundWorkerHelper.RunTask(owner, "Verificando Pinpad", () => AcbrTefHelper.VerificaPresencaPinPad(pAcbrTef)))
                {
                    PMessageBox.Show(owner, AcbrTefHelper.GetPinPadNaoEncontradoMsg(true), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }

            // Declared before the try so the finally block can reach the same delegate instances
            // it subscribed.
            EventHandler<ExibeMensagemEventArgs> techTask = null;
            EventHandler<AguardaRespEventArgs> techTaskOnAguardarResp = null;
            EventHandler<ExecutaAcaoEventArgs> techTaskOnRestauraFocoAplicacao = null;
            EventHandler<ExibeMenuEventArgs> techTaskOnExibeMenu = null;
            EventHandler<ObtemCampoEventArgs> techTaskOnObtemCampo = null;
            EventHandler<ExibeQRCodeEventArgs> techTaskOnExibeQRCode = null;

            var frmTef = new FrmTef(pAcbrTef)
            {
                MaskedOpacity = opacity
            };

            using (frmTef)
            {
                try
                {
                    techTask = frmTef.OnExibeMensagem;
                    techTaskOnAguardarResp = frmTef.OnAguardaResp;
                    techTaskOnRestauraFocoAplicacao = frmTef.OnRestauraFocoAplicacao;
                    techTaskOnExibeMenu = frmTef.TefCliSiTef_OnExibeMenu;
                    techTaskOnObtemCampo = frmTef.TefCliSiTef_OnObtemCampo;
                    techTaskOnExibeQRCode = frmTef.OnExibeQRCode;

                    // These subscriptions route messages, waits, focus requests, menus, field
                    // prompts and QR codes from the shared instance to this form while it is open.
                    pAcbrTef.OnExibeMensagem += techTask;
                    pAcbrTef.OnAguardaResp += techTaskOnAguardarResp;
                    pAcbrTef.OnRestauraFocoAplicacao += techTaskOnRestauraFocoAplicacao;
                    pAcbrTef.TEFCliSiTef.OnExibeMenu += techTaskOnExibeMenu;
                    pAcbrTef.TEFCliSiTef.OnObtemCampo += techTaskOnObtemCampo;
                    pAcbrTef.OnExibeQRCode += techTaskOnExibeQRCode;

                    frmTef.OperacaoTipo = OperacaoTef.Crt;
                    frmTef.Valor = valor;
                    // CrtTask passes this index to acbrTef.CRT.
                    frmTef.IndiceEcf = "1";
                    frmTef.DocumentoVinculado = documentoVinculado;
                    frmTef.OperacaoCRT = operacaoCrt;
                    frmTef.Cpf = cpf;

                    // Any result other than OK, including None, leaves the out value null and
                    // returns false.
                    if (frmTef.ShowDialog(owner) == DialogResult.OK)
                    {
                        pagamentoCartaoResult = frmTef.RespostaTefCrt;
                        result = true;
                    }
                }
                finally
                {
                    // Removing the handlers keeps later operations on the shared instance from
                    // calling into this disposed form.
                    pAcbrTef.OnExibeMensagem -= techTask;
                    pAcbrTef.OnAguardaResp -= techTaskOnAguardarResp;
                    pAcbrTef.OnRestauraFocoAplicacao -= techTaskOnRestauraFocoAplicacao;
                    pAcbrTef.TEFCliSiTef.OnExibeMenu -= techTaskOnExibeMenu;
                    pAcbrTef.TEFCliSiTef.OnObtemCampo -= techTaskOnObtemCampo;
                    pAcbrTef.OnExibeQRCode -= techTaskOnExibeQRCode;
                }
            }

            return result;
        }

        /// <summary>
        /// Unlike Crt, this path has no pinpad check, no QR code handler and no overlay
        /// (MaskedOpacity stays zero), and it is owned by Global.FrmMain.
        /// </summary>
        public static bool Adm(int operacaoAdm, out RespostaTefAdmResult respostaTefAdm)
        {
            respostaTefAdm = null;

            var result = false;

            var pAcbrTef = Global.OpenTef;
            pAcbrTef.IsDFe = true;

            EventHandler<ExibeMensagemEventArgs> techTask = null;
            EventHandler<AguardaRespEventArgs> techTaskOnAguardarResp = null;
            EventHandler<ExecutaAcaoEventArgs> techTaskOnRestauraFocoAplicacao = null;
            EventHandler<ExibeMenuEventArgs> techTaskOnExibeMenu = null;
            EventHandler<ObtemCampoEventArgs> techTaskOnObtemCampo = null;

            using (var frmTef = new FrmTef(pAcbrTef))
            {
                try
                {
                    techTask = frmTef.OnExibeMensagem;
                    techTaskOnAguardarResp = frmTef.OnAguardaResp;
                    techTaskOnRestauraFocoAplicacao = frmTef.OnRestauraFocoAplicacao;
                    techTaskOnExibeMenu = frmTef.TefCliSiTef_OnExibeMenu;
                    techTaskOnObtemCampo = frmTef.TefCliSiTef_OnObtemCampo;

                    pAcbrTef.OnExibeMensagem += techTask;
                    pAcbrTef.OnAguardaResp += techTaskOnAguardarResp;
                    pAcbrTef.OnRestauraFocoAplicacao += techTaskOnRestauraFocoAplicacao;
                    pAcbrTef.TEFCliSiTef.OnExibeMenu += techTaskOnExibeMenu;
                    pAcbrTef.TEFCliSiTef.OnObtemCampo += techTaskOnObtemCampo;

                    frmTef.OperacaoTipo = OperacaoTef.Adm;
                    frmTef.OperacaoAdm = operacaoAdm;

                    // OK comes only from an approved ADM response; respostaTefAdm can still be
                    // null when no via-print event fired during the operation.
                    if (frmTef.ShowDialog(Global.FrmMain) == DialogResult.OK)
                    {
                        respostaTefAdm = frmTef.RespostaTefAdm;
                        result = true;
                    }
                }
                finally
                {
                    pAcbrTef.OnExibeMensagem -= techTask;
                    pAcbrTef.OnAguardaResp -= techTaskOnAguardarResp;
                    pAcbrTef.OnRestauraFocoAplicacao -= techTaskOnRestauraFocoAplicacao;
                    pAcbrTef.TEFCliSiTef.OnExibeMenu -= techTaskOnExibeMenu;
                    pAcbrTef.TEFCliSiTef.OnObtemCampo -= techTaskOnObtemCampo;
                }
            }

            return result;
        }

        /// <summary>
        /// The overlay is shown before centring so the form sits above it, and IsBusy is set before
        /// the task starts so Escape can already request an interruption. A failure while starting
        /// closes the form with Cancel.
        /// </summary>
        private void FrmTef_Shown(object sender, EventArgs e)
        {
            try
            {
                Focus();

                ShowMaskedDialog();

                CenterToParent();

                IsBusy = true;

                if (OperacaoTipo == OperacaoTef.Crt)
                {
                    ShowLoader("Iniciando CRT TEF");

                    // AdmCrtTaskCompleted receives the task's outcome and is the only normal exit
                    // that closes the form.
                    TaskUtils.RunContinueWith(CrtTask, AdmCrtTaskCompleted);
                }
                else
                {
                    ShowLoader("Iniciando ADM TEF");

                    TaskUtils.RunContinueWith(AdmTask, AdmCrtTaskCompleted);
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ShowError(ex);
                Close(DialogResult.Cancel);
            }
        }

        /// <summary>
        /// Any exception thrown here faults the CRT task and is shown by AnalisaExcecao before the
        /// form closes with Cancel.
        /// </summary>
        private static void ChecarSeContemCadastrosNecessariosParaPagamentoEmCartao()
        {
            FinanceiroFormaPagamentoBusiness.ChecarSeContemCadastrosNecessariosParaPagamentoEmCartao();
        }

        private static void ChecarSeContemRedeCartaoSemCnpj()
        {
            // Runs only when the sale configuration asks for the card network CNPJ to be
            // validated.
            if (AppConfig.Venda.IsValidarCnpjRedeCartao) FinanceiroFormaPagamentoBusiness.ChecarSeContemRedeCartaoSemCnpj();
        }

        /// <summary>
        /// The registration checks run before Inicializar, so a failed check stops the CRT before
        /// the TEF is initialised. For CliSiTef, Restricoes is rebuilt from empty on every call:
        /// the disabled transactions from the ini preferences wrapped in brackets, otherwise
        /// "[10]", then the QR code option when configured. For example, a preference of "3;7" with
        /// the QR option gives "[3;7]{DevolveStringQRCode=1}".
        /// </summary>
        private DialogResult CrtTask()
        {
            ChecarSeContemCadastrosNecessariosParaPagamentoEmCartao();
            ChecarSeContemRedeCartaoSemCnpj();

            acbrTef.Inicializar(AppConfig.Tef.Tipo);

            ShowLoader("Processando CRT TEF");

            if (acbrTef.GpAtual == TEFTipo.CliSiTef)
            {
                acbrTef.TEFCliSiTef.DocumentoFiscal = string.Empty;
                acbrTef.TEFCliSiTef.Restricoes = string.Empty;
                acbrTef.TEFCliSiTef.OperacaoCRT = OperacaoCRT;

                var desabilitarTransacoes = CliSiTefIniFilePreferences.TransacoesDesabilitadas;

                if (!string.IsNullOrEmpty(desabilitarTransacoes))
                {
                    acbrTef.TEFCliSiTef.Restricoes += $"[{desabilitarTransacoes}]";
                }
                else
                {
                    acbrTef.TEFCliSiTef.Restricoes += "[10]";
                }

                if (AppConfig.Tef.CliSiTefQrCodeNaTela)
                {
                    acbrTef.TEFCliSiTef.Restricoes += "{DevolveStringQRCode=1}";
                }
            }

            // A false return means the CRT did not go through; it is logged and ends with Cancel
            // without sending the pending-transaction cancel.
            var result = acbrTef.CRT(Valor, $"{IndiceEcf:D2}", DocumentoVinculado, 0);

            if (!result)
            {
                GravarLogCrtTask("CRT TEF cancelado.");

                return DialogResult.Cancel;
            }

            // The pending count is read before the response and later copied into the result; zero
            // pending responses or a null response both send the cancel command for pending
            // transactions before returning Cancel.
            var countTransacoesPendentes = acbrTef.RespostasPendentes.Count;

            if (countTransacoesPendentes == 0)
            {
                GravarLogCrtTask("CRT TEF sem transação.");

                EnviarComandoCancelarTransacoesPendentes();

                return DialogResult.Cancel;
            }

            var resposta = acbrTef.Resposta;

            if (resposta == null)
            {
                GravarLogCrtTask("CRT TEF sem transação.");

                EnviarComandoCancelarTransacoesPendentes();

                return DialogResult.Cancel;
            }

            // A response that was not approved is logged with its NSU and ends with Cancel without
            // the cancel command.
            if (!resposta.TransacaoAprovada)
            {
                GravarLogCrtTask("CRT TEF transação '" + resposta.NSU + "' não aprovada.");

                return DialogResult.Cancel;
            }

            // The helper builds the result from the TEF state, and Saque, Desconto and the pending
            // count are then copied from the response.
            RespostaTefCrt = AcbrTefHelper.TratarRespostaTefCrt(acbrTef);
            RespostaTefCrt.Saque = resposta.Saque;
            RespostaTefCrt.Desconto = resposta.Desconto;
            RespostaTefCrt.RespostasPendentes = countTransacoesPendentes;

            return DialogResult.OK;
        }

        /// <summary>
        /// Returns OK only for an approved response and None otherwise, and None also makes Adm
        /// return false. The via-print handler is attached before anything else, so the response is
        /// captured while receipts print. Unlike CrtTask, the CliSiTef fields are set before
        /// Inicializar.
        /// </summary>
        private DialogResult AdmTask()
        {
            DialogResult dialogResult = DialogResult.None;

            try
            {
                acbrTef.OnComandaVendaImprimeVia += Task_acbrTef_OnComandaVendaImprimeVia;
                if (acbrTef.GpAtual == TEFTipo.CliSiTef)
                {
                    acbrTef.TEFCliSiTef.DocumentoFiscal = string.Empty;
                    acbrTef.TEFCliSiTef.Restricoes = string.Empty;

                    // When OperacaoAdm is zero or negative, the client keeps its current value,
                    // which the finally block sets on every run.
                    if (OperacaoAdm > 0)
                    {
                        acbrTef.TEFCliSiTef.OperacaoADM = OperacaoAdm;
                    }
                }

                acbrTef.Inicializar(AppConfig.Tef.Tipo);

                ShowLoader("Processando ADM TEF");

                acbrTef.ADM(default(TEFTipo));

                // A null Resposta throws here, faulting the task so the form closes with Cancel.
                if (acbrTef.Resposta.TransacaoAprovada)
                {
                    dialogResult = DialogResult.OK;
                }
            }
            finally
            {
                // The handler is removed even on failure, so later operations on the shared
                // instance do not write into this form.
                acbrTef.OnComandaVendaImprimeVia -= Task_acbrTef_OnComandaVendaImprimeVia;
                if (acbrTef.GpAtual == TEFTipo.CliSiTef)
                {
                    //restaura o campo ADM
                    acbrTef.TEFCliSiTef.OperacaoADM = 110;
                }
            }

            return dialogResult;
        }

        /// <summary>
        /// Only the first call builds RespostaTefAdm; a failure is logged and swallowed so receipt
        /// printing goes on and the field stays null.
        /// </summary>
        private void Task_acbrTef_OnComandaVendaImprimeVia(object senderTef, ComandaVendaImprimeViaEventArgs argsTef)
        {
            if (RespostaTefAdm == null)
            {
                try
                {
                    RespostaTefAdm = AcbrTefHelper.TratarRespostaTefAdm(acbrTef);
                }
                catch (Exception ex)
                {
                    GravarLogTask(ex);
                }
            }
        }

        /// <summary>
        /// Clears IsBusy and closes the overlay before closing the form. A cancelled task closes
        /// with Cancel, a faulted one shows its exception and closes with Cancel, and otherwise the
        /// task's own DialogResult (OK, Cancel or None) is used. Any exception here also ends in
        /// Cancel.
        /// </summary>
        private void AdmCrtTaskCompleted(TaskCompletionResult<DialogResult> result)
        {
            try
            {
                IsBusy = false;

                CloseMaskedDialog();

                if (result.IsCanceled)
                {
                    Close(DialogResult.Cancel);
                    return;
                }

                if (result.IsFaulted)
                {
                    AnalisaExcecao(result.Exception);
                    Close(DialogResult.Cancel);
                    return;
                }

                Close(result.Result);
            }
            catch (Exception ex)
            {
                AnalisaExcecao(ex);
                Close(DialogResult.Cancel);
            }
        }

        /// <summary>
        /// An InvalidOperationException is shown as a warning; every other exception is shown as an
        /// error.
        /// </summary>
        private void AnalisaExcecao(Exception ex)
        {
            if (ex is InvalidOperationException)
            {
                ShowWarning(ex);
            }
            else
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// General messages are ignored. Operator events set their flag from whether the text is
        /// non-empty. A customer message is shown only when it is non-empty and no operator message
        /// is showing: operator showing and customer "X" gives true &amp;&amp; (true != true),
        /// which is false, so the customer label hides. The label text is assigned even when
        /// hidden, and after every event the panel visibility, centring and focus are refreshed
        /// because the auto-sized layout changes.
        /// </summary>
        private void OnExibeMensagem(object sender, ExibeMensagemEventArgs e)
        {
            try
            {
                switch (e.Operacao)
                {
                    case OperacaoMensagem.ExibeMensagem:
                    case OperacaoMensagem.RemoveMensagem:
                        break;

                    case OperacaoMensagem.MostraOperador:
                    case OperacaoMensagem.RemoveMSGOperador:
                    case OperacaoMensagem.ObtemConfirmacao:
                        contemMensagemOperador = !string.IsNullOrEmpty(e.Mensagem);
                        AtribuirEExibirMensagemOperadorTef(e.Mensagem);
                        break;

                    case OperacaoMensagem.MostraCliente:
                    case OperacaoMensagem.RemoveMSGCliente:
                        contemMensagemCliente = !string.IsNullOrEmpty(e.Mensagem);
                        contemMensagemCliente = (contemMensagemCliente && contemMensagemCliente != contemMensagemOperador);
                        AtribuirEExibirMensagemClienteTef(e.Mensagem);
                        break;
                }

                EsconderPainelDeMensagemTef();

                CenterFormToParent();
                SetFocus();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void AtribuirEExibirMensagemOperadorTef(string pMsg)
        {
            AtribuirMensagemNoRotuloOperador(pMsg);
            MostrarEsconderControle(lblMensagemOperador, contemMensagemOperador);
            MostrarEsconderControle(lblMensagemOperadorInfo, contemMensagemOperador);
        }

        private void AtribuirEExibirMensagemClienteTef(string pMsg)
        {
            AtribuirMensagemNoRotuloCliente(pMsg);
            MostrarEsconderControle(lblMensagemCliente, contemMensagemCliente);
            MostrarEsconderControle(lblMensagemClienteInfo, contemMensagemCliente);
        }

        /// <summary>
        /// Shows the panel when either flag is set and hides it when neither is.
        /// </summary>
        private void EsconderPainelDeMensagemTef() => MostrarEsconderControle(pnlDisplay, contemMensagemCliente || contemMensagemOperador);

        /// <summary>
        /// Opens the QR code form on the UI thread with this form as owner and the sale value;
        /// errors are shown, not rethrown.
        /// </summary>
        private void OnExibeQRCode(object sender, ExibeQRCodeEventArgs e)
        {
            try
            {
                this.InvokeIfRequired(form => FrmTefExibeQRCode1.ExibirQRCode(form, e.Dados, Valor));
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// The file code is converted to an int, with -1 when it cannot be converted. Only for 23
        /// or 52 with a pending Escape is Interromper set, and the flag is cleared so one Escape
        /// gives one interruption. Any failure leaves Interromper false.
        /// </summary>
        private void OnAguardaResp(object sender, AguardaRespEventArgs e)
        {
            try
            {
                var arquivo = e.Arquivo.ToInt32(-1);
                if (arquivo.In(new int[] { 23, 52 }) && isInterromper)
                {
                    e.Interromper = true;
                    isInterromper = false;
                }
            }
            catch
            {
                e.Interromper = false;
            }
        }

        /// <summary>
        /// Takes focus back whenever the TEF library asks the application to restore it.
        /// </summary>
        private void OnRestauraFocoAplicacao(object sender, ExecutaAcaoEventArgs e)
        {
            SetFocus();
        }

        /// <summary>
        /// Shows the CliSiTef menu form on the UI thread. OK passes the chosen index, Cancel sets
        /// VoltarMenu, Abort sends -1, and any other result leaves the arguments unchanged. An
        /// exception also sends -1.
        /// </summary>
        private void TefCliSiTef_OnExibeMenu(object sender, ExibeMenuEventArgs e)
        {
            try
            {
                int itemSelecionado = -1;

                var result = this.InvokeIfRequired(form => FrmTefMenuCliSiTef.SelecionaMenu(form, e, out itemSelecionado));

                switch (result)
                {
                    case DialogResult.OK:
                        e.ItemSelecionado = itemSelecionado;
                        break;
                    case DialogResult.Cancel:
                        e.VoltarMenu = true;
                        break;
                    case DialogResult.Abort:
                        e.ItemSelecionado = -1;
                        break;
                }

                SetFocus();
            }
            catch
            {
                e.ItemSelecionado = -1;
            }
        }

        /// <summary>
        /// Same pattern for a field prompt: OK marks the field as typed with its text, Cancel sets
        /// VoltarMenu, Abort marks it as not typed, and an exception sends an empty response.
        /// </summary>
        private void TefCliSiTef_OnObtemCampo(object sender, ObtemCampoEventArgs e)
        {
            try
            {
                string inputText = string.Empty;

                var result = this.InvokeIfRequired(form => FrmTefEntradaDadosCliSiTef.ObtemCampo(form, e, out inputText));

                switch (result)
                {
                    case DialogResult.OK:
                        e.Digitado = true;
                        e.Resposta = inputText;
                        break;
                    case DialogResult.Cancel:
                        e.VoltarMenu = true;
                        break;
                    case DialogResult.Abort:
                        e.Digitado = false;
                        break;
                }

                SetFocus();
            }
            catch
            {
                e.Resposta = string.Empty;
            }
        }

        /// <summary>
        /// Refuses user, Alt+F4 and other closes until Close(DialogResult) has set podeFechar.
        /// </summary>
        private void FrmTef_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                e.Cancel = !podeFechar;
            }
            catch
            {
                e.Cancel = false;
            }
        }

        /// <summary>
        /// Escape sets the flag only for CliSiTef while the task is running; pressing it at any
        /// other time resets the flag to false.
        /// </summary>
        internal void FrmTef_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Escape)
                {
                    isInterromper = acbrTef.GpAtual == TEFTipo.CliSiTef && IsBusy;
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Draws a two-pixel silver line along the top edge of the message panel.
        /// </summary>
        private void PnlDisplay_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawTopLine(graphics: e.Graphics, color: Color.Silver, pensize: 2);
        }

        /// <summary>
        /// Expects Owner to be set; the overlay takes the owner's size and desktop location with
        /// the requested opacity.
        /// </summary>
        private MaskedDialog MakeMaskedDialog()
        {
            return new MaskedDialog
            {
                Opacity = MaskedOpacity,
                Size = Owner.Size,
                Location = Owner.DesktopLocation
            };
        }

        /// <summary>
        /// BringToFront keeps this form above the overlay it has just shown over the same owner.
        /// </summary>
        private void ShowMaskedDialog()
        {
            if (Owner != null && 0 < MaskedOpacity)
            {
                maskedDialog = MakeMaskedDialog();
                maskedDialog.Show(Owner);
                BringToFront();
            }
        }

        /// <summary>
        /// Does nothing when no overlay exists, and clears the field afterwards so a second call is
        /// harmless; errors are logged, not shown.
        /// </summary>
        private void CloseMaskedDialog()
        {
            try
            {
                if (maskedDialog != null)
                {
                    maskedDialog.Close();
                    maskedDialog.Dispose();
                    maskedDialog = null;
                }
            }
            catch (Exception ex)
            {
                GravarLogTask(ex);
            }
        }

        /// <summary>
        /// Every exit of the form passes through here, since FrmTef_FormClosing refuses any close
        /// before podeFechar is set.
        /// </summary>
        private void Close(DialogResult dialogResult)
        {
            // Allowed first: setting DialogResult closes a modal form at once under Mono.
            podeFechar = true;
            DialogResult = dialogResult;
            Close();
        }

        /// <summary>
        /// Focus errors are swallowed, e.g. when an event arrives after the form is gone.
        /// </summary>
        private void SetFocus()
        {
            try
            {
                this.InvokeIfRequired(form => form.Focus());
            }
            catch
            {
            }
        }

        /// <summary>
        /// The null check covers calls made before the constructor has created the loader.
        /// </summary>
        private void ShowLoader(string msg)
        {
            loader?.ShowMessage(msg);
        }

        private void AtribuirMensagemNoRotuloOperador(string msg) => AtribuirMensagemNoRotulo(lblMensagemOperador, msg);
        private void AtribuirMensagemNoRotuloCliente(string msg) => AtribuirMensagemNoRotulo(lblMensagemCliente, msg);

        /// <summary>
        /// Sets the text on the label's own thread; failures are ignored so a TEF callback never
        /// fails because of the display.
        /// </summary>
        private static void AtribuirMensagemNoRotulo(Label label, string msg)
        {
            try
            {
                label.InvokeIfRequired(c => c.Text = msg);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets visibility on the control's own thread and ignores failures, as
        /// AtribuirMensagemNoRotulo does for text.
        /// </summary>
        private static void MostrarEsconderControle(Control control, bool b)
        {
            try
            {
                control.InvokeIfRequired(c => c.Visible = b);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Re-centres on the UI thread after message changes resize the form; failures are ignored.
        /// </summary>
        private void CenterFormToParent()
        {
            try
            {
                this.InvokeIfRequired(CenterToParent);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Exceptions from the tasks and the overlay are logged under the POSContaCorrente type.
        /// </summary>
        private static void GravarLogTask(Exception ex)
        {
            LogHelper.GravarLogTask(ex, SistemaLogTipoEnum.POSContaCorrente);
        }

        /// <summary>
        /// Appends the linked document and the value, formatted by FormaterUtils.FormatNumber, on a
        /// new line so each CRT log entry can be matched to its sale.
        /// </summary>
        private void GravarLogCrtTask(string msg)
        {
            LogHelper.GravarLogTask("CrtTask", msg + NewLine(1) + "Documento Vinculado: " + DocumentoVinculado + " - Valor: " + FormaterUtils.FormatNumber(Valor, 2, 0, true), SistemaLogTipoEnum.POSContaCorrente);
        }

        /// <summary>
        /// Called only when the CRT returned no pending responses or a null response.
        /// </summary>
        private void EnviarComandoCancelarTransacoesPendentes()
        {
            AcbrTefHelper.EnviarComandoCancelarTransacoesPendentes(acbrTef);
        }
    }
}
