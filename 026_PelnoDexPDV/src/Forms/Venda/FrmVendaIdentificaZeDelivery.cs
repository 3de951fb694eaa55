/*
 * A modal dialog that records a delivery order code, freight, delivery fee and order date on a
 * sale. The static entry point builds the form around the sale, shows it over the main window and
 * reports whether the user confirmed. When shown, the code box is filled from the sale's existing
 * order id. Confirming, by the button or by Enter in the date box, runs one validation path, hands
 * the values to the sale business layer and closes the dialog with OK.
 */
namespace PelnoDex.PDV.Forms.Venda {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
    using PelnoDex.PDV.Business.Operacoes.Venda;
    using PelnoDex.PDV.Gui.Forms;
    using System.Reflection;
    using PelnoDex.PDV.Sistema;
    using Veltatec.Base.Enums;
    using Veltatec.Base.Utils;
    using Veltatec.Util.Lib.Windows.Controls;
    using Veltatec.Win.UI.Utils;
    using PelnoDex.PDV.Business.Operacoes.Delivery;

    public class FrmVendaIdentificaZeDelivery : FrmDialogConfirm {

        /// <summary>
        /// Set only by the constructor that takes a sale; the parameterless constructor leaves it
        /// null, and the Shown handler skips filling when it is null.
        /// </summary>
        private readonly VendaVO venda = null;
        private TableLayoutPanel pnlLayout;
        private Label lblCodigoZe;
        private PTextBox txtCodigoZe;
        private Label lblFrete;
        private Label lblTaxaEntrega;
        private PTextBox txtFrete;
        private PTextBox txtTaxaEntrega;
        private Label lblDataPedido;
        private PTextBox txtDataPedido;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Returns true only when Confirmar set DialogResult to OK; any other close returns false.
        /// The using block disposes the form once the dialog returns.
        /// </summary>
        public static bool IdenfificarCodigoZeDelivery(VendaVO venda) {
            using (var frm = new FrmVendaIdentificaZeDelivery(venda)) {
                DialogResult dr = frm.ShowDialog(Global.FrmMain);
                return dr == DialogResult.OK;
            }
        }

        public FrmVendaIdentificaZeDelivery() {
            InitializeComponent();
            InitComponent();
        }

        public FrmVendaIdentificaZeDelivery(VendaVO venda) : this() {
            this.venda = venda;
        }

        private void InitComponent() {
            this.Title = "Identificação Zé Delivery";
            this.ActiveControl = this.txtCodigoZe;
            // Runs from the parameterless constructor before venda is assigned, so the label is
            // computed with venda still null.
            this.lblCodigoZe.Text = DeliveryBusiness.GetProviderDisplayShortName(venda) + ":";
            this.pnlLayout.Font = new Font(this.Font.Name, FONT_SIZE_LARGE, FontStyle.Regular);
            ControlUtils.SetAutoSizeModelWhithAllParents(this.pnlLayout, AutoSizeMode.GrowAndShrink);
            this.BtnConfirmar.Click += new EventHandler(BtnConfirmar_Click);
        }

        private void FrmVendaIdentificaZeDelivery_Shown(object sender, EventArgs e) {
            try {
                if (venda != null) {
                    // Filled here rather than in InitComponent because venda is assigned only
                    // after InitComponent has run.
                    this.txtCodigoZe.Text = venda.DeliveryPedidoId;
                    this.txtCodigoZe.SelectAll();
                }
            } catch (Exception ex) {
                this.ShowError(ex);
            }
        }

        /// <summary>
        /// Evento que confirma o pedido
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnConfirmar_Click(object sender, EventArgs e) {
            try {
                Confirmar();
            } catch (Exception ex) {
                this.AnalisarExcecao(ex);
            }
        }

        private void TxtDataPedido_KeyDown(object sender, KeyEventArgs e) {
            try {
                if (e.KeyCode == Keys.Return) {
                    e.Handled = true;
                    Confirmar();
                }
            } catch (Exception ex) {
                this.AnalisarExcecao(ex);
            }
        }

