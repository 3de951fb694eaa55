namespace PelnoDex.PDV.Forms.Pagamento
{
    partial class FrmPagamentoDeposito
    {
        /// <summary>
        /// Variável de designer necessária.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtValor;
        private System.Windows.Forms.Label lblValorPagamento;
        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private System.Windows.Forms.Label lblContaBancaria;
        private Veltatec.Win.UI.Gui.Controls.SearchBox txtContaBancaria;
        private System.Windows.Forms.TableLayoutPanel pnlContaBancaria;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtContaBancariaDescricao;

        /// <summary>
        /// Limpar os recursos que estão sendo usados.
        /// </summary>
        /// <param name="disposing">verdadeiro se os recursos gerenciados devem ser descartados; caso contrário, falso.</param>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmPagamentoDeposito));
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblValorPagamento = new System.Windows.Forms.Label();
            this.txtValor = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblContaBancaria = new System.Windows.Forms.Label();
            this.pnlContaBancaria = new System.Windows.Forms.TableLayoutPanel();
            this.txtContaBancariaDescricao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtContaBancaria = new Veltatec.Win.UI.Gui.Controls.SearchBox();
            this.pnlPagamentoContent.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.pnlContaBancaria.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlPagamentoContent
            // 
            this.pnlPagamentoContent.Controls.Add(this.pnlLayout);
            this.pnlPagamentoContent.Size = new System.Drawing.Size(689, 125);
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(709, 327);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(709, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Size = new System.Drawing.Size(709, 239);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 271);
            this.bottomBar.Size = new System.Drawing.Size(709, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 2;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.lblValorPagamento, 0, 1);
            this.pnlLayout.Controls.Add(this.txtValor, 1, 1);
            this.pnlLayout.Controls.Add(this.lblContaBancaria, 0, 0);
            this.pnlLayout.Controls.Add(this.pnlContaBancaria, 1, 0);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(0, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 3;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.Size = new System.Drawing.Size(689, 115);
            this.pnlLayout.TabIndex = 3;
            // 
            // lblValorPagamento
            // 
            this.lblValorPagamento.AutoSize = true;
            this.lblValorPagamento.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorPagamento.Location = new System.Drawing.Point(3, 42);
            this.lblValorPagamento.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorPagamento.Name = "lblValorPagamento";
            this.lblValorPagamento.Size = new System.Drawing.Size(162, 39);
            this.lblValorPagamento.TabIndex = 3;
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
            this.txtValor.DataType = Veltatec.Base.Enums.DataType.Decimal;
            this.txtValor.Decimals = 2;
            this.txtValor.IsEnterTab = true;
            this.txtValor.IsRequired = false;
            this.txtValor.IsSelctAllOnEnter = true;
            this.txtValor.Location = new System.Drawing.Point(171, 44);
            this.txtValor.Name = "txtValor";
            this.txtValor.Size = new System.Drawing.Size(185, 35);
            this.txtValor.TabIndex = 7;
            this.txtValor.Text = "0,00";
            this.txtValor.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValor.TextMaxLength = 0;
            // 
            // lblContaBancaria
            // 
            this.lblContaBancaria.AutoSize = true;
            this.lblContaBancaria.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblContaBancaria.Location = new System.Drawing.Point(3, 1);
            this.lblContaBancaria.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblContaBancaria.Name = "lblContaBancaria";
            this.lblContaBancaria.Size = new System.Drawing.Size(162, 39);
            this.lblContaBancaria.TabIndex = 0;
            this.lblContaBancaria.Text = "Conta Bancária:";
            this.lblContaBancaria.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlContaBancaria
            // 
            this.pnlContaBancaria.AutoSize = true;
            this.pnlContaBancaria.ColumnCount = 2;
            this.pnlContaBancaria.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlContaBancaria.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlContaBancaria.Controls.Add(this.txtContaBancariaDescricao, 1, 0);
            this.pnlContaBancaria.Controls.Add(this.txtContaBancaria, 0, 0);
            this.pnlContaBancaria.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlContaBancaria.Location = new System.Drawing.Point(168, 0);
            this.pnlContaBancaria.Margin = new System.Windows.Forms.Padding(0);
            this.pnlContaBancaria.Name = "pnlContaBancaria";
            this.pnlContaBancaria.RowCount = 1;
            this.pnlContaBancaria.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlContaBancaria.Size = new System.Drawing.Size(521, 41);
            this.pnlContaBancaria.TabIndex = 4;
            // 
            // txtContaBancariaDescricao
            // 
            this.txtContaBancariaDescricao.BorderColor = System.Drawing.Color.Silver;
            this.txtContaBancariaDescricao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtContaBancariaDescricao.BorderWidth = 1;
            this.txtContaBancariaDescricao.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtContaBancariaDescricao.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtContaBancariaDescricao.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtContaBancariaDescricao.DataType = Veltatec.Base.Enums.DataType.String;
            this.txtContaBancariaDescricao.Decimals = 2;
            this.txtContaBancariaDescricao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtContaBancariaDescricao.Enabled = false;
            this.txtContaBancariaDescricao.IsEnterTab = true;
            this.txtContaBancariaDescricao.IsRequired = false;
            this.txtContaBancariaDescricao.IsSelctAllOnEnter = true;
            this.txtContaBancariaDescricao.Location = new System.Drawing.Point(139, 3);
            this.txtContaBancariaDescricao.Name = "txtContaBancariaDescricao";
            this.txtContaBancariaDescricao.Size = new System.Drawing.Size(379, 35);
            this.txtContaBancariaDescricao.TabIndex = 1;
            this.txtContaBancariaDescricao.TextMaxLength = 0;
            // 
            // txtContaBancaria
            // 
            this.txtContaBancaria.BorderColor = System.Drawing.Color.Silver;
            this.txtContaBancaria.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtContaBancaria.BorderWidth = 1;
            this.txtContaBancaria.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtContaBancaria.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtContaBancaria.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtContaBancaria.DataType = Veltatec.Base.Enums.DataType.Integer;
            this.txtContaBancaria.Decimals = 2;
            this.txtContaBancaria.DefaultTextControl = null;
            this.txtContaBancaria.EntityType = null;
            this.txtContaBancaria.Expressions = null;
            this.txtContaBancaria.FormSearchType = null;
            this.txtContaBancaria.IsEnterTab = false;
            this.txtContaBancaria.IsRequired = false;
            this.txtContaBancaria.IsSelctAllOnEnter = true;
            this.txtContaBancaria.Location = new System.Drawing.Point(3, 3);
            this.txtContaBancaria.Name = "txtContaBancaria";
            this.txtContaBancaria.ShowTriggerButton = true;
            this.txtContaBancaria.Size = new System.Drawing.Size(130, 35);
            this.txtContaBancaria.TabIndex = 0;
            this.txtContaBancaria.TextMaxLength = 0;
            this.txtContaBancaria.TriggerImage = ((System.Drawing.Image)(resources.GetObject("txtContaBancaria.TriggerImage")));
            // 
            // FrmPagamentoDeposito
            // 
            this.ClientSize = new System.Drawing.Size(711, 329);
            this.Name = "FrmPagamentoDeposito";
            this.Shown += new System.EventHandler(this.FrmPagamentoDeposito_Shown);
            this.pnlPagamentoContent.ResumeLayout(false);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlContent.PerformLayout();
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlContaBancaria.ResumeLayout(false);
            this.pnlContaBancaria.PerformLayout();
            this.ResumeLayout(false);

        }


        #endregion
    }
}
