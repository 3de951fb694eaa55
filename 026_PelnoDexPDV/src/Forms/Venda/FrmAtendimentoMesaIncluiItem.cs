/*
 * Implements a modal dialog that adds one product to a table or tab order, letting the operator
 * set the quantity, the seller, a free-text note and the product's add, remove and modify options
 * before confirming. The static IncluirItem methods build the form, set its base price, show it,
 * and then copy the chosen values into out parameters while the form is still alive. When shown,
 * the form fills its labels and, if the product has an option category, loads the option templates
 * on a background task before putting them into three tab panels. Clicks on templates recompute
 * the option totals, and MostrarTotalItem turns them into the unit and line prices. Confirmation
 * checks the quantity and price and closes with OK, either from the buttons, the Enter key, or
 * straight after a scale reading.
 */
using Veltatec.Win.UI.Gui.UserControls.Loaders;
using Veltatec.Win.UI.Theme;
using Veltatec.Win.UI.Extensions;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Gui.UserControls;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Model.Models.Cadastros.Produto;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using CultureUtils = Veltatec.Base.Utils.CultureUtils;
using FormaterUtils = Veltatec.Base.Utils.FormaterUtils;
using VeltatecUtils = Veltatec.Win.UI.Utils.ControlUtils;
using ImgResources = Veltatec.Win.UI.Properties.Resources;
using Veltatec.Base.Utils;
using ConvertibleUtils = Veltatec.Base.Utils.ConvertibleUtils;
using Veltatec.Win.UI.BusinessArgs;

namespace PelnoDex.PDV.Forms.Venda
{
    public class FrmAtendimentoMesaIncluiItem : FrmDialogConfirm
    {
        /// <summary>
        /// Optional order being served; when null the order label is hidden instead of filled.
        /// </summary>
        private readonly ComandaVO comanda;
        private readonly ProdutoVW produto;
        private readonly Image imagem;
        /// <summary>
        /// Controls whether the seller can be swapped by clicking the seller label or pressing F6;
        /// it also adds the "(F6)" hint to the label.
        /// </summary>
        private readonly bool isPodeAlterarVendedor;
        /// <summary>
        /// Backing value for Quantidade, written only by SetQuantidade. Zero means no quantity
        /// entered yet: totals then use one, and confirmation turns zero into one.
        /// </summary>
        private decimal quantidade;

        #region UX
        private CenterSingleLoader loader;
        private TableLayoutPanel pnlLayout;
        private Label lblComanda;
        private Label lblProduto;
        private TableLayoutPanel pnlLayoutItem;
        private Label label1;
        private TableLayoutPanel pnlLayoutTotalItem;
        private Label lblPrecoUnitario;
        private Label label2;
        private Label lblPrecoTotal;
        private Label lblQuantidade;
        private Label label3;
        private PictureBox ImgProduto;
        private Button btnMais;
        private Button btnMenos;
        private Button btnMeio;
        private Veltatec.Util.Lib.Windows.Controls.PTriggerBox txtQuantidade;
        private Label lblVendedor;
        private Label lblObservacao;
        private Veltatec.Util.Lib.Windows.Controls.PMemoBox txtObservacao;
        private TableLayoutPanel pnlLayout2;
        private TableLayoutPanel pnlConteudo;
        private TabControl tabAdicionais;
        private TabPage tbAdicionais;
        private TabPage tbModificadores;
        private TableLayoutPanel pnlLeft;
        private Panel pnlTab;
        private Panel pnlAdicionais;
        private TabPage tbRemovedores;
        private Panel pnlModificadores;
        private Panel pnlRemovedores;
        private TableLayoutPanel pnlTopo;
        private IContainer components = null;
        #endregion

        #region Input Properties
        internal VendedorVO Vendedor { get; private set; }

        /// <summary>
        /// Every assignment, including ++ and --, goes through SetQuantidade, so the quantity label
        /// and the totals are refreshed each time.
        /// </summary>
        internal decimal Quantidade
        {
            get => quantidade;
            set => SetQuantidade(value);
        }

        /// <summary>
        /// Base unit price. IncluirItem sets it from the product's table price before the dialog is
        /// shown, and the D key can replace it with the net unit price from the item entry dialog.
        /// </summary>
        internal decimal Preco { get; private set; }

        /// <summary>
        /// Sum of PrecoTotal over all add templates, rebuilt from zero by AdicionalTemplateClick.
        /// </summary>
        internal decimal PrecoAdicionalTotal { get; private set; }

        /// <summary>
        /// Sum of DescontoRemovedor over all remove templates; GetPrecoVenda subtracts it from the
        /// unit price.
        /// </summary>
        internal decimal DescontoRemovedorTotal { get; private set; }

        /// <summary>
        /// Sum of PrecoModificado over all modify templates, rebuilt by ModificadorTemplateClick.
        /// </summary>
        internal decimal PrecoModificadorTotal { get; private set; }

        /// <summary>
        /// Read from the note box on each access, so it must be read before the form is disposed.
        /// </summary>
        internal string Observacao { get => GetObservacao(); }

        /// <summary>
        /// Builds a new list from the template panels on every read, not a cached value.
        /// </summary>
        internal IList<AtendimentoMesaItemAdicional> AtendimentoMesaItemAdicionalList { get => GetAtendimentoMesaItemAdicionalList(); }
        #endregion

        #region .Ctor
        /// <summary>
        /// Designer constructor; the other constructor chains to it so the controls exist before
        /// the fields are stored.
        /// </summary>
        public FrmAtendimentoMesaIncluiItem()
        {
            InitializeComponent();
            InitComponents();
        }

        public FrmAtendimentoMesaIncluiItem(ComandaVO comanda,
                                            VendedorVO vendedor,
                                            ProdutoVW produto,
                                            Image imagem,
                                            bool isPodeAlterarVendedor)
             : this()
        {
            this.comanda = comanda;
            this.Vendedor = vendedor;
            this.produto = produto;
            this.imagem = imagem;
            this.isPodeAlterarVendedor = isPodeAlterarVendedor;
        }
        #endregion

        #region Init

        /// <summary>
        /// Runtime setup that runs once, after InitializeComponent: fonts and colours, the confirm
        /// handler, the quantity box trigger, and the shared loader control.
        /// </summary>
        private void InitComponents()
        {
            Title = "Incluir Item";

            // Focus starts in the quantity box, since typing and the +, - and D shortcuts all go
            // through it.
            ActiveControl = txtQuantidade;

            // Fonts
            FontSizeHelper.SetLargeFontSize(pnlLayout, FontStyle.Regular);
            FontSizeHelper.SetTotalFontSize(pnlLayoutItem, FontStyle.Bold);
            FontSizeHelper.SetTotalFontSize(pnlLayoutTotalItem, FontStyle.Bold);
            FontSizeHelper.SetContentFontSize(lblComanda, FontStyle.Bold);
            lblComanda.ForeColor = Tema.FontFeaturedColor;
            lblVendedor.ForeColor = Tema.FontFeaturedColor;
            lblVendedor.Font = new Font(lblVendedor.Font, FontStyle.Bold);
            // The product label takes its font from the seller label, which was made bold just
            // before, so this line must stay after it.
            lblProduto.Font = new Font(lblVendedor.Font, FontStyle.Bold);
            FontSizeHelper.SetContrastLargeFontSize(txtQuantidade, FontStyle.Regular);

            btnMais.ForeColor = Color.Green;
            btnMenos.ForeColor = Color.Red;

            // Confirmation is wired here and not in the designer. BtnInserir_Click and
            // ObterPesoNaBalanca also call it or click the button.
            BtnConfirmar.Click += BtnConfirmar_Click;

            txtQuantidade.TriggerImage = ImgResources.ImgBtnConfirmar;
            // The trigger button inside the quantity box applies the typed value and then
            // confirms.
            txtQuantidade.TriggerClick += BtnInserir_Click;

            // Adicionais
            loader = new CenterSingleLoader()
            {
                Dock = DockStyle.Fill,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };
            // The loader is created once and reused, both while the option tabs load and while the
            // modify tab fills.
            FontSizeHelper.SetContentFontSize(loader, FontStyle.Regular);
            // Empties the option area so the tab control stays hidden until MontarTela finds
            // templates. For products with no option category the area stays empty.
            pnlTab.Controls.Clear();
        }

