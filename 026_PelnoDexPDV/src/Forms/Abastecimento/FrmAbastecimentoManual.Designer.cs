namespace PelnoDex.PDV.Forms.Abastecimento
{
    partial class FrmAbastecimentoManual
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblProdutoDescricao = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtQuantidade = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtPrecoUnitario = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtPrecoTotal = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.pnlTipo = new System.Windows.Forms.TableLayoutPanel();
            this.radioVenda = new System.Windows.Forms.RadioButton();
            this.radioAfericao = new System.Windows.Forms.RadioButton();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.pnlTipo.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(381, 307);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(381, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(381, 219);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 251);
            this.bottomBar.Size = new System.Drawing.Size(381, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 2;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.lblProdutoDescricao, 0, 0);
            this.pnlLayout.Controls.Add(this.label1, 0, 2);
            this.pnlLayout.Controls.Add(this.txtQuantidade, 1, 2);
            this.pnlLayout.Controls.Add(this.label2, 0, 3);
            this.pnlLayout.Controls.Add(this.label3, 0, 4);
            this.pnlLayout.Controls.Add(this.txtPrecoUnitario, 1, 3);
            this.pnlLayout.Controls.Add(this.txtPrecoTotal, 1, 4);
            this.pnlLayout.Controls.Add(this.pnlTipo, 0, 1);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 6;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.Size = new System.Drawing.Size(361, 199);
            this.pnlLayout.TabIndex = 0;
            // 
            // lblProdutoDescricao
            // 
            this.lblProdutoDescricao.AutoSize = true;
            this.pnlLayout.SetColumnSpan(this.lblProdutoDescricao, 2);
            this.lblProdutoDescricao.Location = new System.Drawing.Point(1, 1);
            this.lblProdutoDescricao.Margin = new System.Windows.Forms.Padding(1, 1, 1, 10);
            this.lblProdutoDescricao.Name = "lblProdutoDescricao";
            this.lblProdutoDescricao.Size = new System.Drawing.Size(60, 26);
            this.lblProdutoDescricao.TabIndex = 0;
            this.lblProdutoDescricao.Text = "INFO";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(3, 84);
            this.label1.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(155, 36);
            this.label1.TabIndex = 2;
            this.label1.Text = "Volume:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtQuantidade
            // 
            this.txtQuantidade.BorderColor = System.Drawing.Color.Silver;
            this.txtQuantidade.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtQuantidade.BorderWidth = 1;
            this.txtQuantidade.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtQuantidade.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtQuantidade.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtQuantidade.DataType = Veltatec.Base.Enums.DataType.Decimal;
            this.txtQuantidade.Decimals = 3;
            this.txtQuantidade.IsEnterTab = true;
            this.txtQuantidade.IsRequired = false;
            this.txtQuantidade.IsSelctAllOnEnter = true;
            this.txtQuantidade.Location = new System.Drawing.Point(164, 86);
            this.txtQuantidade.Name = "txtQuantidade";
            this.txtQuantidade.Size = new System.Drawing.Size(194, 32);
            this.txtQuantidade.TabIndex = 6;
            this.txtQuantidade.TextMaxLength = 0;
            this.txtQuantidade.Leave += new System.EventHandler(this.TxtQuantidade_Leave);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Location = new System.Drawing.Point(3, 122);
            this.label2.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(155, 36);
            this.label2.TabIndex = 3;
            this.label2.Text = "Preço Unitário:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label3.Location = new System.Drawing.Point(3, 160);
            this.label3.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(155, 36);
            this.label3.TabIndex = 4;
            this.label3.Text = "Preço Total:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtPrecoUnitario
            // 
            this.txtPrecoUnitario.BorderColor = System.Drawing.Color.Silver;
            this.txtPrecoUnitario.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtPrecoUnitario.BorderWidth = 1;
            this.txtPrecoUnitario.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtPrecoUnitario.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtPrecoUnitario.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtPrecoUnitario.DataType = Veltatec.Base.Enums.DataType.Decimal;
            this.txtPrecoUnitario.Decimals = 3;
            this.txtPrecoUnitario.Enabled = false;
            this.txtPrecoUnitario.IsEnterTab = true;
            this.txtPrecoUnitario.IsRequired = false;
            this.txtPrecoUnitario.IsSelctAllOnEnter = true;
            this.txtPrecoUnitario.Location = new System.Drawing.Point(164, 124);
            this.txtPrecoUnitario.Name = "txtPrecoUnitario";
            this.txtPrecoUnitario.Size = new System.Drawing.Size(194, 32);
            this.txtPrecoUnitario.TabIndex = 7;
            this.txtPrecoUnitario.TextMaxLength = 0;
            // 
            // txtPrecoTotal
            // 
            this.txtPrecoTotal.BorderColor = System.Drawing.Color.Silver;
            this.txtPrecoTotal.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtPrecoTotal.BorderWidth = 1;
            this.txtPrecoTotal.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtPrecoTotal.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtPrecoTotal.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtPrecoTotal.DataType = Veltatec.Base.Enums.DataType.Decimal;
            this.txtPrecoTotal.Decimals = 2;
            this.txtPrecoTotal.IsEnterTab = true;
            this.txtPrecoTotal.IsRequired = false;
            this.txtPrecoTotal.IsSelctAllOnEnter = true;
            this.txtPrecoTotal.Location = new System.Drawing.Point(164, 162);
            this.txtPrecoTotal.Name = "txtPrecoTotal";
            this.txtPrecoTotal.Size = new System.Drawing.Size(194, 32);
            this.txtPrecoTotal.TabIndex = 8;
            this.txtPrecoTotal.TextMaxLength = 0;
            this.txtPrecoTotal.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtPrecoTotal_KeyDown);
            this.txtPrecoTotal.Leave += new System.EventHandler(this.TxtPrecoTotal_Leave);
            // 
            // pnlTipo
            // 
            this.pnlTipo.AutoSize = true;
            this.pnlTipo.ColumnCount = 4;
            this.pnlLayout.SetColumnSpan(this.pnlTipo, 2);
            this.pnlTipo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 43.7247F));
            this.pnlTipo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlTipo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlTipo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 56.2753F));
            this.pnlTipo.Controls.Add(this.radioVenda, 1, 0);
            this.pnlTipo.Controls.Add(this.radioAfericao, 2, 0);
            this.pnlTipo.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTipo.Location = new System.Drawing.Point(0, 37);
            this.pnlTipo.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.pnlTipo.Name = "pnlTipo";
            this.pnlTipo.RowCount = 1;
            this.pnlTipo.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTipo.Size = new System.Drawing.Size(361, 36);
            this.pnlTipo.TabIndex = 1;
            // 
            // radioVenda
            // 
            this.radioVenda.AutoSize = true;
            this.radioVenda.Checked = true;
            this.radioVenda.Location = new System.Drawing.Point(40, 3);
            this.radioVenda.Name = "radioVenda";
            this.radioVenda.Size = new System.Drawing.Size(121, 30);
            this.radioVenda.TabIndex = 0;
            this.radioVenda.TabStop = true;
            this.radioVenda.Text = "Venda (V)";
            this.radioVenda.UseVisualStyleBackColor = true;
            this.radioVenda.CheckedChanged += new System.EventHandler(this.RadioVenda_CheckedChanged);
            // 
            // radioAfericao
            // 
            this.radioAfericao.AutoSize = true;
            this.radioAfericao.Location = new System.Drawing.Point(167, 3);
            this.radioAfericao.Name = "radioAfericao";
            this.radioAfericao.Size = new System.Drawing.Size(143, 30);
            this.radioAfericao.TabIndex = 1;
            this.radioAfericao.Text = "Aferição (A)";
            this.radioAfericao.UseVisualStyleBackColor = true;
            this.radioAfericao.CheckedChanged += new System.EventHandler(this.RadioVenda_CheckedChanged);
            // 
            // FrmAbastecimentoManual
            // 
            this.ClientSize = new System.Drawing.Size(383, 309);
            this.Name = "FrmAbastecimentoManual";
            this.Shown += new System.EventHandler(this.FrmLancaAbastecimento_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlTipo.ResumeLayout(false);
            this.pnlTipo.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private System.Windows.Forms.Label lblProdutoDescricao;
        private System.Windows.Forms.Label label1;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtQuantidade;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtPrecoUnitario;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtPrecoTotal;
        private System.Windows.Forms.RadioButton radioVenda;
        private System.Windows.Forms.RadioButton radioAfericao;
        private System.Windows.Forms.TableLayoutPanel pnlTipo;
    }
}
