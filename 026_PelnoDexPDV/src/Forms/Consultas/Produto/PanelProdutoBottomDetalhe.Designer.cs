namespace PelnoDex.PDV.Forms.Consultas.Produto
{
    partial class PanelProdutoBottomDetalhe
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
            this.lblLocalizacao = new System.Windows.Forms.Label();
            this.lblLocalizacaoTitle = new System.Windows.Forms.Label();
            this.lblEstoque = new System.Windows.Forms.Label();
            this.lblEstoqueTitle = new System.Windows.Forms.Label();
            this.lblPrecoVenda = new System.Windows.Forms.Label();
            this.lblQtdeAtacadoInfo = new System.Windows.Forms.Label();
            this.lblPrecoAtacadoInfo = new System.Windows.Forms.Label();
            this.labelDescricaoInfo = new System.Windows.Forms.Label();
            this.lblDescricao = new System.Windows.Forms.Label();
            this.lblPrecoAtacado = new System.Windows.Forms.Label();
            this.lblQtdeAtacado = new System.Windows.Forms.Label();
            this.lblPrecoVendaInfo = new System.Windows.Forms.Label();
            this.lblReferenciaTitle = new System.Windows.Forms.Label();
            this.lblReferencia = new System.Windows.Forms.Label();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlLayout
            // 
            this.pnlLayout.AutoSize = true;
            this.pnlLayout.ColumnCount = 7;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.pnlLayout.Controls.Add(this.lblLocalizacao, 1, 1);
            this.pnlLayout.Controls.Add(this.lblLocalizacaoTitle, 1, 0);
            this.pnlLayout.Controls.Add(this.lblEstoque, 6, 1);
            this.pnlLayout.Controls.Add(this.lblEstoqueTitle, 6, 0);
            this.pnlLayout.Controls.Add(this.lblPrecoVenda, 3, 1);
            this.pnlLayout.Controls.Add(this.lblQtdeAtacadoInfo, 5, 0);
            this.pnlLayout.Controls.Add(this.lblPrecoAtacadoInfo, 4, 0);
            this.pnlLayout.Controls.Add(this.labelDescricaoInfo, 0, 0);
            this.pnlLayout.Controls.Add(this.lblDescricao, 0, 1);
            this.pnlLayout.Controls.Add(this.lblPrecoAtacado, 4, 1);
            this.pnlLayout.Controls.Add(this.lblQtdeAtacado, 5, 1);
            this.pnlLayout.Controls.Add(this.lblPrecoVendaInfo, 3, 0);
            this.pnlLayout.Controls.Add(this.lblReferenciaTitle, 2, 0);
            this.pnlLayout.Controls.Add(this.lblReferencia, 2, 1);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlLayout.Location = new System.Drawing.Point(0, 0);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 2;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.Size = new System.Drawing.Size(546, 35);
            this.pnlLayout.TabIndex = 0;
            // 
            // lblLocalizacao
            // 
            this.lblLocalizacao.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblLocalizacao.Location = new System.Drawing.Point(87, 17);
            this.lblLocalizacao.Margin = new System.Windows.Forms.Padding(1);
            this.lblLocalizacao.Name = "lblLocalizacao";
            this.lblLocalizacao.Size = new System.Drawing.Size(75, 17);
            this.lblLocalizacao.TabIndex = 25;
            this.lblLocalizacao.Text = "Localização";
            // 
            // lblLocalizacaoTitle
            // 
            this.lblLocalizacaoTitle.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblLocalizacaoTitle.Location = new System.Drawing.Point(87, 1);
            this.lblLocalizacaoTitle.Margin = new System.Windows.Forms.Padding(1);
            this.lblLocalizacaoTitle.Name = "lblLocalizacaoTitle";
            this.lblLocalizacaoTitle.Size = new System.Drawing.Size(75, 14);
            this.lblLocalizacaoTitle.TabIndex = 24;
            this.lblLocalizacaoTitle.Text = "Localização";
            // 
            // lblEstoque
            // 
            this.lblEstoque.AutoSize = true;
            this.lblEstoque.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblEstoque.Location = new System.Drawing.Point(532, 17);
            this.lblEstoque.Margin = new System.Windows.Forms.Padding(1);
            this.lblEstoque.Name = "lblEstoque";
            this.lblEstoque.Size = new System.Drawing.Size(13, 17);
            this.lblEstoque.TabIndex = 21;
            this.lblEstoque.Text = "0";
            this.lblEstoque.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblEstoqueTitle
            // 
            this.lblEstoqueTitle.AutoSize = true;
            this.lblEstoqueTitle.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblEstoqueTitle.Location = new System.Drawing.Point(499, 1);
            this.lblEstoqueTitle.Margin = new System.Windows.Forms.Padding(1);
            this.lblEstoqueTitle.Name = "lblEstoqueTitle";
            this.lblEstoqueTitle.Size = new System.Drawing.Size(46, 14);
            this.lblEstoqueTitle.TabIndex = 20;
            this.lblEstoqueTitle.Text = "Estoque";
            // 
            // lblPrecoVenda
            // 
            this.lblPrecoVenda.AutoSize = true;
            this.lblPrecoVenda.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblPrecoVenda.Location = new System.Drawing.Point(282, 17);
            this.lblPrecoVenda.Margin = new System.Windows.Forms.Padding(1);
            this.lblPrecoVenda.Name = "lblPrecoVenda";
            this.lblPrecoVenda.Size = new System.Drawing.Size(28, 17);
            this.lblPrecoVenda.TabIndex = 9;
            this.lblPrecoVenda.Text = "0,00";
            this.lblPrecoVenda.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblQtdeAtacadoInfo
            // 
            this.lblQtdeAtacadoInfo.AutoSize = true;
            this.lblQtdeAtacadoInfo.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblQtdeAtacadoInfo.Location = new System.Drawing.Point(392, 1);
            this.lblQtdeAtacadoInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblQtdeAtacadoInfo.Name = "lblQtdeAtacadoInfo";
            this.lblQtdeAtacadoInfo.Size = new System.Drawing.Size(73, 14);
            this.lblQtdeAtacadoInfo.TabIndex = 16;
            this.lblQtdeAtacadoInfo.Text = "Qtde Atacado";
            // 
            // lblPrecoAtacadoInfo
            // 
            this.lblPrecoAtacadoInfo.AutoSize = true;
            this.lblPrecoAtacadoInfo.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblPrecoAtacadoInfo.Location = new System.Drawing.Point(312, 1);
            this.lblPrecoAtacadoInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblPrecoAtacadoInfo.Name = "lblPrecoAtacadoInfo";
            this.lblPrecoAtacadoInfo.Size = new System.Drawing.Size(78, 14);
            this.lblPrecoAtacadoInfo.TabIndex = 12;
            this.lblPrecoAtacadoInfo.Text = "Preço Atacado";
            // 
            // labelDescricaoInfo
            // 
            this.labelDescricaoInfo.AutoSize = true;
            this.labelDescricaoInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelDescricaoInfo.Location = new System.Drawing.Point(1, 1);
            this.labelDescricaoInfo.Margin = new System.Windows.Forms.Padding(1);
            this.labelDescricaoInfo.Name = "labelDescricaoInfo";
            this.labelDescricaoInfo.Size = new System.Drawing.Size(84, 13);
            this.labelDescricaoInfo.TabIndex = 0;
            this.labelDescricaoInfo.Text = "Descrição";
            // 
            // lblDescricao
            // 
            this.lblDescricao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDescricao.Location = new System.Drawing.Point(1, 17);
            this.lblDescricao.Margin = new System.Windows.Forms.Padding(1);
            this.lblDescricao.Name = "lblDescricao";
            this.lblDescricao.Size = new System.Drawing.Size(84, 17);
            this.lblDescricao.TabIndex = 1;
            this.lblDescricao.Text = "Descrição";
            // 
            // lblPrecoAtacado
            // 
            this.lblPrecoAtacado.AutoSize = true;
            this.lblPrecoAtacado.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblPrecoAtacado.Location = new System.Drawing.Point(362, 17);
            this.lblPrecoAtacado.Margin = new System.Windows.Forms.Padding(1);
            this.lblPrecoAtacado.Name = "lblPrecoAtacado";
            this.lblPrecoAtacado.Size = new System.Drawing.Size(28, 17);
            this.lblPrecoAtacado.TabIndex = 13;
            this.lblPrecoAtacado.Text = "0,00";
            this.lblPrecoAtacado.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblQtdeAtacado
            // 
            this.lblQtdeAtacado.AutoSize = true;
            this.lblQtdeAtacado.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblQtdeAtacado.Location = new System.Drawing.Point(452, 17);
            this.lblQtdeAtacado.Margin = new System.Windows.Forms.Padding(1);
            this.lblQtdeAtacado.Name = "lblQtdeAtacado";
            this.lblQtdeAtacado.Size = new System.Drawing.Size(13, 17);
            this.lblQtdeAtacado.TabIndex = 17;
            this.lblQtdeAtacado.Text = "0";
            this.lblQtdeAtacado.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblPrecoVendaInfo
            // 
            this.lblPrecoVendaInfo.AutoSize = true;
            this.lblPrecoVendaInfo.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblPrecoVendaInfo.Location = new System.Drawing.Point(241, 1);
            this.lblPrecoVendaInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblPrecoVendaInfo.Name = "lblPrecoVendaInfo";
            this.lblPrecoVendaInfo.Size = new System.Drawing.Size(69, 14);
            this.lblPrecoVendaInfo.TabIndex = 8;
            this.lblPrecoVendaInfo.Text = "Preço Venda";
            // 
            // lblReferenciaTitle
            // 
            this.lblReferenciaTitle.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblReferenciaTitle.Location = new System.Drawing.Point(164, 1);
            this.lblReferenciaTitle.Margin = new System.Windows.Forms.Padding(1);
            this.lblReferenciaTitle.Name = "lblReferenciaTitle";
            this.lblReferenciaTitle.Size = new System.Drawing.Size(75, 14);
            this.lblReferenciaTitle.TabIndex = 4;
            this.lblReferenciaTitle.Text = "Referência";
            // 
            // lblReferencia
            // 
            this.lblReferencia.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblReferencia.Location = new System.Drawing.Point(164, 17);
            this.lblReferencia.Margin = new System.Windows.Forms.Padding(1);
            this.lblReferencia.Name = "lblReferencia";
            this.lblReferencia.Size = new System.Drawing.Size(75, 17);
            this.lblReferencia.TabIndex = 5;
            this.lblReferencia.Text = "Referência";
            // 
            // PanelProdutoBottomDetalhe
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlLayout);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "PanelProdutoBottomDetalhe";
            this.Size = new System.Drawing.Size(546, 40);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private System.Windows.Forms.Label lblQtdeAtacadoInfo;
        private System.Windows.Forms.Label lblPrecoAtacadoInfo;
        private System.Windows.Forms.Label labelDescricaoInfo;
        private System.Windows.Forms.Label lblDescricao;
        private System.Windows.Forms.Label lblQtdeAtacado;
        private System.Windows.Forms.Label lblPrecoAtacado;
        private System.Windows.Forms.Label lblPrecoVenda;
        private System.Windows.Forms.Label lblPrecoVendaInfo;
        private System.Windows.Forms.Label lblEstoque;
        private System.Windows.Forms.Label lblEstoqueTitle;
        private System.Windows.Forms.Label lblReferenciaTitle;
        private System.Windows.Forms.Label lblReferencia;
        private System.Windows.Forms.Label lblLocalizacao;
        private System.Windows.Forms.Label lblLocalizacaoTitle;
    }
}
