/*
 * Drives the sale screen of the point of sale: it builds and styles the panel that shows the item
 * being entered, the receipt grid and the sale totals. Its properties either pass reads and writes
 * through Get/Set methods or read the current sale settings, operator and register from AppConfig.
 * The constructor builds the designer controls, then InitComponent styles them and loads the price
 * table, logo, touch product lookup and item defaults. Entering the panel turns on the shared
 * ReceiveData and SendData flags and shows the sale state; leaving it turns off ReceiveData and
 * aborts any pending data entry. Layout and paint handlers resize the item fonts and draw borders
 * as the window changes.
 */
using Veltatec.Api.Pix.Client;
using Veltatec.Api.Pix.Client.Models;
using Veltatec.Base;
using Veltatec.Base.Utils;
using Veltatec.Business;
using Veltatec.Data;
using OpenAC.Net.TEF;
using Veltatec.NFe;
using Veltatec.NFe.Business;
using Veltatec.NFe.Model;
using Veltatec.NFe.Model.InfNFe.Identificacao;
using Veltatec.NFe.Util;
using Veltatec.Win.UI;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.UserControls.Containers;
using Veltatec.Win.UI.Theme;
using OpenAC.Net.Balanca;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Domain.Constants;
using PelnoDex.PDV.Domain.Entities;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Business.Cadastros.Atendimento;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Model;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Api.HubDev.Client;
using Veltatec.Api.HubDev.Client.Models;

namespace PelnoDex.PDV.Panels.Venda
{
    public sealed partial class PanelPdv : PanelGenericoVenda
    {
        private const string MOSTRAR_CONSULTA_TOUCH_SCREEN_SECTION = "MostrarConsultaTouchScreen";
        private const string CODIGO_GTIN_EAN = "Código ou GTIN/EAN";

        /// <summary>
        /// Hidden from the designer's property grid; each get and set goes through GetEstadoVenda
        /// and SetEstadoVenda, so any logic tied to a state change lives in those methods.
        /// </summary>
        [Browsable(false)]
        public override EstadoVenda EstadoVenda
        {
            get => GetEstadoVenda();
            set => SetEstadoVenda(value);
        }

        /// <summary>
        /// The current sale, read and replaced only through GetVenda and SetVenda rather than a
        /// backing field here.
        /// </summary>
        [Browsable(false)]
        private VendaVO Venda
        {
            get => GetVenda();
            set => SetVenda(value);
        }

        [Browsable(false)]
        internal bool IsPanelPesquisaProdutoTouchLoaded => GetIsPanelPesquisaProdutoTouchLoaded();

        [Browsable(false)]
        private bool IsMostrarConsultaTouchScreen => GetIsMostrarConsultaTouchScreen();

        [Browsable(false)]
        private decimal ValorTotalLiquido => GetValorTotalLiquido();

        [Browsable(false)]
        internal bool IsLocalizarComanda => GetIsLocalizarComanda();

        [Browsable(false)]
        private bool IsEfetuarSangria => GetIsEfetuarSangria();

        /// <summary>
        /// The default price table id comes from the sale settings, while TabelaPrecoId below is
        /// the table currently set in the environment, so the two ids can differ.
        /// </summary>
        [Browsable(false)]
        private double TabelaPrecoPadraoId => AppConfig.Venda.TabelaPrecoPadraoId;

        [Browsable(false)]
        private double TabelaPrecoId => AppConfig.Ambiente.TabelaPreco.Id;

        [Browsable(false)]
        private TabelaPrecoVO TabelaPreco => AppConfig.Ambiente.TabelaPreco;

        [Browsable(false)]
        private double? ProdutoDiversoId => AppConfig.Venda.ProdutoDiversoId;

        [Browsable(false)]
        private bool ContemAbertura => AppConfig.Ambiente.ContemAbertura;

        [Browsable(false)]
        private double ClienteConsumidorId => AppConfig.Ambiente.ClienteConsumidorId;

        [Browsable(false)]
        private decimal LimiteMaxSemIdentificacao => AppConfig.Nfce.LimiteMaxSemIdentificacao;

        [Browsable(false)]
        private string NfceModelo => EnumUtils.GetValueAsString(ModeloDocumento.NFCe);

