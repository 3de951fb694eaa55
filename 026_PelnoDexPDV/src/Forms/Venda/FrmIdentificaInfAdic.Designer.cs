namespace PelnoDex.PDV.Forms.Venda
{
    partial class FrmIdentificaInfAdic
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
            this.txtInfAdic = new Veltatec.Util.Lib.Windows.Controls.PMemoBox();
            this.lblInfAdic = new System.Windows.Forms.Label();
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
            this.pnlLayout.Controls.Add(this.txtInfAdic, 1, 0);
            this.pnlLayout.Controls.Add(this.lblInfAdic, 0, 0);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.Padding = new System.Windows.Forms.Padding(0, 10, 0, 10);
            this.pnlLayout.RowCount = 1;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.Size = new System.Drawing.Size(563, 135);
            this.pnlLayout.TabIndex = 3;
            // 
            // txtInfAdic
            // 
            this.txtInfAdic.BorderColor = System.Drawing.Color.Silver;
            this.txtInfAdic.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtInfAdic.BorderWidth = 1;
            this.txtInfAdic.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtInfAdic.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtInfAdic.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtInfAdic.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtInfAdic.IsRequired = false;
            this.txtInfAdic.Location = new System.Drawing.Point(100, 13);
            this.txtInfAdic.Multiline = true;
            this.txtInfAdic.Name = "txtInfAdic";
            this.txtInfAdic.Size = new System.Drawing.Size(460, 112);
            this.txtInfAdic.TabIndex = 1;
            this.txtInfAdic.TextMaxLength = 0;
            this.txtInfAdic.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtInfAdic_KeyDown);
            // 
            // lblInfAdic
            // 
            this.lblInfAdic.AutoSize = true;
            this.lblInfAdic.Location = new System.Drawing.Point(3, 11);
            this.lblInfAdic.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblInfAdic.Name = "lblInfAdic";
            this.lblInfAdic.Size = new System.Drawing.Size(91, 18);
            this.lblInfAdic.TabIndex = 1;
            this.lblInfAdic.Text = "Inf. Adicionais:";
            this.lblInfAdic.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // FrmIdentificaInfAdic
            // 
            this.ClientSize = new System.Drawing.Size(585, 245);
            this.Name = "FrmIdentificaInfAdic";
            this.Shown += new System.EventHandler(this.FrmIdentificaInfAdic_Shown);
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
