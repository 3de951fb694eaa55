/*
 * Shows the table-service screen of the point of sale, with two lists, Comandas and Delivery. From
 * the list the user opens one comanda or delivery into a shared PanelAtendimentoMesaOperacao and
 * then runs actions on it: send or cancel orders, pay, close, cancel, print, transfer, lock,
 * change comanda and identify the customer. The content area holds one child at a time, either the
 * list (pnlComandas) or the operation panel, and IsEmOperacao reads which one is shown to decide
 * what keys, buttons and the refresh timer do. List data is loaded in a background task and
 * applied in a continuation that sums the page total and, on the Comandas tab, starts a second
 * task that loads customer photos through a locked queue. The last tab used is saved in form
 * preferences and read back when the panel is loaded again.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Args;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using Veltatec.Win.UI.Helpers;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Business.Cadastros.Atendimento;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Operacoes.Atendimento;
using PelnoDex.PDV.Business.Operacoes.ECF;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Constants;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Forms.Consultas.Cliente;
using PelnoDex.PDV.Forms.Consultas.Venda;
using PelnoDex.PDV.Forms.Pagamento;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Forms.Venda;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Gui.Panels.GridPanel;
using PelnoDex.PDV.Gui.UserControls.GridRow;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
using PelnoDex.PDV.Sistema;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using static Veltatec.Win.UI.Properties.Resources;
using static Veltatec.Win.UI.Theme.VeltatecColorThemeEnviroment;
using PdvResources = PelnoDex.PDV.Properties.Resources;

namespace PelnoDex.PDV.Panels.Venda
{
    /// <summary>
    /// Modo Gourmet: Layout do Módulo Comanda.
    /// </summary>
    public class PanelAtendimentoMesa : PanelGenerico
    {
        /// <summary>
        /// Which list the panel shows. It chooses the button set, the data source
        /// (GetComandaDataSource or GetDeliveryDataSource), the status images and the label of the
        /// payment button. It is saved as a string under ULTIMA_ABA_ABERTA_SECTION.
        /// </summary>
        private enum AbaSelecionada
        {
            Comanda,
            Delivery
        }

        /// <summary>
        /// Preference key that SetAbaAberta writes and CarregarPanelAtendimento reads, so the tab
        /// chosen last is restored the next time the panel is loaded.
        /// </summary>
        private const string ULTIMA_ABA_ABERTA_SECTION = "UltimaAbaAberta";

        /// <summary>
        /// Starts as Comanda until CarregarPanelAtendimento reads the saved value. After that it
        /// changes only through SetAbaAberta, which also saves it, so the field and the stored
        /// preference stay equal.
        /// </summary>
        AbaSelecionada abaSelecionada = AbaSelecionada.Comanda;
        /// <summary>
        /// Created on first use by GetPanelAtendimentoOperacao and then reused. Read it through
        /// PanelOperacao so that it is never null.
        /// </summary>
        PanelAtendimentoMesaOperacao panelAtendimentoMesaOperacao = null;
        /// <summary>
        /// Created in InitComponent and reused by GetPanelAtendimentoMesaAcoes. The button Click
        /// handlers are wired once on this one instance.
        /// </summary>
        PanelAtendimentoMesaAcoes panelAtendimentoMesaAcoes = null;
        /// <summary>
        /// Grid rows whose customer photo is still to be loaded. MakeComandaDataSource fills it
        /// inside a background task and CarregarImagemConsumidorTask drains it in another task, so
        /// every access takes gridItemAtendimentoMapaQueueLock. It stays null until
        /// GetGridItemAtendimentoMapaQueue creates it.
        /// </summary>
        Queue<UcGridItemAtendimentoMapa> gridItemAtendimentoMapaQueue = null;
        /// <summary>
        /// Guards both the lazy creation of the queue and every Enqueue, Dequeue, Count and Clear
        /// on it. Monitor locks are re-entrant, so a caller that already holds this lock may also
        /// call GetGridItemAtendimentoMapaQueue.
        /// </summary>
        private readonly object gridItemAtendimentoMapaQueueLock = new object();
        /// <summary>
        /// Built in code rather than by the designer. It shows the sum of Valor over the rows of
        /// the current page only, not over all pages.
        /// </summary>
        private Label lblValorTotal;
        /// <summary>
        /// Paging offset passed to the comanda query. It comes from the grid's navigation event and
        /// is set back to 0 on a new search and in CarregarPanelAtendimento, so a fresh search
        /// always starts on page one.
        /// </summary>
        private int _skip;

        #region Designer Fields

        /// <summary>
        /// Owns timerAtualizaDataGrid, because the timer is created with this container, and
        /// Dispose releases it.
        /// </summary>
        private IContainer components = null;
        private TableLayoutPanel pnlLayout;
        private TableLayoutPanel pnlBotoes;
        private Button btnAtualizar;
        private Panel pnlContent;
        private TableLayoutPanel pnlComandas;
        private TableLayoutPanel pnlComandasPesquisa;
        private PTriggerBox txtComandasPesquisa;
        private Button btnAcoes;
        private Button btnVoltar;
        private UcGridPanelAtendimentoMapaPagination pnlGridComandas;
        private CheckBox chkSomenteComandaOcupada;
        private TableLayoutPanel pnlComandasPesquisaTop;
        private CheckBox chkSomenteComanda;
        private CheckBox chkSomenteLocalizacao;
        private Button btnEnviarPedido;
        private Button btnCancelarPedido;
        private Label lblAbaComanda;
        private Label lblAbaDelivery;
        private Button btnNovoDelivery;
        private CheckBox chkSomenteSaiuEntrega;
        /// <summary>
        /// Its interval is not set by the designer. HabilitarTimerAtualizaDataGrid sets it from
        /// configuration and enables the timer only for a positive setting.
        /// </summary>
        private Timer timerAtualizaDataGrid;

        #endregion Designer Fields

        #region Properties

        /// <summary>
        /// True while the content area shows the operation panel instead of the list. Keyboard
        /// shortcuts, SetFocus, the timer, LimparAmbiente and BtnAtualizar_Click all branch on it.
        /// </summary>
        [Browsable(false)]
        internal bool IsEmOperacao => GetIsEmOperacao();

        /// <summary>
        /// Read at the time of use, so after SetAbaAberta has run the new tab is seen at once.
        /// </summary>
        [Browsable(false)]
        internal bool IsAbaComanda => abaSelecionada == AbaSelecionada.Comanda;

        [Browsable(false)]
        internal bool IsAbaDelivery => abaSelecionada == AbaSelecionada.Delivery;

        /// <summary>
        /// In this mode the list and the refresh button are disabled, and EfetuarPedido returns to
        /// the admin tab instead of refreshing the grid.
        /// </summary>
        [Browsable(false)]
        private bool IsModoGourmetPedido => Global.IsModoGourmetPedido;

        /// <summary>
        /// Same role as IsModoGourmetPedido for the express self-service flow: list disabled, and
        /// AtendimentoExpress returns to the admin tab.
        /// </summary>
        [Browsable(false)]
        private bool IsModoGourmetAtendimentoExpress => Global.IsModoGourmetAtendimentoExpress;

        /// <summary>
        /// Together with the operation state it decides whether Encerrar and Cancelar are shown and
        /// enabled on the Comandas tab.
        /// </summary>
        [Browsable(false)]
        private bool ContemAbertura => AppConfig.Ambiente.ContemAbertura;

        /// <summary>
        /// Calls ComandaBusiness on every read, so the visibility of the Comanda and Localização
        /// filters follows the current data each time MostrarCheckBoxesPesquisa runs.
        /// </summary>
        [Browsable(false)]
        private bool ContemLocalizacaoComanda => ComandaBusiness.ContemLocalizacaoComanda();

        /// <summary>
        /// Lazily creates and returns the one operation panel that this list shares for every
        /// comanda opened.
        /// </summary>
        [Browsable(false)]
        private PanelAtendimentoMesaOperacao PanelOperacao => GetPanelAtendimentoOperacao();

        /// <summary>
        /// The action buttons below all forward to this panel, so reading any of them creates the
        /// panel if it does not exist yet.
        /// </summary>
        [Browsable(false)]
        private PanelAtendimentoMesaAcoes PanelAcoes => GetPanelAtendimentoMesaAcoes();

        #region Botões Ações

        [Browsable(false)]
        private Button BtnEncerrar => PanelAcoes.BtnEncerrar;

        [Browsable(false)]
        private Button BtnCancelar => PanelAcoes.BtnCancelar;

        [Browsable(false)]
        private Button BtnConsumidor => PanelAcoes.BtnConsumidor;

        [Browsable(false)]
        private Button BtnEfetuarPedido => PanelAcoes.BtnEfetuarPedido;

        [Browsable(false)]
        private Button BtnEfetuarPedidoPesoRapido => PanelAcoes.BtnEfetuarPedidoPesoRapido;

        [Browsable(false)]
        private Button BtnAutoAtendimento => PanelAcoes.BtnAutoAtendimento;

        [Browsable(false)]
        private Button BtnEfetuarPagamento => PanelAcoes.BtnEfetuarPagamento;

        [Browsable(false)]
        private Button BtnImprimirAtendimento => PanelAcoes.BtnImprimir;

        [Browsable(false)]
        private Button BtnImprimirControleEntrega => PanelAcoes.BtnImprimirControleEntrega;

        [Browsable(false)]
        private Button BtnBloquearComanda => PanelAcoes.BtnBloquearComanda;

        [Browsable(false)]
        private Button BtnAlterarComanda => PanelAcoes.BtnAlterarComanda;

        [Browsable(false)]
        private Button BtnEfetuarTransferencia => PanelAcoes.BtnEfetuarTransferencia;

        [Browsable(false)]
        private Button BtnInformarLocalizacao => PanelAcoes.BtnInformarLocalizacao;

        [Browsable(false)]
        private Button BtnConsultar => PanelAcoes.BtnConsultar;

        [Browsable(false)]
        private Button BtnInformarCompradorDescricao => PanelAcoes.BtnInformarCompradorDescricao;

        [Browsable(false)]
        private Button BtnInformarObservacao => PanelAcoes.BtnInformarObservacao;

        #endregion Botões Ações

        /// <summary>
        /// Read from AppConfig on every access. It is passed into MakeIdentificaConsumidor so that
        /// the identification records which operator made it.
        /// </summary>
        [Browsable(false)]
        private double OperadorId => AppConfig.Ambiente.Operador.Id;

        /// <summary>
        /// Vendor of the logged-in operator, also sent with each consumer identification.
        /// </summary>
        [Browsable(false)]
        private double VendedorId => AppConfig.Ambiente.Operador.Vendedor.Id;

        /// <summary>
        /// Id of the default consumer customer. MakeIdentificaConsumidor turns it into a null
        /// ClienteId, so the default consumer is never stored as a real customer.
        /// </summary>
        [Browsable(false)]
        private double ClienteConsumidorId => AppConfig.Ambiente.ClienteConsumidorId;

        #endregion Properties

        /// <summary>
        /// InitializeComponent must run first, because InitComponent reads and changes the
        /// designer-created controls.
        /// </summary>
        public PanelAtendimentoMesa()
        {
            InitializeComponent();
            InitComponent();
        }

        /// <summary>
        /// Runtime setup that the designer does not do: images, fonts and colours, the total label,
        /// grid paging, the handlers of the action panel buttons, the hiding of controls that
        /// depend on tab or mode, and the start of the refresh timer.
        /// </summary>
        private void InitComponent()
        {
            #region btnVoltar
            btnVoltar.SetImage(ImgBtnVoltar);
            #endregion btnVoltar
            #region btnAtualizar
            btnAtualizar.SetImage(ImgBtnAtualizar);
            #endregion btnAtualizar
            #region btnAcoes
            btnAcoes.SetImage(ImgBtnMenu);
            #endregion btnAcoes
            #region btnEnviarPedido
            btnEnviarPedido.SetImage(ImgBtnConfirmar);
            #endregion btnEnviarPedido
            #region btnEnviarPedido
            btnCancelarPedido.SetImage(ImgBtnCancelar);
            #endregion btnEnviarPedido
            #region btnNovoDelivery
            btnNovoDelivery.SetImage(ImgBtnDeliveryMoto);
            #endregion btnNovoDelivery
            #region pnlComandasPesquisaDireita
            pnlComandas.BackColor = Color.White;
            pnlComandasPesquisa.BackColor = Color.Gainsboro;
            txtComandasPesquisa.TriggerImage = ImgBtnPesquisar;
            // Only the size changes, to 14.25 points. The font family of the designer stays.
            txtComandasPesquisa.Font = new Font(txtComandasPesquisa.Font.Name, 14.25F, FontStyle.Regular);
            //---
            lblAbaComanda.Font = new Font(lblAbaComanda.Font, FontStyle.Bold);
            // The tab labels store "True" or "False" in Tag to mark the active tab. MudarEstadoAba
            // rewrites these values whenever a tab is clicked.
            lblAbaComanda.Tag = true.ToString();
            lblAbaDelivery.Font = new Font(lblAbaDelivery.Font, FontStyle.Bold);
            lblAbaDelivery.Tag = false.ToString();
            //---
            lblValorTotal = new Label();
            lblValorTotal.Margin = new Padding(0);
            lblValorTotal.SetContrastLargeFontSize(FontStyle.Bold);
            lblValorTotal.ForeColor = Tema.FontFeaturedColor;
            lblValorTotal.BackColor = Tema.SecondaryColor;
            lblValorTotal.Text = FormaterUtils.FormatCurrency(0, 2);
            lblValorTotal.Dock = DockStyle.Right;
            lblValorTotal.AutoSize = true;
            lblValorTotal.TextAlign = ContentAlignment.BottomRight;
            lblValorTotal.MinimumSize = new Size(200, 0);
            // Placed in the grid panel's right-hand area, next to the paging buttons of the grid.
            pnlGridComandas.AddControl(lblValorTotal, ControlPosition.Right);
            //---
            pnlGridComandas.BackColor = Color.WhiteSmoke;
            // Paging through the grid sets _skip and reloads the current tab.
            pnlGridComandas.GridViewNavigate += PnlGridComandas_GridRowPanelNavigate;
            pnlGridComandas.GridViewResize += PnlGridComandas_GridViewResize;
            pnlGridComandas.SetButonSize(55, 45);
            // Rows per page come from configuration, with a default of 110 when the setting is
            // zero or negative (see GetQuantidadeComandasGrid).
            pnlGridComandas.PageWidth = GetQuantidadeComandasGrid();
            #endregion pnlComandasPesquisaDireita
            #region pnlComandasAcoes
            // Creating the action panel here means the property reads below all reach this one
            // instance. BtnAcoes_Click later shows the same panel, so the wired buttons are the
            // ones the user sees.
            panelAtendimentoMesaAcoes = new PanelAtendimentoMesaAcoes();
            BtnEncerrar.Click += BtnEncerrar_Click;
            BtnCancelar.Click += BtnCancelar_Click;
            BtnConsumidor.Click += BtnConsumidor_Click;
            BtnEfetuarPedido.Click += BtnEfetuarPedido_Click;
            BtnEfetuarPedidoPesoRapido.Click += BtnEfetuarPedidoPesoRapido_Click;
            BtnAutoAtendimento.Click += BtnAutoAtendimento_Click;
            BtnEfetuarPagamento.Click += BtnEfetuarPagamento_Click;
            BtnImprimirAtendimento.Click += BtnImprimirAtendimento_Click;
            BtnImprimirControleEntrega.Click += BtnImprimirControleEntrega_Click;
            BtnBloquearComanda.Click += BtnBloquearComanda_Click;
            BtnAlterarComanda.Click += BtnAlterarComanda_Click;
            BtnEfetuarTransferencia.Click += BtnEfetuarTransferencia_Click;
            BtnInformarLocalizacao.Click += BtnInformarLocalizacao_Click;
            BtnConsultar.Click += BtnConsultar_Click;
            //---
            btnEnviarPedido.Click += BtnEnviarPedido_Click;
            btnCancelarPedido.Click += BtnCancelarPedido_Click;
            //---
            BtnInformarCompradorDescricao.Click += BtnInformarCompradorDescricao_Click;
            BtnInformarObservacao.Click += BtnInformarObservacao_Click;
            //---
            btnNovoDelivery.Click += BtnNovoDelivery_Click;
            #endregion pnlComandasAcoes
            //---
            btnEnviarPedido.Visible = false;
            btnCancelarPedido.Visible = false;
            btnVoltar.Visible = false;
            btnNovoDelivery.Visible = false;
            chkSomenteComandaOcupada.Visible = false;
            chkSomenteComanda.Visible = false;
            chkSomenteLocalizacao.Visible = false;
            chkSomenteSaiuEntrega.Visible = false;
            //---
            HabilitarTimerAtualizaDataGrid();
        }

        /// <summary>
        /// The filter checkboxes depend on ContemLocalizacaoComanda, so they are evaluated again on
        /// load after base.OnLoad has run.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            MostrarCheckBoxesPesquisa();
        }

        private void PanelAtendimentoMesa_Load(object sender, EventArgs e)
        {
            // A configuration flag can hide the page total. When the label is hidden,
            // MostrarValorTotal still updates its text.
            lblValorTotal.Visible = !AppConfig.Restaurante.IsNaoMostrarValorTotalNoGridComandas;
        }

        /// <summary>
        /// Entry point for the host screen. It restores the saved tab. In the two gourmet modes the
        /// list and the refresh button are disabled, because only the order or express flow is
        /// used. Otherwise paging is reset and the order actions are hidden. No data is fetched
        /// here; AtualizarDataGrid does that.
        /// </summary>
        internal void CarregarPanelAtendimento()
        {
            abaSelecionada = AppConfig.FormPreferences.ReadValue(this, ULTIMA_ABA_ABERTA_SECTION, AbaSelecionada.Comanda);
            //---
            if (IsModoGourmetPedido || IsModoGourmetAtendimentoExpress)
            {
                DesabilitarControle(pnlComandas);
                DesabilitarControle(btnAtualizar);
            }
            else
            {
                _skip = 0;
                pnlGridComandas.ClearItems();
                pnlGridComandas.ResetPages();
                EsconderDesabilitarAcoesPedido();
            }
        }

        /// <summary>
        /// Hides the list layout first, then opens the order screen as if BtnEfetuarPedido had been
        /// clicked, with its exception handling.
        /// </summary>
        internal void AbrirTelaDePedido()
        {
            EsconderPnllLayout();
            BtnEfetuarPedido_Click(BtnEfetuarPedido, EventArgs.Empty);
        }

        /// <summary>
        /// Opens the express self-service flow through its click handler, with the layout hidden
        /// first.
        /// </summary>
        internal void AbrirTelaDeAutoAtendimento()
        {
            EsconderPnllLayout();
            BtnAutoAtendimento_Click(BtnEfetuarPedido, EventArgs.Empty);
        }

        /// <summary>
        /// Used by the timer and by Voltar. While a comanda is open, or in either gourmet mode, it
        /// does nothing on purpose, so an open operation is never replaced by a refresh. Otherwise
        /// it runs the click handler of the current tab, which reloads that list.
        /// </summary>
        internal void AtualizarDataGrid()
        {
            if (IsEmOperacao)
            {
                //---
            }
            else if (IsModoGourmetPedido || IsModoGourmetAtendimentoExpress)
            {
                //---
            }
            else if (abaSelecionada == AbaSelecionada.Comanda)
            {
                LblAbaComanda_Click();
            }
            else
            {
                LblAbaDelivery_Click();
            }
        }

        private void HabilitarTimerAtualizaDataGrid()
        {
            // The configured seconds are already adjusted by GetTempoAtualizarComandas. For
            // example 3 becomes 5, which gives 5000 ms. With 0 or a negative value the timer stays
            // disabled.
            int seconds = GetTempoAtualizarComandas();
            if (seconds > 0)
            {
                timerAtualizaDataGrid.Interval = (int)TimeSpan.FromSeconds(seconds).TotalMilliseconds;
                timerAtualizaDataGrid.Enabled = true;
            }
        }

        #region Controls

        /// <summary>
        /// Carrega PnlAtendimentoOperacao passando a Mesa.
        /// </summary>
        private void CarregarPnlAtendimentoOperacao()
        {
            // Switches the content area to the operation panel. The caller must have loaded the
            // panel before, as CarregarPanelAtendimentoOperacao(args) does.
            CarregarPanel(PanelOperacao);
        }

        /// <summary>
        /// Carrega painel de consulta de comandas passando a Mesa.
        /// </summary>
        private void CarregarPnlComandas()
        {
            // Switches the content area back to the list. IsEmOperacao becomes false from then on.
            CarregarPanel(pnlComandas);
        }

        /// <summary>
        /// pnlContent must hold exactly one child, because GetIsEmOperacao reads Controls[0].
        /// Clearing before adding keeps that rule. If the panel is already shown nothing happens,
        /// so repeated calls do not cause flicker.
        /// </summary>
        private void CarregarPanel(Control panel)
        {
            if (pnlContent.Controls.Contains(panel)) { }
            else
            {
                pnlContent.Controls.Clear();
                pnlContent.Controls.Add(panel);
                // Update and DoEvents paint the swapped panel before the caller goes on with its
                // slower work.
                pnlContent.Update();
                Application.DoEvents();
            }
        }

        private void MostrarBotoesAbaComanda()
        {
            // List state: the operation-only buttons are hidden.
            MostrarBotoesAbaComanda(false);
        }

        /// <summary>
        /// Shows the buttons for the Comandas tab. In list state (false) the order, express, query
        /// and consumer buttons are offered. In operation (true) the buttons for the open comanda
        /// and Voltar are offered instead.
        /// </summary>
        private void MostrarBotoesAbaComanda(bool isInOperacao)
        {
            // Encerrar and Cancelar need both an open operation and ContemAbertura. For example,
            // in operation with ContemAbertura false both stay hidden.
            bool isOperacaoEncerrarCancelar = isInOperacao && ContemAbertura;
            MostrarControle(BtnEfetuarPedido, !isInOperacao);
            MostrarControle(BtnEfetuarPedidoPesoRapido, !isInOperacao);
            MostrarControle(BtnAutoAtendimento, !isInOperacao);
            MostrarControle(BtnConsumidor);
            MostrarControle(BtnConsultar, !isInOperacao);
            MostrarControle(BtnEncerrar, isOperacaoEncerrarCancelar);
            MostrarControle(BtnCancelar, isOperacaoEncerrarCancelar);
            MostrarControle(BtnImprimirAtendimento, isInOperacao);
            MostrarControle(BtnEfetuarPagamento, isInOperacao);
            MostrarControle(BtnEfetuarTransferencia, isInOperacao);
            MostrarControle(BtnAlterarComanda, isInOperacao);
            MostrarControle(BtnBloquearComanda, isInOperacao);
            MostrarControle(BtnInformarLocalizacao, isInOperacao);
            MostrarControle(BtnInformarCompradorDescricao, isInOperacao);
            MostrarControle(BtnInformarObservacao, isInOperacao);
            //---
            MostrarControle(btnVoltar, isInOperacao);
            MostrarControle(btnAcoes);
            // Controls that belong only to Delivery are always hidden on this tab.
            EsconderControle(BtnImprimirControleEntrega);
            EsconderControle(btnNovoDelivery);
            //---
            MostrarCheckBoxesPesquisa();
            MostrarControle(chkSomenteComandaOcupada);
            EsconderControle(chkSomenteSaiuEntrega);
        }

        private void MostrarBotoesAbaDelivery()
        {
            // List state of the Delivery tab: only "Novo" and the payment and closing buttons
            // apply.
            MostrarBotoesAbaDelivery(false);
        }

        /// <summary>
        /// Delivery shows a smaller set. Pagamento and the delivery-control print are always
        /// visible, Encerrar and Cancelar follow ContemAbertura only, and all comanda-only actions
        /// are hidden.
        /// </summary>
        private void MostrarBotoesAbaDelivery(bool isInOperacao)
        {
            MostrarControle(BtnConsumidor, isInOperacao);
            MostrarControle(BtnEncerrar, ContemAbertura);
            MostrarControle(BtnCancelar, ContemAbertura);
            MostrarControle(BtnEfetuarPagamento);
            MostrarControle(BtnImprimirControleEntrega);
            //---
            MostrarControle(btnVoltar, isInOperacao);
            MostrarControle(btnAcoes, isInOperacao);
            // "Novo" is offered only in the list, not while a delivery is open.
            MostrarControle(btnNovoDelivery, isInOperacao == false);
            //---
            EsconderControle(BtnEfetuarPedido);
            EsconderControle(BtnEfetuarPedidoPesoRapido);
            EsconderControle(BtnAutoAtendimento);
            EsconderControle(BtnConsultar);
            EsconderControle(BtnImprimirAtendimento);
            EsconderControle(BtnEfetuarTransferencia);
            EsconderControle(BtnAlterarComanda);
            EsconderControle(BtnBloquearComanda);
            EsconderControle(BtnInformarLocalizacao);
            EsconderControle(BtnInformarCompradorDescricao);
            EsconderControle(BtnInformarObservacao);
            //---
            MostrarControle(chkSomenteSaiuEntrega);
            EsconderControle(chkSomenteComandaOcupada);
            EsconderControle(chkSomenteComanda);
            EsconderControle(chkSomenteLocalizacao);
        }

        private void MostrarCheckBoxesPesquisa()
        {
            // Both location filters are shown or hidden together.
            bool isMostrar = ContemLocalizacaoComanda;

            MostrarControle(chkSomenteComanda, isMostrar);
            MostrarControle(chkSomenteLocalizacao, isMostrar);
        }

        /// <summary>
        /// Usado para mostrar os botões de operação, sem verificar se o atendimento está válido.
        /// Atendimento válido = Operação mesa + Produtos.
        /// </summary>
        internal void MostrarBotoesOperacao()
        {
            // Shows the buttons of the current tab in operation state, without looking at whether
            // the atendimento has items. HabilitarBotoesOperacao then enables them.
            if (IsAbaComanda)
            {
                MostrarBotoesAbaComanda(true);
            }
            else
            {
                MostrarBotoesAbaDelivery(true);
            }
        }

        /// <summary>
        /// Called with the state of the loaded atendimento. isAtendimentoProdutiva needs both an
        /// atendimento and items. Example: an atendimento with no items enables Cancelar and
        /// Alterar but not Pagamento, Imprimir or Transferência.
        /// </summary>
        internal void HabilitarBotoesOperacao(bool contemAtendimento, bool contemItens)
        {
            bool isAbaComanda = IsAbaComanda;
            bool contemAbertura = ContemAbertura;
            bool isAtendimentoProdutiva = contemAtendimento && contemItens;
            //---
            HabilitarControle(btnAtualizar, contemAtendimento);
            //---
            if (isAbaComanda)
            {
                // Encerrar also needs ContemAbertura on this tab. On Delivery it needs only an
                // atendimento with items.
                HabilitarControle(BtnEncerrar, isAtendimentoProdutiva && contemAbertura);
                HabilitarControle(BtnCancelar, contemAtendimento);
                HabilitarControle(BtnImprimirAtendimento, isAtendimentoProdutiva);
                HabilitarControle(BtnEfetuarPagamento, isAtendimentoProdutiva);
                HabilitarControle(BtnAlterarComanda, contemAtendimento);
                HabilitarControle(BtnEfetuarTransferencia, isAtendimentoProdutiva);
                // Locking is always enabled, even for a comanda without an atendimento.
                HabilitarControle(BtnBloquearComanda);
                HabilitarControle(BtnInformarLocalizacao, contemAtendimento);
                HabilitarControle(BtnInformarCompradorDescricao, contemAtendimento);
                HabilitarControle(BtnInformarObservacao, contemAtendimento);
            }
            else
            {
                HabilitarControle(BtnEncerrar, isAtendimentoProdutiva);
                HabilitarControle(BtnCancelar, contemAtendimento);
                // Payment is always enabled on Delivery, whatever the atendimento state.
                HabilitarControle(BtnEfetuarPagamento);
                HabilitarControle(BtnImprimirControleEntrega, isAtendimentoProdutiva);
            }
        }

        /// <summary>
        /// Shows and enables Enviar Pedido and Cancelar Pedido together.
        /// </summary>
        internal void MostrarHabilitarAcoesPedido() => MostrarHabilitarAcoesPedido(true);

        /// <summary>
        /// Hides and disables both order buttons. It is called whenever the panel goes back to the
        /// list or leaves an operation.
        /// </summary>
        internal void EsconderDesabilitarAcoesPedido() => MostrarHabilitarAcoesPedido(false);

        /// <summary>
        /// Sets Enabled and Visible to the same value, so a hidden button cannot be triggered
        /// through its mnemonic.
        /// </summary>
        private void MostrarHabilitarAcoesPedido(bool b)
        {
            MostrarHabilitarControle(btnEnviarPedido, b);
            MostrarHabilitarControle(btnCancelarPedido, b);
        }

        private void MostrarValorTotal(decimal valorTotal)
        {
            // InvokeIfRequired lets the continuations of the list loads call this safely, whatever
            // thread they run on.
            lblValorTotal.InvokeIfRequired(control => control.Text = FormaterUtils.FormatCurrency(valorTotal, 2));
        }

        #endregion Controls

        /// <summary>
        /// Keys forwarded by the host. Arrow keys move the selection in the grid first. Then a
        /// single else-if chain runs at most one shortcut, each gated on its button being enabled
        /// and on the operation or tab state. Exceptions go to AnalisarExcecao instead of back to
        /// the host.
        /// </summary>
        public void DoKeyDown(KeyEventArgs e)
        {
            try
            {
                switch (e.KeyCode)
                {
                    case Keys.Up:
                        e.Handled = true;
                        pnlGridComandas.SelectPreviousItem();
                        break;

                    // Left and Right are always marked handled, but they move the selection only
                    // while the search box is empty.
                    case Keys.Left:
                        e.Handled = true;
                        if (txtComandasPesquisa.Text.Length == 0)
                            pnlGridComandas.SelectPreviousItem();
                        break;

                    case Keys.Right:
                        e.Handled = true;
                        if (txtComandasPesquisa.Text.Length == 0)
                            pnlGridComandas.SelectNextItem();
                        break;

                    case Keys.Down:
                        e.Handled = true;
                        pnlGridComandas.SelectNextItem();
                        break;
                }

                // Escape returns to the list only when Voltar is enabled, that is, while in
                // operation.
                if (e.KeyCode == Keys.Escape && IsEnabled(btnVoltar))
                {
                    e.Handled = true;
                    Voltar();
                }
                else if (e.KeyCode == Keys.G && (e.Control || e.Alt))
                {
                    e.Handled = true;
                    EfetuarConsulta(e.Control);
                }
                else if (e.KeyCode == Keys.F10 && IsEnabledAndNotInOperacao(BtnAutoAtendimento))
                {
                    e.Handled = true;
                    EfetuarPedido(e.Control);
                }
                else if (e.KeyCode == Keys.F11 && (IsEnabledAndNotInOperacao(BtnConsumidor) || IsEnabledAndAbaComanda(BtnConsumidor) || IsEnabledAndAbaDelivery(BtnConsumidor)))
                {
                    e.Handled = true;
                    ConsultarCliente();
                }
                else if (e.KeyCode == Keys.F12 && IsEnabledAndInOperacao(BtnEncerrar))
                {
                    e.Handled = true;
                    EncerrarAtendimento();
                }
                else if (e.KeyCode == Keys.F6 && IsEnabledAndInOperacao(BtnCancelar))
                {
                    e.Handled = true;
                    CancelarAtendimento();
                }
                else if (e.KeyCode == Keys.F7 && IsEnabledAndAbaComanda(BtnImprimirAtendimento))
                {
                    e.Handled = true;
                    ImprimirAtendimento();
                }
                else if (e.KeyCode == Keys.F7 && IsEnabledAndAbaDelivery(BtnImprimirControleEntrega))
                {
                    e.Handled = true;
                    ImprimirControleEntrega();
                }
                else if (e.KeyCode == Keys.F8 && IsEnabledAndInOperacao(BtnEfetuarPagamento))
                {
                    e.Handled = true;
                    EfetuarPagamento();
                }
                else if (e.KeyCode == Keys.F3 && IsEnabledAndAbaComanda(BtnAlterarComanda))
                {
                    e.Handled = true;
                    AlterarComanda();
                }
                else if (e.KeyCode == Keys.F4 && IsEnabledAndAbaComanda(BtnEfetuarTransferencia))
                {
                    e.Handled = true;
                    EfetuarTransferencia();
                }
                else if (e.KeyCode == Keys.F5 && IsEnabledAndAbaComanda(BtnBloquearComanda))
                {
                    e.Handled = true;
                    BloquearComanda();
                }
                else if (e.KeyCode == Keys.F9 && IsEnabledAndAbaComanda(BtnInformarLocalizacao))
                {
                    e.Handled = true;
                    InformarLocalizacao();
                }
                else if (e.KeyCode == Keys.D && e.Alt && IsEnabledAndAbaComanda(BtnInformarCompradorDescricao))
                {
                    e.Handled = true;
                    InformarCompradorDescricaoAtendimento();
                }
                else if (e.KeyCode == Keys.O && e.Alt && IsEnabledAndAbaComanda(BtnInformarObservacao))
                {
                    e.Handled = true;
                    InformarObservacaoAtendimento();
                }
                else if (e.KeyCode == Keys.T && e.Alt && IsAbaComanda && IsEmOperacao)
                {
                    e.Handled = true;
                    SelecionarComanda();
                }
                else if (e.KeyCode == Keys.E && e.Alt && IsEnabledAndNotInOperacao(BtnAutoAtendimento))
                {
                    e.Handled = true;
                    AtendimentoExpress();
                }
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private Queue<UcGridItemAtendimentoMapa> GetGridItemAtendimentoMapaQueue()
        {
            // Lazy creation inside the same lock as all other uses, so two tasks cannot each
            // create their own queue.
            lock (gridItemAtendimentoMapaQueueLock)
            {
                gridItemAtendimentoMapaQueue = gridItemAtendimentoMapaQueue ?? new Queue<UcGridItemAtendimentoMapa>();
                return gridItemAtendimentoMapaQueue;
            }
        }

        internal void LimparAmbiente()
        {
            // Does nothing outside an operation. Otherwise it resets the open operation and
            // returns to the list. AtualizarGridComandas and AtualizarGridDeliverys rely on this
            // before they reload.
            if (IsEmOperacao == false) return;
            //---
            EsconderDesabilitarAcoesPedido();
            // Pending photo loads for the old rows are dropped, so the photo task does not write
            // into rows that are about to be removed.
            lock (gridItemAtendimentoMapaQueueLock) GetGridItemAtendimentoMapaQueue().Clear();
            pnlGridComandas.ClearItems();
            PanelOperacao.LimparAmbiente();
            CarregarPnlComandas();
        }

        /// <summary>
        /// Leaves an operation: clears the product search of the operation panel, hides the order
        /// actions, drops pending photos and rows, shows the list and reloads it through
        /// AtualizarDataGrid.
        /// </summary>
        private void Voltar()
        {
            PanelOperacao.TxtProdutoPesquisa.Text = string.Empty;
            EsconderDesabilitarAcoesPedido();
            lock (gridItemAtendimentoMapaQueueLock) GetGridItemAtendimentoMapaQueue().Clear();
            pnlGridComandas.ClearItems();
            CarregarPnlComandas();
            AtualizarDataGrid();
        }

        /// <summary>
        /// Refreshes the list on a timer, with no effect on other screens. Every guard must pass:
        /// this panel is the active one, no comanda is open, the Comandas tab is shown and the
        /// system is online.
        /// </summary>
        private void TimerAtualizaDataGrid_Tick(object sender, EventArgs e)
        {
            try
            {
                if (FrmMain.IsActivePanel(this) == false)
                {
                    return;
                }
                //---
                if (IsEmOperacao)
                {
                    return;
                }
                //---
                if ((IsAbaComanda && btnAtualizar.Enabled && btnAtualizar.Visible) == false)
                {
                    return;
                }
                //---
                if (AppConfig.Ambiente.IsOnline == false)
                {
                    return;
                }
                //---
                AtualizarDataGrid();
            }
            catch (Exception ex)
            {
                // Errors are only logged, because no user action started the tick.
                GravarLogTask(ex, SistemaLogTipoEnum.ERRO);
            }
        }

        private void PnlGridComandas_GridRowPanelNavigate(object sender, PDataGridViewPaginationEventArgs e)
        {
            // The grid reports the offset of the requested page, and AtualizarGrid reloads the
            // current tab with it.
            _skip = e.Skip;
            AtualizarGrid();
        }

        private void PnlGridComandas_GridViewResize(object sender, PDataGridViewResizeEventArgs e)
        {
        }

        /// <summary>
        /// Unlike AtualizarDataGrid, it has no operation or mode guard. It reloads the current tab
        /// right away, and the tab reload calls LimparAmbiente first.
        /// </summary>
        private void AtualizarGrid()
        {
            if (IsAbaComanda)
            {
                LblAbaComanda_Click();
            }
            else
            {
                LblAbaDelivery_Click();
            }
        }

        private void SetEmptyDataSource()
        {
            try
            {
                // An empty result still clears the grid. A failure here is logged and does not
                // interrupt the load continuation.
                pnlGridComandas.SetEmptyDataSource();
            }
            catch (Exception ex)
            {
                GravarLogTask(ex, SistemaLogTipoEnum.ERRO);
            }
        }

        #region AtualizarGridComandas

        /// <summary>
        /// Copy of the search inputs taken on the UI thread before the background query, so the
        /// query uses the values as they were at the click.
        /// </summary>
        private struct AtualizarGridComandasArgs
        {
            public string Texto { get; set; }
            public int Skip { get; set; }
            public bool IsSomenteComanda { get; set; }
            public bool IsSomenteComandaOcupada { get; set; }
            public bool IsSomenteLocalizacao { get; set; }
        }

        /// <summary>
        /// Callback given to the grid's SetDataSource to show the status of each row.
        /// </summary>
        internal static void MostrarStatusComanda(UcGridItemAtendimentoMapa gridItem)
        {
            gridItem.MostrarStatusComanda();
        }

        /// <summary>
        /// Reloads the Comandas list. Inputs are captured, the screen goes back to the list, the
        /// controls are disabled and the total set to zero. The query runs as a task. The
        /// continuation enables the controls again, then shows an empty grid, opens a single match
        /// directly, or binds the page and starts the photo loading.
        /// </summary>
        private void AtualizarGridComandas()
        {
            var args = new AtualizarGridComandasArgs() { Texto = txtComandasPesquisa.Text, Skip = _skip, IsSomenteComanda = chkSomenteComanda.Checked, IsSomenteComandaOcupada = chkSomenteComandaOcupada.Checked, IsSomenteLocalizacao = chkSomenteLocalizacao.Checked };
            //---
            LimparAmbiente();
            DesabilitarHeaderBar();
            MostrarValorTotal(0);
            //---
            DesabilitarControle(btnAtualizar);
            DesabilitarControle(btnAcoes);
            DesabilitarControle(BtnEfetuarPedido);
            DesabilitarControle(BtnEfetuarPedidoPesoRapido);
            DesabilitarControle(BtnAutoAtendimento);
            DesabilitarControle(BtnConsumidor);
            DesabilitarControle(BtnConsultar);
            DesabilitarControle(chkSomenteComandaOcupada);
            DesabilitarControle(chkSomenteComanda);
            DesabilitarControle(chkSomenteLocalizacao);
            DesabilitarControle(lblAbaComanda);
            DesabilitarControle(lblAbaDelivery);
            EsconderControle(chkSomenteSaiuEntrega);

            // The first lambda runs the query in a task. The second receives the finished task and
            // looks at IsCanceled, IsFaulted and Result.
            this.RunTaskContinueWith(
                () => GetComandaDataSource(args.Texto, args.IsSomenteComanda, args.IsSomenteComandaOcupada, args.IsSomenteLocalizacao, args.Skip)
                , result =>
                {
                    try
                    {
                        // Stays zero on every path except the normal bind. The finally block
                        // writes it, so the label always ends showing either the page sum or zero.
                        decimal fatorCorrecaoValorTotal = 0;
                        try
                        {
                            HabilitarControle(btnAtualizar);
                            HabilitarControle(btnAcoes);
                            HabilitarControle(BtnEfetuarPedido);
                            HabilitarControle(BtnEfetuarPedidoPesoRapido);
                            HabilitarControle(BtnAutoAtendimento);
                            HabilitarControle(BtnConsumidor);
                            HabilitarControle(BtnConsultar);
                            HabilitarControle(chkSomenteComandaOcupada);
                            HabilitarControle(chkSomenteComanda);
                            HabilitarControle(chkSomenteLocalizacao);
                            HabilitarControle(lblAbaComanda);
                            HabilitarControle(lblAbaDelivery);
                            HabilitarHeaderBar();
                            //---
                            if (result.IsCanceled)
                            {
                            }
                            else if (result.IsFaulted)
                            {
                                AnalisarExcecao(result.Exception);
                            }
                            else
                            {
                                var dataSource = result.Result;
                                if (dataSource.TotalCount == 0)
                                {
                                    SetEmptyDataSource();
                                }
                                else if (dataSource.TotalCount == 1 && txtComandasPesquisa.Text != string.Empty)
                                {
                                    txtComandasPesquisa.Text = string.Empty;
                                    CarregarPanelAtendimentoOperacao(dataSource.Items[0]);
                                }
                                else
                                {
                                    // Sum over the current page only. For example, three rows with
                                    // values 10, 0 and 25.50 show 35.50.
                                    fatorCorrecaoValorTotal = dataSource.Items.Sum(x => x.Valor);
                                    pnlGridComandas.SetDataSource(dataSource.Items, dataSource.TotalCount, MostrarStatusComanda);
                                    txtComandasPesquisa.Focus();
                                    txtComandasPesquisa.SelectAll();
                                    //---
                                    CarregarImagemConsumidor();
                                }
                            }
                        }
                        finally
                        {
                            MostrarValorTotal(fatorCorrecaoValorTotal);
                        }
                    }
                    catch (Exception ex)
                    {
                        AnalisarExcecao(ex);
                    }
                });
        }

        #endregion AtualizarGridComandas

        #region AtualizarGridComandasDeliverys

        /// <summary>
        /// Snapshot for the Delivery query. No paging offset is taken, because
        /// GetDeliveryDataSource does not page by skip.
        /// </summary>
        private struct AtualizarGridDeliverysArgs
        {
            public string Texto { get; set; }
            public bool IsSomenteSaiuEntrega { get; set; }
        }

        /// <summary>
        /// Delivery rows show their status through the same row method as comandas.
        /// </summary>
        internal static void MostrarStatusDelivery(UcGridItemAtendimentoMapa gridItem)
        {
            gridItem.MostrarStatusComanda();
        }

        /// <summary>
        /// Reloads the Delivery list with the same pattern as the Comandas list, but with fewer
        /// controls to lock and without photo loading in the continuation.
        /// </summary>
        private void AtualizarGridDeliverys()
        {
            var args = new AtualizarGridDeliverysArgs() { Texto = txtComandasPesquisa.Text, IsSomenteSaiuEntrega = chkSomenteSaiuEntrega.Checked };
            //---
            LimparAmbiente();
            DesabilitarHeaderBar();
            MostrarValorTotal(0);
            //---
            DesabilitarControle(btnAtualizar);
            DesabilitarControle(btnNovoDelivery);
            DesabilitarControle(chkSomenteSaiuEntrega);
            DesabilitarControle(lblAbaComanda);
            DesabilitarControle(lblAbaDelivery);

            this.RunTaskContinueWith(
                () => GetDeliveryDataSource(args.Texto, args.IsSomenteSaiuEntrega)
                , result =>
                {
                    try
                    {
                        decimal fatorCorrecaoValorTotal = 0;
                        try
                        {
                            HabilitarControle(btnAtualizar);
                            HabilitarControle(btnNovoDelivery);
                            HabilitarControle(chkSomenteSaiuEntrega);
                            HabilitarControle(lblAbaComanda);
                            HabilitarControle(lblAbaDelivery);
                            HabilitarHeaderBar();
                            //---
                            if (result.IsCanceled)
                            {
                            }
                            else if (result.IsFaulted)
                            {
                                AnalisarExcecao(result.Exception);
                            }
                            else
                            {
                                var dataSource = result.Result;
                                if (dataSource.TotalCount == 0)
                                {
                                    SetEmptyDataSource();
                                }
                                else if (dataSource.TotalCount == 1 && txtComandasPesquisa.Text != string.Empty)
                                {
                                    txtComandasPesquisa.Text = string.Empty;
                                    CarregarPanelAtendimentoOperacao(dataSource.Items[0]);
                                }
                                else
                                {
                                    fatorCorrecaoValorTotal = dataSource.Items.Sum(x => x.Valor);
                                    pnlGridComandas.SetDataSource(dataSource.Items, dataSource.TotalCount, MostrarStatusDelivery);
                                    txtComandasPesquisa.Focus();
                                    txtComandasPesquisa.SelectAll();
                                }
                            }
                        }
                        finally
                        {
                            MostrarValorTotal(fatorCorrecaoValorTotal);
                        }
                    }
                    catch (Exception ex)
                    {
                        AnalisarExcecao(ex);
                    }
                });
        }

        #endregion AtualizarGridComandasDeliverys

        #region CarregarImagemConsumidor

        private void CarregarImagemConsumidor()
        {
            try
            {
                // With no queued rows no task is started. This happens for example when no row on
                // the page has a customer.
                if (GetGridItemAtendimentoMapaQueue().Count == 0)
                {
                    return;
                }
                //---
                TaskUtils.RunContinueWith(CarregarImagemConsumidorTask
                     , CarregarImagemConsumidorTaskCompleted);
            }
            catch (Exception ex)
            {
                // A failure while starting the task is logged, and the list stays usable without
                // photos.
                GravarLogTask(ex, "Falha ao carregar foto de cliente", SistemaLogTipoEnum.ERRO);
            }
        }

        /// <summary>
        /// Drains the queue until it is empty. The lock is held only for the check and the dequeue,
        /// so MakeComandaDataSource can clear or fill the queue while a photo is being fetched.
        /// </summary>
        private void CarregarImagemConsumidorTask()
        {
            while (true)
            {
                UcGridItemAtendimentoMapa item;
                lock (gridItemAtendimentoMapaQueueLock)
                {
                    if (GetGridItemAtendimentoMapaQueue().Count == 0) break;
                    item = GetGridItemAtendimentoMapaQueue().Dequeue();
                }
                //---
                Image imagem = ClienteHelper.GetClienteImagem(item.Cliente);
                // PostCallback hands the image to the row's own thread context, so the row is
                // updated from there and not from this task.
                item.PostCallback(gridRow => CarregarImagemConsumidor(gridRow, imagem));
            }
        }

        /// <summary>
        /// A null image leaves the row's current photo as it is. A failure is logged with the
        /// customer id and not shown, so one bad photo does not stop the others.
        /// </summary>
        internal static void CarregarImagemConsumidor(UcGridItemAtendimentoMapa gridRow, Image imagem)
        {
            try
            {
                if (imagem != null)
                {
                    gridRow.Foto = imagem;
                }
            }
            catch (Exception ex)
            {
                GravarLogTask(ex, $"Falha ao mostrar a foto do cliente {gridRow.Cliente.Id}", SistemaLogTipoEnum.ERRO);
            }
        }

        private void CarregarImagemConsumidorTaskCompleted(TaskCompletionResult tcs)
        {
            try
            {
                // Cancellation is ignored. Only a faulted task is reported.
                if (tcs.IsCanceled)
                {
                    return;
                }
                else if (tcs.IsFaulted)
                {
                    AnalisarExcecao(tcs.Exception);
                }
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        #endregion CarregarImagemConsumidor

        #region GetComandaDataSource

        /// <summary>
        /// Result of a list query: TotalCount for the pager and the rows of one page. Items starts
        /// as an empty array, so an empty result needs no null check.
        /// </summary>
        private sealed class ComandaDataSource
        {
            public int TotalCount { get; set; }

            public IList<UcGridItemAtendimentoMapa> Items { get; set; }

            public ComandaDataSource()
            {
                Items = new UcGridItemAtendimentoMapa[0];
            }
        }

        /// <summary>
        /// Builds the Comandas page. Example with an empty search and no filter, where the map has
        /// entries: the paged query with skip is used. With search text or the "Ocupada" filter,
        /// only comandas found in the atendimento map are fetched by id. With an empty map, only
        /// "Localização" checked and "Comanda" unchecked, the result is empty.
        /// </summary>
        private ComandaDataSource GetComandaDataSource(string texto, bool isSomenteComanda, bool isSomenteComandaOcupada, bool isSomenteLocalizacao, int skip)
        {
            var atendimentostGourmetMapa = AtendimentoMesaHelper.ReceiveAndGetAtendimentostGourmetMapa(texto, isSomenteComanda, isSomenteLocalizacao);
            int pageWidth = pnlGridComandas.PageWidth;
            int totalCount = 0;
            IList<ComandaVO> comandas;

            if (atendimentostGourmetMapa.Count > 0)
            {
                // Text or the occupied filter narrows the list to comandas that have an
                // atendimento. Their ids are fetched with page width as the limit, so skip is not
                // applied here.
                if (string.IsNullOrEmpty(texto) == false || isSomenteComandaOcupada)
                {
                    var comandasIds = atendimentostGourmetMapa.Select(c => c.ComandaId).ToArray();
                    comandas = ComandaBusiness.GetComandas(comandasIds, pageWidth, ref totalCount);
                }
                else
                {
                    // No filter: plain paging over all comandas, with null as the text so that
                    // every comanda can appear.
                    comandas = AtendimentoMesaHelper.ReceiveAndGetComandas(null, skip, pageWidth, out totalCount);
                }
            }
            else
            {
                // No atendimento matched. Comandas are still searched by text unless only the
                // location filter applies, since a location match needs an atendimento.
                if (isSomenteComanda || isSomenteLocalizacao == false)
                {
                    comandas = AtendimentoMesaHelper.ReceiveAndGetComandas(texto, skip, pageWidth, out totalCount);
                }
                else
                {
                    comandas = new ComandaVO[0];
                }
            }

            return MakeComandaDataSource(comandas, atendimentostGourmetMapa, totalCount, true);
        }

        /// <summary>
        /// Builds the Delivery list. It contains only comandas that have a delivery atendimento, so
        /// an empty map gives an empty list.
        /// </summary>
        private ComandaDataSource GetDeliveryDataSource(string texto, bool isSomenteSaiuEntrega)
        {
            var atendimentosDeliveryMapa = AtendimentoMesaHelper.ReceiveAndGetAtendimentosDeliveryMapa(texto, isSomenteSaiuEntrega);
            int pageWidth = pnlGridComandas.PageWidth;
            int totalCount = 0;
            IList<ComandaVO> comandas;

            if (atendimentosDeliveryMapa.Count > 0)
            {
                var comandasIds = atendimentosDeliveryMapa.Select(c => c.ComandaId).ToArray();
                comandas = AtendimentoMesaHelper.ReceiveAndGetComandas(comandasIds, pageWidth, out totalCount);
                //---
                if (comandasIds.Length != totalCount)
                {
                    //---
                    //Validação de duplicidade de Delivery.
                    var deliveries = atendimentosDeliveryMapa.GroupBy(c => c.ComandaId).Select(t => new { Id = t.Key, AtendimentoId = t.First().Id, Count = t.Count() }).ToArray();
                    var duplicidade = Array.Find(deliveries, c => c.Count > 1);
                    if (duplicidade != null)
                    {
                        throw new InvalidOperationException($"Duplicidade de delivery na comanda '{duplicidade.Id} (Atendimento: {duplicidade.AtendimentoId})'.{NewLine(1)}Favor efetuar correção no Sistema Gestor.");
                    }
                    //---
                    throw new InvalidOperationException($"Falha ao atualizar delivery.{NewLine(1)}Favor efetuar recebimento de dados.");
                }
            }
            else
            {
                comandas = new ComandaVO[0];
            }

            return MakeComandaDataSource(comandas, atendimentosDeliveryMapa, totalCount, false);
        }

        /// <summary>
        /// Turns comandas and their atendimento map into grid rows. Rows with an atendimento get
        /// customer, net value, atendimento id, buyer and location. Every row gets a status image.
        /// Rows with a customer are queued for photo loading.
        /// </summary>
        private ComandaDataSource MakeComandaDataSource(IList<ComandaVO> comandas, IList<AtendimentoMesaMapa> atendimentoMesaMapaModelList, int totalRegistros, bool isAbaComanda)
        {
            // The queue of an earlier page is dropped before rows are added, so only rows of this
            // page get photos.
            lock (gridItemAtendimentoMapaQueueLock) GetGridItemAtendimentoMapaQueue().Clear();
            //---
            var atendimentoMesaMapaModelDict = atendimentoMesaMapaModelList.Distinct(new AtendimentoMesaMapaComparer()).ToDictionary(a => a.ComandaId);
            var gridItems = new List<UcGridItemAtendimentoMapa>(comandas.Count);
            UcGridItemAtendimentoMapa gridItem;

            foreach (var comanda in comandas)
            {
                // Value 0 and no customer remain for a comanda without an atendimento.
                gridItem = new UcGridItemAtendimentoMapa() { Comanda = comanda, Valor = 0 };
                gridItem.Click += GridRowMapa_Click;
                gridItem.KeyDown += GridRowMapa_KeyDown;

                // Every comanda must have an Id here. Id.Value is used as the lookup key.
                if (atendimentoMesaMapaModelDict.ContainsKey(comanda.Id.Value))
                {
                    var atendimentoMesaMapaModel = atendimentoMesaMapaModelDict[comanda.Id.Value];
                    // Net value = total plus services (which depend on whether this is a delivery)
                    // minus what was already invoiced. Invoiced amounts are taken into account
                    // only on the Comandas tab; on Delivery they count as zero.
                    var servicosValorTotal = GetServicosValorTotal(atendimentoMesaMapaModel.ValorTotal, IsEntrega(comanda));
                    var valorTotalFaturamento = isAbaComanda ? atendimentoMesaMapaModel.ValorTotalFaturamento : decimal.Zero;
                    var valorTotalLiquido = AtendimentoGourmetBusiness.GetValorTotalLiquido(atendimentoMesaMapaModel.ValorTotal, servicosValorTotal, valorTotalFaturamento);
                    //---
                    gridItem.Cliente = new ClienteVO() { Id = atendimentoMesaMapaModel.ClienteId, NomeRazao = atendimentoMesaMapaModel.ClienteNome };
                    gridItem.Valor = valorTotalLiquido;
                    gridItem.AtendimentoId = atendimentoMesaMapaModel.Id;
                    gridItem.CompradorOuDescricao = atendimentoMesaMapaModel.Comprador;
                    var localizacao = default(LocalizacaoComandaVO);
                    if (atendimentoMesaMapaModel.LocalizacaoComandaId.HasValue)
                    {
                        // The location id is converted to double to fit LocalizacaoComandaVO. A
                        // row without a location id keeps a null Localizacao.
                        localizacao = new LocalizacaoComandaVO() { Id = (double)atendimentoMesaMapaModel.LocalizacaoComandaId.Value, Descricao = atendimentoMesaMapaModel.LocalizacaoComandaDescricao };
                    }
                    gridItem.Localizacao = localizacao;
                    // On Comandas, any comanda with an atendimento counts as occupied. On
                    // Delivery, a row counts as "occupied" when an entregador is set.
                    if (isAbaComanda)
                    {
                        AdicionarStatus(gridItem, comanda.IsBloqueada, true);
                    }
                    else
                    {
                        var isOcupada = atendimentoMesaMapaModel.EntregadorId.HasValue;
                        AdicionarStatus(gridItem, comanda.IsBloqueada, isOcupada);
                    }
                }
                else
                {
                    AdicionarStatus(gridItem, comanda.IsBloqueada, false);
                }

                gridItems.Add(gridItem);

                // Only rows with an atendimento have a Cliente, so only these can have a photo to
                // load.
                if (gridItem.Cliente != null)
                {
                    lock (gridItemAtendimentoMapaQueueLock) GetGridItemAtendimentoMapaQueue().Enqueue(gridItem);
                }
            }

            var dataSource = new ComandaDataSource() { TotalCount = totalRegistros, Items = gridItems };
            return dataSource;

            // A locked comanda shows the locked image in every tab. Otherwise Comandas chooses
            // occupied or free, and Delivery chooses between two delivery images. On Delivery the
            // colour stays Tema.ContentBorderColor unless the comanda is locked. The chosen colour
            // is applied to the image.
            void AdicionarStatus(UcGridItemAtendimentoMapa item, bool isBloqueada, bool isOcupada)
            {
                Bitmap imagem;
                Color cor = Tema.ContentBorderColor;
                if (isBloqueada)
                {
                    imagem = PdvResources.ImgMesaBloqueada;
                    cor = AtendimentoGourmetColors.COMANDA_BLOQEUADA;
                }
                else if (isAbaComanda)
                {
                    imagem = isOcupada ? PdvResources.ImgMesaOcupada : PdvResources.ImgMesaLivre;
                    cor = isOcupada ? AtendimentoGourmetColors.COMANDA_OCUPADA : AtendimentoGourmetColors.COMANDA_LIVRE;
                }
                else
                {
                    imagem = isOcupada ? PdvResources.ImgDelivery : PdvResources.ImgDeliveryPedido;
                }
                item.Imagem = ControlUtils.ApplyColorSubstitution(imagem, cor);
            }
        }

        #endregion GetComandaDataSource

        #region EncerrarAtendimento

        /// <summary>
        /// Closes the open atendimento as read from the operation panel, after focus has gone back
        /// to the input field.
        /// </summary>
        private void EncerrarAtendimento()
        {
            SetFocus();
            EncerrarAtendimento(GetAtendimentoValido());
        }

        /// <summary>
        /// Order: null check, then a customer identification if the helper asks for one, then the
        /// closing integrity check, then FrmMain confirms. If the identification dialog is
        /// cancelled, the helper's exception is thrown and nothing is closed.
        /// </summary>
        private void EncerrarAtendimento(AtendimentoTempVW atendimento)
        {
            AtendimentoMesaHelper.ChecarSeAtendimentoEstaNulo(atendimento);
            //---
            if (AtendimentoMesaHelper.IsBloquearAtendimentoConsumidor(atendimento))
            {
                var atendimentoConsumidorIdentificado = IdentificarConsumidor(atendimento);
                if (atendimentoConsumidorIdentificado == null)
                {
                    throw AtendimentoMesaHelper.NecessarioIdentificarClienteException(atendimento);
                }
                // From here on the identified atendimento returned by the server is used, because
                // it holds the customer just given.
                atendimento = atendimentoConsumidorIdentificado;
            }
            //---
            bool isValido = AtendimentoMesaHelper.ChecarIntegridadeAtendimentoEncerramento(atendimento);
            // A failed integrity check ends quietly with the focus restored.
            if (isValido == false)
            {
                SetFocus();
                return;
            }

            ConfirmarAtendimentoGourmet(atendimento);
        }

        /// <summary>
        /// Used after a partial payment has moved items to another comanda. It fetches that
        /// comanda's atendimento in a task, checks it, opens it in the operation panel and then
        /// runs the normal closing on it.
        /// </summary>
        private void EncerrarAtendimentoAposTranferenciaParaPagamento(ComandaVO comanda)
        {
            var atendimento = this.RunTask("Atualizando item(s) da transferência", () =>
            {
                var atendimentoReceived = AtendimentoMesaHelper.ReceiveAndGetAtendimentoPorComanda(comanda);
                AtendimentoMesaHelper.ChecarSeComandaPossuiAtendimentoValido(comanda, atendimentoReceived);
                return atendimentoReceived;
            });
            CarregarPanelAtendimentoOperacao(atendimento);
            EncerrarAtendimento(atendimento);
        }

        #endregion EncerrarAtendimento

        #region IdentificarConsumidor

        /// <summary>
        /// F11 and the consumer button. In operation it identifies the customer of the open
        /// atendimento, with the dialog of the current tab. In the list it picks a customer first,
        /// then asks for a comanda and opens that comanda with the customer.
        /// </summary>
        private void ConsultarCliente()
        {
            SetFocus();
            if (IsEmOperacao)
            {
                var atendimento = GetAtendimento();
                if (IsAbaComanda)
                {
                    // Without an atendimento yet, the comanda is read fresh from the operation
                    // panel.
                    IdentificarConsumidor(atendimento?.Comanda ?? GetComandaAtualizada(), atendimento);
                }
                else
                {
                    IdentificarConsumidorDelivery(atendimento);
                }
            }
            else
            {
                ClienteVW cliente;
                if (FrmCliente.ConsultarCliente(out cliente))
                {
                    var comanda = AtendimentoMesaHelper.GetComandaInputBox($"Seleção de Comanda (Cliente: {cliente.Id})");
                    // Cancelling the comanda prompt drops the chosen customer and opens nothing.
                    if (comanda == null)
                    {
                        SetFocus();
                        return;
                    }

                    CarregarPanelAtendimentoOperacao(comanda, cliente);
                }
            }
        }

        /// <summary>
        /// Copies the customer data into the identification request, together with operator,
        /// vendor, comanda and photo. The default consumer is sent with a null ClienteId, so only
        /// its typed data goes with it.
        /// </summary>
        internal AtendimentoIdentificaConsumidorGourmet MakeIdentificaConsumidor(ClienteVO cliente, byte[] foto, ComandaVO comanda)
        {
            var id = cliente.Id == ClienteConsumidorId ? null : cliente.Id;
            //---
            var identificacaoConsumidor = new AtendimentoIdentificaConsumidorGourmet()
            {
                ClienteId = id,
                CpfCnpj = cliente.CpfCnpj,
                NomeRazao = cliente.NomeRazao,
                RgIe = cliente.RgIe,
                Endereco = cliente.Endereco,
                Bairro = cliente.Bairro,
                Numero = cliente.Numero,
                Cep = cliente.Cep,
                MunicipioId = cliente.MunicipioId,
                Email = cliente.Email,
                Fone = cliente.Fone,
                OperadorId = OperadorId,
                VendedorId = VendedorId,
                ComandaId = comanda.Id,
                Imagem = foto
            };

            return identificacaoConsumidor;
        }

        private AtendimentoTempVW IdentificarConsumidor(AtendimentoTempVW atendimento)
        {
            return IdentificarConsumidor(atendimento.Comanda, atendimento);
        }

        /// <summary>
        /// Shows the identification dialog for the atendimento and returns null when it is
        /// cancelled. Otherwise it identifies with the chosen customer and photo.
        /// </summary>
        internal AtendimentoTempVW IdentificarConsumidor(ComandaVO comanda, AtendimentoTempVW atendimento)
        {
            ClienteVO cliente;
            byte[] foto;
            if (FrmIdentificaConsumidor.IdentificarConsumidorAtendimentoGourmet(atendimento
                , out cliente
                , out foto) == false)
            {
                return null;
            }

            return IdentificarConsumidor(comanda, atendimento, cliente, foto);
        }

        /// <summary>
        /// Identification without an atendimento and without a photo. The photo is fetched later
        /// when the customer is loaded.
        /// </summary>
        internal void IdentificarConsumidor(ComandaVO comanda, ClienteVO cliente)
        {
            IdentificarConsumidor(comanda, null, cliente, null);
        }

        internal void IdentificarConsumidor(AtendimentoTempVW atendimento, ClienteVO cliente)
        {
            IdentificarConsumidor(atendimento.Comanda, atendimento, cliente, null);
        }

        /// <summary>
        /// Shared path of all identifications. Comanda and customer are checked first. In a task a
        /// missing photo is fetched for a loaded customer, a CPF/CNPJ already in use is rejected,
        /// and the identification is sent. The operation panel is then reloaded with the result.
        /// </summary>
        private AtendimentoTempVW IdentificarConsumidor(ComandaVO comanda, AtendimentoTempVW atendimento, ClienteVO cliente, byte[] foto)
        {
            AtendimentoMesaHelper.ChecarSeComandaEstaNula(comanda);
            ClienteHelper.ChecarSeClienteEstaNulo(cliente);
            //---
            var atendimentoIdentificado = this.RunTask("Identificando consumidor do atendimento", () =>
            {
                // Only a loaded customer without a photo triggers a read of the image.
                if (cliente.IsLoaded && foto == null)
                {
                    foto = ClienteBusiness.GetImagem(cliente);
                }

                AtendimentoIdentificaConsumidorGourmet identificacaoConsumidor = MakeIdentificaConsumidor(cliente, foto, comanda);
                // OnlyNumericChars keeps only the digits, so a formatted document and a plain one
                // compare equal.
                string strCpfCnpj = identificacaoConsumidor.CpfCnpj.OnlyNumericChars();
                // The duplicate check runs when there is no atendimento yet, or when the
                // atendimento's customer has a different document. Keeping the same customer, or
                // an atendimento without a customer, skips it.
                if (atendimento == null || (atendimento.Cliente != null && atendimento.Cliente.CpfCnpj != strCpfCnpj))
                {
                    AtendimentoMesaChecagemCpfCnpjResult checagemCpfCnp = AtendimentoMesaHelper.ChecarSeExisteAtendimentoPorCpfCnp(strCpfCnpj);
                    if (checagemCpfCnp.IsExiste)
                    {
                        throw new InvalidOperationException(checagemCpfCnp.Mensagem);
                    }
                }
                return AtendimentoMesaHelper.IdentificarConsumidorAtendimento(identificacaoConsumidor);
            });
            //---
            ReCarregarPanelAtendimentoOperacao(atendimentoIdentificado);
            return atendimentoIdentificado;
        }

        #endregion IdentificarConsumidor

        #region AutenticarSupervisor

        private bool AutenticarSupervisorSeComandaEstivarBloqueada(AtendimentoTempVW atendimento, string operacao)
        {
            return AtendimentoMesaHelper.AutenticarSupervisorSeComandaEstivarBloqueada(atendimento, operacao);
        }

        private bool AutenticarSupervisorSeComandaEstivarBloqueada(ComandaVO comanda, string operacao)
        {
            return AtendimentoMesaHelper.AutenticarSupervisorSeComandaEstivarBloqueada(comanda, operacao);
        }
        #endregion

        #region CancelarAtendimento

        /// <summary>
        /// Cancels on the server side only. Refreshing the screen is left to the caller.
        /// </summary>
        private void CancelarAtendimentoNoSistemaGestor(AtendimentoTempVW atendimento)
            => AtendimentoMesaHelper.CancelarAtendimentoNoSistemaGestor(atendimento);

        /// <summary>
        /// Supervisor authorisation with the cancel credential comes first, then the integrity
        /// check with the item state. Without items the cancellation goes straight to the server.
        /// With items the flow goes through FrmMain.
        /// </summary>
        private void CancelarAtendimento()
        {
            SetFocus();
            var atendimento = GetAtendimentoValido();

            if (AutenticarSupervisorCancelamento("Cancelamento do Atendimento") == false)
            {
                return;
            }

            // Read once, so the check and the branch below use the same value.
            bool contemItens = PanelOperacao.ContemItens;
            if (AtendimentoMesaHelper.ChecarIntegridadeAtendimentoCancelamento(atendimento, contemItens) == false)
            {
                return;
            }

            if (contemItens == false)
            {
                CancelarAtendimento(atendimento);
            }
            else
            {
                CancelarAtendimentoGourmet(atendimento);
            }
        }

        /// <summary>
        /// After the server cancellation the current tab is reloaded, and that reload also closes
        /// the operation panel through LimparAmbiente.
        /// </summary>
        private void CancelarAtendimento(AtendimentoTempVW atendimento)
        {
            RunTask("Cancelando atendimento", () => CancelarAtendimentoNoSistemaGestor(atendimento));
            AtualizarGrid();
        }

        private void CancelarAtendimentoGourmet(AtendimentoTempVW atendimento)
            => FrmMain.CancelarAtendimentoGourmet(atendimento);

        private void ConfirmarAtendimentoGourmet(AtendimentoTempVW atendimento)
            => FrmMain.ConfirmarAtendimentoGourmet(atendimento);

        #endregion CancelarAtendimento

        #region EfetuarPagamento

        /// <summary>
        /// Before paying, the vendor's unsent order is sent. If the sending returns null, payment
        /// is not offered. Then the payment integrity check runs and the three-argument overload
        /// does the payment.
        /// </summary>
        private void EfetuarPagamento()
        {
            SetFocus();

            var atendimento = GetAtendimentoValido();
            (bool contemAtendimentoPedidoNaoEnviado, var atendimentoPedidoNaoEnviado) = ContemAtendimentoPedidoNaoEnviado(atendimento);
            if (contemAtendimentoPedidoNaoEnviado && (atendimento = EnviarPedido(atendimento, atendimentoPedidoNaoEnviado)) == null)
            {
                //Só deixar efetuar pagamento se atendimento enviar com sucesso.
                SetFocus();
                return;
            }
            //---
            bool isValido = AtendimentoMesaHelper.ChecarIntegridadeAtendimentoPagamento(atendimento);
            // A failed check ends without an error, only with the focus restored.
            if (isValido == false)
            {
                SetFocus();
                return;
            }

            EfetuarPagamento(atendimento);
        }

        /// <summary>
        /// Total with services and open amount with services both come from the helper and feed the
        /// validating overload.
        /// </summary>
        private AtendimentoTempVW EfetuarPagamento(AtendimentoTempVW atendimento)
        {
            var valorTotal = AtendimentoMesaHelper.GetValorTotalComServicos(atendimento);
            var valorEmAberto = AtendimentoMesaHelper.GetValorTotalLiquidoComServicos(atendimento);

            return EfetuarPagamento(atendimento, valorTotal, valorEmAberto);
        }

        /// <summary>
        /// Returns the updated atendimento when it stays open, or null when it was closed or the
        /// flow was handed off. Validation, an optional partial split to another comanda, the
        /// payment dialog with business callbacks, then closing or reloading.
        /// </summary>
        private AtendimentoTempVW EfetuarPagamento(AtendimentoTempVW atendimento, decimal valorTotal, decimal valorEmAberto)
        {
            // The open amount must be positive and not above the total. Example: total 100 and
            // open 120 throws, and open 0 throws as well.
            if (valorTotal < valorEmAberto || valorEmAberto <= decimal.Zero)
            {
                throw AtendimentoMesaHelper.AtendimentoComValorEmAbertoInvalidoException(valorEmAberto);
            }
            //---
            var comanda = atendimento.Comanda;
            //---
            if (IsEntrega(comanda) == false &&
                //condição de produto que será transferido
                (((atendimento.TotalItens > decimal.One) || //Mais de um item
                //ou um item com mais de uma unidade
                (atendimento.TotalItens == decimal.One && atendimento.QuantidadeTotalItens > decimal.One)) &&
                //Confirmado seleção de itens para transferência
                FrmAtendimentoMesaEfetuaTransferencia.SelecionarItensParaPagamento(atendimento, out var comandaDestino, out var itensParaTransferir)))
            {
                //---
                //Alguns itens serão transferidos para outra comanda que será feito o pagamento.
                if (itensParaTransferir.Sum(i => i.PrecoVenda * i.Quantidade) < valorEmAberto)
                {
                    // The moved items form an atendimento on comandaDestino. That one is closed,
                    // and the closing goes through its own payment flow.
                    var novaComanda = AtendimentoMesaHelper.EfetuarAtendimentoTranferencia(comandaDestino, atendimento, itensParaTransferir);
                    //Encerra atendimento da comanda destino para efetuar o pagamento.
                    EncerrarAtendimentoAposTranferenciaParaPagamento(novaComanda);
                    //Return null, sendo que é necessário realizar pagamento por outra comanda e depois seleciona-la.
                    return null;
                }
            }
            //---
            var efetuaPagamentoNaoFiscalActionBusinessArgs = new EfetuaPagamentoNaoFiscalActionBusinessArgs()
            {
                OnSetTitle = () => GetPagamentoInfo(comanda),
                OnEfetuaPagamento = args => OnEfetuaPagamento(args, atendimento),
                OnConcretizaPagamento = OnConcretizaPagamento,
                OnConcluiPagamento = args => OnConcluiPagamento(args, atendimento),
                OnEfetuaPagamentoSistemaGestor = OnEfetuaPagamentoSistemaGestor,
                OnPagamentoConcluido = OnPagamentoConcluido
            };
            //Apenas Mesa/Comanda, delivery não imprimi.
            if (IsEntrega(comanda) == false)
            {
                // The receipt callback is set only for non-delivery comandas, so a delivery
                // payment prints no receipt.
                efetuaPagamentoNaoFiscalActionBusinessArgs.OnImprimiComprovantesPagamento = args => OnImprimiComprovantesPagamento(args, atendimento);
            }
            //---
            bool isPagamentoComFiscal;
            // A dialog that returns false means nothing was paid. The atendimento stays as it is
            // and the caller gets null.
            if (FrmPagamentoNaoFiscal.EfetuarPagamentoAtendimento(atendimento.Cliente, valorEmAberto, efetuaPagamentoNaoFiscalActionBusinessArgs, out isPagamentoComFiscal) == false)
            {
                return null;
            }
            //---
            else if (isPagamentoComFiscal == false && IsEntrega(comanda) == false) //Se não tem fiscal e não é delivery, foi realizado o pagamento total do atendimento.
            {
                // A non-delivery payment without a fiscal document is taken as full settlement
                // here, so the atendimento is closed and null is returned.
                EncerrarAtendimento(atendimento);
                return null;
            }
            else
            {
                // Otherwise the atendimento stays open. It is read again and shown, and returned
                // so that ImprimirControleEntrega can go on with it.
                var atendimentoAtualizado = GetAtendimentoAtualizado();
                ReCarregarPanelAtendimentoOperacao(atendimentoAtualizado);
                return atendimentoAtualizado;
            }
        }

        private void OnEfetuaPagamento(EfetuaPagamentoNaoFiscalBusinessArgs args, AtendimentoTempVW atendimento)
        {
            // Sets the text of the payment operation from the type of the atendimento.
            args.Operacao.Descricao = AtendimentoMesaHelper.GetAtendimentoTipoPagamentoDescription(atendimento);
        }

        private EcfLancamentoNaoFiscalVO OnConcretizaPagamento(ConcretizaPagamentoNaoFiscalBusinessArgs args)
        {
            // The open atendimento is read from the operation panel at this time, not from the
            // value that started the payment.
            var atendimento = GetAtendimento();
            //---
            string numeroSerie = AppConfig.Ambiente.NumeroSerie;
            //---
            FinanceiroRegistradoraAberturaVO aberturaCaixa = FinanceiroRegistradoraMovimentoBusiness.GetAberturaNaoEncerrada(args.Operador);
            //---
            return ComprovanteNaoFiscalBusiness.EfetuarPagamentoAtendimentoGourmet(args.EntityManager, args.LancamentoNaoFiscal, aberturaCaixa, args.Operacao, args.PagamentoNaoFiscalArgsList, atendimento, numeroSerie);
        }

        /// <summary>
        /// A print failure after a finished payment does not undo it. It only shows a warning that
        /// the payment ended but the receipts failed.
        /// </summary>
        private void OnImprimiComprovantesPagamento(ImprimiComprovantesPagamentoNaoFiscalBusinessArgs args, AtendimentoTempVW atendimento)
        {
            try
            {
                PrintEngineHelper.ImprimirCupomPagamentoAtendimentoGourmet(atendimento, args.Operador, args.PagamentoNaoFiscalArgsList);
            }
            catch (Exception ex)
            {
                ShowWarning(MethodBase.GetCurrentMethod(), $"{GetPagamentoInfo(atendimento.Comanda)} concluído, porém houve falha ao imprimir comprovantes:{NewLine(1)}{ex.Message}");
            }
        }

        private void OnConcluiPagamento(ConcluiPagamentoNaoFiscalBusinessArgs args, AtendimentoTempVW atendimento)
        {
            // Only non-delivery payments are limited to the open amount. Example: total 50 and
            // paid 60 throws for a comanda but is accepted for a delivery.
            if (IsEntrega(atendimento) == false && args.ValorPago > args.ValorTotal)
            {
                throw new InvalidOperationException($"Não é permitido efetuar {GetPagamentoInfo(atendimento.Comanda)} superior ao valor em aberto.");
            }
        }

        private double? OnEfetuaPagamentoSistemaGestor(EfetuaPagamentoNaoFiscalSistemaGestorBusinessArgs args)
        {
            FinanceiroRegistradoraMovimentacaoVO movimentacaoCaixa;
            AtendimentoPagamentoVO atendimentoPagamento;
            // The read context is disposed before the remote posting, so no connection stays open
            // during that call.
            using (var emRead = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                double operacaoId = (double)args.LancamentoNaoFiscal.Operacao.Id;
                movimentacaoCaixa = FinanceiroRegistradoraMovimentoBusiness.GetMovimentacaoByOperacaoId(emRead, operacaoId);
                atendimentoPagamento = AtendimentoGourmetBusiness.GetPagamentoAtendimento(emRead, operacaoId);
            }
            //---
            return AtendimentoMesaHelper.EfetuarRecebimentoParcialAtendimento(args.LancamentoNaoFiscal, args.OperacaoPagamentoList, movimentacaoCaixa, atendimentoPagamento);
        }

        private void OnPagamentoConcluido(EcfLancamentoNaoFiscalVO lancamentoNaoFiscal, double? idGestorResult)
        {
            // The local record is marked as sent only when both the record and the server id
            // exist. Otherwise its state is left unchanged.
            if (lancamentoNaoFiscal == null || idGestorResult == null)
            {
                return;
            }

            ComprovanteNaoFiscalBusiness.AlterarEstadoLancamentoNaoFiscal((double)lancamentoNaoFiscal.Id, OperacaoNaoFiscalEstadoEnum.TransmitidoSistemaGestor);
        }

        private string GetPagamentoInfo(ComandaVO comanda)
        {
            // Text that describes the payment for this comanda, used as dialog title and in
            // messages.
            return AtendimentoMesaHelper.GetAtendimentoTipoPagamentoDescription(comanda);
        }

        #endregion EfetuarPagamento

        #region ImprimirAtendimento

        /// <summary>
        /// Asks for the party size and the type of conference, then in a task sends the new size if
        /// it changed or else reads the atendimento again, checks it and prints one copy. The
        /// operation panel is reloaded with the result.
        /// </summary>
        private void ImprimirAtendimento()
        {
            SetFocus();
            var atendimento = GetAtendimentoValido();
            int numeroIntegrantes = AtendimentoMesaHelper.GetNumeroIntegrantesInputBox(atendimento.NumeroIntegrantes);

            AtendimentoMesaConferenciaTipoEnum atendimentoMesaConferenciaTipo;
            // Cancelling the type choice prints nothing, even after a party size was entered.
            if (FrmAtendimentoMesaConferenciaMenuTipo.SelecionarConferenciaTipo(out atendimentoMesaConferenciaTipo) == false)
            {
                return;
            }
            //---
            var atendimentoIndentificado = this.RunTask("Imprimindo atendimento", () =>
            {
                double atendimentoId = (double)atendimento.Id;
                // The party size is sent only when it differs from the stored value, which saves a
                // server update. Example: stored 4 and entered 4 only reads the atendimento again.
                var atendimentoReceived = numeroIntegrantes != atendimento.NumeroIntegrantes ?
                     AtendimentoMesaHelper.InformarNumeroIntegrantesAtendimento(atendimento, numeroIntegrantes) :
                     AtendimentoMesaHelper.ReceiveAndGetAtendimento(atendimento);
                //---
                AtendimentoMesaHelper.ChecarSeAtendimentoEstaValido(atendimentoReceived, atendimentoId);
                //---
                PrintEngineHelper.ImprimirCupomAtendimentoGourmet(atendimentoId, atendimentoMesaConferenciaTipo, (short)1, false);
                //---
                return atendimentoReceived;
            });
            ReCarregarPanelAtendimentoOperacao(atendimentoIndentificado);
        }

        #endregion ImprimirAtendimento

        #region Informar Comprador/Descrição

        /// <summary>
        /// Asks for the buyer or description text, sends it in a task and reloads the operation
        /// panel with the server's answer. A cancelled dialog sends nothing.
        /// </summary>
        private void InformarCompradorDescricaoAtendimento()
        {
            SetFocus();
            //---
            var atendimento = GetAtendimentoValido();
            //---
            string comprador;
            if (FrmIdentificaComprador.IdentificarCompradorAtendimentoGourmet(atendimento, out comprador) == false)
            {
                SetFocus();
                return;
            }
            //---
            var atendimentoCompradorDescricao = this.RunTask("Informando comprador/descrição do atendimento", ()
                => AtendimentoMesaHelper.InformarCompradorOuDescricaoAtendimento(atendimento, comprador));
            ReCarregarPanelAtendimentoOperacao(atendimentoCompradorDescricao);
        }

        #endregion Informar Comprador/Descrição

        #region Informar Observação

        /// <summary>
        /// Same pattern as the buyer text, for the observation of the atendimento.
        /// </summary>
        private void InformarObservacaoAtendimento()
        {
            SetFocus();
            //---
            var atendimento = GetAtendimentoValido();
            string observacaoResult;
            if (FrmAtendimentoMesaObservacao.InformaObservacao(atendimento, out observacaoResult) == false)
            {
                SetFocus();
                return;
            }
            //---
            var atendimentoCompradorDescricao = this.RunTask("Informando observação do atendimento", ()
                => AtendimentoMesaHelper.InformarObservacaoAtendimento(atendimento, observacaoResult));
            ReCarregarPanelAtendimentoOperacao(atendimentoCompradorDescricao);
        }

        #endregion Informar Observação

        #region IdentificarEntregador

        /// <summary>
        /// Sends the entregador id, or null when no entregador is given, and reloads the panel. The
        /// returned atendimento lets ImprimirControleEntrega go on.
        /// </summary>
        private AtendimentoTempVW IdentificarEntregador(AtendimentoTempVW atendimento, EntregadorVO entregador)
        {
            var atendimentoIndentificado = this.RunTask("Identificando entregador do atendimento", ()
                => AtendimentoMesaHelper.IdentificarEntregadorAtendimentoDelivery(atendimento, entregador?.Id));
            ReCarregarPanelAtendimentoOperacao(atendimentoIndentificado);
            return atendimentoIndentificado;
        }

        #endregion IdentificarEntregador

        #region ImprimirControleEntrega

        /// <summary>
        /// Prepares and prints a delivery control. Any unsent order is sent, payment is asked for
        /// when needed, an entregador is set, the closing checks run and the configured number of
        /// copies is printed. Any step returning null or a false check stops the flow with the
        /// focus restored.
        /// </summary>
        private void ImprimirControleEntrega()
        {
            SetFocus();
            var atendimento = GetAtendimentoValido();
            (bool contemAtendimentoPedidoNaoEnviado, var atendimentoPedidoNaoEnviado) = ContemAtendimentoPedidoNaoEnviado(atendimento);
            if (contemAtendimentoPedidoNaoEnviado && (atendimento = EnviarPedido(atendimento, atendimentoPedidoNaoEnviado)) == null)
            {
                SetFocus();
                return;
            }
            //---
            decimal valorTotalSemFeriado = AtendimentoGourmetBusiness.GetAtendimentoFaturamentoValorTotal(atendimento);
            //---
            if (valorTotalSemFeriado == decimal.Zero && (atendimento = EfetuarPagamento(atendimento)) == null)
            {
                // A delivery whose invoiced total is zero goes through payment first.
                SetFocus();
                return;
            }
            //---
            decimal valorAtendimentoEmAberto = AtendimentoMesaHelper.GetValorTotalLiquidoComServicos(atendimento);
            // An amount still open after that leads to payment again. Example: fully paid in the
            // step above gives open 0 and no second dialog.
            if (valorAtendimentoEmAberto > decimal.Zero && (atendimento = EfetuarPagamento(atendimento)) == null)
            {
                SetFocus();
                return;
            }
            //---
            int totalEntregadores = EntregadorBusiness.TotalEntregadores();
            // With no entregador registered this step is skipped. With exactly one it is used
            // without asking, and with more a dialog chooses. Only an entregador different from
            // the current one is sent to the server.
            if (totalEntregadores > 0)
            {
                EntregadorVO entregador;
                if (totalEntregadores == 1)
                {
                    entregador = EntregadorBusiness.GetPrimeiroEntregador();
                }
                else if (FrmIdentificaEntregador.SelecionarEntregador(atendimento.Entregador, out entregador) == false)
                {
                    SetFocus();
                    return;
                }
                //---
                if (entregador.Id != atendimento.Entregador?.Id && (atendimento = IdentificarEntregador(atendimento, entregador)) == null)
                {
                    SetFocus();
                    return;
                }
            }
            //---
            if (AtendimentoMesaHelper.ChecarIntegridadeAtendimentoEncerramento(atendimento, "Controle de Entrega") == false)
            {
                SetFocus();
                return;
            }
            //---
            RunTask("Imprimindo controle de entrega", () =>
            {
                // The number of copies comes from configuration and is converted to short for the
                // print call.
                short qtdeVias = Convert.ToInt16(AppConfig.Venda.VendaQtdeViasControleEntrega);
                PrintEngineHelper.ImprimirCupomAtendimentoGourmet((double)atendimento.Id.Value, AtendimentoMesaConferenciaTipoEnum.Completo, qtdeVias, false);
            });
        }

        #endregion ImprimirControleEntrega

        #region BloquearComanda

        /// <summary>
        /// Rejects a comanda that is already locked, asks for a supervisor, then locks in a task.
        /// With an atendimento returned the panel shows it. Otherwise the panel refreshes itself.
        /// </summary>
        private void BloquearComanda()
        {
            SetFocus();
            var comanda = PanelOperacao.GetComandaAtualizada();
            AtendimentoMesaHelper.ChecarSeComandaEstaBloqueada(comanda);
            //---
            if (AutenticarSupervisor($"Bloqueio de Comanda: " + GetComandaInfo(comanda)) == false)
            {
                SetFocus();
                return;
            }
            //---
            var atendimento = this.RunTask("Bloqueando comanda", () => AtendimentoMesaHelper.BloquearComanda(comanda));
            if (atendimento != null)
            {
                ReCarregarPanelAtendimentoOperacao(atendimento);
            }
            else
            {
                AtualizarReCarregarPanelAtendimentoOperacao();
            }
        }

        #endregion BloquearComanda

        #region AlterarComanda

        /// <summary>
        /// Choose the target comanda first, then get supervisor authorisation, then the server
        /// change. The panel is reloaded with the atendimento now on the new comanda.
        /// </summary>
        private void AlterarComanda()
        {
            SetFocus();
            ComandaVO comanda = PanelOperacao.Comanda;
            //---
            ComandaVO comandaNova;
            if (FrmAtendimentoMesaTrocaMesa.SelecionarComanda(comanda, out comandaNova) == false)
            {
                SetFocus();
                return;
            }
            //---
            if (AutenticarSupervisor("Alteração de Comanda: " + GetComandaInfo(comanda)) == false)
            {
                SetFocus();
                return;
            }
            //---
            var atendimento = this.RunTask("Alterando comanda", () => AtendimentoMesaHelper.AlterarComandaNoSistemaGestor(GetAtendimentoValido(), comandaNova));
            ReCarregarPanelAtendimentoOperacao(atendimento);
        }

        #endregion AlterarComanda

        #region EfetuarTransferencia

        /// <summary>
        /// Needs supervisor authorisation for a locked comanda, then the item choice, then a
        /// supervisor again for the transfer. After the transfer the target comanda is opened, and
        /// the returned comanda is loaded like any comanda picked from the list.
        /// </summary>
        private void EfetuarTransferencia()
        {
            SetFocus();
            var atendimento = GetAtendimentoValido();
            if (AutenticarSupervisorSeComandaEstivarBloqueada(atendimento, "Transferência de Item(s) de Atendimento") == false)
            {
                SetFocus();
                return;
            }

            if (FrmAtendimentoMesaEfetuaTransferencia.SelecionarItensParaTransferencia(atendimento, out var comandaDestino, out var itensParaTransferir) == false)
            {
                SetFocus();
                return;
            }
            //---
            if (FrmAutenticaPessoa.AutenticarSupervisor(this, "Atendimento", "Transferência de Item(s) de Comanda") == false)
            {
                SetFocus();
                return;
            }
            //---
            ComandaVO atendimentoNovoComanda = AtendimentoMesaHelper.EfetuarAtendimentoTranferencia(comandaDestino, atendimento, itensParaTransferir);
            CarregarPanelAtendimentoOperacao(atendimentoNovoComanda);
        }

        #endregion EfetuarTransferencia

        #region InformarLocalizacao

        /// <summary>
        /// Only changes the location in the operation panel. A cancelled prompt leaves it
        /// unchanged.
        /// </summary>
        private void InformarLocalizacao()
        {
            SetFocus();
            //---
            LocalizacaoComandaVO localizacao = PanelOperacao.Localizacao;
            LocalizacaoComandaVO localizacaoResult = AtendimentoMesaHelper.GetLocalizacaoInputBox(localizacao);
            if (localizacaoResult == null)
            {
                SetFocus();
                return;
            }

            PanelOperacao.InformarLocalizacao(localizacaoResult);
        }

        #endregion InformarLocalizacao

        #region EfetuarConsulta

        /// <summary>
        /// Receives atendimentos in a task first, so the query form lists current data. The chosen
        /// atendimento is opened directly.
        /// </summary>
        private void EfetuarConsulta()
        {
            this.RunTask("Atualizando atendimento(s)", () =>
            {
                AtendimentoMesaHelper.ReceiveAtendimentos();
            });
            //---
            AtendimentoTempVW atendimento;
            if (FrmAtendimentoMesa.EfetuarConsulta(out atendimento) == false)
            {
                SetFocus();
            }
            else
            {
                CarregarPanelAtendimentoOperacao(atendimento);
            }
        }

        #endregion EfetuarConsulta

        #region EfetuarPedido

        /// <summary>
        /// Opens the order screen. Outside the gourmet order mode the list is hidden and emptied
        /// during the screen, and finally restores the layout even when the screen throws.
        /// Afterwards gourmet mode goes to the admin tab and the normal mode reloads the list.
        /// </summary>
        private void EfetuarPedido(bool isPesarRapido)
        {
            try
            {
                if (IsModoGourmetPedido == false)
                {
                    EsconderPnllLayout();
                    pnlGridComandas.ClearItems();
                }

                FrmAtendimentoMesaEfetuaPedido.EfetuarPedido(this, isPesarRapido);
            }
            finally
            {
                if (IsModoGourmetPedido == false)
                {
                    MostrarPnllLayout();
                }
            }
            //---
            if (IsModoGourmetPedido)
            {
                FrmMain.AtivarAbaAdm();
            }
            else
            {
                txtComandasPesquisa.Focus();
                txtComandasPesquisa.SelectAll();
                AtualizarGrid();
            }
        }

        #endregion EfetuarPedido

        /// <summary>
        /// Same structure as EfetuarPedido, for the express self-service screen and its mode flag.
        /// </summary>
        private void AtendimentoExpress()
        {
            try
            {
                if (IsModoGourmetAtendimentoExpress == false)
                {
                    EsconderPnllLayout();
                    pnlGridComandas.ClearItems();
                }

                FrmAtendimentoGourmetAutoAtendimento.AtendimentoExpress();
            }
            finally
            {
                if (IsModoGourmetAtendimentoExpress == false)
                {
                    MostrarPnllLayout();
                }
            }
            //---
            if (IsModoGourmetAtendimentoExpress)
            {
                FrmMain.AtivarAbaAdm();
            }
            else
            {
                txtComandasPesquisa.Focus();
                txtComandasPesquisa.SelectAll();
                AtualizarGrid();
            }
        }

        #region EnviarPedido

        /// <summary>
        /// Sends the last open order of the logged-in vendor for the open atendimento.
        /// </summary>
        private void EnviarPedido()
        {
            SetFocus();
            var atendimento = GetAtendimentoValido();
            var atendimentoPedido = GetUltimoAtendimentoPedidoAbertoVendedorLogadoValido(atendimento);
            //---
            EnviarPedido(atendimento, atendimentoPedido);
        }

        /// <summary>
        /// What the send task returns to the UI: the updated atendimento, a further order still
        /// pending, and a print error to show after the task.
        /// </summary>
        private sealed class EnvioPedidoResult
        {
            public AtendimentoTempVW Atendimento { get; set; }
            public AtendimentoMesaPedidoTempVO AtendimentoPedidoPendente { get; set; }
            public string MsgFalhaImpressao { get; set; }
        }

        /// <summary>
        /// Returns the updated atendimento, or null when authorisation fails or the server returns
        /// nothing. Further pending orders of the vendor are sent one after another by recursion
        /// until none is left, and only the last result is shown in the panel.
        /// </summary>
        private AtendimentoTempVW EnviarPedido(AtendimentoTempVW atendimento, AtendimentoMesaPedidoTempVO atendimentoPedido)
        {
            ComandaVO comanda = atendimento.Comanda;
            if (AutenticarSupervisorSeComandaEstivarBloqueada(comanda, "Envio de Pedido") == false)
            {
                SetFocus();
                return null;
            }
            //---
            bool isImpressaoComandaPeloGestor = AppConfig.Restaurante.IsImpressaoComandaPeloGestor;
            // Settings are read before the task, so the task body only uses local values.
            bool isGerarChamadaSenhaComanda = AppConfig.Restaurante.IsImprimirSenhaComanda;
            bool isImprimirComandaAtendimento = AppConfig.Restaurante.IsImprimirComandaAtendimento;
            bool isSolicitarSeDesejaImprimirComanda = AppConfig.Restaurante.IsSolicitarSeDesejaImprimirComanda;
            //---
            Func<bool> funcImprimirComandaDialog = () =>
            {
                // A printing gestor or disabled printing means no print. Printing without a prompt
                // means print. Otherwise the user is asked.
                if (isImpressaoComandaPeloGestor || isImprimirComandaAtendimento == false)
                {
                    return false;
                }
                //---
                else if (isSolicitarSeDesejaImprimirComanda == false)
                {
                    return true;
                }
                else
                {
                    // This lambda runs inside the send task, so the question is shown through
                    // InvokeIfRequired on the panel's thread.
                    var dialogResult = this.InvokeIfRequired(panel => PMessageBox.Show(panel, "Deseja imprimir o cupom do Pedido?", "Informação", MessageBoxButtons.YesNo, MessageBoxIcon.Question));
                    return dialogResult == DialogResult.Yes;
                }
            };
            //---
            #region enviarAtendimento
            Func<EnvioPedidoResult> func = () =>
            {
                // AutenticarSupervisor is passed in so that the helper can ask for authorisation
                // during the send.
                var atendimentoEnviado = AtendimentoMesaHelper.EnviarAtendimentoPedidoNoSistemaGestor(atendimentoPedido, isImpressaoComandaPeloGestor, isGerarChamadaSenhaComanda, AutenticarSupervisor);
                //---
                if (atendimentoEnviado == null)
                {
                    return null;
                }
                //---
                var result = new EnvioPedidoResult() { Atendimento = atendimentoEnviado };
                //---
                if (funcImprimirComandaDialog())
                {
                    try
                    {
                        PrintEngineHelper.ImprimirCupomComanda((double)atendimentoEnviado.Id.Value, atendimentoPedido.Id);
                    }
                    catch (Exception ex)
                    {
                        // A print failure does not fail the send. It is kept and shown after the
                        // task.
                        result.MsgFalhaImpressao = ExceptionUtils.GetMessages(ex);
                    }
                }
                //---
                var (atendimentoPedidoPendente, isContemInformacoes) = AtendimentoMesaHelper.GetUltimoAtendimentoPedidoAbertoVendedorLogado(atendimentoEnviado);
                // Another order is carried forward only when it holds data to send.
                if (atendimentoPedidoPendente != null && isContemInformacoes)
                {
                    result.AtendimentoPedidoPendente = atendimentoPedidoPendente;
                }
                //---
                return result;
            };
            #endregion
            var envioPedidoResult = this.RunTask("Enviando pedido", func);
            SetFocus();
            // The item grid is cleared after every attempt, also when the send returned nothing,
            // so the next reload fills it.
            PanelOperacao.GridPanelAtendimentoItem.ClearItems();
            //---
            if (envioPedidoResult == null)
            {
                return null;
            }
            else
            {
                if (string.IsNullOrEmpty(envioPedidoResult.MsgFalhaImpressao) == false)
                {
                    ShowWarning(envioPedidoResult.MsgFalhaImpressao);
                }
                //---
                if (envioPedidoResult.AtendimentoPedidoPendente != null)
                {
                    // Recursion goes on with the updated atendimento, and the panel is reloaded
                    // only at the end of the chain.
                    return EnviarPedido(envioPedidoResult.Atendimento, envioPedidoResult.AtendimentoPedidoPendente);
                }
                //---
                ReCarregarPanelAtendimentoOperacao(envioPedidoResult.Atendimento);
                return envioPedidoResult.Atendimento;
            }
        }

        #endregion EnviarPedido

        #region CancelarPedido

        /// <summary>
        /// Cancels the last open order of the logged-in vendor for the open atendimento.
        /// </summary>
        private void CancelarPedido()
        {
            SetFocus();
            var atendimento = GetAtendimentoValido();
            var atendimentoPedido = GetUltimoAtendimentoPedidoAbertoVendedorLogadoValido(atendimento);
            //---
            CancelarPedido(atendimento, atendimentoPedido);
        }

        /// <summary>
        /// Carries the updated atendimento and any further pending order from the cancel task to
        /// the UI.
        /// </summary>
        private sealed class CancelamentoPedidoResult
        {
            public AtendimentoTempVW Atendimento { get; set; }
            public AtendimentoMesaPedidoTempVO AtendimentoPedidoPendente { get; set; }
        }

        /// <summary>
        /// Checks locking, asks for confirmation, cancels in a task and then either goes on with
        /// the next pending order by recursion or reloads the panel. Answering anything other than
        /// Yes keeps the order.
        /// </summary>
        private void CancelarPedido(AtendimentoTempVW atendimento, AtendimentoMesaPedidoTempVO atendimentoPedido)
        {
            ComandaVO comanda = atendimento.Comanda;
            if (AutenticarSupervisorSeComandaEstivarBloqueada(comanda, "Cancelamento de Pedido") == false)
            {
                SetFocus();
                return;
            }
            //---
            if (PMessageBox.Show(FrmMain, "Deseja cancelar o Pedido?"
                    + NewLine(2) + "Comanda: " + GetComandaInfo(comanda) + "."
                    , "Atenção", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                SetFocus();
                return;
            }
            //---
            Func<CancelamentoPedidoResult> func = () =>
            {
                var result = new CancelamentoPedidoResult();
                // With no result from the server, the result stays empty and no pending order is
                // looked up.
                var atendimentoCancelado = AtendimentoMesaHelper.CancelarAtendimentoPedidoNoSistemaGestor(atendimentoPedido);
                if (atendimentoCancelado != null)
                {
                    result.Atendimento = atendimentoCancelado;
                    var (atendimentoPedidoPendente, isContemInformacoes) = AtendimentoMesaHelper.GetUltimoAtendimentoPedidoAbertoVendedorLogado(atendimentoCancelado);
                    if (atendimentoPedidoPendente != null && isContemInformacoes)
                    {
                        result.AtendimentoPedidoPendente = atendimentoPedidoPendente;
                    }
                }
                return result;
            };
            //---
            var cancelamentoPedidoResult = this.RunTask("Cancelando pedido", func);
            SetFocus();
            PanelOperacao.GridPanelAtendimentoItem.ClearItems();
            //---
            if (cancelamentoPedidoResult.AtendimentoPedidoPendente != null)
            {
                // Each further pending order asks again for confirmation, because the recursion
                // repeats the dialog.
                CancelarPedido(cancelamentoPedidoResult.Atendimento, cancelamentoPedidoResult.AtendimentoPedidoPendente);
            }
            else
                ReCarregarPanelAtendimentoOperacao(cancelamentoPedidoResult.Atendimento);
        }

        #endregion CancelarPedido

        #region NovoDelivery

        /// <summary>
        /// Identification with null starts a new delivery. The created atendimento is opened in the
        /// operation panel.
        /// </summary>
        private void NovoDelivery()
        {
            AtendimentoIdentificaConsumidorDelivery identificacaoConsumidor;
            if (FrmIdentificaConsumidorDelivery.IdentificarConsumidor(null, out identificacaoConsumidor) == false)
            {
                SetFocus();
                return;
            }

            AtendimentoTempVW atendimento = this.RunTask("Iniciando novo atendimento", ()
                => AtendimentoMesaHelper.IdentificarConsumidorAtendimentoDeliveryNoSistemaGestor(identificacaoConsumidor));
            CarregarPanelAtendimentoOperacao(atendimento);
        }

        /// <summary>
        /// Same dialog as for a new delivery, but prefilled with the current atendimento. The panel
        /// is reloaded with the updated one.
        /// </summary>
        private void IdentificarConsumidorDelivery(AtendimentoTempVW atendimento)
        {
            AtendimentoIdentificaConsumidorDelivery identificacaoConsumidor;
            if (FrmIdentificaConsumidorDelivery.IdentificarConsumidor(atendimento, out identificacaoConsumidor) == false)
            {
                SetFocus();
                return;
            }

            var atendimentoIdentificado = this.RunTask("Identificando consumidor do atendimento", ()
                => AtendimentoMesaHelper.IdentificarConsumidorAtendimentoDeliveryNoSistemaGestor(identificacaoConsumidor));
            ReCarregarPanelAtendimentoOperacao(atendimentoIdentificado);
        }

        #endregion NovoDelivery

        #region PanelAtendimentoMesaOperacaoArgs

        /// <summary>
        /// Input for loading the operation panel: a comanda without an atendimento, or an
        /// atendimento. The customer is set apart from these because both cases may carry one.
        /// </summary>
        private sealed class PanelAtendimentoMesaOperacaoArgs
        {
            public ClienteVO Cliente { get; set; }
            public ComandaVO Comanda { get; set; }
            public AtendimentoTempVW Atendimento { get; set; }

            public PanelAtendimentoMesaOperacaoArgs(ComandaVO comanda)
            {
                Comanda = comanda;
            }

            public PanelAtendimentoMesaOperacaoArgs(AtendimentoTempVW atendimento)
            {
                Atendimento = atendimento;
            }
        }

        #endregion PanelAtendimentoMesaOperacaoArgs

        #region GridRowMapa_Events

        /// <summary>
        /// A click or Enter on a row opens that comanda. Errors are shown and do not escape the
        /// grid event.
        /// </summary>
        private void GridRowMapa_Click(object sender, EventArgs e)
        {
            try
            {
                CarregarPanelAtendimentoOperacao((UcGridItemAtendimentoMapa)sender);
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void GridRowMapa_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Enter)
                {
                    e.Handled = true;
                    CarregarPanelAtendimentoOperacao((UcGridItemAtendimentoMapa)sender);
                }
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        #endregion GridRowMapa_Events

        #region AtendimentoMesaMapaComparer

        /// <summary>
        /// Two map entries count as equal when their ComandaId is equal, which lets Distinct keep
        /// one entry per comanda. A null entry has hash 0 and equals only another null.
        /// </summary>
        private sealed class AtendimentoMesaMapaComparer : IEqualityComparer<AtendimentoMesaMapa>
        {
            public bool Equals(AtendimentoMesaMapa x, AtendimentoMesaMapa y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (x is null || y is null) return false;
                return x.ComandaId == y.ComandaId;
            }

            public int GetHashCode(AtendimentoMesaMapa obj)
            {
                if (obj is null) return 0;
                return obj.ComandaId.GetHashCode();
            }
        }

        #endregion AtendimentoMesaMapaComparer

        #region UcGridItemAtendimentoMapa

        /// <summary>
        /// Seleciona a comanda do grid selecionado.
        /// </summary>
        internal void SelecionarComanda()
        {
            // Opens the comanda that the operation panel lets the user select.
            CarregarPanelAtendimentoOperacao(PanelOperacao.SelecionarComanda());
        }

        /// <summary>
        /// Mostra painel de ações para o atendimento mesa
        /// </summary>
        /// <returns></returns>
        private PanelAtendimentoMesaAcoes GetPanelAtendimentoMesaAcoes()
        {
            // Reuses the instance created in InitComponent, so all handlers wired there stay
            // attached.
            panelAtendimentoMesaAcoes = panelAtendimentoMesaAcoes ?? new PanelAtendimentoMesaAcoes();
            return panelAtendimentoMesaAcoes;
        }

        private bool GetIsEmOperacao()
        {
            // Compares the exact type of the single child of pnlContent. A subclass of the
            // operation panel would not count.
            return pnlContent.Controls[0].GetType() == typeof(PanelAtendimentoMesaOperacao);
        }

        private PanelAtendimentoMesaOperacao GetPanelAtendimentoOperacao()
        {
            // Created with a reference to this panel and filling the content area. Reused for
            // every comanda afterwards.
            return panelAtendimentoMesaOperacao = panelAtendimentoMesaOperacao ?? new PanelAtendimentoMesaOperacao(this) { Dock = DockStyle.Fill };
        }

        private int GetTempoAtualizarComandas()
        {
            // Positive values below 5 are raised to 5, so the list is refreshed at most every five
            // seconds. Example: 2 becomes 5, and 0 or a negative value keeps the timer off.
            int seconds = AppConfig.Restaurante.TempoAtualizarComandas;
            if (seconds > 0 && seconds < 5)
            {
                seconds = 5;
            }
            return seconds;
        }

        private void CarregarPanelAtendimentoOperacao(UcGridItemAtendimentoMapa item)
        {
            // Rows without a comanda do nothing.
            if (item?.Comanda == null) return;
            //---
            var cliente = ClienteHelper.IsClienteConsumidor(item.Cliente) ? null : item.Cliente;
            CarregarPanelAtendimentoOperacao(item.Comanda, cliente);
        }

        internal void CarregarPanelAtendimentoOperacao(ComandaVO comanda)
        {
            if (comanda == null) return;

            CarregarPanelAtendimentoOperacao(comanda, null);
        }

        /// <summary>
        /// Checks the customer, then locks the top buttons and loads in a task. An existing
        /// atendimento is checked for occupation by another customer. Without one, the customer
        /// bound to the comanda is checked for exclusivity and used when none was given, and then
        /// locking and occupation are checked. The continuation unlocks and opens the panel.
        /// </summary>
        private void CarregarPanelAtendimentoOperacao(ComandaVO comanda, ClienteVO cliente)
        {
            ClienteHelper.ChecarSeClienteConsumidorPadrao(cliente);
            // Locking pnlBotoes stops a second load from starting while this one runs. The
            // continuation always unlocks it, even on failure.
            DesabilitarControle(pnlBotoes);
            //---
            TaskUtils.RunContinueWith(() =>
            {
                var args = new PanelAtendimentoMesaOperacaoArgs(comanda);
                var atendimento = AtendimentoMesaHelper.ReceiveAndGetAtendimentoPorComanda(comanda);
                if (atendimento != null)
                {
                    AtendimentoMesaHelper.ChecarSeComandaEstaOcupadaPorClienteNaoConsumidor(comanda, atendimento, cliente);
                    args.Cliente = cliente;
                    args.Atendimento = atendimento;
                }
                else
                {
                    var clienteDaComanda = ClienteBusiness.GetClienteByComanda(comanda);
                    AtendimentoMesaHelper.ChecarSeComandaPossuiClienteExcluisivo(comanda, clienteDaComanda, cliente);
                    // The customer passed in wins. The comanda's own customer is used only when
                    // none was given.
                    cliente = cliente ?? clienteDaComanda;
                    // The locked and occupied checks apply only when a customer will be set on the
                    // new atendimento.
                    if (cliente != null)
                    {
                        AtendimentoMesaHelper.ChecarSeComandaEstaBloqueada(comanda);
                        AtendimentoMesaHelper.ChecarSeComandaEstaOcupadaPorClienteNaoConsumidor(comanda, cliente);
                    }
                    args.Cliente = cliente;
                }

                return args;
            }, result =>
            {
                try
                {
                    HabilitarControle(pnlBotoes);
                    SetFocus();
                    //---
                    if (result.IsCanceled)
                    {
                    }
                    else if (result.IsFaulted)
                    {
                        AnalisarExcecao(result.Exception);
                    }
                    else
                    {
                        CarregarPanelAtendimentoOperacao(result.Result);
                    }
                }
                catch (Exception ex)
                {
                    AnalisarExcecao(ex);
                }
            });
        }

        private void CarregarPanelAtendimentoOperacao(AtendimentoTempVW atendimento)
        {
            // Loads with the atendimento's own customer.
            CarregarPanelAtendimentoOperacao(new PanelAtendimentoMesaOperacaoArgs(atendimento) { Cliente = atendimento.Cliente });
        }

        /// <summary>
        /// Loads the panel by comanda or by atendimento. The content area is switched to it only
        /// after that, and then the group or product search starts.
        /// </summary>
        private void CarregarPanelAtendimentoOperacao(PanelAtendimentoMesaOperacaoArgs args)
        {
            if (args.Atendimento == null)
            {
                PanelOperacao.CarregarPanelAtendimentoOperacaoComComanda(args.Comanda, args.Cliente);
            }
            else
            {
                PanelOperacao.CarregarPanelAtendimentoOperacaoComAtendimento(args.Atendimento, args.Cliente);
            }
            //---
            CarregarPnlAtendimentoOperacao();
            PanelOperacao.CarregarGrupoOuEfetuarProdutoPesquisa();
        }

        #endregion GetComanda

        #region PanelComandaOperacao

        /// <summary>
        /// Reloads the open operation panel with an atendimento the server has returned.
        /// </summary>
        private void ReCarregarPanelAtendimentoOperacao(AtendimentoTempVW atendimento)
            => PanelOperacao.ReCarregarPanelAtendimentoOperacao(atendimento);

        /// <summary>
        /// The panel reads its atendimento again by itself, used when the server returned nothing
        /// to show.
        /// </summary>
        private void AtualizarReCarregarPanelAtendimentoOperacao()
            => PanelOperacao.AtualizarReCarregarPanelAtendimentoOperacao();

        #endregion PanelComandaOperacao

        #region Commons

        private void MostrarPnllLayout()
        {
            // Restores the whole layout after a full-screen order or express screen.
            MostrarControle(pnlLayout);
        }

        private void EsconderPnllLayout()
        {
            EsconderControle(pnlLayout);
        }


        /// <summary>
        /// Enter or the search trigger opens the selected row when one is selected. Otherwise it
        /// restarts paging at the first page and reloads the current tab with the typed text.
        /// </summary>
        private void TxtComandasPesquisa_TriggerClick(object sender, EventArgs e)
        {
            try
            {
                if (pnlGridComandas.CurrentItemIndex >= 0)
                {
                    CarregarPanelAtendimentoOperacao(pnlGridComandas.SelectedItem);
                }
                else
                {
                    _skip = 0;
                    pnlGridComandas.ResetPages();
                    AtualizarGrid();
                }
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// In operation it refreshes the open atendimento, in the list it reloads the current tab.
        /// </summary>
        private void BtnAtualizar_Click(object sender, EventArgs e)
        {
            try
            {
                if (IsEmOperacao)
                {
                    AtualizarReCarregarPanelAtendimentoOperacao();
                }
                else
                {
                    AtualizarGrid();
                }
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnAcoes_Click(object sender, EventArgs e)
        {
            try
            {
                // Shows the shared action panel anchored to the button that was clicked.
                this.PanelAcoes.Show((Control)sender);
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnVoltar_Click(object sender, EventArgs e)
        {
            try
            {
                Voltar();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Each button handler below runs one action and passes any exception to AnalisarExcecao,
        /// so a failure is reported and the panel stays usable.
        /// </summary>
        private void BtnEncerrar_Click(object sender, EventArgs e)
        {
            try
            {
                EncerrarAtendimento();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnCancelar_Click(object sender, EventArgs e)
        {
            try
            {
                CancelarAtendimento();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnConsumidor_Click(object sender, EventArgs e)
        {
            try
            {
                ConsultarCliente();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnEfetuarPedido_Click(object sender, EventArgs e)
        {
            try
            {
                EfetuarPedido(false);
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnEfetuarPedidoPesoRapido_Click(object sender, EventArgs e)
        {
            try
            {
                EfetuarPedido(true);
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnAutoAtendimento_Click(object sender, EventArgs e)
        {
            try
            {
                AtendimentoExpress();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnEfetuarPagamento_Click(object sender, EventArgs e)
        {
            try
            {
                EfetuarPagamento();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnImprimirAtendimento_Click(object sender, EventArgs e)
        {
            try
            {
                ImprimirAtendimento();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnImprimirControleEntrega_Click(object sender, EventArgs e)
        {
            try
            {
                ImprimirControleEntrega();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnBloquearComanda_Click(object sender, EventArgs e)
        {
            try
            {
                BloquearComanda();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnAlterarComanda_Click(object sender, EventArgs e)
        {
            try
            {
                AlterarComanda();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Public, unlike the other handlers, but it does the same: runs the transfer and reports
        /// errors.
        /// </summary>
        public void BtnEfetuarTransferencia_Click(object sender, EventArgs e)
        {
            try
            {
                EfetuarTransferencia();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnInformarLocalizacao_Click(object sender, EventArgs e)
        {
            try
            {
                InformarLocalizacao();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnConsultar_Click(object sender, EventArgs e)
        {
            try
            {
                EfetuarConsulta();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnEnviarPedido_Click(object sender, EventArgs e)
        {
            try
            {
                EnviarPedido();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnCancelarPedido_Click(object sender, EventArgs e)
        {
            try
            {
                CancelarPedido();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnNovoDelivery_Click(object sender, EventArgs e)
        {
            try
            {
                NovoDelivery();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnInformarCompradorDescricao_Click(object sender, EventArgs e)
        {
            try
            {
                InformarCompradorDescricaoAtendimento();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnInformarObservacao_Click(object sender, EventArgs e)
        {
            try
            {
                InformarObservacaoAtendimento();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Draws a 2-pixel silver frame around the search bar container, to which this handler is
        /// attached.
        /// </summary>
        private void TableLayoutPanel1_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawRectangle(e.Graphics, Color.Silver, 2);
        }

        /// <summary>
        /// Changing the "Ocupada" filter moves the focus to the search and reloads the Comandas tab
        /// at once.
        /// </summary>
        private void ChkSomenteComandaOcupada_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                txtComandasPesquisa.Focus();
                LblAbaComanda_Click();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Changing "Saiu para entrega" reloads the Delivery tab at once.
        /// </summary>
        private void ChkSomenteSaiuEntrega_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                txtComandasPesquisa.Focus();
                LblAbaDelivery_Click();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Both location filters use this handler. It only moves the focus, so the new filter takes
        /// effect on the next search or reload.
        /// </summary>
        private void ChkSomenteComanda_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                //---
                txtComandasPesquisa.Focus();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Lets code reload the Comandas tab as if its label had been clicked.
        /// </summary>
        private void LblAbaComanda_Click() => LblAbaComanda_Click(lblAbaComanda, EventArgs.Empty);

        /// <summary>
        /// Selects and saves the Comandas tab, clears the grid, sets the search margin and the
        /// payment label, marks the label as active, shows the tab's buttons and loads the list.
        /// </summary>
        private void LblAbaComanda_Click(object sender, EventArgs e)
        {
            try
            {
                SetAbaAberta(AbaSelecionada.Comanda);
                //---
                pnlGridComandas.ClearItems();
                txtComandasPesquisa.Margin = new Padding(10, 0, 10, 0);
                txtComandasPesquisa.Focus();
                // The same button is labelled for partial payment here and for invoicing on
                // Delivery.
                BtnEfetuarPagamento.Text = "Pagamento Parcial (F8)";
                MudarEstadoAba((Control)sender);
                MostrarBotoesAbaComanda();
                AtualizarGridComandas();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Lets code reload the Delivery tab as if its label had been clicked.
        /// </summary>
        private void LblAbaDelivery_Click() => LblAbaDelivery_Click(lblAbaDelivery, EventArgs.Empty);

        /// <summary>
        /// Delivery version of the tab switch, with a search margin of zero on the right and the
        /// Delivery buttons and query.
        /// </summary>
        private void LblAbaDelivery_Click(object sender, EventArgs e)
        {
            try
            {
                SetAbaAberta(AbaSelecionada.Delivery);
                //---
                pnlGridComandas.ClearItems();
                txtComandasPesquisa.Margin = new Padding(10, 0, 0, 0);
                txtComandasPesquisa.Focus();
                BtnEfetuarPagamento.Text = "Faturamento (F8)";
                MudarEstadoAba((Control)sender);
                MostrarBotoesAbaDelivery();
                AtualizarGridDeliverys();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Marks the clicked label as active (bold, underlined, featured colour, Tag "True") and
        /// every other label in the search bar as inactive. Labels are told apart by Text, so two
        /// labels with the same text would both count as active.
        /// </summary>
        private void MudarEstadoAba(Control control)
        {
            control.Font = new Font(control.Font, FontStyle.Bold | FontStyle.Underline);
            control.ForeColor = Tema.FontFeaturedColor;
            control.Tag = true.ToString();

            foreach (var label in pnlComandasPesquisa.Controls.OfType<Label>().ToArray())
            {
                if (label.Text != control.Text)
                {
                    label.Font = new Font(label.Font, FontStyle.Regular);
                    label.ForeColor = Color.Black;
                    label.Tag = false.ToString();
                }
            }
        }

        private void SetAbaAberta(AbaSelecionada value)
        {
            // The field and the saved preference are updated together, so CarregarPanelAtendimento
            // restores this tab next time.
            abaSelecionada = value;
            AppConfig.FormPreferences.WriteValue(this, ULTIMA_ABA_ABERTA_SECTION, EnumUtils.GetValueAsString(abaSelecionada));
        }

        private bool IsEntrega(AtendimentoTempVO atendimento) => AtendimentoGourmetBusiness.IsEntrega(atendimento);

        private bool IsEntrega(ComandaVO comanda) => AtendimentoGourmetBusiness.IsEntrega(comanda);

        private void HabilitarHeaderBar() => FrmMain.HabilitarHeaderBar();

        private void DesabilitarHeaderBar() => FrmMain.DesabilitarHeaderBar();

        /// <summary>
        /// Visibility goes through the shared extension method. The Enabled state is left
        /// unchanged.
        /// </summary>
        private void MostrarControle(Control control, bool b) => control.MostrarEsconderControle(b);

        private void MostrarControle(Control control) => MostrarControle(control, true);

        private void EsconderControle(Control control) => MostrarControle(control, false);

        /// <summary>
        /// Visible and Enabled together, for controls that must not be hidden yet usable.
        /// </summary>
        private void MostrarHabilitarControle(Control control, bool b)
        {
            control.Enabled = b;
            control.Visible = b;
        }

        /// <summary>
        /// Focus goes to the product search while a comanda is open and to the comanda search in
        /// the list.
        /// </summary>
        private void SetFocus()
        {
            if (IsEmOperacao)
            {
                PanelOperacao.TxtProdutoPesquisa.Focus();
            }
            else
            {
                txtComandasPesquisa.Focus();
            }
        }

        private string GetComandaInfo(ComandaVO comanda) => AtendimentoMesaHelper.GetComandaInfo(comanda);

        /// <summary>
        /// General supervisor authorisation, also passed to the order-send helper as a callback.
        /// </summary>
        private bool AutenticarSupervisor(string extra) => AtendimentoMesaHelper.AutenticarSupervisor(extra);

        /// <summary>
        /// Asks with the credential for cancelling an atendimento, which is stricter than the
        /// general check.
        /// </summary>
        private bool AutenticarSupervisorCancelamento(string extra) => FrmAutenticaPessoa.AutenticarSupervisor("Atendimento", extra, SupervisorCredencialEnum.AtendimentoCancelar);

        /// <summary>
        /// Called from outside with the item-cancel credential.
        /// </summary>
        internal bool AutenticarSupervisorCancelamentoItem(string extra) => FrmAutenticaPessoa.AutenticarSupervisor("Atendimento", extra, SupervisorCredencialEnum.AtendimentoCancelamentoItem);

        private decimal GetServicosValorTotal(decimal atendimentoValorTotal, bool isEntrega)
            => AtendimentoMesaHelper.GetServicosValorTotal(atendimentoValorTotal, isEntrega);

        private ComandaVO GetComandaAtualizada() => PanelOperacao.GetComandaAtualizada();

        private AtendimentoTempVW GetAtendimento() => PanelOperacao.GetAtendimento();

        private AtendimentoTempVW GetAtendimentoAtualizado() => PanelOperacao.GetAtendimentoAtualizado();

        private AtendimentoTempVW GetAtendimentoValido() => PanelOperacao.GetAtendimentoValido();

        private AtendimentoMesaPedidoTempVO GetUltimoAtendimentoPedidoAbertoVendedorLogadoValido(AtendimentoTempVW atendimento)
            => AtendimentoMesaHelper.GetUltimoAtendimentoPedidoAbertoVendedorLogadoValido(atendimento);

        /// <summary>
        /// Says whether there is an unsent order and returns it, so that payment and delivery print
        /// can send it first.
        /// </summary>
        private (bool contemAtendimentoPedidoNaoEnviado, AtendimentoMesaPedidoTempVO atendimentoPedidoNaoEnviado) ContemAtendimentoPedidoNaoEnviado(AtendimentoTempVW atendimento)
            => AtendimentoGourmetBusiness.ContemAtendimentoPedidoNaoEnviado(atendimento);

        private int GetQuantidadeComandasGrid()
        {
            // Rows per page. A value of zero or below falls back to 110.
            int result = AppConfig.Restaurante.QuantidadeComandasGrid;
            if (result <= 0) result = 110;
            return result;
        }

        internal static bool IsEnabled(Control control) => control.Enabled;

        /// <summary>
        /// Gate for shortcuts that apply only to the list.
        /// </summary>
        private bool IsEnabledAndNotInOperacao(Control control) => IsEnabled(control) && !IsEmOperacao;

        private bool IsEnabledAndInOperacao(Control control) => IsEnabled(control) && IsEmOperacao;

        /// <summary>
        /// Gate for shortcuts that apply only to an open comanda on the Comandas tab.
        /// </summary>
        private bool IsEnabledAndAbaComanda(Control control) => IsEnabledAndInOperacao(control) && IsAbaComanda;

        private bool IsEnabledAndAbaDelivery(Control control) => IsEnabledAndInOperacao(control) && IsAbaDelivery;

        /// <summary>
        /// Opens the query only when the flag is true, so that Ctrl+G opens it and Alt+G does not.
        /// </summary>
        private void EfetuarConsulta(bool b)
        {
            if (b)
            {
                EfetuarConsulta();
            }
        }

        /// <summary>
        /// Runs the work through BackgroundWorkerHelper with a status text and this panel as owner.
        /// </summary>
        private void RunTask(string msg, Action action) => BackgroundWorkerHelper.RunTask(this, msg, action);

        private T RunTask<T>(string msg, Func<T> function) => BackgroundWorkerHelper.RunTask(this, msg, function);

        #endregion Commons

        #region Component Designer generated code

        /// <summary>
        /// Releases the designer container, and with it the refresh timer.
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
        /// Designer layout. The top bar has seven columns and column 2 takes the free width, so the
        /// order buttons sit left and the other buttons sit right. The two location checkboxes
        /// share one handler. Enter in the search box fires TriggerClick. The timer gets its
        /// interval at runtime.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.pnlLayout = new TableLayoutPanel();
            this.pnlBotoes = new TableLayoutPanel();
            this.btnNovoDelivery = new Button();
            this.btnAtualizar = new Button();
            this.btnVoltar = new Button();
            this.btnEnviarPedido = new Button();
            this.btnCancelarPedido = new Button();
            this.btnAcoes = new Button();
            this.pnlContent = new Panel();
            this.pnlComandas = new TableLayoutPanel();
            this.pnlGridComandas = new UcGridPanelAtendimentoMapaPagination();
            this.pnlComandasPesquisaTop = new TableLayoutPanel();
            this.pnlComandasPesquisa = new TableLayoutPanel();
            this.chkSomenteLocalizacao = new CheckBox();
            this.chkSomenteComanda = new CheckBox();
            this.txtComandasPesquisa = new PTriggerBox();
            this.chkSomenteComandaOcupada = new CheckBox();
            this.lblAbaComanda = new Label();
            this.lblAbaDelivery = new Label();
            this.chkSomenteSaiuEntrega = new CheckBox();
            this.timerAtualizaDataGrid = new Timer(this.components);
            this.pnlMain.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.pnlBotoes.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlComandas.SuspendLayout();
            this.pnlComandasPesquisaTop.SuspendLayout();
            this.pnlComandasPesquisa.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.pnlLayout);
            this.pnlMain.Size = new Size(1165, 704);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.pnlBotoes, 0, 0);
            this.pnlLayout.Controls.Add(this.pnlContent, 0, 1);
            this.pnlLayout.Dock = DockStyle.Fill;
            this.pnlLayout.Location = new Point(0, 0);
            this.pnlLayout.Margin = new Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 2;
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.pnlLayout.Size = new Size(1165, 704);
            this.pnlLayout.TabIndex = 2;
            // 
            // pnlBotoes
            // 
            this.pnlBotoes.AutoSize = true;
            this.pnlBotoes.ColumnCount = 7;
            this.pnlBotoes.ColumnStyles.Add(new ColumnStyle());
            this.pnlBotoes.ColumnStyles.Add(new ColumnStyle());
            this.pnlBotoes.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlBotoes.ColumnStyles.Add(new ColumnStyle());
            this.pnlBotoes.ColumnStyles.Add(new ColumnStyle());
            this.pnlBotoes.ColumnStyles.Add(new ColumnStyle());
            this.pnlBotoes.ColumnStyles.Add(new ColumnStyle());
            this.pnlBotoes.Controls.Add(this.btnNovoDelivery, 5, 0);
            this.pnlBotoes.Controls.Add(this.btnAtualizar, 4, 0);
            this.pnlBotoes.Controls.Add(this.btnVoltar, 3, 0);
            this.pnlBotoes.Controls.Add(this.btnEnviarPedido, 0, 0);
            this.pnlBotoes.Controls.Add(this.btnCancelarPedido, 1, 0);
            this.pnlBotoes.Controls.Add(this.btnAcoes, 6, 0);
            this.pnlBotoes.Dock = DockStyle.Top;
            this.pnlBotoes.Location = new Point(0, 0);
            this.pnlBotoes.Margin = new Padding(0);
            this.pnlBotoes.Name = "pnlBotoes";
            this.pnlBotoes.RowCount = 1;
            this.pnlBotoes.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlBotoes.Size = new Size(1165, 36);
            this.pnlBotoes.TabIndex = 0;
            // 
            // btnNovoDelivery
            // 
            this.btnNovoDelivery.BackColor = Color.White;
            this.btnNovoDelivery.FlatStyle = FlatStyle.Flat;
            this.btnNovoDelivery.ForeColor = Color.Black;
            this.btnNovoDelivery.ImageAlign = ContentAlignment.MiddleLeft;
            this.btnNovoDelivery.Location = new Point(860, 0);
            this.btnNovoDelivery.Margin = new Padding(5, 0, 0, 0);
            this.btnNovoDelivery.Name = "btnNovoDelivery";
            this.btnNovoDelivery.Size = new Size(150, 36);
            this.btnNovoDelivery.TabIndex = 5;
            this.btnNovoDelivery.TabStop = false;
            this.btnNovoDelivery.Text = "Novo (&D)";
            this.btnNovoDelivery.UseVisualStyleBackColor = true;
            // 
            // btnAtualizar
            // 
            this.btnAtualizar.BackColor = Color.White;
            this.btnAtualizar.FlatStyle = FlatStyle.Flat;
            this.btnAtualizar.ForeColor = Color.Black;
            this.btnAtualizar.ImageAlign = ContentAlignment.MiddleLeft;
            this.btnAtualizar.Location = new Point(705, 0);
            this.btnAtualizar.Margin = new Padding(5, 0, 0, 0);
            this.btnAtualizar.Name = "btnAtualizar";
            this.btnAtualizar.Size = new Size(150, 36);
            this.btnAtualizar.TabIndex = 4;
            this.btnAtualizar.TabStop = false;
            this.btnAtualizar.Text = "Atualizar (&G)";
            this.btnAtualizar.UseVisualStyleBackColor = true;
            this.btnAtualizar.Click += new EventHandler(this.BtnAtualizar_Click);
            // 
            // btnVoltar
            // 
            this.btnVoltar.BackColor = Color.White;
            this.btnVoltar.FlatStyle = FlatStyle.Flat;
            this.btnVoltar.ForeColor = Color.Black;
            this.btnVoltar.ImageAlign = ContentAlignment.MiddleLeft;
            this.btnVoltar.Location = new Point(550, 0);
            this.btnVoltar.Margin = new Padding(5, 0, 0, 0);
            this.btnVoltar.Name = "btnVoltar";
            this.btnVoltar.Size = new Size(150, 36);
            this.btnVoltar.TabIndex = 3;
            this.btnVoltar.TabStop = false;
            this.btnVoltar.Text = "Voltar (Esc)";
            this.btnVoltar.UseVisualStyleBackColor = true;
            this.btnVoltar.Click += new EventHandler(this.BtnVoltar_Click);
            // 
            // btnEnviarPedido
            // 
            this.btnEnviarPedido.BackColor = Color.White;
            this.btnEnviarPedido.FlatStyle = FlatStyle.Flat;
            this.btnEnviarPedido.ForeColor = Color.Black;
            this.btnEnviarPedido.ImageAlign = ContentAlignment.MiddleLeft;
            this.btnEnviarPedido.Location = new Point(0, 0);
            this.btnEnviarPedido.Margin = new Padding(0);
            this.btnEnviarPedido.Name = "btnEnviarPedido";
            this.btnEnviarPedido.Size = new Size(185, 36);
            this.btnEnviarPedido.TabIndex = 1;
            this.btnEnviarPedido.TabStop = false;
            this.btnEnviarPedido.Text = "Enviar Pedido (&E)";
            this.btnEnviarPedido.UseVisualStyleBackColor = true;
            // 
            // btnCancelarPedido
            // 
            this.btnCancelarPedido.BackColor = Color.White;
            this.btnCancelarPedido.FlatStyle = FlatStyle.Flat;
            this.btnCancelarPedido.ForeColor = Color.Black;
            this.btnCancelarPedido.ImageAlign = ContentAlignment.MiddleLeft;
            this.btnCancelarPedido.Location = new Point(190, 0);
            this.btnCancelarPedido.Margin = new Padding(5, 0, 0, 0);
            this.btnCancelarPedido.Name = "btnCancelarPedido";
            this.btnCancelarPedido.Size = new Size(185, 36);
            this.btnCancelarPedido.TabIndex = 2;
            this.btnCancelarPedido.TabStop = false;
            this.btnCancelarPedido.Text = "Cancelar Pedido (&C)";
            this.btnCancelarPedido.UseVisualStyleBackColor = true;
            // 
            // btnAcoes
            // 
            this.btnAcoes.BackColor = Color.White;
            this.btnAcoes.FlatStyle = FlatStyle.Flat;
            this.btnAcoes.ForeColor = Color.Black;
            this.btnAcoes.ImageAlign = ContentAlignment.MiddleLeft;
            this.btnAcoes.Location = new Point(1015, 0);
            this.btnAcoes.Margin = new Padding(5, 0, 0, 0);
            this.btnAcoes.Name = "btnAcoes";
            this.btnAcoes.Size = new Size(150, 36);
            this.btnAcoes.TabIndex = 6;
            this.btnAcoes.TabStop = false;
            this.btnAcoes.Text = "Ações (&A)";
            this.btnAcoes.UseVisualStyleBackColor = true;
            this.btnAcoes.Click += new EventHandler(this.BtnAcoes_Click);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlComandas);
            this.pnlContent.Dock = DockStyle.Fill;
            this.pnlContent.Location = new Point(0, 46);
            this.pnlContent.Margin = new Padding(0, 10, 0, 0);
            this.pnlContent.Name = "pnlContent";
            this.pnlContent.Size = new Size(1165, 658);
            this.pnlContent.TabIndex = 2;
            // 
            // pnlComandas
            // 
            this.pnlComandas.ColumnCount = 1;
            this.pnlComandas.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlComandas.Controls.Add(this.pnlGridComandas, 0, 1);
            this.pnlComandas.Controls.Add(this.pnlComandasPesquisaTop, 0, 0);
            this.pnlComandas.Dock = DockStyle.Fill;
            this.pnlComandas.Location = new Point(0, 0);
            this.pnlComandas.Margin = new Padding(0);
            this.pnlComandas.Name = "pnlComandas";
            this.pnlComandas.RowCount = 2;
            this.pnlComandas.RowStyles.Add(new RowStyle());
            this.pnlComandas.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlComandas.Size = new Size(1165, 658);
            this.pnlComandas.TabIndex = 1;
            this.pnlComandas.Tag = "0";
            // 
            // pnlGridComandas
            // 
            this.pnlGridComandas.Cursor = Cursors.Default;
            this.pnlGridComandas.Dock = DockStyle.Fill;
            this.pnlGridComandas.Location = new Point(0, 37);
            this.pnlGridComandas.Margin = new Padding(0);
            this.pnlGridComandas.Name = "pnlGridComandas";
            this.pnlGridComandas.Padding = new Padding(1, 0, 1, 1);
            this.pnlGridComandas.PageWidth = 50;
            this.pnlGridComandas.Size = new Size(1165, 621);
            this.pnlGridComandas.TabIndex = 0;
            this.pnlGridComandas.TabStop = false;
            // 
            // pnlComandasPesquisaTop
            // 
            this.pnlComandasPesquisaTop.AutoSize = true;
            this.pnlComandasPesquisaTop.ColumnCount = 1;
            this.pnlComandasPesquisaTop.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlComandasPesquisaTop.Controls.Add(this.pnlComandasPesquisa, 0, 1);
            this.pnlComandasPesquisaTop.Dock = DockStyle.Top;
            this.pnlComandasPesquisaTop.Location = new Point(0, 0);
            this.pnlComandasPesquisaTop.Margin = new Padding(0);
            this.pnlComandasPesquisaTop.Name = "pnlComandasPesquisaTop";
            this.pnlComandasPesquisaTop.Padding = new Padding(1);
            this.pnlComandasPesquisaTop.RowCount = 2;
            this.pnlComandasPesquisaTop.RowStyles.Add(new RowStyle());
            this.pnlComandasPesquisaTop.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlComandasPesquisaTop.Size = new Size(1165, 37);
            this.pnlComandasPesquisaTop.TabIndex = 2;
            this.pnlComandasPesquisaTop.Paint += new PaintEventHandler(this.TableLayoutPanel1_Paint);
            // 
            // pnlComandasPesquisa
            // 
            this.pnlComandasPesquisa.AutoSize = true;
            this.pnlComandasPesquisa.BackColor = Color.Gainsboro;
            this.pnlComandasPesquisa.ColumnCount = 7;
            this.pnlComandasPesquisa.ColumnStyles.Add(new ColumnStyle());
            this.pnlComandasPesquisa.ColumnStyles.Add(new ColumnStyle());
            this.pnlComandasPesquisa.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlComandasPesquisa.ColumnStyles.Add(new ColumnStyle());
            this.pnlComandasPesquisa.ColumnStyles.Add(new ColumnStyle());
            this.pnlComandasPesquisa.ColumnStyles.Add(new ColumnStyle());
            this.pnlComandasPesquisa.ColumnStyles.Add(new ColumnStyle());
            this.pnlComandasPesquisa.Controls.Add(this.chkSomenteLocalizacao, 5, 0);
            this.pnlComandasPesquisa.Controls.Add(this.chkSomenteComanda, 4, 0);
            this.pnlComandasPesquisa.Controls.Add(this.txtComandasPesquisa, 2, 0);
            this.pnlComandasPesquisa.Controls.Add(this.chkSomenteComandaOcupada, 3, 0);
            this.pnlComandasPesquisa.Controls.Add(this.lblAbaComanda, 0, 0);
            this.pnlComandasPesquisa.Controls.Add(this.lblAbaDelivery, 1, 0);
            this.pnlComandasPesquisa.Controls.Add(this.chkSomenteSaiuEntrega, 6, 0);
            this.pnlComandasPesquisa.Dock = DockStyle.Top;
            this.pnlComandasPesquisa.Location = new Point(1, 1);
            this.pnlComandasPesquisa.Margin = new Padding(0);
            this.pnlComandasPesquisa.Name = "pnlComandasPesquisa";
            this.pnlComandasPesquisa.Padding = new Padding(5);
            this.pnlComandasPesquisa.RowCount = 1;
            this.pnlComandasPesquisa.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlComandasPesquisa.Size = new Size(1163, 35);
            this.pnlComandasPesquisa.TabIndex = 1;
            // 
            // chkSomenteLocalizacao
            // 
            this.chkSomenteLocalizacao.AutoSize = true;
            this.chkSomenteLocalizacao.Dock = DockStyle.Right;
            this.chkSomenteLocalizacao.Location = new Point(932, 6);
            this.chkSomenteLocalizacao.Margin = new Padding(1);
            this.chkSomenteLocalizacao.Name = "chkSomenteLocalizacao";
            this.chkSomenteLocalizacao.Size = new Size(94, 23);
            this.chkSomenteLocalizacao.TabIndex = 5;
            this.chkSomenteLocalizacao.TabStop = false;
            this.chkSomenteLocalizacao.Text = "Localização";
            this.chkSomenteLocalizacao.UseVisualStyleBackColor = true;
            this.chkSomenteLocalizacao.CheckedChanged += new EventHandler(this.ChkSomenteComanda_CheckedChanged);
            // 
            // chkSomenteComanda
            // 
            this.chkSomenteComanda.AutoSize = true;
            this.chkSomenteComanda.Dock = DockStyle.Right;
            this.chkSomenteComanda.Location = new Point(850, 6);
            this.chkSomenteComanda.Margin = new Padding(1);
            this.chkSomenteComanda.Name = "chkSomenteComanda";
            this.chkSomenteComanda.Size = new Size(80, 23);
            this.chkSomenteComanda.TabIndex = 4;
            this.chkSomenteComanda.TabStop = false;
            this.chkSomenteComanda.Text = "Comanda";
            this.chkSomenteComanda.UseVisualStyleBackColor = true;
            this.chkSomenteComanda.CheckedChanged += new EventHandler(this.ChkSomenteComanda_CheckedChanged);
            // 
            // txtComandasPesquisa
            // 
            this.txtComandasPesquisa.BorderColor = Color.Silver;
            this.txtComandasPesquisa.BorderColorFocused = Color.Silver;
            this.txtComandasPesquisa.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtComandasPesquisa.BorderWidth = 1;
            this.txtComandasPesquisa.ColorEnabled = SystemColors.Window;
            this.txtComandasPesquisa.ColorError = Color.FromArgb(255, 198, 186);
            this.txtComandasPesquisa.ColorFocused = Color.FromArgb(255, 250, 210);
            this.txtComandasPesquisa.DataType = default(DataType);
            this.txtComandasPesquisa.Decimals = 2;
            this.txtComandasPesquisa.Dock = DockStyle.Top;
            this.txtComandasPesquisa.IsEnterTab = false;
            this.txtComandasPesquisa.IsRequired = false;
            this.txtComandasPesquisa.IsSelctAllOnEnter = true;
            this.txtComandasPesquisa.Location = new Point(147, 5);
            this.txtComandasPesquisa.Margin = new Padding(10, 0, 10, 0);
            this.txtComandasPesquisa.Name = "txtComandasPesquisa";
            this.txtComandasPesquisa.PerformTriggerOnKeyEnter = true;
            this.txtComandasPesquisa.ShowTriggerButton = true;
            this.txtComandasPesquisa.Size = new Size(613, 23);
            this.txtComandasPesquisa.TabIndex = 2;
            this.txtComandasPesquisa.TextMaxLength = 0;
            this.txtComandasPesquisa.ToolTipText = null;
            this.txtComandasPesquisa.ToolTipTitle = "Informação";
            this.txtComandasPesquisa.TriggerImage = null;
            this.txtComandasPesquisa.TriggerClick += new EventHandler(this.TxtComandasPesquisa_TriggerClick);
            // 
            // chkSomenteComandaOcupada
            // 
            this.chkSomenteComandaOcupada.AutoSize = true;
            this.chkSomenteComandaOcupada.Dock = DockStyle.Right;
            this.chkSomenteComandaOcupada.Location = new Point(771, 6);
            this.chkSomenteComandaOcupada.Margin = new Padding(1);
            this.chkSomenteComandaOcupada.Name = "chkSomenteComandaOcupada";
            this.chkSomenteComandaOcupada.Size = new Size(77, 23);
            this.chkSomenteComandaOcupada.TabIndex = 3;
            this.chkSomenteComandaOcupada.TabStop = false;
            this.chkSomenteComandaOcupada.Text = "Ocupada";
            this.chkSomenteComandaOcupada.UseVisualStyleBackColor = true;
            this.chkSomenteComandaOcupada.CheckedChanged += new EventHandler(this.ChkSomenteComandaOcupada_CheckedChanged);
            // 
            // lblAbaComanda
            // 
            this.lblAbaComanda.AutoSize = true;
            this.lblAbaComanda.Cursor = Cursors.Hand;
            this.lblAbaComanda.Dock = DockStyle.Fill;
            this.lblAbaComanda.Location = new Point(8, 5);
            this.lblAbaComanda.Name = "lblAbaComanda";
            this.lblAbaComanda.Size = new Size(68, 25);
            this.lblAbaComanda.TabIndex = 0;
            this.lblAbaComanda.Tag = "false";
            this.lblAbaComanda.Text = "Comandas";
            this.lblAbaComanda.TextAlign = ContentAlignment.MiddleCenter;
            this.lblAbaComanda.Click += new EventHandler(this.LblAbaComanda_Click);
            // 
            // lblAbaDelivery
            // 
            this.lblAbaDelivery.AutoSize = true;
            this.lblAbaDelivery.Cursor = Cursors.Hand;
            this.lblAbaDelivery.Dock = DockStyle.Fill;
            this.lblAbaDelivery.Location = new Point(82, 5);
            this.lblAbaDelivery.Name = "lblAbaDelivery";
            this.lblAbaDelivery.Size = new Size(52, 25);
            this.lblAbaDelivery.TabIndex = 1;
            this.lblAbaDelivery.Tag = "false";
            this.lblAbaDelivery.Text = "Delivery";
            this.lblAbaDelivery.TextAlign = ContentAlignment.MiddleCenter;
            this.lblAbaDelivery.Click += new EventHandler(this.LblAbaDelivery_Click);
            // 
            // chkSomenteSaiuEntrega
            // 
            this.chkSomenteSaiuEntrega.AutoSize = true;
            this.chkSomenteSaiuEntrega.Dock = DockStyle.Right;
            this.chkSomenteSaiuEntrega.Location = new Point(1030, 8);
            this.chkSomenteSaiuEntrega.Name = "chkSomenteSaiuEntrega";
            this.chkSomenteSaiuEntrega.Size = new Size(125, 19);
            this.chkSomenteSaiuEntrega.TabIndex = 6;
            this.chkSomenteSaiuEntrega.Text = "Saiu para entrega";
            this.chkSomenteSaiuEntrega.UseVisualStyleBackColor = true;
            this.chkSomenteSaiuEntrega.CheckedChanged += new EventHandler(this.ChkSomenteSaiuEntrega_CheckedChanged);
            // 
            // timerAtualizaDataGrid
            // 
            this.timerAtualizaDataGrid.Tick += new EventHandler(this.TimerAtualizaDataGrid_Tick);
            // 
            // PanelAtendimentoMesa
            // 
            this.Name = "PanelAtendimentoMesa";
            this.Size = new Size(1165, 704);
            this.Load += new EventHandler(this.PanelAtendimentoMesa_Load);
            this.pnlMain.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlBotoes.ResumeLayout(false);
            this.pnlContent.ResumeLayout(false);
            this.pnlComandas.ResumeLayout(false);
            this.pnlComandas.PerformLayout();
            this.pnlComandasPesquisaTop.ResumeLayout(false);
            this.pnlComandasPesquisaTop.PerformLayout();
            this.pnlComandasPesquisa.ResumeLayout(false);
            this.pnlComandasPesquisa.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion Component Designer generated code
    }
}
