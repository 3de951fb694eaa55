/*
 * Runs the point-of-sale admin menu: a panel of buttons for TEF administration, data sync, sale
 * cancellation, register opening, closing and movement reports, Sangria, Suprimento,
 * cancelled-item reports, reprints, NF-e issue, resending sales and Epharma actions. Each click
 * handler forwards to a routine and routes failures to AnalisarExcecao, ShowError or
 * ConcluirOperacaoDeMenu. After an operation succeeds, ConcluirOperacaoDeMenu re-runs
 * ChecarEstadoVenda, which enables buttons from the environment modes, whether a register opening
 * exists and the sale state in EstadoVenda. DoKeyDown maps digit keys, with and without Ctrl, onto
 * the same buttons. Long steps run through RunTask, and cancelling a sale holds
 * SendData.PordeEnviar at false while it runs.
 */
using Veltatec.Base.Utils;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using OpenAC.Net.TEF;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Forms.Consultas.Financeiro;
using PelnoDex.PDV.Forms.Consultas.Produto;
using PelnoDex.PDV.Forms.Consultas.Venda;
using PelnoDex.PDV.Forms.Financeiro.Registradora;
using PelnoDex.PDV.Forms.MenuAdm;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Forms.Venda;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Panels.Epharma;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace PelnoDex.PDV.Panels.Menus;

public partial class PanelMenuAdm : PanelGenericoVenda
{
    /// <summary>
    /// Code handed to TefAdm when CarregarMenuAdm is asked for the RecargaCelular entry; the plain
    /// TEF button calls TefAdm with no code.
    /// </summary>
    private const int SITEF_RECARGA_CELULAR = 300;

    private PanelEpharmaAcoes panelEpharmaAcoes;

    /// <summary>
    /// Designer-built controls; pnlBotoes holds the buttons that the focus helpers search, and
    /// pnlLayout is disabled as a whole in the gourmet and price-lookup modes.
    /// </summary>
    private TableLayoutPanel pnlLayout;
    private FlowLayoutPanel pnlBotoes;
    private PButton btnAdmTef;
    private PButton btnDataSync;
    private PButton btnCancelaVenda;
    private PButton btnRegistradoraAbertura;
    private PButton btnRegistradoraEncerramento;
    private PButton btnRegistradoraMovimentacao;
    private PButton btnSangria;
    private PButton btnSuprimento;
    private PButton btnItensCancelados;
    private PButton btnReImpressoes;
    private PButton btnEmitirNFe;
    private PButton btnReenviaVenda;
    private PButton btnMenuEpharma;
    private IContainer components = null;

    /// <summary>
    /// Designer controls are created first, then InitComponent attaches the Epharma sub-panel
    /// handlers.
    /// </summary>
    public PanelMenuAdm()
    {
        InitializeComponent();
        InitComponent();
    }

    void InitComponent()
    {
        // Takes the sub-panel from GetPanelEpharmaAcoes rather than the field; ChecarEstadoVenda
        // fetches it the same way, so both work on the panel that method returns.
        PanelEpharmaAcoes panelEpharmaAcoes = GetPanelEpharmaAcoes();

        // The balance query is wired here but ChecarEstadoVenda never disables it, unlike the
        // other three Epharma actions.
        panelEpharmaAcoes.GetBtnConsultarSaldo().Click += BtnEpharmaConsultarSaldo_Click;
        panelEpharmaAcoes.GetBtnConsultarAutorizacao().Click += BtnEpharmaConsultarAutorizacao_Click;
        panelEpharmaAcoes.GetBtnCancelarAutorizacao().Click += BtnEpharmaCancelarAutorizacao_Click;
        panelEpharmaAcoes.GetBtnCancelarVenda().Click += BtnEpharmaCancelarVenda_Click;
    }

    /// <summary>
    /// Entry point when the menu is shown. Every value other than RecargaCelular, including null,
    /// only refreshes which buttons are enabled.
    /// </summary>
    internal void CarregarMenuAdm(MenuAdmItemEnum? menuAdmItem = null)
    {
        try
        {
            if (menuAdmItem == MenuAdmItemEnum.RecargaCelular)
            {
                // Returns straight after TEF, so the button states are not refreshed on this path.
                TefAdm(SITEF_RECARGA_CELULAR);
                return;
            }

            ChecarEstadoVenda();
        }
        catch (Exception ex)
        {
            AnalisarExcecao(ex);
        }
    }