        private void Confirmar() {
            var numero = this.txtCodigoZe.Text.Trim();
            if (!StringUtils.HasOnlyNumericChars(numero)) {
                this.ShowWarning(MethodBase.GetCurrentMethod(), DeliveryBusiness.GetPedidoZeDeliveryComCodigoInvalidoMsg(numero) ?? "");
                this.txtCodigoZe.Focus();
                return;
            }

            // An empty code passes this check and is turned into null below; for example
            // "12345678" (8 digits) is rejected, while "123456789" is accepted.
            if (numero.Length > 0 && numero.Length != 9) {
                this.ShowWarning(MethodBase.GetCurrentMethod(), DeliveryBusiness.GetPedidoZeDeliveryComTamanhoCodigoInvalidoMsg(numero) ?? "");
                this.txtCodigoZe.Focus();
                return;
            }

            numero = numero == string.Empty ? null : numero;
            decimal frete = this.txtFrete.ValueAsDecimal();
            decimal taxaEntrega = this.txtTaxaEntrega.ValueAsDecimal();
            DateTime? dataPedido = this.txtDataPedido.ValueAsDateTime();

            // DialogResult is set only after this call, so if it throws, the dialog stays open and
            // the error goes to AnalisarExcecao in the calling handler.
            VendaBusiness.AtribuirDelivery(this.venda, numero, (string)null, dataPedido, 1, frete, taxaEntrega, true);
            this.DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only txtDataPedido gets a KeyDown handler, so Enter confirms only from the date box; the
        /// other boxes have IsEnterTab set.
        /// </summary>
        private void InitializeComponent() {
            this.pnlLayout = new TableLayoutPanel();
            this.txtCodigoZe = new PTextBox();
            this.lblCodigoZe = new Label();
            this.lblFrete = new Label();
            this.lblTaxaEntrega = new Label();
            this.txtFrete = new PTextBox();
            this.txtTaxaEntrega = new PTextBox();
            this.lblDataPedido = new Label();
            this.txtDataPedido = new PTextBox();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new Size(490, 252);
            // 
            // titleBar
            // 
            this.titleBar.Size = new Size(490, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new Size(490, 164);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new Point(0, 196);
            this.bottomBar.Size = new Size(490, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 2;
            this.pnlLayout.ColumnStyles.Add(new ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.txtCodigoZe, 1, 0);
            this.pnlLayout.Controls.Add(this.lblCodigoZe, 0, 0);
            this.pnlLayout.Controls.Add(this.lblFrete, 0, 1);
            this.pnlLayout.Controls.Add(this.lblTaxaEntrega, 0, 2);
            this.pnlLayout.Controls.Add(this.txtFrete, 1, 1);
            this.pnlLayout.Controls.Add(this.txtTaxaEntrega, 1, 2);
            this.pnlLayout.Controls.Add(this.lblDataPedido, 0, 3);
            this.pnlLayout.Controls.Add(this.txtDataPedido, 1, 3);
            this.pnlLayout.Dock = DockStyle.Fill;
            this.pnlLayout.Location = new Point(10, 10);
            this.pnlLayout.Margin = new Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.Padding = new Padding(0, 10, 0, 10);
            this.pnlLayout.RowCount = 5;
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.pnlLayout.Size = new Size(470, 144);
            this.pnlLayout.TabIndex = 0;
            // 
            // txtCodigoZe
            // 
            this.txtCodigoZe.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtCodigoZe.BorderColor = Color.Silver;
            this.txtCodigoZe.BorderColorFocused = Color.Silver;
            this.txtCodigoZe.BorderStyle = BorderStyle.FixedSingle;
            this.txtCodigoZe.BorderWidth = 1;
            this.txtCodigoZe.ColorEnabled = SystemColors.Window;
            this.txtCodigoZe.ColorError = Color.FromArgb(255, 198, 186);
            this.txtCodigoZe.ColorFocused = Color.FromArgb(255, 250, 210);
            this.txtCodigoZe.DataType = DataType.Text;
            this.txtCodigoZe.Decimals = 2;
            this.txtCodigoZe.IsEnterTab = true;
            this.txtCodigoZe.IsRequired = false;
            this.txtCodigoZe.IsSelctAllOnEnter = true;
            this.txtCodigoZe.Location = new Point(136, 13);
            this.txtCodigoZe.Name = "txtCodigoZe";
            this.txtCodigoZe.Size = new Size(331, 23);
            this.txtCodigoZe.TabIndex = 4;
            this.txtCodigoZe.TextMaxLength = 0;
            // 
            // lblCodigoZe
            // 
            this.lblCodigoZe.AutoSize = true;
            this.lblCodigoZe.Dock = DockStyle.Right;
            this.lblCodigoZe.Location = new Point(63, 11);
            this.lblCodigoZe.Margin = new Padding(3, 1, 3, 1);
            this.lblCodigoZe.Name = "lblCodigoZe";
            this.lblCodigoZe.Size = new Size(67, 27);
            this.lblCodigoZe.TabIndex = 0;
            this.lblCodigoZe.Text = "Pedido Zé:";
            this.lblCodigoZe.TextAlign = ContentAlignment.MiddleRight;
            // 
            // lblFrete
            // 
            this.lblFrete.AutoSize = true;
            this.lblFrete.Dock = DockStyle.Right;
            this.lblFrete.Location = new Point(64, 42);
            this.lblFrete.Margin = new Padding(3);
            this.lblFrete.Name = "lblFrete";
            this.lblFrete.Size = new Size(66, 23);
            this.lblFrete.TabIndex = 1;
            this.lblFrete.Text = "Frete (R$):";
            this.lblFrete.TextAlign = ContentAlignment.MiddleRight;
            // 
            // lblTaxaEntrega
            // 
            this.lblTaxaEntrega.AutoSize = true;
            this.lblTaxaEntrega.Dock = DockStyle.Right;
            this.lblTaxaEntrega.Location = new Point(3, 71);
            this.lblTaxaEntrega.Margin = new Padding(3);
            this.lblTaxaEntrega.Name = "lblTaxaEntrega";
            this.lblTaxaEntrega.Size = new Size(127, 23);
            this.lblTaxaEntrega.TabIndex = 2;
            this.lblTaxaEntrega.Text = "Taxa de Entrega (R$):";
            this.lblTaxaEntrega.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtFrete
            // 
            this.txtFrete.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtFrete.BorderColor = Color.Silver;
            this.txtFrete.BorderColorFocused = Color.Silver;
            this.txtFrete.BorderStyle = BorderStyle.FixedSingle;
            this.txtFrete.BorderWidth = 1;
            this.txtFrete.ColorEnabled = SystemColors.Window;
            this.txtFrete.ColorError = Color.FromArgb(255, 198, 186);
            this.txtFrete.ColorFocused = Color.FromArgb(255, 250, 210);
            this.txtFrete.DataType = DataType.Money;
            this.txtFrete.Decimals = 2;
            this.txtFrete.IsEnterTab = true;
            this.txtFrete.IsRequired = false;
            this.txtFrete.IsSelctAllOnEnter = true;
            this.txtFrete.Location = new Point(136, 42);
            this.txtFrete.Name = "txtFrete";
            this.txtFrete.Size = new Size(331, 23);
            this.txtFrete.TabIndex = 5;
            this.txtFrete.Text = "0,00";
            this.txtFrete.TextMaxLength = 0;
            // 
            // txtTaxaEntrega
            // 
            this.txtTaxaEntrega.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtTaxaEntrega.BorderColor = Color.Silver;
            this.txtTaxaEntrega.BorderColorFocused = Color.Silver;
            this.txtTaxaEntrega.BorderStyle = BorderStyle.FixedSingle;
            this.txtTaxaEntrega.BorderWidth = 1;
            this.txtTaxaEntrega.ColorEnabled = SystemColors.Window;
            this.txtTaxaEntrega.ColorError = Color.FromArgb(255, 198, 186);
            this.txtTaxaEntrega.ColorFocused = Color.FromArgb(255, 250, 210);
            this.txtTaxaEntrega.DataType = DataType.Money;
            this.txtTaxaEntrega.Decimals = 2;
            this.txtTaxaEntrega.IsEnterTab = true;
            this.txtTaxaEntrega.IsRequired = false;
            this.txtTaxaEntrega.IsSelctAllOnEnter = true;
            this.txtTaxaEntrega.Location = new Point(136, 71);
            this.txtTaxaEntrega.Name = "txtTaxaEntrega";
            this.txtTaxaEntrega.Size = new Size(331, 23);
            this.txtTaxaEntrega.TabIndex = 6;
            this.txtTaxaEntrega.Text = "0,00";
            this.txtTaxaEntrega.TextMaxLength = 0;
            // 
            // lblDataPedido
            // 
            this.lblDataPedido.AutoSize = true;
            this.lblDataPedido.Dock = DockStyle.Right;
            this.lblDataPedido.Location = new Point(34, 100);
            this.lblDataPedido.Margin = new Padding(3);
            this.lblDataPedido.Name = "lblDataPedido";
            this.lblDataPedido.Size = new Size(96, 23);
            this.lblDataPedido.TabIndex = 3;
            this.lblDataPedido.Text = "Data do Pedido:";
            this.lblDataPedido.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtDataPedido
            // 
            this.txtDataPedido.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtDataPedido.BorderColor = Color.Silver;
            this.txtDataPedido.BorderColorFocused = Color.Silver;
            this.txtDataPedido.BorderStyle = BorderStyle.FixedSingle;
            this.txtDataPedido.BorderWidth = 1;
            this.txtDataPedido.ColorEnabled = SystemColors.Window;
            this.txtDataPedido.ColorError = Color.FromArgb(255, 198, 186);
            this.txtDataPedido.ColorFocused = Color.FromArgb(255, 250, 210);
            this.txtDataPedido.DataType = DataType.Date;
            this.txtDataPedido.Decimals = 2;
            this.txtDataPedido.InsertKeyMode = InsertKeyMode.Overwrite;
            this.txtDataPedido.IsEnterTab = true;
            this.txtDataPedido.IsRequired = false;
            this.txtDataPedido.IsSelctAllOnEnter = true;
            this.txtDataPedido.Location = new Point(136, 100);
            this.txtDataPedido.Mask = "00/00/0000";
            this.txtDataPedido.Name = "txtDataPedido";
            this.txtDataPedido.Size = new Size(331, 23);
            this.txtDataPedido.TabIndex = 7;
            this.txtDataPedido.TextMaxLength = 0;
            this.txtDataPedido.KeyDown += new KeyEventHandler(this.TxtDataPedido_KeyDown);
            // 
            // FrmVendaIdentificaZeDelivery
            // 
            this.ClientSize = new Size(492, 254);
            this.Name = "FrmVendaIdentificaZeDelivery";
            this.Shown += new EventHandler(this.FrmVendaIdentificaZeDelivery_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