        [Browsable(false)]
        private string NfceSerie => AppConfig.Nfce.Serie;

        [Browsable(false)]
        private OperadorVO Operador => AppConfig.Ambiente.Operador;

        [Browsable(false)]
        private FinanceiroRegistradoraVO Registradora => AppConfig.Ambiente.Registradora;

        [Browsable(false)]
        private bool IsCpfNaNota => AppConfig.Venda.IsCpfNaNota;

        /// <summary>
        /// True only when the setting is on and more than one seller exists; with the setting off,
        /// &amp;&amp; skips the ContemMultiplosVendedores call entirely.
        /// </summary>
        [Browsable(false)]
        private bool IsIdentificarVendedorNaAberturaVenda => AppConfig.Venda.IsIdentificarVendedorNaAberturaVenda && VendedorBusiness.ContemMultiplosVendedores();

        /// <summary>
        /// Same rule as the seller flag: the setting must be on and CanalVendaBusiness must report
        /// more than one sale channel.
        /// </summary>
        [Browsable(false)]
        private bool IsIdentificarCanalVendaNaAberturaVenda => AppConfig.Venda.IsIdentificarCanalVendaNaAberturaVenda && CanalVendaBusiness.ContemMultiplosCanaisVenda();

        /// <summary>
        /// Settable by other classes in the assembly; it has no backing logic of its own.
        /// </summary>
        [Browsable(false)]
        internal bool IsChecarEstado { get; set; }

        /// <summary>
        /// Quantity for the next item, starting at 1 so that a scanned code with no quantity sells
        /// a single unit.
        /// </summary>
        private decimal itemQuantidade = 1;
        private readonly VendeItemQueue vendeItemQueue = new VendeItemQueue();
        private bool isChecarEstadoAoIniciar = true;

        /// <summary>
        /// Both sizes are captured at the end of InitComponent; until then they stay 0, and
        /// PnlMain_Layout skips any font adjustment while either is 0.
        /// </summary>
        private float itensLargeFontSize;
        private float itensDefaultFontSize;

        /// <summary>
        /// Keeps the message label's themed color, captured once in InitComponent after lblMensagem
        /// gets Tema.FontFeaturedColor.
        /// </summary>
        private Color mensagemForeColor;

        private Image imgLogMarca = null;

        private UcPanelConsultaProdutoTochScreen pnlConsultaProdutoTochScreen;
        private TaskWorker taskEntradaDeDados;
        private log4net.ILog _logger;

        private IContainer components = null;
        private TableLayoutPanel pnlPDV;
        private TableLayoutPanel pnlQuadroPrincipal;
        private Label lblValorTotal;
        private PictureBox imgLogoEstabelecimento;
        private Label lblEstadoVenda;
        private Label lblPrecoTotal;
        private Label lblPrecoUnitario;
        private PanelGridCupom gridCupom;
        private Label lblTabelaPreco;
        private TableLayoutPanel pnlQuadroCupom;
        private TableLayoutPanel pnlTotalContent;
        private TableLayoutPanel pnlSubTotalInfo;
        private Label lblValorDescontosInfo;
        private Label lblTotalItens;
        private Label lblTotalItensInfo;
        private Label lblValorVendaInfo;
        private Label lblValorDescontos;
        private Label lblValorVenda;
        private Label lblQtde;
        private TableLayoutPanel pnlLogoVeltatec;
        private Panel pnlQuadroPrincipalFundo;
        private Panel pnlQuadroCupomFundo;
        private Label lblValorAcrescimosInfo;
        private Label lblValorAcrescimos;
        private UcPanel pnlQuantidade;
        private UcPanel pnlPrecoUnitario;
        private TableLayoutPanel pnlPrecoUnitarioContent;
        private UcPanel pnlPrecoTotal;
        private TableLayoutPanel pnlPrecoTotalContent;
        private TableLayoutPanel pnlMensagem;
        private TableLayoutPanel pnlQuantidadeContent;
        private Label lblValorPagamentosInfo;
        private Label lblValorPagamentos;
        private Panel pnlCupom;
        private Label lblValorServicosInfo;
        private Label lblValorServicos;
        private PictureBox imgLogoVeltatec;
        private Panel pnlDescricao;
        private Label lblDescricao;
        private Label lblMensagem;
        private TableLayoutPanel pnlItem;
        private TableLayoutPanel pnlCodigo;
        private PTextBox txtCodigo;
        private Panel ucpanelContent;
        private TableLayoutPanel pnlTabelaPreco;
        private TableLayoutPanel pnlValorTotal;
        private Label lblValorTotalInfo;
        private Label lblValorFreteInfo;
        private Label lblValorFrete;
        private Panel pnlLogoEstabelecimento;
        private Label lblRegistradora;