    #region [ Events Buttons ]

    private void BtnAdmTef_Click(object sender, EventArgs e)
    {
        try
        {
            TefAdm();
        }
        catch (Exception ex)
        {
            AnalisarExcecao(ex);
        }
    }

    private void BtnDataSync_Click(object sender, EventArgs e)
    {
        try
        {
            AbrirSincroniaClick();
        }
        catch (Exception ex)
        {
            AnalisarExcecao(ex);
        }
    }

    /// <summary>
    /// Failures are split three ways: a cancelled dialog only refreshes the buttons, an
    /// InvalidOperationException (a state or sale check that failed) shows its message and then
    /// refreshes, and anything else goes to AnalisarExcecao with no refresh.
    /// </summary>
    private void BtnCancelaVenda_Click(object sender, EventArgs e)
    {
        try
        {
            CancelarVendaClick();
        }
        catch (OperationCanceledException)
        {
            ConcluirOperacaoDeMenu();
        }
        catch (InvalidOperationException operationException)
        {
            ShowWarning(operationException);
            ConcluirOperacaoDeMenu();
        }
        catch (Exception exception)
        {
            ConcluirOperacaoDeMenu(exception);
        }
    }

    /// <summary>
    /// Order of steps: integrity check against the Sistema Gestor, supervisor login, the opening
    /// form, then the opening itself. Any refusal or cancelled dialog returns quietly, and the
    /// buttons stay as they were.
    /// </summary>
    private void BtnRegistradoraAbertura_Click(object sender, EventArgs e)
    {
        try
        {
            EfetuaAberturaRegistradoraBusinessArgs args;

            OperadorVO operador = AppConfig.Ambiente.Operador;
            FinanceiroRegistradoraVO registradora = operador.Registradora;
            string menuItemName = EnumUtils.Description(MenuAdmItemEnum.RegistradoraAbertura);

            (var pessoaEnumChamada, string erro) = RunTask($"Checando integridade ({menuItemName.ToLower()}) no Sistema Gestor", () => ChecarIntegridadeRegistradoraAbertura(registradora), 0.01);
            // PodeEfetuarAberturaOuEncerramento gets both the check result and its error text and
            // decides whether to go on; it is shared with the closing handler.
            if (!PodeEfetuarAberturaOuEncerramento(pessoaEnumChamada, erro, menuItemName))
            {
                return;
            }

            string motivo = $"Registradora: {registradora.Id} ({registradora.DefaultText})";
            if (!FrmAutenticaPessoa.AutenticarSupervisor("Abertura de Registradora", motivo, SupervisorCredencialEnum.RegistradoraAbertura, out SupervisorVO supervisor))
            {
                return;
            }

            if (!FrmRegistradoraAbertura.EfetuarAbertura(operador, out args))
            {
                return;
            }
            // The supervisor is attached only after the form has built args, because the form is
            // what creates the args object.
            args.Supervisor = supervisor;

            (bool result, erro) = RunTask("Efetuando abertura de registradora", () => EfetuarAberturaRegistradora(args));
            // RunTask gives back a success flag and an error text. A false flag ends the handler
            // silently; a true flag with error text counts as done but shows a warning instead of
            // the success toast.
            if (!result)
            {
                return;
            }

            if (string.IsNullOrEmpty(erro))
            {
                // Goes through ConcluirOperacaoDeMenu so that the buttons are re-evaluated now
                // that an opening exists, which turns on Sangria, Suprimento and closing.
                ConcluirOperacaoDeMenu($"Abertura efetuada com sucesso.");
            }
            else
            {
                ShowWarning(MethodBase.GetCurrentMethod(), erro);
            }
        }
        catch (Exception ex)
        {
            AnalisarExcecao(ex);
        }
    }

