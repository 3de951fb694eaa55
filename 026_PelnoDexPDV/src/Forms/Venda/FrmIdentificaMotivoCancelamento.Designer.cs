namespace PelnoDex.PDV.Forms.Venda
{
    partial class FrmIdentificaMotivoCancelamento
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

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
            this.txtMotivo = new Veltatec.Util.Lib.Windows.Controls.PMemoBox();
            this.lblMotivo = new System.Windows.Forms.Label();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(583, 243);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(583, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(583, 155);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 187);
            this.bottomBar.Size = new System.Drawing.Size(583, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 2;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.txtMotivo, 1, 0);
            this.pnlLayout.Controls.Add(this.lblMotivo, 0, 0);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.Padding = new System.Windows.Forms.Padding(0, 10, 0, 10);
            this.pnlLayout.RowCount = 1;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.Size = new System.Drawing.Size(563, 135);
            this.pnlLayout.TabIndex = 4;
            // 
            // txtMotivo
            // 
            this.txtMotivo.BorderColor = System.Drawing.Color.Silver;
            this.txtMotivo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtMotivo.BorderWidth = 1;
            this.txtMotivo.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtMotivo.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtMotivo.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtMotivo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtMotivo.IsRequired = false;
            this.txtMotivo.Location = new System.Drawing.Point(60, 13);
            this.txtMotivo.Multiline = true;
            this.txtMotivo.Name = "txtMotivo";
            this.txtMotivo.Size = new System.Drawing.Size(500, 109);
            this.txtMotivo.TabIndex = 8;
            this.txtMotivo.TextMaxLength = 0;
            this.txtMotivo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtMotivo_KeyDown);
            // 
            // lblMotivo
            // 
            this.lblMotivo.AutoSize = true;
            this.lblMotivo.Location = new System.Drawing.Point(3, 11);
            this.lblMotivo.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblMotivo.Name = "lblMotivo";
            this.lblMotivo.Size = new System.Drawing.Size(51, 18);
            this.lblMotivo.TabIndex = 2;
            this.lblMotivo.Text = "Motivo:";
            this.lblMotivo.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // FrmIdentificaMotivoCancelamento
            // 
            this.ClientSize = new System.Drawing.Size(585, 245);
            this.Name = "FrmIdentificaMotivoCancelamento";
            this.Shown += new System.EventHandler(this.FrmIdentificaMotivoCancelamento_Shown);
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
