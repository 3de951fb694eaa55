namespace PelnoDex.PDV.Forms.Venda {
    partial class FrmEfetuaAcrescimoVenda {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.pnlLayout1 = new System.Windows.Forms.TableLayoutPanel();
            this.txtSubTotal = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblSubTotalInfo = new System.Windows.Forms.Label();
            this.txtAcrescimo = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblAcrescimoInfo = new System.Windows.Forms.Label();
            this.groupTipoAcrescimo = new System.Windows.Forms.GroupBox();
            this.pnlTipoDesconto = new System.Windows.Forms.FlowLayoutPanel();
            this.radioAcrescimoPercentual = new System.Windows.Forms.RadioButton();
            this.radioAcrescimoValor = new System.Windows.Forms.RadioButton();
            this.groupInformacoes = new System.Windows.Forms.GroupBox();
            this.pnlInformacoes = new System.Windows.Forms.TableLayoutPanel();
            this.lblAcrescimoValorEPercentualInfo = new System.Windows.Forms.Label();
            this.lbLTotalVendaInfo = new System.Windows.Forms.Label();
            this.lbLTotalVenda = new System.Windows.Forms.Label();
            this.lblAcrescimoValorEPercentual = new System.Windows.Forms.Label();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.pnlLayout1.SuspendLayout();
            this.groupTipoAcrescimo.SuspendLayout();
            this.pnlTipoDesconto.SuspendLayout();
            this.groupInformacoes.SuspendLayout();
            this.pnlInformacoes.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(718, 257);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(718, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(718, 169);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 201);
            this.bottomBar.Size = new System.Drawing.Size(718, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 2;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.pnlLayout1, 0, 0);
            this.pnlLayout.Controls.Add(this.groupInformacoes, 1, 0);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.Padding = new System.Windows.Forms.Padding(0, 10, 0, 10);
            this.pnlLayout.RowCount = 2;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.Size = new System.Drawing.Size(698, 149);
            this.pnlLayout.TabIndex = 3;
            // 
            // pnlLayout1
            // 
            this.pnlLayout1.AutoSize = true;
            this.pnlLayout1.ColumnCount = 2;
            this.pnlLayout1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout1.Controls.Add(this.txtSubTotal, 1, 2);
            this.pnlLayout1.Controls.Add(this.lblSubTotalInfo, 0, 2);
            this.pnlLayout1.Controls.Add(this.txtAcrescimo, 1, 1);
            this.pnlLayout1.Controls.Add(this.lblAcrescimoInfo, 0, 1);
            this.pnlLayout1.Controls.Add(this.groupTipoAcrescimo, 0, 0);
            this.pnlLayout1.Location = new System.Drawing.Point(0, 10);
            this.pnlLayout1.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.pnlLayout1.Name = "pnlLayout1";
            this.pnlLayout1.RowCount = 3;
            this.pnlLayout1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout1.Size = new System.Drawing.Size(243, 127);
            this.pnlLayout1.TabIndex = 1;
            // 
            // txtSubTotal
            // 
            this.txtSubTotal.BorderColor = System.Drawing.Color.Silver;
            this.txtSubTotal.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtSubTotal.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtSubTotal.BorderWidth = 1;
            this.txtSubTotal.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtSubTotal.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtSubTotal.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtSubTotal.DataType = Veltatec.Base.Enums.DataType.DECIMAL;
            this.txtSubTotal.Decimals = 2;
            this.txtSubTotal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtSubTotal.IsEnterTab = true;
            this.txtSubTotal.IsRequired = false;
            this.txtSubTotal.IsSelctAllOnEnter = true;
            this.txtSubTotal.Location = new System.Drawing.Point(76, 99);
            this.txtSubTotal.Name = "txtSubTotal";
            this.txtSubTotal.Size = new System.Drawing.Size(164, 25);
            this.txtSubTotal.TabIndex = 4;
            this.txtSubTotal.Text = "0,00";
            this.txtSubTotal.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtSubTotal.TextMaxLength = 0;
            this.txtSubTotal.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtSubTotal_KeyDown);
            this.txtSubTotal.Leave += new System.EventHandler(this.TxtSubTotal_Leave);
            // 
            // lblSubTotalInfo
            // 
            this.lblSubTotalInfo.AutoSize = true;
            this.lblSubTotalInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblSubTotalInfo.Location = new System.Drawing.Point(1, 97);
            this.lblSubTotalInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblSubTotalInfo.Name = "lblSubTotalInfo";
            this.lblSubTotalInfo.Size = new System.Drawing.Size(71, 29);
            this.lblSubTotalInfo.TabIndex = 2;
            this.lblSubTotalInfo.Text = "Subtotal:";
            this.lblSubTotalInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtAcrescimo
            // 
            this.txtAcrescimo.BorderColor = System.Drawing.Color.Silver;
            this.txtAcrescimo.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtAcrescimo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtAcrescimo.BorderWidth = 1;
            this.txtAcrescimo.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtAcrescimo.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtAcrescimo.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtAcrescimo.DataType = Veltatec.Base.Enums.DataType.DECIMAL;
            this.txtAcrescimo.Decimals = 2;
            this.txtAcrescimo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtAcrescimo.IsEnterTab = true;
            this.txtAcrescimo.IsRequired = false;
            this.txtAcrescimo.IsSelctAllOnEnter = true;
            this.txtAcrescimo.Location = new System.Drawing.Point(76, 68);
            this.txtAcrescimo.Name = "txtAcrescimo";
            this.txtAcrescimo.Size = new System.Drawing.Size(164, 25);
            this.txtAcrescimo.TabIndex = 3;
            this.txtAcrescimo.Text = "0,00";
            this.txtAcrescimo.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtAcrescimo.TextMaxLength = 0;
            this.txtAcrescimo.Leave += new System.EventHandler(this.TxtAcrescimo_Leave);
            // 
            // lblAcrescimoInfo
            // 
            this.lblAcrescimoInfo.AutoSize = true;
            this.lblAcrescimoInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblAcrescimoInfo.Location = new System.Drawing.Point(1, 66);
            this.lblAcrescimoInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblAcrescimoInfo.Name = "lblAcrescimoInfo";
            this.lblAcrescimoInfo.Size = new System.Drawing.Size(71, 29);
            this.lblAcrescimoInfo.TabIndex = 1;
            this.lblAcrescimoInfo.Text = "Acréscimo:";
            this.lblAcrescimoInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // groupTipoAcrescimo
            // 
            this.groupTipoAcrescimo.AutoSize = true;
            this.pnlLayout1.SetColumnSpan(this.groupTipoAcrescimo, 2);
            this.groupTipoAcrescimo.Controls.Add(this.pnlTipoDesconto);
            this.groupTipoAcrescimo.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupTipoAcrescimo.Location = new System.Drawing.Point(1, 1);
            this.groupTipoAcrescimo.Margin = new System.Windows.Forms.Padding(1, 1, 3, 1);
            this.groupTipoAcrescimo.Name = "groupTipoAcrescimo";
            this.groupTipoAcrescimo.Padding = new System.Windows.Forms.Padding(10);
            this.groupTipoAcrescimo.Size = new System.Drawing.Size(239, 63);
            this.groupTipoAcrescimo.TabIndex = 0;
            this.groupTipoAcrescimo.TabStop = false;
            this.groupTipoAcrescimo.Text = "Tipo de Acréscimo [*]";
            // 
            // pnlTipoDesconto
            // 
            this.pnlTipoDesconto.AutoSize = true;
            this.pnlTipoDesconto.Controls.Add(this.radioAcrescimoPercentual);
            this.pnlTipoDesconto.Controls.Add(this.radioAcrescimoValor);
            this.pnlTipoDesconto.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTipoDesconto.Location = new System.Drawing.Point(10, 28);
            this.pnlTipoDesconto.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTipoDesconto.Name = "pnlTipoDesconto";
            this.pnlTipoDesconto.Size = new System.Drawing.Size(219, 25);
            this.pnlTipoDesconto.TabIndex = 1;
            // 
            // radioAcrescimoPercentual
            // 
            this.radioAcrescimoPercentual.AutoSize = true;
            this.radioAcrescimoPercentual.Location = new System.Drawing.Point(3, 3);
            this.radioAcrescimoPercentual.Name = "radioAcrescimoPercentual";
            this.radioAcrescimoPercentual.Size = new System.Drawing.Size(108, 19);
            this.radioAcrescimoPercentual.TabIndex = 0;
            this.radioAcrescimoPercentual.Text = "Percentual (%)";
            this.radioAcrescimoPercentual.UseVisualStyleBackColor = true;
            this.radioAcrescimoPercentual.CheckedChanged += new System.EventHandler(this.RadioAcrescimoPercentual_CheckedChanged);
            // 
            // radioAcrescimoValor
            // 
            this.radioAcrescimoValor.AutoSize = true;
            this.radioAcrescimoValor.Location = new System.Drawing.Point(117, 3);
            this.radioAcrescimoValor.Name = "radioAcrescimoValor";
            this.radioAcrescimoValor.Size = new System.Drawing.Size(73, 19);
            this.radioAcrescimoValor.TabIndex = 1;
            this.radioAcrescimoValor.Text = "Valor ($)";
            this.radioAcrescimoValor.UseVisualStyleBackColor = true;
            // 
            // groupInformacoes
            // 
            this.groupInformacoes.AutoSize = true;
            this.groupInformacoes.Controls.Add(this.pnlInformacoes);
            this.groupInformacoes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupInformacoes.Location = new System.Drawing.Point(254, 11);
            this.groupInformacoes.Margin = new System.Windows.Forms.Padding(1);
            this.groupInformacoes.Name = "groupInformacoes";
            this.groupInformacoes.Padding = new System.Windows.Forms.Padding(10);
            this.groupInformacoes.Size = new System.Drawing.Size(443, 125);
            this.groupInformacoes.TabIndex = 2;
            this.groupInformacoes.TabStop = false;
            this.groupInformacoes.Text = "Informações";
            // 
            // pnlInformacoes
            // 
            this.pnlInformacoes.AutoSize = true;
            this.pnlInformacoes.ColumnCount = 2;
            this.pnlInformacoes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlInformacoes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlInformacoes.Controls.Add(this.lblAcrescimoValorEPercentualInfo, 0, 1);
            this.pnlInformacoes.Controls.Add(this.lbLTotalVendaInfo, 0, 0);
            this.pnlInformacoes.Controls.Add(this.lbLTotalVenda, 1, 0);
            this.pnlInformacoes.Controls.Add(this.lblAcrescimoValorEPercentual, 1, 1);
            this.pnlInformacoes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlInformacoes.Location = new System.Drawing.Point(10, 28);
            this.pnlInformacoes.Margin = new System.Windows.Forms.Padding(0);
            this.pnlInformacoes.Name = "pnlInformacoes";
            this.pnlInformacoes.RowCount = 3;
            this.pnlInformacoes.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlInformacoes.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlInformacoes.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlInformacoes.Size = new System.Drawing.Size(423, 87);
            this.pnlInformacoes.TabIndex = 6;
            // 
            // lblAcrescimoValorEPercentualInfo
            // 
            this.lblAcrescimoValorEPercentualInfo.AutoSize = true;
            this.lblAcrescimoValorEPercentualInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblAcrescimoValorEPercentualInfo.Location = new System.Drawing.Point(1, 18);
            this.lblAcrescimoValorEPercentualInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblAcrescimoValorEPercentualInfo.Name = "lblAcrescimoValorEPercentualInfo";
            this.lblAcrescimoValorEPercentualInfo.Size = new System.Drawing.Size(95, 15);
            this.lblAcrescimoValorEPercentualInfo.TabIndex = 4;
            this.lblAcrescimoValorEPercentualInfo.Text = "Acréscimo R$:";
            this.lblAcrescimoValorEPercentualInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lbLTotalVendaInfo
            // 
            this.lbLTotalVendaInfo.AutoSize = true;
            this.lbLTotalVendaInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbLTotalVendaInfo.Location = new System.Drawing.Point(1, 1);
            this.lbLTotalVendaInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lbLTotalVendaInfo.Name = "lbLTotalVendaInfo";
            this.lbLTotalVendaInfo.Size = new System.Drawing.Size(95, 15);
            this.lbLTotalVendaInfo.TabIndex = 0;
            this.lbLTotalVendaInfo.Text = "Total Venda R$:";
            this.lbLTotalVendaInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lbLTotalVenda
            // 
            this.lbLTotalVenda.AutoSize = true;
            this.lbLTotalVenda.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbLTotalVenda.Location = new System.Drawing.Point(98, 1);
            this.lbLTotalVenda.Margin = new System.Windows.Forms.Padding(1);
            this.lbLTotalVenda.Name = "lbLTotalVenda";
            this.lbLTotalVenda.Size = new System.Drawing.Size(324, 15);
            this.lbLTotalVenda.TabIndex = 5;
            this.lbLTotalVenda.Text = "0,00";
            this.lbLTotalVenda.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblAcrescimoValorEPercentual
            // 
            this.lblAcrescimoValorEPercentual.AutoSize = true;
            this.lblAcrescimoValorEPercentual.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblAcrescimoValorEPercentual.Location = new System.Drawing.Point(98, 18);
            this.lblAcrescimoValorEPercentual.Margin = new System.Windows.Forms.Padding(1);
            this.lblAcrescimoValorEPercentual.Name = "lblAcrescimoValorEPercentual";
            this.lblAcrescimoValorEPercentual.Size = new System.Drawing.Size(324, 15);
            this.lblAcrescimoValorEPercentual.TabIndex = 9;
            this.lblAcrescimoValorEPercentual.Text = "0,00";
            this.lblAcrescimoValorEPercentual.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // FrmEfetuaAcrescimoVenda
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(720, 259);
            this.Name = "FrmEfetuaAcrescimoVenda";
            this.Text = "FrmEfetuaAcrescimoVenda";
            this.Shown += new System.EventHandler(this.FrmEfetuaAcrescimoVenda_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmEfetuaAcrescimoVenda_KeyDown);
            this.Resize += new System.EventHandler(this.FrmEfetuaAcrescimoVenda_Resize);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlLayout1.ResumeLayout(false);
            this.pnlLayout1.PerformLayout();
            this.groupTipoAcrescimo.ResumeLayout(false);
            this.groupTipoAcrescimo.PerformLayout();
            this.pnlTipoDesconto.ResumeLayout(false);
            this.pnlTipoDesconto.PerformLayout();
            this.groupInformacoes.ResumeLayout(false);
            this.groupInformacoes.PerformLayout();
            this.pnlInformacoes.ResumeLayout(false);
            this.pnlInformacoes.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private System.Windows.Forms.TableLayoutPanel pnlLayout1;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtSubTotal;
        private System.Windows.Forms.Label lblSubTotalInfo;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtAcrescimo;
        private System.Windows.Forms.Label lblAcrescimoInfo;
        private System.Windows.Forms.GroupBox groupTipoAcrescimo;
        private System.Windows.Forms.FlowLayoutPanel pnlTipoDesconto;
        private System.Windows.Forms.RadioButton radioAcrescimoPercentual;
        private System.Windows.Forms.RadioButton radioAcrescimoValor;
        private System.Windows.Forms.GroupBox groupInformacoes;
        private System.Windows.Forms.TableLayoutPanel pnlInformacoes;
        private System.Windows.Forms.Label lblAcrescimoValorEPercentualInfo;
        private System.Windows.Forms.Label lbLTotalVendaInfo;
        private System.Windows.Forms.Label lbLTotalVenda;
        private System.Windows.Forms.Label lblAcrescimoValorEPercentual;
    }
}