    /// <summary>
    /// Same check, login, form and run sequence as the opening. A successful close also ends the
    /// application.
    /// </summary>
    private void BtnRegistradoraEncerramento_Click(object sender, EventArgs e)
    {
        try
        {
            EfetuaEncerramentoRegistradoraBusinessArgs args;

            OperadorVO operador = AppConfig.Ambiente.Operador;
            FinanceiroRegistradoraVO registradora = operador.Registradora;
            string menuItemName = EnumUtils.Description(MenuAdmItemEnum.RegistradoraAbertura);

            (var pessoaEnumChamada, string erro) = RunTask($"Checando integridade ({menuItemName.ToLower()}) no Sistema Gestor", () => ChecarIntegridadeRegistradoraEncerramento(registradora), 0.01);
            if (!PodeEfetuarAberturaOuEncerramento(pessoaEnumChamada, erro, menuItemName))
            {
                return;
            }

            string motivo = $"Registradora: {registradora.Id} ({registradora.DefaultText})";
            if (!FrmAutenticaPessoa.AutenticarSupervisor("Encerramento de Registradora", motivo, SupervisorCredencialEnum.RegistradoraEncerramento, out SupervisorVO supervisor))
            {
                // Puts focus back on the closing button after the supervisor login is refused, so
                // the operator can try again with the keyboard.
                btnRegistradoraEncerramento.Focus();
                return;
            }

            if (!FrmRegistradoraEncerramento.EfetuarEncerramento(operador, supervisor, out args))
            {
                return;
            }

            // When the operator backs out of choosing a print type, the close still goes ahead
            // with a synthetic print; showDialog keeps whatever the selection form returned.
            if (!FrmRegistradoraImpressaoMenuTipo.SelecionarTipoImpressao(true, out RegistradoraMovimentacaoTipoImpressaoEnum? tipoImpressao, out bool showDialog))
            {
                tipoImpressao = RegistradoraMovimentacaoTipoImpressaoEnum.Sintetico;
            }
            args.TipoImpressao = tipoImpressao.Value;
            args.ShowDialog = showDialog;
            args.Supervisor = supervisor;

            (bool result, erro) = RunTask("Efetuando encerramento de registradora", () => EfetuarEncerramentoRegistradora(args));
            if (!result)
            {
                return;
            }

            if (string.IsNullOrEmpty(erro))
            {
                ConcluirOperacaoDeMenu($"Encerramento efetuado com sucesso.");
            }
            else
            {
                ShowWarning(MethodBase.GetCurrentMethod(), erro);
            }

            // With a debugger attached the application stays open after closing the register;
            // otherwise it closes even when the close returned a warning, because only a false
            // RunTask flag returns earlier.
            if (Debugger.IsAttached) return;

            ShowInformation($"Seu {SistemaUtils.GetFriendlyName()} será encerrado.{NewLine(1)}Caso necessário, abra-o novamente.");
            // The flag is set before Close so that the main form can tell this shutdown was caused
            // by the register closing.
            this.FrmMain.IsFecharAposEncerramentoRegistradora = true;
            this.FrmMain.Close();
        }
        catch (Exception ex)
        {
            AnalisarExcecao(ex);
        }
    }

    /// <summary>
    /// The movement report and reprint handlers send errors to ShowError rather than
    /// AnalisarExcecao, and they do not refresh the buttons afterwards.
    /// </summary>
    private void BtnRegistradoraMovimentacao_Click(object sender, EventArgs e)
    {
        try
        {
            ImprimirMovimentacaoRegistradoraClick();
        }
        catch (Exception ex)
        {
            ShowError(ex);
        }
    }

    private void BtnSangria_Click(object sender, EventArgs e)
    {
        try
        {
            SangriaClick();
        }
        catch (Exception ex)
        {
            AnalisarExcecao(ex);
        }
    }

    private void BtnSuprimento_Click(object sender, EventArgs e)
    {
        try
        {
            SuprimentoClick();
        }
        catch (Exception ex)
        {
            AnalisarExcecao(ex);
        }
    }

    private void BtnItensCancelados_Click(object sender, EventArgs e)
    {
        try
        {
            ImprimirItensCanceladosClick();
        }
        catch (Exception ex)
        {
            AnalisarExcecao(ex);
        }
    }

    private void BtnReImpressoes_Click(object sender, EventArgs e)
    {
        try
        {
            ReimpressoesClick();
        }
        catch (Exception ex)
        {
            ShowError(ex);
        }
    }

