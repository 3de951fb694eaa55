/*
 * Renders one line of a sales receipt. The top row holds the item number and description; an
 * optional row holds the comanda, date-time and seller; a third row holds code, quantity, unit,
 * unit price, discount and net total; an optional promotion banner sits below. Each public
 * property stores its value in a backing field and writes formatted text to its label through a
 * private setter, so getters return raw values while labels show formatted ones. The constructor
 * builds the designer layout and then runs InitComponent, which sets fonts and colors, hides the
 * optional parts and loads the unit-price decimal places. Because of that order, Preco formats
 * with the configured decimal places whenever it is set after construction. AplicarCorCancelamento
 * and AplicarCorDesconto recolor the main labels afterwards.
 */
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Theme;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Helpers;

namespace PelnoDex.PDV.Gui.UserControls.GridRow
{
    public class UcGridItemCupom : UserControl
    {
        #region variables

        private string item;
        private string codigo;
        private string descricao;
        private string unidade;
        private decimal quantidade;
        private decimal descontoValor;
        private decimal preco;
        private decimal precoTotalLiquido;
        private string comanda;
        private string vendedor;
        private string dataHora;
        private bool isPromocao;

        /// <summary>
        /// Starts at 2 and is replaced in InitComponent from AppConfig.Ambiente. Only the unit
        /// price uses it; the discount and net total are always formatted with 2 places.
        /// </summary>
        private int casasDecimaisPrecoUnitario = 2;

        #endregion

        #region properties

        public string Item
        {
            get => item;
            set => SetItem(value);
        }
        public string Codigo
        {
            get => codigo;
            set => SetCodigo(value);
        }
        public string Descricao
        {
            get => descricao;
            set => SetDescricao(value);
        }
        public string Unidade
        {
            get => unidade;
            set => SetUnidade(value);
        }
        public decimal Quantidade
        {
            get => quantidade;
            set => SetQuantidade(value);
        }
        public decimal DescontoValor
        {
            get => descontoValor;
            set => SetDescontoValor(value);
        }
        public decimal Preco
        {
            get => preco;
            set => SetPreco(value);
        }
        public decimal PrecoTotalLiquido
        {
            get => precoTotalLiquido;
            set => SetPrecoTotalLiquido(value);
        }
        public string Comanda
        {
            get => comanda;
            set => SetComanda(value);
        }
        public string Vendedor
        {
            get => vendedor;
            set => SetVendedor(value);
        }
        public string DataHora
        {
            get => dataHora;
            set => SetDataHora(value);
        }
        public bool IsPromocaoAtiva
        {
            get => isPromocao;
            set => SetIsPromocao(value);
        }

        /// <summary>
        /// Read from the shared environment on every access, so colors come from whatever theme is
        /// current when InitComponent or AplicarCorDesconto runs.
        /// </summary>
        [Browsable(false)]
        private VeltatecColorTheme Tema => VeltatecColorThemeEnviroment.Tema;

        #endregion

        #region components

        private IContainer components = null;

        private TableLayoutPanel pnlLayout;
        private Label lblItem;
        private Label lblCodigo;
        private Label lblDescricao;
        private Label lblQtde;
        private Label lblUnidade;
        private Label lblX;
        private Label lblPrecoUnitario;
        private Label lblPrecoTotalLiquido;
        private Label lblDataHora;
        private Label lblComandaDescricao;
        private Label lblVendedorNome;
        private Label lblDescontoValor;
        private Label lblPromocao;
        private TableLayoutPanel pnlLayoutComanda;
        private Label lblComandaDescricaoInfo;

        #endregion

        #region constructors

        public UcGridItemCupom()
        {
            InitializeComponent();
            InitComponent();
        }

        #endregion

        #region methods

