/*
 * Shows a modal password dialog that authenticates one kind of person, chosen by PessoaEnum:
 * operator, seller, fuel attendant, client, supervisor or a support super user. It reports the
 * outcome through DialogResult and the Supervisor, Vendedor or Cliente properties. Static entry
 * points such as AutenticarSupervisor, AutenticarVendedor and AutenticarCliente build the form,
 * set its title, colours and lookup inputs, call ShowDialog and read the result back before the
 * form is disposed. Confirming (button, Enter or the serial reader) runs AutenticarTask off the UI
 * thread while isAutenticando blocks re-entry and closing, and AutenticarTaskCompleted turns the
 * result or exception into a warning or an OK close. Supervisor dialogs can also be settled by
 * fingerprint, or by a remote release request that a BackgroundWorker creates and then polls until
 * an answer arrives or the user cancels.
 */
using ACBrFramework.LCB;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Business;
using Veltatec.Data.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.UserControls.Bars;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Sistema;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Forms.Biometria;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Model.Enums;
using PelnoDex.PDV.Model.Models.Operacoes.Supervisao;
using PelnoDex.PDV.Properties;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;
using static Veltatec.Data.Framework.Criteria.ExpressionList;

namespace PelnoDex.PDV.Forms.Seguranca
{
    public partial class FrmAutenticaPessoa : FrmDialogConfirm
    {
        /// <summary>
        /// Assigned only when the serial reader is enabled and the dialog is for a supervisor. In
        /// every other case it stays null, and the FormClosing handler that unsubscribes from it is
        /// never attached.
        /// </summary>
        private readonly ACBrLCB acbrLcb;

        #region Fields

        /// <summary>
        /// Chooses which branch of AutenticarTask runs, which fields are shown, whether the prompt
        /// blinks, and whether remote release and fingerprint apply. The two-argument constructor
        /// sets it once; the parameterless one leaves it at its default.
        /// </summary>
        private readonly PessoaEnum pessoa;

        /// <summary>
        /// Shown in lblInfoExtra and appended after the title in the audit log lines written on
        /// success or on a refused supervisor; null or empty hides the label.
        /// </summary>
        private readonly string extra;

        /// <summary>
        /// Set by Autenticar before the background task starts and cleared first thing in
        /// AutenticarTaskCompleted. While it is true, Enter is ignored, a second confirm returns at
        /// once, and closing the form is cancelled.
        /// </summary>
        private bool isAutenticando;

        /// <summary>
        /// One field serves both phases of remote release: creating the request and then polling
        /// it. Each phase replaces it with a new worker, and BackgroundWorkerIsBusy on it gates
        /// Enter, F11, typing and closing.
        /// </summary>
        private BackgroundWorker backgroundWorkerLiberacaoRemotaSupervisor;

        /// <summary>
        /// Created lazily by GetImgLoader and kept, so repeated calls return the same PictureBox.
        /// </summary>
        private PictureBox imgLoader;
        #endregion

        #region Constructors

        /// <summary>
        /// Only the designer calls this directly; every real dialog goes through the two-argument
        /// constructor, which chains here so the controls exist before it touches them.
        /// </summary>
        public FrmAutenticaPessoa()
        {
            InitializeComponent();
            // Must follow InitializeComponent because it restyles and rewires the controls the
            // designer just created, including attaching the confirm click handler.
            InitComponent();
        }

        public FrmAutenticaPessoa(PessoaEnum pessoa)
            : this(pessoa, null) { }

        public FrmAutenticaPessoa(PessoaEnum pessoa, string extra)
            : this()
        {
            this.pessoa = pessoa;
            this.extra = extra;
            lblInfoExtra.Text = extra;
            // An extra of null or empty keeps the boxed label hidden, so no empty frame is
            // painted.
            lblInfoExtra.Visible = !string.IsNullOrEmpty(extra);

            // For the listed kinds only a password is asked, and the kind's description is
            // appended to the designer prompt "Informe a senha do". Every other kind, that is the
            // two super-user kinds, reveals the user-name row and replaces the prompt entirely.
            if (pessoa.In(PessoaEnum.Operador, PessoaEnum.Supervisor, PessoaEnum.Vendedor, PessoaEnum.Frentista,
                PessoaEnum.OperadorLogado, PessoaEnum.OperadorVendedor,
                PessoaEnum.OperadorVendedorAberturaCaixa, PessoaEnum.Cliente))
            {
                lblInfo.Text += $" {pessoa.Description()}";
            }
            else
            {
                lblUsuario.Visible = true;
                txtUsuario.Visible = true;
                lblInfo.Text = "Informe o usuário e senha";
            }

            if (pessoa == PessoaEnum.Supervisor)
            {
                // Supervisor prompts get a larger bold font on top of the bold style InitComponent
                // already applied.
                lblInfo.SetLargeFontSize(FontStyle.Bold);
            }

            // Only supervisor and client prompts blink; Timer1_Tick alternates the prompt colour
            // while the timer runs.
            timer1.Enabled = pessoa.In(PessoaEnum.Supervisor, PessoaEnum.Cliente);

            // The reader's OnLeCodigo event outlives this form, so the handler attached here is
            // removed in FrmAutenticaPessoa_FormClosing. That closing handler is registered after
            // the designer's FrmAutenticaPessoa_FormClosing_Padrao, so it runs after it.
            if (AppConfig.LeitorSerial.IsHabilita && pessoa.Equals(PessoaEnum.Supervisor))
            {
                acbrLcb = Global.AcbrLcb;
                acbrLcb.OnLeCodigo += AcbrLcb_OnLeCodigo;
                FormClosing += FrmAutenticaPessoa_FormClosing;
            }
        }

        private void InitComponent()
        {
            createDefaultActionsKeys = true;

            // Lets the layout and its parents grow and shrink with their content. This is why
            // SetWarning and MostrarTextoLiberacaoRemota recentre the form after changing visible
            // text.
            pnlLayout.SetAutoSizeModelWhithAllParents(AutoSizeMode.GrowAndShrink);

            pnlUsuarioESenha.SetLargeFontSize();

            // With IsEnterTab off, Enter in the password box is not turned into a tab.
            // TxtSenha_KeyPress then receives '\r' and triggers confirmation; the designer had the
            // option on.
            txtSenha.IsEnterTab = false;

            lblAreaRestrita.SetTitleFontSize(FontStyle.Bold);

            lblLiberacaoRemota.SetBoldFontSize(FontStyle.Bold);
            lblLiberacaoRemota.Visible = false;

            lblInfo.SetBoldFontSize(FontStyle.Bold);
            lblInfo.ForeColor = Tema.FontFeaturedColor;

            lblInfoExtra.SetBoldFontSize(FontStyle.Bold);
            lblInfoExtra.BackColor = Color.WhiteSmoke;

            // The error box starts empty and hidden. With outlined=true it gets the WhiteSmoke
            // default background and ErrorColor text, and LblError_Paint adds an ErrorColor
            // border.
            lblError.Text = string.Empty;
            lblError.BackColor = GetExtraBackColor(MessageExtraIcon.Error, true);
            lblError.ForeColor = GetExtraForeColor(MessageExtraIcon.Error, true);

            lblError.SetBoldFontSize();
            lblError.Visible = false;

            // The spinner lives inside pnlLoader and is shown or hidden only by toggling that
            // panel.
            pnlLoader.Controls.Add(GetImgLoader());
            pnlLoader.Visible = false;

            // Fixes the top row at its designed height, so hiding pnlLoader does not collapse the
            // row and shift the layout.
            pnlTopo.MinimumSize = new Size(0, pnlTopo.Size.Height);

            // The confirm button is wired here, not in the designer. It is also the target of
            // PerformClick from the Enter key.
            BtnConfirmar.Click += BtnConfirmar_Click;
        }
        #endregion

        /// <summary>
        /// Exposed so the static factories can colour the extra label after setting ExtraIcon and
        /// IsExtraColorOutlined.
        /// </summary>
        internal Label LblInfoExtra => lblInfoExtra;

        /// <summary>
        /// Read by the parameterless GetExtraBackColor, GetExtraForeColor and GetExtraBorderColor,
        /// so factories must set it before asking for those colours.
        /// </summary>
        internal MessageExtraIcon ExtraIcon { get; private set; }