    private void BtnEmitirNFe_Click(object sender, EventArgs e)
    {
        try
        {
            EmitirNFeClick();
        }
        catch (Exception ex)
        {
            AnalisarExcecao(ex);
        }
    }

    private void BtnReenviaVenda_Click(object sender, EventArgs e)
    {
        try
        {
            ReenviarVendaSistemaGestorClick();
        }
        catch (OperationCanceledException)
        {
            ConcluirOperacaoDeMenu();
        }
        catch (InvalidOperationException operationException)
        {
            ShowWarning(operationException);
            ConcluirOperacaoDeMenu();
        }
        catch (Exception exception)
        {
            ConcluirOperacaoDeMenu(exception);
        }
    }

    /// <summary>
    /// Has no try/catch of its own, unlike the other handlers.
    /// </summary>
    private void BtnMenuEpharma_Click(object sender, EventArgs e)
    {
        MenuEpharmaClick();
    }

    #endregion [ Events Buttons ]

    #region [ KeyDown ]

    /// <summary>
    /// Keyboard shortcuts for the menu. Without Ctrl, keys 1–9 on the top row or the numpad pick
    /// the first nine buttons in order; with Ctrl, keys 1–3 pick reprints, NF-e and resend. For
    /// example, Ctrl+2 chooses btnEmitirNFe, while a plain 2 chooses btnDataSync.
    /// </summary>
    public void DoKeyDown(KeyEventArgs e)
    {
        try
        {
            Button button = null;
            if (!e.Control)
            {
                switch (e.KeyCode)
                {
                    case Keys.D1:
                    case Keys.NumPad1: button = this.btnAdmTef; break;
                    case Keys.D2:
                    case Keys.NumPad2: button = this.btnDataSync; break;
                    case Keys.D3:
                    case Keys.NumPad3: button = this.btnCancelaVenda; break;
                    case Keys.D4:
                    case Keys.NumPad4: button = this.btnRegistradoraAbertura; break;
                    case Keys.D5:
                    case Keys.NumPad5: button = this.btnRegistradoraEncerramento; break;
                    case Keys.D6:
                    case Keys.NumPad6: button = this.btnRegistradoraMovimentacao; break;
                    case Keys.D7:
                    case Keys.NumPad7: button = this.btnSangria; break;
                    case Keys.D8:
                    case Keys.NumPad8: button = this.btnSuprimento; break;
                    case Keys.D9:
                    case Keys.NumPad9: button = this.btnItensCancelados; break;
                }
            }
            else if (e.Control)
            {
                switch (e.KeyCode)
                {
                    case Keys.D1:
                    case Keys.NumPad1: button = this.btnReImpressoes; break;
                    case Keys.D2:
                    case Keys.NumPad2: button = this.btnEmitirNFe; break;
                    case Keys.D3:
                    case Keys.NumPad3: button = this.btnReenviaVenda; break;
                    // Ctrl+F9 opens the price lookup directly, and only in price-lookup mode; it
                    // picks no button, so nothing is clicked afterwards.
                    case Keys.F9:
                        if (Global.IsModoConsultaPreco)
                        {
                            FrmConsultaPreco.ConsultarPreco(true);
                        }
                        break;
                }
            }

            // Unmapped keys leave button null, so the key is ignored.
            button?.PerformClick();
        }
        catch (Exception ex)
        {
            ShowError(ex);
        }
    }

    /// <summary>
    /// Takes the first enabled and visible button in pnlBotoes' control order, or null if there is
    /// none.
    /// </summary>
    private Control FindFirstEnabledButton()
        => pnlBotoes.Controls.OfType<ButtonBase>().FirstOrDefault(b => b.Enabled && b.Visible);

    /// <summary>
    /// Prefers the control that already has focus inside pnlBotoes and falls back to the first
    /// usable button. ChecarEstadoVenda uses this to know where to put focus back.
    /// </summary>
    private Control FindFocusedButton()
    {
        Control control = pnlBotoes.FindFocusedControl();
        return control != null ? control : FindFirstEnabledButton();
    }

    #endregion [ KeyDown ]

    #region [ Estado Venda ]

