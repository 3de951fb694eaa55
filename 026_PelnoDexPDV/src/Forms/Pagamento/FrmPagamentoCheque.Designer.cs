namespace PelnoDex.PDV.Forms.Pagamento
{
    partial class FrmPagamentoCheque
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmPagamentoCheque));
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblCliente = new System.Windows.Forms.Label();
            this.txtTitularNomeRazao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblFone = new System.Windows.Forms.Label();
            this.lblCpfCnpj = new System.Windows.Forms.Label();
            this.lblNomeRazao = new System.Windows.Forms.Label();
            this.lblBanco = new System.Windows.Forms.Label();
            this.lblAgenciaConta = new System.Windows.Forms.Label();
            this.pnlBanco = new System.Windows.Forms.TableLayoutPanel();
            this.txtBancoDescricao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtBanco = new Veltatec.Win.UI.Gui.Controls.SearchBox();
            this.txtTitularCpfCnpj = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblPlano = new System.Windows.Forms.Label();
            this.pnlPlano = new System.Windows.Forms.TableLayoutPanel();
            this.txtPlanoDescricao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtPlano = new Veltatec.Win.UI.Gui.Controls.SearchBox();
            this.lblValorPagamento = new System.Windows.Forms.Label();
            this.lblParcelas = new System.Windows.Forms.Label();
            this.pnlAgencia = new System.Windows.Forms.TableLayoutPanel();
            this.txtNumeroConta = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtAgenciaConta = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtValor = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtTitularFone = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtParcelas = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.pnlTitularCpfCnpj = new System.Windows.Forms.FlowLayoutPanel();
            this.pnlPagamentoContent.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.pnlBanco.SuspendLayout();
            this.pnlPlano.SuspendLayout();
            this.pnlAgencia.SuspendLayout();
            this.pnlTitularCpfCnpj.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlPagamentoContent
            // 
            this.pnlPagamentoContent.Controls.Add(this.pnlLayout);
            this.pnlPagamentoContent.Size = new System.Drawing.Size(689, 363);
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(709, 565);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(709, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Size = new System.Drawing.Size(709, 477);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 509);
            this.bottomBar.Size = new System.Drawing.Size(709, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 2;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.txtTitularNomeRazao, 1, 1);
            this.pnlLayout.Controls.Add(this.lblFone, 0, 2);
            this.pnlLayout.Controls.Add(this.lblCpfCnpj, 0, 0);
            this.pnlLayout.Controls.Add(this.lblNomeRazao, 0, 1);
            this.pnlLayout.Controls.Add(this.lblBanco, 0, 3);
            this.pnlLayout.Controls.Add(this.lblAgenciaConta, 0, 4);
            this.pnlLayout.Controls.Add(this.pnlBanco, 1, 3);
            this.pnlLayout.Controls.Add(this.lblPlano, 0, 5);
            this.pnlLayout.Controls.Add(this.pnlPlano, 1, 5);
            this.pnlLayout.Controls.Add(this.lblValorPagamento, 0, 7);
            this.pnlLayout.Controls.Add(this.lblParcelas, 0, 6);
            this.pnlLayout.Controls.Add(this.pnlAgencia, 1, 4);
            this.pnlLayout.Controls.Add(this.txtValor, 1, 7);
            this.pnlLayout.Controls.Add(this.txtTitularFone, 1, 2);
            this.pnlLayout.Controls.Add(this.txtParcelas, 1, 6);
            this.pnlLayout.Controls.Add(this.pnlTitularCpfCnpj, 1, 0);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(0, 10);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 9;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.Size = new System.Drawing.Size(689, 353);
            this.pnlLayout.TabIndex = 1;
            // 
            // lblCliente
            // 
            this.lblCliente.AutoSize = true;
            this.lblCliente.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblCliente.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblCliente.Location = new System.Drawing.Point(213, 3);
            this.lblCliente.Margin = new System.Windows.Forms.Padding(3);
            this.lblCliente.Name = "lblCliente";
            this.lblCliente.Size = new System.Drawing.Size(131, 35);
            this.lblCliente.TabIndex = 1;
            this.lblCliente.Text = "Cliente (F11)";
            this.lblCliente.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblCliente.Click += new System.EventHandler(this.LblCliente_Click);
            // 
            // txtTitularNomeRazao
            // 
            this.txtTitularNomeRazao.BorderColor = System.Drawing.Color.Silver;
            this.txtTitularNomeRazao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtTitularNomeRazao.BorderWidth = 1;
            this.txtTitularNomeRazao.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtTitularNomeRazao.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtTitularNomeRazao.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtTitularNomeRazao.DataType = Veltatec.Base.Enums.DataType.String;
            this.txtTitularNomeRazao.Decimals = 2;
            this.txtTitularNomeRazao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtTitularNomeRazao.IsEnterTab = true;
            this.txtTitularNomeRazao.IsRequired = false;
            this.txtTitularNomeRazao.IsSelctAllOnEnter = true;
            this.txtTitularNomeRazao.Location = new System.Drawing.Point(176, 44);
            this.txtTitularNomeRazao.Name = "txtTitularNomeRazao";
            this.txtTitularNomeRazao.Size = new System.Drawing.Size(510, 35);
            this.txtTitularNomeRazao.TabIndex = 10;
            this.txtTitularNomeRazao.TextMaxLength = 0;
            // 
            // lblFone
            // 
            this.lblFone.AutoSize = true;
            this.lblFone.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblFone.Location = new System.Drawing.Point(3, 83);
            this.lblFone.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblFone.Name = "lblFone";
            this.lblFone.Size = new System.Drawing.Size(167, 39);
            this.lblFone.TabIndex = 3;
            this.lblFone.Text = "Fone:";
            this.lblFone.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblCpfCnpj
            // 
            this.lblCpfCnpj.AutoSize = true;
            this.lblCpfCnpj.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblCpfCnpj.Location = new System.Drawing.Point(3, 1);
            this.lblCpfCnpj.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblCpfCnpj.Name = "lblCpfCnpj";
            this.lblCpfCnpj.Size = new System.Drawing.Size(167, 39);
            this.lblCpfCnpj.TabIndex = 1;
            this.lblCpfCnpj.Text = "CPF/CNPJ:";
            this.lblCpfCnpj.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblNomeRazao
            // 
            this.lblNomeRazao.AutoSize = true;
            this.lblNomeRazao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblNomeRazao.Location = new System.Drawing.Point(10, 42);
            this.lblNomeRazao.Margin = new System.Windows.Forms.Padding(10, 1, 3, 1);
            this.lblNomeRazao.Name = "lblNomeRazao";
            this.lblNomeRazao.Size = new System.Drawing.Size(160, 39);
            this.lblNomeRazao.TabIndex = 2;
            this.lblNomeRazao.Text = "Titular:";
            this.lblNomeRazao.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblBanco
            // 
            this.lblBanco.AutoSize = true;
            this.lblBanco.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblBanco.Location = new System.Drawing.Point(3, 124);
            this.lblBanco.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblBanco.Name = "lblBanco";
            this.lblBanco.Size = new System.Drawing.Size(167, 39);
            this.lblBanco.TabIndex = 4;
            this.lblBanco.Text = "Banco:";
            this.lblBanco.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblAgenciaConta
            // 
            this.lblAgenciaConta.AutoSize = true;
            this.lblAgenciaConta.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblAgenciaConta.Location = new System.Drawing.Point(3, 165);
            this.lblAgenciaConta.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblAgenciaConta.Name = "lblAgenciaConta";
            this.lblAgenciaConta.Size = new System.Drawing.Size(167, 39);
            this.lblAgenciaConta.TabIndex = 5;
            this.lblAgenciaConta.Text = "Agência/Conta:";
            this.lblAgenciaConta.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlBanco
            // 
            this.pnlBanco.AutoSize = true;
            this.pnlBanco.ColumnCount = 2;
            this.pnlBanco.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlBanco.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlBanco.Controls.Add(this.txtBancoDescricao, 1, 0);
            this.pnlBanco.Controls.Add(this.txtBanco, 0, 0);
            this.pnlBanco.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBanco.Location = new System.Drawing.Point(173, 123);
            this.pnlBanco.Margin = new System.Windows.Forms.Padding(0);
            this.pnlBanco.Name = "pnlBanco";
            this.pnlBanco.RowCount = 1;
            this.pnlBanco.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlBanco.Size = new System.Drawing.Size(516, 41);
            this.pnlBanco.TabIndex = 12;
            // 
            // txtBancoDescricao
            // 
            this.txtBancoDescricao.BorderColor = System.Drawing.Color.Silver;
            this.txtBancoDescricao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtBancoDescricao.BorderWidth = 1;
            this.txtBancoDescricao.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtBancoDescricao.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtBancoDescricao.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtBancoDescricao.DataType = Veltatec.Base.Enums.DataType.String;
            this.txtBancoDescricao.Decimals = 2;
            this.txtBancoDescricao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBancoDescricao.Enabled = false;
            this.txtBancoDescricao.IsEnterTab = true;
            this.txtBancoDescricao.IsRequired = false;
            this.txtBancoDescricao.IsSelctAllOnEnter = true;
            this.txtBancoDescricao.Location = new System.Drawing.Point(148, 3);
            this.txtBancoDescricao.Name = "txtBancoDescricao";
            this.txtBancoDescricao.Size = new System.Drawing.Size(365, 35);
            this.txtBancoDescricao.TabIndex = 1;
            this.txtBancoDescricao.TextMaxLength = 0;
            // 
            // txtBanco
            // 
            this.txtBanco.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBanco.BorderColor = System.Drawing.Color.Silver;
            this.txtBanco.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtBanco.BorderWidth = 1;
            this.txtBanco.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtBanco.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtBanco.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtBanco.DataType = Veltatec.Base.Enums.DataType.Integer;
            this.txtBanco.Decimals = 2;
            this.txtBanco.DefaultTextControl = null;
            this.txtBanco.EntityType = null;
            this.txtBanco.Expressions = null;
            this.txtBanco.FormSearchType = null;
            this.txtBanco.IsEnterTab = false;
            this.txtBanco.IsRequired = false;
            this.txtBanco.IsSelctAllOnEnter = true;
            this.txtBanco.Location = new System.Drawing.Point(3, 3);
            this.txtBanco.Name = "txtBanco";
            this.txtBanco.ShowTriggerButton = true;
            this.txtBanco.Size = new System.Drawing.Size(139, 35);
            this.txtBanco.TabIndex = 0;
            this.txtBanco.TextMaxLength = 0;
            this.txtBanco.TriggerImage = ((System.Drawing.Image)(resources.GetObject("txtBanco.TriggerImage")));
            // 
            // txtTitularCpfCnpj
            // 
            this.txtTitularCpfCnpj.BorderColor = System.Drawing.Color.Silver;
            this.txtTitularCpfCnpj.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtTitularCpfCnpj.BorderWidth = 1;
            this.txtTitularCpfCnpj.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtTitularCpfCnpj.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtTitularCpfCnpj.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtTitularCpfCnpj.DataType = Veltatec.Base.Enums.DataType.String;
            this.txtTitularCpfCnpj.Decimals = 2;
            this.txtTitularCpfCnpj.IsEnterTab = true;
            this.txtTitularCpfCnpj.IsRequired = false;
            this.txtTitularCpfCnpj.IsSelctAllOnEnter = true;
            this.txtTitularCpfCnpj.Location = new System.Drawing.Point(3, 3);
            this.txtTitularCpfCnpj.Name = "txtTitularCpfCnpj";
            this.txtTitularCpfCnpj.Size = new System.Drawing.Size(204, 35);
            this.txtTitularCpfCnpj.TabIndex = 0;
            this.txtTitularCpfCnpj.TextMaxLength = 0;
            // 
            // lblPlano
            // 
            this.lblPlano.AutoSize = true;
            this.lblPlano.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPlano.Location = new System.Drawing.Point(10, 206);
            this.lblPlano.Margin = new System.Windows.Forms.Padding(10, 1, 3, 1);
            this.lblPlano.Name = "lblPlano";
            this.lblPlano.Size = new System.Drawing.Size(160, 39);
            this.lblPlano.TabIndex = 6;
            this.lblPlano.Text = "Plano:";
            this.lblPlano.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlPlano
            // 
            this.pnlPlano.AutoSize = true;
            this.pnlPlano.ColumnCount = 2;
            this.pnlPlano.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlPlano.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlPlano.Controls.Add(this.txtPlanoDescricao, 1, 0);
            this.pnlPlano.Controls.Add(this.txtPlano, 0, 0);
            this.pnlPlano.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlPlano.Location = new System.Drawing.Point(173, 205);
            this.pnlPlano.Margin = new System.Windows.Forms.Padding(0);
            this.pnlPlano.Name = "pnlPlano";
            this.pnlPlano.RowCount = 1;
            this.pnlPlano.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlPlano.Size = new System.Drawing.Size(516, 41);
            this.pnlPlano.TabIndex = 14;
            // 
            // txtPlanoDescricao
            // 
            this.txtPlanoDescricao.BorderColor = System.Drawing.Color.Silver;
            this.txtPlanoDescricao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtPlanoDescricao.BorderWidth = 1;
            this.txtPlanoDescricao.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtPlanoDescricao.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtPlanoDescricao.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtPlanoDescricao.DataType = Veltatec.Base.Enums.DataType.String;
            this.txtPlanoDescricao.Decimals = 2;
            this.txtPlanoDescricao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtPlanoDescricao.Enabled = false;
            this.txtPlanoDescricao.IsEnterTab = true;
            this.txtPlanoDescricao.IsRequired = false;
            this.txtPlanoDescricao.IsSelctAllOnEnter = true;
            this.txtPlanoDescricao.Location = new System.Drawing.Point(148, 3);
            this.txtPlanoDescricao.Name = "txtPlanoDescricao";
            this.txtPlanoDescricao.Size = new System.Drawing.Size(365, 35);
            this.txtPlanoDescricao.TabIndex = 1;
            this.txtPlanoDescricao.TextMaxLength = 0;
            // 
            // txtPlano
            // 
            this.txtPlano.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPlano.BorderColor = System.Drawing.Color.Silver;
            this.txtPlano.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtPlano.BorderWidth = 1;
            this.txtPlano.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtPlano.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtPlano.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtPlano.DataType = Veltatec.Base.Enums.DataType.Integer;
            this.txtPlano.Decimals = 2;
            this.txtPlano.DefaultTextControl = null;
            this.txtPlano.EntityType = null;
            this.txtPlano.Expressions = null;
            this.txtPlano.FormSearchType = null;
            this.txtPlano.IsEnterTab = false;
            this.txtPlano.IsRequired = false;
            this.txtPlano.IsSelctAllOnEnter = true;
            this.txtPlano.Location = new System.Drawing.Point(3, 3);
            this.txtPlano.Name = "txtPlano";
            this.txtPlano.ShowTriggerButton = true;
            this.txtPlano.Size = new System.Drawing.Size(139, 35);
            this.txtPlano.TabIndex = 0;
            this.txtPlano.TextMaxLength = 0;
            this.txtPlano.TriggerImage = ((System.Drawing.Image)(resources.GetObject("txtPlano.TriggerImage")));
            // 
            // lblValorPagamento
            // 
            this.lblValorPagamento.AutoSize = true;
            this.lblValorPagamento.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorPagamento.Location = new System.Drawing.Point(10, 288);
            this.lblValorPagamento.Margin = new System.Windows.Forms.Padding(10, 1, 3, 1);
            this.lblValorPagamento.Name = "lblValorPagamento";
            this.lblValorPagamento.Size = new System.Drawing.Size(160, 39);
            this.lblValorPagamento.TabIndex = 8;
            this.lblValorPagamento.Text = "Vlr. Pagamento:";
            this.lblValorPagamento.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblParcelas
            // 
            this.lblParcelas.AutoSize = true;
            this.lblParcelas.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblParcelas.Location = new System.Drawing.Point(10, 247);
            this.lblParcelas.Margin = new System.Windows.Forms.Padding(10, 1, 3, 1);
            this.lblParcelas.Name = "lblParcelas";
            this.lblParcelas.Size = new System.Drawing.Size(160, 39);
            this.lblParcelas.TabIndex = 7;
            this.lblParcelas.Text = "Parcelas:";
            this.lblParcelas.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlAgencia
            // 
            this.pnlAgencia.AutoSize = true;
            this.pnlAgencia.ColumnCount = 2;
            this.pnlAgencia.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlAgencia.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlAgencia.Controls.Add(this.txtNumeroConta, 1, 0);
            this.pnlAgencia.Controls.Add(this.txtAgenciaConta, 0, 0);
            this.pnlAgencia.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlAgencia.Location = new System.Drawing.Point(173, 164);
            this.pnlAgencia.Margin = new System.Windows.Forms.Padding(0);
            this.pnlAgencia.Name = "pnlAgencia";
            this.pnlAgencia.RowCount = 1;
            this.pnlAgencia.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlAgencia.Size = new System.Drawing.Size(516, 41);
            this.pnlAgencia.TabIndex = 13;
            // 
            // txtNumeroConta
            // 
            this.txtNumeroConta.BorderColor = System.Drawing.Color.Silver;
            this.txtNumeroConta.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtNumeroConta.BorderWidth = 1;
            this.txtNumeroConta.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtNumeroConta.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtNumeroConta.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtNumeroConta.DataType = Veltatec.Base.Enums.DataType.String;
            this.txtNumeroConta.Decimals = 2;
            this.txtNumeroConta.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtNumeroConta.IsEnterTab = true;
            this.txtNumeroConta.IsRequired = false;
            this.txtNumeroConta.IsSelctAllOnEnter = true;
            this.txtNumeroConta.Location = new System.Drawing.Point(213, 3);
            this.txtNumeroConta.Name = "txtNumeroConta";
            this.txtNumeroConta.Size = new System.Drawing.Size(300, 35);
            this.txtNumeroConta.TabIndex = 1;
            this.txtNumeroConta.TextMaxLength = 0;
            this.txtNumeroConta.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtNumeroConta_KeyDown);
            // 
            // txtAgenciaConta
            // 
            this.txtAgenciaConta.BorderColor = System.Drawing.Color.Silver;
            this.txtAgenciaConta.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtAgenciaConta.BorderWidth = 1;
            this.txtAgenciaConta.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtAgenciaConta.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtAgenciaConta.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtAgenciaConta.DataType = Veltatec.Base.Enums.DataType.Integer;
            this.txtAgenciaConta.Decimals = 2;
            this.txtAgenciaConta.IsEnterTab = true;
            this.txtAgenciaConta.IsRequired = false;
            this.txtAgenciaConta.IsSelctAllOnEnter = true;
            this.txtAgenciaConta.Location = new System.Drawing.Point(3, 3);
            this.txtAgenciaConta.Name = "txtAgenciaConta";
            this.txtAgenciaConta.Size = new System.Drawing.Size(204, 35);
            this.txtAgenciaConta.TabIndex = 0;
            this.txtAgenciaConta.TextMaxLength = 0;
            // 
            // txtValor
            // 
            this.txtValor.BorderColor = System.Drawing.Color.Silver;
            this.txtValor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValor.BorderWidth = 1;
            this.txtValor.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValor.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtValor.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtValor.DataType = Veltatec.Base.Enums.DataType.Decimal;
            this.txtValor.Decimals = 2;
            this.txtValor.IsEnterTab = true;
            this.txtValor.IsRequired = false;
            this.txtValor.IsSelctAllOnEnter = true;
            this.txtValor.Location = new System.Drawing.Point(176, 290);
            this.txtValor.Name = "txtValor";
            this.txtValor.Size = new System.Drawing.Size(204, 35);
            this.txtValor.TabIndex = 16;
            this.txtValor.Text = "0,00";
            this.txtValor.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValor.TextMaxLength = 0;
            // 
            // txtTitularFone
            // 
            this.txtTitularFone.BorderColor = System.Drawing.Color.Silver;
            this.txtTitularFone.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtTitularFone.BorderWidth = 1;
            this.txtTitularFone.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtTitularFone.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtTitularFone.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtTitularFone.DataType = Veltatec.Base.Enums.DataType.String;
            this.txtTitularFone.Decimals = 2;
            this.txtTitularFone.IsEnterTab = true;
            this.txtTitularFone.IsRequired = false;
            this.txtTitularFone.IsSelctAllOnEnter = true;
            this.txtTitularFone.Location = new System.Drawing.Point(176, 85);
            this.txtTitularFone.Name = "txtTitularFone";
            this.txtTitularFone.Size = new System.Drawing.Size(204, 35);
            this.txtTitularFone.TabIndex = 11;
            this.txtTitularFone.TextMaxLength = 0;
            // 
            // txtParcelas
            // 
            this.txtParcelas.BorderColor = System.Drawing.Color.Silver;
            this.txtParcelas.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtParcelas.BorderWidth = 1;
            this.txtParcelas.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtParcelas.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtParcelas.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtParcelas.DataType = Veltatec.Base.Enums.DataType.Integer;
            this.txtParcelas.Decimals = 2;
            this.txtParcelas.IsEnterTab = true;
            this.txtParcelas.IsRequired = false;
            this.txtParcelas.IsSelctAllOnEnter = true;
            this.txtParcelas.Location = new System.Drawing.Point(176, 249);
            this.txtParcelas.Name = "txtParcelas";
            this.txtParcelas.Size = new System.Drawing.Size(139, 35);
            this.txtParcelas.TabIndex = 15;
            this.txtParcelas.TextMaxLength = 0;
            // 
            // pnlTitularCpfCnpj
            // 
            this.pnlTitularCpfCnpj.AutoSize = true;
            this.pnlTitularCpfCnpj.Controls.Add(this.txtTitularCpfCnpj);
            this.pnlTitularCpfCnpj.Controls.Add(this.lblCliente);
            this.pnlTitularCpfCnpj.Location = new System.Drawing.Point(173, 0);
            this.pnlTitularCpfCnpj.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTitularCpfCnpj.Name = "pnlTitularCpfCnpj";
            this.pnlTitularCpfCnpj.Size = new System.Drawing.Size(347, 41);
            this.pnlTitularCpfCnpj.TabIndex = 9;
            // 
            // FrmPagamentoCheque
            // 
            this.ClientSize = new System.Drawing.Size(711, 567);
            this.Name = "FrmPagamentoCheque";
            this.Shown += new System.EventHandler(this.FrmPagamentoCheque_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmPagamentoCheque_KeyDown);
            this.pnlPagamentoContent.ResumeLayout(false);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlContent.PerformLayout();
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlBanco.ResumeLayout(false);
            this.pnlBanco.PerformLayout();
            this.pnlPlano.ResumeLayout(false);
            this.pnlPlano.PerformLayout();
            this.pnlAgencia.ResumeLayout(false);
            this.pnlAgencia.PerformLayout();
            this.pnlTitularCpfCnpj.ResumeLayout(false);
            this.pnlTitularCpfCnpj.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtTitularFone;
        private System.Windows.Forms.Label lblFone;
        private System.Windows.Forms.Label lblCpfCnpj;
        private System.Windows.Forms.Label lblNomeRazao;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtTitularNomeRazao;
        private System.Windows.Forms.Label lblBanco;
        private System.Windows.Forms.Label lblAgenciaConta;
        private System.Windows.Forms.TableLayoutPanel pnlBanco;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtBancoDescricao;
        private Veltatec.Win.UI.Gui.Controls.SearchBox txtBanco;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtTitularCpfCnpj;
        private System.Windows.Forms.Label lblPlano;
        private System.Windows.Forms.TableLayoutPanel pnlPlano;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtPlanoDescricao;
        private Veltatec.Win.UI.Gui.Controls.SearchBox txtPlano;
        private System.Windows.Forms.Label lblValorPagamento;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtValor;
        private System.Windows.Forms.Label lblParcelas;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtParcelas;
        private System.Windows.Forms.TableLayoutPanel pnlAgencia;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtNumeroConta;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtAgenciaConta;
        private System.Windows.Forms.Label lblCliente;
        private System.Windows.Forms.FlowLayoutPanel pnlTitularCpfCnpj;
    }
}