        /// <summary>
        /// Primary labels get a dark gray, secondary ones a lighter gray, and the promotion banner
        /// the theme's featured color. The discount label, promotion banner and comanda panel start
        /// hidden until their setters show them.
        /// </summary>
        private void InitComponent()
        {
            pnlLayout.BackColor = Color.Transparent;
            FontSizeHelper.SetDefaultFontSize(pnlLayout, FontStyle.Regular);
            pnlLayout.AutoSize = true;

            var foreDefaultColor = Color.FromArgb(55, 55, 55);
            FontSizeHelper.SetContentFontSize(lblItem, FontStyle.Bold);
            lblItem.ForeColor = foreDefaultColor;

            FontSizeHelper.SetContentFontSize(lblDescricao, FontStyle.Bold);
            lblDescricao.ForeColor = foreDefaultColor;

            lblPrecoTotalLiquido.Font = new Font(lblPrecoTotalLiquido.Font.Name, 11.75f, FontStyle.Bold);
            lblPrecoTotalLiquido.ForeColor = foreDefaultColor;

            lblDescontoValor.Font = new Font(lblDescontoValor.Font.Name, 9.75f, FontStyle.Bold);
            lblDescontoValor.ForeColor = foreDefaultColor;

            foreDefaultColor = Tema.FontFeaturedColor;
            lblPromocao.Font = new Font(lblPromocao.Font.Name, 11.75f, FontStyle.Bold);
            lblPromocao.ForeColor = foreDefaultColor;
            lblPromocao.Visible = false;

            foreDefaultColor = Color.FromArgb(124, 124, 124);
            lblCodigo.ForeColor = foreDefaultColor;
            lblQtde.ForeColor = foreDefaultColor;
            lblX.ForeColor = foreDefaultColor;
            lblPrecoUnitario.ForeColor = foreDefaultColor;
            lblUnidade.ForeColor = foreDefaultColor;
            lblComandaDescricao.ForeColor = foreDefaultColor;
            lblDataHora.ForeColor = foreDefaultColor;
            lblVendedorNome.ForeColor = foreDefaultColor;

            lblDescontoValor.Visible = false;

            pnlLayoutComanda.Visible = false;

            casasDecimaisPrecoUnitario = AppConfig.Ambiente.CasasDecimaisPrecoUnitario;
        }

        /// <summary>
        /// Neither this method nor AplicarCorDesconto restores the default colors, so whichever
        /// runs last decides how the item, description and total look.
        /// </summary>
        public void AplicarCorCancelamento()
        {
            var foreDefaultColor = Color.Red;
            lblItem.ForeColor = foreDefaultColor;
            lblDescricao.ForeColor = foreDefaultColor;
            lblPrecoTotalLiquido.ForeColor = foreDefaultColor;
        }

        public void AplicarCorDesconto()
        {
            var foreDefaultColor = Tema.FontFeaturedColor;
            lblItem.ForeColor = foreDefaultColor;
            lblDescricao.ForeColor = foreDefaultColor;
            lblPrecoTotalLiquido.ForeColor = foreDefaultColor;
        }

        #endregion

        #region functions

        private void SetItem(string value)
        {
            // The label gets value.PadLeftZero(3), while the next line leaves the field, and
            // therefore the Item getter, holding the unpadded value.
            lblItem.Text = item = value.PadLeftZero(3);
            item = value;
        }
        private void SetCodigo(string value) => lblCodigo.Text = codigo = value;
        private void SetDescricao(string value) => lblDescricao.Text = descricao = value;
        private void SetUnidade(string value) => lblUnidade.Text = unidade = value;
        private void SetQuantidade(decimal value)
        {
            quantidade = value;
            lblQtde.Text = quantidade.FormatDoubleOrLong(3);
        }
        private void SetDescontoValor(decimal value)
        {
            descontoValor = value;
            lblDescontoValor.Text = descontoValor.FormatNumber(2, 0, true);
            // A zero or negative discount hides the label, so the column stays empty for items
            // without a discount.
            lblDescontoValor.Visible = descontoValor > 0;
        }        
        private void SetPreco(decimal value)
        {
            preco = value;
            lblPrecoUnitario.Text = preco.FormatNumber(casasDecimaisPrecoUnitario, 0, true);
        }
        private void SetPrecoTotalLiquido(decimal value)
        {
            precoTotalLiquido = value;
            lblPrecoTotalLiquido.Text = precoTotalLiquido.FormatNumber(2, 0, true);
        }
        private void SetComanda(string value)
        {
            lblComandaDescricao.Text = comanda = value;
            // The panel also holds the date-time and seller labels, so those appear only once
            // Comanda is set. Any value, even an empty string, shows the panel, and nothing hides
            // it again.
            pnlLayoutComanda.Visible = true;
        }
        private void SetVendedor(string value) => lblVendedorNome.Text = vendedor = value;
        private void SetDataHora(string value) => lblDataHora.Text = dataHora = value;
        private void SetIsPromocao(bool value)
        {
            isPromocao = value;
            // Only the banner's visibility changes; label colors are left as they are.
            lblPromocao.Visible = value;
        }