    /// <summary>
    /// Recomputes every button's Enabled and Visible state from the environment and the sale state.
    /// Focus is captured before the panel is disabled and restored in finally, so a refresh does
    /// not leave the keyboard cursor lost.
    /// </summary>
    private void ChecarEstadoVenda()
    {
        Control focusedControl = FindFocusedButton();
        try
        {
            Cursor = Cursors.WaitCursor;
            Enabled = false;

            // In GourmetPedido and ConsultaPreco modes the whole layout is disabled except data
            // sync. The early return still passes through finally, which re-enables the panel
            // itself.
            if (this.ModoGourmetTipo.HasValue && this.ModoGourmetTipo.In(SistemaModoOperacaoTipoEnum.GourmetPedido, SistemaModoOperacaoTipoEnum.ConsultaPreco))
            {
                pnlLayout.ControlsChangeEnabled(false);
                btnDataSync.Enabled = true;
                FrmMain.AtualizarVisibilidadesDasTabs();
                return;
            }

            // In intervention mode all three flags are false, so every action that depends on them
            // is off. Example: not in intervention, opening present, state free → hasRegistradora
            // and livre are true, so Sangria, Suprimento and closing turn on and opening turns
            // off.
            bool hasRegistradora = !AppConfig.Ambiente.IsModoIntervencao && AppConfig.Ambiente.ContemAbertura;
            bool livre = !AppConfig.Ambiente.IsModoIntervencao && EstadoVenda.IsEstadoLivre();
            bool livreOutrosEstados = !AppConfig.Ambiente.IsModoIntervencao && EstadoVenda.IsEstadoLivreOuVendaOuPagamento();

            btnReImpressoes.Visible = true;
            btnEmitirNFe.Visible = true;
            btnMenuEpharma.Visible = AppConfig.Epharma.IsHabilita;

            // Set before the inoperative branch, so data sync keeps this value even when every
            // other button is turned off.
            btnDataSync.Enabled = !EstadoVenda.IsEstadoVendaOuPagamento();

            if (AppConfig.Ambiente.IsModoInoperante)
            {
                this.btnSangria.Enabled = false;
                this.btnSuprimento.Enabled = false;
                this.btnEmitirNFe.Enabled = false;
                this.btnCancelaVenda.Enabled = false;
                this.btnReImpressoes.Enabled = false;
                this.btnReenviaVenda.Enabled = false;
                this.btnRegistradoraAbertura.Enabled = false;
                this.btnRegistradoraEncerramento.Enabled = false;
                this.btnRegistradoraMovimentacao.Enabled = false;
                this.btnItensCancelados.Enabled = false;
                this.btnAdmTef.Enabled = false;
                this.btnMenuEpharma.Enabled = false;
            }
            else
            {
                btnSangria.Enabled = hasRegistradora && livre;
                btnSuprimento.Enabled = hasRegistradora && livre;
                btnEmitirNFe.Enabled = livre;
                // Cancellation is also allowed during a sale or payment (livreOutrosEstados), not
                // only in the free state, but it still needs an opening.
                btnCancelaVenda.Enabled = hasRegistradora && livreOutrosEstados;
                btnReImpressoes.Enabled = livre;
                btnReenviaVenda.Enabled = livre;
                // Opening needs no existing opening and a free state. Example: with no opening,
                // hasRegistradora is false, so this button turns on while Sangria, Suprimento,
                // cancellation and closing stay off.
                btnRegistradoraAbertura.Enabled = !AppConfig.Ambiente.IsModoIntervencao && !hasRegistradora && EstadoVenda.IsEstadoLivre();
                btnRegistradoraEncerramento.Enabled = hasRegistradora && livre;
                btnRegistradoraMovimentacao.Enabled = livre;
                btnItensCancelados.Enabled = livre;
                // TEF administration also needs a TEF type other than TEFNenhum.
                btnAdmTef.Enabled = livre && AppConfig.Tef.Tipo != TEFTipo.TEFNenhum;
                btnMenuEpharma.Enabled = AppConfig.Epharma.IsHabilita;
                if (btnMenuEpharma.Enabled)
                {
                    PanelEpharmaAcoes panelEpharmaAcoes = GetPanelEpharmaAcoes();
                    // Only the authorization and sale-cancel actions follow livre; the balance
                    // query is left as it is.
                    panelEpharmaAcoes.GetBtnConsultarAutorizacao().Enabled = livre;
                    panelEpharmaAcoes.GetBtnCancelarAutorizacao().Enabled = livre;
                    panelEpharmaAcoes.GetBtnCancelarVenda().Enabled = livre;
                }
            }

            FrmMain.AtualizarVisibilidadesDasTabs();
        }
        catch (Exception ex)
        {
            ShowError(ex);
        }
        finally
        {
            Enabled = true;
            focusedControl?.Focus();
            Cursor = Cursors.Default;
        }
    }