        /// <summary>
        /// Runs each time the dialog appears: fills the labels from the constructor arguments,
        /// shows the starting prices and image, and then either loads the options or goes straight
        /// to the scale.
        /// </summary>
        private void FrmAtendimentoMesaIncluiItem_Shown(object sender, EventArgs e)
        {
            try
            {
                ConfigurarBotoesAcoes();

                // Configuração do label comanda
                if (comanda == null)
                    lblComanda.Visible = false;
                else
                    lblComanda.Text = comanda.DefaultText.ToUpper();

                // Configuração do label vendedor (seleção com F6)
                lblVendedor.Text = $@"Vendedor {(isPodeAlterarVendedor ? " (F6)" : "")}: {Vendedor.Id} - {Vendedor.DefaultText}";

                // Configuração do label produto
                lblProduto.Text = $@"Produto: {produto.Id} - {produto.DefaultText}";

                // Quantidade
                Quantidade = decimal.Zero;
                lblQuantidade.Text = "1";

                // Preço
                lblPrecoUnitario.Text = FormaterUtils.FormatDecimal(Preco);
                MostrarTotalItem();

                // Imagem
                ImgProduto.Image = imagem ?? ProdutoHelper.GetProdutoImagem(produto.Id, true);

                // Forces a repaint so the filled labels appear before the options load or a scale
                // dialog opens.
                Update();

                // With an option category the scale is triggered later, at the end of MontarTela's
                // completion, so weighing only begins once the option tabs are in place.
                if (produto.ProdutoAdicionalCategoriaId.HasValue)
                    MontarTela(produto); // Montagem dos adicionais
                else
                    AcionarBalancaSeNecessario(); // Pesar automaticamente na balança
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Puts the shared loader into its message state and returns it for placing in a container.
        /// </summary>
        private CenterSingleLoader GetLoader()
        {
            loader.ShowMessage();
            return loader;
        }

        /// <summary>
        /// Loads the product's option items off the UI thread and turns them into templates, then
        /// places them in their panels when the task finishes. While loading, the trigger, confirm
        /// and cancel buttons are disabled, and OnFormKeyPress ignores keys because cancel is off.
        /// </summary>
        private void MontarTela(ProdutoVW produtoArg)
        {
            ((Control)txtQuantidade.TriggerButton).Enabled = false;

            BtnConfirmar.Enabled = false;
            BtnCancelar.Enabled = false;
            pnlTab.Visible = false;
            pnlTab.Controls.Clear();
            pnlTab.Controls.Add(GetLoader());
            pnlTab.Visible = true;

            pnlTab.Update();

            // The first delegate does the data work and returns a TemplatesResult; the second gets
            // a completion result that carries canceled, faulted or success state.
            RunTaskContinueWith(delegate ()
            {
                TemplatesResult result = new TemplatesResult();

                if (produtoArg.ProdutoAdicionalCategoriaId.HasValue)
                {
                    var produtoAdicionalCategoriaItens = AtendimentoMesaHelper.GetProdutoAdicionalCategoriaItens(produtoArg.ProdutoAdicionalCategoriaId.Value);
                    // One item can pass more than one of these filters and would then get a
                    // template on each matching tab.
                    var produtoAdicionalCategoriaItensAdicional = produtoAdicionalCategoriaItens.Where(a => a.IsAdicional).ToArray();
                    var produtoAdicionalCategoriaItensRemovedor = produtoAdicionalCategoriaItens.Where(a => a.IsRemovedor).ToArray();
                    var produtoAdicionalCategoriaItensModificador = produtoAdicionalCategoriaItens.Where(a => a.IsModificador).ToArray();

                    for (int i = 0; i < produtoAdicionalCategoriaItensAdicional.Length; i++)
                    {
                        ProdutoAdicionalCategoriaItem produtoAdicionalCategoriaItem = produtoAdicionalCategoriaItensAdicional[i];
                        var template = UcAtendimentoMesaProdutoAdicionalTemplate.New(produtoAdicionalCategoriaItem);
                        template.OnClick = AdicionalTemplateClick;
                        // Every template except the first in each list shows a border, which
                        // separates neighbouring templates without a line above the first.
                        template.ShowBorder = i != 0;
                        result.Adicionais.Add(template);
                    }

                    for (int i = 0; i < produtoAdicionalCategoriaItensRemovedor.Length; i++)
                    {
                        ProdutoAdicionalCategoriaItem produtoAdicionalCategoriaItem = produtoAdicionalCategoriaItensRemovedor[i];
                        var template = UcAtendimentoMesaProdutoRemovedorTemplate.New(produtoAdicionalCategoriaItem);
                        template.OnClick = RemovedorTemplateClick;
                        template.ShowBorder = i != 0;
                        result.Removedores.Add(template);
                    }

                    for (int i = 0; i < produtoAdicionalCategoriaItensModificador.Length; i++)
                    {
                        ProdutoAdicionalCategoriaItem produtoAdicionalCategoriaItem = produtoAdicionalCategoriaItensModificador[i];
                        var template = UcAtendimentoMesaProdutoModificadorTemplate.New(produtoAdicionalCategoriaItem);
                        template.OnClick = ModificadorTemplateClick;
                        template.ShowBorder = i != 0;
                        result.Modificadores.Add(template);
                    }
                }

                return result;

            },
            result =>
            {
                try
                {
                    ((Control)txtQuantidade.TriggerButton).Enabled = true;

                    BtnConfirmar.Enabled = true;
                    BtnCancelar.Enabled = true;

                    if (result.IsCanceled)
                    {
                        // A canceled task is only logged; the loader stays in pnlTab and no tabs
                        // are shown.
                        FrmDialogConfirm.GravarLogTask(result.Exception);
                        return;
                    }
                    else if (result.IsFaulted)
                    {
                        // The local AnalisarExcecao also clears the option area before the base
                        // class handles the error.
                        AnalisarExcecao(result.Exception); return;
                    }

                    var obj = result.Result;

                    try
                    {
                        Cursor = Cursors.WaitCursor;

                        foreach (var item in obj.Adicionais)
                            pnlAdicionais.Controls.Add(item);

                        foreach (var item in obj.Removedores)
                            pnlRemovedores.Controls.Add(item);

                        foreach (var item in obj.Modificadores)
                            pnlModificadores.Controls.Add(item);

                        // The tab control only comes back into pnlTab if at least one template
                        // exists; with three empty lists the option area stays blank.
                        var isShowTab = obj.Adicionais.Count > 0 || obj.Removedores.Count > 0 || obj.Modificadores.Count > 0;

                        pnlTab.Visible = false;
                        pnlTab.Controls.Clear();

                        if (isShowTab)
                            pnlTab.Controls.Add(tabAdicionais);

                        pnlTab.Visible = true;
                        pnlTab.Update();
                    }
                    finally
                    {
                        Cursor = Cursors.Default;
                    }
                    // Runs after the cursor is reset, because ObterPesoNaBalanca may open a modal
                    // scale dialog and then confirm.
                    AcionarBalancaSeNecessario(); // Pesar automaticamente na balança
                }
                catch (Exception ex)
                {
                    AnalisarExcecao(ex);
                }
            });
        }

        /// <summary>
        /// Carries the three template lists from the background task to the completion handler. The
        /// constructor creates all of them, so they are never null, only possibly empty.
        /// </summary>
        private sealed class TemplatesResult
        {
            public IList<UcAtendimentoMesaProdutoAdicionalTemplate> Adicionais { get; }
            public IList<UcAtendimentoMesaProdutoRemovedorTemplate> Removedores { get; }
            public IList<UcAtendimentoMesaProdutoModificadorTemplate> Modificadores { get; }
            public TemplatesResult()
            {
                this.Adicionais = new List<UcAtendimentoMesaProdutoAdicionalTemplate>();
                this.Removedores = new List<UcAtendimentoMesaProdutoRemovedorTemplate>();
                this.Modificadores = new List<UcAtendimentoMesaProdutoModificadorTemplate>();
            }
        }

        /// <summary>
        /// Hides and empties the option area so no loader is left spinning, then passes the
        /// exception to the base class handler.
        /// </summary>
        private void AnalisarExcecao(Exception pEx)
        {
            pnlTab.Visible = false;
            pnlTab.Controls.Clear();
            base.AnalisarExcecao(pEx);
        }

        /// <summary>
        /// Opens the scale only when BalancaHelper says this product can be weighed.
        /// </summary>
        private void AcionarBalancaSeNecessario()
        {
            if (BalancaHelper.PodeAcionarBalanca(produto))
                ObterPesoNaBalanca();
        }

        #endregion

        #region Alterações dos Templates

        /// <summary>
        /// Rebuilds the add total from zero over every add template in the panel, so repeated
        /// clicks don't pile up. Example: two templates with PrecoTotal 3.00 and 1.50 give 4.50.
        /// </summary>
        private void AdicionalTemplateClick()
        {
            try
            {
                PrecoAdicionalTotal = decimal.Zero;

                foreach (var item in pnlAdicionais.Controls)
                {
                    if (item is UcAtendimentoMesaProdutoAdicionalTemplate template)
                        PrecoAdicionalTotal += template.PrecoTotal;
                }
                MostrarTotalItem();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Same recompute-from-zero pattern as the add tab, summing each remove template's
        /// discount.
        /// </summary>
        private void RemovedorTemplateClick()
        {
            try
            {
                DescontoRemovedorTotal = decimal.Zero;

                foreach (var item in pnlRemovedores.Controls)
                {
                    if (item is UcAtendimentoMesaProdutoRemovedorTemplate template)
                        DescontoRemovedorTotal += template.DescontoRemovedor;
                }
                MostrarTotalItem();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Same recompute-from-zero pattern, summing each modify template's modified price.
        /// </summary>
        private void ModificadorTemplateClick()
        {
            try
            {
                PrecoModificadorTotal = decimal.Zero;

                foreach (var item in pnlModificadores.Controls)
                {
                    if (item is UcAtendimentoMesaProdutoModificadorTemplate template)
                        PrecoModificadorTotal += template.PrecoModificado;
                }
                MostrarTotalItem();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        #endregion

        #region Alterações de tela da Aba Modificadores 

        /// <summary>
        /// Fills the modify tab lazily on its first selection. Tag is set to 1 before the task
        /// starts, so later selections never reload, even if the load failed.
        /// </summary>
        private void TabAdicionais_Selected(object sender, TabControlEventArgs e)
        {
            try
            {
                // Aba modificadores
                if (e.TabPage == tbModificadores && tbModificadores.Tag == null)
                {
                    tbModificadores.Controls.Clear();
                    tbModificadores.Controls.Add(GetLoader());
                    tbModificadores.Tag = 1;
                    tbModificadores.Update();

                    // The worker walks the modify templates off the UI thread; each change to a
                    // template is marshalled through InvokeIfRequired.
                    RunTaskContinueWith(delegate ()
                    {
                        foreach (var item in pnlModificadores.Controls)
                        {
                            if (item is UcAtendimentoMesaProdutoModificadorTemplate template)
                            {
                                // Clears earlier choices so each template's list holds only the
                                // items from this load.
                                template.InvokeIfRequired(c => c.ClearModificador());

                                var atual = template.ProdutoAdicionalCategoriaItem;

                                var produtoAdicionalCategoriaModificador = atual.ProdutoAdicionalCategoriaId;
                                // The modifier id is converted to double because the helper call
                                // below takes it in that form.
                                var produtoAdicionalModificador = ConvertibleUtils.ToDouble(atual.ProdutoAdicionalCategoriaModificadorId);

                                IList<ProdutoAdicionalCategoriaItem> produtoAdicionalCategoriaModificadorItens =
                                    AtendimentoMesaHelper.GetProdutoAdicionalCategoriaModificadorItens(produtoAdicionalCategoriaModificador, produtoAdicionalModificador);

                                foreach (var produtoAdicionalCategoriaModificadorItem in produtoAdicionalCategoriaModificadorItens)
                                {
                                    // An item whose description equals the template's own is
                                    // skipped, so a template is never offered itself as a
                                    // replacement.
                                    if (produtoAdicionalCategoriaModificadorItem.ProdutoAdicionalDescricao != template.Descricao)
                                        template.InvokeIfRequired(c => c.AddModificador(produtoAdicionalCategoriaModificadorItem));
                                }
                            }
                        }

                    },
                    delegate ()
                    {
                        // Swaps the loader out and the filled modify panel back in.
                        tbModificadores.Controls.Clear();
                        tbModificadores.Controls.Add(pnlModificadores);
                        tbModificadores.Update();
                    });
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        #endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Set after base.OnLoad, so this colour wins over whatever the base form applies
            // during load.
            borderColor = Color.Silver;
        }

        #region Botões de ação

        /// <summary>
        /// Gives the +, ½ and - buttons in pnlLayoutItem a flat look: no border and the theme's
        /// mouse-over colour as background. Other controls in that panel are left alone.
        /// </summary>
        private void ConfigurarBotoesAcoes()
        {
            VeltatecColorTheme tema = VeltatecColorThemeEnviroment.Tema;

            foreach (var control in pnlLayoutItem.Controls)
            {
                if (control is Button button)
                {
                    button.FlatStyle = FlatStyle.Flat;
                    button.FlatAppearance.BorderSize = 0;
                    button.BackColor = tema.ButtonMouseOverBackColor;
                    button.FlatAppearance.BorderColor = tema.ButtonMouseOverBackColor;
                    button.FlatAppearance.CheckedBackColor = tema.ButtonMouseOverBackColor;
                }
            }
        }

        /// <summary>
        /// Adds one, or 0.5 for the half button, then clears the typed text and focuses the box
        /// again. Example: 1.5 plus half gives 2.0.
        /// </summary>
        private void AumentarQuantidade(bool isMetade = false)
        {
            Quantidade += isMetade ? 0.5M : decimal.One;

            txtQuantidade.Text = string.Empty;
            txtQuantidade.Focus();
        }

        /// <summary>
        /// Stops at or below one, so decreases never go below zero. Non-integer values can still go
        /// under one: 2.5 gives 1.5, then 0.5, and then no further.
        /// </summary>
        private void DiminuirQuantidade()
        {
            if (Quantidade <= decimal.One)
                return;

            Quantidade--;

            txtQuantidade.Text = string.Empty;
            txtQuantidade.Focus();
        }

        #endregion

        #region Utils

        /// <summary>
        /// The line total uses one when Quantidade is zero. Example: Preco 20, adds 5, removal
        /// discount 2, modifier 3 gives a unit price of 26; quantity 0 totals 26, quantity 2 totals
        /// 52.
        /// </summary>
        private void MostrarTotalItem()
        {
            lblPrecoUnitario.Text = FormaterUtils.FormatDecimal(GetPrecoVenda());
            lblPrecoTotal.Text = FormaterUtils.FormatDecimal(GetPrecoVenda() * (Quantidade == decimal.Zero ? decimal.One : Quantidade));
        }

        /// <summary>
        /// A failed read or a canceled scale dialog leaves the quantity as it was. A good weight
        /// becomes the quantity and goes straight through confirmation, which can close the dialog
        /// with no further input.
        /// </summary>
        private void ObterPesoNaBalanca()
        {
            if (!FrmBalancaCheckout.ObterPeso(this, false, produto, out decimal peso, out DialogResult result))
                return;

            if (result == DialogResult.Cancel)
                return;

            Quantidade = peso;

            BtnConfirmar_Click(BtnConfirmar, EventArgs.Empty);
        }

        #endregion

        #region Eventos

        /// <summary>
        /// While cancel is disabled, which is the case during option loading, every key press is
        /// marked handled so the base form does nothing. Exceptions from the base handler are
        /// swallowed the same way.
        /// </summary>
        public override void OnFormKeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                if (!BtnCancelar.Enabled)
                {
                    e.Handled = true;
                    return;
                }
                base.OnFormKeyPress(sender, e);
            }
            catch
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// Runs OnlyNumber on every text change to limit what the quantity box holds.
        /// </summary>
        private void TxtQuantidade_TextChanged(object sender, EventArgs e) => VeltatecUtils.OnlyNumber((TextBoxBase)sender);

        /// <summary>
        /// Keyboard shortcuts inside the quantity box. SuppressKeyPress keeps the shortcut
        /// character out of the text.
        /// </summary>
        private void TxtQuantidade_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Add) // +
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    // Unlike BtnMais_Click, this path does not first raise zero to one, so from
                    // the starting zero the keypad + gives 1.
                    AumentarQuantidade(false);
                }
                else if (e.KeyCode == Keys.Subtract) // -
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    DiminuirQuantidade();
                }
                else if (e.KeyCode == Keys.B && AppConfig.Balanca.Modelo != ACBrFramework.BAL.ModeloBal.balNenhum)
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    ObterPesoNaBalanca();
                }
                else if (e.KeyCode == Keys.D)
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    // Opens the general item entry dialog with the product's price and discount
                    // limits and the current quantity. Its result then overrides both the quantity
                    // and the base price.
                    FrmLancaItemBusinessArgs args = new FrmLancaItemBusinessArgs()
                    {
                        ProdutoId = produto.Id,
                        Descricao = produto.Descricao,
                        PrecoVendaTabela = produto.PrecoTabela,
                        DescontoMaximoPercentual = produto.DescontoMaximoPercentual,
                        EstoqueAtual = produto.EstoqueAtual,
                        Quantidade = Quantidade
                    };

                    if (!FrmLancaItem.EfetuarLancamento(args, true, out var result))
                        return;

                    Quantidade = result.Quantidade;
                    // Takes the net unit price, so any discount given there is built into Preco;
                    // option totals are still added on top in GetPrecoVenda.
                    Preco = result.PrecoUnitarioLiquido;
                    MostrarTotalItem();
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Enter with an empty box confirms, but only if confirm is enabled, which it isn't during
        /// loading. Enter with text applies it as the quantity and clears the box without
        /// confirming.
        /// </summary>
        private void TxtQuantidade_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                if (e.KeyChar == '\r')
                {
                    e.Handled = true;

                    if (txtQuantidade.Text.Length == 0 && BtnConfirmar.Enabled)
                    {
                        BtnConfirmar.PerformClick();
                    }
                    else if (txtQuantidade.Text.Length > 0)
                    {
                        SetQuantidade(txtQuantidade.Text);
                        txtQuantidade.Text = string.Empty;
                    }
                }
            }
            catch (InvalidOperationException iEx)
            {
                // InvalidOperationException is shown as a warning, other exceptions as errors.
                ShowWarning(iEx);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BtnMais_Click(object sender, EventArgs e)
        {
            try
            {
                // Zero stands for the implied one shown at start, so the first + click gives 2.
                if (Quantidade == decimal.Zero)
                    Quantidade = decimal.One;

                AumentarQuantidade(false);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BtnMeio_Click(object sender, EventArgs e)
        {
            try
            {
                AumentarQuantidade(true);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BtnMenos_Click(object sender, EventArgs e)
        {
            try
            {
                DiminuirQuantidade();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Takes either text or a number. Text is parsed with the PT_BR culture, first as an
        /// integer and then with decimal and group separators; if both fail, the quantity stays
        /// unchanged. Other values are converted to decimal and negatives become zero. The label
        /// and totals are refreshed in every case.
        /// </summary>
        private void SetQuantidade(object value)
        {
            if (value is string strValue)
            {
                if (decimal.TryParse(strValue, NumberStyles.Integer, CultureUtils.PT_BR, out decimal decValue))
                    quantidade = decValue;
                else if (decimal.TryParse(strValue, NumberStyles.Number, CultureUtils.PT_BR, out decValue))
                    quantidade = decValue;
            }
            else
            {
                quantidade = ConvertibleUtils.ToDecimal(value);
                quantidade = quantidade > decimal.Zero ? quantidade : decimal.Zero;
            }

            // maxDecimals -1 is passed so fractional quantities such as scale weights are not cut
            // to a fixed number of places.
            lblQuantidade.Text = FormaterUtils.FormatDoubleOrLong(Quantidade, maxDecimals: -1);
            MostrarTotalItem();
        }

        /// <summary>
        /// Unit price with options included: base plus adds, minus removal discounts, plus
        /// modifiers.
        /// </summary>
        private decimal GetPrecoVenda()
        {
            return Preco + PrecoAdicionalTotal - DescontoRemovedorTotal + PrecoModificadorTotal;
        }

        /// <summary>
        /// The trigger button applies any typed text as the quantity before confirming, so a value
        /// typed without pressing Enter still counts.
        /// </summary>
        private void BtnInserir_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtQuantidade.Text.Trim()))
                {
                    SetQuantidade(txtQuantidade.Text);
                    txtQuantidade.Text = string.Empty;
                }

                BtnConfirmar.PerformClick();
            }
            catch (InvalidOperationException ioex)
            {
                ShowWarning(ioex);
                txtQuantidade.Focus();
            }
            catch (Exception ex)
            {
                ShowError(ex);
                txtQuantidade.Focus();
            }
        }

        /// <summary>
        /// Checks in order: zero becomes one; the quantity must be within 0 to 9999; a fraction
        /// needs IsEstoqueFracionado; the base Preco must be positive. Each failure warns, focuses
        /// the quantity box and leaves the dialog open. Setting DialogResult to OK closes the modal
        /// dialog.
        /// </summary>
        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                if (Quantidade == decimal.Zero)
                    Quantidade = decimal.One;

                if (Quantidade < decimal.Zero || Quantidade > 9999)
                {
                    ShowWarning(nameof(BtnConfirmar_Click), $"Quantidade '{Quantidade}' inválida.");
                    txtQuantidade.Focus();
                    return;
                }

                // The remainder after division by one finds fractions. Example: 2.5 % 1 = 0.5,
                // which is rejected for a product not sold in fractions; 3 % 1 = 0 passes.
                if (Quantidade % decimal.One != decimal.Zero && !produto.IsEstoqueFracionado)
                {
                    ShowWarning(nameof(BtnConfirmar_Click), $"Produto '{produto.Id}' ({produto.DefaultText}) não permite quantidade fracionada.");
                    txtQuantidade.Focus();
                    return;
                }

                // Only the base price is checked; a product can't be confirmed without a base
                // price even if its options add value.
                if (Preco <= decimal.Zero)
                {
                    ShowWarning(nameof(BtnConfirmar_Click), $"Produto '{produto.Id}' ({produto.DefaultText}) não contém preço de venda.");

                    txtQuantidade.Focus();
                    return;
                }

                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Does nothing unless seller changes are allowed. A canceled search keeps the current
        /// seller.
        /// </summary>
        private void LblVendedor_Click(object sender, EventArgs e)
        {
            try
            {
                if (!isPodeAlterarVendedor)
                    return;

                VendedorVO vendedor;
                if (!Consultas.Vendedor.FrmVendedor.EfetuarConsulta(owner: this, out vendedor))
                    return;

                Vendedor = vendedor;

                // The "(F6)" hint is always written here, since this point is only reached when
                // changes are allowed.
                lblVendedor.Text = $@"Vendedor (F6): {Vendedor.Id} - {Vendedor.DefaultText}";

                ToastHelper.ShowToastInfo(this, $"Vendedor {Vendedor.DefaultText} selecionado.");
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }


        /// <summary>
        /// F6 anywhere on the form goes through the label click, so the same permission check
        /// applies.
        /// </summary>
        private void FrmAtendimentoMesaIncluiItem_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F6)
            {
                e.Handled = true;
                LblVendedor_Click(lblVendedor, e);
            }
        }

        /// <summary>
        /// Turns the panel templates into order item option records, using type id 0 for adds, 1
        /// for removes and 2 for modifies. Only adds with a quantity above zero, checked removes
        /// and templates that actually picked a modifier are included, in that tab order.
        /// </summary>
        private IList<AtendimentoMesaItemAdicional> GetAtendimentoMesaItemAdicionalList()
        {
            List<AtendimentoMesaItemAdicional> list = new List<AtendimentoMesaItemAdicional>();

            foreach (var item in pnlAdicionais.Controls)
            {
                if (item is UcAtendimentoMesaProdutoAdicionalTemplate template)
                {
                    if (template.Quantidade > decimal.Zero && template.ProdutoAdicionalCategoriaItem != null)
                    {
                        ProdutoAdicionalCategoriaItem adicional = template.ProdutoAdicionalCategoriaItem;

                        AtendimentoMesaItemAdicional atendimentoMesaItemAdicional = new AtendimentoMesaItemAdicional()
                        {
                            ProdutoAdicionalCategoriaItemId = adicional.Id,
                            ProdutoAdicionalId = adicional.ProdutoAdicionalId,
                            ProdutoAdicionalDescricao = adicional.ProdutoAdicionalDescricao,
                            ProdutoBaseId = adicional.ProdutoEmbalagemBaseId,
                            QtdeEmbalagem = adicional.QtdeEmbalagem,
                            ProdutoAdicionalTipoId = 0,
                            Quantidade = template.Quantidade,
                            Valor = template.Preco,
                            ValorTotal = template.PrecoTotal,
                        };

                        list.Add(atendimentoMesaItemAdicional);
                    }
                }
            }

            foreach (var item in pnlRemovedores.Controls)
            {
                if (item is UcAtendimentoMesaProdutoRemovedorTemplate template)
                {
                    if (template.Checked && template.ProdutoAdicionalCategoriaItem != null)
                    {
                        ProdutoAdicionalCategoriaItem removedor = template.ProdutoAdicionalCategoriaItem;

                        AtendimentoMesaItemAdicional atendimentoMesaItemAdicional = new AtendimentoMesaItemAdicional()
                        {
                            ProdutoAdicionalCategoriaItemId = removedor.Id,
                            ProdutoAdicionalId = removedor.ProdutoAdicionalId,
                            ProdutoAdicionalDescricao = removedor.ProdutoAdicionalDescricao,
                            ProdutoBaseId = removedor.ProdutoEmbalagemBaseId,
                            QtdeEmbalagem = removedor.QtdeEmbalagem,
                            ProdutoAdicionalTipoId = 1,
                            Quantidade = template.Quantidade,
                            Valor = removedor.DescontoRemovedor,
                            ValorTotal = (template.Quantidade * removedor.DescontoRemovedor),
                        };

                        list.Add(atendimentoMesaItemAdicional);
                    }
                }
            }
            foreach (var item in pnlModificadores.Controls)
            {
                if (item is UcAtendimentoMesaProdutoModificadorTemplate template)
                {
                    // A modifier record keeps both the original item and the chosen replacement,
                    // with a fixed quantity of one and the modifier price as both unit and total
                    // value.
                    if (template.IsModificado && template.ProdutoAdicionalCategoriaItemModificador != null)
                    {
                        var atual = template.ProdutoAdicionalCategoriaItem;
                        var modificador = template.ProdutoAdicionalCategoriaItemModificador;

                        AtendimentoMesaItemAdicional atendimentoMesaItemAdicional = new AtendimentoMesaItemAdicional()
                        {
                            ProdutoAdicionalCategoriaItemId = atual.Id,
                            ProdutoAdicionalId = atual.ProdutoAdicionalId,
                            ProdutoAdicionalDescricao = atual.ProdutoAdicionalDescricao,
                            ProdutoBaseId = atual.ProdutoEmbalagemBaseId,
                            QtdeEmbalagem = atual.QtdeEmbalagem,
                            ProdutoAdicionalCategoriaItemModificadorId = modificador.Id,
                            ProdutoAdicionalModificadorId = modificador.ProdutoAdicionalId,
                            ProdutoAdicionalModificadorDescricao = modificador.ProdutoAdicionalDescricao,
                            ProdutoModificadorId = modificador.ProdutoEmbalagemBaseId,
                            QtdeEmbalagemModificador = modificador.QtdeEmbalagem,
                            ProdutoAdicionalTipoId = 2,
                            Quantidade = decimal.One,
                            Valor = modificador.PrecoModificador,
                            ValorTotal = modificador.PrecoModificador,
                        };

                        list.Add(atendimentoMesaItemAdicional);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// An empty note comes back as null, not an empty string.
        /// </summary>
        private string GetObservacao()
        {
            var value = txtObservacao.Text;
            return value.Length > 0 ? value : null;
        }

        private void LblObservacao_Click(object sender, EventArgs e)
        {
            try
            {
                MostrarEsconderObservacao();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Toggles the note box and the arrow in the label text, and moves focus to whichever input
        /// is now showing.
        /// </summary>
        private void MostrarEsconderObservacao()
        {
            if (txtObservacao.Visible)
            {
                lblObservacao.Text = "Observação >>";
                txtObservacao.Visible = false;
                txtQuantidade.Focus();
            }
            else
            {
                lblObservacao.Text = "Observação <<";
                txtObservacao.Visible = true;
                txtObservacao.Focus();
            }
        }

        #endregion

        /// <summary>
        /// Thin wrappers over TaskUtils.RunContinueWith: one for work with no result, and one whose
        /// completion gets a TaskCompletionResult.
        /// </summary>
        private static void RunTaskContinueWith(Action action, Action actionCompleted)=>
            TaskUtils.RunContinueWith(action, actionCompleted);

        private static void RunTaskContinueWith<T>(Func<T> function, Action<TaskCompletionResult<T>> actionCompleted)=>
            TaskUtils.RunContinueWith(function, actionCompleted);

        #region Métodos Públicos
        /// <summary>
        /// Overload with no owner form; it passes null as owner and so uses the tab-panel sizing
        /// and the main form as parent.
        /// </summary>
        public static bool IncluirItem(ComandaVO comanda,
                                       VendedorVO vendedor,
                                       ProdutoVW produto,
                                       Image imagem,
                                       out decimal quantidadeResult,
                                       out decimal precoResult,
                                       out decimal precoAdicionalTotalResult,
                                       out decimal descontoRemovedorTotalResult,
                                       out decimal precoModificadorTotalResult,
                                       out VendedorVO vendedorResult,
                                       out string observacaoResult,
                                       out IList<AtendimentoMesaItemAdicional> atendimentoMesaItemAdicionalListResult)
        {
            return IncluirItem(null, comanda, vendedor, produto, imagem, out quantidadeResult, out precoResult,
                               out precoAdicionalTotalResult, out descontoRemovedorTotalResult,
                               out precoModificadorTotalResult, out vendedorResult, out observacaoResult, out atendimentoMesaItemAdicionalListResult);
        }

        /// <summary>
        /// Opens the dialog with seller changes allowed. The out values default to quantity 1, the
        /// given seller and null or zero for the rest, and are only overwritten when the dialog
        /// returns OK.
        /// </summary>
        public static bool IncluirItem(Form owner,
                                       ComandaVO comanda,
                                       VendedorVO vendedor,
                                       ProdutoVW produto,
                                       Image imagem,
                                       out decimal quantidadeResult,
                                       out decimal precoResult,
                                       out decimal precoAdicionalTotalResult,
                                       out decimal descontoRemovedorTotalResult,
                                       out decimal precoModificadorTotalResult,
                                       out VendedorVO vendedorResult,
                                       out string observacaoResult,
                                       out IList<AtendimentoMesaItemAdicional> atendimentoMesaItemAdicionalListResult)
        {
            quantidadeResult = 1;
            precoResult = default;
            precoAdicionalTotalResult = default;
            descontoRemovedorTotalResult = default;
            precoModificadorTotalResult = default;
            observacaoResult = default;
            vendedorResult = vendedor;
            atendimentoMesaItemAdicionalListResult = null;

            // The using block disposes the form only after its properties are read. Observacao and
            // the option list read live controls, so they must be taken inside the block.
            using (FrmAtendimentoMesaIncluiItem frm = new FrmAtendimentoMesaIncluiItem(comanda, vendedor, produto, imagem, true))
            {
                if (owner != null)
                {
                    // SetSize sets Owner and sizing itself; without an owner the form is sized
                    // from the tab content panel.
                    SetSize(frm, owner);
                }
                else
                {
                    PdvControlUtils.SetSizeFromTabContentPanel(frm);
                }

                // Must come before ShowDialog, because the Shown handler shows Preco as the
                // starting unit price.
                frm.Preco = produto.PrecoTabela;

                DialogResult result = frm.ShowDialog(owner ?? Global.FrmMain);

                if (result == DialogResult.OK)
                {
                    quantidadeResult = frm.Quantidade;
                    precoResult = frm.Preco;
                    precoAdicionalTotalResult = frm.PrecoAdicionalTotal;
                    descontoRemovedorTotalResult = frm.DescontoRemovedorTotal;
                    precoModificadorTotalResult = frm.PrecoModificadorTotal;
                    vendedorResult = frm.Vendedor;
                    observacaoResult = frm.Observacao;
                    atendimentoMesaItemAdicionalListResult = frm.AtendimentoMesaItemAdicionalList;
                }

                return result == DialogResult.OK;
            }
        }

        /// <summary>
        /// Overload with a fixed seller (changes not allowed) and no seller output. It calls
        /// SetSize and ShowDialog with owner directly, so owner must not be null here.
        /// </summary>
        public static bool IncluirItem(Form owner,
                                       ComandaVO comanda,
                                       VendedorVO vendedor,
                                       ProdutoVW produto,
                                       Image imagem,
                                       out decimal quantidadeResult,
                                       out decimal precoResult,
                                       out decimal precoAdicionalTotalResult,
                                       out decimal descontoRemovedorTotalResult,
                                       out decimal precoModificadorTotalResult,
                                       out string observacaoResult,
                                       out IList<AtendimentoMesaItemAdicional> atendimentoMesaItemAdicionalListResult)
        {
            quantidadeResult = 1;
            precoResult = default;
            precoAdicionalTotalResult = default;
            descontoRemovedorTotalResult = default;
            precoModificadorTotalResult = default;
            observacaoResult = default;
            atendimentoMesaItemAdicionalListResult = null;

            using (FrmAtendimentoMesaIncluiItem frm = new FrmAtendimentoMesaIncluiItem(comanda, vendedor, produto, imagem, false))
            {
                SetSize(frm, owner);
                frm.Preco = produto.PrecoTabela;

                DialogResult result = frm.ShowDialog(owner);

                if (result == DialogResult.OK)
                {
                    quantidadeResult = frm.Quantidade;
                    precoResult = frm.Preco;
                    precoAdicionalTotalResult = frm.PrecoAdicionalTotal;
                    descontoRemovedorTotalResult = frm.DescontoRemovedorTotal;
                    precoModificadorTotalResult = frm.PrecoModificadorTotal;
                    observacaoResult = frm.Observacao;
                    atendimentoMesaItemAdicionalListResult = frm.AtendimentoMesaItemAdicionalList;
                }

                return result == DialogResult.OK;
            }
        }

        /// <summary>
        /// If the owner's client area is as wide as the primary screen, the dialog takes the
        /// owner's exact size and position. Otherwise it is sized from the owner and centred on it
        /// once shown, because centring needs the final size.
        /// </summary>
        private static void SetSize(FrmAtendimentoMesaIncluiItem form, Form owner)
        {
            form.Owner = owner;

            // Full Mode
            if (owner.ClientRectangle.Width == Screen.PrimaryScreen.Bounds.Width)
            {
                form.Size = owner.Size;
                form.Location = owner.Location;
            }

            // Normal Mode
            else
            {
                PdvControlUtils.SetSizeFromOwner(form);

                form.Shown += (sender, e) =>
                {
                    form.CenterToParent();
                };
            }
        }

        #endregion

        /// <summary>
        /// Draws a 2-pixel frame in the theme's content border colour on each repaint.
        /// </summary>
        private void FrmAtendimentoMesaIncluiItem_Paint(object sender, PaintEventArgs e)
        {
            this.DrawRectangle(e.Graphics, Tema.ContentBorderColor, 2f);
        }

        #region Designer

        /// <summary>
        /// Disposes the designer container, then lets the base form dispose its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a top row with seller and order, the product line, then a left column
        /// with the option tabs and the note, and a right column with the image, the totals line,
        /// the quantity buttons, a prompt and the quantity box. pnlMain, pnlContent, titleBar and
        /// bottomBar come from the base dialog and are only resized here.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlLayout = new TableLayoutPanel();
            this.lblProduto = new Label();
            this.pnlLayout2 = new TableLayoutPanel();
            this.pnlConteudo = new TableLayoutPanel();
            this.txtQuantidade = new Veltatec.Util.Lib.Windows.Controls.PTriggerBox();
            this.ImgProduto = new PictureBox();
            this.pnlLayoutTotalItem = new TableLayoutPanel();
            this.lblPrecoUnitario = new Label();
            this.label2 = new Label();
            this.lblPrecoTotal = new Label();
            this.lblQuantidade = new Label();
            this.label3 = new Label();
            this.pnlLayoutItem = new TableLayoutPanel();
            this.btnMeio = new Button();
            this.btnMenos = new Button();
            this.btnMais = new Button();
            this.label1 = new Label();
            this.pnlLeft = new TableLayoutPanel();
            this.txtObservacao = new Veltatec.Util.Lib.Windows.Controls.PMemoBox();
            this.lblObservacao = new Label();
            this.pnlTab = new Panel();
            this.tabAdicionais = new TabControl();
            this.tbAdicionais = new TabPage();
            this.pnlAdicionais = new Panel();
            this.tbRemovedores = new TabPage();
            this.pnlRemovedores = new Panel();
            this.tbModificadores = new TabPage();
            this.pnlModificadores = new Panel();
            this.pnlTopo = new TableLayoutPanel();
            this.lblVendedor = new Label();
            this.lblComanda = new Label();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.pnlLayout2.SuspendLayout();
            this.pnlConteudo.SuspendLayout();
            ((ISupportInitialize)(this.ImgProduto)).BeginInit();
            this.pnlLayoutTotalItem.SuspendLayout();
            this.pnlLayoutItem.SuspendLayout();
            this.pnlLeft.SuspendLayout();
            this.pnlTab.SuspendLayout();
            this.tabAdicionais.SuspendLayout();
            this.tbAdicionais.SuspendLayout();
            this.tbRemovedores.SuspendLayout();
            this.tbModificadores.SuspendLayout();
            this.pnlTopo.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new Size(834, 607);
            // 
            // titleBar
            // 
            this.titleBar.MoveParentForm = false;
            this.titleBar.Size = new Size(834, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new Size(834, 519);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new Point(0, 551);
            this.bottomBar.Size = new Size(834, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.lblProduto, 0, 1);
            this.pnlLayout.Controls.Add(this.pnlLayout2, 0, 2);
            this.pnlLayout.Controls.Add(this.pnlTopo, 0, 0);
            this.pnlLayout.Dock = DockStyle.Fill;
            this.pnlLayout.Location = new Point(10, 10);
            this.pnlLayout.Margin = new Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 3;
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlLayout.Size = new Size(814, 499);
            this.pnlLayout.TabIndex = 0;
            // 
            // lblProduto
            // 
            this.lblProduto.AutoSize = true;
            this.lblProduto.Dock = DockStyle.Top;
            this.lblProduto.Location = new Point(1, 18);
            this.lblProduto.Margin = new Padding(1);
            this.lblProduto.Name = "lblProduto";
            this.lblProduto.Padding = new Padding(0, 10, 0, 10);
            this.lblProduto.Size = new Size(812, 35);
            this.lblProduto.TabIndex = 2;
            this.lblProduto.Text = "Produto";
            // 
            // pnlLayout2
            // 
            this.pnlLayout2.ColumnCount = 2;
            this.pnlLayout2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlLayout2.ColumnStyles.Add(new ColumnStyle());
            this.pnlLayout2.Controls.Add(this.pnlConteudo, 1, 0);
            this.pnlLayout2.Controls.Add(this.pnlLeft, 0, 0);
            this.pnlLayout2.Dock = DockStyle.Fill;
            this.pnlLayout2.Location = new Point(1, 55);
            this.pnlLayout2.Margin = new Padding(1);
            this.pnlLayout2.Name = "pnlLayout2";
            this.pnlLayout2.RowCount = 1;
            this.pnlLayout2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlLayout2.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.pnlLayout2.Size = new Size(812, 443);
            this.pnlLayout2.TabIndex = 12;
            // 
            // pnlConteudo
            // 
            this.pnlConteudo.AutoSize = true;
            this.pnlConteudo.ColumnCount = 1;
            this.pnlConteudo.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlConteudo.Controls.Add(this.txtQuantidade, 0, 6);
            this.pnlConteudo.Controls.Add(this.ImgProduto, 0, 0);
            this.pnlConteudo.Controls.Add(this.pnlLayoutTotalItem, 0, 1);
            this.pnlConteudo.Controls.Add(this.pnlLayoutItem, 0, 2);
            this.pnlConteudo.Controls.Add(this.label1, 0, 3);
            this.pnlConteudo.Dock = DockStyle.Fill;
            this.pnlConteudo.Location = new Point(453, 0);
            this.pnlConteudo.Margin = new Padding(10, 0, 0, 0);
            this.pnlConteudo.Name = "pnlConteudo";
            this.pnlConteudo.RowCount = 7;
            this.pnlConteudo.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlConteudo.RowStyles.Add(new RowStyle());
            this.pnlConteudo.RowStyles.Add(new RowStyle());
            this.pnlConteudo.RowStyles.Add(new RowStyle());
            this.pnlConteudo.RowStyles.Add(new RowStyle());
            this.pnlConteudo.RowStyles.Add(new RowStyle());
            this.pnlConteudo.RowStyles.Add(new RowStyle());
            this.pnlConteudo.Size = new Size(359, 443);
            this.pnlConteudo.TabIndex = 13;
            // 
            // txtQuantidade
            // 
            this.txtQuantidade.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtQuantidade.BackColor = Color.White;
            this.txtQuantidade.BorderColor = Color.Silver;
            this.txtQuantidade.BorderColorFocused = Color.Silver;
            this.txtQuantidade.BorderStyle = BorderStyle.FixedSingle;
            this.txtQuantidade.BorderWidth = 1;
            this.txtQuantidade.ColorEnabled = Color.White;
            this.txtQuantidade.ColorError = Color.FromArgb(255, 198, 186);
            this.txtQuantidade.ColorFocused = Color.FromArgb(255, 250, 210);
            this.txtQuantidade.DataType = default(Veltatec.Base.Enums.DataType);
            this.txtQuantidade.Decimals = 3;
            this.txtQuantidade.ForeColor = Color.Black;
            this.txtQuantidade.IsEnterTab = false;
            this.txtQuantidade.IsRequired = false;
            this.txtQuantidade.IsSelctAllOnEnter = true;
            this.txtQuantidade.Location = new Point(0, 420);
            this.txtQuantidade.Margin = new Padding(0);
            this.txtQuantidade.Name = "txtQuantidade";
            this.txtQuantidade.PerformTriggerOnKeyEnter = true;
            this.txtQuantidade.ShowTriggerButton = true;
            this.txtQuantidade.Size = new Size(359, 23);
            this.txtQuantidade.TabIndex = 0;
            this.txtQuantidade.TextAlign = HorizontalAlignment.Center;
            this.txtQuantidade.TextMaxLength = 0;
            this.txtQuantidade.ToolTipText = "";
            this.txtQuantidade.ToolTipTitle = "Informação";
            this.txtQuantidade.TriggerImage = null;
            this.txtQuantidade.TextChanged += new EventHandler(this.TxtQuantidade_TextChanged);
            this.txtQuantidade.KeyDown += new KeyEventHandler(this.TxtQuantidade_KeyDown);
            this.txtQuantidade.KeyPress += new KeyPressEventHandler(this.TxtQuantidade_KeyPress);
            // 
            // ImgProduto
            // 
            this.ImgProduto.Dock = DockStyle.Fill;
            this.ImgProduto.Location = new Point(0, 0);
            this.ImgProduto.Margin = new Padding(0, 0, 0, 5);
            this.ImgProduto.Name = "ImgProduto";
            this.ImgProduto.Size = new Size(359, 294);
            this.ImgProduto.SizeMode = PictureBoxSizeMode.Zoom;
            this.ImgProduto.TabIndex = 8;
            this.ImgProduto.TabStop = false;
            // 
            // pnlLayoutTotalItem
            // 
            this.pnlLayoutTotalItem.AutoSize = true;
            this.pnlLayoutTotalItem.ColumnCount = 7;
            this.pnlLayoutTotalItem.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.pnlLayoutTotalItem.ColumnStyles.Add(new ColumnStyle());
            this.pnlLayoutTotalItem.ColumnStyles.Add(new ColumnStyle());
            this.pnlLayoutTotalItem.ColumnStyles.Add(new ColumnStyle());
            this.pnlLayoutTotalItem.ColumnStyles.Add(new ColumnStyle());
            this.pnlLayoutTotalItem.ColumnStyles.Add(new ColumnStyle());
            this.pnlLayoutTotalItem.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.pnlLayoutTotalItem.Controls.Add(this.lblPrecoUnitario, 3, 0);
            this.pnlLayoutTotalItem.Controls.Add(this.label2, 2, 0);
            this.pnlLayoutTotalItem.Controls.Add(this.lblPrecoTotal, 5, 0);
            this.pnlLayoutTotalItem.Controls.Add(this.lblQuantidade, 1, 0);
            this.pnlLayoutTotalItem.Controls.Add(this.label3, 4, 0);
            this.pnlLayoutTotalItem.Dock = DockStyle.Fill;
            this.pnlLayoutTotalItem.Location = new Point(0, 299);
            this.pnlLayoutTotalItem.Margin = new Padding(0, 0, 0, 5);
            this.pnlLayoutTotalItem.Name = "pnlLayoutTotalItem";
            this.pnlLayoutTotalItem.RowCount = 1;
            this.pnlLayoutTotalItem.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlLayoutTotalItem.Size = new Size(359, 17);
            this.pnlLayoutTotalItem.TabIndex = 0;
            // 
            // lblPrecoUnitario
            // 
            this.lblPrecoUnitario.AutoSize = true;
            this.lblPrecoUnitario.Dock = DockStyle.Right;
            this.lblPrecoUnitario.Location = new Point(156, 1);
            this.lblPrecoUnitario.Margin = new Padding(1);
            this.lblPrecoUnitario.Name = "lblPrecoUnitario";
            this.lblPrecoUnitario.Size = new Size(31, 15);
            this.lblPrecoUnitario.TabIndex = 2;
            this.lblPrecoUnitario.Text = "0,00";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(139, 1);
            this.label2.Margin = new Padding(1);
            this.label2.Name = "label2";
            this.label2.Size = new Size(15, 15);
            this.label2.TabIndex = 1;
            this.label2.Text = "X";
            // 
            // lblPrecoTotal
            // 
            this.lblPrecoTotal.AutoSize = true;
            this.lblPrecoTotal.Dock = DockStyle.Left;
            this.lblPrecoTotal.Location = new Point(205, 1);
            this.lblPrecoTotal.Margin = new Padding(1);
            this.lblPrecoTotal.Name = "lblPrecoTotal";
            this.lblPrecoTotal.Size = new Size(31, 15);
            this.lblPrecoTotal.TabIndex = 4;
            this.lblPrecoTotal.Text = "0,00";
            // 
            // lblQuantidade
            // 
            this.lblQuantidade.AutoSize = true;
            this.lblQuantidade.Location = new Point(123, 1);
            this.lblQuantidade.Margin = new Padding(1);
            this.lblQuantidade.Name = "lblQuantidade";
            this.lblQuantidade.Size = new Size(14, 15);
            this.lblQuantidade.TabIndex = 0;
            this.lblQuantidade.Text = "0";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(189, 1);
            this.label3.Margin = new Padding(1);
            this.label3.Name = "label3";
            this.label3.Size = new Size(14, 15);
            this.label3.TabIndex = 3;
            this.label3.Text = "=";
            // 
            // pnlLayoutItem
            // 
            this.pnlLayoutItem.AutoSize = true;
            this.pnlLayoutItem.ColumnCount = 5;
            this.pnlLayoutItem.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.pnlLayoutItem.ColumnStyles.Add(new ColumnStyle());
            this.pnlLayoutItem.ColumnStyles.Add(new ColumnStyle());
            this.pnlLayoutItem.ColumnStyles.Add(new ColumnStyle());
            this.pnlLayoutItem.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.pnlLayoutItem.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.pnlLayoutItem.Controls.Add(this.btnMeio, 2, 0);
            this.pnlLayoutItem.Controls.Add(this.btnMenos, 1, 0);
            this.pnlLayoutItem.Controls.Add(this.btnMais, 3, 0);
            this.pnlLayoutItem.Dock = DockStyle.Fill;
            this.pnlLayoutItem.Location = new Point(0, 321);
            this.pnlLayoutItem.Margin = new Padding(0, 0, 0, 5);
            this.pnlLayoutItem.Name = "pnlLayoutItem";
            this.pnlLayoutItem.RowCount = 1;
            this.pnlLayoutItem.RowStyles.Add(new RowStyle());
            this.pnlLayoutItem.Size = new Size(359, 77);
            this.pnlLayoutItem.TabIndex = 1;
            // 
            // btnMeio
            // 
            this.btnMeio.Cursor = Cursors.Hand;
            this.btnMeio.Location = new Point(142, 1);
            this.btnMeio.Margin = new Padding(5, 1, 5, 1);
            this.btnMeio.Name = "btnMeio";
            this.btnMeio.Size = new Size(75, 75);
            this.btnMeio.TabIndex = 1;
            this.btnMeio.TabStop = false;
            this.btnMeio.Text = "½";
            this.btnMeio.UseVisualStyleBackColor = true;
            this.btnMeio.Click += new EventHandler(this.BtnMeio_Click);
            // 
            // btnMenos
            // 
            this.btnMenos.Cursor = Cursors.Hand;
            this.btnMenos.Location = new Point(61, 1);
            this.btnMenos.Margin = new Padding(1);
            this.btnMenos.Name = "btnMenos";
            this.btnMenos.Size = new Size(75, 75);
            this.btnMenos.TabIndex = 0;
            this.btnMenos.TabStop = false;
            this.btnMenos.Text = "-";
            this.btnMenos.UseVisualStyleBackColor = true;
            this.btnMenos.Click += new EventHandler(this.BtnMenos_Click);
            // 
            // btnMais
            // 
            this.btnMais.Cursor = Cursors.Hand;
            this.btnMais.Location = new Point(223, 1);
            this.btnMais.Margin = new Padding(1);
            this.btnMais.Name = "btnMais";
            this.btnMais.Size = new Size(75, 75);
            this.btnMais.TabIndex = 2;
            this.btnMais.TabStop = false;
            this.btnMais.Text = "+";
            this.btnMais.UseVisualStyleBackColor = true;
            this.btnMais.Click += new EventHandler(this.BtnMais_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = DockStyle.Fill;
            this.label1.Location = new Point(1, 404);
            this.label1.Margin = new Padding(1);
            this.label1.Name = "label1";
            this.label1.Size = new Size(357, 15);
            this.label1.TabIndex = 2;
            this.label1.Text = "<< Entre com a quantidade >>";
            this.label1.TextAlign = ContentAlignment.TopCenter;
            // 
            // pnlLeft
            // 
            this.pnlLeft.ColumnCount = 1;
            this.pnlLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlLeft.Controls.Add(this.txtObservacao, 0, 2);
            this.pnlLeft.Controls.Add(this.lblObservacao, 0, 1);
            this.pnlLeft.Controls.Add(this.pnlTab, 0, 0);
            this.pnlLeft.Dock = DockStyle.Fill;
            this.pnlLeft.Location = new Point(0, 0);
            this.pnlLeft.Margin = new Padding(0);
            this.pnlLeft.Name = "pnlLeft";
            this.pnlLeft.RowCount = 3;
            this.pnlLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlLeft.RowStyles.Add(new RowStyle());
            this.pnlLeft.RowStyles.Add(new RowStyle());
            this.pnlLeft.Size = new Size(443, 443);
            this.pnlLeft.TabIndex = 15;
            // 
            // txtObservacao
            // 
            this.txtObservacao.AcceptsReturn = true;
            this.txtObservacao.BorderColor = Color.Silver;
            this.txtObservacao.BorderColorFocused = Color.Silver;
            this.txtObservacao.BorderStyle = BorderStyle.FixedSingle;
            this.txtObservacao.BorderWidth = 1;
            this.txtObservacao.ColorEnabled = SystemColors.Window;
            this.txtObservacao.ColorError = Color.FromArgb(255, 198, 186);
            this.txtObservacao.ColorFocused = Color.FromArgb(255, 250, 210);
            this.txtObservacao.Dock = DockStyle.Fill;
            this.txtObservacao.IsRequired = false;
            this.txtObservacao.Location = new Point(1, 371);
            this.txtObservacao.Margin = new Padding(1, 5, 1, 1);
            this.txtObservacao.Multiline = true;
            this.txtObservacao.Name = "txtObservacao";
            this.txtObservacao.ScrollBars = ScrollBars.Vertical;
            this.txtObservacao.Size = new Size(441, 71);
            this.txtObservacao.TabIndex = 2;
            this.txtObservacao.TextMaxLength = 0;
            this.txtObservacao.Visible = false;
            // 
            // lblObservacao
            // 
            this.lblObservacao.AutoSize = true;
            this.lblObservacao.Cursor = Cursors.Hand;
            this.lblObservacao.ImageAlign = ContentAlignment.MiddleRight;
            this.lblObservacao.Location = new Point(1, 350);
            this.lblObservacao.Margin = new Padding(1);
            this.lblObservacao.Name = "lblObservacao";
            this.lblObservacao.Size = new Size(92, 15);
            this.lblObservacao.TabIndex = 1;
            this.lblObservacao.Text = "&Observação >>";
            this.lblObservacao.Click += new EventHandler(this.LblObservacao_Click);
            // 
            // pnlTab
            // 
            this.pnlTab.Controls.Add(this.tabAdicionais);
            this.pnlTab.Dock = DockStyle.Fill;
            this.pnlTab.Location = new Point(0, 0);
            this.pnlTab.Margin = new Padding(0);
            this.pnlTab.Name = "pnlTab";
            this.pnlTab.Size = new Size(443, 349);
            this.pnlTab.TabIndex = 0;
            // 
            // tabAdicionais
            // 
            this.tabAdicionais.Controls.Add(this.tbAdicionais);
            this.tabAdicionais.Controls.Add(this.tbRemovedores);
            this.tabAdicionais.Controls.Add(this.tbModificadores);
            this.tabAdicionais.Dock = DockStyle.Fill;
            this.tabAdicionais.Location = new Point(0, 0);
            this.tabAdicionais.Margin = new Padding(0);
            this.tabAdicionais.Name = "tabAdicionais";
            this.tabAdicionais.SelectedIndex = 0;
            this.tabAdicionais.Size = new Size(443, 349);
            this.tabAdicionais.TabIndex = 0;
            this.tabAdicionais.TabStop = false;
            this.tabAdicionais.Selected += new TabControlEventHandler(this.TabAdicionais_Selected);
            // 
            // tbAdicionais
            // 
            this.tbAdicionais.Controls.Add(this.pnlAdicionais);
            this.tbAdicionais.Location = new Point(4, 24);
            this.tbAdicionais.Name = "tbAdicionais";
            this.tbAdicionais.Size = new Size(435, 321);
            this.tbAdicionais.TabIndex = 0;
            this.tbAdicionais.Text = "Adicionar";
            this.tbAdicionais.UseVisualStyleBackColor = true;
            // 
            // pnlAdicionais
            // 
            this.pnlAdicionais.AutoScroll = true;
            this.pnlAdicionais.Dock = DockStyle.Fill;
            this.pnlAdicionais.Location = new Point(0, 0);
            this.pnlAdicionais.Margin = new Padding(0);
            this.pnlAdicionais.Name = "pnlAdicionais";
            this.pnlAdicionais.Padding = new Padding(5);
            this.pnlAdicionais.Size = new Size(435, 321);
            this.pnlAdicionais.TabIndex = 0;
            // 
            // tbRemovedores
            // 
            this.tbRemovedores.Controls.Add(this.pnlRemovedores);
            this.tbRemovedores.Location = new Point(4, 24);
            this.tbRemovedores.Name = "tbRemovedores";
            this.tbRemovedores.Size = new Size(437, 329);
            this.tbRemovedores.TabIndex = 1;
            this.tbRemovedores.Text = "Remover";
            this.tbRemovedores.UseVisualStyleBackColor = true;
            // 
            // pnlRemovedores
            // 
            this.pnlRemovedores.AutoScroll = true;
            this.pnlRemovedores.Dock = DockStyle.Fill;
            this.pnlRemovedores.Location = new Point(0, 0);
            this.pnlRemovedores.Margin = new Padding(0);
            this.pnlRemovedores.Name = "pnlRemovedores";
            this.pnlRemovedores.Padding = new Padding(5);
            this.pnlRemovedores.Size = new Size(437, 329);
            this.pnlRemovedores.TabIndex = 0;
            // 
            // tbModificadores
            // 
            this.tbModificadores.Controls.Add(this.pnlModificadores);
            this.tbModificadores.Location = new Point(4, 24);
            this.tbModificadores.Name = "tbModificadores";
            this.tbModificadores.Size = new Size(437, 329);
            this.tbModificadores.TabIndex = 2;
            this.tbModificadores.Text = "Modificar";
            this.tbModificadores.UseVisualStyleBackColor = true;
            // 
            // pnlModificadores
            // 
            this.pnlModificadores.AutoScroll = true;
            this.pnlModificadores.Dock = DockStyle.Fill;
            this.pnlModificadores.Location = new Point(0, 0);
            this.pnlModificadores.Margin = new Padding(0);
            this.pnlModificadores.Name = "pnlModificadores";
            this.pnlModificadores.Padding = new Padding(5);
            this.pnlModificadores.Size = new Size(437, 329);
            this.pnlModificadores.TabIndex = 1;
            // 
            // pnlTopo
            // 
            this.pnlTopo.AutoSize = true;
            this.pnlTopo.ColumnCount = 2;
            this.pnlTopo.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlTopo.ColumnStyles.Add(new ColumnStyle());
            this.pnlTopo.Controls.Add(this.lblVendedor, 0, 0);
            this.pnlTopo.Controls.Add(this.lblComanda, 1, 0);
            this.pnlTopo.Dock = DockStyle.Top;
            this.pnlTopo.Location = new Point(0, 0);
            this.pnlTopo.Margin = new Padding(0);
            this.pnlTopo.Name = "pnlTopo";
            this.pnlTopo.RowCount = 1;
            this.pnlTopo.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlTopo.Size = new Size(814, 17);
            this.pnlTopo.TabIndex = 13;
            // 
            // lblVendedor
            // 
            this.lblVendedor.AutoSize = true;
            this.lblVendedor.Cursor = Cursors.Hand;
            this.lblVendedor.Dock = DockStyle.Fill;
            this.lblVendedor.Location = new Point(1, 1);
            this.lblVendedor.Margin = new Padding(1);
            this.lblVendedor.Name = "lblVendedor";
            this.lblVendedor.Size = new Size(749, 15);
            this.lblVendedor.TabIndex = 1;
            this.lblVendedor.Text = "Vendedor";
            this.lblVendedor.Click += new EventHandler(this.LblVendedor_Click);
            // 
            // lblComanda
            // 
            this.lblComanda.AutoSize = true;
            this.lblComanda.Dock = DockStyle.Right;
            this.lblComanda.Location = new Point(752, 1);
            this.lblComanda.Margin = new Padding(1);
            this.lblComanda.Name = "lblComanda";
            this.lblComanda.Size = new Size(61, 15);
            this.lblComanda.TabIndex = 0;
            this.lblComanda.Text = "Comanda";
            // 
            // FrmAtendimentoMesaIncluiItem
            // 
            this.ClientSize = new Size(836, 609);
            this.Name = "FrmAtendimentoMesaIncluiItem";
            this.Shown += new EventHandler(this.FrmAtendimentoMesaIncluiItem_Shown);
            this.Paint += new PaintEventHandler(this.FrmAtendimentoMesaIncluiItem_Paint);
            this.KeyDown += new KeyEventHandler(this.FrmAtendimentoMesaIncluiItem_KeyDown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlLayout2.ResumeLayout(false);
            this.pnlLayout2.PerformLayout();
            this.pnlConteudo.ResumeLayout(false);
            this.pnlConteudo.PerformLayout();
            ((ISupportInitialize)(this.ImgProduto)).EndInit();
            this.pnlLayoutTotalItem.ResumeLayout(false);
            this.pnlLayoutTotalItem.PerformLayout();
            this.pnlLayoutItem.ResumeLayout(false);
            this.pnlLeft.ResumeLayout(false);
            this.pnlLeft.PerformLayout();
            this.pnlTab.ResumeLayout(false);
            this.tabAdicionais.ResumeLayout(false);
            this.tbAdicionais.ResumeLayout(false);
            this.tbRemovedores.ResumeLayout(false);
            this.tbModificadores.ResumeLayout(false);
            this.pnlTopo.ResumeLayout(false);
            this.pnlTopo.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
