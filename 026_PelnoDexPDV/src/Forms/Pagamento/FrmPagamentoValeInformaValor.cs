/*
 * Asks for a voucher amount in a modal dialog. The static InformarValorVale sizes the dialog to
 * its parent, shows it and returns the amount through the out parameter, but only when the dialog
 * closes with OK. The confirm button and the Enter key both go through Confirmar, which keeps the
 * dialog open while the amount field is empty. Escape closes the form.
 */
using Veltatec.Base.Enums;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Utils;
using System;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Pagamento
{
    public class FrmPagamentoValeInformaValor : FrmDialogConfirm
    {
        #region ATRIBUTOS

        TableLayoutPanel pnlLayout;
        Label lblValor;
        PTextBox txtValor;
        System.ComponentModel.IContainer components = null;

        #endregion

        #region PROPRIEDADES

        /// <summary>
        /// Read while the dialog is still inside its using block, after it closes and before it is
        /// disposed.
        /// </summary>
        decimal ValorVale => txtValor.DecimalValue;

        #endregion

        #region METODOS

        public static bool InformarValorVale(Form parent, out decimal valorVale)
        {
            // Starts at 0, so cancelling yields false.
            valorVale = default;

            using (var f = new FrmPagamentoValeInformaValor())
            {
                f.Width = parent.Width;
                f.Height = parent.Height;

                if (f.ShowDialog(parent) == DialogResult.OK)
                    valorVale = f.ValorVale;
            }

            // An amount of zero returns false even after OK.
            return valorVale > 0;
        }

        #endregion

        #region CONSTRUTOR

        public FrmPagamentoValeInformaValor()
        {
            InitializeComponent();
            InitComponents();
        }

        void InitComponents()
        {
            Title = "Pagamento com Vale";
            ActiveControl = txtValor;

            // Enlarges the font of every control inside the layout panel.
            FontSizeHelper.SetLargeFontSize(pnlLayout, System.Drawing.FontStyle.Regular);

            BtnConfirmar.Click += BtnConfirmar_Click;
        }

        #endregion

        #region EVENTOS

        void BtnConfirmar_Click(System.Object sender, EventArgs e)
        {
            try
            {
                Confirmar();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Replaces the base key handling so Escape closes the dialog.
        /// </summary>
        public override void OnFormKeyPress(object sender, KeyPressEventArgs e)
        {
            ControlUtils.CloseFormWhenEscapeKeyPress(this, e);
        }

        void TxtValor_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                if (e.KeyChar == '\r')
                {
                    // Marks the Enter key as handled so the text box does not process it further,
                    // and confirms directly.
                    e.Handled = true;
                    Confirmar();
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        void Confirmar()
        {
            // When the helper reports the field empty, DialogResult stays unset and the dialog
            // remains open.
            if (PdvControlUtils.IsEmpty(txtValor, lblValor))
                return;

            // Setting DialogResult on a modal form closes it and ends ShowDialog with OK.
            DialogResult = DialogResult.OK;
        }

        #endregion

        #region DESIGNER

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The 50% outer rows and columns centre the label and amount box. The amount starts at
        /// "0,00", and the Enter handler is wired to the box here.
        /// </summary>
        void InitializeComponent()
        {
            pnlLayout = new TableLayoutPanel();
            txtValor = new PTextBox();
            lblValor = new Label();
            pnlMain.SuspendLayout();
            pnlContent.SuspendLayout();
            pnlLayout.SuspendLayout();
            SuspendLayout();
            // 
            // pnlMain
            // 
            pnlMain.Size = new System.Drawing.Size(494, 210);
            // 
            // titleBar
            // 
            titleBar.Size = new System.Drawing.Size(494, 32);
            // 
            // pnlContent
            // 
            pnlContent.Controls.Add(pnlLayout);
            pnlContent.Size = new System.Drawing.Size(494, 122);
            // 
            // bottomBar
            // 
            bottomBar.Location = new System.Drawing.Point(0, 154);
            bottomBar.Size = new System.Drawing.Size(494, 56);
            // 
            // pnlLayout
            // 
            pnlLayout.ColumnCount = 4;
            pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            pnlLayout.ColumnStyles.Add(new ColumnStyle());
            pnlLayout.ColumnStyles.Add(new ColumnStyle());
            pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            pnlLayout.Controls.Add(txtValor, 2, 1);
            pnlLayout.Controls.Add(lblValor, 1, 1);
            pnlLayout.Dock = DockStyle.Fill;
            pnlLayout.Location = new System.Drawing.Point(10, 10);
            pnlLayout.Margin = new Padding(1);
            pnlLayout.Name = "pnlLayout";
            pnlLayout.RowCount = 3;
            pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            pnlLayout.Size = new System.Drawing.Size(474, 102);
            pnlLayout.TabIndex = 0;
            // 
            // txtValor
            // 
            txtValor.BorderColor = System.Drawing.Color.Silver;
            txtValor.BorderStyle = BorderStyle.FixedSingle;
            txtValor.BorderWidth = 1;
            txtValor.ColorEnabled = System.Drawing.SystemColors.Window;
            txtValor.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            txtValor.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            txtValor.DataType = DataType.Money;
            txtValor.Decimals = 2;
            txtValor.IsEnterTab = true;
            txtValor.IsRequired = false;
            txtValor.IsSelctAllOnEnter = true;
            txtValor.Location = new System.Drawing.Point(169, 38);
            txtValor.Name = "txtValor";
            txtValor.Size = new System.Drawing.Size(222, 25);
            txtValor.TabIndex = 6;
            txtValor.Text = "0,00";
            txtValor.TextAlign = HorizontalAlignment.Right;
            txtValor.TextMaxLength = 0;
            txtValor.KeyPress += TxtValor_KeyPress;
            // 
            // lblValor
            // 
            lblValor.AutoSize = true;
            lblValor.Dock = DockStyle.Fill;
            lblValor.Location = new System.Drawing.Point(80, 36);
            lblValor.Margin = new Padding(1);
            lblValor.Name = "lblValor";
            lblValor.Size = new System.Drawing.Size(85, 29);
            lblValor.TabIndex = 0;
            lblValor.Text = "Valor do Vale:";
            lblValor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // FrmPagamentoValeInformaValor
            // 
            ClientSize = new System.Drawing.Size(496, 212);
            Name = "FrmPagamentoValeInformaValor";
            pnlMain.ResumeLayout(false);
            pnlMain.PerformLayout();
            pnlContent.ResumeLayout(false);
            pnlLayout.ResumeLayout(false);
            pnlLayout.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