    #endregion [ Estado Venda ]

    #region [ Concluir Operacao Menu ]

    /// <summary>
    /// The overloads all lead to the two-argument form. With an exception it only analyses the
    /// exception; otherwise it refreshes the buttons and shows a toast when a message is given.
    /// </summary>
    private void ConcluirOperacaoDeMenu()
        => ConcluirOperacaoDeMenu(null, null);
    private void ConcluirOperacaoDeMenu(string msgConclusao)
        => ConcluirOperacaoDeMenu(null, msgConclusao);

    private void ConcluirOperacaoDeMenu(Exception ex)
        => ConcluirOperacaoDeMenu(ex, null);

    private void ConcluirOperacaoDeMenu(Exception exception, string msgConclusao)
    {
        try
        {
            if (exception != null)
            {
                AnalisarExcecao(exception);
                // Returns before ChecarEstadoVenda, so after an unexpected failure the buttons
                // keep their previous state.
                return;
            }

            ChecarEstadoVenda();
            if (!string.IsNullOrEmpty(msgConclusao))
            {
                ShowToastSucess(msgConclusao);
            }
        }
        catch (Exception ex)
        {
            AnalisarExcecao(ex);
        }
    }

    #endregion Concluir Operacao Menu

    #region REGISTRADORA - Cancelar Venda

