/*
 * A modal dialog that asks for the sale's NumeroNfModelo2SerieD. When shown, it fills the box with
 * the sale's current value. On confirm, it checks that the box is not empty, passes the text to
 * VendaBusiness.AtribuirNumeroNfModelo2SerieD and closes with OK. The static IdentificarNF shows
 * the dialog over Global.FrmMain and reports whether it closed with OK. Pressing Enter in the box
 * goes through the same confirm path as the button.
 */
using System;
using System.Windows.Forms;
using Veltatec.Base.Enums;
using Veltatec.Util.Lib.Windows.Controls;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;
using static Veltatec.Win.UI.Utils.ControlUtils;

namespace PelnoDex.PDV.Forms.Venda
{
    public class FrmIdentificaNfModelo2SerieD : FrmDialogConfirm
    {
        private readonly VendaVO venda;

        private TableLayoutPanel pnlLayout;
        private Label lblNfNumero;
        private PTextBox txtNfNumero;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Returns true only when BtnConfirmar_Click finished without an exception and set OK.
        /// Cancelling or closing the window gives false. The using block disposes the form once
        /// ShowDialog returns.
        /// </summary>
        public static bool IdentificarNF(VendaVO venda)
        {
            using (FrmIdentificaNfModelo2SerieD frm = new FrmIdentificaNfModelo2SerieD(venda))
            {
                DialogResult result = frm.ShowDialog(Global.FrmMain);
                return result.Equals(DialogResult.OK);
            }
        }

        public FrmIdentificaNfModelo2SerieD()
        {
            InitializeComponent();
            InitComponent();
        }

        /// <summary>
        /// venda may be null, and the Shown handler then leaves the box empty.
        /// </summary>
        public FrmIdentificaNfModelo2SerieD(VendaVO venda)
            : this()
        {
            this.venda = venda;
        }

        private void InitComponent()
        {
            this.Title = "Identifica NF";
            // The number box gets focus first, so the operator can type without clicking.
            this.ActiveControl = txtNfNumero;

            this.pnlLayout.Font = new System.Drawing.Font(this.Font.Name, FONT_SIZE_LARGE, System.Drawing.FontStyle.Regular);

            this.pnlLayout.SetAutoSizeModelWhithAllParents(AutoSizeMode.GrowAndShrink);

            // BtnConfirmar comes from FrmDialogConfirm, not from this form's designer code, so its
            // handler is attached here.
            this.BtnConfirmar.Click += BtnConfirmar_Click;
        }

        private void FrmIdentificaNfModelo2SerieD_Shown(object sender, EventArgs e)
        {
            try
            {
                if (venda != null)
                {
                    this.txtNfNumero.Text = venda.NumeroNfModelo2SerieD;
                    // Selecting all lets the first keystroke replace the prefilled number.
                    this.txtNfNumero.SelectAll();
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                // When IsEmpty reports an empty box, the handler returns before assigning
                // anything, so the dialog stays open.
                if (this.txtNfNumero.IsEmpty(this.lblNfNumero))
                {
                    return;
                }

                VendaBusiness.AtribuirNumeroNfModelo2SerieD(venda, this.txtNfNumero.Text);
                // Setting DialogResult closes the modal dialog. If AtribuirNumeroNfModelo2SerieD
                // throws, this line is skipped and the error is shown with the dialog still open.
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void TxtNfNumero_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Char 13 is Enter. Marking it handled stops default processing, and PerformClick runs
            // the same validation and assignment as clicking the button.
            if (e.KeyChar == (char)13)
            {
                e.Handled = true;
                this.BtnConfirmar.PerformClick();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pnlLayout = new TableLayoutPanel();
            this.lblNfNumero = new Label();
            this.txtNfNumero = new PTextBox();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(399, 185);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(399, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(399, 97);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 129);
            this.bottomBar.Size = new System.Drawing.Size(399, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 2;
            this.pnlLayout.ColumnStyles.Add(new ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.lblNfNumero, 0, 1);
            this.pnlLayout.Controls.Add(this.txtNfNumero, 1, 1);
            this.pnlLayout.Dock = DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.Padding = new Padding(0, 10, 0, 10);
            this.pnlLayout.RowCount = 3;
            this.pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.pnlLayout.Size = new System.Drawing.Size(379, 77);
            this.pnlLayout.TabIndex = 2;
            // 
            // lblNfNumero
            // 
            this.lblNfNumero.AutoSize = true;
            this.lblNfNumero.Dock = DockStyle.Fill;
            this.lblNfNumero.Location = new System.Drawing.Point(3, 20);
            this.lblNfNumero.Margin = new Padding(3, 1, 3, 1);
            this.lblNfNumero.Name = "lblNfNumero";
            this.lblNfNumero.Size = new System.Drawing.Size(125, 36);
            this.lblNfNumero.TabIndex = 2;
            this.lblNfNumero.Text = "NF Número:";
            this.lblNfNumero.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtNfNumero
            // 
            this.txtNfNumero.BorderColor = System.Drawing.Color.Silver;
            this.txtNfNumero.BorderStyle = BorderStyle.FixedSingle;
            this.txtNfNumero.BorderWidth = 1;
            this.txtNfNumero.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtNfNumero.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtNfNumero.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtNfNumero.DataType = DataType.Integer;
            this.txtNfNumero.Decimals = 2;
            this.txtNfNumero.Dock = DockStyle.Fill;
            this.txtNfNumero.IsEnterTab = true;
            this.txtNfNumero.IsRequired = false;
            this.txtNfNumero.IsSelctAllOnEnter = true;
            this.txtNfNumero.Location = new System.Drawing.Point(134, 22);
            this.txtNfNumero.Name = "txtNfNumero";
            this.txtNfNumero.Size = new System.Drawing.Size(242, 32);
            this.txtNfNumero.TabIndex = 5;
            this.txtNfNumero.TextMaxLength = 0;
            this.txtNfNumero.KeyPress += new KeyPressEventHandler(this.TxtNfNumero_KeyPress);
            // 
            // FrmIdentificaNfModelo2SerieD
            // 
            this.ClientSize = new System.Drawing.Size(401, 187);
            this.Name = "FrmIdentificaNfModelo2SerieD";
            this.Shown += new EventHandler(this.FrmIdentificaNfModelo2SerieD_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