        internal bool IsExtraColorOutlined { get; private set; }

        internal Color ErrorColor => Tema.ErrorColor;

        internal Color InfoColor => Tema.InfoColor;

        internal Color SucessColor => Tema.SucessColor;

        internal Color WarningColor => Tema.WarningColor;

        internal Color DefaultColor => Color.WhiteSmoke;

        /// <summary>
        /// Passed to the seller lookup in AutenticarTask. It stays null when the caller gives no
        /// seller id, as in the operator-seller login.
        /// </summary>
        internal double? VendedorId { get; private set; }

        /// <summary>
        /// Supplied by AutenticarCliente. Its Senha is compared with the typed password and its Id
        /// selects the fingerprints, so a client dialog needs it set.
        /// </summary>
        internal ClienteVW Cliente { get; private set; }

        /// <summary>
        /// Carries the credential the supervisor must hold. SegurancaHelper checks it in both the
        /// password and remote-release paths, and its Credencial is sent with a remote request.
        /// </summary>
        internal AutenticaSupervisorBusinessArgs AutenticaSupervisorArgs { get; private set; }

        /// <summary>
        /// Filled on success by password, fingerprint or remote release, and read back by
        /// AutenticarSupervisor after ShowDialog returns.
        /// </summary>
        internal SupervisorVO Supervisor { get; private set; }

        internal VendedorVO Vendedor { get; private set; }

        protected override void ShowWarning(string msg)
        {
            // Posts the update through BeginInvoke, so it can be called from background threads.
            // The text appears once the UI thread processes the queued call.
            lblError.BeginInvoke(() => SetWarning(msg, true));
        }

        /// <summary>
        /// Showing or hiding the auto-sized error box changes the form height, so the form is
        /// recentred right after the label repaints.
        /// </summary>
        private void SetWarning(string msg, bool b)
        {
            lblError.Text = msg;
            lblError.Visible = b;
            lblError.Update();
            CenterToParent();
        }

        /// <summary>
        /// Clearing hides the box as well as emptying it, so no empty coloured frame stays on
        /// screen.
        /// </summary>
        private void ClearWarning() => SetWarning(string.Empty, false);

        public override void OnFormKeyPress(object sender, KeyPressEventArgs e)
            => this.CloseFormWhenEscapeKeyPress(e);

        /// <summary>
        /// Validates input on the UI thread before any background work starts. Super-user kinds
        /// need a user name and every kind needs a password; each failure warns and focuses the
        /// empty field.
        /// </summary>
        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                if (pessoa.In(PessoaEnum.SuperUsuario, PessoaEnum.SuperUsuarioModoIntervencao)
                        && string.IsNullOrEmpty(txtUsuario.Text))
                {
                    ShowWarning("Informe o usuário");
                    txtUsuario.Focus();
                    return;
                }

                if (string.IsNullOrEmpty(txtSenha.Text))
                {
                    ShowWarning("Informe a senha");
                    txtSenha.Focus();
                    return;
                }

