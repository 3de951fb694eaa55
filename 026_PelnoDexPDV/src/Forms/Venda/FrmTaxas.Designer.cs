using System.ComponentModel;
using System.Windows.Forms;
using Veltatec.Util.Lib.Windows.Controls;

namespace PelnoDex.PDV.Forms.Venda
{
    partial class FrmTaxas
    {
        private TableLayoutPanel pnlLayout;
        private Label lblTaxaGarcom;
        private PTextBox txtTaxaGarcom;
        private Label lblCouvertArtistico;
        private PTextBox txtCouvertArtistico;
        private Label lblTaxaEntrega;
        private PTextBox txtTaxaEntrega;
        private PTextBox txtTaxaEntregaValor;
        private Label lblTaxaEntregaValor;

        #region Design

        private IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.txtTaxaEntregaValor = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblTaxaEntregaValor = new System.Windows.Forms.Label();
            this.lblTaxaEntrega = new System.Windows.Forms.Label();
            this.lblCouvertArtistico = new System.Windows.Forms.Label();
            this.lblTaxaGarcom = new System.Windows.Forms.Label();
            this.txtTaxaGarcom = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtCouvertArtistico = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtTaxaEntrega = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(378, 253);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(378, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(378, 165);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 197);
            this.bottomBar.Size = new System.Drawing.Size(378, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 2;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.txtTaxaEntregaValor, 1, 3);
            this.pnlLayout.Controls.Add(this.lblTaxaEntregaValor, 0, 3);
            this.pnlLayout.Controls.Add(this.lblTaxaEntrega, 0, 2);
            this.pnlLayout.Controls.Add(this.lblCouvertArtistico, 0, 1);
            this.pnlLayout.Controls.Add(this.lblTaxaGarcom, 0, 0);
            this.pnlLayout.Controls.Add(this.txtTaxaGarcom, 1, 0);
            this.pnlLayout.Controls.Add(this.txtCouvertArtistico, 1, 1);
            this.pnlLayout.Controls.Add(this.txtTaxaEntrega, 1, 2);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.Padding = new System.Windows.Forms.Padding(0, 10, 0, 10);
            this.pnlLayout.RowCount = 5;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Size = new System.Drawing.Size(358, 145);
            this.pnlLayout.TabIndex = 0;
            // 
            // txtTaxaEntregaValor
            // 
            this.txtTaxaEntregaValor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTaxaEntregaValor.BorderColor = System.Drawing.Color.Silver;
            this.txtTaxaEntregaValor.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtTaxaEntregaValor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtTaxaEntregaValor.BorderWidth = 1;
            this.txtTaxaEntregaValor.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtTaxaEntregaValor.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtTaxaEntregaValor.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtTaxaEntregaValor.DataType = Veltatec.Base.Enums.DataType.Currency;
            this.txtTaxaEntregaValor.Decimals = 2;
            this.txtTaxaEntregaValor.IsEnterTab = true;
            this.txtTaxaEntregaValor.IsRequired = false;
            this.txtTaxaEntregaValor.IsSelctAllOnEnter = true;
            this.txtTaxaEntregaValor.Location = new System.Drawing.Point(135, 100);
            this.txtTaxaEntregaValor.Name = "txtTaxaEntregaValor";
            this.txtTaxaEntregaValor.Size = new System.Drawing.Size(220, 23);
            this.txtTaxaEntregaValor.TabIndex = 7;
            this.txtTaxaEntregaValor.Text = "0,00";
            this.txtTaxaEntregaValor.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtTaxaEntregaValor.TextMaxLength = 0;
            this.txtTaxaEntregaValor.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtTaxaEntregaValor_KeyPress);
            // 
            // lblTaxaEntregaValor
            // 
            this.lblTaxaEntregaValor.AutoSize = true;
            this.lblTaxaEntregaValor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTaxaEntregaValor.Location = new System.Drawing.Point(1, 98);
            this.lblTaxaEntregaValor.Margin = new System.Windows.Forms.Padding(1);
            this.lblTaxaEntregaValor.Name = "lblTaxaEntregaValor";
            this.lblTaxaEntregaValor.Size = new System.Drawing.Size(130, 27);
            this.lblTaxaEntregaValor.TabIndex = 3;
            this.lblTaxaEntregaValor.Text = "Taxa de Entrega (R$):";
            this.lblTaxaEntregaValor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblTaxaEntrega
            // 
            this.lblTaxaEntrega.AutoSize = true;
            this.lblTaxaEntrega.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTaxaEntrega.Location = new System.Drawing.Point(1, 69);
            this.lblTaxaEntrega.Margin = new System.Windows.Forms.Padding(1);
            this.lblTaxaEntrega.Name = "lblTaxaEntrega";
            this.lblTaxaEntrega.Size = new System.Drawing.Size(130, 27);
            this.lblTaxaEntrega.TabIndex = 2;
            this.lblTaxaEntrega.Text = "Taxa de Entrega (%):";
            this.lblTaxaEntrega.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblCouvertArtistico
            // 
            this.lblCouvertArtistico.AutoSize = true;
            this.lblCouvertArtistico.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblCouvertArtistico.Location = new System.Drawing.Point(1, 40);
            this.lblCouvertArtistico.Margin = new System.Windows.Forms.Padding(1);
            this.lblCouvertArtistico.Name = "lblCouvertArtistico";
            this.lblCouvertArtistico.Size = new System.Drawing.Size(130, 27);
            this.lblCouvertArtistico.TabIndex = 1;
            this.lblCouvertArtistico.Text = "Couvert Artístico (R$):";
            this.lblCouvertArtistico.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblTaxaGarcom
            // 
            this.lblTaxaGarcom.AutoSize = true;
            this.lblTaxaGarcom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTaxaGarcom.Location = new System.Drawing.Point(1, 11);
            this.lblTaxaGarcom.Margin = new System.Windows.Forms.Padding(1);
            this.lblTaxaGarcom.Name = "lblTaxaGarcom";
            this.lblTaxaGarcom.Size = new System.Drawing.Size(130, 27);
            this.lblTaxaGarcom.TabIndex = 0;
            this.lblTaxaGarcom.Text = "Taxa do Garçom (%):";
            this.lblTaxaGarcom.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtTaxaGarcom
            // 
            this.txtTaxaGarcom.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTaxaGarcom.BorderColor = System.Drawing.Color.Silver;
            this.txtTaxaGarcom.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtTaxaGarcom.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtTaxaGarcom.BorderWidth = 1;
            this.txtTaxaGarcom.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtTaxaGarcom.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtTaxaGarcom.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtTaxaGarcom.DataType = Veltatec.Base.Enums.DataType.Currency;
            this.txtTaxaGarcom.Decimals = 2;
            this.txtTaxaGarcom.IsEnterTab = true;
            this.txtTaxaGarcom.IsRequired = false;
            this.txtTaxaGarcom.IsSelctAllOnEnter = true;
            this.txtTaxaGarcom.Location = new System.Drawing.Point(135, 13);
            this.txtTaxaGarcom.Name = "txtTaxaGarcom";
            this.txtTaxaGarcom.Size = new System.Drawing.Size(220, 23);
            this.txtTaxaGarcom.TabIndex = 4;
            this.txtTaxaGarcom.Text = "0,00";
            this.txtTaxaGarcom.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtTaxaGarcom.TextMaxLength = 0;
            // 
            // txtCouvertArtistico
            // 
            this.txtCouvertArtistico.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCouvertArtistico.BorderColor = System.Drawing.Color.Silver;
            this.txtCouvertArtistico.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtCouvertArtistico.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtCouvertArtistico.BorderWidth = 1;
            this.txtCouvertArtistico.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtCouvertArtistico.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtCouvertArtistico.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtCouvertArtistico.DataType = Veltatec.Base.Enums.DataType.Currency;
            this.txtCouvertArtistico.Decimals = 2;
            this.txtCouvertArtistico.IsEnterTab = true;
            this.txtCouvertArtistico.IsRequired = false;
            this.txtCouvertArtistico.IsSelctAllOnEnter = true;
            this.txtCouvertArtistico.Location = new System.Drawing.Point(135, 42);
            this.txtCouvertArtistico.Name = "txtCouvertArtistico";
            this.txtCouvertArtistico.Size = new System.Drawing.Size(220, 23);
            this.txtCouvertArtistico.TabIndex = 5;
            this.txtCouvertArtistico.Text = "0,00";
            this.txtCouvertArtistico.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtCouvertArtistico.TextMaxLength = 0;
            this.txtCouvertArtistico.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtCouvertArtistico_KeyPress);
            // 
            // txtTaxaEntrega
            // 
            this.txtTaxaEntrega.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTaxaEntrega.BorderColor = System.Drawing.Color.Silver;
            this.txtTaxaEntrega.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtTaxaEntrega.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtTaxaEntrega.BorderWidth = 1;
            this.txtTaxaEntrega.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtTaxaEntrega.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtTaxaEntrega.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtTaxaEntrega.DataType = Veltatec.Base.Enums.DataType.Currency;
            this.txtTaxaEntrega.Decimals = 2;
            this.txtTaxaEntrega.IsEnterTab = true;
            this.txtTaxaEntrega.IsRequired = false;
            this.txtTaxaEntrega.IsSelctAllOnEnter = true;
            this.txtTaxaEntrega.Location = new System.Drawing.Point(135, 71);
            this.txtTaxaEntrega.Name = "txtTaxaEntrega";
            this.txtTaxaEntrega.Size = new System.Drawing.Size(220, 23);
            this.txtTaxaEntrega.TabIndex = 6;
            this.txtTaxaEntrega.Text = "0,00";
            this.txtTaxaEntrega.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtTaxaEntrega.TextMaxLength = 0;
            // 
            // FrmTaxas
            // 
            this.ClientSize = new System.Drawing.Size(380, 255);
            this.Name = "FrmTaxas";
            this.Shown += new System.EventHandler(this.FrmTaxas_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