    /// <summary>
    /// Cancels either the current sale or a past one. It refuses while SendData is busy or when the
    /// state does not allow it, then resolves the sale, rejects sales from a register that has been
    /// closed, optionally gets a reason and supervisor, and runs the cancellation with sending
    /// paused.
    /// </summary>
    private void CancelarVendaClick()
    {
        if (SendData.ChecarSeEstaOcupado(ShowToastWarning))
        {
            return;
        }

        if (!EstadoVenda.IsEstadoLivreOuVendaOuPagamento())
        {
            // Thrown as InvalidOperationException so that BtnCancelaVenda_Click shows it as a
            // warning rather than as an error.
            throw new InvalidOperationException($"Estado '{EstadoVenda}' não permite cancelamento.");
        }

        // INFORMAR VENDA
        VendaVO venda = this.Venda;
        // The flag is true exactly when there is no current sale, that is, when a past sale is
        // being cancelled.
        bool IsSubtotalizada = venda == null;

        if (venda == null)
        {
            // Depending on configuration, the past sale is either the last sale for this serial
            // number or one the operator picks in the search form. The search can require a
            // supervisor login under the reprint credential.
            if (AppConfig.Venda.IsPermitirCancelamentoSomenteUltimaVenda)
            {
                venda = GetUltimaVenda();
                if (venda == null)
                {
                    throw new InvalidOperationException("Última venda é inválida.");
                }
            }
            else
            {
                if (AppConfig.Venda.IsRequerSenhaSupervisorReimpressoesVenda &&
                    !FrmAutenticaPessoa.AutenticarSupervisor("Cancelamento de Venda", "Consulta de Vendas",
                        SupervisorCredencialEnum.ReimpressaoVenda))
                {
                    return;
                }

                if (!FrmVenda.EfetuarConsultaParaCancelamento(out var vendaId))
                {
                    return;
                }

                // GetVenda returns null when the form gave no id, and that case ends in the same
                // "invalid sale" exception as an unknown id.
                venda = GetVenda(vendaId);
                if (venda == null)
                {
                    throw new InvalidOperationException($"Venda '{vendaId}' inválida.");
                }
            }
        }

        // Validar se a venda é de uma registradora que já foi encerrada
        var registradoraAbertura = venda.RegistradoraAbertura;
        // The check is skipped when the sale has no recorded opening. The Id test also protects
        // the Id.Value read inside GetRegistradoraAbertura.
        if (registradoraAbertura?.Id != null)
        {
            var registradoraAberturaDaVenda = GetRegistradoraAbertura(registradoraAbertura);
            if (registradoraAberturaDaVenda?.Encerrada == true)
            {
                throw new InvalidOperationException(
                    $"Venda '{venda.Id}' não pode ser cancelada.{NewLine(2)}A mesma pertence à registrada '{registradoraAberturaDaVenda.Registradora.Id}' ({registradoraAberturaDaVenda.Registradora.DefaultText}) encerrada no dia {FormaterUtils.FormatDate(registradoraAberturaDaVenda.DataHoraEncerramento)}.");
            }
        }

        // Without the supervisor requirement the operator's name is recorded as supervisor and the
        // reason stays null.
        string supervisor = AppConfig.Ambiente.Operador.DefaultText;
        string motivo = null;

        // IDENTIFICA MOTIVO
        if (AppConfig.Venda.IsRequerSenhaSupervisorAoCancelar)
        {
            var extra = GetMessageExtra();
            Forms.Seguranca.MessageExtraIcon messageExtraIcon;

            string message;
            // A missing reason does not stop the cancellation; it only changes the prompt to the
            // "not specified" text with a warning icon. The reason form receives this.Venda, not
            // the resolved venda.
            if (!FrmIdentificaMotivoCancelamento.IdentificaMotivoCancelamento(this.Venda, out motivo))
            {
                messageExtraIcon = Forms.Seguranca.MessageExtraIcon.Warning;
                message = GetMensagem("***Não especificado.", extra);
            }
            else
            {
                messageExtraIcon = Forms.Seguranca.MessageExtraIcon.Info;
                message = GetMensagem(motivo, extra);
            }

            // AUTENTICA SUPERVISOR
            if (!FrmAutenticaPessoa.AutenticarSupervisor("Cancelamento de Venda", message,
                SupervisorCredencialEnum.VendaCancelar, messageExtraIcon, out SupervisorVO super))
            {
                return;
            }

            supervisor = super?.DefaultText;
        }

        // Checked again because the dialogs above can take any amount of time, and sending may
        // have started in the meantime.
        if (SendData.ChecarSeEstaOcupado(ShowToastWarning))
        {
            return;
        }

        var cancelarVendaArgs = new CancelarVendaArgs
        {
            IsSubtotalizada = IsSubtotalizada,
            Venda = venda,
            Supervisor = supervisor,
            Motivo = motivo
        };
        try
        {
            // Sending is turned off while the cancellation runs, and finally turns it back on even
            // if RunTask throws.
            SendData.PordeEnviar = false;
            this.RunTask($"Cancelando venda ({venda.Id})", () => CancelarVendaAsync(cancelarVendaArgs));

            // The return value of RunTask is not checked; the success toast and the button refresh
            // follow whenever no exception was thrown.
            ConcluirOperacaoDeMenu("Venda cancelada com sucesso.");
        }
        finally
        {
            SendData.PordeEnviar = true;
        }

        // Local helpers that capture venda from the enclosing method; GetMessageExtra reads the
        // venda resolved above.
        VendaVO GetUltimaVenda() => VendaBusiness.GetUltimaVendaPorNumeroSerie(AppConfig.Ambiente.NumeroSerie);

        VendaVO GetVenda(double? id) => id.HasValue ? VendaBusiness.GetVendaPorId(id.Value) : null;

        // The opening as recorded, with its register and closing.
        FinanceiroRegistradoraAberturaVO GetRegistradoraAbertura(FinanceiroRegistradoraAberturaVO abertura)
            => FinanceiroRegistradoraMovimentoBusiness.GetAberturaPorId(abertura.Id.Value);

        // Example: for sale 123 the text is "Venda: 123", a new line, then "Valor:" and the
        // formatted total.
        string GetMessageExtra()
            => $"Venda: {venda.Id}{NewLine(1)}Valor: {FormaterUtils.FormatCurrency(venda.ValorTotal)}";

        string GetMensagem(string motivoCancelamento, string extra)
            => $"Motivo: {motivoCancelamento}{NewLine(2)}{extra}";
    }

