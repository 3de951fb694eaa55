namespace PelnoDex.PDV.Gui.Forms
{
    partial class FrmSelecionaPeriodo
    {
        #region Variáveis a nível Designer

        /// <summary>
        /// Variável de designer necessária.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private System.Windows.Forms.Label lblDataInicial;
        private System.Windows.Forms.Label lblDataFinal;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtDataInicial;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtDataFinal;

        #endregion

        #region Métodos

        /// <summary>
        /// Limpar os recursos que estão sendo usados.
        /// </summary>
        /// <param name="disposing">true se for necessário descartar os recursos gerenciados; caso contrário, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region InitializeComponent

        /// <summary>
        /// Método necessário para suporte do Designer - não modifique 
        /// o conteúdo deste método com o editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblDataFinal = new System.Windows.Forms.Label();
            this.lblDataInicial = new System.Windows.Forms.Label();
            this.txtDataInicial = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtDataFinal = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(351, 191);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(351, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(351, 103);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 135);
            this.bottomBar.Size = new System.Drawing.Size(351, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 2;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.lblDataFinal, 0, 1);
            this.pnlLayout.Controls.Add(this.lblDataInicial, 0, 0);
            this.pnlLayout.Controls.Add(this.txtDataInicial, 1, 0);
            this.pnlLayout.Controls.Add(this.txtDataFinal, 1, 1);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 3;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Size = new System.Drawing.Size(331, 83);
            this.pnlLayout.TabIndex = 0;
            // 
            // lblDataFinal
            // 
            this.lblDataFinal.AutoSize = true;
            this.lblDataFinal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDataFinal.Location = new System.Drawing.Point(3, 32);
            this.lblDataFinal.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblDataFinal.Name = "lblDataFinal";
            this.lblDataFinal.Size = new System.Drawing.Size(74, 29);
            this.lblDataFinal.TabIndex = 5;
            this.lblDataFinal.Text = "Data Final:";
            this.lblDataFinal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblDataInicial
            // 
            this.lblDataInicial.AutoSize = true;
            this.lblDataInicial.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDataInicial.Location = new System.Drawing.Point(3, 1);
            this.lblDataInicial.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblDataInicial.Name = "lblDataInicial";
            this.lblDataInicial.Size = new System.Drawing.Size(74, 29);
            this.lblDataInicial.TabIndex = 4;
            this.lblDataInicial.Text = "Data Inicial:";
            this.lblDataInicial.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtDataInicial
            // 
            this.txtDataInicial.BorderColor = System.Drawing.Color.Silver;
            this.txtDataInicial.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDataInicial.BorderWidth = 1;
            this.txtDataInicial.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtDataInicial.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtDataInicial.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtDataInicial.DataType = Veltatec.Base.Enums.DataType.Date;
            this.txtDataInicial.Decimals = 2;
            this.txtDataInicial.InsertKeyMode = System.Windows.Forms.InsertKeyMode.Overwrite;
            this.txtDataInicial.IsEnterTab = true;
            this.txtDataInicial.IsRequired = false;
            this.txtDataInicial.IsSelctAllOnEnter = true;
            this.txtDataInicial.Location = new System.Drawing.Point(83, 3);
            this.txtDataInicial.Mask = "##/##/####";
            this.txtDataInicial.Name = "txtDataInicial";
            this.txtDataInicial.Size = new System.Drawing.Size(183, 25);
            this.txtDataInicial.TabIndex = 9;
            this.txtDataInicial.TextMaxLength = 0;
            // 
            // txtDataFinal
            // 
            this.txtDataFinal.BorderColor = System.Drawing.Color.Silver;
            this.txtDataFinal.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDataFinal.BorderWidth = 1;
            this.txtDataFinal.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtDataFinal.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtDataFinal.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtDataFinal.DataType = Veltatec.Base.Enums.DataType.Date;
            this.txtDataFinal.Decimals = 2;
            this.txtDataFinal.InsertKeyMode = System.Windows.Forms.InsertKeyMode.Overwrite;
            this.txtDataFinal.IsEnterTab = true;
            this.txtDataFinal.IsRequired = false;
            this.txtDataFinal.IsSelctAllOnEnter = true;
            this.txtDataFinal.Location = new System.Drawing.Point(83, 34);
            this.txtDataFinal.Mask = "##/##/####";
            this.txtDataFinal.Name = "txtDataFinal";
            this.txtDataFinal.Size = new System.Drawing.Size(183, 25);
            this.txtDataFinal.TabIndex = 10;
            this.txtDataFinal.TextMaxLength = 0;
            // 
            // FrmSelecionaPeriodo
            // 
            this.ClientSize = new System.Drawing.Size(353, 193);
            this.Name = "FrmSelecionaPeriodo";
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        #endregion
    }
}
