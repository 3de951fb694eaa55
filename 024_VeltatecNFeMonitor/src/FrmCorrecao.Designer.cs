namespace Veltatec.NFe.Monitor
{
    partial class FrmCorrecao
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
            this.pnlMain = new System.Windows.Forms.TableLayoutPanel();
            this.dataGridNotaFiscalPropria = new System.Windows.Forms.DataGridView();
            this.pnlPeriodo = new System.Windows.Forms.TableLayoutPanel();
            this.btnConectar = new System.Windows.Forms.Button();
            this.txtDataInicial = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtDataFinal = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.dataGridPlanilha = new System.Windows.Forms.DataGridView();
            this.pnlPlanilha = new System.Windows.Forms.TableLayoutPanel();
            this.lblPlanilha = new System.Windows.Forms.Label();
            this.lblExcelFileName = new System.Windows.Forms.Label();
            this.txtNomePlanilha = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.btnLocalizarPlanilha = new System.Windows.Forms.Button();
            this.btnFiltrar = new System.Windows.Forms.Button();
            this.txtPlanilha = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.txtSerie = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtNumero = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.chkSomenteAutorizada = new System.Windows.Forms.CheckBox();
            this.btnAjuda = new System.Windows.Forms.Button();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.pnlBotoes = new System.Windows.Forms.FlowLayoutPanel();
            this.btnSair = new System.Windows.Forms.Button();
            this.btnAbortar = new System.Windows.Forms.Button();
            this.btnComparar = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.lblBancoDados = new System.Windows.Forms.Label();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.lblTotalValorNotaFiscalPropria = new System.Windows.Forms.Label();
            this.lblTotalRegistrosNotaFiscalPropria = new System.Windows.Forms.Label();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.lblTotalValorPlanilha = new System.Windows.Forms.Label();
            this.lblTotalRegistrosPlanilha = new System.Windows.Forms.Label();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.pnlMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridNotaFiscalPropria)).BeginInit();
            this.pnlPeriodo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridPlanilha)).BeginInit();
            this.pnlPlanilha.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.pnlBotoes.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.ColumnCount = 1;
            this.pnlMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlMain.Controls.Add(this.dataGridNotaFiscalPropria, 0, 5);
            this.pnlMain.Controls.Add(this.pnlPeriodo, 0, 4);
            this.pnlMain.Controls.Add(this.dataGridPlanilha, 0, 1);
            this.pnlMain.Controls.Add(this.pnlPlanilha, 0, 0);
            this.pnlMain.Controls.Add(this.tableLayoutPanel2, 0, 7);
            this.pnlMain.Controls.Add(this.lblBancoDados, 0, 3);
            this.pnlMain.Controls.Add(this.tableLayoutPanel3, 0, 6);
            this.pnlMain.Controls.Add(this.tableLayoutPanel5, 0, 2);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlMain.Location = new System.Drawing.Point(1, 1);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Padding = new System.Windows.Forms.Padding(10);
            this.pnlMain.RowCount = 8;
            this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlMain.Size = new System.Drawing.Size(907, 623);
            this.pnlMain.TabIndex = 0;
            // 
            // dataGridNotaFiscalPropria
            // 
            this.dataGridNotaFiscalPropria.AllowUserToAddRows = false;
            this.dataGridNotaFiscalPropria.AllowUserToDeleteRows = false;
            this.dataGridNotaFiscalPropria.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridNotaFiscalPropria.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridNotaFiscalPropria.Location = new System.Drawing.Point(10, 348);
            this.dataGridNotaFiscalPropria.Margin = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.dataGridNotaFiscalPropria.MultiSelect = false;
            this.dataGridNotaFiscalPropria.Name = "dataGridNotaFiscalPropria";
            this.dataGridNotaFiscalPropria.RowHeadersWidth = 51;
            this.dataGridNotaFiscalPropria.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridNotaFiscalPropria.Size = new System.Drawing.Size(887, 199);
            this.dataGridNotaFiscalPropria.TabIndex = 9;
            // 
            // pnlPeriodo
            // 
            this.pnlPeriodo.AutoSize = true;
            this.pnlPeriodo.ColumnCount = 4;
            this.pnlPeriodo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlPeriodo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlPeriodo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlPeriodo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlPeriodo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlPeriodo.Controls.Add(this.btnConectar, 3, 0);
            this.pnlPeriodo.Controls.Add(this.txtDataInicial, 1, 0);
            this.pnlPeriodo.Controls.Add(this.label3, 0, 0);
            this.pnlPeriodo.Controls.Add(this.txtDataFinal, 2, 0);
            this.pnlPeriodo.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlPeriodo.Location = new System.Drawing.Point(10, 308);
            this.pnlPeriodo.Margin = new System.Windows.Forms.Padding(0);
            this.pnlPeriodo.Name = "pnlPeriodo";
            this.pnlPeriodo.RowCount = 1;
            this.pnlPeriodo.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlPeriodo.Size = new System.Drawing.Size(887, 30);
            this.pnlPeriodo.TabIndex = 1;
            // 
            // btnConectar
            // 
            this.btnConectar.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnConectar.Enabled = false;
            this.btnConectar.Location = new System.Drawing.Point(264, 3);
            this.btnConectar.Name = "btnConectar";
            this.btnConectar.Size = new System.Drawing.Size(80, 24);
            this.btnConectar.TabIndex = 8;
            this.btnConectar.Text = "Mostrar";
            this.btnConectar.UseVisualStyleBackColor = true;
            this.btnConectar.Click += new System.EventHandler(this.BtnConectar_Click);
            // 
            // txtDataInicial
            // 
            this.txtDataInicial.BorderColor = System.Drawing.Color.Silver;
            this.txtDataInicial.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtDataInicial.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDataInicial.BorderWidth = 1;
            this.txtDataInicial.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtDataInicial.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtDataInicial.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtDataInicial.DataType = Veltatec.Base.Enums.DataType.Date;
            this.txtDataInicial.Decimals = 2;
            this.txtDataInicial.InsertKeyMode = System.Windows.Forms.InsertKeyMode.Overwrite;
            this.txtDataInicial.IsEnterTab = true;
            this.txtDataInicial.IsRequired = false;
            this.txtDataInicial.IsSelctAllOnEnter = true;
            this.txtDataInicial.Location = new System.Drawing.Point(52, 3);
            this.txtDataInicial.Mask = "00/00/0000";
            this.txtDataInicial.Name = "txtDataInicial";
            this.txtDataInicial.Size = new System.Drawing.Size(100, 21);
            this.txtDataInicial.TabIndex = 1;
            this.txtDataInicial.TextMaxLength = 0;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Dock = System.Windows.Forms.DockStyle.Left;
            this.label3.Location = new System.Drawing.Point(1, 1);
            this.label3.Margin = new System.Windows.Forms.Padding(1);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(47, 28);
            this.label3.TabIndex = 0;
            this.label3.Text = "Período:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtDataFinal
            // 
            this.txtDataFinal.BorderColor = System.Drawing.Color.Silver;
            this.txtDataFinal.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtDataFinal.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDataFinal.BorderWidth = 1;
            this.txtDataFinal.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtDataFinal.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtDataFinal.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtDataFinal.DataType = Veltatec.Base.Enums.DataType.Date;
            this.txtDataFinal.Decimals = 2;
            this.txtDataFinal.InsertKeyMode = System.Windows.Forms.InsertKeyMode.Overwrite;
            this.txtDataFinal.IsEnterTab = true;
            this.txtDataFinal.IsRequired = false;
            this.txtDataFinal.IsSelctAllOnEnter = true;
            this.txtDataFinal.Location = new System.Drawing.Point(158, 3);
            this.txtDataFinal.Mask = "00/00/0000";
            this.txtDataFinal.Name = "txtDataFinal";
            this.txtDataFinal.Size = new System.Drawing.Size(100, 21);
            this.txtDataFinal.TabIndex = 2;
            this.txtDataFinal.TextMaxLength = 0;
            // 
            // dataGridPlanilha
            // 
            this.dataGridPlanilha.AllowUserToAddRows = false;
            this.dataGridPlanilha.AllowUserToDeleteRows = false;
            this.dataGridPlanilha.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridPlanilha.Dock = System.Windows.Forms.DockStyle.Top;
            this.dataGridPlanilha.Location = new System.Drawing.Point(10, 78);
            this.dataGridPlanilha.Margin = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.dataGridPlanilha.MultiSelect = false;
            this.dataGridPlanilha.Name = "dataGridPlanilha";
            this.dataGridPlanilha.RowHeadersWidth = 51;
            this.dataGridPlanilha.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridPlanilha.Size = new System.Drawing.Size(887, 190);
            this.dataGridPlanilha.TabIndex = 4;
            // 
            // pnlPlanilha
            // 
            this.pnlPlanilha.AutoSize = true;
            this.pnlPlanilha.ColumnCount = 7;
            this.pnlPlanilha.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlPlanilha.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlPlanilha.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlPlanilha.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlPlanilha.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlPlanilha.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.pnlPlanilha.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlPlanilha.Controls.Add(this.lblPlanilha, 0, 1);
            this.pnlPlanilha.Controls.Add(this.lblExcelFileName, 0, 0);
            this.pnlPlanilha.Controls.Add(this.txtNomePlanilha, 1, 0);
            this.pnlPlanilha.Controls.Add(this.btnLocalizarPlanilha, 4, 0);
            this.pnlPlanilha.Controls.Add(this.btnFiltrar, 4, 1);
            this.pnlPlanilha.Controls.Add(this.txtPlanilha, 1, 1);
            this.pnlPlanilha.Controls.Add(this.tableLayoutPanel1, 2, 1);
            this.pnlPlanilha.Controls.Add(this.chkSomenteAutorizada, 3, 1);
            this.pnlPlanilha.Controls.Add(this.btnAjuda, 5, 0);
            this.pnlPlanilha.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlPlanilha.Location = new System.Drawing.Point(10, 10);
            this.pnlPlanilha.Margin = new System.Windows.Forms.Padding(0);
            this.pnlPlanilha.Name = "pnlPlanilha";
            this.pnlPlanilha.RowCount = 3;
            this.pnlPlanilha.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlPlanilha.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlPlanilha.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlPlanilha.Size = new System.Drawing.Size(887, 58);
            this.pnlPlanilha.TabIndex = 0;
            // 
            // lblPlanilha
            // 
            this.lblPlanilha.AutoSize = true;
            this.lblPlanilha.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPlanilha.Location = new System.Drawing.Point(1, 30);
            this.lblPlanilha.Margin = new System.Windows.Forms.Padding(1);
            this.lblPlanilha.Name = "lblPlanilha";
            this.lblPlanilha.Size = new System.Drawing.Size(101, 27);
            this.lblPlanilha.TabIndex = 3;
            this.lblPlanilha.Text = "Planilha";
            this.lblPlanilha.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblExcelFileName
            // 
            this.lblExcelFileName.AutoSize = true;
            this.lblExcelFileName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblExcelFileName.Location = new System.Drawing.Point(2, 2);
            this.lblExcelFileName.Margin = new System.Windows.Forms.Padding(2);
            this.lblExcelFileName.Name = "lblExcelFileName";
            this.lblExcelFileName.Size = new System.Drawing.Size(99, 25);
            this.lblExcelFileName.TabIndex = 0;
            this.lblExcelFileName.Text = "Arquivo Excel 2003";
            this.lblExcelFileName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtNomePlanilha
            // 
            this.txtNomePlanilha.BackColor = System.Drawing.SystemColors.Control;
            this.txtNomePlanilha.BorderColor = System.Drawing.Color.Silver;
            this.txtNomePlanilha.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtNomePlanilha.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtNomePlanilha.BorderWidth = 1;
            this.txtNomePlanilha.ColorEnabled = System.Drawing.SystemColors.Control;
            this.txtNomePlanilha.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtNomePlanilha.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.pnlPlanilha.SetColumnSpan(this.txtNomePlanilha, 3);
            this.txtNomePlanilha.DataType = Veltatec.Base.Enums.DataType.String;
            this.txtNomePlanilha.Decimals = 2;
            this.txtNomePlanilha.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtNomePlanilha.IsEnterTab = true;
            this.txtNomePlanilha.IsRequired = false;
            this.txtNomePlanilha.IsSelctAllOnEnter = true;
            this.txtNomePlanilha.Location = new System.Drawing.Point(106, 3);
            this.txtNomePlanilha.Name = "txtNomePlanilha";
            this.txtNomePlanilha.ReadOnly = true;
            this.txtNomePlanilha.Size = new System.Drawing.Size(642, 21);
            this.txtNomePlanilha.TabIndex = 1;
            this.txtNomePlanilha.TextMaxLength = 0;
            // 
            // btnLocalizarPlanilha
            // 
            this.btnLocalizarPlanilha.Location = new System.Drawing.Point(754, 3);
            this.btnLocalizarPlanilha.Name = "btnLocalizarPlanilha";
            this.btnLocalizarPlanilha.Size = new System.Drawing.Size(42, 23);
            this.btnLocalizarPlanilha.TabIndex = 2;
            this.btnLocalizarPlanilha.Text = "...";
            this.btnLocalizarPlanilha.UseVisualStyleBackColor = true;
            this.btnLocalizarPlanilha.Click += new System.EventHandler(this.BtlLocalizaPlanilha_Click);
            // 
            // btnFiltrar
            // 
            this.pnlPlanilha.SetColumnSpan(this.btnFiltrar, 2);
            this.btnFiltrar.Enabled = false;
            this.btnFiltrar.Location = new System.Drawing.Point(754, 32);
            this.btnFiltrar.Name = "btnFiltrar";
            this.btnFiltrar.Size = new System.Drawing.Size(81, 23);
            this.btnFiltrar.TabIndex = 6;
            this.btnFiltrar.Text = "Filtrar";
            this.btnFiltrar.UseVisualStyleBackColor = true;
            this.btnFiltrar.Click += new System.EventHandler(this.BtnFiltrar_Click);
            // 
            // txtPlanilha
            // 
            this.txtPlanilha.BackColor = System.Drawing.SystemColors.Control;
            this.txtPlanilha.BorderColor = System.Drawing.Color.Silver;
            this.txtPlanilha.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtPlanilha.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtPlanilha.BorderWidth = 1;
            this.txtPlanilha.ColorEnabled = System.Drawing.SystemColors.Control;
            this.txtPlanilha.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtPlanilha.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtPlanilha.DataType = Veltatec.Base.Enums.DataType.String;
            this.txtPlanilha.Decimals = 2;
            this.txtPlanilha.IsEnterTab = true;
            this.txtPlanilha.IsRequired = false;
            this.txtPlanilha.IsSelctAllOnEnter = true;
            this.txtPlanilha.Location = new System.Drawing.Point(106, 32);
            this.txtPlanilha.Name = "txtPlanilha";
            this.txtPlanilha.ReadOnly = true;
            this.txtPlanilha.Size = new System.Drawing.Size(134, 21);
            this.txtPlanilha.TabIndex = 4;
            this.txtPlanilha.Text = "ConsultaNfe";
            this.txtPlanilha.TextMaxLength = 0;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 114F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.txtSerie, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.txtNumero, 3, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(243, 29);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(317, 29);
            this.tableLayoutPanel1.TabIndex = 5;
            // 
            // txtSerie
            // 
            this.txtSerie.BorderColor = System.Drawing.Color.Silver;
            this.txtSerie.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtSerie.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtSerie.BorderWidth = 1;
            this.txtSerie.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtSerie.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtSerie.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtSerie.DataType = Veltatec.Base.Enums.DataType.String;
            this.txtSerie.Decimals = 2;
            this.txtSerie.IsEnterTab = true;
            this.txtSerie.IsRequired = false;
            this.txtSerie.IsSelctAllOnEnter = true;
            this.txtSerie.Location = new System.Drawing.Point(36, 3);
            this.txtSerie.Name = "txtSerie";
            this.txtSerie.Size = new System.Drawing.Size(108, 21);
            this.txtSerie.TabIndex = 1;
            this.txtSerie.TextMaxLength = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(1, 1);
            this.label1.Margin = new System.Windows.Forms.Padding(1);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(31, 27);
            this.label1.TabIndex = 0;
            this.label1.Text = "Série";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Location = new System.Drawing.Point(148, 1);
            this.label2.Margin = new System.Windows.Forms.Padding(1);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(44, 27);
            this.label2.TabIndex = 2;
            this.label2.Text = "Número";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtNumero
            // 
            this.txtNumero.BorderColor = System.Drawing.Color.Silver;
            this.txtNumero.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtNumero.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtNumero.BorderWidth = 1;
            this.txtNumero.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtNumero.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtNumero.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtNumero.DataType = Veltatec.Base.Enums.DataType.String;
            this.txtNumero.Decimals = 2;
            this.txtNumero.IsEnterTab = true;
            this.txtNumero.IsRequired = false;
            this.txtNumero.IsSelctAllOnEnter = true;
            this.txtNumero.Location = new System.Drawing.Point(196, 3);
            this.txtNumero.Name = "txtNumero";
            this.txtNumero.Size = new System.Drawing.Size(118, 21);
            this.txtNumero.TabIndex = 3;
            this.txtNumero.TextMaxLength = 0;
            // 
            // chkSomenteAutorizada
            // 
            this.chkSomenteAutorizada.AutoSize = true;
            this.chkSomenteAutorizada.Checked = true;
            this.chkSomenteAutorizada.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkSomenteAutorizada.Dock = System.Windows.Forms.DockStyle.Left;
            this.chkSomenteAutorizada.Location = new System.Drawing.Point(563, 32);
            this.chkSomenteAutorizada.Name = "chkSomenteAutorizada";
            this.chkSomenteAutorizada.Size = new System.Drawing.Size(133, 23);
            this.chkSomenteAutorizada.TabIndex = 5;
            this.chkSomenteAutorizada.Text = "Somente Autorizadas?";
            this.chkSomenteAutorizada.UseVisualStyleBackColor = true;
            // 
            // btnAjuda
            // 
            this.btnAjuda.Location = new System.Drawing.Point(802, 3);
            this.btnAjuda.Name = "btnAjuda";
            this.btnAjuda.Size = new System.Drawing.Size(34, 23);
            this.btnAjuda.TabIndex = 7;
            this.btnAjuda.Text = "?";
            this.btnAjuda.UseVisualStyleBackColor = true;
            this.btnAjuda.Click += new System.EventHandler(this.BtnAjuda_Click);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.pnlBotoes, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.lblStatus, 0, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(10, 575);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(887, 38);
            this.tableLayoutPanel2.TabIndex = 6;
            // 
            // pnlBotoes
            // 
            this.pnlBotoes.Controls.Add(this.btnSair);
            this.pnlBotoes.Controls.Add(this.btnAbortar);
            this.pnlBotoes.Controls.Add(this.btnComparar);
            this.pnlBotoes.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.pnlBotoes.Location = new System.Drawing.Point(590, 0);
            this.pnlBotoes.Margin = new System.Windows.Forms.Padding(0);
            this.pnlBotoes.Name = "pnlBotoes";
            this.pnlBotoes.Size = new System.Drawing.Size(297, 38);
            this.pnlBotoes.TabIndex = 1;
            // 
            // btnSair
            // 
            this.btnSair.Location = new System.Drawing.Point(209, 1);
            this.btnSair.Margin = new System.Windows.Forms.Padding(5, 1, 1, 1);
            this.btnSair.Name = "btnSair";
            this.btnSair.Size = new System.Drawing.Size(87, 36);
            this.btnSair.TabIndex = 3;
            this.btnSair.Text = "Sair";
            this.btnSair.UseVisualStyleBackColor = true;
            this.btnSair.Click += new System.EventHandler(this.BtnSair_Click);
            // 
            // btnAbortar
            // 
            this.btnAbortar.Enabled = false;
            this.btnAbortar.Location = new System.Drawing.Point(116, 1);
            this.btnAbortar.Margin = new System.Windows.Forms.Padding(5, 1, 1, 1);
            this.btnAbortar.Name = "btnAbortar";
            this.btnAbortar.Size = new System.Drawing.Size(87, 36);
            this.btnAbortar.TabIndex = 2;
            this.btnAbortar.Text = "Abortar";
            this.btnAbortar.UseVisualStyleBackColor = true;
            this.btnAbortar.Click += new System.EventHandler(this.BtnAbortar_Click);
            // 
            // btnComparar
            // 
            this.btnComparar.Enabled = false;
            this.btnComparar.Location = new System.Drawing.Point(23, 1);
            this.btnComparar.Margin = new System.Windows.Forms.Padding(1);
            this.btnComparar.Name = "btnComparar";
            this.btnComparar.Size = new System.Drawing.Size(87, 36);
            this.btnComparar.TabIndex = 1;
            this.btnComparar.Text = "Comparar";
            this.btnComparar.UseVisualStyleBackColor = true;
            this.btnComparar.Click += new System.EventHandler(this.BtnCorrigir_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblStatus.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.Location = new System.Drawing.Point(1, 1);
            this.lblStatus.Margin = new System.Windows.Forms.Padding(1);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(588, 36);
            this.lblStatus.TabIndex = 0;
            this.lblStatus.Text = "STATUS";
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblBancoDados
            // 
            this.lblBancoDados.AutoSize = true;
            this.lblBancoDados.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBancoDados.Location = new System.Drawing.Point(11, 287);
            this.lblBancoDados.Margin = new System.Windows.Forms.Padding(1, 1, 0, 5);
            this.lblBancoDados.Name = "lblBancoDados";
            this.lblBancoDados.Size = new System.Drawing.Size(109, 16);
            this.lblBancoDados.TabIndex = 7;
            this.lblBancoDados.Text = "Banco de dados";
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.AutoSize = true;
            this.tableLayoutPanel3.ColumnCount = 2;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.Controls.Add(this.lblTotalValorNotaFiscalPropria, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.lblTotalRegistrosNotaFiscalPropria, 0, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(10, 547);
            this.tableLayoutPanel3.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(887, 18);
            this.tableLayoutPanel3.TabIndex = 12;
            // 
            // lblTotalValorNotaFiscalPropria
            // 
            this.lblTotalValorNotaFiscalPropria.AutoSize = true;
            this.lblTotalValorNotaFiscalPropria.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTotalValorNotaFiscalPropria.Location = new System.Drawing.Point(777, 1);
            this.lblTotalValorNotaFiscalPropria.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalValorNotaFiscalPropria.Name = "lblTotalValorNotaFiscalPropria";
            this.lblTotalValorNotaFiscalPropria.Size = new System.Drawing.Size(109, 16);
            this.lblTotalValorNotaFiscalPropria.TabIndex = 12;
            this.lblTotalValorNotaFiscalPropria.Text = "Total (R$): 0,00";
            // 
            // lblTotalRegistrosNotaFiscalPropria
            // 
            this.lblTotalRegistrosNotaFiscalPropria.AutoSize = true;
            this.lblTotalRegistrosNotaFiscalPropria.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblTotalRegistrosNotaFiscalPropria.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTotalRegistrosNotaFiscalPropria.Location = new System.Drawing.Point(710, 1);
            this.lblTotalRegistrosNotaFiscalPropria.Margin = new System.Windows.Forms.Padding(1, 1, 10, 1);
            this.lblTotalRegistrosNotaFiscalPropria.Name = "lblTotalRegistrosNotaFiscalPropria";
            this.lblTotalRegistrosNotaFiscalPropria.Size = new System.Drawing.Size(56, 16);
            this.lblTotalRegistrosNotaFiscalPropria.TabIndex = 11;
            this.lblTotalRegistrosNotaFiscalPropria.Text = "Total: 0";
            // 
            // tableLayoutPanel5
            // 
            this.tableLayoutPanel5.AutoSize = true;
            this.tableLayoutPanel5.ColumnCount = 2;
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel5.Controls.Add(this.lblTotalValorPlanilha, 1, 0);
            this.tableLayoutPanel5.Controls.Add(this.lblTotalRegistrosPlanilha, 0, 0);
            this.tableLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel5.Location = new System.Drawing.Point(10, 268);
            this.tableLayoutPanel5.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            this.tableLayoutPanel5.RowCount = 1;
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel5.Size = new System.Drawing.Size(887, 18);
            this.tableLayoutPanel5.TabIndex = 13;
            // 
            // lblTotalValorPlanilha
            // 
            this.lblTotalValorPlanilha.AutoSize = true;
            this.lblTotalValorPlanilha.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTotalValorPlanilha.Location = new System.Drawing.Point(777, 1);
            this.lblTotalValorPlanilha.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalValorPlanilha.Name = "lblTotalValorPlanilha";
            this.lblTotalValorPlanilha.Size = new System.Drawing.Size(109, 16);
            this.lblTotalValorPlanilha.TabIndex = 11;
            this.lblTotalValorPlanilha.Text = "Total (R$): 0,00";
            // 
            // lblTotalRegistrosPlanilha
            // 
            this.lblTotalRegistrosPlanilha.AutoSize = true;
            this.lblTotalRegistrosPlanilha.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblTotalRegistrosPlanilha.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTotalRegistrosPlanilha.Location = new System.Drawing.Point(710, 1);
            this.lblTotalRegistrosPlanilha.Margin = new System.Windows.Forms.Padding(1, 1, 10, 1);
            this.lblTotalRegistrosPlanilha.Name = "lblTotalRegistrosPlanilha";
            this.lblTotalRegistrosPlanilha.Size = new System.Drawing.Size(56, 16);
            this.lblTotalRegistrosPlanilha.TabIndex = 10;
            this.lblTotalRegistrosPlanilha.Text = "Total: 0";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "Arquivos Excel 2003 (*.xls)|*.xls";
            this.openFileDialog1.RestoreDirectory = true;
            this.openFileDialog1.Title = "Abrir Arquivo Excel 2003";
            // 
            // FrmCorrecao
            // 
            this.ClientSize = new System.Drawing.Size(909, 625);
            this.Controls.Add(this.pnlMain);
            this.Name = "FrmCorrecao";
            this.ShowInTaskbar = true;
            this.Text = "Veltatec NFC-e Comparador";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmCorrecao_FormClosing);
            this.Shown += new System.EventHandler(this.FrmCorrecao_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridNotaFiscalPropria)).EndInit();
            this.pnlPeriodo.ResumeLayout(false);
            this.pnlPeriodo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridPlanilha)).EndInit();
            this.pnlPlanilha.ResumeLayout(false);
            this.pnlPlanilha.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.pnlBotoes.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanel5.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel pnlMain;
        private System.Windows.Forms.TableLayoutPanel pnlPlanilha;
        private System.Windows.Forms.Label lblExcelFileName;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtNomePlanilha;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Label lblPlanilha;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtPlanilha;
        private System.Windows.Forms.DataGridView dataGridPlanilha;
        private System.Windows.Forms.FlowLayoutPanel pnlBotoes;
        private System.Windows.Forms.Button btnSair;
        private System.Windows.Forms.Button btnComparar;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button btnAbortar;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtSerie;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtNumero;
        private System.Windows.Forms.TableLayoutPanel pnlPeriodo;
        private System.Windows.Forms.Label label3;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtDataFinal;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtDataInicial;
        private System.Windows.Forms.Button btnConectar;
        private System.Windows.Forms.Label lblBancoDados;
        private System.Windows.Forms.DataGridView dataGridNotaFiscalPropria;
        private System.Windows.Forms.Button btnLocalizarPlanilha;
        private System.Windows.Forms.Button btnFiltrar;
        private System.Windows.Forms.CheckBox chkSomenteAutorizada;
        private System.Windows.Forms.Label lblTotalRegistrosPlanilha;
        private System.Windows.Forms.Label lblTotalRegistrosNotaFiscalPropria;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.Label lblTotalValorNotaFiscalPropria;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        private System.Windows.Forms.Label lblTotalValorPlanilha;
        private System.Windows.Forms.Button btnAjuda;
    }
}