        #endregion

        #region default methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Grid cells are (column, row). Row 0 holds the item number and the description spanning 7
        /// columns, and row 1 holds the comanda panel. Row 2 holds code, quantity, X, unit, unit
        /// price, discount and net total in columns 1 to 7, and row 3 holds the promotion banner
        /// across all 8 columns.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblItem = new System.Windows.Forms.Label();
            this.lblCodigo = new System.Windows.Forms.Label();
            this.lblDescricao = new System.Windows.Forms.Label();
            this.lblPromocao = new System.Windows.Forms.Label();
            this.pnlLayoutComanda = new System.Windows.Forms.TableLayoutPanel();
            this.lblDataHora = new System.Windows.Forms.Label();
            this.lblComandaDescricao = new System.Windows.Forms.Label();
            this.lblComandaDescricaoInfo = new System.Windows.Forms.Label();
            this.lblVendedorNome = new System.Windows.Forms.Label();
            this.lblQtde = new System.Windows.Forms.Label();
            this.lblX = new System.Windows.Forms.Label();
            this.lblUnidade = new System.Windows.Forms.Label();
            this.lblPrecoUnitario = new System.Windows.Forms.Label();
            this.lblPrecoTotalLiquido = new System.Windows.Forms.Label();
            this.lblDescontoValor = new System.Windows.Forms.Label();
            this.pnlLayout.SuspendLayout();
            this.pnlLayoutComanda.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlLayout
            // 
            this.pnlLayout.AutoSize = true;
            this.pnlLayout.ColumnCount = 8;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 65F));
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.lblItem, 0, 0);
            this.pnlLayout.Controls.Add(this.lblCodigo, 1, 2);
            this.pnlLayout.Controls.Add(this.lblDescricao, 1, 0);
            this.pnlLayout.Controls.Add(this.lblPromocao, 0, 3);
            this.pnlLayout.Controls.Add(this.pnlLayoutComanda, 1, 1);
            this.pnlLayout.Controls.Add(this.lblQtde, 2, 2);
            this.pnlLayout.Controls.Add(this.lblX, 3, 2);
            this.pnlLayout.Controls.Add(this.lblUnidade, 4, 2);
            this.pnlLayout.Controls.Add(this.lblPrecoUnitario, 5, 2);
            this.pnlLayout.Controls.Add(this.lblPrecoTotalLiquido, 7, 2);
            this.pnlLayout.Controls.Add(this.lblDescontoValor, 6, 2);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(0, 0);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 5;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.Size = new System.Drawing.Size(478, 86);
            this.pnlLayout.TabIndex = 0;
            // 
            // lblItem
            // 
            this.lblItem.AutoSize = true;
            this.lblItem.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblItem.Location = new System.Drawing.Point(1, 1);
            this.lblItem.Margin = new System.Windows.Forms.Padding(1);
            this.lblItem.Name = "lblItem";
            this.lblItem.Size = new System.Drawing.Size(32, 16);
            this.lblItem.TabIndex = 0;
            this.lblItem.Text = "Item";
            // 
            // lblCodigo
            // 
            this.lblCodigo.AutoSize = true;
            this.lblCodigo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblCodigo.Location = new System.Drawing.Point(35, 47);
            this.lblCodigo.Margin = new System.Windows.Forms.Padding(1);
            this.lblCodigo.Name = "lblCodigo";
            this.lblCodigo.Size = new System.Drawing.Size(98, 16);
            this.lblCodigo.TabIndex = 3;
            this.lblCodigo.Text = "0000000000000";
            this.lblCodigo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblDescricao
            // 
            this.lblDescricao.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlLayout.SetColumnSpan(this.lblDescricao, 7);
            this.lblDescricao.Location = new System.Drawing.Point(35, 1);
            this.lblDescricao.Margin = new System.Windows.Forms.Padding(1);
            this.lblDescricao.Name = "lblDescricao";
            this.lblDescricao.Size = new System.Drawing.Size(442, 16);
            this.lblDescricao.TabIndex = 1;
            this.lblDescricao.Text = "Descrição";
            // 
            // lblPromocao
            // 
            this.lblPromocao.AutoSize = true;
            this.pnlLayout.SetColumnSpan(this.lblPromocao, 8);
            this.lblPromocao.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblPromocao.Location = new System.Drawing.Point(1, 65);
            this.lblPromocao.Margin = new System.Windows.Forms.Padding(1);
            this.lblPromocao.Name = "lblPromocao";
            this.lblPromocao.Size = new System.Drawing.Size(476, 16);
            this.lblPromocao.TabIndex = 9;
            this.lblPromocao.Text = "*** PROMOÇÃO ***";
            this.lblPromocao.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // pnlLayoutComanda
            // 
            this.pnlLayoutComanda.AutoSize = true;
            this.pnlLayoutComanda.ColumnCount = 4;
            this.pnlLayout.SetColumnSpan(this.pnlLayoutComanda, 7);
            this.pnlLayoutComanda.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayoutComanda.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayoutComanda.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayoutComanda.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayoutComanda.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayoutComanda.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayoutComanda.Controls.Add(this.lblDataHora, 2, 0);
            this.pnlLayoutComanda.Controls.Add(this.lblComandaDescricao, 1, 0);
            this.pnlLayoutComanda.Controls.Add(this.lblComandaDescricaoInfo, 0, 0);
            this.pnlLayoutComanda.Controls.Add(this.lblVendedorNome, 3, 0);
            this.pnlLayoutComanda.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlLayoutComanda.Location = new System.Drawing.Point(34, 18);
            this.pnlLayoutComanda.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayoutComanda.Name = "pnlLayoutComanda";
            this.pnlLayoutComanda.Padding = new System.Windows.Forms.Padding(0, 5, 0, 5);
            this.pnlLayoutComanda.RowCount = 1;
            this.pnlLayoutComanda.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayoutComanda.Size = new System.Drawing.Size(444, 28);
            this.pnlLayoutComanda.TabIndex = 2;
            // 
            // lblDataHora
            // 
            this.lblDataHora.AutoSize = true;
            this.lblDataHora.Location = new System.Drawing.Point(140, 6);
            this.lblDataHora.Margin = new System.Windows.Forms.Padding(1);
            this.lblDataHora.Name = "lblDataHora";
            this.lblDataHora.Size = new System.Drawing.Size(91, 16);
            this.lblDataHora.TabIndex = 2;
            this.lblDataHora.Text = "00/00/00 00:00";
            // 
            // lblComandaDescricao
            // 
            this.lblComandaDescricao.AutoSize = true;
            this.lblComandaDescricao.Location = new System.Drawing.Point(72, 6);
            this.lblComandaDescricao.Margin = new System.Windows.Forms.Padding(1);
            this.lblComandaDescricao.Name = "lblComandaDescricao";
            this.lblComandaDescricao.Size = new System.Drawing.Size(66, 16);
            this.lblComandaDescricao.TabIndex = 1;
            this.lblComandaDescricao.Text = "Comanda";
            // 
            // lblComandaDescricaoInfo
            // 
            this.lblComandaDescricaoInfo.AutoSize = true;
            this.lblComandaDescricaoInfo.Location = new System.Drawing.Point(1, 6);
            this.lblComandaDescricaoInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblComandaDescricaoInfo.Name = "lblComandaDescricaoInfo";
            this.lblComandaDescricaoInfo.Size = new System.Drawing.Size(69, 16);
            this.lblComandaDescricaoInfo.TabIndex = 0;
            this.lblComandaDescricaoInfo.Text = "Comanda:";
            // 
            // lblVendedorNome
            // 
            this.lblVendedorNome.AutoSize = true;
            this.lblVendedorNome.Location = new System.Drawing.Point(233, 6);
            this.lblVendedorNome.Margin = new System.Windows.Forms.Padding(1);
            this.lblVendedorNome.Name = "lblVendedorNome";
            this.lblVendedorNome.Size = new System.Drawing.Size(67, 16);
            this.lblVendedorNome.TabIndex = 3;
            this.lblVendedorNome.Text = "Vendedor";
            // 
            // lblQtde
            // 
            this.lblQtde.AutoSize = true;
            this.lblQtde.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblQtde.Location = new System.Drawing.Point(135, 47);
            this.lblQtde.Margin = new System.Windows.Forms.Padding(1);
            this.lblQtde.Name = "lblQtde";
            this.lblQtde.Size = new System.Drawing.Size(48, 16);
            this.lblQtde.TabIndex = 4;
            this.lblQtde.Text = "0";
            this.lblQtde.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblX
            // 
            this.lblX.AutoSize = true;
            this.lblX.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblX.Location = new System.Drawing.Point(185, 47);
            this.lblX.Margin = new System.Windows.Forms.Padding(1);
            this.lblX.Name = "lblX";
            this.lblX.Size = new System.Drawing.Size(15, 16);
            this.lblX.TabIndex = 5;
            this.lblX.Text = "X";
            this.lblX.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblUnidade
            // 
            this.lblUnidade.AutoSize = true;
            this.lblUnidade.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblUnidade.Location = new System.Drawing.Point(202, 47);
            this.lblUnidade.Margin = new System.Windows.Forms.Padding(1);
            this.lblUnidade.Name = "lblUnidade";
            this.lblUnidade.Size = new System.Drawing.Size(27, 16);
            this.lblUnidade.TabIndex = 5;
            this.lblUnidade.Text = "UN";
            this.lblUnidade.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblPrecoUnitario
            // 
            this.lblPrecoUnitario.AutoSize = true;
            this.lblPrecoUnitario.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPrecoUnitario.Location = new System.Drawing.Point(231, 47);
            this.lblPrecoUnitario.Margin = new System.Windows.Forms.Padding(1);
            this.lblPrecoUnitario.Name = "lblPrecoUnitario";
            this.lblPrecoUnitario.Size = new System.Drawing.Size(63, 16);
            this.lblPrecoUnitario.TabIndex = 6;
            this.lblPrecoUnitario.Text = "0,000";
            this.lblPrecoUnitario.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblPrecoTotalLiquido
            // 
            this.lblPrecoTotalLiquido.AutoSize = true;
            this.lblPrecoTotalLiquido.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPrecoTotalLiquido.Location = new System.Drawing.Point(356, 47);
            this.lblPrecoTotalLiquido.Margin = new System.Windows.Forms.Padding(1);
            this.lblPrecoTotalLiquido.Name = "lblPrecoTotalLiquido";
            this.lblPrecoTotalLiquido.Size = new System.Drawing.Size(121, 16);
            this.lblPrecoTotalLiquido.TabIndex = 8;
            this.lblPrecoTotalLiquido.Text = "0,00";
            this.lblPrecoTotalLiquido.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblDescontoValor
            // 
            this.lblDescontoValor.AutoSize = true;
            this.lblDescontoValor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDescontoValor.Location = new System.Drawing.Point(296, 47);
            this.lblDescontoValor.Margin = new System.Windows.Forms.Padding(1);
            this.lblDescontoValor.Name = "lblDescontoValor";
            this.lblDescontoValor.Size = new System.Drawing.Size(58, 16);
            this.lblDescontoValor.TabIndex = 7;
            this.lblDescontoValor.Text = "0,00";
            this.lblDescontoValor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // UcGridItemCupom
            // 
            this.Controls.Add(this.pnlLayout);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "UcGridItemCupom";
            this.Size = new System.Drawing.Size(478, 86);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlLayoutComanda.ResumeLayout(false);
            this.pnlLayoutComanda.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        #endregion
    }
}
