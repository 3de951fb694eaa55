namespace PelnoDex.PDV.Forms.Config
{
    partial class FrmSingleConfig
    {
        /// <summary>
        /// Variável de designer necessária.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código gerado pelo Designer do Windows Forms

        /// <summary>
        /// Método necessário para suporte ao Designer - não modifique o conteúdo
        /// deste método com o editor de códigos.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabMain = new System.Windows.Forms.TabControl();
            this.tabImpressora = new System.Windows.Forms.TabPage();
            this.pnlImpressora = new System.Windows.Forms.TableLayoutPanel();
            this.label11 = new System.Windows.Forms.Label();
            this.txtEcfLinhasEntreCupons = new System.Windows.Forms.NumericUpDown();
            this.txtEcfNumeroSerie = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.tabGeral = new System.Windows.Forms.TabPage();
            this.pnlGeral = new System.Windows.Forms.TableLayoutPanel();
            this.label19 = new System.Windows.Forms.Label();
            this.txtProdutoDiversos = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.chkVendaImprimirAposPagamentos = new System.Windows.Forms.CheckBox();
            this.chkVendaRequerSenhaSupervisorProdutosDiversos = new System.Windows.Forms.CheckBox();
            this.chkVendaGerarNfceAposPagamentosCartao = new System.Windows.Forms.CheckBox();
            this.chkVendaGerarNfceAposPagamentosPix = new System.Windows.Forms.CheckBox();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.tabMain.SuspendLayout();
            this.tabImpressora.SuspendLayout();
            this.pnlImpressora.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtEcfLinhasEntreCupons)).BeginInit();
            this.tabGeral.SuspendLayout();
            this.pnlGeral.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(545, 293);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(545, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(545, 205);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 237);
            this.bottomBar.Size = new System.Drawing.Size(545, 56);
            // 
            // tabMain
            // 
            this.tabMain.Controls.Add(this.tabImpressora);
            this.tabMain.Controls.Add(this.tabGeral);
            this.tabMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabMain.HotTrack = true;
            this.tabMain.Location = new System.Drawing.Point(0, 0);
            this.tabMain.Margin = new System.Windows.Forms.Padding(0);
            this.tabMain.Name = "tabMain";
            this.tabMain.Padding = new System.Drawing.Point(10, 10);
            this.tabMain.SelectedIndex = 0;
            this.tabMain.Size = new System.Drawing.Size(525, 185);
            this.tabMain.TabIndex = 0;
            // 
            // tabImpressora
            // 
            this.tabImpressora.Controls.Add(this.pnlImpressora);
            this.tabImpressora.Location = new System.Drawing.Point(4, 38);
            this.tabImpressora.Margin = new System.Windows.Forms.Padding(0);
            this.tabImpressora.Name = "tabImpressora";
            this.tabImpressora.Size = new System.Drawing.Size(517, 143);
            this.tabImpressora.TabIndex = 4;
            this.tabImpressora.Text = "Impressora";
            this.tabImpressora.UseVisualStyleBackColor = true;
            // 
            // pnlImpressora
            // 
            this.pnlImpressora.ColumnCount = 2;
            this.pnlImpressora.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlImpressora.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlImpressora.Controls.Add(this.label11, 0, 0);
            this.pnlImpressora.Controls.Add(this.txtEcfLinhasEntreCupons, 1, 1);
            this.pnlImpressora.Controls.Add(this.txtEcfNumeroSerie, 1, 0);
            this.pnlImpressora.Controls.Add(this.label10, 0, 1);
            this.pnlImpressora.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlImpressora.Location = new System.Drawing.Point(0, 0);
            this.pnlImpressora.Name = "pnlImpressora";
            this.pnlImpressora.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.pnlImpressora.RowCount = 3;
            this.pnlImpressora.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlImpressora.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlImpressora.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlImpressora.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlImpressora.Size = new System.Drawing.Size(517, 143);
            this.pnlImpressora.TabIndex = 0;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label11.Location = new System.Drawing.Point(3, 10);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(126, 31);
            this.label11.TabIndex = 5;
            this.label11.Text = "Número do Terminal:";
            this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtEcfLinhasEntreCupons
            // 
            this.txtEcfLinhasEntreCupons.Location = new System.Drawing.Point(135, 44);
            this.txtEcfLinhasEntreCupons.Name = "txtEcfLinhasEntreCupons";
            this.txtEcfLinhasEntreCupons.Size = new System.Drawing.Size(72, 25);
            this.txtEcfLinhasEntreCupons.TabIndex = 14;
            // 
            // txtEcfNumeroSerie
            // 
            this.txtEcfNumeroSerie.BorderColor = System.Drawing.Color.Silver;
            this.txtEcfNumeroSerie.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtEcfNumeroSerie.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtEcfNumeroSerie.BorderWidth = 1;
            this.txtEcfNumeroSerie.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtEcfNumeroSerie.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtEcfNumeroSerie.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtEcfNumeroSerie.DataType = Veltatec.Base.Enums.DataType.Default;
            this.txtEcfNumeroSerie.Decimals = 2;
            this.txtEcfNumeroSerie.IsEnterTab = true;
            this.txtEcfNumeroSerie.IsRequired = false;
            this.txtEcfNumeroSerie.IsSelctAllOnEnter = true;
            this.txtEcfNumeroSerie.Location = new System.Drawing.Point(135, 13);
            this.txtEcfNumeroSerie.Name = "txtEcfNumeroSerie";
            this.txtEcfNumeroSerie.Size = new System.Drawing.Size(277, 25);
            this.txtEcfNumeroSerie.TabIndex = 13;
            this.txtEcfNumeroSerie.TextMaxLength = 0;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label10.Location = new System.Drawing.Point(3, 41);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(126, 31);
            this.label10.TabIndex = 6;
            this.label10.Text = "Linhas entre Cupons:";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.tabMain, 0, 0);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 1;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.Size = new System.Drawing.Size(525, 185);
            this.pnlLayout.TabIndex = 0;
            // 
            // tabGeral
            // 
            this.tabGeral.Controls.Add(this.pnlGeral);
            this.tabGeral.Location = new System.Drawing.Point(4, 38);
            this.tabGeral.Margin = new System.Windows.Forms.Padding(0);
            this.tabGeral.Name = "tabGeral";
            this.tabGeral.Size = new System.Drawing.Size(517, 143);
            this.tabGeral.TabIndex = 6;
            this.tabGeral.Text = "Geral";
            this.tabGeral.UseVisualStyleBackColor = true;
            // 
            // pnlGeral
            // 
            this.pnlGeral.ColumnCount = 2;
            this.pnlGeral.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlGeral.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlGeral.Controls.Add(this.label19, 0, 0);
            this.pnlGeral.Controls.Add(this.txtProdutoDiversos, 1, 0);
            this.pnlGeral.Controls.Add(this.chkVendaRequerSenhaSupervisorProdutosDiversos, 1, 1);
            this.pnlGeral.Controls.Add(this.chkVendaImprimirAposPagamentos, 1, 2);
            this.pnlGeral.Controls.Add(this.chkVendaGerarNfceAposPagamentosCartao, 1, 3);
            this.pnlGeral.Controls.Add(this.chkVendaGerarNfceAposPagamentosPix, 1, 4);
            this.pnlGeral.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlGeral.Location = new System.Drawing.Point(0, 0);
            this.pnlGeral.Name = "pnlGeral";
            this.pnlGeral.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.pnlGeral.RowCount = 6;
            this.pnlGeral.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlGeral.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlGeral.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlGeral.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlGeral.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlGeral.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlGeral.Size = new System.Drawing.Size(517, 143);
            this.pnlGeral.TabIndex = 1;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label19.Location = new System.Drawing.Point(3, 10);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(60, 31);
            this.label19.TabIndex = 0;
            this.label19.Text = "Diversos:";
            this.label19.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtProdutoDiversos
            // 
            this.txtProdutoDiversos.BorderColor = System.Drawing.Color.Silver;
            this.txtProdutoDiversos.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtProdutoDiversos.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtProdutoDiversos.BorderWidth = 1;
            this.txtProdutoDiversos.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtProdutoDiversos.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtProdutoDiversos.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtProdutoDiversos.DataType = Veltatec.Base.Enums.DataType.Integer;
            this.txtProdutoDiversos.Decimals = 2;
            this.txtProdutoDiversos.IsEnterTab = true;
            this.txtProdutoDiversos.IsRequired = false;
            this.txtProdutoDiversos.IsSelctAllOnEnter = true;
            this.txtProdutoDiversos.Location = new System.Drawing.Point(69, 13);
            this.txtProdutoDiversos.Name = "txtProdutoDiversos";
            this.txtProdutoDiversos.Size = new System.Drawing.Size(192, 25);
            this.txtProdutoDiversos.TabIndex = 1;
            this.txtProdutoDiversos.TextMaxLength = 0;
            this.txtProdutoDiversos.TextChanged += new System.EventHandler(this.TxtProdutoDiversos_TextChanged);
            // 
            // chkVendaImprimirAposPagamentos
            // 
            this.chkVendaImprimirAposPagamentos.AutoSize = true;
            this.chkVendaImprimirAposPagamentos.Location = new System.Drawing.Point(69, 69);
            this.chkVendaImprimirAposPagamentos.Name = "chkVendaImprimirAposPagamentos";
            this.chkVendaImprimirAposPagamentos.Size = new System.Drawing.Size(215, 19);
            this.chkVendaImprimirAposPagamentos.TabIndex = 3;
            this.chkVendaImprimirAposPagamentos.Text = "Imprimir venda após pagamentos";
            this.chkVendaImprimirAposPagamentos.UseVisualStyleBackColor = true;
            // 
            // chkVendaRequerSenhaSupervisorProdutosDiversos
            // 
            this.chkVendaRequerSenhaSupervisorProdutosDiversos.AutoSize = true;
            this.chkVendaRequerSenhaSupervisorProdutosDiversos.Location = new System.Drawing.Point(69, 44);
            this.chkVendaRequerSenhaSupervisorProdutosDiversos.Name = "chkVendaRequerSenhaSupervisorProdutosDiversos";
            this.chkVendaRequerSenhaSupervisorProdutosDiversos.Size = new System.Drawing.Size(285, 19);
            this.chkVendaRequerSenhaSupervisorProdutosDiversos.TabIndex = 2;
            this.chkVendaRequerSenhaSupervisorProdutosDiversos.Text = "Requerer senha supervisor ao lançar Diversos";
            this.chkVendaRequerSenhaSupervisorProdutosDiversos.UseVisualStyleBackColor = true;
            // 
            // chkVendaGerarNfceAposPagamentosCartao
            // 
            this.chkVendaGerarNfceAposPagamentosCartao.AutoSize = true;
            this.chkVendaGerarNfceAposPagamentosCartao.Location = new System.Drawing.Point(69, 94);
            this.chkVendaGerarNfceAposPagamentosCartao.Name = "chkVendaGerarNfceAposPagamentosCartao";
            this.chkVendaGerarNfceAposPagamentosCartao.Size = new System.Drawing.Size(268, 19);
            this.chkVendaGerarNfceAposPagamentosCartao.TabIndex = 4;
            this.chkVendaGerarNfceAposPagamentosCartao.Text = "Gerar NFC-e após pagamentos com Cartão";
            this.chkVendaGerarNfceAposPagamentosCartao.UseVisualStyleBackColor = true;
            // 
            // chkVendaGerarNfceAposPagamentosPix
            // 
            this.chkVendaGerarNfceAposPagamentosPix.AutoSize = true;
            this.chkVendaGerarNfceAposPagamentosPix.Location = new System.Drawing.Point(69, 119);
            this.chkVendaGerarNfceAposPagamentosPix.Name = "chkVendaGerarNfceAposPagamentosPix";
            this.chkVendaGerarNfceAposPagamentosPix.Size = new System.Drawing.Size(251, 19);
            this.chkVendaGerarNfceAposPagamentosPix.TabIndex = 5;
            this.chkVendaGerarNfceAposPagamentosPix.Text = "Gerar NFC-e após pagamentos com PIX";
            this.chkVendaGerarNfceAposPagamentosPix.UseVisualStyleBackColor = true;
            // 
            // FrmSingleConfig
            // 
            this.ClientSize = new System.Drawing.Size(547, 295);
            this.Name = "FrmSingleConfig";
            this.Shown += new System.EventHandler(this.FrmSingleConfig_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.tabMain.ResumeLayout(false);
            this.tabImpressora.ResumeLayout(false);
            this.pnlImpressora.ResumeLayout(false);
            this.pnlImpressora.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtEcfLinhasEntreCupons)).EndInit();
            this.tabGeral.ResumeLayout(false);
            this.pnlGeral.ResumeLayout(false);
            this.pnlGeral.PerformLayout();
            this.pnlLayout.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabMain;
        private System.Windows.Forms.TabPage tabImpressora;
        private System.Windows.Forms.TableLayoutPanel pnlImpressora;
        private System.Windows.Forms.Label label11;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtEcfNumeroSerie;
        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private System.Windows.Forms.TabPage tabGeral;
        private System.Windows.Forms.TableLayoutPanel pnlGeral;
        private System.Windows.Forms.Label label19;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtProdutoDiversos;
        private System.Windows.Forms.NumericUpDown txtEcfLinhasEntreCupons;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.CheckBox chkVendaImprimirAposPagamentos;
        private System.Windows.Forms.CheckBox chkVendaRequerSenhaSupervisorProdutosDiversos;
        private System.Windows.Forms.CheckBox chkVendaGerarNfceAposPagamentosCartao;
        private System.Windows.Forms.CheckBox chkVendaGerarNfceAposPagamentosPix;
    }
}