    #endregion REGISTRADORA - Cancelar Venda

    #region Registradora - Imprimir Movimentação

    /// <summary>
    /// Report flow: pick an opening, pick a print type, authenticate, print. Backing out of any
    /// dialog ends the flow without a message.
    /// </summary>
    private void ImprimirMovimentacaoRegistradoraClick()
    {
        if (!FrmFinanceiroRegistradoraAbertura.EfetuarConsulta(out FinanceiroRegistradoraAberturaVO abertura))
        {
            return;
        }

        if (!FrmRegistradoraImpressaoMenuTipo.SelecionarTipoImpressao(out RegistradoraMovimentacaoTipoImpressaoEnum? tipoImpressao, out bool showDialog))
        {
            return;
        }

        VendedorVO frentista = null;
        FinanceiroRegistradoraVO registradora = abertura.Registradora;
        string motivo = $"Relatório de Movimentação{NewLine(1)}Registradora: {registradora.Id} ({registradora.DefaultText})";

        bool isAutenticado;
        // A partial report for one frentista requires that vendedor's own login, and that vendedor
        // is passed to the printer; every other type needs a supervisor, and frentista stays null.
        if (tipoImpressao == RegistradoraMovimentacaoTipoImpressaoEnum.ParcialFrentista)
        {
            isAutenticado = FrmAutenticaPessoa.AutenticarVendedor("Impressão", motivo, out frentista);
        }
        else
        {
            isAutenticado = FrmAutenticaPessoa.AutenticarSupervisor("Impressão", motivo, SupervisorCredencialEnum.RegistradoraMovimentacao);
        }

        if (!isAutenticado)
        {
            return;
        }

        // The success toast follows whatever RunTask returns; only an exception stops it.
        this.RunTask("Imprimindo Relatório de Movimentação de Registradora", () => PrintEngineHelper.ImprimirFinanceiroRegistradoraMovimentacao(abertura, tipoImpressao.Value, frentista, showDialog));
        ShowToastSucess("Impressão realizada com sucesso.");
    }

    #endregion Registradora - Imrpimir Movimentação

    #region Registradora - Imprimir Itens Cancelados

    /// <summary>
    /// The supervisor login comes before the filter dialog, so the filter is only shown to an
    /// authorised user.
    /// </summary>
    private void ImprimirItensCanceladosClick()
    {
        if (!FrmAutenticaPessoa.AutenticarSupervisor("Impressão", "Relatório de Item(s) Cancelado(s)"))
        {
            return;
        }

        if (!FrmFiltroItensCancelados.InformarFiltro(out FiltroItensCanceladosBusinessArgs args))
        {
            return;
        }

        bool isImprimiu = this.RunTask(
            msg: "Imprimindo Relatório de Item(s) Cancelado(s)",
            function: () => PrintEngineHelper.ImprimirItensCancelados(args));
        // The print helper returns false when nothing matched the filter, and that is reported as
        // an empty period rather than as an error.
        if (!isImprimiu)
        {
            ShowToastWarning("Não há informações para esse período.");
            return;
        }

        ShowToastInfo("Impressão realizada com sucesso.");
    }

    #endregion Registradora - Imprimir Itens Cancelados

    #region Emitir NFe

    /// <summary>
    /// The options dialog returns nullable choices and an optional date range, and they are passed
    /// on unchanged to the async EmitirNFe inside RunTask. A cancelled dialog ends the method with
    /// nothing issued.
    /// </summary>
    private void EmitirNFeClick()
    {
        if (!FrmVendaOpcoesEmissaoNFe.SelecionaOpcoesEmissaoNFe(out NFeOpcaoEmissaoData? opcaoEmissaData, out NFeOpcaoEmissaoSelecao? opcaoEmisaoSelecao, out DateTime? dataInicial, out DateTime? dataFinal))
        {
            return;
        }

        RunTask(async () =>
        {
            await EmitirNFe(opcaoEmissaData, opcaoEmisaoSelecao, dataInicial, dataFinal);
        }, 0.5);
    }

    #endregion Emitir NFe
}