                // Autenticar returns immediately and the outcome arrives later in
                // AutenticarTaskCompleted. This catch therefore only sees errors raised while
                // starting the task.
                Autenticar();
            }
            catch (Exception ex)
            {
                ClearWarning();
                ShowError(ex);
            }
        }

        private void LblError_Paint(object sender, PaintEventArgs e)
            => ((Control)sender).DrawRectangle(e.Graphics, GetExtraBorderColor(MessageExtraIcon.Error), 2f);

        private void LblInfoExtra_Paint(object sender, PaintEventArgs e)
            => ((Control)sender).DrawRectangle(e.Graphics, GetExtraBorderColor(), 2f);

        private PictureBox GetImgLoader()
        {
            if (imgLoader == null)
            {
                imgLoader = new PictureBox
                {
                    Image = Veltatec.Win.UI.Properties.Resources.ImgLoader,
                    BackColor = Color.Transparent,
                    SizeMode = PictureBoxSizeMode.Zoom,
                    Dock = DockStyle.Fill
                };
            }

            return imgLoader;
        }

        #region Authenticate

        /// <summary>
        /// Compares the typed password with the support password that SenhaSuporteUtils derives
        /// from the typed user name; no database lookup is made.
        /// </summary>
        private bool AutenticarSuperUsuario(string usuario, string senha)
            => senha == SenhaSuporteUtils.GetVeltatecPassword(usuario);

        /// <summary>
        /// The text always names the dialog's own pessoa, whichever of ChecarSeContemVendedor or
        /// ChecarSeContemOperador throws it. Being an InvalidOperationException,
        /// AutenticarTaskCompleted shows it as a warning rather than an error.
        /// </summary>
        private InvalidOperationException InvalidPessoaException()
            => new InvalidOperationException(string.Concat(
                $"Não foi encontrado nunhum {pessoa.Description().ToLower()}.",
                NewLine(1), "Entre em Modo Intervensão e faça o recebimento de dados."));

        private void ChecarSeContemVendedor()
        {
            if (!VendedorBusiness.ContemVendedor()) throw InvalidPessoaException();
        }

        private void ChecarSeContemOperador()
        {
            if (!VendedorBusiness.ContemOperador()) throw InvalidPessoaException();
        }

        /// <summary>
        /// Requires at least one operator, then loads the most recent cash-register opening that is
        /// not closed, including the operator's name, password, seller, register and treasury. If
        /// no such opening exists, it throws an InvalidOperationException that reaches the user as
        /// a warning.
        /// </summary>
        private FinanceiroRegistradoraAberturaVO GetUltimaAberturaNaoEncerradaValida()
        {
            ChecarSeContemOperador();
            FinanceiroRegistradoraAberturaVO abertura = new FinanceiroRegistradoraAberturaVO();
            // The lambdas only name the properties handed to New. The throwaway instance created
            // above just gives them a typed target, and the returned opening replaces it.
            abertura =
                FinanceiroRegistradoraMovimentoBusiness.GetUltimaAberturaNaoEncerrada(New(
                    () => abertura.Operador.Nome,
                    () => abertura.Operador.Senha,
                    () => abertura.Operador.Vendedor.Descricao,
                    () => abertura.Operador.Registradora.Descricao,
                    () => abertura.Operador.Tesouraria.Descricao));
            if (abertura is null) throw new InvalidOperationException("Última abertura é inválida ou encontra-se encerrada.");
            return abertura;
        }

        /// <summary>
        /// An operator must have a seller, a register and a treasury, and no other operator may
        /// hold an unclosed opening. Each failure throws InvalidOperationException, which ends the
        /// login with a warning even though the password was already accepted.
        /// </summary>
        private void ValidarOperador(OperadorVO operador)
        {
            if (operador.Vendedor is null)
            {
                throw new InvalidOperationException(
                    $"Não foi atribuido nenhuma vendedor válido para o operador '{operador.Id}' ({operador.DefaultText}).");
            }

            if (operador.Registradora is null)
            {
                throw new InvalidOperationException(
                    $"Não foi atribuida nenhuma registradora válida para o operador '{operador.Id}' ({operador.DefaultText}).");
            }

            if (operador.Tesouraria is null)
            {
                throw new InvalidOperationException(
                    $"Não foi atribuida nenhuma tesouraria válida para o operador '{operador.Id}' ({operador.DefaultText}).");
            }

            // Looks for an unclosed opening that belongs to another operator; finding one blocks
            // this login until that opening is closed.
            FinanceiroRegistradoraAberturaVO abertura = FinanceiroRegistradoraMovimentoBusiness.AberturaNaoEncerradaDeOutroOperador(operador);
            if (abertura is not null)
            {
                var registradoraAbertura = abertura.Registradora;

                StringBuilder sb = new StringBuilder();
                // NewLine(2) leaves a blank line between the headline and the lines that follow.
                sb.AppendFormat("A registradora '{0}' ({1}) possui uma abertura não encerrada.{2}",
                    registradoraAbertura.Id, registradoraAbertura.DefaultText, NewLine(2));

                if (registradoraAbertura.Id == operador.Registradora.Id)
                {
                    sb.AppendFormat("* Operador '{0}' ({1}).{2}", registradoraAbertura.Id,
                        registradoraAbertura.DefaultText, NewLine(2));
                }

                sb.AppendFormat("Acesse o {0} com a senha do operador referente a abertura e encerre-a.",
                    SistemaUtils.GetFriendlyName());

                throw new InvalidOperationException(sb.ToString());
            }
        }

        /// <summary>
        /// Runs after a successful operator login and before the environment is loaded. It stops
        /// with an InvalidOperationException at the first missing piece of synchronised data:
        /// company preferences, any client, the consumer client, any product, any price table, and
        /// the default price table when price tables are enabled.
        /// </summary>
        private void ValidarCadastros()
        {
            // One entity manager serves all the lookups and is disposed before the final price
            // update below.
            using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                var parametroVO = PreferencesHelper.GetEmpresaPreferences();
                if (parametroVO is null)
                {
                    throw new InvalidOperationException(
                        string.Concat("Parâmetros da empresa inválidos ou inexistentes.", NewLine(1),
                            "Entre em Modo Intervensão e faça o recebimento de dados."));
                }

                if (!ClienteBusiness.ContemCliente(manager))
                {
                    throw new InvalidOperationException(
                        string.Concat("Não foi encontrado nunhum cliente.", NewLine(1),
                            "Entre em Modo Intervensão e faça o recebimento de dados."));
                }

                if (!ClienteBusiness.ValidarCliente(manager, AppConfig.Ambiente.ClienteConsumidorId))
                {
                    throw new InvalidOperationException(
                        $"Cliente Consumidor '{AppConfig.Ambiente.ClienteConsumidorId}' inválido.");
                }

                if (!ProdutoBusiness.ContemProduto(manager))
                {
                    throw new InvalidOperationException(
                        string.Concat("Não foi encontrado nunhum produto.", NewLine(1),
                            "Entre em Modo Intervensão e faça o recebimento de dados."));
                }

                if (!TabelaPrecoBusines.ContemTabelaPreco(manager))
                {
                    throw new InvalidOperationException(
                        string.Concat("Não foi encontrada nunhuma tabela de preços.", NewLine(1),
                            "Entre em Modo Intervensão e faça o recebimento de dados."));
                }

                // The default price table is checked only when price tables are enabled in the
                // sale configuration.
                if (AppConfig.Venda.IsHabilitaTabelaPreco)
                {
                    var tabelaPrecoId = AppConfig.Venda.TabelaPrecoPadraoId;
                    if (!TabelaPrecoBusines.ValidarTabelaPreco(manager, tabelaPrecoId))
                    {
                        throw new InvalidOperationException(
                            $"Tabela de preço padrão '{tabelaPrecoId}' inválida.");
                    }
                }
            }

            // Reached only when every check above has passed, since each failure throws first.
            ProdutoBusiness.ZerarPrecoVendaProdutoDiverso(AppConfig.Venda.ProdutoDiversoId);
        }

        /// <summary>
        /// Both an operator and a seller must exist before the password lookup. On an empty
        /// database this gives the guidance message instead of a plain failed login.
        /// </summary>
        private OperadorVO GetOperadorAutenticado(string senha)
        {
            ChecarSeContemOperador();
            ChecarSeContemVendedor();
            return VendedorBusiness.GetOperadorAutenticado(senha);
        }

        private VendedorVO GetVendedorAutenticado(double? id, string senha)
        {
            ChecarSeContemVendedor();
            return VendedorBusiness.GetVendedorAutenticado(id, senha);
        }

        private VendedorVO AutenticarVendedorOuFrentista(double? id, string senha)
            => GetVendedorAutenticado(id, senha);

        /// <summary>
        /// Succeeds only when the password belongs to the operator already loaded into the
        /// environment; a valid password of another operator returns false.
        /// </summary>
        private bool AutenticarOperadorLogado(string senha)
        {
            OperadorVO operador = GetOperadorAutenticado(senha);
            return (operador != null) && (operador.Id == AppConfig.Ambiente.Operador.Id);
        }

        /// <summary>
        /// A valid operator password without an assigned seller still fails, because both outputs
        /// must be non-null.
        /// </summary>
        private bool AutenticarOperador(string senha, out OperadorVO operador, out VendedorVO vendedor)
        {
            operador = GetOperadorAutenticado(senha);
            vendedor = operador?.Vendedor;
            return (operador != null) && (vendedor != null);
        }

        /// <summary>
        /// The password identifies a seller, with no seller id restriction, and the operator comes
        /// from the latest unclosed cash-register opening. If no opening exists,
        /// GetUltimaAberturaNaoEncerradaValida throws instead of this method returning false.
        /// </summary>
        private bool AutenticarOperadorVendedor(string senha, out OperadorVO operador, out VendedorVO vendedor)
        {
            operador = null;
            vendedor = AutenticarVendedorOuFrentista(null, senha);

            if (vendedor != null)
            {
                operador = GetUltimaAberturaNaoEncerradaValida().Operador;
            }

            return (operador != null) && (vendedor != null);
        }

        private bool AutenticarOperadorOuUsuarioVeltatec(string senha, out OperadorVO operador, out VendedorVO vendedor)
        {
            // The support form of the password is "#", then the support password, then the weekday
            // suffix, all run together. It logs in as the operator of the latest unclosed opening;
            // any other password goes through the normal operator lookup.
            if (senha == ($"#{SenhaSuporteUtils.GetVeltatecPassword()}{GetSufixoDiaSemana()}"))
            {
                operador = GetUltimaAberturaNaoEncerradaValida().Operador;
            }
            else
            {
                operador = GetOperadorAutenticado(senha);
            }

            vendedor = operador?.Vendedor;
            return (operador != null) && (vendedor != null);
        }

        internal static int GetSufixoDiaSemana()
        {
            // DayOfWeek counts Sunday as 0 in local time, so the suffix runs from 1 on Sunday to 7
            // on Saturday. For example, Wednesday (3) gives 4.
            int diaSemana = (int)DateTime.Now.DayOfWeek + 1;
            return diaSemana;
        }

        /// <summary>
        /// Loads only the operator password of the latest unclosed opening;
        /// FrmAutenticaPessoa_Shown uses it to prefill the box when a debugger is attached.
        /// </summary>
        internal static FinanceiroRegistradoraAberturaVO GetUltimaAberturaComSenhaOperador()
        {
            FinanceiroRegistradoraAberturaVO abertura = new FinanceiroRegistradoraAberturaVO();
            return FinanceiroRegistradoraMovimentoBusiness.GetUltimaAberturaNaoEncerrada(New((() => abertura.Operador.Senha)));
        }
        #endregion

        #region Authenticating

        // Started by BtnConfirmar_Click (Action)
        private void Autenticar()
        {
            // A second confirm while the first task is running is dropped. TxtSenha_KeyPress and
            // the closing handler check the same flag.
            if (isAutenticando)
            {
                return;
            }

            isAutenticando = true;
            // Read-only boxes keep the submitted values unchanged until AutenticarTaskCompleted
            // unlocks them.
            txtUsuario.ReadOnly = true;
            txtSenha.ReadOnly = true;

            MostrarLoader();

            // AutenticarTask runs in the background, and AutenticarTaskCompleted receives its
            // result, its cancellation or its exception.
            TaskUtils.RunContinueWith(() => AutenticarTask(txtUsuario.Text, txtSenha.Text),
                AutenticarTaskCompleted);
        }

        // Autenticação deve ser executada em outra thread.
        private AutenticacaoResult AutenticarTask(string usuario, string senha)
        {
            // The default struct means not authenticated and no message. ConcluirAutenticacao
            // turns that into the generic "Autenticação inválida" warning.
            AutenticacaoResult result = default(AutenticacaoResult);

            // Super Usuario
            if (pessoa.In(PessoaEnum.SuperUsuario, PessoaEnum.SuperUsuarioModoIntervencao))
            {
                result.IsAutenticado = AutenticarSuperUsuario(usuario, senha);
                if (result.IsAutenticado)
                {
                    // The log records the typed user name together with the title of the operation
                    // being authorised.
                    LogBusiness.GravarLogSuperUsuario($"Autorizou operação: {titleBar.Title}", usuario);
                }
            }

            // Vendedor
            else if (pessoa.In(PessoaEnum.Vendedor, PessoaEnum.Frentista))
            {
                // The seller goes straight into the Vendedor property, so the static caller reads
                // the same object. VendedorId is passed through, so a caller can tie the login to
                // one seller id.
                Vendedor = AutenticarVendedorOuFrentista(VendedorId, senha);
                result.IsAutenticado = (Vendedor != null);
                if (result.IsAutenticado)
                {
                    LogBusiness.GravarLogVendedor($"Autorizou operação: {titleBar.Title} - {extra}", Vendedor);
                }
            }

            // Operador Logado
            else if (pessoa == PessoaEnum.OperadorLogado)
            {
                // Only a true or false comes back here; the environment is not reloaded for this
                // kind.
                result.IsAutenticado = AutenticarOperadorLogado(senha);
            }

            // Operador
            else if (pessoa.In(PessoaEnum.Operador, PessoaEnum.OperadorVendedor, PessoaEnum.OperadorVendedorAberturaCaixa))
            {
                // Operator login always leaves intervention mode, whichever branch below succeeds
                // or fails.
                AppConfig.Ambiente.IsModoIntervencao = false;
                OperadorVO operador;
                VendedorVO vendedor;
                // OperadorVendedor checks a seller password against the open opening's operator.
                // OperadorVendedorAberturaCaixa, chosen by AutenticarVendedor when no opening
                // exists, needs the operator's own password. Plain Operador also accepts the
                // support form of the password.
                if (pessoa == PessoaEnum.OperadorVendedor)
                {
                    result.IsAutenticado = AutenticarOperadorVendedor(senha, out operador, out vendedor);
                }
                else if (pessoa == PessoaEnum.OperadorVendedorAberturaCaixa)
                {
                    result.IsAutenticado = AutenticarOperador(senha, out operador, out vendedor);
                }
                else
                {
                    result.IsAutenticado = AutenticarOperadorOuUsuarioVeltatec(senha, out operador, out vendedor);
                }

                if (result.IsAutenticado)
                {
                    // The order matters. Operator assignments and other open registers are checked
                    // first, then synchronised data, and only then are the environment loaded and
                    // the login logged. A failing check therefore throws before CarregarAmbiente
                    // runs.
                    ValidarOperador(operador);
                    ValidarCadastros();
                    var isOperadorVendedor = pessoa == PessoaEnum.OperadorVendedor;
                    AppConfig.Ambiente.CarregarAmbiente(operador, vendedor, isOperadorVendedor);
                    LogBusiness.GravarLogOperador("Efetuou log in no sistema", operador.DefaultText);
                }
            }

            // Cliente
            else if (pessoa == PessoaEnum.Cliente)
            {
                // A null Cliente makes the comparison null against the typed password. That is
                // false for any non-empty text, and BtnConfirmar_Click never lets an empty
                // password through.
                result.IsAutenticado = Cliente?.Senha == senha;
                if (result.IsAutenticado)
                {
                    LogBusiness.GravarLogCliente($"Autorizou operação: {titleBar.Title} - {extra}", Cliente);
                }
            }

            // Supervisor
            else
            {
                // Supervisors are identified by password alone; no user name is asked in this
                // dialog.
                var supervisor = SupervisorBusiness.GetSupervisor(senha);
                if (supervisor != null)
                {
                    // A matching supervisor who lacks the requested credential is logged as an
                    // attempt and returned with a specific warning. Supervisor is left unset, so
                    // the dialog stays open.
                    if (!SegurancaHelper.ChecarCredencialSupervisor(supervisor, AutenticaSupervisorArgs))
                    {
                        result.WarningMessagem = SegurancaHelper.GetMsgSupervisorSemCredencial(AutenticaSupervisorArgs.Credencial);
                        LogBusiness.GravarLogSupervisor($"Tentou autorizar operação: {titleBar.Title} - {extra}", supervisor);
                        return result;
                    }

                    Supervisor = supervisor;
                }
                // When no supervisor matches, Supervisor keeps its earlier value, which is null in
                // a new dialog, so the result is false.
                result.IsAutenticado = (Supervisor != null);
                if (result.IsAutenticado)
                {
                    LogBusiness.GravarLogSupervisor($"Autorizou operação: {titleBar.Title} - {extra}", Supervisor);
                }
            }

            return result;
        }

        // Completar a autenticação utilizando a mesma thread da controller.
        private void AutenticarTaskCompleted(TaskCompletionResult<AutenticacaoResult> tcs)
        {
            try
            {
                // Unlocking comes first so the form is usable again on every path that follows,
                // including the exceptions caught below.
                isAutenticando = false;
                txtUsuario.ReadOnly = false;
                txtSenha.ReadOnly = false;

                EsconderLoader();

                // InvalidOperationException carries the user-facing messages thrown by the checks
                // and is shown as a warning; anything else is reported as an error.
                if (tcs.IsFaulted)
                {
                    if (tcs.Exception is InvalidOperationException opex)
                    {
                        ClearWarning();
                        ShowWarning(opex);
                    }
                    else
                    {
                        ClearWarning();
                        ShowError(tcs.Exception);
                    }
                    return;
                }

                if (tcs.IsCanceled)
                {
                    ClearWarning();
                    // A cancelled task ends as a warning; the boxes are already unlocked, so the
                    // user can retry.
                    ShowWarning(MethodBase.GetCurrentMethod(), "Falha na autenticação.");
                    return;
                }

                var result = tcs.Result;
                ConcluirAutenticacao(result.IsAutenticado, result.WarningMessagem);
            }
            catch (Exception ex)
            {
                ClearWarning();
                ShowError(ex);
            }
        }

        // Conclui a autenticação
        private void ConcluirAutenticacao(bool isAutenticado) => ConcluirAutenticacao(isAutenticado, null);

        /// <summary>
        /// Failure keeps the dialog open and clears only the password. Focus goes to the user box
        /// when it is shown (super-user kinds), so both values can be retyped. Success closes with
        /// OK, which the static callers test.
        /// </summary>
        private void ConcluirAutenticacao(bool isAutenticado, string warningMessagem)
        {
            if (!isAutenticado)
            {
                // A null message from AutenticacaoResult falls back to the generic text.
                ShowWarning(warningMessagem ?? "Autenticação inválida");
                txtSenha.Text = string.Empty;

                if (txtUsuario.Visible)
                {
                    txtUsuario.Focus();
                    txtUsuario.SelectAll();
                }
                else
                {
                    txtSenha.Focus();
                }
            }
            else
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }
        #endregion

        #region LiberacaoRemotaSupervisor
        /// <summary>
        /// A worker that was never created counts as idle.
        /// </summary>
        private bool BackgroundWorkerIsBusy(BackgroundWorker backgroundWorker)
            => backgroundWorker?.IsBusy ?? false;

        #endregion

        #region UI

        private void TxtSenha_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter in the password box acts as the confirm button. It is swallowed without effect
            // while authentication or a remote-release worker is running.
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                if (isAutenticando) return;
                if (BackgroundWorkerIsBusy(backgroundWorkerLiberacaoRemotaSupervisor)) return;
                BtnConfirmar.PerformClick();
            }
        }

        /// <summary>
        /// Wired to both the user and the password boxes. Any non-empty text hides the warning; in
        /// a supervisor dialog, typing also cancels a pending remote-release request so a local
        /// password takes over. Emptying the box leaves the warning as it is.
        /// </summary>
        private void TxtSenha_TextChanged(object sender, EventArgs e)
        {
            try
            {
                TextBoxBase textBoxBase = (TextBoxBase)sender;
                if (!textBoxBase.Text.IsEmpty())
                {
                    ClearWarning();
                    if (pessoa == PessoaEnum.Supervisor)
                    {
                        CancelarLiberacaoRemotaSupervisor();
                    }
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void MostrarLoader() => MostrarEsconderLoader(true);

        private void EsconderLoader() => MostrarEsconderLoader(false);

        private void MostrarEsconderLoader(bool b) => pnlLoader.Visible = b;

        /// <summary>
        /// Starts a worker only when the previous one is idle. BackgroundWorker already reports
        /// IsBusy as false when RunWorkerCompleted runs, so a completion handler can chain the next
        /// phase through this method.
        /// </summary>
        private void LiberacaoRemotaSupervisor(object argument,
           DoWorkEventHandler doWork, RunWorkerCompletedEventHandler runWorkerCompleted)
        {
            if (BackgroundWorkerIsBusy(backgroundWorkerLiberacaoRemotaSupervisor)) return;

            // The loader stays visible across both phases; the completion handlers hide it.
            MostrarLoader();

            backgroundWorkerLiberacaoRemotaSupervisor = new BackgroundWorker();
            backgroundWorkerLiberacaoRemotaSupervisor.WorkerSupportsCancellation = true;
            backgroundWorkerLiberacaoRemotaSupervisor.DoWork += doWork;
            backgroundWorkerLiberacaoRemotaSupervisor.RunWorkerCompleted += runWorkerCompleted;
            backgroundWorkerLiberacaoRemotaSupervisor.RunWorkerAsync(argument);
        }

        /// <summary>
        /// Runs on the worker thread. Any exception is returned as the result instead of
        /// propagating, so the completion handler can tell a failure from the request number.
        /// </summary>
        private void GerarNovaSolicitacaoLiberacaoRemotaSupervisor(object sender, DoWorkEventArgs e)
        {
            try
            {
                var request = (LiberacaoRemotaSupervisorDtoRequest)e.Argument;
                e.Result = LiberacaoRemotaSupervisorHelper.GerarNovaSolicitacaoLiberacaoRemotaSupervisor(request);
            }
            catch (Exception ex)
            {
                e.Result = ex;
            }
        }

        /// <summary>
        /// On success the result is the request number. It is shown in the label with the Esc hint,
        /// and a polling worker starts with it; for example, request 42 shows "Liberação Remota
        /// (42) - Cancelar (Esc)".
        /// </summary>
        private void GerarNovaSolicitacaoLiberacaoRemotaSupervisorCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // A failure hides the loader and is rethrown into the handlers below.
                // InvalidOperationException is dropped silently, and any other error becomes a
                // warning carrying its message.
                if (e.Result is Exception ex)
                {
                    EsconderLoader();
                    throw ex;
                }

                double solicitacaoNumero = (double)e.Result;
                MostrarTextoLiberacaoRemota($"Liberação Remota ({solicitacaoNumero}) - Cancelar (Esc)");
                LiberacaoRemotaSupervisor(solicitacaoNumero,
                    new DoWorkEventHandler(ChecarSolicitacaoLiberacaoRemotaSupervisor),
                    new RunWorkerCompletedEventHandler(ChecarSolicitacaoLiberacaoRemotaSupervisorCompleted));
            }
            catch (InvalidOperationException)
            {
            }
            catch (Exception ex)
            {
                ShowWarning(MethodBase.GetCurrentMethod(), "Não foi possível solicitar a Liberação Remota." + NewLine(2) + ex.Message);
            }
        }

        /// <summary>
        /// Polls the request until its situation leaves Solicitacao or cancellation is requested. A
        /// finished request becomes the result, while a cancelled loop leaves the result null.
        /// </summary>
        private void ChecarSolicitacaoLiberacaoRemotaSupervisor(object sender, DoWorkEventArgs e)
        {
            try
            {
                var backgroundWorker = (BackgroundWorker)sender;
                var solicitacaoNumero = (double)e.Argument;

                while (!backgroundWorker.CancellationPending)
                {
                    var response = LiberacaoRemotaSupervisorHelper.ChecarSolicitacaoLiberacaoRemotaSupervisor(solicitacaoNumero);
                    if (response.Situacao != LiberacaoRemotaSupervisorSituacaoEnum.Solicitacao)
                    {
                        e.Result = response;
                        break;
                    }

                    // Waits about three seconds between checks, in one-second steps that each test
                    // for cancellation. Esc or typing therefore stops the wait within roughly a
                    // second.
                    var aguardouSegundos = 0;
                    do
                    {
                        if (backgroundWorker.CancellationPending) break;
                        aguardouSegundos++;
                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                    }
                    while (aguardouSegundos < 3);
                }
            }
            catch (Exception ex)
            {
                e.Result = ex;
            }
        }

        /// <summary>
        /// Resets the label and hides the loader first. A null result means the poll was cancelled
        /// and nothing is shown. Otherwise the answer must be Autorizada and name a supervisor who
        /// exists and holds the credential; only then does the dialog close with OK.
        /// </summary>
        private void ChecarSolicitacaoLiberacaoRemotaSupervisorCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                MostrarTextoLiberacaoRemota(null);
                EsconderLoader();

                if (e.Result is Exception ex)
                {
                    throw ex;
                }

                if (e.Result == null) return;

                var response = (LiberacaoRemotaSupervisorDtoResponse)e.Result;
                if (response.Situacao != LiberacaoRemotaSupervisorSituacaoEnum.Autorizada)
                {
                    ShowWarning("Solicitação não autorizada");
                    txtSenha.Focus();
                    return;
                }
                // Rejected only when the id converts to zero and the name is empty at the same
                // time.
                if (response.SupervisorId.ToDouble() == 0 && string.IsNullOrEmpty(response.SupervisorNome))
                {
                    ShowWarning("Supervisor inválido");
                    txtSenha.Focus();
                    return;
                }
                SupervisorVO supervisor;
                // A positive id wins. Otherwise the name is formatted and uppercased before the
                // lookup by description.
                if (response.SupervisorId.HasValue && response.SupervisorId > 0)
                {
                    supervisor = SupervisorBusiness.GetSupervisorById((double)response.SupervisorId);
                }
                else
                {
                    supervisor = SupervisorBusiness.GetSupervisorByDescricao(response.SupervisorNome.FormatString().ToUpper());
                }
                if (supervisor == null)
                {
                    ShowWarning("Supervisor inválido");
                    txtSenha.Focus();
                    return;
                }
                // The same credential check as the password path, with the refused attempt logged.
                if (!SegurancaHelper.ChecarCredencialSupervisor(supervisor, AutenticaSupervisorArgs))
                {
                    ShowWarning(SegurancaHelper.GetMsgSupervisorSemCredencial(AutenticaSupervisorArgs.Credencial));
                    txtSenha.Focus();
                    LogBusiness.GravarLogSupervisor($"Tentou autorizar operação: {titleBar.Title} - {extra}", supervisor);
                    return;
                }
                Supervisor = supervisor;
                LogBusiness.GravarLogSupervisor($"Autorizou operação: {titleBar.Title} - {extra}", supervisor);
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (InvalidOperationException)
            {
                // InvalidOperationException, including one rethrown from the worker, ends silently
                // with the password cleared and focused.
                txtSenha.Text = string.Empty;
                txtSenha.Focus();
            }
            catch (Exception ex)
            {
                ShowError(ex);
                txtSenha.Text = string.Empty;
                txtSenha.Focus();
            }
        }

        /// <summary>
        /// F11 and the label click share this toggle: an idle supervisor dialog starts a new remote
        /// request, and a busy one cancels it. Any warning is cleared first, and non-supervisor
        /// dialogs do nothing more.
        /// </summary>
        private void IniciarCancelarLiberacaoRemotaSupervisor()
        {
            ClearWarning();
            if (pessoa == PessoaEnum.Supervisor)
            {
                if (!BackgroundWorkerIsBusy(backgroundWorkerLiberacaoRemotaSupervisor))
                {
                    // When offline, no request is sent and the label changes to say the feature is
                    // unavailable.
                    if (!AppConfig.Ambiente.IsOnline)
                    {
                        ToastHelper.ShowToastWarning(this, "Para executar esta ação é necessário estar on-line.");
                        MostrarTextoLiberacaoRemota("Liberação Remota Indisponível");
                        return;
                    }

                    // The request carries the current operator, the dialog title as reason, the
                    // extra text plus an operator line as note, and the required credential as an
                    // int. AutenticaSupervisorArgs must therefore be set, as the static
                    // AutenticarSupervisor entry points do.
                    var operador = AppConfig.Ambiente.Operador;
                    var extraOper = extra + $"{NewLine(1)}Operador: {operador.Id} ({operador.DefaultText})";
                    var request = new LiberacaoRemotaSupervisorDtoRequest
                    {
                        OperadorId = operador.Id.ToDouble(),
                        OperadorNome = operador.DefaultText,
                        Motivo = Title,
                        Observacao = extraOper,
                        SupervisorCredencialId = (int)AutenticaSupervisorArgs.Credencial
                    };
                    LiberacaoRemotaSupervisor(request,
                        new DoWorkEventHandler(GerarNovaSolicitacaoLiberacaoRemotaSupervisor),
                        new RunWorkerCompletedEventHandler(GerarNovaSolicitacaoLiberacaoRemotaSupervisorCompleted));
                }
                else
                {
                    CancelarLiberacaoRemotaSupervisor();
                }
            }
        }

        /// <summary>
        /// Requests cancellation only once. The polling loop checks CancellationPending every
        /// second and then completes with a null result.
        /// </summary>
        private void CancelarLiberacaoRemotaSupervisor()
        {
            if (BackgroundWorkerIsBusy(backgroundWorkerLiberacaoRemotaSupervisor) &&
                !backgroundWorkerLiberacaoRemotaSupervisor.CancellationPending)
            {
                backgroundWorkerLiberacaoRemotaSupervisor.CancelAsync();
            }
        }

        /// <summary>
        /// Null restores the default F11 text. The label is always made visible, then the form is
        /// repainted and recentred because the text width can change its size.
        /// </summary>
        private void MostrarTextoLiberacaoRemota(string text = null)
        {
            lblLiberacaoRemota.Text = text ?? $"Liberação Remota (F11)";
            lblLiberacaoRemota.Visible = true;
            Update();
            CenterToParent();
        }
        #endregion

        #region Events

        private void FrmAutenticaPessoa_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // F11 works only once the label is visible, which FrmAutenticaPessoa_Shown
                // arranges for supervisor dialogs only.
                if (e.KeyCode == Keys.F11 && lblLiberacaoRemota.Visible)
                {
                    e.Handled = true;
                    IniciarCancelarLiberacaoRemotaSupervisor();
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void LblLiberacaoRemota_Click(object sender, EventArgs e)
        {
            try
            {
                IniciarCancelarLiberacaoRemotaSupervisor();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void FrmAutenticaPessoa_Shown(object sender, EventArgs e)
        {
            try
            {
                // Recentres after the first paint, then focuses the user box for super-user kinds
                // and the password box otherwise.
                Update();
                CenterToParent();

                if (pessoa.In(PessoaEnum.SuperUsuario, PessoaEnum.SuperUsuarioModoIntervencao))
                {
                    txtUsuario.Focus();
                }
                else
                {
                    txtSenha.Focus();
                }

                // Runs only with a debugger attached. Super-user kinds get the support user and
                // its derived password prefilled; operator kinds get the decrypted password of the
                // latest unclosed opening's operator, selected.
                if (Debugger.IsAttached)
                {
                    if (pessoa.In(PessoaEnum.SuperUsuario, PessoaEnum.SuperUsuarioModoIntervencao))
                    {
                        txtUsuario.Text = "veltatec";
                        txtSenha.Text = SenhaSuporteUtils.GetVeltatecPassword(txtUsuario.Text);
                        txtSenha.Focus();
                        txtSenha.SelectAll();
                    }
                    else if (pessoa.In(PessoaEnum.Operador, PessoaEnum.OperadorLogado))
                    {
                        FinanceiroRegistradoraAberturaVO abertura =
                            RunTaskWithoutLoader(GetUltimaAberturaComSenhaOperador);
                        if (abertura?.Operador != null)
                        {
                            txtSenha.Text = abertura.Operador.Senha.Decrypt();
                            txtSenha.SelectAll();
                        }
                    }
                }

                // Supervisor dialogs show the F11 remote-release label once focus is set.
                if (pessoa == PessoaEnum.Supervisor)
                {
                    MostrarTextoLiberacaoRemota();
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void FrmAutenticaPessoa_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Registered only when the constructor attached the serial reader, so acbrLcb is set
            // whenever this runs.
            acbrLcb.OnLeCodigo -= AcbrLcb_OnLeCodigo;
        }

        private void AcbrLcb_OnLeCodigo(object sender, EventArgs e)
        {
            try
            {
                // Focus moves to the password box before LeitorSerialHelper receives the reader,
                // txtSenha and TxtSenha_KeyPress for the code just read.
                if (!txtSenha.Focused)
                {
                    txtSenha.Focus();
                }
                LeitorSerialHelper.GetLeituraWithKeyPressEvent((ACBrLCB)sender, txtSenha,
                    TxtSenha_KeyPress, false);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void FrmAutenticaPessoa_FormClosing_Padrao(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Keeps the dialog open while authentication runs. A busy supervisor
                // remote-release worker also blocks closing and gets a cancellation request, so
                // the user must close again after it finishes. An exception here lets the close
                // proceed.
                if (isAutenticando)
                {
                    e.Cancel = true;
                    return;
                }

                if (pessoa == PessoaEnum.Supervisor && BackgroundWorkerIsBusy(backgroundWorkerLiberacaoRemotaSupervisor))
                {
                    e.Cancel = true;
                    if (!backgroundWorkerLiberacaoRemotaSupervisor.CancellationPending)
                    {
                        backgroundWorkerLiberacaoRemotaSupervisor.CancelAsync();
                    }
                }
            }
            catch
            {
                e.Cancel = false;
            }
        }

        private void Timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                // Runs only for supervisor and client dialogs. Each tick swaps the prompt colour:
                // the featured colour gives way to white for 100 ms, then returns for 500 ms, so
                // the text blinks with a long on phase and a short off phase.
                var color = Tema.FontFeaturedColor;
                if (lblInfo.ForeColor == color)
                {
                    timer1.Interval = 100;
                    lblInfo.ForeColor = Color.White;
                }
                else
                {
                    timer1.Interval = 500;
                    lblInfo.ForeColor = color;
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }
        #endregion

        #region UI Extra
        /// <summary>
        /// Outlined style paints the text in the icon's theme colour over WhiteSmoke; filled style
        /// puts white text on the theme colour. Unknown icons give black text in both styles, e.g.
        /// Warning outlined gives WarningColor text and Warning filled gives white.
        /// </summary>
        private Color GetExtraForeColor(MessageExtraIcon extraIcon, bool isExtraColorOutlined)
        {
            if (isExtraColorOutlined)
            {
                switch (extraIcon)
                {
                    case MessageExtraIcon.Error:
                        return ErrorColor;

                    case MessageExtraIcon.Info:
                        return InfoColor;

                    case MessageExtraIcon.Success:
                        return SucessColor;

                    case MessageExtraIcon.Warning:
                        return WarningColor;

                    default:
                        return Color.Black;
                }
            }

            switch (extraIcon)
            {
                case MessageExtraIcon.Error:
                case MessageExtraIcon.Info:
                case MessageExtraIcon.Success:
                case MessageExtraIcon.Warning:
                    return Color.White;

                default:
                    return Color.Black;
            }
        }

        internal Color GetExtraForeColor() => GetExtraForeColor(ExtraIcon, IsExtraColorOutlined);

        /// <summary>
        /// Outlined always returns WhiteSmoke. Filled returns the icon's theme colour, or
        /// WhiteSmoke for unknown icons.
        /// </summary>
        private Color GetExtraBackColor(MessageExtraIcon extraIcon, bool isExtraColorOutlined)
        {
            if (isExtraColorOutlined)
                return DefaultColor;
            else
            {
                switch (extraIcon)
                {
                    case MessageExtraIcon.Error:
                        return ErrorColor;

                    case MessageExtraIcon.Info:
                        return InfoColor;

                    case MessageExtraIcon.Success:
                        return SucessColor;

                    case MessageExtraIcon.Warning:
                        return WarningColor;

                    default:
                        return DefaultColor;
                }
            }
        }

        internal Color GetExtraBackColor() => GetExtraBackColor(ExtraIcon, IsExtraColorOutlined);

        /// <summary>
        /// The border always follows the icon, regardless of style, so an outlined box still shows
        /// the theme colour as its frame.
        /// </summary>
        private Color GetExtraBorderColor(MessageExtraIcon extraIcon)
        {
            switch (extraIcon)
            {
                case MessageExtraIcon.Error:
                    return ErrorColor;

                case MessageExtraIcon.Info:
                    return InfoColor;

                case MessageExtraIcon.Success:
                    return SucessColor;

                case MessageExtraIcon.Warning:
                    return WarningColor;

                default:
                    return DefaultColor;
            }
        }

        internal Color GetExtraBorderColor() => GetExtraBorderColor(ExtraIcon);

        /// <summary>
        /// A Form owner is replaced by that form's own Owner. Any other window, including null,
        /// falls back to the first form in Application.OpenForms.
        /// </summary>
        private static Form GetOwner(IWin32Window owner)
        {
            if (owner is Form form)
            {
                return form.Owner;
            }

            return Application.OpenForms[0];
        }

        #endregion        

        #region Autenticar Pessoas

        /// <summary>
        /// All public AutenticarSupervisor overloads funnel into the private one that takes the
        /// args, the icon and the outline flag. Unless given, the owner is Global.FrmMain, the icon
        /// is Info, the style is outlined and the args are default-constructed.
        /// </summary>
        public static bool AutenticarSupervisor(string title, string extra)
            => AutenticarSupervisor(title, extra, MessageExtraIcon.Info, true);

        // Autentica Supervisor Padrão que libera tudo
        public static bool AutenticarSupervisor(string title, string extra,
           MessageExtraIcon extraIcon, bool isExtraColorOutlined = true)
        {
            return AutenticarSupervisor(Global.FrmMain, title, extra, extraIcon, isExtraColorOutlined);
        }

        public static bool AutenticarSupervisor(string title, string extra, SupervisorCredencialEnum credencial)
            => AutenticarSupervisor(Global.FrmMain, title, extra, credencial);

        public static bool AutenticarSupervisor(IWin32Window owner, string title, string extra, SupervisorCredencialEnum credencial)
        {
            return AutenticarSupervisor(owner, title, extra,
                new AutenticaSupervisorBusinessArgs(credencial), out var _);
        }

        public static bool AutenticarSupervisor(string title, string extra,
            SupervisorCredencialEnum credencial, MessageExtraIcon extraIcon,
            out SupervisorVO supervisor)
        {
            return AutenticarSupervisor(Global.FrmMain, title, extra,
                new AutenticaSupervisorBusinessArgs(credencial),
                extraIcon, true, out supervisor);

        }

        public static bool AutenticarSupervisor(string title, string extra,
            SupervisorCredencialEnum credencial, out SupervisorVO supervisor)
        {
            return AutenticarSupervisor(Global.FrmMain, title, extra, credencial, out supervisor);
        }

        public static bool AutenticarSupervisor(IWin32Window owner, string title, string extra,
            SupervisorCredencialEnum credencial, out SupervisorVO supervisor)
        {
            return AutenticarSupervisor(owner, title, extra,
                new AutenticaSupervisorBusinessArgs(credencial), out supervisor);
        }

        public static bool AutenticarSupervisor(string title, string extra, AutenticaSupervisorBusinessArgs autenticaSupervisorArgs)
            => AutenticarSupervisor(Global.FrmMain, title, extra, autenticaSupervisorArgs, out var _);

        public static bool AutenticarSupervisor(IWin32Window owner, string title, string extra)
            => AutenticarSupervisor(owner, title, extra, new AutenticaSupervisorBusinessArgs(), out var _);

        public static bool AutenticarSupervisor(IWin32Window owner, string title, string extra,
            AutenticaSupervisorBusinessArgs autenticaSupervisorArgs)
            => AutenticarSupervisor(owner, title, extra, autenticaSupervisorArgs, out var _);

        public static bool AutenticarSupervisor(IWin32Window owner, string title, string extra,
            MessageExtraIcon extraIcon, bool isExtraColorOutlined = true)
            => AutenticarSupervisor(owner, title, extra, new AutenticaSupervisorBusinessArgs(), extraIcon, isExtraColorOutlined, out var _);

        public static bool AutenticarSupervisor(string title, string extra, SupervisorCredencialEnum credencial,
            MessageExtraIcon extraIcon, bool isExtraColorOutlined = true)
        {
            return AutenticarSupervisor(Global.FrmMain, title, extra,
                new AutenticaSupervisorBusinessArgs(credencial),
                extraIcon, isExtraColorOutlined, out var _);
        }

        public static bool AutenticarSupervisor(
            IWin32Window owner, string title, string extra,
            SupervisorCredencialEnum credencial, MessageExtraIcon extraIcon, bool isExtraColorOutlined = true)
        {
            return AutenticarSupervisor(owner, title, extra,
                new AutenticaSupervisorBusinessArgs(credencial),
                extraIcon, isExtraColorOutlined, out var _);
        }

        private static bool AutenticarSupervisor(
            IWin32Window owner, string title, string extra,
            AutenticaSupervisorBusinessArgs autenticaSupervisorArgs,
            out SupervisorVO supervisor)
        {
            return AutenticarSupervisor(owner, title, extra,
                autenticaSupervisorArgs, MessageExtraIcon.Info, true, out supervisor);
        }

        private static bool AutenticarSupervisor(
            IWin32Window owner, string title, string extra,
            AutenticaSupervisorBusinessArgs autenticaSupervisorArgs,
            MessageExtraIcon extraIcon, bool isExtraColorOutlined,
            out SupervisorVO supervisor)
        {
            // ExtraIcon and the outline flag must be set before GetExtraBackColor and
            // GetExtraForeColor run, because those read the properties. Supervisor is read after
            // ShowDialog but before the using block disposes the form.
            using (var frmAutentica = new FrmAutenticaPessoa(PessoaEnum.Supervisor, extra))
            {
                frmAutentica.Title = title;
                frmAutentica.CenterForm = true;
                frmAutentica.ExtraIcon = extraIcon;
                frmAutentica.IsExtraColorOutlined = isExtraColorOutlined;
                frmAutentica.LblInfoExtra.BackColor = frmAutentica.GetExtraBackColor();
                frmAutentica.LblInfoExtra.ForeColor = frmAutentica.GetExtraForeColor();
                frmAutentica.AutenticaSupervisorArgs = autenticaSupervisorArgs;
                // Adds the fingerprint button only when biometrics are enabled in the
                // configuration.
                frmAutentica.HabilitarBiometria();
                var result = frmAutentica.ShowDialog(GetOwner(owner));
                supervisor = frmAutentica.Supervisor;
                return result == DialogResult.OK;
            }
        }

        public static bool AutenticarOperadorLogado(IWin32Window owner, string title)
            => Autenticar(owner, title, null, PessoaEnum.OperadorLogado);

        public static bool AutenticarOperador(IWin32Window owner, string title)
            => Autenticar(owner, title, null, PessoaEnum.Operador);

        public static bool AutenticarSuperUsuarioIntervencao(IWin32Window owner, string title)
        {
            // The intervention flag follows the dialog result, so a cancelled or failed super-user
            // login turns intervention mode off.
            var result = Autenticar(owner, title, null, PessoaEnum.SuperUsuarioModoIntervencao);
            AppConfig.Ambiente.IsModoIntervencao = result;
            return result;
        }

        public static bool AutenticarSuperUsuario(IWin32Window owner, string title)
            => Autenticar(owner, title, null, PessoaEnum.SuperUsuario);

        public static bool AutenticarSuperUsuario(IWin32Window owner, string title, string extra)
            => Autenticar(owner, title, extra, PessoaEnum.SuperUsuario);

        public static bool AutenticarSuperUsuario(IWin32Window owner, string title, string extra, MessageExtraIcon extraIcon)
            => Autenticar(owner, title, extra, extraIcon, true, PessoaEnum.SuperUsuario);

        public static bool AutenticarSuperUsuario(IWin32Window owner, string title, string extra,
            MessageExtraIcon extraIcon, bool isExtraColorOutlined)
            => Autenticar(owner, title, extra, extraIcon, isExtraColorOutlined, PessoaEnum.SuperUsuario);

        private static bool Autenticar(IWin32Window owner, string title, string extra, PessoaEnum pessoa)
            => Autenticar(owner, title, extra, MessageExtraIcon.Warning, true, pessoa);

        /// <summary>
        /// Icon colours are applied only when extra text is given, since the extra label stays
        /// hidden otherwise. The short overload defaults to Warning, outlined.
        /// </summary>
        private static bool Autenticar(IWin32Window owner, string title, string extra,
            MessageExtraIcon extraIcon, bool isExtraColorOutlined, PessoaEnum pessoa)
        {
            using (var frmAutentica = new FrmAutenticaPessoa(pessoa, extra))
            {
                frmAutentica.Title = title;
                frmAutentica.CenterForm = true;

                if (!string.IsNullOrEmpty(extra))
                {
                    frmAutentica.ExtraIcon = extraIcon;
                    frmAutentica.IsExtraColorOutlined = isExtraColorOutlined;
                    frmAutentica.LblInfoExtra.BackColor = frmAutentica.GetExtraBackColor();
                    frmAutentica.LblInfoExtra.ForeColor = frmAutentica.GetExtraForeColor();
                }

                var result = frmAutentica.ShowDialog(GetOwner(owner));
                return result == DialogResult.OK;
            }
        }

        // Autentica vendedor
        public static bool AutenticarFrentista(double vendedorId, string title, string extra)
            => AutenticarVendedor(vendedorId, title, extra, PessoaEnum.Frentista, out var _);

        /// <summary>
        /// No seller id is passed, and the kind may switch to the opening-of-cash login inside
        /// AutenticarVendedor.
        /// </summary>
        public static bool AutenticarOperadorVendedor(IWin32Window owner, string title)
            => AutenticarVendedor(owner, null, title, null, PessoaEnum.OperadorVendedor, out var _);

        public static bool AutenticarVendedor(IWin32Window owner, double vendedorId, string title)
            => AutenticarVendedor(owner, vendedorId, title, null, PessoaEnum.Vendedor, out var _);

        public static bool AutenticarVendedor(string title, string extra, out VendedorVO vendedorResult)
            => AutenticarVendedor(null, title, extra, PessoaEnum.Vendedor, out vendedorResult);

        private static bool AutenticarVendedor(double? vendedorId, string title, string extra, PessoaEnum pessoa, out VendedorVO vendedorResult)
            => AutenticarVendedor(Global.FrmMain, vendedorId, title, extra, pessoa, out vendedorResult);

        /// <summary>
        /// An operator-seller login with no unclosed opening becomes an opening-of-cash login,
        /// titled "Abertura de Caixa", that asks for the operator's own password. If the lookup
        /// throws, the original kind and title are restored and the dialog opens as requested.
        /// </summary>
        private static bool AutenticarVendedor(IWin32Window owner, double? vendedorId,
            string title, string extra, PessoaEnum pessoa, out VendedorVO vendedorResult)
        {
            vendedorResult = null;

            string titleTemp = title;
            PessoaEnum pessoaTemp = pessoa;
            try
            {
                if (pessoa == PessoaEnum.OperadorVendedor)
                {
                    FinanceiroRegistradoraAberturaVO abertura = new FinanceiroRegistradoraAberturaVO();
                    abertura =
                        FinanceiroRegistradoraMovimentoBusiness.GetUltimaAberturaNaoEncerrada(New(
                            () => abertura.Id));
                    if (abertura is null)
                    {
                        pessoa = PessoaEnum.OperadorVendedorAberturaCaixa;
                        title = "Abertura de Caixa";
                    }
                }
            }
            catch
            {
                title = titleTemp;
                pessoa = pessoaTemp;
            }

            using (var frmAutentica = new FrmAutenticaPessoa(pessoa, extra))
            {
                frmAutentica.Title = title;
                frmAutentica.Title = title;
                frmAutentica.CenterForm = true;
                frmAutentica.ExtraIcon = MessageExtraIcon.Warning;
                frmAutentica.IsExtraColorOutlined = true;
                frmAutentica.LblInfoExtra.BackColor = frmAutentica.GetExtraBackColor();
                frmAutentica.LblInfoExtra.ForeColor = frmAutentica.GetExtraForeColor();
                frmAutentica.VendedorId = vendedorId;
                var result = frmAutentica.ShowDialog(GetOwner(owner));
                // Only the Vendedor and Frentista branches of AutenticarTask fill Vendedor, so
                // other kinds return null here.
                vendedorResult = frmAutentica.Vendedor;
                return result == DialogResult.OK;
            }
        }

        /// <summary>
        /// The client must be passed in, since its password and fingerprints are read from it; the
        /// fingerprint button is added when enabled.
        /// </summary>
        public static bool AutenticarCliente(IWin32Window owner, string title, ClienteVW cliente, string extra)
        {
            using (var frmAutentica = new FrmAutenticaPessoa(PessoaEnum.Cliente, extra))
            {
                frmAutentica.Title = title;
                frmAutentica.CenterForm = true;
                frmAutentica.Cliente = cliente;
                frmAutentica.ExtraIcon = MessageExtraIcon.Warning;
                frmAutentica.IsExtraColorOutlined = true;
                frmAutentica.LblInfoExtra.BackColor = frmAutentica.GetExtraBackColor();
                frmAutentica.LblInfoExtra.ForeColor = frmAutentica.GetExtraForeColor();
                frmAutentica.HabilitarBiometria();
                return frmAutentica.ShowDialog(GetOwner(owner)) == DialogResult.OK;
            }
        }

        #endregion

        #region Biometria
        /// <summary>
        /// Adds a 70-pixel fingerprint button to the bottom bar with F6 as its key, and widens the
        /// minimum size by the same 70 pixels so the buttons still fit.
        /// </summary>
        private void HabilitarBiometria()
        {
            if (!AppConfig.Biometria.IsHabilita) return;
            var btnBiometria = new Veltatec.Util.Lib.Windows.Controls.PButton
            {
                Text = string.Empty,
                Image = Properties.Resources.ImgBtnBiometria
            };
            btnBiometria.Click += BtnBiometria_Click;
            bottomBar.AddButton(btnBiometria);
            btnBiometria.Width = 70;
            MinimumSize = new Size(this.Width + 70, this.Height);
            base.AddNewActionKey(btnBiometria, Keys.F6, true);
        }

        /// <summary>
        /// Supervisor dialogs match against the enrolled fingers of all supervisors; client dialogs
        /// match only that client's fingers. An empty set throws InvalidOperationException before
        /// the validation dialog opens, and a match closes this dialog with OK through
        /// ConcluirAutenticacao.
        /// </summary>
        private void BtnBiometria_Click(object sender, EventArgs e)
        {
            try
            {
                IDictionary<string, double> biometriaPessoas = new Dictionary<string, double>();
                Action<double> logBiometriaActionFunc = null;
                if (pessoa == PessoaEnum.Supervisor)
                {
                    biometriaPessoas = BiometriaBusiness.GetFingersByPessoaTipo(BiometriaPessoaTipoEnum.Supervisor);
                    if (biometriaPessoas.Count == 0)
                    {
                        throw new InvalidOperationException("Não possuí cadastro biométrico para supervisor(es).");
                    }
                    // The callback receives the matched person's id, loads that supervisor into
                    // Supervisor and logs the authorisation.
                    logBiometriaActionFunc = (double pPessoaId) =>
                    {
                        Supervisor = SupervisorBusiness.GetSupervisorById(pPessoaId);
                        LogBusiness.GravarLogSupervisor($"Autorizou operação: {titleBar.Title} - {extra}", Supervisor);
                    };
                }
                else if (pessoa == PessoaEnum.Cliente)
                {
                    biometriaPessoas = BiometriaBusiness.GetFingersByPessoaId(Cliente.Id.Value);
                    if (biometriaPessoas.Count == 0)
                    {
                        throw new InvalidOperationException($"Cliente '{Cliente.Id} - ({Cliente.DefaultText})' não possuí cadastro biométrico.");
                    }
                    logBiometriaActionFunc = (double _) =>
                    LogBusiness.GravarLogCliente($"Autorizou operação: {titleBar.Title} - {extra}", Cliente);
                }

                // A failed or cancelled validation only returns focus to the password box.
                if (!FrmValidaBiometria.Validar(this, biometriaPessoas, logBiometriaActionFunc, out _))
                {
                    txtSenha.Focus();
                    return;
                }
                ConcluirAutenticacao(true);
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }

        }
        #endregion

        #region AutenticacaoResult
        /// <summary>
        /// Carries the background outcome to the UI thread; its default value means not
        /// authenticated, with no message.
        /// </summary>
        private struct AutenticacaoResult
        {
            public string WarningMessagem { get; set; }
            public bool IsAutenticado { get; set; }
        }
        #endregion
    }
}
