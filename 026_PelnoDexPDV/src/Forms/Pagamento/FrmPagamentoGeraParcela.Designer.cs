namespace PelnoDex.PDV.Forms.Pagamento
{
    partial class FrmPagamentoGeraParcela
    {
        /// <summary>
        /// Variável de designer necessária.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Código gerado pelo Windows Form Designer

        /// <summary>
        /// Método necessário para suporte ao Designer - não modifique 
        /// o conteúdo deste método com o editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblInfo = new System.Windows.Forms.Label();
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.txtNumeroDocumento = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblNumeroDocumento = new System.Windows.Forms.Label();
            this.lblVencimento = new System.Windows.Forms.Label();
            this.lblValor = new System.Windows.Forms.Label();
            this.txtVencimento = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValor = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(505, 260);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(505, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(505, 172);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 204);
            this.bottomBar.Size = new System.Drawing.Size(505, 56);
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.pnlLayout.SetColumnSpan(this.lblInfo, 4);
            this.lblInfo.Location = new System.Drawing.Point(1, 1);
            this.lblInfo.Margin = new System.Windows.Forms.Padding(1, 1, 1, 10);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(36, 15);
            this.lblInfo.TabIndex = 0;
            this.lblInfo.Text = "INFO";
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 4;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlLayout.Controls.Add(this.lblInfo, 0, 0);
            this.pnlLayout.Controls.Add(this.txtNumeroDocumento, 2, 1);
            this.pnlLayout.Controls.Add(this.lblNumeroDocumento, 1, 1);
            this.pnlLayout.Controls.Add(this.lblVencimento, 1, 2);
            this.pnlLayout.Controls.Add(this.lblValor, 1, 3);
            this.pnlLayout.Controls.Add(this.txtVencimento, 2, 2);
            this.pnlLayout.Controls.Add(this.txtValor, 2, 3);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 5;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.Size = new System.Drawing.Size(485, 152);
            this.pnlLayout.TabIndex = 1;
            // 
            // txtNumeroDocumento
            // 
            this.txtNumeroDocumento.BorderColor = System.Drawing.Color.Silver;
            this.txtNumeroDocumento.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtNumeroDocumento.BorderWidth = 1;
            this.txtNumeroDocumento.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtNumeroDocumento.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtNumeroDocumento.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtNumeroDocumento.DataType = Veltatec.Base.Enums.DataType.Characters;
            this.txtNumeroDocumento.Decimals = 2;
            this.txtNumeroDocumento.IsEnterTab = true;
            this.txtNumeroDocumento.IsRequired = false;
            this.txtNumeroDocumento.IsSelctAllOnEnter = true;
            this.txtNumeroDocumento.Location = new System.Drawing.Point(178, 29);
            this.txtNumeroDocumento.Name = "txtNumeroDocumento";
            this.txtNumeroDocumento.Size = new System.Drawing.Size(213, 25);
            this.txtNumeroDocumento.TabIndex = 3;
            this.txtNumeroDocumento.TextMaxLength = 0;
            // 
            // lblNumeroDocumento
            // 
            this.lblNumeroDocumento.AutoSize = true;
            this.lblNumeroDocumento.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblNumeroDocumento.Location = new System.Drawing.Point(94, 27);
            this.lblNumeroDocumento.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblNumeroDocumento.Name = "lblNumeroDocumento";
            this.lblNumeroDocumento.Size = new System.Drawing.Size(78, 29);
            this.lblNumeroDocumento.TabIndex = 0;
            this.lblNumeroDocumento.Text = "Número:";
            this.lblNumeroDocumento.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblVencimento
            // 
            this.lblVencimento.AutoSize = true;
            this.lblVencimento.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblVencimento.Location = new System.Drawing.Point(94, 58);
            this.lblVencimento.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblVencimento.Name = "lblVencimento";
            this.lblVencimento.Size = new System.Drawing.Size(78, 29);
            this.lblVencimento.TabIndex = 1;
            this.lblVencimento.Text = "Vencimento:";
            this.lblVencimento.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblValor
            // 
            this.lblValor.AutoSize = true;
            this.lblValor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValor.Location = new System.Drawing.Point(94, 89);
            this.lblValor.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValor.Name = "lblValor";
            this.lblValor.Size = new System.Drawing.Size(78, 29);
            this.lblValor.TabIndex = 2;
            this.lblValor.Text = "Valor:";
            this.lblValor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtVencimento
            // 
            this.txtVencimento.BorderColor = System.Drawing.Color.Silver;
            this.txtVencimento.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtVencimento.BorderWidth = 1;
            this.txtVencimento.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtVencimento.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtVencimento.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtVencimento.DataType = Veltatec.Base.Enums.DataType.Date;
            this.txtVencimento.Decimals = 2;
            this.txtVencimento.InsertKeyMode = System.Windows.Forms.InsertKeyMode.Overwrite;
            this.txtVencimento.IsEnterTab = true;
            this.txtVencimento.IsRequired = false;
            this.txtVencimento.IsSelctAllOnEnter = true;
            this.txtVencimento.Location = new System.Drawing.Point(178, 60);
            this.txtVencimento.Mask = "##/##/####";
            this.txtVencimento.Name = "txtVencimento";
            this.txtVencimento.Size = new System.Drawing.Size(213, 25);
            this.txtVencimento.TabIndex = 4;
            this.txtVencimento.TextMaxLength = 0;
            // 
            // txtValor
            // 
            this.txtValor.BorderColor = System.Drawing.Color.Silver;
            this.txtValor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValor.BorderWidth = 1;
            this.txtValor.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValor.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValor.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValor.DataType = Veltatec.Base.Enums.DataType.Currency;
            this.txtValor.Decimals = 2;
            this.txtValor.IsEnterTab = false;
            this.txtValor.IsRequired = false;
            this.txtValor.IsSelctAllOnEnter = true;
            this.txtValor.Location = new System.Drawing.Point(178, 91);
            this.txtValor.Name = "txtValor";
            this.txtValor.Size = new System.Drawing.Size(213, 25);
            this.txtValor.TabIndex = 5;
            this.txtValor.Text = "0,00";
            this.txtValor.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValor.TextMaxLength = 0;
            this.txtValor.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtValor_KeyPress);
            // 
            // FrmPagamentoGeraParcela
            // 
            this.ClientSize = new System.Drawing.Size(507, 262);
            this.Name = "FrmPagamentoGeraParcela";
            this.Shown += new System.EventHandler(this.FrmPagamentoGeraParcela_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtNumeroDocumento;
        private System.Windows.Forms.Label lblNumeroDocumento;
        private System.Windows.Forms.Label lblVencimento;
        private System.Windows.Forms.Label lblValor;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtVencimento;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtValor;
    }
}
