/*
 * Main point-of-sale window. It builds a tab strip from lazily created panels: sale, admin menu
 * and payment are always present, and the optional feature panels appear according to AppConfig.
 * It routes keyboard shortcuts to tab buttons or to the active panel, and keeps a footer with
 * clock, operator, network and Sefaz indicators. Showing the form starts two self-rescheduling
 * background loops, network checking and Sefaz status polling, and DataSync runs a third loop of
 * the same kind. Each loop restarts itself from its task continuation. State is shared mostly
 * through AppConfig and Global (sale state, online flag, Sefaz status); the loops write it, and
 * the timer, tabs and close handler read it.
 */
using Veltatec.Base.Utils;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Args;
using Veltatec.Win.UI.Enums;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using Veltatec.Win.UI.Gui.Forms;
using Veltatec.Win.UI.Gui.Forms.Contracts;
using Veltatec.Win.UI.Gui.UserControls.Bars;
using Veltatec.Win.UI.Gui.UserControls.Containers;
using Veltatec.Win.UI.Helpers;
using Veltatec.Win.UI.Theme;
using Veltatec.Win.UI.Utils;
using OpenAC.Net.TEF;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Delivery.Helpers;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Forms.Consultas.Produto;
using PelnoDex.PDV.Forms.Data;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Forms.Sistema;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Model.Models.Cadastros.Operador;
using PelnoDex.PDV.Panels.Delivery;
using PelnoDex.PDV.Panels.Financeiro;
using PelnoDex.PDV.Panels.Menus;
using PelnoDex.PDV.Panels.Venda;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PelnoDex.PDV
{
    /// <summary>
    /// Tab buttons (btn*) are filled in by tabControl.AddTab through ref parameters, so a button
    /// stays null when its feature tab was never added. The visibility helpers below therefore
    /// accept null buttons.
    /// </summary>
    public class FrmMain : Form, IFrmGenerico
    {
        public FrmMain()
        {
            // InitializeComponent must run first because InitComponent restyles and rearranges the
            // controls it creates.
            InitializeComponent();
            InitComponent();
        }

        #region Atributos/Itens Privados/Internos

        /// <summary>
        /// Backing fields for the panels; they are read through the Get* methods, so each panel is
        /// created at most once, on first access.
        /// </summary>
        private PanelPdv panelPdv;
        private PanelMenuPagamento panelMenuPagamento;
        private PanelMenuAdm panelMenuAdm;
        private PanelPreVenda panelPreVenda;
        private PanelAbastecimento panelAbastecimento;
        private PanelContasReceber panelContasReceber;
        private PanelAtendimentoMesa panelAtendimentoGourmet;
        private PanelZeDelivery panelZeDelivery;
        private PanelVipCommerce panelVipCommerce;

        /// <summary>
        /// Assigned by tabControl.AddTab via ref. Buttons for optional features remain null when
        /// that feature is disabled in AppConfig at startup.
        /// </summary>
        private PButton btnPdv;
        private PButton btnAbastecimento;
        private PButton btnContasReceber;
        private PButton btnPreVenda;
        private PButton btnPagamento;
        private PButton btnMenuAdm;
        private PButton btnAtendimentoGourmet;
        private PButton btnZeDelivery;
        private PButton btnVipCommerce;

        /// <summary>
        /// Set at the end of FrmMain_Shown's first steps; ChecarAplicarTelaCheia checks it so full
        /// screen is applied only on the first show.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// Last window state seen by OnResize; only a change of state, not a change of size,
        /// repositions the floating header bar.
        /// </summary>
        private FormWindowState oldFormWindowState;
        /// <summary>
        /// Stays false until InitComponent finishes, so resize events raised during setup are
        /// ignored by OnResize.
        /// </summary>
        private bool canResize;

        /// <summary>
        /// Enabled in the designer with the WinForms default interval of 100 ms, so Timer1_Tick
        /// refreshes the clock and Sefaz image about ten times a second from startup.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        private TableLayoutPanel pnlMain;
        private TableLayoutPanel pnlRodape;
        private Label lblData;
        private Label lblHora;
        private UcTabControl tabControl;
        private Panel pnlTabControl;
        private UcHeaderBar headerBar;
        private Label lblVersao;
        private TableLayoutPanel pnlInfo;
        private Label lblOperador;
        private PictureBox imgEstadoSefaz;
        private Label lblEstadoSefaz;
        private PictureBox imgEstadoRede;
        private Label lblEstadoRede;

        private IContainer components = null;

        /// <summary>
        /// Chooses between the vendor and operator paths in MostrarOperadorNome and in the lock and
        /// log-off branches of FrmMain_FormClosing.
        /// </summary>
        [Browsable(false)]
        private bool IsVendedorLogado => AppConfig.Ambiente.IsVendedorLogado;

        /// <summary>
        /// Global.EstadoVenda is the shared sale state. Setting it through this property also
        /// recomputes tab visibility; writing Global.EstadoVenda directly does not.
        /// </summary>
        [Browsable(false)]
        internal EstadoVenda EstadoVenda
        {
            get => Global.EstadoVenda;
            set => SetEstadoVenda(value);
        }

        /// <summary>
        /// True for a 1024-pixel-wide primary screen or any screen up to 768 pixels high. For
        /// example, 1366x768 gives true because its height is 768, while 1920x1080 gives false.
        /// </summary>
        [Browsable(false)]
        internal bool IsDefaultWorkingArea
        {
            get => Screen.PrimaryScreen.Bounds.Width == 1024 || Screen.PrimaryScreen.Bounds.Height <= 768;
        }

        [Browsable(false)]
        internal UcTabControl TabControl => tabControl;

        /// <summary>
        /// GetActivePanel treats the first control of this panel as the tab panel currently on
        /// show.
        /// </summary>
        [Browsable(false)]
        internal Panel TabContentPanel => tabControl?.ContentPanel;

        [Browsable(false)]
        internal Panel PnlTabControl => pnlTabControl;

        [Browsable(false)]
        private VeltatecColorTheme Tema => VeltatecColorThemeEnviroment.Tema;

        /// <summary>
        /// Lazy accessor. The first read creates the panel, so reading this property, as
        /// InitComponent does when adding the sale tab, ensures a PanelPdv instance exists.
        /// </summary>
        [Browsable(false)]
        internal PanelPdv PanelPdv => GetPanelPdv();

        /// <summary>
        /// Same lazy pattern as PanelPdv. Optional panels are created only when InitComponent adds
        /// their tab or some method reads the property.
        /// </summary>
        [Browsable(false)]
        private PanelMenuAdm PanelMenuAdm => GetPanelMenuAdm();

        [Browsable(false)]
        private PanelMenuPagamento PanelMenuPagamento => GetPanelMenuPagamento();

        [Browsable(false)]
        private PanelPreVenda PanelPreVenda => GetPanelPreVenda();

        [Browsable(false)]
        private PanelAbastecimento PanelAbastecimento => GetPanelAbastecimento();

        [Browsable(false)]
        private PanelContasReceber PanelContasReceber => GetPanelContasReceber();

        [Browsable(false)]
        private PanelAtendimentoMesa PanelAtendimentoGourmet => GetPanelAtendimentoGourmet();

        [Browsable(false)]
        private PanelZeDelivery PanelZeDelivery => GetPanelZeDelivery();

        [Browsable(false)]
        private PanelVipCommerce PanelVipCommerce => GetPanelVipCommerce();

        /// <summary>
        /// Written by DataSync from the license check; once true, the license loop in DataSync no
        /// longer runs.
        /// </summary>
        [Browsable(false)]
        internal bool IsLiberacaoSistemaChecada { get; set; }

        /// <summary>
        /// Reading this creates the overlay when none exists, because GetFrmFundo rebuilds it when
        /// it is null or disposed.
        /// </summary>
        [Browsable(false)]
        internal bool IsFrmFundoVisible => GetFrmFundo().Visible;

        /// <summary>
        /// Indica se é após encerrar o registradora.
        /// </summary>
        [Browsable(false)]
        internal bool IsFecharAposEncerramentoRegistradora { get; set; }

        /// <summary>
        /// Field initializer runs on the constructing thread and captures whatever synchronization
        /// context is current there.
        /// </summary>
        [Browsable(false)]
        public readonly SynchronizationContext Context = SynchronizationContext.Current;

        /// <summary>
        /// Time of day before which the Sefaz status query is skipped. It starts at construction
        /// time, so the first eligible poll queries at once.
        /// </summary>
        private TimeSpan proximaChecagemStatusServicoSefaz = DateTime.Now.TimeOfDay;

        public Queue<Toast> ToastQueue { get; } = new Queue<Toast>();

        #endregion
        #region Metodos privados

        /// <summary>
        /// Applies theme and fonts, adds the tabs allowed by configuration, sizes the form and
        /// floats the header bar. Tab visibility is settled last, in the finally block.
        /// </summary>
        private void InitComponent()
        {
            try
            {
                // The theme is applied before the explicit colours below, so those later
                // assignments take precedence for the properties they set.
                VeltatecColorThemeHelper.AplicarTema(this);

                MostrarOperadorNome();
                // Starting in Conectando also sets AppConfig.Ambiente.IsOnline to false, which
                // holds DataSync in its wait loop until a check reports OnLine.
                MostrarEstadoRede(SistemaEstadoRedeEnum.Conectando);

                BackColor = Tema.MainColor;
                FontSizeHelper.SetDefaultFontSize(this);
                FontSizeHelper.SetFooterFontSize(pnlRodape, FontStyle.Bold);
                lblData.ForeColor = Color.White;
                lblHora.ForeColor = Color.White;
                lblOperador.ForeColor = Color.White;
                lblEstadoRede.ForeColor = Color.White;
                lblEstadoSefaz.ForeColor = Color.White;
                lblVersao.ForeColor = Color.White;
                // Footer text is host name and executing assembly version, separated by a pipe.
                lblVersao.Text = $"{SistemaUtils.GetHostName()} | {AssemblyUtils.GetVersion(Assembly.GetExecutingAssembly(), true)}";
                lblVersao.Visible = true;

                // Logo placed in the tab control's logo area and zoomed to fill its 150-pixel
                // width.
                PictureBox img = new PictureBox();
                img.SizeMode = PictureBoxSizeMode.Zoom;
                img.Dock = DockStyle.Fill;
                img.Image = Properties.Resources.ImgLogoPDV;
                img.Margin = new Padding(0);
                img.TabStop = false;

                pnlTabControl.BackColor = Tema.TabBackColor;
                FontSizeHelper.SetContentFontSize(tabControl);
                tabControl.LogoContent.Controls.Add(img);
                tabControl.LogoContent.Visible = true;
                tabControl.LogoContent.Width = 150;
                tabControl.LogoContent.Margin = new Padding(0, 0, 10, 0);
                tabControl.HeaderPadding = new Padding(0, 0, 10, 0);
                tabControl.HeaderFont = new Font(tabControl.HeaderFont.Name, 9.75f, FontStyle.Regular);
                tabControl.BackColor = Tema.TabBackColor;
                tabControl.Padding = new Padding(10);
                tabControl.HeaderHeight = 45;
                tabControl.HeaderColor = Tema.TabHeaderColor;
                tabControl.HeaderBarBackColor = Tema.HeaderBarBackColor;
                tabControl.HeaderForeColor = Tema.MainColor;
                tabControl.BorderWidth = 0;
                // TabIndexChange loads the selected panel; ActiveTab clears or refreshes panels
                // when a tab becomes active.
                tabControl.TabIndexChange += TabControl_TabIndexChange;
                tabControl.ActiveTab += TabControl_ActiveTab;

                // Optional tabs are added only when their feature is enabled. Their buttons start
                // hidden, and AtualizarVisibilidadesDasTabs in the finally block shows them
                // according to AppConfig.Main.
                if (AppConfig.Abastecimento.IsHabilita)
                {
                    tabControl.AddTab(PanelAbastecimento, "Abastecimento (A)", ref btnAbastecimento);
                    btnAbastecimento.Visible = false;
                }

                if (AppConfig.Recebimento.IsHabilita)
                {
                    tabControl.AddTab(PanelContasReceber, "Rec. Títulos (R)", ref btnContasReceber);
                    btnContasReceber.Visible = false;
                }

                if (AppConfig.Restaurante.IsHabilita)
                {
                    tabControl.AddTab(PanelAtendimentoGourmet, "Gourmet (G)", ref btnAtendimentoGourmet);
                    btnAtendimentoGourmet.Visible = false;
                }

                if (AppConfig.PreVenda.IsHabilita)
                {
                    tabControl.AddTab(PanelPreVenda, "Pré-Venda (F5)", ref btnPreVenda);
                    btnPreVenda.Visible = false;
                }

                if (AppConfig.ZeDelivery.IsHabilita)
                {
                    tabControl.AddTab(PanelZeDelivery, "Zé (Z)", ref btnZeDelivery);
                    btnZeDelivery.Visible = false;
                }

                if (AppConfig.VipCommerce.IsHabilita)
                {
                    tabControl.AddTab(PanelVipCommerce, "Vip (V)", ref btnVipCommerce);
                    btnVipCommerce.Visible = false;
                }

                // These three tabs are always added, so btnPdv, btnMenuAdm and btnPagamento are
                // non-null after this point.
                tabControl.AddTab(PanelPdv, "Venda (F2)", ref btnPdv);
                tabControl.AddTab(PanelMenuAdm, "Menu (F3)", ref btnMenuAdm);
                tabControl.AddTab(PanelMenuPagamento, "Pagamento (F8)", ref btnPagamento);
                // AdmTef is the default menu item; CarregarMenuAdm reads this tag and resets it to
                // AdmTef afterwards.
                btnMenuAdm.Tag = MenuAdmItemEnum.AdmTef;

                btnMenuAdm.Visible = false;
                btnPagamento.Visible = false;

                // On screens matching IsDefaultWorkingArea the form takes the primary screen's
                // working area instead of its designer size.
                if (IsDefaultWorkingArea)
                {
                    Width = Screen.PrimaryScreen.WorkingArea.Width;
                    Height = Screen.PrimaryScreen.WorkingArea.Height;
                }

                // The header bar leaves the layout table and floats over the top-right corner. Its
                // height matches the tab header, so it sits on the same row as the tabs.
                pnlMain.Controls.Remove(headerBar);
                headerBar.Title = string.Empty;
                headerBar.Dock = DockStyle.None;
                headerBar.Width = 150;
                headerBar.Height = tabControl.HeaderHeight;
                this.Controls.Add(headerBar);
                ReposicionarHearderBar();
                // Resize handling is enabled only now, once the header bar exists in its floating
                // position.
                canResize = true;
                oldFormWindowState = this.WindowState;
                // position it to center of screen
                CenterToScreen();
            }
            finally
            {
                // In finally, so tab visibility is applied even when a step above throws.
                AtualizarVisibilidadesDasTabs();
            }
        }

        /// <summary>
        /// Reacts only to window-state changes, and only after InitComponent has finished. Errors
        /// are logged rather than shown.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            try
            {
                if (!canResize)
                {
                    return;
                }

                if (oldFormWindowState == WindowState)
                {
                    return;
                }

                oldFormWindowState = WindowState;

                if (WindowState == FormWindowState.Normal)
                {
                    // Restoring to Normal brings focus back to the form.
                    Focus();
                }

                // The header bar's left edge depends on the form width, so it is realigned after
                // every state change.
                ReposicionarHearderBar();

                // Focus is moved off the header bar onto the tab control after a state change.
                if (ActiveControl?.GetType() == typeof(UcHeaderBar))
                {
                    tabControl.Focus();
                }
            }
            catch (Exception ex)
            {
                GravarLogTask(ex);
            }
        }

        /// <summary>
        /// Pins the header bar to the top-right corner: Left = form width minus bar width, for
        /// example 1024 − 150 = 874. BringToFront keeps it above pnlMain, which fills the form.
        /// </summary>
        private void ReposicionarHearderBar()
        {
            headerBar.Top = 0;
            headerBar.Left = Width - headerBar.Width;
            headerBar.Visible = true;
            headerBar.BringToFront();
        }

        /// <summary>
        /// Triggers the header bar's maximize only when full screen is configured and the form has
        /// not yet finished its first show.
        /// </summary>
        private void ChecarAplicarTelaCheia()
        {
            if (AppConfig.Sistema.IsTelaCheia && !isLoaded)
            {
                headerBar.PerformMaximizeClick();
            }
        }

        internal void HabilitarHeaderBar()
        {
            HabilitarHeaderBar(true);
        }

        internal void DesabilitarHeaderBar()
        {
            HabilitarHeaderBar(false);
        }

        /// <summary>
        /// Marshals to tabControl's UI thread when called from a background task.
        /// </summary>
        private void HabilitarHeaderBar(bool b)
        {
            tabControl.InvokeIfRequired(control => control.HabilitarHeaderBar(b));
        }

        /// <summary>
        /// Endless polling loop. Each run reports network state through MostrarEstadoRede and waits
        /// 3 seconds, then the continuation starts the next run by calling this method again.
        /// </summary>
        internal void ChecarServico()
        {
            TaskUtils.RunContinueWith(async () =>
            {
                await WebServiceUtils.ChecarServicotAsync(MostrarEstadoRede);

                // aguarda 3 segundos e verifica novamente
                await Task.Delay(TimeSpan.FromSeconds(3)).ConfigureAwait(false);
            }, result =>
            {
                // A cancelled run is logged and ends the loop; nothing here restarts it.
                if (result.IsCanceled)
                {
                    LogarFalhaChecarWebservice(result.Exception);
                    return;
                }

                // A faulted run is logged, but the loop still continues below.
                if (result.IsFaulted)
                {
                    LogarFalhaChecarWebservice(result.Exception);
                }

                ChecarServico();
            });
        }

        private void LogarFalhaChecarWebservice(Exception pEx)
        {
            GravarLogTask(pEx, "Falha ao checar webservice.", SistemaLogTipoEnum.Aplicacao);
        }

        private void MostrarEsconderImagemStatusSefaz()
        {
            // The indicator is visible only while a sale or payment is in progress.
            MostrarEsconderImagemStatusSefaz(EstadoVenda.IsEstadoVendaOuPagamento());
        }

        private void MostrarEsconderImagemStatusSefaz(bool visible)
        {
            // PostCallback is used because the Sefaz loop calls this from a background task.
            imgEstadoSefaz.PostCallback(control => control.Visible = visible);
            lblEstadoSefaz.PostCallback(control => control.Visible = visible);
        }

        /// <summary>
        /// Polls the Sefaz status service in a loop that restarts itself from its continuation. The
        /// three guards below skip polling for intervention or inoperative mode, for a non-fiscal
        /// setup without the print panel, and when no digital certificate is configured.
        /// </summary>
        private void ChecarStatusServicoSefaz()
        {
            if (AppConfig.Ambiente.IsModoInoperante ||
                AppConfig.Ambiente.IsModoIntervencao)
            {
                // não se aplica; nada a fazer
                return;
            }

            if (AppConfig.Ambiente.IsNaoFiscal &&
               !AppConfig.Venda.IsMostrarPainelImpressoes)
            {
                // não precisa checar serviço sefaz
                return;
            }

            if (string.IsNullOrEmpty(AppConfig.Nfce.CertificadoDigital))
            {
                // certificado digital não informado, não faz sentido
                // checar serviço Sefaz
                return;
            }

            // Each run returns (isSuccessful, xMotivo). The continuation restarts the loop unless
            // a run returns false together with a message.
            TaskUtils.RunContinueWith(async () =>
            {
                // Outside a sale or payment the query is skipped. The next-check time is reset to
                // now, so the first poll after a sale begins queries immediately; otherwise the
                // loop waits 3 seconds.
                if (!EstadoVenda.IsEstadoVendaOuPagamento())
                {
                    // aguardar 3 segundos e tenta novamente
                    proximaChecagemStatusServicoSefaz = DateTime.Now.TimeOfDay;
                    MostrarEsconderImagemStatusSefaz();
                    await TaskDelaySeconds(3).ConfigureAwait(false);
                    return (isSuccessful: true, xMotivo: (string)null);
                }

                // Without a connection the shared status goes offline with cStatus 0. The
                // indicator turns red, the tooltip reads "0 - Sem conexão com a Internet.", and
                // the loop retries after 3 seconds.
                if (!WebServiceUtils.IsConnectionAvailable())
                {
                    SetStatusServicoSefaz(isSuccessful: false,
                        cStatus: 0, xMotivo: "Sem conexão com a Internet.");

                    proximaChecagemStatusServicoSefaz = DateTime.Now.TimeOfDay;

                    LogarFalhaVerificacaoStatusServicoSefaz(MethodBase.GetCurrentMethod(), "");
                    MostrarEsconderImagemStatusSefaz();
                    await TaskDelaySeconds(3).ConfigureAwait(false);
                    return (isSuccessful: true, xMotivo: (string)null);
                }

                // Inside the back-off window the loop only refreshes indicator visibility and
                // wakes every second.
                if (DateTime.Now.TimeOfDay < proximaChecagemStatusServicoSefaz)
                {
                    MostrarEsconderImagemStatusSefaz();
                    await TaskDelaySeconds(1).ConfigureAwait(false);
                    return (isSuccessful: true, xMotivo: (string)null);
                }

                // Shared status is written before the switch, so the tooltip and the timer image
                // reflect every answer, including failures.
                var (isSuccessful, cStatus, xMotivo) = await WebServiceUtils.ChecarStatusServicoSefazAsync();
                SetStatusServicoSefaz(isSuccessful, cStatus, xMotivo);
                MostrarEsconderImagemStatusSefaz();

                switch (cStatus)
                {
                    // -1 and the codes listed below it stop polling. The returned message becomes
                    // a warning toast, the indicator is hidden, and nothing restarts the loop.
                    case -1:
                        LogarFalhaVerificacaoStatusServicoSefaz(MethodBase.GetCurrentMethod(), $"Falha na aplicação: {xMotivo}");
                        return (isSuccessful: false,
                                xMotivo: $"Consulta Status Serviço da Sefaz paralizada.{NewLine()}" +
                                         $"{xMotivo}.");
                    case 252:
                    case 280:
                    case 281:
                    case 282:
                    case 284:
                    case 285:
                    case 286:
                    case 289:
                        LogarFalhaVerificacaoStatusServicoSefaz(MethodBase.GetCurrentMethod(), $"Falha na aplicação: {xMotivo}");
                        return (isSuccessful: false,
                                xMotivo: $"Consulta Status Serviço da Sefaz paralizada.{NewLine()}" +
                                         $"{cStatus}: {xMotivo}.");
                    // 656 is logged as improper use and pushes the next query 10 minutes ahead; a
                    // reply at 14:00 means queries resume from 14:10.
                    case 656:
                        LogarFalhaVerificacaoStatusServicoSefaz(MethodBase.GetCurrentMethod(), "Consumo indevido: " + xMotivo);
                        // aguarda 10 minutos e tentar novamente
                        proximaChecagemStatusServicoSefaz = DateTime.Now.AddMinutes(10).TimeOfDay;
                        return (isSuccessful: true, xMotivo: (string)null);
                    // 999 is logged as uncatalogued and pushes the next query 6 minutes ahead.
                    case 999:
                        LogarFalhaVerificacaoStatusServicoSefaz(MethodBase.GetCurrentMethod(), "Erro não catalogado: " + xMotivo);
                        // aguarda 6 minutos e tentar novamente
                        proximaChecagemStatusServicoSefaz = DateTime.Now.AddMinutes(6).TimeOfDay;
                        return (isSuccessful: true, xMotivo: (string)null);
                    // 0 is logged as a connection failure and retried after 3 seconds.
                    case 0:
                        // aguardar 3 segundos e tentar novamente                
                        proximaChecagemStatusServicoSefaz = DateTime.Now.AddSeconds(3).TimeOfDay;
                        LogarFalhaVerificacaoStatusServicoSefaz(MethodBase.GetCurrentMethod(), $"Falha na conexão: {xMotivo}");
                        return (isSuccessful: true, xMotivo: (string)null);
                    // Any other code, including a normal reply, schedules the next query 3 minutes
                    // ahead without logging.
                    default:
                        // aguarda 3 minutos e tentar novamente                
                        proximaChecagemStatusServicoSefaz = DateTime.Now.AddMinutes(3).TimeOfDay;
                        return (isSuccessful: true, xMotivo: (string)null);
                }
            }, result =>
            {
                // A cancelled run ends the loop silently.
                if (result.IsCanceled)
                {
                    return;
                }

                if (result.IsFaulted)
                {
                    GravarLogTask(result.Exception);
                }

                var (isSuccessful, xMotivo) = result.Result;
                // Only a failure that carries a message stops the loop. Every other outcome,
                // including the skip branches, calls this method again.
                if (!isSuccessful &&
                    !string.IsNullOrEmpty(xMotivo))
                {
                    ShowToastWarning(xMotivo);
                    MostrarEsconderImagemStatusSefaz(false);
                }
                else
                {
                    ChecarStatusServicoSefaz();
                }
            });
        }

        internal static Task TaskDelaySeconds(int seconds)
        {
            return Task.Delay(TimeSpan.FromSeconds(seconds));
        }

        /// <summary>
        /// Writes the shared AppConfig.Nfce status that AtualizarImagemEstadoSefaz and the Sefaz
        /// tooltip read.
        /// </summary>
        internal static void SetStatusServicoSefaz(bool isSuccessful, int cStatus, string xMotivo)
        {
            AppConfig.Nfce.IsOnlineServicoSefaz = isSuccessful;
            AppConfig.Nfce.cStatusServicoSefaz = cStatus;
            AppConfig.Nfce.xMotivoServicoSefaz = xMotivo;
        }

        /// <summary>
        /// Background data-sync cycle. It waits until online, checks the license, looks for data to
        /// receive, sends pending data and repeats every 5 seconds. A cycle ends by returning a
        /// DataSyncResult, which the continuation acts on before calling DataSync again.
        /// </summary>
        internal void DataSync()
        {
            if (AppConfig.Ambiente.IsModoIntervencao)
            {
                // nada a fazer
                return;
            }

            TaskUtils.RunContinueWith(async () =>
            {
                try
                {
                    // Polls once a second until MostrarEstadoRede has set IsOnline; nothing else
                    // in the cycle runs before then.
                    while (!IsOnline())
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1)).ConfigureAwait(false);
                    }

                    // This loop ends only by returning a DataSyncResult, which hands control to
                    // the continuation.
                    while (true)
                    {
                        // License loop, with three outcomes. Licensed with API confirmation
                        // returns an empty result, ending the cycle, and the continuation restarts
                        // it. Licensed without confirmation sets the flag, so the loop exits and
                        // syncing continues in this pass. Not licensed shows any message and
                        // retries after 2 seconds.
                        while (IsModoLivreAndIsLiberacaoSistemaNaoChecado())
                        {
                            var (isLiberadoSistema, isConsultarApi, liberacaoMsg) = SistemaHelper.ChecarLiberacaoSistemaGestor();
                            IsLiberacaoSistemaChecada = isLiberadoSistema;

                            if (IsLiberacaoSistemaChecada && isConsultarApi)
                            {
                                // checagem online confirmada; encerra este ciclo
                                return new DataSyncResult();
                            }
                            else if (!IsLiberacaoSistemaChecada)
                            {
                                if (!string.IsNullOrEmpty(liberacaoMsg))
                                {
                                    MostrarFalhaNaSincronia(liberacaoMsg, "Falha ao checar licença no Sistem Gestor", SistemaLogTipoEnum.RecebimentoDados);
                                }

                                // aguarda 2 segundos
                                await TaskDelaySeconds(2).ConfigureAwait(false);
                            }
                        }

                        // Receiving is considered only while the sale tab or the price-lookup form
                        // is in front, so a data load never starts behind another screen.
                        if (IsPodeReceberDados() &&
                           (IsFormPdvVisible() || IsFormConsultaPreco()))
                        {
                            try
                            {
                                // checar existência de carga agendada
                                var (isReceberDados, agendamentoId) = DataSyncHelper.ContemAgendamentoRecebimentoDadosPendentes();
                                // A pending scheduled load returns at once, skipping the
                                // operator-load check and sending for this pass.
                                if (isReceberDados)
                                {
                                    return new DataSyncResult
                                    {
                                        IsReceberDados = isReceberDados,
                                        AgendamentoId = agendamentoId,
                                    };
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure in one check is reported, and the next check still
                                // runs.
                                MostrarFalhaNaSincronia(ex, "Falha ao checar existência de carga agendada", SistemaLogTipoEnum.RecebimentoDados);
                            }

                            try
                            {
                                // checar carga agendada no Sistema Gestor
                                var (isReceberDados, carga) = DataSyncHelper.ChecarSeContemCargaOperador();
                                // An operator load found in the management system also ends the
                                // pass immediately, carrying the load in Carga.
                                if (isReceberDados)
                                {
                                    return new DataSyncResult
                                    {
                                        IsReceberDados = isReceberDados,
                                        Carga = carga,
                                    };
                                }
                            }
                            catch (Exception ex)
                            {
                                MostrarFalhaNaSincronia(ex, "Falha ao checar existência de carga no Sistema Gestor", SistemaLogTipoEnum.RecebimentoDados);
                            }
                        }

                        // Sending runs on every pass, whatever screen is active, provided
                        // IsPodeEnviarDados holds and there is data to send.
                        try
                        {
                            // enviar carga
                            if (IsPodeEnviarDados() &&
                                DataSyncHelper.ContemDadosParaEnviar())
                            {
                                DataSyncHelper.EnviarDados();
                            }
                        }
                        catch (Exception ex)
                        {
                            MostrarFalhaNaSincronia(ex, "Falha ao enviar carga para o Sistema Gestor", SistemaLogTipoEnum.EnvioDados);
                        }

                        // aguarda 5 segundos
                        await TaskDelaySeconds(5).ConfigureAwait(false);
                    }
                }
                catch (Exception ex)
                {
                    // Unexpected errors end the cycle after a 5-second pause with an empty result,
                    // so the continuation restarts it instead of retrying at once.
                    GravarLogTask(ex);
                    // aguarda 5 segundos
                    await TaskDelaySeconds(5).ConfigureAwait(false);
                    return new DataSyncResult();
                }
            }, result =>
            {
                try
                {
                    if (result.Exception != null)
                    {
                        GravarLogTask(result.Exception);
                    }

                    // Inoperative mode in a free sale state switches the UI and ends the chain;
                    // DataSync is not rescheduled on this path.
                    if (modoLivre() && AppConfig.Ambiente.IsModoInoperante)
                    {
                        AtivarModoInoperante();
                        ShowWarning(MethodBase.GetCurrentMethod(), AppConfig.Ambiente.ModoInoperanteMotivo);
                        return;
                    }

                    var consult = result.Result;

                    try
                    {
                        // Data is received only in a free sale state, with no send or receive
                        // already running and no items waiting in the PDV sale queue.
                        if ((modoLivre() && !IsSincronizandoDados()) &&
                            !PanelPdv.ContemVendeItemQueue() &&
                           (consult.IsReceberDados))
                        {
                            // An operator load takes precedence; otherwise the scheduled load is
                            // fetched by its AgendamentoId.
                            if (consult.Carga != null)
                            {
                                FrmDataSync.ReceberDados(consult.Carga);
                            }
                            else if (consult.AgendamentoId.HasValue)
                            {
                                FrmDataSync.ReceberDados(consult.AgendamentoId.Value);
                            }
                        }
                    }
                    finally
                    {
                        // In finally, so the next cycle starts even when receiving throws.
                        DataSync();
                    }
                }
                catch (Exception ex)
                {
                    // Errors outside the inner try are logged here; only the inner finally
                    // restarts DataSync.
                    GravarLogTask(ex);
                }
            });
        }

        /// <summary>
        /// Static and based on the application's active form, so it is false while another form,
        /// such as a dialog, is in front.
        /// </summary>
        internal static bool IsFormPdvVisible()
        {
            var frmMain = GetActiveForm() as FrmMain;
            return frmMain != null && frmMain.IsActivePanel<PanelPdv>();
        }

        internal static bool IsFormConsultaPreco()
        {
            return GetActiveForm() is FrmConsultaPreco;
        }

        internal static bool IsLoopback()
        {
            return SistemaUtils.IsLoopback();
        }

        internal static bool IsOnline()
        {
            return AppConfig.Ambiente.IsOnline;
        }

        internal static bool IsSincronizandoDados()
        {
            // True while either the receive or the send side reports itself busy.
            return ReceiveData.IsOcupado || SendData.IsOcupado;
        }

        /// <summary>
        /// The license loop in DataSync runs only outside inoperative mode, before a successful
        /// check, and in a free sale state.
        /// </summary>
        private bool IsModoLivreAndIsLiberacaoSistemaNaoChecado()
        {
            return !AppConfig.Ambiente.IsModoInoperante
                && !IsLiberacaoSistemaChecada
                && modoLivre();
        }

        private bool IsPodeReceberDados()
        {
            // Receiving requires online, free sale state, SistemaUtils.IsLoopback() true,
            // ReceiveData allowing it, and no sync in progress.
            return IsOnline()
                && modoLivre()
                && IsLoopback()
                && ReceiveData.PodeReceber
               && !IsSincronizandoDados();
        }

        internal static bool IsPodeEnviarDados()
        {
            // Sending has the same gates as receiving, except that the sale state is not checked.
            return IsOnline() && IsLoopback() && SendData.PordeEnviar
               && !IsSincronizandoDados();
        }

        private bool modoLivre()
        {
            // Free means free according to AcbrEcfExtension.IsEstadoLivre for the current
            // EstadoVenda.
            return AcbrEcfExtension.IsEstadoLivre(EstadoVenda);
        }

        private static bool IsKey(Keys key, in KeyEventArgs e)
        {
            // Plain key only: F3 with Alt or Ctrl held does not count. Shift is not checked.
            return e.KeyCode == key && !e.Alt && !e.Control;
        }

        private static void SetKey(PButton button, in KeyEventArgs e)
        {
            // The key press is suppressed so the shortcut does not also reach the focused control.
            e.SuppressKeyPress = true;
            button.PerformClick();
        }

        /// <summary>
        /// Used by every close path that keeps the application open.
        /// </summary>
        private void Cancel(FormClosingEventArgs e)
        {
            e.Cancel = true;
            this.SendTab(); // garantir a saída do campo desta tela
        }

        private string GetMensagemPerguntaSairSistema(in FormClosingEventArgs e)
        {
            // Builds the exit question from the assembly's friendly name.
            return $"Deseja sair do {AssemblyUtils.GetFriendlyName(GetType().Assembly)}?";
        }

        internal static void LogarMensagemOperador(string mensagem)
        {
            LogHelper.GravarLogOperadorTask(mensagem);
        }

        internal static void AtualizarImagemEstadoSefaz(PictureBox pictureBox)
        {
            // Skipped while hidden. Green when AppConfig.Nfce.IsOnlineServicoSefaz is true, red
            // otherwise.
            if (pictureBox.Visible)
            {
                pictureBox.Image = AppConfig.Nfce.IsOnlineServicoSefaz
                    ? Properties.Resources.ImgRecGreenCircle
                    : Properties.Resources.ImgRecRedCircle;
            }
        }

        internal static string LabelNoOperationOrVendedor(string rotulo, string nome)
        {
            // Produces "rotulo: nome" with the name passed through StringUtils.StrMax with 120;
            // for example ("Oper", "Intervenção") gives "Oper: Intervenção".
            return $"{rotulo}: {StringUtils.StrMax(nome, 120)}";
        }

        private void SetEstadoVenda(EstadoVenda value)
        {
            Global.EstadoVenda = value;
            // Tab visibility is recomputed on every sale-state change.
            AtualizarVisibilidadesDasTabs();
        }

        /// <summary>
        /// Indica se pode ativar a aba ze delivery.
        /// </summary>
        /// <returns></returns>
        internal bool IsPodeAtivarAbaZeDelivery()
        {
            // A tab that is hidden, disabled or never created cannot be activated. Beyond that,
            // the sale must be free, no operation mode may be set, and the integration must be
            // allowed to query orders.
            if (btnZeDelivery == null ||
               !btnZeDelivery.Visible ||
               !btnZeDelivery.Enabled)
            {
                return false;
            }

            return Global.EstadoVenda.IsEstadoLivre()
                && !Global.ModoOperacaoTipo.HasValue
                && AppConfig.ZeDelivery.IsPodeConsultarPedidos;
        }

        /// <summary>
        /// Indica se pode ativar a aba vip commerce.
        /// </summary>
        /// <returns></returns>
        internal bool IsPodeAtivarAbaVipCommerce()
        {
            // Same rules as the other delivery tab, using this provider's own configuration flag.
            if (btnVipCommerce == null ||
               !btnVipCommerce.Visible ||
               !btnVipCommerce.Enabled)
            {
                return false;
            }

            return Global.EstadoVenda.IsEstadoLivre()
                && !Global.ModoOperacaoTipo.HasValue
                && AppConfig.VipCommerce.IsPodeConsultarPedidos;
        }

        /// <summary>
        /// Obter margem X em relação a TabControl
        /// </summary>       
        public int GetMargemX()
        {
            // Horizontal toast offset: tab panel X plus its left margin plus the form's left
            // padding. With the designer layout this is 10 + 10 + 0 = 20.
            return pnlTabControl.Bounds.X
                                     + pnlTabControl.Margin.Left
                                     + Padding.Left;
        }

        /// <summary>
        /// Obter margem Y em relação a TabControl
        /// </summary>       
        public int GetMargemY()
        {
            // Vertical offset adds the bottom margin and padding to the panel's Y. With the
            // designer layout this is 36 + 10 + 0 = 46.
            return pnlTabControl.Bounds.Y
                               + pnlTabControl.Margin.Bottom
                               + Padding.Bottom;
        }

        internal void ShowToastError(string msg, int duration)
        {
            // All toasts are anchored at the tab-area offsets. Only the error toast takes a
            // caller-chosen duration; the others show for 5000 ms.
            Toast.ShowError(this, msg, duration, GetMargemX(), GetMargemY());
        }

        internal void ShowToastWarning(string msg)
        {
            Toast.ShowWarning(this, msg, duration: 5000, GetMargemX(), GetMargemY());
        }

        internal void ShowToastInfo(string msg)
        {
            Toast.ShowInfo(this, msg, duration: 5000, GetMargemX(), GetMargemY());
        }

        internal void ShowToastSucess(string msg)
        {
            Toast.ShowSucess(this, msg, duration: 5000, GetMargemX(), GetMargemY());
        }

        /// <summary>
        /// Half-transparent black overlay, kept for reuse and rebuilt by GetFrmFundo when missing
        /// or disposed.
        /// </summary>
        private FrmFundo frmFundo;

        /// <summary>
        /// Returns the cached overlay, or creates a new one when it is null or already disposed.
        /// </summary>
        internal FrmFundo GetFrmFundo()
        {
            if (frmFundo?.IsDisposed ?? true)
            {
                // Size is captured at creation; a later resize of the main form does not resize an
                // existing overlay.
                var frmWidth = Width;
                var frmHeight = Height;

                frmFundo = new FrmFundo
                {
                    ShowInTaskbar = false,
                    Opacity = 0.5,
                    FormBorderStyle = FormBorderStyle.None,
                    BackColor = Color.Black,
                    Size = new Size(frmWidth, frmHeight),
                };

                // When the overlay is activated, FrmFundo_Activated brings its ParentForm to the
                // front.
                frmFundo.Activated += FrmFundo_Activated;
            }

            return frmFundo;
        }

        /// <summary>
        /// Errors while bringing the parent forward are swallowed; the existing comment marks this
        /// as deliberate.
        /// </summary>
        internal static void FrmFundo_Activated(object sender, EventArgs e)
        {
            try
            {
                ((FrmFundo)sender).ParentForm?.BringToFront();
            }
            catch
            {
                // nada a fazer
            }
        }

        /// <summary>
        /// Each Abandonar* variant passes the click of the tab it came from, so after abandoning,
        /// the user lands back on that tab.
        /// </summary>
        internal void AbandonarPreVenda(VendaVO venda)
        {
            AbandonarVenda(venda, btnPreVenda.PerformClick);
        }

        internal void AbandonarAtendimentoGourmet(VendaVO venda)
        {
            AbandonarVenda(venda, btnAtendimentoGourmet.PerformClick);
        }

        internal void AbandornarAbastecimento(VendaVO venda)
        {
            AbandonarVenda(venda, btnAbastecimento.PerformClick);
        }

        /// <summary>
        /// Picks the return tab from the sale's provider. Other providers throw
        /// NotSupportedException, which is raised before AbandonarVenda's try and so reaches the
        /// caller.
        /// </summary>
        internal void AbandornarVendaDelivery(VendaVO venda)
        {
            var provider = venda.GetProvider();
            switch (provider)
            {
                case Veltatec.Api.eCommerce.Client.Enums.TipoProvider.ZeDelivery:
                    AbandonarVenda(venda, btnZeDelivery.PerformClick);
                    break;
                case Veltatec.Api.eCommerce.Client.Enums.TipoProvider.VipCommerce:
                    AbandonarVenda(venda, btnVipCommerce.PerformClick);
                    break;
                default:
                    throw new NotSupportedException($"Proverdor {provider} não implementado.");
            }
        }

        /// <summary>
        /// Cancels the sale in a background task with drawing suspended, then runs the return
        /// action. Any failure is shown and skips the return action.
        /// </summary>
        private void AbandonarVenda(VendaVO venda,
                                    Action onAposAbandonarVenda)
        {
            try
            {
                try
                {
                    // Drawing stays suspended while the task runs and is resumed in finally even
                    // when it throws.
                    this.SuspendDrawing();

                    RunTask("Abandonando venda", delegate
                    {
                        // Inside the cancel callback, the payment queue is cleared before the
                        // business-layer abandon.
                        VendaHelper.CancelarVenda(venda, () =>
                        {
                            PanelMenuPagamento.LimparPagamentoArgsQueue();
                            VendaBusiness.AbandonarVenda(venda);
                        });
                    });
                }
                finally
                {
                    this.ResumeDrawing(true);
                }

                // Reached only when cancelling succeeded.
                onAposAbandonarVenda?.Invoke();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// First-show sequence. Full screen is applied before isLoaded is set, because
        /// ChecarAplicarTelaCheia checks that flag. The network and Sefaz loops start next, and
        /// finally the starting tab is opened.
        /// </summary>
        private void FrmMain_Shown(object sender, EventArgs e)
        {
            try
            {
                ChecarAplicarTelaCheia();

                // Update forces a paint before the slower steps that follow.
                Update();
                MostrarRegistradoraDescricao();

                isLoaded = true;

                ChecarServico();
                ChecarStatusServicoSefaz();

                // With an operation mode the Gourmet tab opens, or nothing opens if its button is
                // hidden; otherwise the sale tab opens.
                if (Global.ModoOperacaoTipo.HasValue)
                {
                    AtivarAbaAtendimentoGourmet();
                }
                else
                {
                    AtivarAbaPdv();
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Receives keys before child controls because KeyPreview is true. F1 and Alt+C are handled
        /// first, then tab shortcuts, then forwarding to the active panel.
        /// </summary>
        private void FrmMain_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.F1)
                {
                    e.SuppressKeyPress = true;
                    FrmAjuda.MostrarAjuda(this);
                    return;
                }

                if (e.KeyCode == Keys.C && e.Alt)
                {
                    e.SuppressKeyPress = true;
                    SistemaUtils.ShowCalculadora();
                    return;
                }

                var activePanel = GetActivePanel();
                // Note precedence: && binds tighter than ||, so a running WorkerHelper locks
                // access whatever panel is active.
                var isPanelPdvTouchPesquisaProdutoVisible = activePanel is PanelPdv activePanelPdv
                   && activePanelPdv.IsPanelPesquisaProdutoTouchLoaded
                   || WorkerHelper.IsRunning;
                var contemClienteSelecionado = activePanel is PanelContasReceber activePanelContasReceber && activePanelContasReceber.ContemClienteSelecionado;
                var isOpenGourmet = activePanel is PanelAtendimentoMesa activePanelAtendimentoMesa && activePanelAtendimentoMesa.IsEmOperacao;
                var isPesquisanto = activePanel is PanelZeDelivery activePanelZeDelivery && activePanelZeDelivery.IsPesquisando;

                var isPanelPdv = activePanel is PanelPdv;
                var isPanelMenuAdm = activePanel is PanelMenuAdm;
                var isPanelPreVenda = activePanel is PanelPreVenda;
                var isPanelAbastecimento = activePanel is PanelAbastecimento;
                var isPanelAtendimentoGourmet = activePanel is PanelAtendimentoMesa;
                var isPanelContasReceber = activePanel is PanelContasReceber;
                var isPanelMenuPagamento = activePanel is PanelMenuPagamento;

                // While locked, the tab shortcuts F3, F5, A, G, Z, V and R are ignored. F8 and
                // F2/Escape check their own subsets of these flags.
                var isLockedKeyAccess = isPanelPdvTouchPesquisaProdutoVisible
                    || contemClienteSelecionado
                    || isOpenGourmet
                    || isPesquisanto;

                // The first matching branch wins. A key that matches no shortcut, or is blocked,
                // falls through to the active panel's DoKeyDown; for example, F3 on the menu panel
                // is forwarded to PanelMenuAdm.DoKeyDown.
                if (IsVisible(btnMenuAdm) &&
                    !isPanelMenuAdm &&
                    !isLockedKeyAccess &&
                    IsKey(Keys.F3, e))
                {
                    // Tag reset so F3 always opens the default menu item, even if an earlier call
                    // set another one.
                    btnMenuAdm.Tag = MenuAdmItemEnum.AdmTef;
                    SetKey(btnMenuAdm, e);
                }
                else if (IsVisible(btnPreVenda) &&
                        !isPanelPreVenda &&
                        !isLockedKeyAccess &&
                        IsKey(Keys.F5, e))
                {
                    SetKey(btnPreVenda, e);
                }
                else if (IsVisible(btnAbastecimento) &&
                        !isPanelAbastecimento &&
                        !isLockedKeyAccess &&
                        IsKey(Keys.A, e))
                {
                    SetKey(btnAbastecimento, e);
                }
                else if (IsVisible(btnAtendimentoGourmet) &&
                        !isPanelAtendimentoGourmet &&
                        !isPanelContasReceber &&
                        !isLockedKeyAccess &&
                        IsKey(Keys.G, e))
                {
                    SetKey(btnAtendimentoGourmet, e);
                }
                else if (IsVisible(btnZeDelivery) &&
                        !isPanelAtendimentoGourmet &&
                        !isPanelContasReceber &&
                        !isLockedKeyAccess &&
                        IsKey(Keys.Z, e))
                {
                    SetKey(btnZeDelivery, e);
                }
                else if (IsVisible(btnVipCommerce) &&
                         !isPanelAtendimentoGourmet &&
                         !isPanelContasReceber &&
                         !isLockedKeyAccess &&
                         IsKey(Keys.V, e))
                {
                    SetKey(btnVipCommerce, e);
                }
                else if (IsVisible(btnContasReceber) &&
                        !isPanelContasReceber &&
                        !isPanelAtendimentoGourmet &&
                        !isLockedKeyAccess &&
                        IsKey(Keys.R, e))
                {
                    SetKey(btnContasReceber, e);
                }
                else if (IsVisible(btnPagamento) &&
                        !isPanelMenuPagamento &&
                        !isPanelPdv &&
                        !isPanelPdvTouchPesquisaProdutoVisible &&
                        IsKey(Keys.F8, e))
                {
                    SetKey(btnPagamento, e);
                }
                else if (IsVisible(btnPdv) &&
                        !isPanelPdv &&
                        !contemClienteSelecionado &&
                        !isOpenGourmet &&
                        ((IsKey(Keys.Escape, e) && !isPanelMenuPagamento) ||
                         (IsKey(Keys.F2, e))))
                {
                    SetKey(btnPdv, e);
                }
                else if (activePanel is PanelPdv panelPdv)
                {
                    panelPdv.DoKeyDown(e);
                }
                else if (activePanel is PanelMenuAdm panelMenuAdm)
                {
                    panelMenuAdm.DoKeyDown(e);
                }
                else if (activePanel is PanelMenuPagamento panelMenuPagamento)
                {
                    panelMenuPagamento.DoKeyDown(e);
                }
                else if (activePanel is PanelPreVenda panelPreVenda)
                {
                    panelPreVenda.DoKeyDown(e);
                }
                else if (activePanel is PanelAbastecimento panelAbastecimento)
                {
                    panelAbastecimento.DoKeyDown(e);
                }
                else if (activePanel is PanelContasReceber panelContasReceber)
                {
                    panelContasReceber.DoKeyDown(e);
                }
                else if (activePanel is PanelAtendimentoMesa panelAtendimentoMesa)
                {
                    panelAtendimentoMesa.DoKeyDown(e);
                }
                else if (activePanel is PanelZeDelivery panelZeDelivery)
                {
                    panelZeDelivery.DoKeyDown(e);
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Wired to pnlTabControl.MouseMove and pnlMain.MouseDown. With the left button down in
        /// Normal state, it releases mouse capture and sends a message to the form's own handle
        /// through SafeNativeMethods.
        /// </summary>
        private void PnlTabControl_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Left && WindowState == FormWindowState.Normal)
                {
                    SafeNativeMethods.ReleaseCapture();
                    SafeNativeMethods.SendMessage(Handle, 0xA1, 0x2, 0);
                }
            }
            catch (Exception ex)
            {
                GravarLogTask(ex);
            }
        }

        /// <summary>
        /// Returns null when the content panel is missing or empty; callers such as IsActivePanel
        /// fall back to the sale panel.
        /// </summary>
        private Control GetActivePanel()
        {
            if (TabContentPanel == null || TabContentPanel.Controls.Count == 0)
            {
                return null;
            }

            return TabContentPanel.Controls[0];
        }

        /// <summary>
        /// Loads the panel of the selected tab. Cancellation is silent, InvalidOperationException
        /// is shown as a warning, and any other error as an error.
        /// </summary>
        private void TabControl_TabIndexChange(object sender, TabItemChangeEventArgs e)
        {
            try
            {
                // sender is tested against the panel types, so it is the panel of the tab being
                // selected.
                var selectedControl = (Control)sender;

                var activePanel = GetActivePanel();
                // When GetActivePanel still returns the payment panel, its pending payments are
                // abandoned before the newly selected panel loads.
                if (activePanel is PanelMenuPagamento panelMenuPagamento)
                {
                    panelMenuPagamento.AbandonarPagamentos();
                }

                if (selectedControl is PanelPdv panelPdv)
                {
                    panelPdv.CarregarPanelPdv();
                }
                else if (selectedControl is PanelMenuPagamento panelMenuPagamentoAux)
                {
                    panelMenuPagamentoAux.CarregarPanelPagamento(e);
                }
                else if (selectedControl is PanelPreVenda panelPreVenda)
                {
                    panelPreVenda.CarregarPanelPreVenda();
                }
                else if (selectedControl is PanelAbastecimento panelAbastecimento)
                {
                    panelAbastecimento.CarregarPanelAbastecimento();
                }
                else if (selectedControl is PanelContasReceber panelContasReceber)
                {
                    panelContasReceber.CarregarPanelContasReceber();
                }
                else if (selectedControl is PanelAtendimentoMesa panelAtendimentoMesa)
                {
                    panelAtendimentoMesa.CarregarPanelAtendimento();
                }
                else if (selectedControl is PanelMenuAdm panelMenuAdm)
                {
                    // The menu opens on the item stored in btnMenuAdm.Tag.
                    CarregarMenuAdm(panelMenuAdm);
                }
            }
            catch (OperationCanceledException)
            {
                // nada a fazer
            }
            catch (InvalidOperationException iex)
            {
                ShowWarning(iex);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Runs when a tab becomes active. It clears the receivables and Gourmet panels when
        /// another tab is chosen, then refreshes the panel being activated.
        /// </summary>
        private void TabControl_ActiveTab(object sender, EventArgs e)
        {
            try
            {
                var selectedControl = (Control)sender;

                // This runs on every activation other than the panel's own, so receivables fields
                // never survive a tab switch.
                if (IsVisible(btnContasReceber) &&
                   !(selectedControl is PanelContasReceber))
                {
                    PanelContasReceber.LimparCampos();
                }

                if (IsVisible(btnAtendimentoGourmet) &&
                   !(selectedControl is PanelAtendimentoMesa))
                {
                    PanelAtendimentoGourmet.LimparAmbiente();
                }

                // At most one refresh runs per activation; the chain stops at the panel being
                // activated.
                if (IsVisible(btnZeDelivery) &&
                    selectedControl is PanelZeDelivery panelZeDelivery)
                {
                    panelZeDelivery.ConsultarPedidosPedidosAoEntrar();
                }
                else if (IsVisible(btnVipCommerce) &&
                    selectedControl is PanelVipCommerce panelVipCommerce)
                {
                    panelVipCommerce.ConsultarPedidosPedidosAoEntrar();
                }
                else if (IsVisible(btnPreVenda) &&
                        selectedControl is PanelPreVenda panelPreVenda)
                {
                    panelPreVenda.AtualizarDataGrid();
                }
                else if (IsVisible(btnAbastecimento) &&
                        selectedControl is PanelAbastecimento panelAbastecimento)
                {
                    panelAbastecimento.AtualizarAbastecimentos();
                }
                else if (IsVisible(btnPagamento) &&
                        selectedControl is PanelMenuPagamento panelMenuPagamento)
                {
                    panelMenuPagamento.SetFocus();
                    panelMenuPagamento.CarregarPanelPagamentoCompleted();
                }
                else if (IsVisible(btnAtendimentoGourmet) &&
                        selectedControl is PanelAtendimentoMesa panelAtendimentoGourmet)
                {
                    // Gourmet mode chooses between the order screen, the self-service screen and a
                    // plain grid refresh.
                    if (Global.IsModoGourmetPedido)
                    {
                        panelAtendimentoGourmet.AbrirTelaDePedido();
                    }
                    else if (Global.IsModoGourmetAtendimentoExpress)
                    {
                        panelAtendimentoGourmet.AbrirTelaDeAutoAtendimento();
                    }
                    else
                    {
                        panelAtendimentoGourmet.AtualizarDataGrid();
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // nada a fazer
            }
            catch (InvalidOperationException iex)
            {
                ShowWarning(iex);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Decides in order: block while a worker runs; close silently after the register is
        /// closed; confirm in intervention modes; warn about a sale in progress; otherwise ask for
        /// the exit type.
        /// </summary>
        private void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Closing is refused outright while a background worker is running.
                if (WorkerHelper.IsRunning)
                {
                    Cancel(e);
                    return;
                }

                // After the register is closed the form closes without prompts, and the flag is
                // reset for any later close.
                if (IsFecharAposEncerramentoRegistradora)
                {
                    LogarMensagemOperador($"Encerrou o sistema (Encerramento da Registradora: {AppConfig.Ambiente.RegistradoraId} - {AppConfig.Ambiente.Registradora.DefaultText})");
                    IsFecharAposEncerramentoRegistradora = false;
                    return;
                }

                if (AppConfig.Ambiente.IsModoInoperante || AppConfig.Ambiente.IsModoIntervencao)
                {
                    var result = PMessageBox.Show(GetMensagemPerguntaSairSistema(e), "Atenção", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result != DialogResult.Yes)
                    {
                        Cancel(e);
                    }
                    return;
                }

                // With a sale or payment in progress, confirming closes the application without
                // asking for the exit type.
                if (EstadoVenda.IsEstadoVendaOuPagamento())
                {
                    var result = PMessageBox.Show($"Atenção, venda em andamento.{NewLine(2)}"
                                + GetMensagemPerguntaSairSistema(e),
                                "Atenção", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                    if (result != DialogResult.Yes)
                    {
                        Cancel(e);
                        return;
                    }

                    LogarMensagemOperador($"Encerrou o sistema (Estado Venda: {EstadoVenda.Description()})");

                    return;
                }

                // The exit-type dialog returns false when dismissed, which keeps the application
                // open.
                if (!FrmSistemaSelecionaTipoSaida.SelecionaTipoSaida(out var tipo))
                {
                    Cancel(e);
                    return;
                }

                // Locking loops until authentication succeeds, as vendor or operator depending on
                // who is logged in, and then keeps the application open.
                if (tipo == SistemaSaidaTipoEnum.BloquearAmbiente)
                {
                    LogarMensagemOperador("Efetuou bloqueio do ambeiente");
                    var captcha = true;
                    while (captcha)
                    {
                        if (IsVendedorLogado)
                        {
                            captcha = !FrmAutenticaPessoa.AutenticarVendedor(this, AppConfig.Ambiente.Vendedor.Id, "Ambiente Bloqueado");
                        }
                        else
                        {
                            captcha = !FrmAutenticaPessoa.AutenticarOperadorLogado(this, "Ambiente Bloqueado");
                        }
                    }

                    Cancel(e);
                    return;
                }

                // Log-off hides the operator label and asks for a new login. On success the labels
                // are refreshed and closing is cancelled.
                if (tipo == SistemaSaidaTipoEnum.EfetuarLogOff)
                {
                    lblOperador.Visible = false;
                    LogarMensagemOperador("Efetuou log off no sistema");
                    bool result;
                    if (IsVendedorLogado)
                    {
                        result = FrmAutenticaPessoa.AutenticarOperadorVendedor(this, "Login");
                    }
                    else
                    {
                        result = FrmAutenticaPessoa.AutenticarOperador(this, "Login");
                    }
                    if (result)
                    {
                        MostrarOperadorNome();
                        MostrarRegistradoraDescricao();
                        Cancel(e);
                        return;
                    }
                }

                // A failed log-off login reaches this line, and the application closes.
                LogarMensagemOperador("Encerrou o sistema");
            }
            catch
            {
                // Any error during these steps lets the form close.
                e.Cancel = false;
            }
        }

        private void Timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                // One timestamp feeds both labels, so date and time always agree.
                var dataHora = DateTime.Now;
                lblData.PostCallback(label => label.Text = dataHora.FormatDate());
                lblHora.PostCallback(label => label.Text = dataHora.FormatTime("HH\\:mm\\:ss"));
                // The Sefaz image is refreshed every tick from the shared status, while visible.
                imgEstadoSefaz.PostCallback(pictureBox => AtualizarImagemEstadoSefaz(pictureBox));
            }
            catch (Exception ex)
            {
                GravarLogTask(ex);
            }
        }

        /// <summary>
        /// Shows "Intervenção" in intervention or inoperative mode, "Inválida" without a valid
        /// operator, and otherwise the register's own text, on the sale panel.
        /// </summary>
        private void MostrarRegistradoraDescricao()
        {
            string registradora;

            if (AppConfig.Ambiente.IsModoIntervencao ||
               AppConfig.Ambiente.IsModoInoperante)
            {
                registradora = "Intervenção";
            }
            else if (!AppConfig.Ambiente.IsOperadorValido)
            {
                registradora = "Inválida";
            }
            else
            {
                registradora = AppConfig.Ambiente.Registradora.DefaultText;
            }

            // Uses the panelPdv field directly; InitComponent has already created it when adding
            // the sale tab.
            panelPdv.MostrarRegistradoraNaTela(registradora);
        }

        internal void MostrarOperadorNome()
        {
            MostrarOperadorNome(default);
        }

        /// <summary>
        /// Label rules: intervention modes show "Oper: Intervenção". Otherwise a vendor different
        /// from the logged-in person is shown as "Vend", for example operator A with vendor B gives
        /// "Vend: B". Without a vendor, the logged-in person is shown as "Vend" or "Oper".
        /// </summary>
        internal void MostrarOperadorNome(VendedorVO vendedor)
        {
            lblOperador.PostCallback(label => label.Visible = true);
            lblOperador.PostCallback(label =>
            {
                if (AppConfig.Ambiente.IsModoIntervencao ||
                    AppConfig.Ambiente.IsModoInoperante)
                {
                    label.Text = LabelNoOperationOrVendedor("Oper", "Intervenção");
                }
                else
                {
                    var operador = IsVendedorLogado
                        ? AppConfig.Ambiente.Vendedor.DefaultText
                        : AppConfig.Ambiente.Operador.DefaultText;

                    if (!string.IsNullOrEmpty(vendedor?.DefaultText) && vendedor.DefaultText != operador)
                    {
                        label.Text = LabelNoOperationOrVendedor("Vend", vendedor.DefaultText);
                    }
                    else
                    {
                        label.Text = LabelNoOperationOrVendedor(IsVendedorLogado ? "Vend" : "Oper",
                            operador);
                    }
                }
            });
        }

        /// <summary>
        /// Besides updating the footer, sets the shared AppConfig.Ambiente.IsOnline flag that
        /// DataSync and the send and receive gates read.
        /// </summary>
        public void MostrarEstadoRede(SistemaEstadoRedeEnum estado)
        {
            try
            {
                Image img = null;
                string text = string.Empty;
                switch (estado)
                {
                    case SistemaEstadoRedeEnum.Conectando:
                        AppConfig.Ambiente.IsOnline = false;
                        img = Properties.Resources.ImgLoaderRede;
                        text = "Conectando...";
                        break;
                    case SistemaEstadoRedeEnum.OnLine:
                        AppConfig.Ambiente.IsOnline = true;
                        img = Properties.Resources.ImgPCOn;
                        text = "On-Line";
                        break;
                    case SistemaEstadoRedeEnum.OffLine:
                        AppConfig.Ambiente.IsOnline = false;
                        img = Properties.Resources.ImgPCOff;
                        text = "Off-Line";
                        break;
                }

                // A state not handled above changes neither the UI nor IsOnline.
                if (img == null)
                {
                    return;
                }

                lblEstadoRede.PostCallback(control => control.Text = text.ToUpper());
                imgEstadoRede.PostCallback(control => control.Image = img);
            }
            catch (Exception ex)
            {
                GravarLogTask(ex);
            }
        }

        internal void MostrarFalhaNaSincronia(string msgErro, string msgFalha, SistemaLogTipoEnum tipo)
        {
            // Wraps the message in an Exception so both overloads log the same way.
            MostrarFalhaNaSincronia(new Exception(msgErro), msgFalha, tipo);
        }

        /// <summary>
        /// Always logs. A toast appears only in a free sale state with the sale tab of the main
        /// form in front, and focus then returns to the sale panel.
        /// </summary>
        internal void MostrarFalhaNaSincronia(Exception ex, string msgFalha, SistemaLogTipoEnum tipo)
        {
            GravarLogTask(ex, msgFalha, tipo);

            // se a sincronia de dados falhar mensagem será
            // mostrada somente se o caixa estiver livre
            if (!EstadoVenda.IsEstadoLivre())
            {
                return;
            }

            try
            {
                // mensagem será mostrada somente se a tela pdv estiver ativa
                if (!(GetActiveForm() is FrmMain frmMain) ||
                    !(frmMain.GetActivePanel() is PanelPdv panelPdv))
                {
                    return;
                }

                // 3 seconds converted to 3000 ms for the toast duration.
                var intervalo = Convert.ToInt32(TimeSpan.FromSeconds(3).TotalMilliseconds);
                ShowToastError("Falha na sincronia de dados.", intervalo);
                panelPdv.SetFocus();
                return;
            }
            catch (Exception exx)
            {
                GravarLogTask(exx);
            }
        }

        internal static Form GetActiveForm()
        {
            // Form.ActiveForm is null when the application is not focused; the first open form is
            // used instead, or null when none are open.
            var activeForm = ActiveForm;
            if (activeForm != null)
            {
                return activeForm;
            }

            if (Application.OpenForms.Count == 0)
            {
                return null;
            }

            return Application.OpenForms[0];
        }

        private void ConfigurarVisibilidadeDasTabs()
        {
            PreferencesHelper.ConfigurarVisibilidadeDasTabs();
        }

        private void MostraEsconderBotao(Button button, bool b)
        {
            // Buttons of tabs never added are null and are skipped.
            if (button == null) return;
            button.InvokeIfRequired(control => control.Visible = b);
        }

        private void EsconderBotao(Button button)
        {
            MostraEsconderBotao(button, false);
        }

        /// <summary>
        /// Hides the seven feature and payment buttons; the sale and menu tabs remain reachable.
        /// </summary>
        internal void AtivarModoInoperante()
        {
            ConfigurarVisibilidadeDasTabs();
            MostrarMensagemModoInoperante();
            EsconderBotao(btnAbastecimento);
            EsconderBotao(btnContasReceber);
            EsconderBotao(btnPreVenda);
            EsconderBotao(btnAtendimentoGourmet);
            EsconderBotao(btnZeDelivery);
            EsconderBotao(btnVipCommerce);
            EsconderBotao(btnPagamento);
        }

        private void MostrarMensagemModoInoperante()
        {
            PanelPdv panelPdv;
            // Uses the active sale panel if shown, otherwise the lazily created one.
            if (!IsActivePanel(out panelPdv))
            {
                panelPdv = PanelPdv;
            }

            panelPdv.MostrarMensagemModoInoperante();
        }

        internal void DesativarModoInoperante()
        {
            // Re-enables data entry on the sale panel, then restores tab visibility from
            // configuration.
            PanelPdv.AtivarEntradaDeDados();
            AtualizarVisibilidadesDasTabs();
        }

        /// <summary>
        /// Applies preferences, then shows or hides each button from configuration. btnPdv is
        /// hidden first and shown again by MostrarTabVenda only after the other buttons.
        /// </summary>
        internal void AtualizarVisibilidadesDasTabs()
        {
            ConfigurarVisibilidadeDasTabs();
            MostraEsconderBotao(btnPdv, false);
            MostraEsconderBotao(btnAbastecimento, MostrarTabAbastecimento());
            MostraEsconderBotao(btnContasReceber, MostrarTabContasReceber());
            MostraEsconderBotao(btnPreVenda, MostrarTabPreVenda());
            MostraEsconderBotao(btnAtendimentoGourmet, MostrarTabAtendimentoGourmet());
            MostraEsconderBotao(btnZeDelivery, MostrarTabZeDelivery());
            MostraEsconderBotao(btnVipCommerce, MostrarTabVipCommerce());
            MostraEsconderBotao(btnPdv, MostrarTabVenda());
            MostraEsconderBotao(btnMenuAdm, MostrarTabMenuAdm());
            MostraEsconderBotao(btnPagamento, MostrarTabPagamento());

            // Posted so the tab strip repaints after the visibility changes.
            tabControl.PostCallback(control => control.Update());
        }

        internal static bool MostrarTabAbastecimento()
        {
            return AppConfig.Main.IsMostrarTabAbastecimento;
        }

        internal static bool MostrarTabContasReceber()
        {
            return AppConfig.Main.IsMostrarTabRecebimento;
        }

        internal static bool MostrarTabPreVenda()
        {
            return AppConfig.Main.IsMostrarTabPreVenda;
        }

        internal static bool MostrarTabAtendimentoGourmet()
        {
            return AppConfig.Main.IsMostrarTabAtendimentoGourmet;
        }

        internal static bool MostrarTabZeDelivery()
        {
            return AppConfig.Main.IsMostrarTabZeDelivery;
        }

        internal static bool MostrarTabVipCommerce()
        {
            return AppConfig.Main.IsMostrarTabVipCommerce;
        }

        /// <summary>
        /// The sale tab shows with no operation mode, or in GourmetMapa mode; any other mode hides
        /// it.
        /// </summary>
        internal static bool MostrarTabVenda()
        {
            if (!Global.ModoOperacaoTipo.HasValue)
            {
                return true;
            }

            return Global.ModoOperacaoTipo == SistemaModoOperacaoTipoEnum.GourmetMapa;
        }

        internal static bool MostrarTabMenuAdm()
        {
            return AppConfig.Main.IsMostrarTabMenuAdm;
        }

        internal static bool MostrarTabPagamento()
        {
            return AppConfig.Main.IsMostrarTabPagamento;
        }

        internal bool IsVisible(Button button)
        {
            // Null-safe: a tab never added counts as not visible.
            return button?.Visible ?? false;
        }

        internal void AtivarAbaPdv(bool isChecarEstado = true)
        {
            // Set before the click so any handler triggered by the click sees it.
            PanelPdv.IsChecarEstado = isChecarEstado;
            btnPdv.PerformClick();
        }

        internal void AtivarAbaPagamento()
        {
            if (IsVisible(btnPagamento))
            {
                btnPagamento.PerformClick();
            }
        }

        /// <summary>
        /// When the Gourmet button is hidden, nothing happens, including loading the comanda.
        /// </summary>
        internal void AtivarAbaAtendimentoGourmet(ComandaVO comanda = default)
        {
            if (IsVisible(btnAtendimentoGourmet))
            {
                btnAtendimentoGourmet.PerformClick();
                PanelAtendimentoGourmet.CarregarPanelAtendimentoOperacao(comanda);
            }
        }

        internal void AtivarAbaAdm()
        {
            if (IsVisible(btnMenuAdm))
            {
                btnMenuAdm.PerformClick();
            }
        }

        internal void AtivarAbaAdmRecargaCelular()
        {
            if (IsVisible(btnMenuAdm))
            {
                // Tag set before the click so the menu opens on recharge; CarregarMenuAdm honours
                // it only when AppConfig.Ambiente.ContemAbertura is true.
                btnMenuAdm.Tag = MenuAdmItemEnum.RecargaCelular;
                btnMenuAdm.PerformClick();
            }
        }

        /// <summary>
        /// Clicks directly without the IsVisible gate the other activators use;
        /// IsPodeAtivarAbaZeDelivery holds the visibility and state checks.
        /// </summary>
        internal void AtivarAbaZeDelivery()
        {
            btnZeDelivery.PerformClick();
        }

        internal void AtivarAbaVipCommerce()
        {
            btnVipCommerce.PerformClick();
        }

        internal bool IsActivePanel<T>()
        {
            return IsActivePanel<T>(out _);
        }

        /// <summary>
        /// Typed wrapper over the Type overload; controlOut is default unless the active panel's
        /// type matches T exactly.
        /// </summary>
        internal bool IsActivePanel<T>(out T controlOut)
        {
            controlOut = default;

            var isActivePanel = IsActivePanel(typeof(T), out var control);
            if (isActivePanel)
            {
                controlOut = (T)(object)control;
            }

            return isActivePanel;
        }

        internal bool IsActivePanel(Control control)
        {
            // Compares types, not instances: any control of the active panel's type matches.
            if (control == null) return false;

            return IsActivePanel(control.GetType(), out _);
        }

        internal bool IsActivePanel(Type type, out Control controlOut)
        {
            controlOut = null;

            if (type == null)
            {
                return false;
            }

            // With no active panel, the sale panel is assumed to be the one shown.
            var activeControl = GetActivePanel() ?? panelPdv;
            // Exact type equality, so a subclass of the requested type does not match.
            var isActivePanel = activeControl.GetType() == type;
            controlOut = isActivePanel ? activeControl : null;

            return isActivePanel;
        }

        internal bool IsActivePanelPdv()
        {
            return IsActivePanel(panelPdv);
        }

        internal bool IsActivePanelMenuAdm()
        {
            return IsActivePanel(panelMenuAdm);
        }

        private PanelPdv GetPanelPdv()
        {
            // Each Get* method creates its panel once and returns the same instance afterwards.
            return panelPdv ?? (panelPdv = new PanelPdv());
        }

        private PanelMenuAdm GetPanelMenuAdm()
        {
            return panelMenuAdm ?? (panelMenuAdm = new PanelMenuAdm());
        }

        private PanelMenuPagamento GetPanelMenuPagamento()
        {
            return panelMenuPagamento ?? (panelMenuPagamento = new PanelMenuPagamento());
        }

        private PanelPreVenda GetPanelPreVenda()
        {
            return panelPreVenda ?? (panelPreVenda = new PanelPreVenda());
        }

        private PanelAbastecimento GetPanelAbastecimento()
        {
            return panelAbastecimento ?? (panelAbastecimento = new PanelAbastecimento());
        }

        private PanelContasReceber GetPanelContasReceber()
        {
            return panelContasReceber ?? (panelContasReceber = new PanelContasReceber());
        }

        private PanelAtendimentoMesa GetPanelAtendimentoGourmet()
        {
            return panelAtendimentoGourmet ?? (panelAtendimentoGourmet = new PanelAtendimentoMesa());
        }

        private PanelZeDelivery GetPanelZeDelivery()
        {
            return panelZeDelivery ?? (panelZeDelivery = new PanelZeDelivery());
        }

        private PanelVipCommerce GetPanelVipCommerce()
        {
            return panelVipCommerce ?? (panelVipCommerce = new PanelVipCommerce());
        }

        /// <summary>
        /// Opens the admin menu on the item stored in the button tag, then always resets the tag to
        /// AdmTef.
        /// </summary>
        private void CarregarMenuAdm(PanelMenuAdm pnlMenuAdm)
        {
            try
            {
                var menuItemAdmPadrao = (MenuAdmItemEnum?)btnMenuAdm.Tag;
                // Cellular recharge is honoured only when an opening exists; otherwise the menu
                // opens on its default item.
                if (menuItemAdmPadrao == MenuAdmItemEnum.RecargaCelular
                                    && !AppConfig.Ambiente.ContemAbertura)
                {
                    menuItemAdmPadrao = default;
                }

                pnlMenuAdm.CarregarMenuAdm(menuItemAdmPadrao);
            }
            finally
            {
                // In finally, so the next opening uses AdmTef even if loading throws.
                btnMenuAdm.Tag = MenuAdmItemEnum.AdmTef;
            }
        }

        private static string NewLine(int total = 1)
        {
            return StringUtils.NewLine(total);
        }

        internal void ConfirmarPreVenda(AtendimentoTempVW preVenda)
        {
            // The sale tab is opened without its state check before the sale panel takes over the
            // pre-sale.
            AtivarAbaPdv(false);
            PanelPdv.ConfirmarAtendimentoOuPreVenda(preVenda);
        }

        internal void CancelarPreVenda(AtendimentoTempVW preVenda)
        {
            AtivarAbaPdv(false);
            PanelPdv.CancelarAtendimentoOuPreVenda(preVenda);
        }

        internal void ConfirmarAtendimentoGourmet(AtendimentoTempVW atendimento)
        {
            AtivarAbaPdv(false);
            PanelPdv.ConfirmarAtendimentoOuPreVenda(atendimento);
        }

        internal void CancelarAtendimentoGourmet(AtendimentoTempVW atendimento)
        {
            AtivarAbaPdv(false);
            PanelPdv.CancelarAtendimentoOuPreVenda(atendimento);
        }

        internal void EfetuarVendaAbastecimentos(IList<AbastecimentoTempVO> abastecimentos)
        {
            AtivarAbaPdv(false);
            PanelPdv.EfetuarVendaAbastecimentos(abastecimentos);
        }

        internal void GerarVendaDelivery(PelnoDex.PDV.Domain.Entities.Operacao.ZeDelivery.PedidoAceitoVO pedidoAceito)
        {
            AtivarAbaPdv(false);
            PanelPdv.GerarVendaDelivery(pedidoAceito);
        }

        internal void AplicarTabelasPrecos(VendaVO venda, IList<TabelaPrecoVO> tabelasPrecos, out bool isAplicouPrecoTabela)
        {
            // Pure pass-through to the sale panel; the out flag reports whether a table price was
            // applied.
            PanelPdv.AplicarTabelasPrecos(venda, tabelasPrecos, out isAplicouPrecoTabela);
        }

        /// <summary>
        /// Logs, then shows the message on the UI thread.
        /// </summary>
        internal void ShowError(Exception ex)
        {
            GravarLogTask(ex);
            this.InvokeIfRequired(form => PdvControlUtils.ShowError(form, ex.Message));
        }

        internal void ShowWarning(MethodBase metodo, string msg)
        {
            GravarLogTask(metodo, msg, SistemaLogTipoEnum.Aplicacao);
            this.InvokeIfRequired(form => ControlUtils.ShowWarning(form, msg));
        }

        internal void ShowWarning(string msg)
        {
            // GetCurrentMethod here is ShowWarning itself, so the log records this method's name
            // rather than the caller's.
            GravarLogTask(MethodBase.GetCurrentMethod(), msg, SistemaLogTipoEnum.Aplicacao);
            this.InvokeIfRequired(form => ControlUtils.ShowWarning(form, msg));
        }

        internal void ShowWarning(Exception ex)
        {
            GravarLogTask(ex);
            this.InvokeIfRequired(form => ControlUtils.ShowWarning(form, ex.Message));
        }

        private void GravarLogTask(Exception ex, SistemaLogTipoEnum tipoLog = SistemaLogTipoEnum.Aplicacao)
        {
            LogHelper.GravarLogTask(ex, tipoLog);
        }

        private void GravarLogTask(MethodBase metodo, string msg, SistemaLogTipoEnum tipoLog = SistemaLogTipoEnum.Aplicacao)
        {
            // Only the method's name is passed to the log.
            LogHelper.GravarLogTask(metodo.Name, msg, tipoLog);
        }

        private void GravarLogTask(Exception ex, string msg, SistemaLogTipoEnum tipoLog = SistemaLogTipoEnum.Aplicacao)
        {
            LogHelper.GravarLogTask(ex, msg, tipoLog);
        }

        private void LogarFalhaVerificacaoStatusServicoSefaz(MethodBase method, string msg)
        {
            GravarLogTask(method, msg, SistemaLogTipoEnum.WebServiceSefaz);
        }

        private void RunTask(string msg, Action action)
        {
            // Runs the action through BackgroundWorkerHelper with this form as owner and the
            // message shown while it runs.
            BackgroundWorkerHelper.RunTask(this, msg, action, 0.01);
        }

        private static void MostrarToolTipText(object sender, string text)
        {
            ToolTipHelper.Show((Control)sender, text, null, true, null);
        }

        private void LblEstadoSefaz_MouseEnter(object sender, EventArgs e)
        {
            // Tooltip shows "cStatus - xMotivo" from the shared status, for example "0 - Sem
            // conexão com a Internet." after a lost connection.
            MostrarToolTipText(sender, $"{AppConfig.Nfce.cStatusServicoSefaz} - {AppConfig.Nfce.xMotivoServicoSefaz}");
        }

        #endregion
        #region Windows Form Designer

        /// <summary>
        /// Disposes the designer container, which owns timer1.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. pnlMain is a three-row table (header bar, tab area that fills the
        /// space, footer), and the footer holds date, time, an info table and the version. The
        /// method also wires the close, show, key, mouse and timer handlers and sets KeyPreview so
        /// FrmMain_KeyDown sees keys first.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmMain));
            pnlRodape = new TableLayoutPanel();
            lblHora = new Label();
            lblData = new Label();
            pnlInfo = new TableLayoutPanel();
            lblOperador = new Label();
            imgEstadoSefaz = new PictureBox();
            lblEstadoSefaz = new Label();
            imgEstadoRede = new PictureBox();
            lblEstadoRede = new Label();
            lblVersao = new Label();
            pnlMain = new TableLayoutPanel();
            headerBar = new UcHeaderBar();
            pnlTabControl = new Panel();
            tabControl = new UcTabControl();
            timer1 = new System.Windows.Forms.Timer(components);
            pnlRodape.SuspendLayout();
            pnlInfo.SuspendLayout();
            ((ISupportInitialize)imgEstadoSefaz).BeginInit();
            ((ISupportInitialize)imgEstadoRede).BeginInit();
            pnlMain.SuspendLayout();
            pnlTabControl.SuspendLayout();
            SuspendLayout();
            // 
            // pnlRodape
            // 
            pnlRodape.AutoSize = true;
            pnlRodape.ColumnCount = 6;
            pnlRodape.ColumnStyles.Add(new ColumnStyle());
            pnlRodape.ColumnStyles.Add(new ColumnStyle());
            pnlRodape.ColumnStyles.Add(new ColumnStyle());
            pnlRodape.ColumnStyles.Add(new ColumnStyle());
            pnlRodape.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlRodape.ColumnStyles.Add(new ColumnStyle());
            pnlRodape.Controls.Add(lblHora, 1, 0);
            pnlRodape.Controls.Add(lblData, 0, 0);
            pnlRodape.Controls.Add(pnlInfo, 3, 0);
            pnlRodape.Controls.Add(lblVersao, 5, 0);
            pnlRodape.Dock = DockStyle.Bottom;
            pnlRodape.Location = new Point(10, 741);
            pnlRodape.Margin = new Padding(10, 0, 10, 0);
            pnlRodape.Name = "pnlRodape";
            pnlRodape.RowCount = 1;
            pnlRodape.RowStyles.Add(new RowStyle());
            pnlRodape.Size = new Size(1004, 27);
            pnlRodape.TabIndex = 2;
            // 
            // lblHora
            // 
            lblHora.AutoSize = true;
            lblHora.Dock = DockStyle.Left;
            lblHora.Location = new Point(68, 1);
            lblHora.Margin = new Padding(1, 1, 5, 1);
            lblHora.Name = "lblHora";
            lblHora.Size = new Size(49, 25);
            lblHora.TabIndex = 1;
            lblHora.Text = "00:00:00";
            lblHora.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblData
            // 
            lblData.AutoSize = true;
            lblData.Dock = DockStyle.Left;
            lblData.Location = new Point(1, 1);
            lblData.Margin = new Padding(1);
            lblData.Name = "lblData";
            lblData.Size = new Size(65, 25);
            lblData.TabIndex = 0;
            lblData.Text = "00/00/0000";
            lblData.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // pnlInfo
            // 
            pnlInfo.AutoSize = true;
            pnlInfo.ColumnCount = 6;
            pnlInfo.ColumnStyles.Add(new ColumnStyle());
            pnlInfo.ColumnStyles.Add(new ColumnStyle());
            pnlInfo.ColumnStyles.Add(new ColumnStyle());
            pnlInfo.ColumnStyles.Add(new ColumnStyle());
            pnlInfo.ColumnStyles.Add(new ColumnStyle());
            pnlInfo.ColumnStyles.Add(new ColumnStyle());
            pnlInfo.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            pnlInfo.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            pnlInfo.Controls.Add(lblOperador, 0, 0);
            pnlInfo.Controls.Add(imgEstadoSefaz, 3, 0);
            pnlInfo.Controls.Add(lblEstadoSefaz, 4, 0);
            pnlInfo.Controls.Add(imgEstadoRede, 1, 0);
            pnlInfo.Controls.Add(lblEstadoRede, 2, 0);
            pnlInfo.Dock = DockStyle.Left;
            pnlInfo.Location = new Point(122, 0);
            pnlInfo.Margin = new Padding(0);
            pnlInfo.Name = "pnlInfo";
            pnlInfo.RowCount = 1;
            pnlInfo.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlInfo.Size = new Size(177, 27);
            pnlInfo.TabIndex = 2;
            // 
            // lblOperador
            // 
            lblOperador.AutoSize = true;
            lblOperador.Dock = DockStyle.Left;
            lblOperador.Location = new Point(1, 1);
            lblOperador.Margin = new Padding(1);
            lblOperador.Name = "lblOperador";
            lblOperador.Padding = new Padding(0, 0, 5, 0);
            lblOperador.Size = new Size(56, 25);
            lblOperador.TabIndex = 0;
            lblOperador.Text = "Operador";
            lblOperador.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // imgEstadoSefaz
            // 
            imgEstadoSefaz.Dock = DockStyle.Left;
            imgEstadoSefaz.Image = Properties.Resources.ImgRecGreenCircle;
            imgEstadoSefaz.Location = new Point(118, 0);
            imgEstadoSefaz.Margin = new Padding(0);
            imgEstadoSefaz.Name = "imgEstadoSefaz";
            imgEstadoSefaz.Size = new Size(16, 27);
            imgEstadoSefaz.SizeMode = PictureBoxSizeMode.Zoom;
            imgEstadoSefaz.TabIndex = 13;
            imgEstadoSefaz.TabStop = false;
            imgEstadoSefaz.Visible = false;
            imgEstadoSefaz.MouseEnter += LblEstadoSefaz_MouseEnter;
            // 
            // lblEstadoSefaz
            // 
            lblEstadoSefaz.AutoSize = true;
            lblEstadoSefaz.Dock = DockStyle.Left;
            lblEstadoSefaz.Location = new Point(135, 1);
            lblEstadoSefaz.Margin = new Padding(1);
            lblEstadoSefaz.Name = "lblEstadoSefaz";
            lblEstadoSefaz.Size = new Size(41, 25);
            lblEstadoSefaz.TabIndex = 2;
            lblEstadoSefaz.Text = "SEFAZ";
            lblEstadoSefaz.TextAlign = ContentAlignment.MiddleCenter;
            lblEstadoSefaz.Visible = false;
            lblEstadoSefaz.MouseEnter += LblEstadoSefaz_MouseEnter;
            // 
            // imgEstadoRede
            // 
            imgEstadoRede.Dock = DockStyle.Left;
            imgEstadoRede.Image = Properties.Resources.ImgPC;
            imgEstadoRede.Location = new Point(58, 0);
            imgEstadoRede.Margin = new Padding(0);
            imgEstadoRede.Name = "imgEstadoRede";
            imgEstadoRede.Size = new Size(16, 27);
            imgEstadoRede.SizeMode = PictureBoxSizeMode.Zoom;
            imgEstadoRede.TabIndex = 12;
            imgEstadoRede.TabStop = false;
            // 
            // lblEstadoRede
            // 
            lblEstadoRede.AutoSize = true;
            lblEstadoRede.Dock = DockStyle.Left;
            lblEstadoRede.Location = new Point(75, 1);
            lblEstadoRede.Margin = new Padding(1);
            lblEstadoRede.Name = "lblEstadoRede";
            lblEstadoRede.Padding = new Padding(0, 0, 5, 0);
            lblEstadoRede.Size = new Size(42, 25);
            lblEstadoRede.TabIndex = 1;
            lblEstadoRede.Text = "REDE";
            lblEstadoRede.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblVersao
            // 
            lblVersao.AutoSize = true;
            lblVersao.Dock = DockStyle.Right;
            lblVersao.Location = new Point(960, 1);
            lblVersao.Margin = new Padding(1);
            lblVersao.Name = "lblVersao";
            lblVersao.Padding = new Padding(3, 0, 0, 0);
            lblVersao.Size = new Size(43, 25);
            lblVersao.TabIndex = 8;
            lblVersao.Text = "Versão";
            lblVersao.TextAlign = ContentAlignment.MiddleRight;
            // 
            // pnlMain
            // 
            pnlMain.ColumnCount = 1;
            pnlMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            pnlMain.Controls.Add(headerBar, 0, 0);
            pnlMain.Controls.Add(pnlRodape, 0, 2);
            pnlMain.Controls.Add(pnlTabControl, 0, 1);
            pnlMain.Dock = DockStyle.Fill;
            pnlMain.Location = new Point(0, 0);
            pnlMain.Margin = new Padding(0);
            pnlMain.Name = "pnlMain";
            pnlMain.RowCount = 3;
            pnlMain.RowStyles.Add(new RowStyle());
            pnlMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlMain.RowStyles.Add(new RowStyle());
            pnlMain.Size = new Size(1024, 768);
            pnlMain.TabIndex = 2;
            pnlMain.Tag = "1";
            pnlMain.MouseDown += PnlTabControl_MouseMove;
            // 
            // headerBar
            // 
            headerBar.BackColor = Color.Black;
            headerBar.CloseBox = true;
            headerBar.Dock = DockStyle.Top;
            headerBar.Location = new Point(0, 0);
            headerBar.Margin = new Padding(0);
            headerBar.MaximizeBox = true;
            headerBar.MinimizeBox = true;
            headerBar.MoveParentForm = true;
            headerBar.Name = "headerBar";
            headerBar.Size = new Size(1024, 26);
            headerBar.TabIndex = 0;
            headerBar.TabStop = false;
            headerBar.Tag = "1";
            headerBar.Title = "VELTATEC PDV";
            headerBar.Visible = false;
            // 
            // pnlTabControl
            // 
            pnlTabControl.BackColor = Color.White;
            pnlTabControl.Controls.Add(tabControl);
            pnlTabControl.Dock = DockStyle.Fill;
            pnlTabControl.Location = new Point(10, 36);
            pnlTabControl.Margin = new Padding(10);
            pnlTabControl.Name = "pnlTabControl";
            pnlTabControl.Size = new Size(1004, 695);
            pnlTabControl.TabIndex = 1;
            pnlTabControl.MouseMove += PnlTabControl_MouseMove;
            // 
            // tabControl
            // 
            tabControl.BorderWidth = 2;
            tabControl.Dock = DockStyle.Fill;
            tabControl.HeaderBarBackColor = Color.Transparent;
            tabControl.HeaderColor = Color.DimGray;
            tabControl.HeaderFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            tabControl.HeaderForeColor = Color.Black;
            tabControl.HeaderHeight = 41;
            tabControl.HeaderPadding = new Padding(10, 0, 10, 0);
            tabControl.Location = new Point(0, 0);
            tabControl.Margin = new Padding(0);
            tabControl.Name = "tabControl";
            tabControl.Size = new Size(1004, 695);
            tabControl.TabIndex = 0;
            // 
            // timer1
            // 
            timer1.Enabled = true;
            timer1.Tick += Timer1_Tick;
            // 
            // FrmMain
            // 
            ClientSize = new Size(1024, 768);
            Controls.Add(pnlMain);
            FormBorderStyle = FormBorderStyle.None;
            Icon = (Icon)resources.GetObject("$this.Icon");
            KeyPreview = true;
            Margin = new Padding(2);
            Name = "FrmMain";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "VELTATEC-PDV";
            FormClosing += FrmMain_FormClosing;
            Shown += FrmMain_Shown;
            KeyDown += FrmMain_KeyDown;
            pnlRodape.ResumeLayout(false);
            pnlRodape.PerformLayout();
            pnlInfo.ResumeLayout(false);
            pnlInfo.PerformLayout();
            ((ISupportInitialize)imgEstadoSefaz).EndInit();
            ((ISupportInitialize)imgEstadoRede).EndInit();
            pnlMain.ResumeLayout(false);
            pnlMain.PerformLayout();
            pnlTabControl.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Outcome of one DataSync cycle; an instance left at its defaults means there is nothing
        /// to receive.
        /// </summary>
        private sealed class DataSyncResult
        {
            /// <summary>
            /// Id of a pending scheduled load; used only when Carga is null.
            /// </summary>
            public double? AgendamentoId { get; set; }

            /// <summary>
            /// Operator load found in the management system; takes precedence over AgendamentoId.
            /// </summary>
            public OperadorCarga Carga { get; set; }

            /// <summary>
            /// The continuation receives data only when this is true.
            /// </summary>
            public bool IsReceberDados { get; set; }
        }

        /// <summary>
        /// Overlay form returned by GetFrmFundo.
        /// </summary>
        internal class FrmFundo : Form
        {
            /// <summary>
            /// FrmFundo_Activated brings this form to the front when the overlay is activated; if
            /// it is null, nothing happens.
            /// </summary>
            public Form ParentForm { get; set; }
        }
    }
}
