/*
 * Runs a self-service weighing checkout: a customer identifies a comanda by scanner or typed code,
 * puts a plate on a serial scale, and the weight is booked on that comanda's order as a meal or
 * dessert item, alongside products scanned by barcode or picked on a touch panel. The form opens
 * modally, loads the configured meal and dessert products, connects the scale on a worker task,
 * and then keeps scheduling single weight readings. Each reading is classified into a BalancaAcao,
 * and its continuation turns that into prompts, item inclusions or automatic finalization.
 * Including an item, cancelling one and sending the order each lock the code box, run the back-end
 * call on a worker task and refresh the grid and totals in a continuation. The shared state is the
 * selected comanda, the active mode in botaoSelecionado and ultimoPeso, the weight of the last
 * plate booked.
 */
namespace PelnoDex.PDV.Forms.Venda
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    using OpenAC.Net.Devices;

    using PelnoDex.PDV.Business.Cadastros.Atendimento;
    using PelnoDex.PDV.Business.Cadastros.Produto;
    using PelnoDex.PDV.Business.Operacoes.Atendimento;
    using PelnoDex.PDV.BusinessArgs;
    using PelnoDex.PDV.Config;
    using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
    using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
    using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
    using PelnoDex.PDV.Domain.Enums;
    using PelnoDex.PDV.Extensions;
    using PelnoDex.PDV.Forms.Seguranca;
    using PelnoDex.PDV.Gui.Forms;
    using PelnoDex.PDV.Gui.Panels;
    using PelnoDex.PDV.Gui.Panels.GridPanel;
    using PelnoDex.PDV.Gui.UserControls.GridRow;
    using PelnoDex.PDV.Helpers;
    using PelnoDex.PDV.Sistema;
    using PelnoDex.PDV.Utils;

    using Veltatec.Base.Enums;
    using Veltatec.Base.Utils;
    using Veltatec.Win.UI.Extensions;
    using Veltatec.Win.UI.Gui.Controls;
    using Veltatec.Win.UI.Gui.CustomMessageBox;
    using Veltatec.Win.UI.Gui.Forms;
    using FrmGenerico = PelnoDex.PDV.Gui.Forms.FrmGenerico;
    using Veltatec.Win.UI.Theme;

    using OpenAC.Net.Balanca;
    using ACBrFramework.BAL;
    using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;

    using PButton = Veltatec.Util.Lib.Windows.Controls.PButton;

    /// <summary>
    /// Kiosk form whose start-up order matters: Load shows the establishment logo, then Shown loads
    /// the configured products and activates the scale. The action buttons stay disabled until the
    /// scale answers a first reading. Closing is negotiated with the weight-reading loop through
    /// pararLeituraPeso and isParouLeituraPeso.
    /// </summary>
    public class FrmAtendimentoGourmetAutoAtendimento : FrmGenerico
    {
        /// <summary>
        /// Text shown in lblDetalhe whenever comanda is null, both at start-up and after the screen
        /// is cleared.
        /// </summary>
        private const string NENHUMA_COMANDA_SELECIONADA = "[Nenhuma comanda selecionada]";
        private const bool isGerarImpressoes = false;

        /// <summary>
        /// Set by FormClosing to ask the reading loop to stop. The loop checks it in each
        /// continuation, disconnects the scale and then calls Fechar.
        /// </summary>
        private bool pararLeituraPeso;
        /// <summary>
        /// Set only by Fechar just before Close. FormClosing cancels every close attempt while this
        /// is still false, so the form cannot close until the loop or a direct Fechar call has run.
        /// </summary>
        private bool isParouLeituraPeso;

        /// <summary>
        /// Created and connected inside AtivarBalanca's worker task. It stays null if the form
        /// closes before activation, which is why the loop's disconnect calls use the
        /// null-conditional operator.
        /// </summary>
        private OpenBal<SerialConfig> balanca;

        /// <summary>
        /// Loaded in CarregarProdutoRefeicao, which throws if it is missing or has a non-positive
        /// price. After a successful Shown it is therefore non-null, and GetProdutoPorPeso uses it
        /// as the fallback.
        /// </summary>
        private ProdutoVW produtoRefeicao;
        /// <summary>
        /// Optional. It stays null when no dessert id is configured or the lookup fails, and in
        /// both cases btnSobremesa is hidden.
        /// </summary>
        private ProdutoVW produtoSobreMesa;

        /// <summary>
        /// Comanda currently being served; null means none. It decides whether weighings are
        /// booked, whether scanner input is read as a comanda or a product, and whether Produtos
        /// and Concluir are enabled.
        /// </summary>
        private ComandaVO comanda;

        /// <summary>
        /// Weight of the last plate booked as an item, or zero when no plate is pending. The
        /// reading loop compares each new reading against it to tell "same plate still on the
        /// scale" from "plate removed" or "new plate".
        /// </summary>
        private decimal ultimoPeso;

        /// <summary>
        /// pnlImgProduto (holding imgProduto) and pnlConsultaProdutoTochScreen are the two views
        /// swapped into pnlContent by CarregarControle: the image view for meal and dessert mode,
        /// the touch-screen catalogue for product mode.
        /// </summary>
        private readonly Panel pnlImgProduto = new Panel();
        private readonly PictureBox imgProduto = new PictureBox();
        private readonly UcPanelConsultaProdutoTochScreen pnlConsultaProdutoTochScreen = new UcPanelConsultaProdutoTochScreen();

        /// <summary>
        /// Active mode. It selects which product a weighing books (GetProdutoPorBotaoSelecionado)
        /// and how scanner input and scale results are handled. Refeicao and Sobremesa share the
        /// image view, Produtos shows the catalogue, and Concluir is set while the order is being
        /// sent.
        /// </summary>
        private BotaoSelecionado botaoSelecionado;
        /// <summary>
        /// Cached establishment logo, loaded once by GetLogoMarcaEstabelecimento. CarregarImagem
        /// falls back to it whenever a product image is null.
        /// </summary>
        private Image imgLogMarca;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Controls created by InitializeComponent and restyled in InitComponent.
        /// </summary>
        private TableLayoutPanel pnlLayout;
        private Label lblInfo;
        private Label lblAtendimentoExpress;
        private Panel pnlContent;
        private PButton btnRefeicao;
        private PButton btnProdutos;
        private PButton btnConcluir;
        private TableLayoutPanel pnlTotalContent;
        private Label lblTotalLiquido;
        private TableLayoutPanel pnlSubTotalInfo;
        private Label lblTotalFaturamentos;
        private Label lblTotalFaturamentosInfo;
        private Label lblTotalAtendimento;
        private Label lblTotalAtendimentoInfo;
        private Label lblTotalItens;
        private Label lblTotalItensInfo;
        private Label lblValorServicosInfo;
        private Label lblValorServicos;
        private TableLayoutPanel pnlLayoutCentro;
        private TableLayoutPanel pnlLayoutCupom;
        private Panel pnlGridAtendimentoItem;
        private TableLayoutPanel pnlDetalhe;
        private Label lblDetalhe;
        private UcGridPanelAtendimentoItem gridPanelAtendimentoItem;
        private TableLayoutPanel pnlMain;
        private TableLayoutPanel pnlTopo;
        private Panel pnlLogoPdv;
        private Label lblDataHora;
        private Timer timer1;
        private TableLayoutPanel pnlPrincipal;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtCodigo;
        private TableLayoutPanel pnlBotoes;
        private PButton btnSobremesa;
        private TableLayoutPanel pnlItem;
        private PGroupBox groupQuantidade;
        private Label lblQuantidade;
        private PGroupBox groupPreco;
        private Label lblPreco;
        private PGroupBox groupPrecoTotal;
        private Label lblPrecoTotal;
        private Panel ucpanelContent;
        private TableLayoutPanel pnlDescricao;
        private Label lblDescricao;

        /// <summary>
        /// Entry point: the form is sized to match the main window and shown modally over it. The
        /// using declaration disposes it once ShowDialog returns.
        /// </summary>
        public static void AtendimentoExpress()
        {
            using var frm = new FrmAtendimentoGourmetAutoAtendimento();
            PdvControlUtils.SetSizeFromFrmMain(frm);
            frm.ShowDialog(Global.FrmMain);
        }

        /// <summary>
        /// These settings are read from AppConfig on every access rather than cached, so each
        /// lookup sees the current configuration.
        /// </summary>
        private static double? ProdutoRefeicaoId => AppConfig.Restaurante.ProdutoRefeicaoId;
        private static double? ProdutoSobremesaId => AppConfig.Restaurante.ProdutoSobremesaId;
        private static double TabelaPrecoId => AppConfig.Ambiente.TabelaPreco.Id;
        private static bool IsAutoFinalizar => AppConfig.Restaurante.IsAutoFinaliarAtendimentoExpress;

        /// <summary>
        /// IsRefeicaoOuSobremesa is true in both weighing modes and IsConsultaProdutos only in the
        /// catalogue mode. In Concluir mode neither is true, so scanner input and scale results
        /// fall through to their empty branches.
        /// </summary>
        private bool IsComandaSelecionada => comanda is not null;
        private bool IsRefeicaoOuSobremesa => botaoSelecionado.In(BotaoSelecionado.Refeicao, BotaoSelecionado.Sobremesa);
        private bool IsConsultaProdutos => botaoSelecionado == BotaoSelecionado.Produtos;

        [Browsable(false)]
        internal UcGridPanelAtendimentoItem GridPanelAtendimentoItem => gridPanelAtendimentoItem;

        /// <summary>
        /// InitComponent restyles controls that InitializeComponent creates, so the two calls must
        /// stay in this order.
        /// </summary>
        public FrmAtendimentoGourmetAutoAtendimento()
        {
            InitializeComponent();
            InitComponent();
        }

        private void InitComponent()
        {
            // Base font sizes are applied first; the per-control FontSizeHelper calls below then
            // override individual labels.
            FontSizeHelper.SetContentFontSize(this);

            BackColor = Tema.ContentBorderColor;

            pnlLayout.BackColor = Color.White;

            pnlDetalhe.BackColor = Color.WhiteSmoke;
            FontSizeHelper.SetTitleFontSize(lblDetalhe, FontStyle.Bold);
            lblDetalhe.Text = NENHUMA_COMANDA_SELECIONADA;

            FontSizeHelper.SetLargeFontSize(lblAtendimentoExpress, FontStyle.Bold);
            lblAtendimentoExpress.ForeColor = Color.White;

            FontSizeHelper.SetDefaultFontSize(lblDataHora, FontStyle.Bold);
            lblDataHora.ForeColor = Color.White;

            pnlDescricao.BackColor = Tema.SecondaryColor;
            lblDescricao.ForeColor = Tema.FontFeaturedColor;
            FontSizeHelper.SetTotalLargeFontSize(lblDescricao, FontStyle.Bold);
            lblDescricao.Text = string.Empty;

            lblInfo.Text = string.Empty;
            lblInfo.Visible = false;
            FontSizeHelper.SetLargeFontSize(lblInfo, FontStyle.Bold);

            FontSizeHelper.SetTitleContrastFontSize(txtCodigo, FontStyle.Regular);
            txtCodigo.BorderWidth = 0;
            txtCodigo.BorderStyle = BorderStyle.None;
            // The code box receives all scanner and keyboard input. Its KeyDown handler dispatches
            // Enter according to the current mode.
            txtCodigo.KeyDown += TxtCodigo_KeyDown;
            txtCodigo.GotFocus += TxtCodigo_GotFocus;

            // One shared grey is used for the four subtotal rows (items, total, services,
            // payments) and their captions; each value label is also made bold.
            var backColor = Color.FromArgb(100, 100, 100);
            lblTotalItensInfo.ForeColor = backColor;
            lblTotalItens.ForeColor = backColor;
            lblTotalItens.Font = new Font(lblTotalItens.Font, FontStyle.Bold);

            lblTotalAtendimentoInfo.ForeColor = backColor;
            lblTotalAtendimento.ForeColor =backColor;
            lblTotalAtendimento.Font = new Font(lblTotalAtendimento.Font, FontStyle.Bold);

            lblTotalFaturamentosInfo.ForeColor = backColor;
            lblTotalFaturamentos.ForeColor = backColor;
            lblTotalFaturamentos.Font = new Font(lblTotalFaturamentos.Font, FontStyle.Bold);

            lblValorServicosInfo.ForeColor = backColor;
            lblValorServicos.ForeColor = backColor;
            lblValorServicos.Font = new Font(lblValorServicos.Font, FontStyle.Bold);

            lblTotalLiquido.BackColor = Tema.SecondaryColor;
            lblTotalLiquido.ForeColor = Tema.FontFeaturedColor;
            FontSizeHelper.SetTotalFontSize(lblTotalLiquido, FontStyle.Bold);

            pnlTotalContent.BackColor = Tema.SecondaryColor;

            var backgroundColor = Tema.FontFeaturedColor;
            var groupBackColor = Tema.SecondaryColor;
            var groupTextColor = Color.FromArgb(124, 124, 124);

            groupPreco.BackColor = groupBackColor;
            groupPreco.Font = new Font(groupPreco.Font, FontStyle.Bold);
            groupPreco.ShowBorder = false;
            groupPreco.TextColor = groupTextColor;
            lblPreco.ForeColor = backgroundColor;
            FontSizeHelper.SetContrastLargeFontSize(lblPreco, FontStyle.Bold);

            groupQuantidade.BackColor = groupBackColor;
            groupQuantidade.Font = new Font(groupQuantidade.Font, FontStyle.Bold);
            groupQuantidade.ShowBorder = false;
            groupQuantidade.TextColor = groupTextColor;
            lblQuantidade.ForeColor = backgroundColor;
            FontSizeHelper.SetContrastLargeFontSize(lblQuantidade, FontStyle.Bold);

            groupPrecoTotal.BackColor = groupBackColor;
            groupPrecoTotal.Font = new Font(groupPrecoTotal.Font, FontStyle.Bold);
            groupPrecoTotal.ShowBorder = false;
            groupPrecoTotal.TextColor = groupTextColor;
            lblPrecoTotal.ForeColor = backgroundColor;
            FontSizeHelper.SetContrastLargeFontSize(lblPrecoTotal, FontStyle.Bold);

            // The catalogue keeps its own font size but takes the form's font family. IsGourmet is
            // set before LoadDefault, so loading runs in that mode.
            var consultProdutoFont = pnlConsultaProdutoTochScreen.Font;
            pnlConsultaProdutoTochScreen.Font = new Font(Font.Name, consultProdutoFont.Size);
            pnlConsultaProdutoTochScreen.Padding = new Padding(0);
            pnlConsultaProdutoTochScreen.IsGourmet = true;
            pnlConsultaProdutoTochScreen.LoadDefault();
            pnlConsultaProdutoTochScreen.AplicarTema(Tema.ColorTheme);
            // The product click is wired as a single callback property rather than an event, so
            // assigning it replaces any earlier handler.
            pnlConsultaProdutoTochScreen.GridItemProdutoClick = PnlConsultaProdutoTochScreen_OnGridItemProdutoClick;
            pnlConsultaProdutoTochScreen.FavoritosChanged += PnlConsultaProdutoTochScreen_FavoritosChanged;

            imgProduto.SizeMode = PictureBoxSizeMode.Zoom;
            imgProduto.TabIndex = 0;
            imgProduto.TabStop = false;
            imgProduto.Dock = DockStyle.Fill;

            pnlImgProduto.Padding = new Padding(1);
            pnlImgProduto.Controls.Add(imgProduto);

            var logoPdv = new PictureBox();
            logoPdv.SizeMode = PictureBoxSizeMode.Zoom;
            logoPdv.Dock = DockStyle.Fill;
            logoPdv.Image = Properties.Resources.ImgLogoPDV;
            logoPdv.Margin = new Padding(0);
            logoPdv.TabStop = false;
            pnlLogoPdv.Controls.Add(logoPdv);

            // Button styling depends on theme colours, so it is reapplied every time the base form
            // applies a theme.
            AposAplicarTema += FrmAtendimentoGourmetAutoAtendimento_AposAplicarTema;

            // pnlContent starts empty. The first CarregarControle call therefore always adds a
            // view instead of returning early.
            pnlContent.Controls.Clear();

            // Subtotal rows are hidden and the liquid total reads zero until a comanda is loaded.
            MostrarTotaisZerados();
        }

        #region Event

        /// <summary>
        /// Only the logo is shown on Load. Product and scale set-up wait for Shown, so the window
        /// is visible before the slower work starts.
        /// </summary>
        private void FrmAtendimentoGourmetAutoAtendimento_Load(object sender, EventArgs e)
        {
            CarregarMostrarLogoMarcaEstabelecimento();
        }

        /// <summary>
        /// The code box's enabled and focused backgrounds are set to the layout colour, so the
        /// borderless box blends into the panel in both states.
        /// </summary>
        private void FrmAtendimentoGourmetAutoAtendimento_AposAplicarTema(VeltatecColorTheme tema)
        {
            txtCodigo.ColorEnabled = pnlLayout.BackColor;
            txtCodigo.ColorFocused = pnlLayout.BackColor;

            ConfigureButtonsTheme();
        }

        /// <summary>
        /// Update paints the form before the blocking work. If product loading throws (missing
        /// configuration, unknown product, non-positive price), the error is reported and the form
        /// closes before the scale is ever touched.
        /// </summary>
        private void FrmAtendimentoGourmetAutoAtendimento_Shown(object sender, EventArgs e)
        {
            try
            {
                Update();

                CarregarProdutoRefeicao();

                AtivarBalanca();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
                Fechar();
            }
        }

        /// <summary>
        /// The first close attempt only raises pararLeituraPeso and is cancelled. The reading loop
        /// then disconnects the scale and calls Fechar, which sets isParouLeituraPeso so the second
        /// Close goes through.
        /// </summary>
        private void FrmAtendimentoGourmetAutoAtendimento_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                pararLeituraPeso = true;
                e.Cancel = !isParouLeituraPeso;
            }
            catch (Exception ex)
            {
                GravarLogTask(ex);
            }
        }

        /// <summary>
        /// These Paint handlers only draw borders or lines around their panels, using the theme
        /// border colour or silver.
        /// </summary>
        private void PnlEmpresa_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawEdge();
        }

        private void LblInstrucoes_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawRectangle(e.Graphics, Tema.ContentBorderColor);
        }

        private void PnlImgProduto_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawRectangle(e.Graphics, Color.Silver);
        }

        private void MblInfo_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawEdge();
        }

        private void PnlTotalContent_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawEdge();
        }

        private void PnlLayoutCupom_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawRectangle(e.Graphics, Color.Silver);
        }

        private void PnlDetalhe_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawBottonLine(e.Graphics, Color.Silver);
        }

        private void PnlQuantidade_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawEdge();
        }

        /// <summary>
        /// Wired to pnlContent.Paint but draws nothing, so the hosted view supplies its own look.
        /// </summary>
        private void PnlContent_Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// Shortcut keys are ignored unless the matching button is enabled. Sobremesa must also be
        /// visible, since it is hidden when no valid dessert product is configured. Each handled
        /// key is suppressed so it does not also reach the focused code box.
        /// </summary>
        private void FrmAtendimentoGourmetAutoAtendimento_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Escape)
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    // Escape clears the current comanda if there is one. Otherwise it asks before
                    // leaving.
                    LimparTelaOuFechar();
                    return;
                }
                if (e.KeyCode == Keys.F3 && btnRefeicao.Enabled)
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    CarregarPanelRefeicao();
                    return;
                }
                if (e.KeyCode == Keys.F5 && btnSobremesa.Enabled && btnSobremesa.Visible)
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    CarregarPanelSobremesa();
                    return;
                }
                if (e.KeyCode == Keys.F9 && btnProdutos.Enabled)
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    CarregarPanelProdutos();
                    return;
                }
                if (e.KeyCode == Keys.F12 && btnConcluir.Enabled)
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    Concluir();
                    return;
                }
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
                return;
            }
        }

        /// <summary>
        /// Runs at the designer timer's default interval. The label gets the time, a line break and
        /// the date, and PostCallback posts the update to the label.
        /// </summary>
        private void Timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                var now = DateTime.Now;
                var text = $"{now.FormatTime("HH\\:mm")}{NewLine()}{now.FormatDate()}";
                lblDataHora.PostCallback(label => label.Text = text);
            }
            catch (Exception ex)
            {
                GravarLogTask(ex);
            }
        }

        private void LblDetalhe_Click(object sender, EventArgs e)
        {
            try
            {
                // The input box is pre-filled with the current comanda, and whatever it returns
                // goes straight to CarregarComanda, whose null path clears the screen.
                var comanda = AtendimentoMesaHelper.GetComandaInputBox("Seleção de Comanda", this.comanda);
                CarregarComanda(comanda);
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void PnlConsultaProdutoTochScreen_OnGridItemProdutoClick(double produtoId, Image imagem, ProdutoVW produto, decimal? quantidade)
        {
            try
            {
                // A touch-panel pick without a quantity counts as one unit.
                IncluirAtendimentoItemProduto(produtoId, imagem, produto, quantidade ?? decimal.One);
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void PnlConsultaProdutoTochScreen_FavoritosChanged(object sender, FavoritosChangedEventArgs e)
        {
            try
            {
                // The product prompt depends on whether the catalogue shows favourites, so it is
                // refreshed whenever that view changes.
                ShowSelecioneProduto();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BtnRefeicao_Click(object sender, EventArgs e)
        {
            try
            {
                CarregarPanelRefeicao();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnSobremesa_Click(object sender, EventArgs e)
        {
            try
            {
                CarregarPanelSobremesa();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnProdutos_Click(object sender, EventArgs e)
        {
            try
            {
                CarregarPanelProdutos();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnConcluir_Click(object sender, EventArgs e)
        {
            try
            {
                Concluir();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void TxtCodigo_GotFocus(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Only Enter is handled. The box is emptied before the text is processed, so the next scan
        /// always starts from a blank field even if processing fails.
        /// </summary>
        private void TxtCodigo_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Return)
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    var textBox = (TextBoxBase)sender;
                    var text = textBox.Text;
                    textBox.Text = string.Empty;

                    // In meal or dessert mode the first code read is taken as the comanda, and
                    // once a comanda is selected further codes are taken as products. In catalogue
                    // mode every code is a product, and in Concluir mode the input is dropped.
                    if (IsRefeicaoOuSobremesa)
                    {
                        if (!IsComandaSelecionada)
                            SelecionarComanda(text);
                        else
                        {
                            SelecionarProduto(text);
                        }
                        return;
                    }
                    if (IsConsultaProdutos)
                    {
                        SelecionarProduto(text);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Rejects empty and non-numeric text with a toast, then looks the comanda up by its
        /// numeric code. A code that parses but is not found, for example "0042" becoming 42, shows
        /// a "not located" toast with the text as typed.
        /// </summary>
        private void SelecionarComanda(string text)
        {
            if (text.Length == 0)
            {
                ShowToastWarning($"Passe a comanda no leitor, ou informe o código da mesma.");
                return;
            }

            if (!text.HasOnlyNumericChars())
            {
                ShowInformacaoInvalida(text);
                return;
            }

            var comandaResult = ComandaBusiness.GetComanda(Convert.ToDouble(text));
            if (comandaResult is null)
            {
                ShowToastWarning($"Comanda '{text}' não localizada.");
                return;
            }
            // The usability check runs on a worker task with the code box read-only. The comanda
            // is loaded only if that task neither faults nor is cancelled, and a fault is reported
            // through AnalisarExcecao.
            BloquearTela();
            RunTaskContinueWith(() =>
            {
                AtendimentoMesaHelper.ChecarSePodeUtilizarComanda(comandaResult);
            },
            (tcs) =>
            {
                try
                {
                    DesbloquearTela();
                    Focus();

                    if (tcs.IsCanceled) { return; }
                    if (tcs.IsFaulted) { AnalisarExcecao(tcs.Exception); return; }

                    CarregarComanda(comandaResult);
                }
                catch (Exception ex)
                {
                    AnalisarExcecao(ex);
                }
            });
        }

        /// <summary>
        /// Scanned products are always booked with a quantity of one. Repeating a scan books
        /// another single-unit item rather than raising the quantity.
        /// </summary>
        private void SelecionarProduto(string text)
        {
            var quantidade = 1;
            if (text.Length == 0)
            {
                ShowToastWarning($"Passe o códito de barras do prouto no leitor, ou informe o código do mesmo.");
                return;
            }

            if (!text.HasOnlyNumericChars())
            {
                ShowInformacaoInvalida(text);
                return;
            }

            // The lookup accepts either an internal code or an EAN barcode and prices the product
            // with the configured price table.
            var produto = ProdutoBusiness.GetProdutoByCodigoOrEan(text, TabelaPrecoId);
            if (produto is null)
            {
                ShowToastWarning($"Produto '{text}' não localizado.");
                return;
            }

            // No image is passed, so the picture is loaded later from the product id in
            // IncluirAtendimentoItem's continuation.
            IncluirAtendimentoItemProduto(produto.Id, null, produto, quantidade);
        }

        #endregion Event

        #region Métodos privados

        /// <summary>
        /// Only the code box is locked. The mode buttons and shortcut keys stay live while a worker
        /// task runs.
        /// </summary>
        private void BloquearTela()
        {
            txtCodigo.ReadOnly = true;
        }

        private void DesbloquearTela()
        {
            txtCodigo.ReadOnly = false;
        }

        /// <summary>
        /// Returns the kiosk to its idle state. ultimoPeso is zeroed so the next plate counts as
        /// new, the comanda is dropped (which clears the grid and totals and disables Produtos and
        /// Concluir), the item strip is blanked, meal mode is selected and the logo is shown again.
        /// </summary>
        private void LimparTela()
        {
            ultimoPeso = default;
            CarregarComanda(null);
            MostrarItem(string.Empty, decimal.Zero, decimal.Zero);
            CarregarPanelRefeicao();
            CarregarMostrarLogoMarcaEstabelecimento();
        }

        /// <summary>
        /// A null product shows an empty description and a zero price. This happens on weighings in
        /// catalogue or Concluir mode, where GetProdutoPorBotaoSelecionado returns null.
        /// </summary>
        private void MostrarItem(decimal quantidade, ProdutoVO produto)
        {
            MostrarItem(produto?.Descricao ?? string.Empty, quantidade, produto?.PrecoVenda ?? decimal.Zero);
        }

        private void MostrarItem(string descricao, decimal quantidade, decimal preco)
        {
            // For example, 0.452 kg at 59.90 gives 27.0748, shown with two decimals. The quantity
            // is shown with up to three.
            var precoTotal = preco * quantidade;

            lblDescricao.InvokeIfRequired(control => control.Text = descricao);
            lblQuantidade.InvokeIfRequired(control => control.Text = quantidade.FormatDoubleOrLong(3));
            lblPreco.InvokeIfRequired(control => control.Text = preco.FormatNumber(2));
            lblPrecoTotal.InvokeIfRequired(control => control.Text = precoTotal.FormatNumber(2));
        }

        /// <summary>
        /// If the Imagens folder next to the working directory does not exist, the method returns
        /// without touching the picture, so the previous image stays. Any error while loading falls
        /// back to the no-photo resource.
        /// </summary>
        private void CarregarImagem(double? produtoId)
        {
            Image image;
            try
            {
                var diretorio = Path.Combine(Directory.GetCurrentDirectory(), "Imagens");
                if (!Directory.Exists(diretorio))
                {
                    return;
                }

                if (produtoId.HasValue)
                {
                    image = ProdutoHelper.GetProdutoImagem(produtoId.Value, true);
                }
                else
                {
                    image = Properties.Resources.ImgSemFoto;
                }
            }
            catch
            {
                image = Properties.Resources.ImgSemFoto;
            }
            CarregarImagem(image, PictureBoxSizeMode.Zoom);
        }

        /// <summary>
        /// A null image is replaced by the cached logo, and if that is null too, by the no-photo
        /// resource. A product with no picture therefore shows the logo rather than an empty box.
        /// </summary>
        private void CarregarImagem(Image image, PictureBoxSizeMode pictureBoxSizeMode)
        {
            image = image ?? imgLogMarca;
            imgProduto.Image = image ?? Properties.Resources.ImgSemFoto;
            imgProduto.SizeMode = pictureBoxSizeMode;
        }

        private void HabilitarEntradaDeDados() => HabilitarDesabilitarEntradaDeDados(true);

        private void DesabilitarEntradaDeDados() => HabilitarDesabilitarEntradaDeDados(false);

        /// <summary>
        /// Enables or disables the whole button strip, which also makes the shortcut checks on each
        /// button's Enabled fail while it is off.
        /// </summary>
        private void HabilitarDesabilitarEntradaDeDados(bool b)
        {
            pnlBotoes.Enabled = b;
        }

        /// <summary>
        /// Messages are upper-cased and coloured by the icon type, and the label is made visible on
        /// first use, since InitComponent starts it hidden.
        /// </summary>
        private void ShowInfo(string msg, MessageExtraIcon extraIcon)
        {
            lblInfo.InvokeIfRequired((Action<Label>)(control =>
            {
                control.Text = msg?.ToUpper();
                control.Visible = true;
                control.BackColor = extraIcon.GetExtraBackColor(false);
                control.ForeColor = extraIcon.GetExtraForeColor(false);
            }));
        }

        private void ShowInfo(string msg)
        {
            ShowInfo(msg, MessageExtraIcon.Info);
        }

        internal void ShowInfoSuccess(string msg)
        {
            ShowInfo(msg, MessageExtraIcon.Success);
        }

        internal void ShowInfoWarning(string msg)
        {
            ShowInfo(msg, MessageExtraIcon.Warning);
        }

        internal void ShowSelecioneComanda()
        {
            ShowInfo($"Passe a comanda no leitor");
        }

        private void ShowSelecioneProduto()
        {
            if (IsConsultaProdutos && pnlConsultaProdutoTochScreen.IsFavoritos)
            {
                ShowInfo($"Selecione um produto ou passe o códito de barras do prouto no leitor");
            }
            else
            {
                ShowInfo($"Passe o códito de barras do prouto no leitor");
            }
        }

        private void ShowColoquePratoOuPasseProdutoNoLeitor()
        {
            ShowInfo($"Coloque o prato na balança ou passe o códito de barras do prouto no leitor ");
        }

        private void ShowRetirePratoOuPasseProdutoNoLeitor()
        {
            if (IsAutoFinalizar)
            {
                ShowInfo($"Retire o prato da balança ou passe o códito de barras do prouto no leitor para finalizar");
            }
            else
            {
                ShowInfo($"Finalize (F12) ou passe o códito de barras do prouto no leitor");
            }
        }

        /// <summary>
        /// With no counter the interpolation leaves a trailing space, which Trim removes. With a
        /// counter it reads, for example, "Estabilizando peso 3".
        /// </summary>
        private void ShowEstabilizandoPeso(int? contador = default)
        {
            ShowInfoWarning($"Estabilizando peso {contador}".Trim());
        }

        private void ShowToastAtendimentoFinalizado()
        {
            // Shown after EnviarPedido succeeds, just after LimparTela.
            ShowToastSucess($"Pronto!!!{NewLine()}Atendimento finalizado");
        }

        private void ShowInformacaoInvalida(string text)
        {
            ShowToastWarning($"Informação '{text}' inválida.");
        }

        /// <summary>
        /// The meal product is mandatory: a missing id, an unknown product or a price of zero or
        /// less throws, and Shown then closes the form. The dessert product is optional: the same
        /// problems only hide btnSobremesa and show a warning toast.
        /// </summary>
        private void CarregarProdutoRefeicao()
        {
            if (!ProdutoRefeicaoId.HasValue)
            {
                throw new InvalidOperationException($"É necessário informar o código do Produto Refeição nas configurações.");
            }

            produtoRefeicao = ProdutoBusiness.GetProdutoByCodigo(ProdutoRefeicaoId.Value, TabelaPrecoId);
            if (produtoRefeicao is null)
            {
                throw new InvalidOperationException($"Produto Refeição '{ProdutoRefeicaoId}' inválido.");
            }

            if (produtoRefeicao.PrecoVenda <= 0)
            {
                throw new InvalidOperationException($"Produto Refeição '{produtoRefeicao.Id}' com Preço de Venda ({produtoRefeicao.PrecoVenda.FormatDecimal()}) inválido.");
            }

            btnSobremesa.Visible = ProdutoSobremesaId.HasValue;
            if (ProdutoSobremesaId.HasValue)
            {
                produtoSobreMesa = ProdutoBusiness.GetProdutoByCodigo(ProdutoSobremesaId.Value, TabelaPrecoId);
                if (produtoSobreMesa is null)
                {
                    btnSobremesa.Visible = false;
                    ShowToastWarning($"Produto Sobremesa '{ProdutoSobremesaId}' inválido.");
                }
                else if (produtoSobreMesa.PrecoVenda <= 0)
                {
                    btnSobremesa.Visible = false;
                    ShowToastWarning($"Produto Sobremesa '{produtoSobreMesa.Id}' com Preço de Venda ({produtoSobreMesa.PrecoVenda.FormatDecimal()}) inválido.");
                }
            }
        }

        /// <summary>
        /// Wraps a scale failure with the configured model and the original message, and keeps the
        /// original exception as the inner exception.
        /// </summary>
        internal static InvalidOperationException ErroAtivarBalanca(Exception pEx)
        {
            return new InvalidOperationException($"Falha ao ativar balança {AppConfig.Balanca.Modelo}:{NewLine()}{pEx.Message}", pEx);
        }

        /// <summary>
        /// Only the Filizola model maps to the Filizola protocol; every other configured model is
        /// driven with the Toledo protocol.
        /// </summary>
        internal static ProtocoloBalanca GetProtocoloBalanca()
        {
            var param = AppConfig.Balanca.Modelo;

            if (param == ModeloBal.Filizola)
            {
                return ProtocoloBalanca.Filizola;
            };
            return ProtocoloBalanca.Toledo;
        }

        private static Task Delay(int millisecondsDelay) => Task.Delay(millisecondsDelay);

        /// <summary>
        /// Buttons stay disabled while the scale connects. Connection uses a 3000 ms timeout, and
        /// one test reading must succeed, otherwise the port is disconnected and the wrapped error
        /// faults the task.
        /// </summary>
        private void AtivarBalanca()
        {
            DesabilitarEntradaDeDados();

            ShowInfo($"Ativando balança...");

            RunTaskContinueWith(() =>
            {
                try
                {
                    balanca = new OpenBal<SerialConfig>();
                    balanca.Protocolo = GetProtocoloBalanca();
                    balanca.Device.Porta = AppConfig.Balanca.Porta;
                    balanca.Device.Baud = AppConfig.Balanca.VelocidadePorta;
                    balanca.Device.TimeOut = 3000;
                    balanca.Device.ControlePorta = false;
                    balanca.Conectar();
                }
                catch (Exception ex)
                {
                    throw ErroAtivarBalanca(ex);
                }

                try
                {
                    balanca.LerPeso();
                }
                catch (Exception ex)
                {
                    balanca.Desconectar();
                    throw ErroAtivarBalanca(ex);
                }
            },
            tcs =>
            {
                // Both cancellation and failure close the form, so the kiosk never runs without a
                // working scale.
                if (tcs.IsCanceled)
                {
                    GravarLogTask(tcs.Exception);
                    Fechar();
                    return;
                }

                if (tcs.IsFaulted)
                {
                    ShowInfoWarning($"Falha ao ativar balança");
                    AnalisarExcecao(tcs.Exception);
                    Fechar();
                    return;
                }

                // Only after a successful activation are the reading flag cleared, input enabled,
                // the action buttons set for the current comanda and the reading loop started.
                pararLeituraPeso = false;
                ShowInfoSuccess($"Balança ativada com sucesso");

                HabilitarEntradaDeDados();

                HabilitarBotoesAcoes();
                CarregarPanelRefeicao();

                ProcessarLeituraDePeso();
            }
            );
        }

        /// <summary>
        /// Readings are rounded to three decimals before every comparison with ultimoPeso, so tiny
        /// scale noise beyond grams does not count as a new weight.
        /// </summary>
        private decimal LerPeso() => MathUtils.Round(balanca.LerPeso(), 3);

        /// <summary>
        /// Each call performs one reading cycle on a worker task and schedules the next from its
        /// continuation, so exactly one reading is in flight at a time. The loop ends only through
        /// cancellation or pararLeituraPeso.
        /// </summary>
        private void ProcessarLeituraDePeso()
        {
            TaskUtils.RunContinueWith(async () =>
            {
                try
                {
                    var peso = LerPeso();
                    // A reading of -2 is treated as an empty scale; any other negative value is
                    // treated as unstable.
                    if (peso == -2)
                    {
                        peso = default;
                    }

                    // While no plate is pending, an unstable reading is retried up to five times,
                    // 600 ms apart (about 3 s), with a visible countdown. If a plate is pending, a
                    // negative reading skips the retries and is reported as unstable at once.
                    var contador = 0;
                    while (peso < 0 && ultimoPeso == 0 && contador < 5)
                    {
                        ShowEstabilizandoPeso(contador + 1);
                        await Delay(600).ConfigureAwait(false);
                        peso = LerPeso();
                        contador++;
                    }
                    if (peso < 0)
                    {
                        return new BalancaResult(BalancaAcao.EstabilizandoPeso);
                    }
                    // Classification against ultimoPeso: 0 with nothing pending means waiting for
                    // a plate, a positive value equal to ultimoPeso means the same plate is still
                    // there, and 0 with a plate pending means it was removed. Any other positive
                    // value, for example 0.450 after 0.452, is a new weighing. The 100 ms delays
                    // slow the idle cycles.
                    if (peso == 0 && ultimoPeso == 0)
                    {
                        await Delay(100).ConfigureAwait(false);
                        return new BalancaResult(BalancaAcao.ColoquePeso);
                    }
                    if (peso > 0 && peso == ultimoPeso)
                    {
                        await Delay(100).ConfigureAwait(false);
                        return new BalancaResult(BalancaAcao.RetirePeso);
                    }
                    if (peso == 0 && ultimoPeso > 0)
                    {
                        return new BalancaResult(BalancaAcao.RetirouPeso, peso);
                    }
                    return new BalancaResult(BalancaAcao.Pesou, peso);
                }
                catch (Exception ex)
                {
                    // A reading error is logged and reported as unstable, so the loop keeps
                    // running instead of stopping.
                    GravarLogTask(ex);
                    return new BalancaResult(BalancaAcao.EstabilizandoPeso);
                }
            },
            tcs =>
            {
                try
                {
                    if (tcs.IsCanceled)
                    {
                        balanca?.Desconectar();
                        Fechar();
                        return;
                    }

                    // A faulted task is only logged here; execution continues to the stop check
                    // and the result.
                    if (tcs.IsFaulted)
                    {
                        GravarLogTask(tcs.Exception);
                    }

                    // This check runs before the result is used, so a close request stops the loop
                    // at the next reading: the scale is disconnected and Fechar completes the
                    // close that FormClosing cancelled.
                    if (pararLeituraPeso)
                    {
                        balanca?.Desconectar();
                        Fechar();
                        return;
                    }
                                    
                    var result = tcs.Result;
                    
                    switch (result.Acao)
                    {
                        // A new weight always refreshes the item strip. It is booked only in meal
                        // or dessert mode with a comanda selected: ultimoPeso is stored before the
                        // item is included, so the next identical reading is classified as
                        // RetirePeso instead of booking the plate again.
                        case BalancaAcao.Pesou:
                            MostrarItem(result.Peso, GetProdutoPorBotaoSelecionado());
                            if (IsRefeicaoOuSobremesa)
                            {
                                if (!IsComandaSelecionada)
                                {
                                    ShowSelecioneComanda();
                                }
                                else
                                {
                                    ultimoPeso = result.Peso;
                                    IncluirAtendimentoItemPeso(result.Peso);
                                    ShowRetirePratoOuPasseProdutoNoLeitor();
                                }
                            }
                            else if (IsConsultaProdutos)
                            {
                                ShowSelecioneProduto();
                            }
                            else
                            {
                                ShowInfo($"");
                            }
                            break;
                        // While a comanda is selected the unstable message is not shown, so the
                        // current prompt stays on screen.
                        case BalancaAcao.EstabilizandoPeso:
                            if (!IsComandaSelecionada)
                            {
                                ShowEstabilizandoPeso();
                            }
                            break;
                        case BalancaAcao.ColoquePeso:
                            MostrarItem(result.Peso, GetProdutoPorBotaoSelecionado());
                            if (IsRefeicaoOuSobremesa)
                            {
                                if (!IsComandaSelecionada)
                                {
                                    ShowSelecioneComanda();
                                }
                                else
                                {
                                    ShowColoquePratoOuPasseProdutoNoLeitor();
                                }
                            }
                            else if (IsConsultaProdutos)
                            {
                                ShowSelecioneProduto();
                            }
                            else
                            {
                                ShowInfo($"");
                            }
                            break;
                        case BalancaAcao.RetirePeso:
                            if (IsRefeicaoOuSobremesa)
                            {
                                ShowRetirePratoOuPasseProdutoNoLeitor();
                            }
                            else if (IsConsultaProdutos)
                            {
                                ShowSelecioneProduto();
                            }
                            else
                            {
                                ShowInfo($"");
                            }
                            break;
                        // With auto-finish, ultimoPeso is reset here before the order is sent, so
                        // further zero readings do not send it again. Otherwise it goes back to
                        // zero in LimparTela after the order is sent, so until then further zero
                        // readings keep producing RetirouPeso.
                        case BalancaAcao.RetirouPeso:
                            if (IsRefeicaoOuSobremesa)
                            {
                                ShowRetirePratoOuPasseProdutoNoLeitor();
                            }
                            else if (IsConsultaProdutos)
                            {
                                ShowSelecioneProduto();
                            }
                            else
                            {
                                ShowInfo($"");
                            }
                            if (IsAutoFinalizar)
                            {
                                ultimoPeso = default;
                                Concluir();
                            }
                            break;
                        default:
                            break;
                    }
                    // The next reading is scheduled only after this result is fully handled.
                    ProcessarLeituraDePeso();
                }
                catch (Exception ex)
                {
                    // Any error in handling a result drops the pending plate. The customer is
                    // asked to lift it first, so the plate is not reported as removed and does not
                    // trigger finalization; the loop then restarts.
                    if (ultimoPeso > 0)
                    {
                        ShowInfoWarning($"Retire o prato da balança para reiniciar o processo");
                    }
                    ultimoPeso = default;
                    AnalisarExcecao(ex);
                    ProcessarLeituraDePeso();
                }
            });
        }

        private void LimparTelaOuFechar()
        {
            if (comanda != null)
            {
                LimparTela();
            }
            else if (PMessageBox.Confirm(this, $"Deseja sair do {lblAtendimentoExpress.Text}?", "Atenção", MessageBoxIcon.Question))
            {
                Fechar();
            }
        }

        /// <summary>
        /// Returns early if the view is already hosted, so reselecting the same mode does not
        /// rebuild the panel. Dock is set after the control is added, so it fills the cleared
        /// panel.
        /// </summary>
        private void CarregarControle(Control control)
        {
            if (pnlContent.Contains(control))
            {
                return;
            }

            pnlContent.Controls.Clear();
            pnlContent.Controls.Add(control);
            pnlContent.Update();
            control.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Meal and dessert share the image view; only the stored mode differs, and that mode
        /// decides which product a weighing books.
        /// </summary>
        private void CarregarPanelRefeicao(BotaoSelecionado botaoSelecionado)
        {
            this.botaoSelecionado = botaoSelecionado;

            txtCodigo.Visible = true;

            CarregarControle(pnlImgProduto);

            // Calls the form's own Focus, which also puts the cursor in the code box for the next
            // scan.
            Focus();
        }

        private void CarregarPanelRefeicao()
        {
            SetButtonsColors(btnRefeicao);

            CarregarPanelRefeicao(BotaoSelecionado.Refeicao);
        }

        private void CarregarPanelSobremesa()
        {
            SetButtonsColors(btnSobremesa);

            CarregarPanelRefeicao(BotaoSelecionado.Sobremesa);
        }

        /// <summary>
        /// The code box is hidden in catalogue mode; products are picked on the touch panel.
        /// </summary>
        private void CarregarPanelProdutos()
        {
            this.botaoSelecionado = BotaoSelecionado.Produtos;

            txtCodigo.Visible = false;

            SetButtonsColors(btnProdutos);

            CarregarControle(pnlConsultaProdutoTochScreen);
            pnlConsultaProdutoTochScreen.Focus();
            ShowSelecioneProduto();
        }

        /// <summary>
        /// Concluir mode is set before sending. EnviarPedido's success path then calls LimparTela,
        /// which switches back to meal mode.
        /// </summary>
        private void Concluir()
        {
            this.botaoSelecionado = BotaoSelecionado.Concluir;

            txtCodigo.Visible = true;

            SetButtonsColors(btnConcluir);

            EnviarPedido();
        }

        /// <summary>
        /// Only the two weighing modes have a product; Produtos and Concluir return null.
        /// </summary>
        private ProdutoVW GetProdutoPorBotaoSelecionado()
        {
            switch (botaoSelecionado)
            {
                case BotaoSelecionado.Sobremesa:
                    return produtoSobreMesa;
                case BotaoSelecionado.Refeicao:
                    return produtoRefeicao;
                default:
                    break;
            }
            return default;
        }

        /// <summary>
        /// Falls back to the meal product when the dessert product is null, so a weighing in
        /// dessert mode with an unusable dessert product books a meal.
        /// </summary>
        private ProdutoVW GetProdutoPorPeso()
        {
            var produto = GetProdutoPorBotaoSelecionado();
            return produto ?? produtoRefeicao;
        }

        private void SetComanda(ComandaVO comanda)
        {
            this.comanda = comanda;
            MostrarComandaSelecionada();
        }

        /// <summary>
        /// Shows the comanda id followed by its text shortened with StrMax(20). InvokeIfRequired
        /// allows the call from non-UI threads.
        /// </summary>
        private void MostrarComandaSelecionada()
        {
            string txt;
            if (comanda is null)
            {
                txt = NENHUMA_COMANDA_SELECIONADA;
            }
            else
            {
                txt = $"{comanda.Id} ({comanda.DefaultText.StrMax(20)})";
            }
            lblDetalhe.InvokeIfRequired(control => control.Text = txt);
        }

        /// <summary>
        /// A selected button gets the theme hover colour and any other button gets gainsboro.
        /// </summary>
        private void SetFlatAppearance(PButton button, bool focused)
        {
            button.BackColor = focused ? Tema.ButtonMouseOverBackColor : Color.Gainsboro;
        }

        /// <summary>
        /// Children of the button strip that are not PButton are skipped. Borders are removed, and
        /// the hover colour matches the selected colour.
        /// </summary>
        private void ConfigureButtonsTheme()
        {
            foreach (var item in pnlBotoes.Controls)
            {
                var button = item as PButton;
                if (button is null)
                {
                    continue;
                }

                SetFlatAppearance(button, false);
                button.FlatAppearance.BorderSize = 0;
                button.FlatAppearance.MouseOverBackColor = Tema.ButtonMouseOverBackColor;
            }
        }

        /// <summary>
        /// The highlighted button is matched by Name, so each button in the strip needs a distinct
        /// name.
        /// </summary>
        private void SetButtonsColors(PButton button)
        {
            foreach (var item in pnlBotoes.Controls)
            {
                var btn = item as PButton;
                if (btn is null)
                {
                    continue;
                }

                SetFlatAppearance(btn, btn.Name == button.Name);
            }
        }

        private void MostrarTotaisZerados()
            => MostrarTotais(decimal.Zero, decimal.Zero, decimal.Zero, decimal.Zero, decimal.Zero);

        /// <summary>
        /// A row is shown only when its value is positive. The Total row also stays hidden when it
        /// equals the liquid total: with a 50.00 total and no services or payments the liquid total
        /// is 50.00 and only that figure appears.
        /// </summary>
        private void MostrarTotais(decimal valorTotal, decimal faturamentoValorTotal, decimal servicosValorTotal, decimal valorTotalLiquido, decimal quantidadeTotalItens)
        {
            MostrarControle(lblTotalAtendimentoInfo, valorTotal > 0 && valorTotal != valorTotalLiquido);
            MostrarControle(lblTotalAtendimento, valorTotal > 0 && valorTotal != valorTotalLiquido);
            MostrarControle(lblTotalFaturamentosInfo, faturamentoValorTotal > 0);
            MostrarControle(lblTotalFaturamentos, faturamentoValorTotal > 0);
            MostrarControle(lblValorServicos, servicosValorTotal > 0);
            MostrarControle(lblValorServicosInfo, servicosValorTotal > 0);
            MostrarControle(lblTotalItensInfo, quantidadeTotalItens > 0);
            MostrarControle(lblTotalItens, quantidadeTotalItens > 0);
            AtribuirTexto(lblTotalAtendimento, valorTotal.FormatDecimal());
            AtribuirTexto(lblTotalFaturamentos, faturamentoValorTotal.FormatDecimal());
            AtribuirTexto(lblValorServicos, servicosValorTotal.FormatDecimal());
            AtribuirTexto(lblTotalItens, quantidadeTotalItens.FormatDoubleOrLong(3));
            AtribuirTexto(lblTotalLiquido, valorTotalLiquido.FormatDecimal());

            // Forces a repaint of the totals panel so the new values appear while worker tasks are
            // still busy.
            pnlTotalContent.InvokeIfRequired(c => c.Update());
        }

        private static void MostrarControle(Control control, bool b) => control.MostrarEsconderControle(b);

        private static void AtribuirTexto(Control control, string texto) => control.AtribuirTexto(texto);

        /// <summary>
        /// Produtos and Concluir need a comanda. Refeição and Sobremesa stay available so the first
        /// scan can select one.
        /// </summary>
        private void HabilitarBotoesAcoes()
        {
            btnProdutos.Enabled = comanda is not null;
            btnConcluir.Enabled = comanda is not null;
        }

        /// <summary>
        /// The comanda is stored and the buttons updated before the grid. With null, totals are
        /// zeroed and the grid cleared; otherwise the comanda's open atendimento is loaded and
        /// drawn.
        /// </summary>
        private void CarregarComanda(ComandaVO comanda)
        {
            SetComanda(comanda);

            HabilitarBotoesAcoes();

            if (comanda is null)
            {
                MostrarTotaisZerados();
                GridPanelAtendimentoItem.ClearItems();
                return;
            }

            PopularGrid(GetAtendimento(comanda));
        }

        private static AtendimentoTempVW GetAtendimento(ComandaVO comanda) => AtendimentoMesaHelper.GetAtendimentoPorComanda(comanda);

        private AtendimentoTempVW GetAtendimento() => GetAtendimento(comanda);

        /// <summary>
        /// Always passes the form and the current comanda to the helper, so items go to whichever
        /// comanda is selected when the call is made.
        /// </summary>
        private IList<EfetuaPedidoMesaBusinessArgs> GerarEfetuaPedidoGourmetArgs(double produtoId, Image imagem, ProdutoVW produto, decimal? quantidade)
        {
            return AtendimentoMesaHelper.GerarEfetuaPedidoGourmetArgs(this, produtoId, imagem, produto, quantidade, comanda);
        }

        /// <summary>
        /// After a scanned or picked product is booked with no plate pending and auto-finish
        /// enabled, the order is sent at once. When a plate is pending, finalization waits for the
        /// plate to be removed.
        /// </summary>
        private void IncluirAtendimentoItemProduto(double produtoId, Image imagem, ProdutoVW produto, decimal? quantidade)
        {
            var efetuaPedidoMesaBusinessArgsList = GerarEfetuaPedidoGourmetArgs(produtoId, imagem, produto, quantidade);
            IncluirAtendimentoItem(efetuaPedidoMesaBusinessArgsList, () =>
            {
                if (ultimoPeso == decimal.Zero && IsAutoFinalizar)
                {
                    Concluir();
                    return;
                }
                CarregarPanelRefeicao();
                ShowToastSucess($"Item incluído com sucesso.");
            });
        }

        /// <summary>
        /// Zero and negative weights are ignored. The weight itself becomes the item quantity of
        /// the meal or dessert product.
        /// </summary>
        private void IncluirAtendimentoItemPeso(decimal peso)
        {
            if (peso <= 0)
            {
                return;
            }

            var produto = GetProdutoPorPeso();

            var efetuaPedidoMesaBusinessArgsList = GerarEfetuaPedidoGourmetArgs(produto.Id, null, produto, peso);
            IncluirAtendimentoItem(efetuaPedidoMesaBusinessArgsList, () =>
            {
                CarregarPanelRefeicao();
                ShowToastSucess($"Refeição incluída com sucesso.");
            });
        }

        /// <summary>
        /// Books the items on a worker task with the code box locked. Printing is requested only
        /// when both printing settings are on, and automatic sending follows its own setting.
        /// </summary>
        private void IncluirAtendimentoItem(IList<EfetuaPedidoMesaBusinessArgs> efetuaPedidoMesaBusinessArgsList, Action onSucess)
        {
            BloquearTela();
            RunTaskContinueWith("Incluindo Item", () =>
            {
                var result = new IncluiAtendimentoItemResult
                {
                    OnSucess = onSucess,
                    Atendimento = AtendimentoMesaHelper.EfetuarAtendimentoPedidoNoSistemaGestor(efetuaPedidoMesaBusinessArgsList, AppConfig.Restaurante.IsImprimirComandaAtendimento && AppConfig.Restaurante.IsImpressaoComandaPeloGestor, AppConfig.Restaurante.IsEnviarPedidoAutomaticamenteAtendimento),
                };

                // The last entry of the last argument set describes the item just added; its Value
                // supplies the product, quantity, unit price and description shown afterwards.
                var efetuaPedidoMesaBusinessArgs = efetuaPedidoMesaBusinessArgsList.LastOrDefault();
                var lastItem = efetuaPedidoMesaBusinessArgs?.AtendimentoMesaItens?.LastOrDefault();
                if (lastItem.HasValue)
                {
                    var item = lastItem.Value.Value;
                    result.ProdutoId = item.ProdutoId;
                    result.Quantidade = item.Quantidade;
                    result.Preco = item.PrecoUnitario;
                    result.Descricao = item.ProdutoDescricao;
                }
                return result;
            }, tcs =>
            {
                try
                {
                    DesbloquearTela();
                    Focus();

                    if (tcs.IsCanceled)
                    {
                        return;
                    }

                    if (tcs.IsFaulted)
                    {
                        AnalisarExcecao(tcs.Exception);
                        return;
                    }

                    // The grid is rebuilt without hiding it. The strip, the picture and the
                    // success callback run only when the back end returned an atendimento; a null
                    // result leaves the screen unchanged and skips the callback.
                    var result = tcs.Result;
                    var atendimento = result.Atendimento;
                    if (atendimento is not null)
                    {
                        PopularGrid(atendimento, false);
                        if (result.Quantidade.HasValue && result.Preco.HasValue)
                        {
                            MostrarItem(result.Descricao, result.Quantidade.Value, result.Preco.Value);
                        }
                        if (result.ProdutoId.HasValue)
                        {
                            CarregarImagem(result.ProdutoId);
                        }
                        tcs.Result.OnSucess?.Invoke();
                    }
                }
                catch (Exception ex)
                {
                    AnalisarExcecao(ex);
                }
            });
        }

        /// <summary>
        /// Rebuilds the grid from scratch. When isEscondeGrid is true the grid is hidden during the
        /// rebuild, and the finally block shows it again even when an item throws.
        /// </summary>
        private void PopularGrid(AtendimentoTempVW atendimento, bool isEscondeGrid = true)
        {
            try
            {
                GridPanelAtendimentoItem.ClearItems();

                if (isEscondeGrid)
                {
                    gridPanelAtendimentoItem.Visible = false;
                }

                if (atendimento is null)
                {
                    MostrarTotaisZerados();
                    return;
                }

                // The atendimento total is the sum of each order's net line total. Services are
                // derived from it by the helper, and payments and item count come from the
                // atendimento itself; the liquid total is then computed from those three values.
                var itens = AtendimentoGourmetBusiness.GetAtendimentoPedidos(atendimento);

                var valorTotal = itens.Sum(x => x.PrecoTotalLiquido);
                var servicosValorTotal = AtendimentoMesaHelper.GetServicosValorTotal(valorTotal, false);
                var faturamentoValorTotal = atendimento.ValorTotalFaturamentos;
                var quantidadeTotalItens = atendimento.QuantidadeTotalItens;
                var valorTotalLiquido = AtendimentoGourmetBusiness.GetValorTotalLiquido(valorTotal, servicosValorTotal, faturamentoValorTotal);

                MostrarTotais(valorTotal, faturamentoValorTotal, servicosValorTotal, valorTotalLiquido, quantidadeTotalItens);

                for (var i = 0; i < itens.Count; i++)
                {
                    var item = itens[i];
                    // An item whose product cannot be resolved empties the grid and throws. The
                    // message carries the item number and description, and the callers report it
                    // through AnalisarExcecao.
                    if (item.Produto is null)
                    {
                        var descricao = item.Descricao;
                        if (!string.IsNullOrEmpty(descricao))
                        {
                            descricao = $" ({descricao})";
                        }
                        GridPanelAtendimentoItem.ClearItems();
                        throw new InvalidOperationException($"Atendimento '{atendimento.Id}' contém produto{descricao} inválido no item {item.Item}.{NewLine(2)}Favor efetuar recebimento de dados.");
                    }

                    var gridRowItem = new UcGridItemAtendimentoItem
                    {
                        ItemId = item.Item!.Value,
                        ProdutoId = item.Produto!.Id,
                        ProdutoDescricao = item.Descricao,
                        VendedorNome = item.VendedorDescricao,
                        Quantidade = item.Quantidade,
                        PrecoUnitario = item.PrecoUnitarioBruto,
                        PrecoTotal = item.PrecoTotalLiquido,
                        DataHora = ConvertibleUtils.ToDateTime(item.DataHora),
                        DataHoraEnvio = item.DataHoraEnvio,
                        IsMostrarCancelar = !item.DataHoraEnvio.HasValue,
                    };
                    gridRowItem.CancelarClick += GridPanelAtendimentoItem_CancelarClick;

                    // Additions are shown as sub-rows by type: added, removed, or modified as
                    // "original -> replacement". Any other type id is left out.
                    if (item.HasAdicional)
                    {
                        var itensAdicionais = AtendimentoGourmetBusiness.GetAtendimentoItensAdicionais(atendimento.Id.Value, item.Item.Value);
                        foreach (var itemAdicional in itensAdicionais)
                        {
                            if (itemAdicional.ProdutoAdicionalTipoId == (int)ProdutoAdicionalTipoEnum.Adicional)
                            {
                                gridRowItem.AddAdicionalItem("Adicionado", itemAdicional.ProdutoAdicionalDescricao, itemAdicional.Quantidade, itemAdicional.ValorTotal);
                            }
                            else if (itemAdicional.ProdutoAdicionalTipoId == (int)ProdutoAdicionalTipoEnum.Remover)
                            {
                                gridRowItem.AddAdicionalItem("Removido", itemAdicional.ProdutoAdicionalDescricao, itemAdicional.Quantidade, itemAdicional.ValorTotal);
                            }
                            else if (itemAdicional.ProdutoAdicionalTipoId == (int)ProdutoAdicionalTipoEnum.Modificador)
                            {
                                var descricao = $"{itemAdicional.ProdutoAdicionalDescricao} -> {itemAdicional.ProdutoAdicionalModificadorDescricao}";
                                gridRowItem.AddAdicionalItem("Modificado", descricao, itemAdicional.Quantidade, itemAdicional.ValorTotal);
                            }
                        }
                    }

                    GridPanelAtendimentoItem.AddItem(gridRowItem);
                }
            }
            finally
            {
                if (isEscondeGrid)
                {
                    gridPanelAtendimentoItem.Visible = true;
                }
            }
        }

        /// <summary>
        /// The sender is the grid row whose cancel button was pressed. The cancellation runs on a
        /// worker task but is marshalled back to the form, because the helper receives the form and
        /// uses the atendimento fetched for the current comanda.
        /// </summary>
        private void GridPanelAtendimentoItem_CancelarClick(object sender, EventArgs e)
        {
            try
            {
                var gridItemAtendimentoItem = (UcGridItemAtendimentoItem)sender;

                BloquearTela();
                RunTaskContinueWith("Cancelando Item", () =>
                {
                    return this.InvokeIfRequired(control => AtendimentoMesaHelper.CancelarAtendimentoItem(control, GetAtendimento(), gridItemAtendimentoItem));
                }, (tcs) =>
                {
                    try
                    {
                        DesbloquearTela();
                        Focus();

                        if (tcs.IsCanceled) { return; }
                        if (tcs.IsFaulted) { AnalisarExcecao(tcs.Exception); return; }

                        var atendimento = tcs.Result;
                        // A null result means nothing was cancelled, so the grid and the message
                        // stay as they were.
                        if (atendimento is null)
                        {
                            return;
                        }
                        PopularGrid(atendimento);
                        ShowToastSucess($"Item cancelado com sucesso.");
                    }
                    catch (Exception ex)
                    {
                        AnalisarExcecao(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// On a worker task, the last valid open order for the comanda and the configured seller is
        /// sent to the back end. Supervisor authentication is marshalled to the form when the
        /// helper asks for it.
        /// </summary>
        private void EnviarPedido()
        {
            BloquearTela();
            RunTaskContinueWith("Concluindo", () =>
            {
                var atendimentoMesaPedido = AtendimentoMesaHelper.GetUltimoAtendimentoPedidoAbertoValido(comanda, AppConfig.Ambiente.Vendedor, false);
                // With no open order the task still completes normally, so the screen is cleared
                // and the finished toast is shown all the same.
                if (atendimentoMesaPedido is null) return;

                AtendimentoMesaHelper.EnviarAtendimentoPedidoNoSistemaGestor(atendimentoMesaPedido.AtendimentoId, atendimentoMesaPedido.Id, AppConfig.Restaurante.IsImpressaoComandaPeloGestor, AppConfig.Restaurante.IsImprimirSenhaComanda, (extra) => this.InvokeIfRequired(form => FrmAutenticaPessoa.AutenticarSupervisor(form, $"Atendimento", extra)));
            },
            tcs =>
            {
                try
                {
                    DesbloquearTela();
                    Focus();

                    if (tcs.IsCanceled) { return; }
                    if (tcs.IsFaulted) { AnalisarExcecao(tcs.Exception); return; }

                    LimparTela();

                    ShowToastAtendimentoFinalizado();
                }
                catch (Exception ex)
                {
                    AnalisarExcecao(ex);
                }
            });
        }

        /// <summary>
        /// Offsets that place toasts relative to the main layout and the form padding.
        /// </summary>
        private int GetMargemX() => pnlMain.Bounds.X + pnlMain.Margin.Left + Padding.Left;
        private int GetMargemY() => pnlMain.Bounds.Y + pnlMain.Margin.Bottom + Padding.Bottom;
        private void ShowToastSucess(string msg) => Toast.ShowSucess(this, msg, margemX: GetMargemX(), margemY: GetMargemY());
        private void ShowToastWarning(string msg) => Toast.ShowWarning(this, msg, margemX: GetMargemX(), margemY: GetMargemY());

        /// <summary>
        /// Focuses the form and then the code box, so scanner input always lands in txtCodigo.
        /// Worker-task continuations call this after unlocking the box.
        /// </summary>
        public void Focus()
        {
            base.Focus();
            txtCodigo.Focus();
        }

        private void CarregarMostrarLogoMarcaEstabelecimento()
        {
            CarregarImagem(GetLogoMarcaEstabelecimento(), PictureBoxSizeMode.CenterImage);
        }

        /// <summary>
        /// Returns the cached logo if one was loaded. Otherwise the first file matching
        /// ImgLogoCliente.* in the Imagens folder is loaded and cached. A missing folder, no match
        /// or any error yields null, and CarregarImagem then falls back to the no-photo image.
        /// </summary>
        private Image GetLogoMarcaEstabelecimento()
        {
            try
            {
                if (imgLogMarca != null)
                {
                    return imgLogMarca;
                }

                var diretorio = Path.Combine(Directory.GetCurrentDirectory(), "Imagens");
                if (!Directory.Exists(diretorio))
                {
                    return default;
                }

                var arquivos = Directory.GetFiles(diretorio, "ImgLogoCliente.*");
                if (arquivos.Length == 0)
                {
                    return default;
                }

                imgLogMarca = Image.FromFile(arquivos[0]);
                return imgLogMarca;
            }
            catch
            {
                return default;
            }
        }

        #endregion Métodos privados

        #region Precisa sobrescrever no Form filho

        /// <summary>
        /// Left empty; key handling lives in the KeyDown handlers of the form and of the code box.
        /// </summary>
        public override void OnFormKeyPress(object sender, KeyPressEventArgs e)
        {
        }

        #endregion Precisa sobrescrever no Form filho

        /// <summary>
        /// The flag is set before Close, so FormClosing lets this close through instead of handing
        /// it to the reading loop.
        /// </summary>
        private void Fechar()
        {
            isParouLeituraPeso = true;
            base.Close();
        }

        #region Classes complementares

        /// <summary>
        /// Carries data from the item-inclusion worker task to its continuation. The nullable
        /// fields stay null when no last item was found, and the continuation then skips the item
        /// strip and the picture.
        /// </summary>
        private sealed class IncluiAtendimentoItemResult
        {
            public AtendimentoTempVW Atendimento { get; set; }
            public double? ProdutoId { get; set; }
            public decimal? Quantidade { get; set; }
            public decimal? Preco { get; set; }
            public string Descricao { get; set; }
            public Action OnSucess { get; set; }
        }

        /// <summary>
        /// Outcome of one reading cycle. Peso is zero for every action except Pesou and
        /// RetirouPeso, and RetirouPeso always carries zero.
        /// </summary>
        private sealed class BalancaResult
        {
            public BalancaAcao Acao { get; set; }
            public decimal Peso { get; set; }

            public BalancaResult(BalancaAcao acao, decimal peso)
            {
                Acao = acao;
                Peso = peso;
            }
            public BalancaResult(BalancaAcao acao) : this(acao, default)
            {
            }
        }

        #endregion Classes complementares       

        /// <summary>
        /// EstabilizandoPeso covers unstable readings and reading errors; the other values are
        /// chosen by comparing a reading with ultimoPeso.
        /// </summary>
        private enum BalancaAcao
        {
            EstabilizandoPeso,
            ColoquePeso,
            RetirePeso,
            RetirouPeso,
            Pesou
        }

        /// <summary>
        /// Mode of the kiosk. The first two are weighing modes, Produtos is the touch catalogue,
        /// and Concluir lasts while an order is being sent.
        /// </summary>
        private enum BotaoSelecionado
        {
            Refeicao,
            Sobremesa,
            Produtos,
            Concluir,
        }

        /// <summary>
        /// Disposes the designer container, which owns the clock timer, before the base form cleans
        /// up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: a top bar with the app logo, title, mode buttons and clock, and below
        /// it the product description banner. The left column holds the swappable content panel,
        /// the code box and the quantity, unit price and total strip; the right column holds the
        /// comanda label and item grid. The bottom row holds the message label and the totals
        /// panel. The clock timer starts enabled here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.pnlLayoutCentro = new System.Windows.Forms.TableLayoutPanel();
            this.pnlDescricao = new System.Windows.Forms.TableLayoutPanel();
            this.lblDescricao = new System.Windows.Forms.Label();
            this.lblInfo = new System.Windows.Forms.Label();
            this.pnlTotalContent = new System.Windows.Forms.TableLayoutPanel();
            this.lblTotalLiquido = new System.Windows.Forms.Label();
            this.pnlSubTotalInfo = new System.Windows.Forms.TableLayoutPanel();
            this.lblTotalFaturamentos = new System.Windows.Forms.Label();
            this.lblTotalFaturamentosInfo = new System.Windows.Forms.Label();
            this.lblTotalAtendimento = new System.Windows.Forms.Label();
            this.lblTotalAtendimentoInfo = new System.Windows.Forms.Label();
            this.lblTotalItens = new System.Windows.Forms.Label();
            this.lblTotalItensInfo = new System.Windows.Forms.Label();
            this.lblValorServicosInfo = new System.Windows.Forms.Label();
            this.lblValorServicos = new System.Windows.Forms.Label();
            this.pnlLayoutCupom = new System.Windows.Forms.TableLayoutPanel();
            this.pnlGridAtendimentoItem = new System.Windows.Forms.Panel();
            this.gridPanelAtendimentoItem = new PelnoDex.PDV.Gui.Panels.GridPanel.UcGridPanelAtendimentoItem();
            this.pnlDetalhe = new System.Windows.Forms.TableLayoutPanel();
            this.lblDetalhe = new System.Windows.Forms.Label();
            this.pnlPrincipal = new System.Windows.Forms.TableLayoutPanel();
            this.txtCodigo = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.pnlItem = new System.Windows.Forms.TableLayoutPanel();
            this.groupPrecoTotal = new PGroupBox();
            this.lblPrecoTotal = new System.Windows.Forms.Label();
            this.groupPreco = new PGroupBox();
            this.lblPreco = new System.Windows.Forms.Label();
            this.groupQuantidade = new PGroupBox();
            this.lblQuantidade = new System.Windows.Forms.Label();
            this.pnlContent = new System.Windows.Forms.Panel();
            this.pnlBotoes = new System.Windows.Forms.TableLayoutPanel();
            this.btnSobremesa = new Veltatec.Util.Lib.Windows.Controls.PButton();
            this.btnProdutos = new Veltatec.Util.Lib.Windows.Controls.PButton();
            this.btnConcluir = new Veltatec.Util.Lib.Windows.Controls.PButton();
            this.btnRefeicao = new Veltatec.Util.Lib.Windows.Controls.PButton();
            this.lblAtendimentoExpress = new System.Windows.Forms.Label();
            this.pnlMain = new System.Windows.Forms.TableLayoutPanel();
            this.pnlTopo = new System.Windows.Forms.TableLayoutPanel();
            this.pnlLogoPdv = new System.Windows.Forms.Panel();
            this.lblDataHora = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.ucpanelContent = new System.Windows.Forms.Panel();
            this.pnlLayout.SuspendLayout();
            this.pnlLayoutCentro.SuspendLayout();
            this.pnlDescricao.SuspendLayout();
            this.pnlTotalContent.SuspendLayout();
            this.pnlSubTotalInfo.SuspendLayout();
            this.pnlLayoutCupom.SuspendLayout();
            this.pnlGridAtendimentoItem.SuspendLayout();
            this.pnlDetalhe.SuspendLayout();
            this.pnlPrincipal.SuspendLayout();
            this.pnlItem.SuspendLayout();
            this.groupPrecoTotal.SuspendLayout();
            this.groupPreco.SuspendLayout();
            this.groupQuantidade.SuspendLayout();
            this.pnlBotoes.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.pnlTopo.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.pnlLayoutCentro, 0, 0);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(0, 55);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.Padding = new System.Windows.Forms.Padding(10);
            this.pnlLayout.RowCount = 2;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.Size = new System.Drawing.Size(1060, 579);
            this.pnlLayout.TabIndex = 1;
            // 
            // pnlLayoutCentro
            // 
            this.pnlLayoutCentro.ColumnCount = 2;
            this.pnlLayoutCentro.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayoutCentro.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayoutCentro.Controls.Add(this.pnlDescricao, 0, 0);
            this.pnlLayoutCentro.Controls.Add(this.lblInfo, 0, 2);
            this.pnlLayoutCentro.Controls.Add(this.pnlTotalContent, 1, 2);
            this.pnlLayoutCentro.Controls.Add(this.pnlLayoutCupom, 1, 1);
            this.pnlLayoutCentro.Controls.Add(this.pnlPrincipal, 0, 1);
            this.pnlLayoutCentro.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayoutCentro.Location = new System.Drawing.Point(10, 10);
            this.pnlLayoutCentro.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayoutCentro.Name = "pnlLayoutCentro";
            this.pnlLayoutCentro.RowCount = 3;
            this.pnlLayoutCentro.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayoutCentro.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayoutCentro.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayoutCentro.Size = new System.Drawing.Size(1040, 559);
            this.pnlLayoutCentro.TabIndex = 2;
            // 
            // pnlDescricao
            // 
            this.pnlDescricao.AutoSize = true;
            this.pnlDescricao.ColumnCount = 1;
            this.pnlLayoutCentro.SetColumnSpan(this.pnlDescricao, 2);
            this.pnlDescricao.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlDescricao.Controls.Add(this.lblDescricao, 0, 0);
            this.pnlDescricao.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlDescricao.Location = new System.Drawing.Point(0, 0);
            this.pnlDescricao.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.pnlDescricao.Name = "pnlDescricao";
            this.pnlDescricao.Padding = new System.Windows.Forms.Padding(1);
            this.pnlDescricao.RowCount = 1;
            this.pnlDescricao.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlDescricao.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlDescricao.Size = new System.Drawing.Size(1040, 77);
            this.pnlDescricao.TabIndex = 0;
            this.pnlDescricao.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlEmpresa_Paint);
            // 
            // lblDescricao
            // 
            this.lblDescricao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDescricao.Location = new System.Drawing.Point(1, 1);
            this.lblDescricao.Margin = new System.Windows.Forms.Padding(0);
            this.lblDescricao.Name = "lblDescricao";
            this.lblDescricao.Size = new System.Drawing.Size(1038, 75);
            this.lblDescricao.TabIndex = 0;
            this.lblDescricao.Text = "Descrição";
            this.lblDescricao.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblInfo
            // 
            this.lblInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblInfo.Location = new System.Drawing.Point(0, 479);
            this.lblInfo.Margin = new System.Windows.Forms.Padding(0);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Padding = new System.Windows.Forms.Padding(10);
            this.lblInfo.Size = new System.Drawing.Size(628, 80);
            this.lblInfo.TabIndex = 1;
            this.lblInfo.Text = "Info";
            this.lblInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblInfo.Paint += new System.Windows.Forms.PaintEventHandler(this.MblInfo_Paint);
            // 
            // pnlTotalContent
            // 
            this.pnlTotalContent.AutoSize = true;
            this.pnlTotalContent.BackColor = System.Drawing.Color.Transparent;
            this.pnlTotalContent.ColumnCount = 2;
            this.pnlTotalContent.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlTotalContent.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTotalContent.Controls.Add(this.lblTotalLiquido, 1, 0);
            this.pnlTotalContent.Controls.Add(this.pnlSubTotalInfo, 0, 0);
            this.pnlTotalContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTotalContent.Location = new System.Drawing.Point(638, 479);
            this.pnlTotalContent.Margin = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.pnlTotalContent.Name = "pnlTotalContent";
            this.pnlTotalContent.Padding = new System.Windows.Forms.Padding(10);
            this.pnlTotalContent.RowCount = 1;
            this.pnlTotalContent.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTotalContent.Size = new System.Drawing.Size(402, 80);
            this.pnlTotalContent.TabIndex = 10;
            this.pnlTotalContent.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlTotalContent_Paint);
            // 
            // lblTotalLiquido
            // 
            this.lblTotalLiquido.AutoSize = true;
            this.lblTotalLiquido.BackColor = System.Drawing.Color.Transparent;
            this.lblTotalLiquido.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblTotalLiquido.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblTotalLiquido.ForeColor = System.Drawing.Color.Black;
            this.lblTotalLiquido.Location = new System.Drawing.Point(138, 56);
            this.lblTotalLiquido.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalLiquido.Name = "lblTotalLiquido";
            this.lblTotalLiquido.Size = new System.Drawing.Size(253, 13);
            this.lblTotalLiquido.TabIndex = 1;
            this.lblTotalLiquido.Text = "0,00";
            this.lblTotalLiquido.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // pnlSubTotalInfo
            // 
            this.pnlSubTotalInfo.AutoSize = true;
            this.pnlSubTotalInfo.ColumnCount = 2;
            this.pnlSubTotalInfo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlSubTotalInfo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlSubTotalInfo.Controls.Add(this.lblTotalFaturamentos, 1, 4);
            this.pnlSubTotalInfo.Controls.Add(this.lblTotalFaturamentosInfo, 0, 4);
            this.pnlSubTotalInfo.Controls.Add(this.lblTotalAtendimento, 1, 2);
            this.pnlSubTotalInfo.Controls.Add(this.lblTotalAtendimentoInfo, 0, 2);
            this.pnlSubTotalInfo.Controls.Add(this.lblTotalItens, 1, 1);
            this.pnlSubTotalInfo.Controls.Add(this.lblTotalItensInfo, 0, 1);
            this.pnlSubTotalInfo.Controls.Add(this.lblValorServicosInfo, 0, 3);
            this.pnlSubTotalInfo.Controls.Add(this.lblValorServicos, 1, 3);
            this.pnlSubTotalInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlSubTotalInfo.Location = new System.Drawing.Point(10, 10);
            this.pnlSubTotalInfo.Margin = new System.Windows.Forms.Padding(0);
            this.pnlSubTotalInfo.Name = "pnlSubTotalInfo";
            this.pnlSubTotalInfo.RowCount = 5;
            this.pnlSubTotalInfo.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlSubTotalInfo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlSubTotalInfo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlSubTotalInfo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlSubTotalInfo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlSubTotalInfo.Size = new System.Drawing.Size(127, 60);
            this.pnlSubTotalInfo.TabIndex = 0;
            // 
            // lblTotalFaturamentos
            // 
            this.lblTotalFaturamentos.AutoSize = true;
            this.lblTotalFaturamentos.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTotalFaturamentos.Location = new System.Drawing.Point(56, 46);
            this.lblTotalFaturamentos.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalFaturamentos.Name = "lblTotalFaturamentos";
            this.lblTotalFaturamentos.Size = new System.Drawing.Size(70, 13);
            this.lblTotalFaturamentos.TabIndex = 7;
            this.lblTotalFaturamentos.Text = "0,00";
            // 
            // lblTotalFaturamentosInfo
            // 
            this.lblTotalFaturamentosInfo.AutoSize = true;
            this.lblTotalFaturamentosInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTotalFaturamentosInfo.Location = new System.Drawing.Point(1, 46);
            this.lblTotalFaturamentosInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalFaturamentosInfo.Name = "lblTotalFaturamentosInfo";
            this.lblTotalFaturamentosInfo.Size = new System.Drawing.Size(53, 13);
            this.lblTotalFaturamentosInfo.TabIndex = 3;
            this.lblTotalFaturamentosInfo.Text = "Pagtos:";
            this.lblTotalFaturamentosInfo.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblTotalAtendimento
            // 
            this.lblTotalAtendimento.AutoSize = true;
            this.lblTotalAtendimento.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTotalAtendimento.Location = new System.Drawing.Point(56, 16);
            this.lblTotalAtendimento.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalAtendimento.MinimumSize = new System.Drawing.Size(70, 0);
            this.lblTotalAtendimento.Name = "lblTotalAtendimento";
            this.lblTotalAtendimento.Size = new System.Drawing.Size(70, 13);
            this.lblTotalAtendimento.TabIndex = 5;
            this.lblTotalAtendimento.Text = "0,00";
            // 
            // lblTotalAtendimentoInfo
            // 
            this.lblTotalAtendimentoInfo.AutoSize = true;
            this.lblTotalAtendimentoInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTotalAtendimentoInfo.Location = new System.Drawing.Point(1, 16);
            this.lblTotalAtendimentoInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalAtendimentoInfo.Name = "lblTotalAtendimentoInfo";
            this.lblTotalAtendimentoInfo.Size = new System.Drawing.Size(53, 13);
            this.lblTotalAtendimentoInfo.TabIndex = 1;
            this.lblTotalAtendimentoInfo.Text = "Total:";
            this.lblTotalAtendimentoInfo.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblTotalItens
            // 
            this.lblTotalItens.AutoSize = true;
            this.lblTotalItens.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTotalItens.Location = new System.Drawing.Point(56, 1);
            this.lblTotalItens.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalItens.MinimumSize = new System.Drawing.Size(70, 0);
            this.lblTotalItens.Name = "lblTotalItens";
            this.lblTotalItens.Size = new System.Drawing.Size(70, 13);
            this.lblTotalItens.TabIndex = 4;
            this.lblTotalItens.Text = "0";
            // 
            // lblTotalItensInfo
            // 
            this.lblTotalItensInfo.AutoSize = true;
            this.lblTotalItensInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTotalItensInfo.Location = new System.Drawing.Point(1, 1);
            this.lblTotalItensInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalItensInfo.Name = "lblTotalItensInfo";
            this.lblTotalItensInfo.Size = new System.Drawing.Size(53, 13);
            this.lblTotalItensInfo.TabIndex = 0;
            this.lblTotalItensInfo.Text = "Itens:";
            this.lblTotalItensInfo.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblValorServicosInfo
            // 
            this.lblValorServicosInfo.AutoSize = true;
            this.lblValorServicosInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorServicosInfo.Location = new System.Drawing.Point(1, 31);
            this.lblValorServicosInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblValorServicosInfo.Name = "lblValorServicosInfo";
            this.lblValorServicosInfo.Size = new System.Drawing.Size(53, 13);
            this.lblValorServicosInfo.TabIndex = 2;
            this.lblValorServicosInfo.Text = "Serviços:";
            this.lblValorServicosInfo.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblValorServicos
            // 
            this.lblValorServicos.AutoSize = true;
            this.lblValorServicos.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorServicos.Location = new System.Drawing.Point(56, 31);
            this.lblValorServicos.Margin = new System.Windows.Forms.Padding(1);
            this.lblValorServicos.Name = "lblValorServicos";
            this.lblValorServicos.Size = new System.Drawing.Size(70, 13);
            this.lblValorServicos.TabIndex = 6;
            this.lblValorServicos.Text = "0,00";
            // 
            // pnlLayoutCupom
            // 
            this.pnlLayoutCupom.ColumnCount = 1;
            this.pnlLayoutCupom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayoutCupom.Controls.Add(this.pnlGridAtendimentoItem, 0, 1);
            this.pnlLayoutCupom.Controls.Add(this.pnlDetalhe, 0, 0);
            this.pnlLayoutCupom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayoutCupom.Location = new System.Drawing.Point(638, 87);
            this.pnlLayoutCupom.Margin = new System.Windows.Forms.Padding(10, 0, 0, 10);
            this.pnlLayoutCupom.Name = "pnlLayoutCupom";
            this.pnlLayoutCupom.Padding = new System.Windows.Forms.Padding(1);
            this.pnlLayoutCupom.RowCount = 2;
            this.pnlLayoutCupom.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayoutCupom.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayoutCupom.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayoutCupom.Size = new System.Drawing.Size(402, 382);
            this.pnlLayoutCupom.TabIndex = 1;
            this.pnlLayoutCupom.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlLayoutCupom_Paint);
            // 
            // pnlGridAtendimentoItem
            // 
            this.pnlGridAtendimentoItem.Controls.Add(this.gridPanelAtendimentoItem);
            this.pnlGridAtendimentoItem.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlGridAtendimentoItem.Location = new System.Drawing.Point(1, 36);
            this.pnlGridAtendimentoItem.Margin = new System.Windows.Forms.Padding(0);
            this.pnlGridAtendimentoItem.Name = "pnlGridAtendimentoItem";
            this.pnlGridAtendimentoItem.Size = new System.Drawing.Size(400, 345);
            this.pnlGridAtendimentoItem.TabIndex = 1;
            // 
            // gridPanelAtendimentoItem
            // 
            this.gridPanelAtendimentoItem.AutoScroll = true;
            this.gridPanelAtendimentoItem.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridPanelAtendimentoItem.Location = new System.Drawing.Point(0, 0);
            this.gridPanelAtendimentoItem.Margin = new System.Windows.Forms.Padding(0);
            this.gridPanelAtendimentoItem.Name = "gridPanelAtendimentoItem";
            this.gridPanelAtendimentoItem.Size = new System.Drawing.Size(400, 345);
            this.gridPanelAtendimentoItem.TabIndex = 3;
            this.gridPanelAtendimentoItem.TabStop = true;
            // 
            // pnlDetalhe
            // 
            this.pnlDetalhe.AutoSize = true;
            this.pnlDetalhe.ColumnCount = 1;
            this.pnlDetalhe.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlDetalhe.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlDetalhe.Controls.Add(this.lblDetalhe, 0, 0);
            this.pnlDetalhe.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlDetalhe.Location = new System.Drawing.Point(1, 1);
            this.pnlDetalhe.Margin = new System.Windows.Forms.Padding(0);
            this.pnlDetalhe.Name = "pnlDetalhe";
            this.pnlDetalhe.RowCount = 1;
            this.pnlDetalhe.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlDetalhe.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlDetalhe.Size = new System.Drawing.Size(400, 35);
            this.pnlDetalhe.TabIndex = 0;
            this.pnlDetalhe.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlDetalhe_Paint);
            // 
            // lblDetalhe
            // 
            this.lblDetalhe.AutoSize = true;
            this.lblDetalhe.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblDetalhe.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblDetalhe.Location = new System.Drawing.Point(1, 1);
            this.lblDetalhe.Margin = new System.Windows.Forms.Padding(1);
            this.lblDetalhe.Name = "lblDetalhe";
            this.lblDetalhe.Padding = new System.Windows.Forms.Padding(10);
            this.lblDetalhe.Size = new System.Drawing.Size(398, 33);
            this.lblDetalhe.TabIndex = 0;
            this.lblDetalhe.Text = "Atendimento";
            this.lblDetalhe.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.lblDetalhe.Click += new System.EventHandler(this.LblDetalhe_Click);
            // 
            // pnlPrincipal
            // 
            this.pnlPrincipal.ColumnCount = 1;
            this.pnlPrincipal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlPrincipal.Controls.Add(this.txtCodigo, 0, 1);
            this.pnlPrincipal.Controls.Add(this.pnlItem, 0, 2);
            this.pnlPrincipal.Controls.Add(this.pnlContent, 0, 0);
            this.pnlPrincipal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlPrincipal.Location = new System.Drawing.Point(0, 87);
            this.pnlPrincipal.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.pnlPrincipal.Name = "pnlPrincipal";
            this.pnlPrincipal.RowCount = 3;
            this.pnlPrincipal.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlPrincipal.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlPrincipal.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlPrincipal.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlPrincipal.Size = new System.Drawing.Size(628, 382);
            this.pnlPrincipal.TabIndex = 0;
            // 
            // txtCodigo
            // 
            this.txtCodigo.BorderColor = System.Drawing.Color.Silver;
            this.txtCodigo.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtCodigo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtCodigo.BorderWidth = 1;
            this.txtCodigo.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtCodigo.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtCodigo.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtCodigo.DataType = Veltatec.Base.Enums.DataType.Int;
            this.txtCodigo.Decimals = 2;
            this.txtCodigo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.txtCodigo.IsEnterTab = true;
            this.txtCodigo.IsRequired = false;
            this.txtCodigo.IsSelctAllOnEnter = true;
            this.txtCodigo.Location = new System.Drawing.Point(0, 302);
            this.txtCodigo.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.txtCodigo.Name = "txtCodigo";
            this.txtCodigo.Size = new System.Drawing.Size(628, 21);
            this.txtCodigo.TabIndex = 2;
            this.txtCodigo.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtCodigo.TextMaxLength = 0;
            // 
            // pnlItem
            // 
            this.pnlItem.AutoSize = true;
            this.pnlItem.ColumnCount = 5;
            this.pnlItem.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlItem.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlItem.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlItem.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlItem.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlItem.Controls.Add(this.groupPrecoTotal, 3, 0);
            this.pnlItem.Controls.Add(this.groupPreco, 2, 0);
            this.pnlItem.Controls.Add(this.groupQuantidade, 1, 0);
            this.pnlItem.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlItem.Location = new System.Drawing.Point(0, 333);
            this.pnlItem.Margin = new System.Windows.Forms.Padding(0);
            this.pnlItem.Name = "pnlItem";
            this.pnlItem.RowCount = 1;
            this.pnlItem.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlItem.Size = new System.Drawing.Size(628, 49);
            this.pnlItem.TabIndex = 3;
            // 
            // groupPrecoTotal
            // 
            this.groupPrecoTotal.AutoSize = true;
            this.groupPrecoTotal.Controls.Add(this.lblPrecoTotal);
            this.groupPrecoTotal.Location = new System.Drawing.Point(385, 1);
            this.groupPrecoTotal.Margin = new System.Windows.Forms.Padding(10, 1, 1, 1);
            this.groupPrecoTotal.Name = "groupPrecoTotal";
            this.groupPrecoTotal.Padding = new System.Windows.Forms.Padding(10);
            this.groupPrecoTotal.Size = new System.Drawing.Size(170, 47);
            this.groupPrecoTotal.TabIndex = 2;
            this.groupPrecoTotal.TabStop = false;
            this.groupPrecoTotal.Text = "Preço Total (R$)";
            this.groupPrecoTotal.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlQuantidade_Paint);
            // 
            // lblPrecoTotal
            // 
            this.lblPrecoTotal.AutoSize = true;
            this.lblPrecoTotal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPrecoTotal.Location = new System.Drawing.Point(10, 24);
            this.lblPrecoTotal.Margin = new System.Windows.Forms.Padding(0);
            this.lblPrecoTotal.MinimumSize = new System.Drawing.Size(150, 0);
            this.lblPrecoTotal.Name = "lblPrecoTotal";
            this.lblPrecoTotal.Size = new System.Drawing.Size(150, 13);
            this.lblPrecoTotal.TabIndex = 0;
            this.lblPrecoTotal.Text = "0,00";
            this.lblPrecoTotal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // groupPreco
            // 
            this.groupPreco.AutoSize = true;
            this.groupPreco.Controls.Add(this.lblPreco);
            this.groupPreco.Location = new System.Drawing.Point(204, 1);
            this.groupPreco.Margin = new System.Windows.Forms.Padding(10, 1, 1, 1);
            this.groupPreco.Name = "groupPreco";
            this.groupPreco.Padding = new System.Windows.Forms.Padding(10);
            this.groupPreco.Size = new System.Drawing.Size(170, 47);
            this.groupPreco.TabIndex = 1;
            this.groupPreco.TabStop = false;
            this.groupPreco.Text = "Preço Unitário (R$)";
            this.groupPreco.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlQuantidade_Paint);
            // 
            // lblPreco
            // 
            this.lblPreco.AutoSize = true;
            this.lblPreco.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPreco.Location = new System.Drawing.Point(10, 24);
            this.lblPreco.Margin = new System.Windows.Forms.Padding(0);
            this.lblPreco.MinimumSize = new System.Drawing.Size(150, 0);
            this.lblPreco.Name = "lblPreco";
            this.lblPreco.Size = new System.Drawing.Size(150, 13);
            this.lblPreco.TabIndex = 0;
            this.lblPreco.Text = "0,00";
            this.lblPreco.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // groupQuantidade
            // 
            this.groupQuantidade.AutoSize = true;
            this.groupQuantidade.Controls.Add(this.lblQuantidade);
            this.groupQuantidade.Location = new System.Drawing.Point(73, 1);
            this.groupQuantidade.Margin = new System.Windows.Forms.Padding(1);
            this.groupQuantidade.Name = "groupQuantidade";
            this.groupQuantidade.Padding = new System.Windows.Forms.Padding(10);
            this.groupQuantidade.Size = new System.Drawing.Size(120, 47);
            this.groupQuantidade.TabIndex = 0;
            this.groupQuantidade.TabStop = false;
            this.groupQuantidade.Text = "Quantidade";
            this.groupQuantidade.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlQuantidade_Paint);
            // 
            // lblQuantidade
            // 
            this.lblQuantidade.AutoSize = true;
            this.lblQuantidade.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblQuantidade.Location = new System.Drawing.Point(10, 24);
            this.lblQuantidade.Margin = new System.Windows.Forms.Padding(0);
            this.lblQuantidade.MinimumSize = new System.Drawing.Size(100, 0);
            this.lblQuantidade.Name = "lblQuantidade";
            this.lblQuantidade.Size = new System.Drawing.Size(100, 13);
            this.lblQuantidade.TabIndex = 0;
            this.lblQuantidade.Text = "0";
            this.lblQuantidade.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlContent
            // 
            this.pnlContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlContent.Location = new System.Drawing.Point(0, 0);
            this.pnlContent.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.pnlContent.Name = "pnlContent";
            this.pnlContent.Padding = new System.Windows.Forms.Padding(1);
            this.pnlContent.Size = new System.Drawing.Size(628, 292);
            this.pnlContent.TabIndex = 1;
            this.pnlContent.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlContent_Paint);
            // 
            // pnlBotoes
            // 
            this.pnlBotoes.AutoSize = true;
            this.pnlBotoes.ColumnCount = 4;
            this.pnlBotoes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlBotoes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlBotoes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlBotoes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlBotoes.Controls.Add(this.btnSobremesa, 1, 0);
            this.pnlBotoes.Controls.Add(this.btnProdutos, 2, 0);
            this.pnlBotoes.Controls.Add(this.btnConcluir, 3, 0);
            this.pnlBotoes.Controls.Add(this.btnRefeicao, 0, 0);
            this.pnlBotoes.Location = new System.Drawing.Point(299, 0);
            this.pnlBotoes.Margin = new System.Windows.Forms.Padding(0);
            this.pnlBotoes.Name = "pnlBotoes";
            this.pnlBotoes.RowCount = 1;
            this.pnlBotoes.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlBotoes.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlBotoes.Size = new System.Drawing.Size(500, 45);
            this.pnlBotoes.TabIndex = 2;
            // 
            // btnSobremesa
            // 
            this.btnSobremesa.ApplyTheme = false;
            this.btnSobremesa.BackColor = System.Drawing.Color.White;
            this.btnSobremesa.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSobremesa.ForeColor = System.Drawing.Color.Black;
            this.btnSobremesa.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSobremesa.Location = new System.Drawing.Point(125, 0);
            this.btnSobremesa.Margin = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.btnSobremesa.Name = "btnSobremesa";
            this.btnSobremesa.Size = new System.Drawing.Size(125, 45);
            this.btnSobremesa.TabIndex = 1;
            this.btnSobremesa.TabStop = false;
            this.btnSobremesa.Text = "Sobremesa (F4)";
            this.btnSobremesa.UseVisualStyleBackColor = true;
            this.btnSobremesa.Click += new System.EventHandler(this.BtnSobremesa_Click);
            // 
            // btnProdutos
            // 
            this.btnProdutos.ApplyTheme = false;
            this.btnProdutos.BackColor = System.Drawing.Color.White;
            this.btnProdutos.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnProdutos.ForeColor = System.Drawing.Color.Black;
            this.btnProdutos.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnProdutos.Location = new System.Drawing.Point(255, 0);
            this.btnProdutos.Margin = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.btnProdutos.Name = "btnProdutos";
            this.btnProdutos.Size = new System.Drawing.Size(120, 45);
            this.btnProdutos.TabIndex = 2;
            this.btnProdutos.TabStop = false;
            this.btnProdutos.Text = "Produtos (F9)";
            this.btnProdutos.UseVisualStyleBackColor = true;
            this.btnProdutos.Click += new System.EventHandler(this.BtnProdutos_Click);
            // 
            // btnConcluir
            // 
            this.btnConcluir.ApplyTheme = false;
            this.btnConcluir.BackColor = System.Drawing.Color.White;
            this.btnConcluir.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnConcluir.ForeColor = System.Drawing.Color.Black;
            this.btnConcluir.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnConcluir.Location = new System.Drawing.Point(380, 0);
            this.btnConcluir.Margin = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.btnConcluir.Name = "btnConcluir";
            this.btnConcluir.Size = new System.Drawing.Size(120, 45);
            this.btnConcluir.TabIndex = 3;
            this.btnConcluir.TabStop = false;
            this.btnConcluir.Text = "Finalizar (F12)";
            this.btnConcluir.UseVisualStyleBackColor = true;
            this.btnConcluir.Click += new System.EventHandler(this.BtnConcluir_Click);
            // 
            // btnRefeicao
            // 
            this.btnRefeicao.ApplyTheme = false;
            this.btnRefeicao.BackColor = System.Drawing.Color.White;
            this.btnRefeicao.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRefeicao.ForeColor = System.Drawing.Color.Black;
            this.btnRefeicao.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnRefeicao.Location = new System.Drawing.Point(0, 0);
            this.btnRefeicao.Margin = new System.Windows.Forms.Padding(0);
            this.btnRefeicao.Name = "btnRefeicao";
            this.btnRefeicao.Size = new System.Drawing.Size(120, 45);
            this.btnRefeicao.TabIndex = 0;
            this.btnRefeicao.TabStop = false;
            this.btnRefeicao.Text = "Refeição (F3)";
            this.btnRefeicao.UseVisualStyleBackColor = true;
            this.btnRefeicao.Click += new System.EventHandler(this.BtnRefeicao_Click);
            // 
            // lblAtendimentoExpress
            // 
            this.lblAtendimentoExpress.AutoSize = true;
            this.lblAtendimentoExpress.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblAtendimentoExpress.Location = new System.Drawing.Point(176, 1);
            this.lblAtendimentoExpress.Margin = new System.Windows.Forms.Padding(10, 1, 10, 1);
            this.lblAtendimentoExpress.Name = "lblAtendimentoExpress";
            this.lblAtendimentoExpress.Size = new System.Drawing.Size(113, 43);
            this.lblAtendimentoExpress.TabIndex = 1;
            this.lblAtendimentoExpress.Text = "Atendimento Express";
            this.lblAtendimentoExpress.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblAtendimentoExpress.Paint += new System.Windows.Forms.PaintEventHandler(this.LblInstrucoes_Paint);
            // 
            // pnlMain
            // 
            this.pnlMain.ColumnCount = 1;
            this.pnlMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlMain.Controls.Add(this.pnlLayout, 0, 1);
            this.pnlMain.Controls.Add(this.pnlTopo, 0, 0);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(10, 10);
            this.pnlMain.Margin = new System.Windows.Forms.Padding(0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.RowCount = 2;
            this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlMain.Size = new System.Drawing.Size(1060, 634);
            this.pnlMain.TabIndex = 1;
            // 
            // pnlTopo
            // 
            this.pnlTopo.AutoSize = true;
            this.pnlTopo.ColumnCount = 4;
            this.pnlTopo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlTopo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlTopo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTopo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlTopo.Controls.Add(this.pnlBotoes, 2, 0);
            this.pnlTopo.Controls.Add(this.lblAtendimentoExpress, 1, 0);
            this.pnlTopo.Controls.Add(this.pnlLogoPdv, 0, 0);
            this.pnlTopo.Controls.Add(this.lblDataHora, 3, 0);
            this.pnlTopo.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTopo.Location = new System.Drawing.Point(0, 0);
            this.pnlTopo.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTopo.Name = "pnlTopo";
            this.pnlTopo.Padding = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.pnlTopo.RowCount = 1;
            this.pnlTopo.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTopo.Size = new System.Drawing.Size(1060, 55);
            this.pnlTopo.TabIndex = 2;
            // 
            // pnlLogoPdv
            // 
            this.pnlLogoPdv.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlLogoPdv.Location = new System.Drawing.Point(0, 0);
            this.pnlLogoPdv.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLogoPdv.Name = "pnlLogoPdv";
            this.pnlLogoPdv.Size = new System.Drawing.Size(166, 45);
            this.pnlLogoPdv.TabIndex = 0;
            // 
            // lblDataHora
            // 
            this.lblDataHora.AutoSize = true;
            this.lblDataHora.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblDataHora.Location = new System.Drawing.Point(970, 1);
            this.lblDataHora.Margin = new System.Windows.Forms.Padding(1);
            this.lblDataHora.Name = "lblDataHora";
            this.lblDataHora.Size = new System.Drawing.Size(89, 43);
            this.lblDataHora.TabIndex = 3;
            this.lblDataHora.Text = "00/00/000 00:00";
            this.lblDataHora.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Tick += new System.EventHandler(this.Timer1_Tick);
            // 
            // ucpanelContent
            // 
            this.ucpanelContent.AutoSize = true;
            this.ucpanelContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucpanelContent.Location = new System.Drawing.Point(4, 17);
            this.ucpanelContent.Name = "ucpanelContent";
            this.ucpanelContent.Size = new System.Drawing.Size(92, 46);
            this.ucpanelContent.TabIndex = 1;
            // 
            // FrmAtendimentoGourmetAutoAtendimento
            // 
            this.ClientSize = new System.Drawing.Size(1080, 654);
            this.Controls.Add(this.pnlMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FrmAtendimentoGourmetAutoAtendimento";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmAtendimentoGourmetAutoAtendimento_FormClosing);
            this.Load += new System.EventHandler(this.FrmAtendimentoGourmetAutoAtendimento_Load);
            this.Shown += new System.EventHandler(this.FrmAtendimentoGourmetAutoAtendimento_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmAtendimentoGourmetAutoAtendimento_KeyDown);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayoutCentro.ResumeLayout(false);
            this.pnlLayoutCentro.PerformLayout();
            this.pnlDescricao.ResumeLayout(false);
            this.pnlTotalContent.ResumeLayout(false);
            this.pnlTotalContent.PerformLayout();
            this.pnlSubTotalInfo.ResumeLayout(false);
            this.pnlSubTotalInfo.PerformLayout();
            this.pnlLayoutCupom.ResumeLayout(false);
            this.pnlLayoutCupom.PerformLayout();
            this.pnlGridAtendimentoItem.ResumeLayout(false);
            this.pnlDetalhe.ResumeLayout(false);
            this.pnlDetalhe.PerformLayout();
            this.pnlPrincipal.ResumeLayout(false);
            this.pnlPrincipal.PerformLayout();
            this.pnlItem.ResumeLayout(false);
            this.pnlItem.PerformLayout();
            this.groupPrecoTotal.ResumeLayout(false);
            this.groupPrecoTotal.PerformLayout();
            this.groupPreco.ResumeLayout(false);
            this.groupPreco.PerformLayout();
            this.groupQuantidade.ResumeLayout(false);
            this.groupQuantidade.PerformLayout();
            this.pnlBotoes.ResumeLayout(false);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlTopo.ResumeLayout(false);
            this.pnlTopo.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
