namespace PelnoDex.PDV.Gui.Panels
{
    partial class UcPanelConsultaProdutoTochScreen
    {
        #region Código gerado pelo Designer de Componentes

        /// <summary>
        /// Método necessário para suporte ao Designer - não modifique 
        /// o conteúdo deste método com o editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlLayoutPesquisa = new System.Windows.Forms.TableLayoutPanel();
            this.pnlProdutos = new System.Windows.Forms.TableLayoutPanel();
            this.pnlProdutosContent = new System.Windows.Forms.Panel();
            this.gridPanelProdutos = new PelnoDex.PDV.Gui.Panels.GridPanel.UcGridPanelAtendimentoProduto();
            this.pnlLayoutHeaderProdutos = new System.Windows.Forms.TableLayoutPanel();
            this.imgPesquisa = new System.Windows.Forms.PictureBox();
            this.lblHeaderProdutos = new System.Windows.Forms.Label();
            this.imgFavoritos = new System.Windows.Forms.PictureBox();
            this.pnlProdutoPesquisa = new System.Windows.Forms.TableLayoutPanel();
            this.txtProdutoPesquisa = new Veltatec.Util.Lib.Windows.Controls.PTriggerBox();
            this.pnlGrupos = new System.Windows.Forms.TableLayoutPanel();
            this.gridPanelGrupos = new PelnoDex.PDV.Gui.Panels.GridPanel.UcGridPanelAtendimentoGrupo();
            this.pnlLayoutHeaderGrupos = new System.Windows.Forms.TableLayoutPanel();
            this.imgExpandirRecolherGrupos = new System.Windows.Forms.PictureBox();
            this.imgAtualizarGrupos = new System.Windows.Forms.PictureBox();
            this.lblHeaderGrupos = new System.Windows.Forms.Label();
            this.pnlMain.SuspendLayout();
            this.pnlLayoutPesquisa.SuspendLayout();
            this.pnlProdutos.SuspendLayout();
            this.pnlProdutosContent.SuspendLayout();
            this.pnlLayoutHeaderProdutos.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgPesquisa)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgFavoritos)).BeginInit();
            this.pnlProdutoPesquisa.SuspendLayout();
            this.pnlGrupos.SuspendLayout();
            this.pnlLayoutHeaderGrupos.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgExpandirRecolherGrupos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgAtualizarGrupos)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.pnlLayoutPesquisa);
            this.pnlMain.Size = new System.Drawing.Size(889, 769);
            // 
            // pnlLayoutPesquisa
            // 
            this.pnlLayoutPesquisa.ColumnCount = 1;
            this.pnlLayoutPesquisa.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayoutPesquisa.Controls.Add(this.pnlProdutos, 0, 1);
            this.pnlLayoutPesquisa.Controls.Add(this.pnlGrupos, 0, 0);
            this.pnlLayoutPesquisa.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayoutPesquisa.Location = new System.Drawing.Point(0, 0);
            this.pnlLayoutPesquisa.Margin = new System.Windows.Forms.Padding(1, 1, 10, 1);
            this.pnlLayoutPesquisa.Name = "pnlLayoutPesquisa";
            this.pnlLayoutPesquisa.RowCount = 2;
            this.pnlLayoutPesquisa.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayoutPesquisa.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayoutPesquisa.Size = new System.Drawing.Size(889, 769);
            this.pnlLayoutPesquisa.TabIndex = 2;
            // 
            // pnlProdutos
            // 
            this.pnlProdutos.AutoSize = true;
            this.pnlProdutos.ColumnCount = 1;
            this.pnlProdutos.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlProdutos.Controls.Add(this.pnlProdutosContent, 0, 1);
            this.pnlProdutos.Controls.Add(this.pnlLayoutHeaderProdutos, 0, 0);
            this.pnlProdutos.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlProdutos.Location = new System.Drawing.Point(0, 93);
            this.pnlProdutos.Margin = new System.Windows.Forms.Padding(0);
            this.pnlProdutos.Name = "pnlProdutos";
            this.pnlProdutos.Padding = new System.Windows.Forms.Padding(1);
            this.pnlProdutos.RowCount = 2;
            this.pnlProdutos.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlProdutos.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlProdutos.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlProdutos.Size = new System.Drawing.Size(889, 676);
            this.pnlProdutos.TabIndex = 6;
            this.pnlProdutos.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlGrupos_Paint);
            // 
            // pnlProdutosContent
            // 
            this.pnlProdutosContent.Controls.Add(this.gridPanelProdutos);
            this.pnlProdutosContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlProdutosContent.Location = new System.Drawing.Point(1, 73);
            this.pnlProdutosContent.Margin = new System.Windows.Forms.Padding(0);
            this.pnlProdutosContent.Name = "pnlProdutosContent";
            this.pnlProdutosContent.Padding = new System.Windows.Forms.Padding(5);
            this.pnlProdutosContent.Size = new System.Drawing.Size(887, 602);
            this.pnlProdutosContent.TabIndex = 2;
            // 
            // gridPanelProdutos
            // 
            this.gridPanelProdutos.AutoScroll = true;
            this.gridPanelProdutos.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridPanelProdutos.Location = new System.Drawing.Point(5, 5);
            this.gridPanelProdutos.Margin = new System.Windows.Forms.Padding(0);
            this.gridPanelProdutos.Name = "gridPanelProdutos";
            this.gridPanelProdutos.Size = new System.Drawing.Size(877, 592);
            this.gridPanelProdutos.TabIndex = 0;
            this.gridPanelProdutos.TabStop = true;
            // 
            // pnlLayoutHeaderProdutos
            // 
            this.pnlLayoutHeaderProdutos.AutoSize = true;
            this.pnlLayoutHeaderProdutos.ColumnCount = 3;
            this.pnlLayoutHeaderProdutos.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayoutHeaderProdutos.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayoutHeaderProdutos.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayoutHeaderProdutos.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayoutHeaderProdutos.Controls.Add(this.imgPesquisa, 2, 0);
            this.pnlLayoutHeaderProdutos.Controls.Add(this.lblHeaderProdutos, 0, 0);
            this.pnlLayoutHeaderProdutos.Controls.Add(this.imgFavoritos, 1, 0);
            this.pnlLayoutHeaderProdutos.Controls.Add(this.pnlProdutoPesquisa, 0, 1);
            this.pnlLayoutHeaderProdutos.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlLayoutHeaderProdutos.Location = new System.Drawing.Point(1, 1);
            this.pnlLayoutHeaderProdutos.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayoutHeaderProdutos.Name = "pnlLayoutHeaderProdutos";
            this.pnlLayoutHeaderProdutos.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
            this.pnlLayoutHeaderProdutos.RowCount = 2;
            this.pnlLayoutHeaderProdutos.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayoutHeaderProdutos.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayoutHeaderProdutos.Size = new System.Drawing.Size(887, 72);
            this.pnlLayoutHeaderProdutos.TabIndex = 3;
            this.pnlLayoutHeaderProdutos.Paint += new System.Windows.Forms.PaintEventHandler(this.HeaderGrupos_Paint);
            // 
            // imgPesquisa
            // 
            this.imgPesquisa.Cursor = System.Windows.Forms.Cursors.Hand;
            this.imgPesquisa.Dock = System.Windows.Forms.DockStyle.Right;
            this.imgPesquisa.Location = new System.Drawing.Point(859, 0);
            this.imgPesquisa.Margin = new System.Windows.Forms.Padding(0);
            this.imgPesquisa.Name = "imgPesquisa";
            this.imgPesquisa.Size = new System.Drawing.Size(28, 28);
            this.imgPesquisa.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.imgPesquisa.TabIndex = 5;
            this.imgPesquisa.TabStop = false;
            this.imgPesquisa.Click += new System.EventHandler(this.ImgPesquisa_Click);
            // 
            // lblHeaderProdutos
            // 
            this.lblHeaderProdutos.AutoSize = true;
            this.lblHeaderProdutos.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblHeaderProdutos.Location = new System.Drawing.Point(1, 1);
            this.lblHeaderProdutos.Margin = new System.Windows.Forms.Padding(1);
            this.lblHeaderProdutos.Name = "lblHeaderProdutos";
            this.lblHeaderProdutos.Size = new System.Drawing.Size(58, 26);
            this.lblHeaderProdutos.TabIndex = 4;
            this.lblHeaderProdutos.Text = "Produtos";
            this.lblHeaderProdutos.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // imgFavoritos
            // 
            this.imgFavoritos.Cursor = System.Windows.Forms.Cursors.Hand;
            this.imgFavoritos.Dock = System.Windows.Forms.DockStyle.Right;
            this.imgFavoritos.Location = new System.Drawing.Point(831, 0);
            this.imgFavoritos.Margin = new System.Windows.Forms.Padding(0);
            this.imgFavoritos.Name = "imgFavoritos";
            this.imgFavoritos.Size = new System.Drawing.Size(28, 28);
            this.imgFavoritos.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.imgFavoritos.TabIndex = 3;
            this.imgFavoritos.TabStop = false;
            this.imgFavoritos.Click += new System.EventHandler(this.ImgFavoritos_Click);
            // 
            // pnlProdutoPesquisa
            // 
            this.pnlProdutoPesquisa.AutoSize = true;
            this.pnlProdutoPesquisa.BackColor = System.Drawing.SystemColors.Control;
            this.pnlProdutoPesquisa.ColumnCount = 1;
            this.pnlLayoutHeaderProdutos.SetColumnSpan(this.pnlProdutoPesquisa, 3);
            this.pnlProdutoPesquisa.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlProdutoPesquisa.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlProdutoPesquisa.Controls.Add(this.txtProdutoPesquisa, 0, 0);
            this.pnlProdutoPesquisa.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlProdutoPesquisa.Location = new System.Drawing.Point(0, 28);
            this.pnlProdutoPesquisa.Margin = new System.Windows.Forms.Padding(0);
            this.pnlProdutoPesquisa.Name = "pnlProdutoPesquisa";
            this.pnlProdutoPesquisa.Padding = new System.Windows.Forms.Padding(10);
            this.pnlProdutoPesquisa.RowCount = 1;
            this.pnlProdutoPesquisa.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlProdutoPesquisa.Size = new System.Drawing.Size(887, 43);
            this.pnlProdutoPesquisa.TabIndex = 1;
            // 
            // txtProdutoPesquisa
            // 
            this.txtProdutoPesquisa.BorderColor = System.Drawing.Color.Silver;
            this.txtProdutoPesquisa.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtProdutoPesquisa.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtProdutoPesquisa.BorderWidth = 1;
            this.txtProdutoPesquisa.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtProdutoPesquisa.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtProdutoPesquisa.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtProdutoPesquisa.DataType = Veltatec.Base.Enums.DataType.String;
            this.txtProdutoPesquisa.Decimals = 2;
            this.txtProdutoPesquisa.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.txtProdutoPesquisa.IsEnterTab = false;
            this.txtProdutoPesquisa.IsRequired = false;
            this.txtProdutoPesquisa.IsSelctAllOnEnter = true;
            this.txtProdutoPesquisa.Location = new System.Drawing.Point(10, 10);
            this.txtProdutoPesquisa.Margin = new System.Windows.Forms.Padding(0);
            this.txtProdutoPesquisa.Name = "txtProdutoPesquisa";
            this.txtProdutoPesquisa.PerformTriggerOnKeyEnter = true;
            this.txtProdutoPesquisa.ShowTriggerButton = true;
            this.txtProdutoPesquisa.Size = new System.Drawing.Size(867, 23);
            this.txtProdutoPesquisa.TabIndex = 0;
            this.txtProdutoPesquisa.TextMaxLength = 0;
            this.txtProdutoPesquisa.ToolTipText = "";
            this.txtProdutoPesquisa.ToolTipTitle = "Informação";
            this.txtProdutoPesquisa.TriggerImage = null;
            this.txtProdutoPesquisa.TriggerClick += new System.EventHandler(this.TxtProdutoPesquisa_TriggerClick);
            this.txtProdutoPesquisa.TextChanged += new System.EventHandler(this.TxtProdutoPesquisa_TextChanged);
            this.txtProdutoPesquisa.KeyUp += new System.Windows.Forms.KeyEventHandler(this.TxtProdutoPesquisa_KeyUp);
            // 
            // pnlGrupos
            // 
            this.pnlGrupos.AutoSize = true;
            this.pnlGrupos.ColumnCount = 1;
            this.pnlGrupos.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlGrupos.Controls.Add(this.gridPanelGrupos, 0, 1);
            this.pnlGrupos.Controls.Add(this.pnlLayoutHeaderGrupos, 0, 0);
            this.pnlGrupos.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlGrupos.Location = new System.Drawing.Point(0, 0);
            this.pnlGrupos.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.pnlGrupos.Name = "pnlGrupos";
            this.pnlGrupos.Padding = new System.Windows.Forms.Padding(1);
            this.pnlGrupos.RowCount = 2;
            this.pnlGrupos.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlGrupos.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlGrupos.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlGrupos.Size = new System.Drawing.Size(889, 83);
            this.pnlGrupos.TabIndex = 5;
            this.pnlGrupos.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlGrupos_Paint);
            // 
            // gridPanelGrupos
            // 
            this.gridPanelGrupos.AutoScroll = true;
            this.gridPanelGrupos.AutoSize = true;
            this.gridPanelGrupos.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.gridPanelGrupos.Dock = System.Windows.Forms.DockStyle.Top;
            this.gridPanelGrupos.Location = new System.Drawing.Point(6, 35);
            this.gridPanelGrupos.Margin = new System.Windows.Forms.Padding(5);
            this.gridPanelGrupos.MinimumSize = new System.Drawing.Size(0, 42);
            this.gridPanelGrupos.Name = "gridPanelGrupos";
            this.gridPanelGrupos.Size = new System.Drawing.Size(877, 42);
            this.gridPanelGrupos.TabIndex = 1;
            this.gridPanelGrupos.TabStop = true;
            // 
            // pnlLayoutHeaderGrupos
            // 
            this.pnlLayoutHeaderGrupos.AutoSize = true;
            this.pnlLayoutHeaderGrupos.ColumnCount = 3;
            this.pnlLayoutHeaderGrupos.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayoutHeaderGrupos.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayoutHeaderGrupos.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayoutHeaderGrupos.Controls.Add(this.imgExpandirRecolherGrupos, 2, 0);
            this.pnlLayoutHeaderGrupos.Controls.Add(this.imgAtualizarGrupos, 1, 0);
            this.pnlLayoutHeaderGrupos.Controls.Add(this.lblHeaderGrupos, 0, 0);
            this.pnlLayoutHeaderGrupos.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlLayoutHeaderGrupos.Location = new System.Drawing.Point(1, 1);
            this.pnlLayoutHeaderGrupos.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayoutHeaderGrupos.Name = "pnlLayoutHeaderGrupos";
            this.pnlLayoutHeaderGrupos.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
            this.pnlLayoutHeaderGrupos.RowCount = 1;
            this.pnlLayoutHeaderGrupos.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayoutHeaderGrupos.Size = new System.Drawing.Size(887, 29);
            this.pnlLayoutHeaderGrupos.TabIndex = 0;
            this.pnlLayoutHeaderGrupos.Paint += new System.Windows.Forms.PaintEventHandler(this.HeaderGrupos_Paint);
            // 
            // imgExpandirRecolherGrupos
            // 
            this.imgExpandirRecolherGrupos.Cursor = System.Windows.Forms.Cursors.Hand;
            this.imgExpandirRecolherGrupos.Dock = System.Windows.Forms.DockStyle.Right;
            this.imgExpandirRecolherGrupos.Location = new System.Drawing.Point(859, 0);
            this.imgExpandirRecolherGrupos.Margin = new System.Windows.Forms.Padding(0);
            this.imgExpandirRecolherGrupos.Name = "imgExpandirRecolherGrupos";
            this.imgExpandirRecolherGrupos.Size = new System.Drawing.Size(28, 28);
            this.imgExpandirRecolherGrupos.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.imgExpandirRecolherGrupos.TabIndex = 4;
            this.imgExpandirRecolherGrupos.TabStop = false;
            this.imgExpandirRecolherGrupos.Click += new System.EventHandler(this.ImgExpandirRecolherGrupos_Click);
            // 
            // imgAtualizarGrupos
            // 
            this.imgAtualizarGrupos.Cursor = System.Windows.Forms.Cursors.Hand;
            this.imgAtualizarGrupos.Dock = System.Windows.Forms.DockStyle.Right;
            this.imgAtualizarGrupos.Location = new System.Drawing.Point(831, 0);
            this.imgAtualizarGrupos.Margin = new System.Windows.Forms.Padding(0);
            this.imgAtualizarGrupos.Name = "imgAtualizarGrupos";
            this.imgAtualizarGrupos.Size = new System.Drawing.Size(28, 28);
            this.imgAtualizarGrupos.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.imgAtualizarGrupos.TabIndex = 2;
            this.imgAtualizarGrupos.TabStop = false;
            this.imgAtualizarGrupos.Click += new System.EventHandler(this.ImgAtualizarGrupos_Click);
            // 
            // lblHeaderGrupos
            // 
            this.lblHeaderGrupos.AutoSize = true;
            this.lblHeaderGrupos.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblHeaderGrupos.Location = new System.Drawing.Point(1, 1);
            this.lblHeaderGrupos.Margin = new System.Windows.Forms.Padding(1);
            this.lblHeaderGrupos.Name = "lblHeaderGrupos";
            this.lblHeaderGrupos.Size = new System.Drawing.Size(48, 26);
            this.lblHeaderGrupos.TabIndex = 3;
            this.lblHeaderGrupos.Text = "Grupos";
            this.lblHeaderGrupos.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // UcPanelConsultaProdutoTochScreen
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "UcPanelConsultaProdutoTochScreen";
            this.Size = new System.Drawing.Size(889, 769);
            this.Load += new System.EventHandler(this.UcPanelConsultaProdutoTochScreen_Load);
            this.pnlMain.ResumeLayout(false);
            this.pnlLayoutPesquisa.ResumeLayout(false);
            this.pnlLayoutPesquisa.PerformLayout();
            this.pnlProdutos.ResumeLayout(false);
            this.pnlProdutos.PerformLayout();
            this.pnlProdutosContent.ResumeLayout(false);
            this.pnlLayoutHeaderProdutos.ResumeLayout(false);
            this.pnlLayoutHeaderProdutos.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgPesquisa)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgFavoritos)).EndInit();
            this.pnlProdutoPesquisa.ResumeLayout(false);
            this.pnlProdutoPesquisa.PerformLayout();
            this.pnlGrupos.ResumeLayout(false);
            this.pnlGrupos.PerformLayout();
            this.pnlLayoutHeaderGrupos.ResumeLayout(false);
            this.pnlLayoutHeaderGrupos.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgExpandirRecolherGrupos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgAtualizarGrupos)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel pnlLayoutPesquisa;
        private System.Windows.Forms.TableLayoutPanel pnlProdutos;
        private System.Windows.Forms.Panel pnlProdutosContent;
        private GridPanel.UcGridPanelAtendimentoProduto gridPanelProdutos;
        private System.Windows.Forms.TableLayoutPanel pnlProdutoPesquisa;
        private Veltatec.Util.Lib.Windows.Controls.PTriggerBox txtProdutoPesquisa;
        private System.Windows.Forms.TableLayoutPanel pnlGrupos;
        private System.Windows.Forms.TableLayoutPanel pnlLayoutHeaderGrupos;
        private GridPanel.UcGridPanelAtendimentoGrupo gridPanelGrupos;
        private System.Windows.Forms.PictureBox imgAtualizarGrupos;
        private System.Windows.Forms.TableLayoutPanel pnlLayoutHeaderProdutos;
        private System.Windows.Forms.PictureBox imgFavoritos;
        private System.Windows.Forms.Label lblHeaderGrupos;
        private System.Windows.Forms.Label lblHeaderProdutos;
        private System.Windows.Forms.PictureBox imgPesquisa;
        private System.Windows.Forms.PictureBox imgExpandirRecolherGrupos;
    }
}