        /// <summary>
        /// InitializeComponent must run first, because InitComponent reads and restyles the
        /// controls it creates.
        /// </summary>
        public PanelPdv()
        {
            this.InitializeComponent();
            this.InitComponent();
        }

        /// <summary>
        /// Wires the panel events, applies theme colors and fonts to every area, then runs the
        /// loaders; the order of the steps matters because later lines read values set by earlier
        /// ones.
        /// </summary>
        private void InitComponent()
        {
            this.Enter += PanelPdv_Enter;
            this.Leave += PanelPdv_Leave;
            this.AposAplicarTema += PanelPdv_AposAplicarTema;
            this.borderColor = Tema.ContentBorderColor;
            this.imgLogoEstabelecimento.BackColor = Color.White;
            FontSizeHelper.SetContentFontSize(this.pnlPDV, FontStyle.Regular);
            // Dark gray shared by the code box and the quantity, unit price and total price
            // labels.
            var labelForeColor = Color.FromArgb(55, 55, 55);

            FontSizeHelper.SetTotalLargeFontSize(this.lblDescricao, FontStyle.Bold);
            this.pnlDescricao.BackColor = Tema.SecondaryColor;
            this.lblDescricao.ForeColor = Tema.MainColor;
            this.lblDescricao.Text = string.Empty;

            FontSizeHelper.SetContrastLargeFontSize(this.txtCodigo, FontStyle.Regular);
            this.txtCodigo.ForeColor = labelForeColor;
            this.txtCodigo.IsSelctAllOnEnter = false;
            this.txtCodigo.IsEnterTab = false;

            // A new Font is built from the existing one with only the style changed, so each
            // header keeps its family and size but turns bold.
            this.pnlQuantidade.HeaderLabel.Font = new Font(this.pnlQuantidade.HeaderLabel.Font, FontStyle.Bold);
            this.pnlPrecoUnitario.HeaderLabel.Font = new Font(this.pnlPrecoUnitario.HeaderLabel.Font, FontStyle.Bold);
            this.pnlPrecoTotal.HeaderLabel.Font = new Font(this.pnlPrecoTotal.HeaderLabel.Font, FontStyle.Bold);

            this.pnlMensagem.BackColor = Tema.SecondaryColor;

            this.pnlQuadroCupomFundo.AutoSize = true;
            this.pnlQuadroCupomFundo.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.pnlQuadroCupom.BackColor = Color.WhiteSmoke;

            this.pnlTotalContent.BackColor = Tema.SecondaryColor;

            this.gridCupom.AutoScroll = true;
            this.gridCupom.WrapContents = true;
            // Starts the receipt grid empty before any sale state is shown.
            this.gridCupom.ClearRows();

            FontSizeHelper.SetTotalLargeFontSize(this.lblValorTotal, FontStyle.Bold);
            this.lblValorTotal.ForeColor = this.GetLblValorTotalForeColor();

            FontSizeHelper.SetContrastLargeFontSize(this.lblQtde, FontStyle.Bold);
            this.lblQtde.ForeColor = labelForeColor;
            FontSizeHelper.SetContrastLargeFontSize(this.lblPrecoUnitario, FontStyle.Bold);
            this.lblPrecoUnitario.ForeColor = labelForeColor;
            FontSizeHelper.SetContrastLargeFontSize(this.lblPrecoTotal, FontStyle.Bold);
            this.lblPrecoTotal.ForeColor = labelForeColor;

            FontSizeHelper.SetTitleContrastFontSize(this.lblMensagem, FontStyle.Bold);
            this.lblMensagem.ForeColor = Tema.FontFeaturedColor;
            this.lblMensagem.Text = string.Empty;

            // Read only after the FontSizeHelper calls above, so the default size is the contrast
            // size of lblQtde and the large size is the total size of lblValorTotal.
            this.itensDefaultFontSize = this.lblQtde.Font.Size;
            this.itensLargeFontSize = this.lblValorTotal.Font.Size;

            this.mensagemForeColor = this.lblMensagem.ForeColor;

            // Lighter gray for the summary labels below the receipt, so they stand apart from the
            // darker item labels.
            var infosForeColor = Color.FromArgb(100, 100, 100);

            this.lblTotalItensInfo.ForeColor = infosForeColor;
            this.lblTotalItens.ForeColor = infosForeColor;
            this.lblTotalItens.Font = new Font(this.lblTotalItens.Font, FontStyle.Bold);
            this.lblValorVendaInfo.ForeColor = infosForeColor;
            this.lblValorVenda.ForeColor = infosForeColor;
            this.lblValorVenda.Font = new Font(this.lblValorVenda.Font, FontStyle.Bold);
            // Freight, discounts, surcharges, services and payments start hidden; only item count,
            // sale value and total are visible at first.
            this.lblValorFreteInfo.ForeColor = infosForeColor; this.lblValorFreteInfo.Visible = false;
            this.lblValorFrete.ForeColor = infosForeColor; this.lblValorFrete.Visible = false;
            this.lblValorFrete.Font = new Font(this.lblValorFrete.Font, FontStyle.Bold);
            this.lblValorDescontosInfo.ForeColor = infosForeColor;
            this.lblValorDescontosInfo.Visible = false;
            this.lblValorDescontos.ForeColor = infosForeColor;
            this.lblValorDescontos.Visible = false;
            this.lblValorDescontos.Font = new Font(this.lblValorDescontos.Font, FontStyle.Bold);
            this.lblValorAcrescimosInfo.ForeColor = infosForeColor;
            this.lblValorAcrescimosInfo.Visible = false;
            this.lblValorAcrescimos.ForeColor = infosForeColor;
            this.lblValorAcrescimos.Visible = false;
            this.lblValorAcrescimos.Font = new Font(this.lblValorAcrescimos.Font, FontStyle.Bold);
            this.lblValorServicosInfo.ForeColor = infosForeColor;
            this.lblValorServicosInfo.Visible = false;
            this.lblValorServicos.ForeColor = infosForeColor;
            this.lblValorServicos.Visible = false;
            this.lblValorServicos.Font = new Font(this.lblValorServicos.Font, FontStyle.Bold);
            this.lblValorPagamentosInfo.ForeColor = infosForeColor;
            this.lblValorPagamentosInfo.Visible = false;
            this.lblValorPagamentos.ForeColor = infosForeColor;
            this.lblValorPagamentos.Visible = false;
            this.lblValorPagamentos.Font = new Font(this.lblValorPagamentos.Font, FontStyle.Bold);

            this.lblValorTotalInfo.Font = new Font(this.lblValorTotalInfo.Font, FontStyle.Bold);
            this.lblValorTotalInfo.ForeColor = infosForeColor;
            this.lblTabelaPreco.Font = new Font(this.lblTabelaPreco.Font, FontStyle.Bold);
            this.lblTabelaPreco.ForeColor = infosForeColor;
            this.lblRegistradora.Font = new Font(this.lblRegistradora.Font, FontStyle.Bold);
            this.lblRegistradora.ForeColor = infosForeColor;
            this.lblEstadoVenda.Font = new Font(this.lblEstadoVenda.Font, FontStyle.Bold);
            this.lblEstadoVenda.ForeColor = infosForeColor;

            // Fixes the code box's minimum width to pnlCodigo's width at this point, with no
            // minimum height.
            this.txtCodigo.MinimumSize = new Size(this.pnlCodigo.Width, 0);
            // The loaders run after all styling, so anything they change is not overwritten by the
            // defaults above; the item panel is reset last, with true.
            this.AcbrLcb_OnLeCodigo();
            this.PosicionarLadoDoCupomNaTela();
            this.CarregarMostrarTabelaPrecoPadrao();
            this.CarregarMostrarLogoMarcaEstabelecimento();
            this.CarregarMostrarPnlConsultaProdutoTouchScreen();
            this.AtribuirValoresPadroesPanelItem(true);
        }

