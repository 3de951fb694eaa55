namespace PelnoDex.PDV.Forms.Pagamento
{
    partial class FrmPagamentoDinheiro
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
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblValorPagamento = new System.Windows.Forms.Label();
            this.txtValor = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblTrocoVale = new System.Windows.Forms.Label();
            this.txtTrocoVale = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblTrocoDinheiro = new System.Windows.Forms.Label();
            this.txtTrocoDinheiro = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.pnlPagamentoContent.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlPagamentoContent
            // 
            this.pnlPagamentoContent.Controls.Add(this.pnlLayout);
            this.pnlPagamentoContent.Size = new System.Drawing.Size(474, 175);
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(494, 374);
            // 
            // pnlContent
            // 
            this.pnlContent.Size = new System.Drawing.Size(494, 286);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 318);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 4;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlLayout.Controls.Add(this.lblValorPagamento, 1, 1);
            this.pnlLayout.Controls.Add(this.txtValor, 2, 1);
            this.pnlLayout.Controls.Add(this.lblTrocoVale, 1, 3);
            this.pnlLayout.Controls.Add(this.txtTrocoVale, 2, 3);
            this.pnlLayout.Controls.Add(this.lblTrocoDinheiro, 1, 2);
            this.pnlLayout.Controls.Add(this.txtTrocoDinheiro, 2, 2);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(0, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 7;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.Size = new System.Drawing.Size(474, 165);
            this.pnlLayout.TabIndex = 1;
            // 
            // lblValorPagamento
            // 
            this.lblValorPagamento.AutoSize = true;
            this.lblValorPagamento.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorPagamento.Location = new System.Drawing.Point(42, 21);
            this.lblValorPagamento.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorPagamento.Name = "lblValorPagamento";
            this.lblValorPagamento.Size = new System.Drawing.Size(188, 39);
            this.lblValorPagamento.TabIndex = 0;
            this.lblValorPagamento.Text = "Vlr. Pagamento:";
            this.lblValorPagamento.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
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
            this.txtValor.IsEnterTab = true;
            this.txtValor.IsRequired = false;
            this.txtValor.IsSelctAllOnEnter = true;
            this.txtValor.Location = new System.Drawing.Point(236, 23);
            this.txtValor.Name = "txtValor";
            this.txtValor.Size = new System.Drawing.Size(195, 35);
            this.txtValor.TabIndex = 3;
            this.txtValor.Text = "0,00";
            this.txtValor.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValor.TextMaxLength = 0;
            this.txtValor.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtValor_KeyDown);
            // 
            // lblTrocoVale
            // 
            this.lblTrocoVale.AutoSize = true;
            this.lblTrocoVale.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTrocoVale.Location = new System.Drawing.Point(42, 103);
            this.lblTrocoVale.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblTrocoVale.Name = "lblTrocoVale";
            this.lblTrocoVale.Size = new System.Drawing.Size(188, 39);
            this.lblTrocoVale.TabIndex = 2;
            this.lblTrocoVale.Text = "Troco em Vale:";
            this.lblTrocoVale.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtTrocoVale
            // 
            this.txtTrocoVale.BorderColor = System.Drawing.Color.Silver;
            this.txtTrocoVale.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtTrocoVale.BorderWidth = 1;
            this.txtTrocoVale.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtTrocoVale.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtTrocoVale.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtTrocoVale.DataType = Veltatec.Base.Enums.DataType.Currency;
            this.txtTrocoVale.Decimals = 2;
            this.txtTrocoVale.IsEnterTab = true;
            this.txtTrocoVale.IsRequired = false;
            this.txtTrocoVale.IsSelctAllOnEnter = true;
            this.txtTrocoVale.Location = new System.Drawing.Point(236, 105);
            this.txtTrocoVale.Name = "txtTrocoVale";
            this.txtTrocoVale.Size = new System.Drawing.Size(195, 35);
            this.txtTrocoVale.TabIndex = 5;
            this.txtTrocoVale.Text = "0,00";
            this.txtTrocoVale.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtTrocoVale.TextMaxLength = 0;
            this.txtTrocoVale.TextChanged += new System.EventHandler(this.TxtTrocoVale_TextChanged);
            this.txtTrocoVale.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtTrocoVale_KeyDown);
            // 
            // lblTrocoDinheiro
            // 
            this.lblTrocoDinheiro.AutoSize = true;
            this.lblTrocoDinheiro.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTrocoDinheiro.Location = new System.Drawing.Point(42, 62);
            this.lblTrocoDinheiro.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblTrocoDinheiro.Name = "lblTrocoDinheiro";
            this.lblTrocoDinheiro.Size = new System.Drawing.Size(188, 39);
            this.lblTrocoDinheiro.TabIndex = 1;
            this.lblTrocoDinheiro.Text = "Troco em Dinheiro:";
            this.lblTrocoDinheiro.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtTrocoDinheiro
            // 
            this.txtTrocoDinheiro.BorderColor = System.Drawing.Color.Silver;
            this.txtTrocoDinheiro.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtTrocoDinheiro.BorderWidth = 1;
            this.txtTrocoDinheiro.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtTrocoDinheiro.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtTrocoDinheiro.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtTrocoDinheiro.DataType = Veltatec.Base.Enums.DataType.Currency;
            this.txtTrocoDinheiro.Decimals = 2;
            this.txtTrocoDinheiro.IsEnterTab = true;
            this.txtTrocoDinheiro.IsRequired = false;
            this.txtTrocoDinheiro.IsSelctAllOnEnter = true;
            this.txtTrocoDinheiro.Location = new System.Drawing.Point(236, 64);
            this.txtTrocoDinheiro.Name = "txtTrocoDinheiro";
            this.txtTrocoDinheiro.Size = new System.Drawing.Size(195, 35);
            this.txtTrocoDinheiro.TabIndex = 4;
            this.txtTrocoDinheiro.Text = "0,00";
            this.txtTrocoDinheiro.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtTrocoDinheiro.TextMaxLength = 0;
            this.txtTrocoDinheiro.TextChanged += new System.EventHandler(this.TxtTrocoDinheiro_TextChanged);
            // 
            // FrmPagamentoDinheiro
            // 
            this.ClientSize = new System.Drawing.Size(496, 376);
            this.Name = "FrmPagamentoDinheiro";
            this.Shown += new System.EventHandler(this.FrmPagamentoDinheiro_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmPagamentoDinheiro_KeyDown);
            this.pnlPagamentoContent.ResumeLayout(false);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlContent.PerformLayout();
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private System.Windows.Forms.Label lblValorPagamento;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtValor;
        private System.Windows.Forms.Label lblTrocoVale;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtTrocoVale;
        private System.Windows.Forms.Label lblTrocoDinheiro;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtTrocoDinheiro;
    }
}
