/*
 * A WinForms list row that shows one ordered item: a product code and bold description on top, a
 * growing block of extras below it, and a bottom line with time, seller name, quantity × unit
 * price and total. Each public property keeps its raw value in a backing field, and a private Set
 * method writes the formatted text into a label, so getters return the value while labels hold the
 * display string. The constructor runs InitializeComponent and then InitComponent, which restyles
 * fonts, colors and icons. A status icon switches between pending and confirmed based on
 * DataHoraEnvio. A cancel label stays hidden until IsMostrarCancelar is set, and clicking it
 * raises CancelarClick.
 */
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Utils;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PelnoDex.PDV.Gui.UserControls.GridRow
{
    public class UcGridItemAtendimentoItem : Veltatec.Win.UI.Gui.Controls.UcListItem
    {
        private decimal quantidade;
        private decimal precoUnitario;
        private decimal precoTotal;
        private DateTime dataHora;
        private DateTime? dataHoraEnvio;
        private double produtoId;
        private string produtoDescricao;

        private TableLayoutPanel pnlLayout;
        private TableLayoutPanel pnlLayoutProduto;
        private Label lblProduto;
        private TableLayoutPanel pnlLayoutBase;
        private Label lblQuantidade;
        private Label lblVendedorNome;
        private Label lblX;
        private Label lblPrecoUnitario;
        private Label lblPrecoTotal;
        private Label lblDataHora;
        private Label lblCancelar;
        private Label lblAdicional;
        private Label lblAdicionalTipo;
        private TableLayoutPanel pnlLayoutAdicionais;
        private PictureBox imgStatus;
        private FlowLayoutPanel flowLayoutPanel1;
        private Label lblDescricao;

        private IContainer components = null;

        public UcGridItemAtendimentoItem()
        {
            InitializeComponent();
            // This must run after InitializeComponent because it reads fonts and sets properties
            // on labels created there; in the other order those fields would still be null.
            InitComponent();
        }

        private void InitComponent()
        {
            TabStop = false;
            // With TabStop and the Selectable style both off, the row cannot take keyboard focus.
            SetStyle(ControlStyles.Selectable, false);

            Helpers.FontSizeHelper.SetContentFontSize(pnlLayout);

            var colorDark = System.Drawing.Color.FromArgb(55, 55, 55);

            lblProduto.Font = new System.Drawing.Font(lblProduto.Font, System.Drawing.FontStyle.Bold);
            lblProduto.ForeColor = colorDark;
            
            lblDescricao.Font = new System.Drawing.Font(lblDescricao.Font, System.Drawing.FontStyle.Bold);
            lblDescricao.ForeColor = colorDark;
            
            // The font is rebuilt from the name at a fixed 8.25 point size, so these labels do not
            // keep their current size the way the bold product labels do.
            lblAdicionalTipo.Font = new System.Drawing.Font(lblAdicionalTipo.Font.Name, 8.25F, System.Drawing.FontStyle.Bold);
            // The designer placeholder text is cleared so the first AddAdicionalItem starts from
            // an empty label. Otherwise "Tipo" or "Adicionais" would become the first line.
            lblAdicionalTipo.Text = string.Empty;
            lblAdicionalTipo.Visible = false;
            
            lblAdicional.Font = new System.Drawing.Font(lblAdicionalTipo.Font.Name, 8.25F, System.Drawing.FontStyle.Bold);
            lblAdicional.Text = string.Empty;
            lblAdicional.Visible = false;
            
            lblPrecoTotal.Font = new System.Drawing.Font(lblPrecoTotal.Font.Name, 11.75f, System.Drawing.FontStyle.Bold);
            lblPrecoTotal.ForeColor = colorDark;
            
            // The same variable is reused for a lighter gray, which marks the secondary labels
            // below.
            colorDark = System.Drawing.Color.FromArgb(100, 100, 100);

            lblVendedorNome.ForeColor = colorDark;
            lblQuantidade.ForeColor = colorDark;
            lblX.ForeColor = colorDark;
            lblPrecoUnitario.ForeColor = colorDark;
            lblDataHora.ForeColor = colorDark;
            
            // The designer's "." text is removed so only the tinted image shows, inside its 25x16
            // minimum size.
            lblCancelar.Text = string.Empty;
            lblCancelar.Image = Veltatec.Win.UI.Properties.Resources.ImgBtnCancelar.ApplyColorSubstitution(Constants.AtendimentoGourmetColors.CANCELAR_PEDIDO);
            lblCancelar.BackColor = System.Drawing.Color.Transparent;
            lblCancelar.FlatStyle = FlatStyle.Flat;
            lblCancelar.Visible = false;
            
            // The pending icon is the start state until DataHoraEnvio receives a value.
            imgStatus.Image = Veltatec.Win.UI.Properties.Resources.ImgBtnAguardarEnvio.ApplyColorSubstitution();
        }


        /// <summary>
        /// This value is only stored and is never shown in a label.
        /// </summary>
        public double ItemId { get; set; }

        public double ProdutoId
        {
            get { return produtoId; }
            set { SetProdutoId(value); }
        }

        public string ProdutoDescricao
        {
            get { return produtoDescricao; }
            set { SetProdutoDescricao(value); }
        }

        public string VendedorNome
        {
            get { return lblVendedorNome.Text; }
            set { lblVendedorNome.Text = value; }
        }

        public decimal Quantidade
        {
            get { return quantidade; }
            set { SetQuantidade(value); }
        }

        public decimal PrecoUnitario
        {
            get { return precoUnitario; }
            set { SetPrecoUnitario(value); }
        }

        public decimal PrecoTotal
        {
            get { return precoTotal; }
            set { SetPrecoTotal(value); }
        }

        public DateTime DataHora
        {
            get { return dataHora; }
            set { SetDataHora(value); }
        }

        public DateTime? DataHoraEnvio
        {
            get { return dataHoraEnvio; }
            set { SetDataHoraEnvio(value); }
        }

        /// <summary>
        /// Of all the properties, only this one goes through InvokeIfRequired. The other setters
        /// write to their labels directly.
        /// </summary>
        public bool IsMostrarCancelar
        {
            get => GetMostrarCancelar();
            set => SetMostrarCancelar(value);
        }


        private void SetQuantidade(decimal value)
        {
            quantidade = value;
            lblQuantidade.Text = FormaterUtils.FormatDoubleOrLong(value);
        }

        private void SetPrecoUnitario(decimal value)
        {
            precoUnitario = value;
            lblPrecoUnitario.Text = FormaterUtils.FormatDecimal(value);
        }

        private void SetPrecoTotal(decimal value)
        {
            precoTotal = value;
            // The total is set on its own and is not computed from Quantidade × PrecoUnitario, so
            // the caller must keep the three consistent.
            lblPrecoTotal.Text = FormaterUtils.FormatDecimal(value);
        }

        private void SetDataHora(DateTime value)
        {
            dataHora = value;
            // The pattern gives day/month/two-digit year and 24-hour time, which fits the
            // designer's "00/00/00 00:00" width.
            lblDataHora.Text = FormaterUtils.FormatDate(value, "dd/MM/yy HH:mm");
        }

        private void SetDataHoraEnvio(DateTime? value)
        {
            dataHoraEnvio = value;

            // A null value means not yet sent and shows the pending icon; any value shows the
            // confirm icon tinted PEDIDO_ENVIADO. Setting the value back to null restores the
            // pending icon.
            if (dataHoraEnvio.HasValue)
            {
                imgStatus.Image = Veltatec.Win.UI.Properties.Resources.ImgBtnConfirmar
                    .ApplyColorSubstitution(Constants.AtendimentoGourmetColors.PEDIDO_ENVIADO);
            }
            else
                imgStatus.Image = Veltatec.Win.UI.Properties.Resources.ImgBtnAguardarEnvio.ApplyColorSubstitution();
        }

        private void SetProdutoId(double value)
        {
            produtoId = value;
            // Both product setters call FormatProduto, so the two labels refresh whichever one is
            // set first. Until a description arrives, FormatString receives null.
            FormatProduto();
        }

        private void SetProdutoDescricao(string value)
        {
            produtoDescricao = value;
            FormatProduto();
        }

        private bool GetMostrarCancelar() => lblCancelar.InvokeIfRequired(label => label.Visible);
        private void SetMostrarCancelar(bool value) => lblCancelar.InvokeIfRequired(label => label.Visible = value);

        /// <summary>
        /// Each call appends rather than replaces, since nothing here clears these labels. The tipo
        /// is trimmed, so it must not be null. For example, quantity 2, description "queijo" and
        /// valor 3 produce the formatted quantity, a space, "queijo", then the currency in
        /// parentheses. A quantity of 0 drops the number, and the leading space is then trimmed. A
        /// valor of 0 drops the price.
        /// </summary>
        public void AddAdicionalItem(string tipo, string descricao, decimal quantidade, decimal valor)
        {
            string infoAdicional = tipo;
            infoAdicional = (lblAdicionalTipo.Text + NewLine() + infoAdicional.TrimStart().TrimEnd());
            // On the first call the text is "" + newline + tipo, and the trim removes that leading
            // line break.
            lblAdicionalTipo.Text = infoAdicional.TrimStart().TrimEnd();
            lblAdicionalTipo.Visible = !string.IsNullOrEmpty(lblAdicionalTipo.Text);

            infoAdicional = string.Empty;
            if (quantidade > decimal.Zero)
            {
                infoAdicional += FormaterUtils.FormatDoubleOrLong(quantidade);
            }

            infoAdicional += " " + descricao;

            if (valor > decimal.Zero)
            {
                infoAdicional += $" ({FormaterUtils.FormatCurrency(valor)})";
            }

            infoAdicional = (lblAdicional.Text + NewLine() + infoAdicional.TrimStart().TrimEnd());
            lblAdicional.Text = infoAdicional.TrimStart().TrimEnd();
            lblAdicional.Visible = !string.IsNullOrEmpty(lblAdicional.Text);
        }

        private void FormatProduto()
        {
            // The double is printed with the current culture's default formatting.
            lblProduto.Text = produtoId.ToString();
            lblDescricao.Text = FormaterUtils.FormatString(produtoDescricao);
        }

        private static string NewLine(int total = 1) => StringUtils.NewLine(total);

        private void LblCancelar_Click(object sender, EventArgs e)
        {
            // The row itself is passed as sender, so subscribers get the item, not the inner
            // label.
            CancelarClickInvoke(this, e);
        }

        public event EventHandler CancelarClick;

        protected override void Control_MouseClick(object sender, MouseEventArgs e)
        {
            // Clicks on child controls are reported with the row as sender.
            ClickInvoke(this, e);
        }

        private void CancelarClickInvoke(object sender, EventArgs e)
        {
            CancelarClick?.Invoke(sender, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// pnlLayout stacks the product, extras and base rows. On the right, a flow panel spans
        /// those three rows. It flows BottomUp, so the first control added, lblCancelar, sits below
        /// imgStatus.
        /// </summary>
        private void InitializeComponent()
        {
            pnlLayout = new TableLayoutPanel();
            pnlLayoutProduto = new TableLayoutPanel();
            lblProduto = new Label();
            lblDescricao = new Label();
            pnlLayoutBase = new TableLayoutPanel();
            lblDataHora = new Label();
            lblPrecoTotal = new Label();
            lblQuantidade = new Label();
            lblVendedorNome = new Label();
            lblX = new Label();
            lblPrecoUnitario = new Label();
            pnlLayoutAdicionais = new TableLayoutPanel();
            lblAdicionalTipo = new Label();
            lblAdicional = new Label();
            flowLayoutPanel1 = new FlowLayoutPanel();
            lblCancelar = new Label();
            imgStatus = new PictureBox();
            pnlLayout.SuspendLayout();
            pnlLayoutProduto.SuspendLayout();
            pnlLayoutBase.SuspendLayout();
            pnlLayoutAdicionais.SuspendLayout();
            flowLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)imgStatus).BeginInit();
            SuspendLayout();
            // 
            // pnlLayout
            // 
            pnlLayout.AutoSize = true;
            pnlLayout.ColumnCount = 2;
            pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlLayout.ColumnStyles.Add(new ColumnStyle());
            pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            pnlLayout.Controls.Add(pnlLayoutProduto, 0, 0);
            pnlLayout.Controls.Add(pnlLayoutBase, 0, 2);
            pnlLayout.Controls.Add(pnlLayoutAdicionais, 0, 1);
            pnlLayout.Controls.Add(flowLayoutPanel1, 1, 0);
            pnlLayout.Dock = DockStyle.Fill;
            pnlLayout.Location = new System.Drawing.Point(2, 2);
            pnlLayout.Margin = new Padding(0);
            pnlLayout.Name = "pnlLayout";
            pnlLayout.RowCount = 4;
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlLayout.Size = new System.Drawing.Size(418, 67);
            pnlLayout.TabIndex = 0;
            // 
            // pnlLayoutProduto
            // 
            pnlLayoutProduto.AutoSize = true;
            pnlLayoutProduto.ColumnCount = 2;
            pnlLayoutProduto.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 70F));
            pnlLayoutProduto.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlLayoutProduto.Controls.Add(lblProduto, 0, 0);
            pnlLayoutProduto.Controls.Add(lblDescricao, 1, 0);
            pnlLayoutProduto.Dock = DockStyle.Top;
            pnlLayoutProduto.Location = new System.Drawing.Point(0, 0);
            pnlLayoutProduto.Margin = new Padding(0);
            pnlLayoutProduto.Name = "pnlLayoutProduto";
            pnlLayoutProduto.RowCount = 1;
            pnlLayoutProduto.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlLayoutProduto.Size = new System.Drawing.Size(391, 18);
            pnlLayoutProduto.TabIndex = 0;
            // 
            // lblProduto
            // 
            lblProduto.Dock = DockStyle.Fill;
            lblProduto.Location = new System.Drawing.Point(1, 1);
            lblProduto.Margin = new Padding(1);
            lblProduto.Name = "lblProduto";
            lblProduto.Size = new System.Drawing.Size(68, 16);
            lblProduto.TabIndex = 1;
            lblProduto.Text = "Codigo";
            lblProduto.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblDescricao
            // 
            lblDescricao.Dock = DockStyle.Fill;
            lblDescricao.Location = new System.Drawing.Point(71, 1);
            lblDescricao.Margin = new Padding(1);
            lblDescricao.Name = "lblDescricao";
            lblDescricao.Size = new System.Drawing.Size(319, 16);
            lblDescricao.TabIndex = 2;
            lblDescricao.Text = "Descricao";
            // 
            // pnlLayoutBase
            // 
            pnlLayoutBase.AutoSize = true;
            pnlLayoutBase.ColumnCount = 6;
            pnlLayoutBase.ColumnStyles.Add(new ColumnStyle());
            pnlLayoutBase.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlLayoutBase.ColumnStyles.Add(new ColumnStyle());
            pnlLayoutBase.ColumnStyles.Add(new ColumnStyle());
            pnlLayoutBase.ColumnStyles.Add(new ColumnStyle());
            pnlLayoutBase.ColumnStyles.Add(new ColumnStyle());
            pnlLayoutBase.Controls.Add(lblDataHora, 0, 0);
            pnlLayoutBase.Controls.Add(lblPrecoTotal, 5, 0);
            pnlLayoutBase.Controls.Add(lblQuantidade, 2, 0);
            pnlLayoutBase.Controls.Add(lblVendedorNome, 1, 0);
            pnlLayoutBase.Controls.Add(lblX, 3, 0);
            pnlLayoutBase.Controls.Add(lblPrecoUnitario, 4, 0);
            pnlLayoutBase.Dock = DockStyle.Top;
            pnlLayoutBase.Location = new System.Drawing.Point(0, 33);
            pnlLayoutBase.Margin = new Padding(0);
            pnlLayoutBase.Name = "pnlLayoutBase";
            pnlLayoutBase.RowCount = 1;
            pnlLayoutBase.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlLayoutBase.Size = new System.Drawing.Size(391, 18);
            pnlLayoutBase.TabIndex = 2;
            // 
            // lblDataHora
            // 
            lblDataHora.AutoSize = true;
            lblDataHora.Dock = DockStyle.Fill;
            lblDataHora.Location = new System.Drawing.Point(1, 1);
            lblDataHora.Margin = new Padding(1);
            lblDataHora.Name = "lblDataHora";
            lblDataHora.Size = new System.Drawing.Size(83, 16);
            lblDataHora.TabIndex = 0;
            lblDataHora.Text = "00/00/00 00:00";
            // 
            // lblPrecoTotal
            // 
            lblPrecoTotal.AutoSize = true;
            lblPrecoTotal.Dock = DockStyle.Fill;
            lblPrecoTotal.Location = new System.Drawing.Point(315, 1);
            lblPrecoTotal.Margin = new Padding(1);
            lblPrecoTotal.MinimumSize = new System.Drawing.Size(75, 0);
            lblPrecoTotal.Name = "lblPrecoTotal";
            lblPrecoTotal.Size = new System.Drawing.Size(75, 16);
            lblPrecoTotal.TabIndex = 5;
            lblPrecoTotal.Text = "0,00";
            lblPrecoTotal.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblQuantidade
            // 
            lblQuantidade.AutoSize = true;
            lblQuantidade.Dock = DockStyle.Fill;
            lblQuantidade.Location = new System.Drawing.Point(189, 1);
            lblQuantidade.Margin = new Padding(1);
            lblQuantidade.MinimumSize = new System.Drawing.Size(48, 0);
            lblQuantidade.Name = "lblQuantidade";
            lblQuantidade.Size = new System.Drawing.Size(48, 16);
            lblQuantidade.TabIndex = 2;
            lblQuantidade.Text = "0";
            lblQuantidade.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblVendedorNome
            // 
            lblVendedorNome.Dock = DockStyle.Fill;
            lblVendedorNome.Location = new System.Drawing.Point(86, 1);
            lblVendedorNome.Margin = new Padding(1);
            lblVendedorNome.Name = "lblVendedorNome";
            lblVendedorNome.Size = new System.Drawing.Size(101, 16);
            lblVendedorNome.TabIndex = 1;
            lblVendedorNome.Text = "Vendedor";
            // 
            // lblX
            // 
            lblX.AutoSize = true;
            lblX.Dock = DockStyle.Fill;
            lblX.Location = new System.Drawing.Point(239, 1);
            lblX.Margin = new Padding(1);
            lblX.Name = "lblX";
            lblX.Size = new System.Drawing.Size(14, 16);
            lblX.TabIndex = 3;
            lblX.Text = "X";
            lblX.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblPrecoUnitario
            // 
            lblPrecoUnitario.AutoSize = true;
            lblPrecoUnitario.Dock = DockStyle.Fill;
            lblPrecoUnitario.Location = new System.Drawing.Point(255, 1);
            lblPrecoUnitario.Margin = new Padding(1);
            lblPrecoUnitario.MinimumSize = new System.Drawing.Size(58, 0);
            lblPrecoUnitario.Name = "lblPrecoUnitario";
            lblPrecoUnitario.Size = new System.Drawing.Size(58, 16);
            lblPrecoUnitario.TabIndex = 4;
            lblPrecoUnitario.Text = "0,00";
            // 
            // pnlLayoutAdicionais
            // 
            pnlLayoutAdicionais.AutoSize = true;
            pnlLayoutAdicionais.ColumnCount = 2;
            pnlLayoutAdicionais.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 70F));
            pnlLayoutAdicionais.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlLayoutAdicionais.Controls.Add(lblAdicionalTipo, 0, 0);
            pnlLayoutAdicionais.Controls.Add(lblAdicional, 1, 0);
            pnlLayoutAdicionais.Dock = DockStyle.Top;
            pnlLayoutAdicionais.Location = new System.Drawing.Point(0, 18);
            pnlLayoutAdicionais.Margin = new Padding(0);
            pnlLayoutAdicionais.Name = "pnlLayoutAdicionais";
            pnlLayoutAdicionais.RowCount = 1;
            pnlLayoutAdicionais.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlLayoutAdicionais.Size = new System.Drawing.Size(391, 15);
            pnlLayoutAdicionais.TabIndex = 1;
            // 
            // lblAdicionalTipo
            // 
            lblAdicionalTipo.AutoSize = true;
            lblAdicionalTipo.Dock = DockStyle.Fill;
            lblAdicionalTipo.Location = new System.Drawing.Point(1, 1);
            lblAdicionalTipo.Margin = new Padding(1);
            lblAdicionalTipo.Name = "lblAdicionalTipo";
            lblAdicionalTipo.Size = new System.Drawing.Size(68, 13);
            lblAdicionalTipo.TabIndex = 0;
            lblAdicionalTipo.Text = "Tipo";
            lblAdicionalTipo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblAdicional
            // 
            lblAdicional.Dock = DockStyle.Fill;
            lblAdicional.Location = new System.Drawing.Point(71, 1);
            lblAdicional.Margin = new Padding(1);
            lblAdicional.Name = "lblAdicional";
            lblAdicional.Size = new System.Drawing.Size(319, 13);
            lblAdicional.TabIndex = 1;
            lblAdicional.Text = "Adicionais";
            lblAdicional.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // flowLayoutPanel1
            // 
            flowLayoutPanel1.AutoSize = true;
            flowLayoutPanel1.Controls.Add(lblCancelar);
            flowLayoutPanel1.Controls.Add(imgStatus);
            flowLayoutPanel1.Dock = DockStyle.Right;
            flowLayoutPanel1.FlowDirection = FlowDirection.BottomUp;
            flowLayoutPanel1.Location = new System.Drawing.Point(391, 0);
            flowLayoutPanel1.Margin = new Padding(0);
            flowLayoutPanel1.Name = "flowLayoutPanel1";
            pnlLayout.SetRowSpan(flowLayoutPanel1, 3);
            flowLayoutPanel1.Size = new System.Drawing.Size(27, 51);
            flowLayoutPanel1.TabIndex = 7;
            // 
            // lblCancelar
            // 
            lblCancelar.AutoSize = true;
            lblCancelar.Cursor = Cursors.Hand;
            lblCancelar.Location = new System.Drawing.Point(1, 34);
            lblCancelar.Margin = new Padding(1);
            lblCancelar.MinimumSize = new System.Drawing.Size(25, 16);
            lblCancelar.Name = "lblCancelar";
            lblCancelar.Size = new System.Drawing.Size(25, 16);
            lblCancelar.TabIndex = 2;
            lblCancelar.Text = ".";
            lblCancelar.Click += new EventHandler(LblCancelar_Click);
            // 
            // imgStatus
            // 
            imgStatus.Location = new System.Drawing.Point(1, 16);
            imgStatus.Margin = new Padding(1);
            imgStatus.MinimumSize = new System.Drawing.Size(25, 16);
            imgStatus.Name = "imgStatus";
            imgStatus.Size = new System.Drawing.Size(25, 16);
            imgStatus.SizeMode = PictureBoxSizeMode.Zoom;
            imgStatus.TabIndex = 6;
            imgStatus.TabStop = false;
            // 
            // UcGridItemAtendimentoItem
            // 
            Controls.Add(pnlLayout);
            Name = "UcGridItemAtendimentoItem";
            Padding = new Padding(2);
            Size = new System.Drawing.Size(422, 71);
            pnlLayout.ResumeLayout(false);
            pnlLayout.PerformLayout();
            pnlLayoutProduto.ResumeLayout(false);
            pnlLayoutBase.ResumeLayout(false);
            pnlLayoutBase.PerformLayout();
            pnlLayoutAdicionais.ResumeLayout(false);
            pnlLayoutAdicionais.PerformLayout();
            flowLayoutPanel1.ResumeLayout(false);
            flowLayoutPanel1.PerformLayout();
            ((ISupportInitialize)imgStatus).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