        /// <summary>
        /// Turns on both receive and send flags whenever the panel gets focus.
        /// </summary>
        private void PanelPdv_Enter(object sender, EventArgs e)
        {
            try
            {
                ReceiveData.PodeReceber = true;
                SendData.PordeEnviar = true;

                // The current sale state is redrawn only when no background work is running.
                if (!WorkerHelper.IsRunning)
                {
                    this.MostrarEstadoVendaAtualNaTela();
                }
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
            finally
            {
                // Runs in finally so focus is restored even when showing the state throws and an
                // error is displayed.
                this.SetFocus();
            }
        }

        /// <summary>
        /// Only ReceiveData is turned off here; SendData keeps the value set in Enter.
        /// </summary>
        private void PanelPdv_Leave(object sender, EventArgs e)
        {
            try
            {
                ReceiveData.PodeReceber = false;

                // A pending data entry is aborted on leaving, so no input task is left waiting
                // while the panel is not active.
                if (IsAguardandoEntradaDeDados())
                {
                    this.AbortarEntradaDeDados();
                }
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        private void PanelPdv_Load(object sender, EventArgs e)
        {
           
        }

        /// <summary>
        /// Runs after each theme change: keeps the code box white whether enabled or focused, then
        /// reapplies defaults to the touch lookup panel returned by
        /// GetPnlConsultaProdutoTochScreen.
        /// </summary>
        private void PanelPdv_AposAplicarTema(VeltatecColorTheme tema)
        {
            this.txtCodigo.ColorEnabled = Color.White;
            this.txtCodigo.ColorFocused = Color.White;
            this.GetPnlConsultaProdutoTochScreen().AplicarPadroes();
        }

        /// <summary>
        /// Reacts only to size or position changes of a known control; events without an affected
        /// control or property are ignored.
        /// </summary>
        private void PnlMain_Layout(object sender, LayoutEventArgs e)
        {
            if (e.AffectedControl == null || e.AffectedProperty == null)
                return;

            if (e.AffectedProperty != "Bounds")
                return;

            // Skips adjustment until InitComponent has captured both font sizes, which it does
            // only after the initial layout passes.
            if (this.itensLargeFontSize == 0 || this.itensDefaultFontSize == 0)
                return;

            // The message font size is worked out from the current message text before it is
            // marshalled to the UI thread.
            var lblMensagemFontSize = GetLblMensagemFontSize(this.lblMensagem.Text);

            // BeginInvokeIfRequired hands AjustarFonteDosItens to the label's thread when called
            // from another thread, so the font change is queued rather than run on the calling
            // thread.
            this.lblMensagem.BeginInvokeIfRequired((c) => this.AjustarFonteDosItens(c, lblMensagemFontSize));
        }

        private void PnlLogoVeltatec_Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// Draws lines on both sides of the unit price box, separating it from the quantity and
        /// total boxes next to it.
        /// </summary>
        private void PnlPrecoUnitario_Paint(object sender, PaintEventArgs e)
        {
            ControlExtension.DrawRightLine((Control)sender, e.Graphics);
            ControlExtension.DrawLeftLine((Control)sender, e.Graphics);
        }

        /// <summary>
        /// Applies an edge with the value 10 to the description area; the totals and message areas
        /// below use the same value.
        /// </summary>
        private void PnlDescricao_Paint(object sender, PaintEventArgs e)
        {
            ControlExtension.DrawEdge((Control)sender, 10);
        }

        private void PnlTotalContent_Paint(object sender, PaintEventArgs e)
        {
            ControlExtension.DrawEdge((Control)sender, 10);
        }

        private void PnlMensagem_Paint(object sender, PaintEventArgs e)
        {
            ControlExtension.DrawEdge((Control)sender, 10);
        }

        /// <summary>
        /// A single top line separates the item entry area from the content above it.
        /// </summary>
        private void PnlItem_Paint(object sender, PaintEventArgs e)
        {
            ControlExtension.DrawTopLine((Control)sender, e.Graphics);
        }

        /// <summary>
        /// Entry point used by other classes to show the panel: focus is set first, then
        /// ChecarEstado checks the sale state.
        /// </summary>
        internal void CarregarPanelPdv()
        {
            this.SetFocus();
            this.ChecarEstado();
        }
    }
}
