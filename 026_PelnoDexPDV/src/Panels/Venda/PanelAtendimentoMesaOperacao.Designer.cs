namespace PelnoDex.PDV.Panels.Venda
{
    partial class PanelAtendimentoMesaOperacao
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.pnlAtendimentoMesaItem = new System.Windows.Forms.TableLayoutPanel();
            this.pnlTotal = new Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel();
            this.pnlTotalContent = new System.Windows.Forms.TableLayoutPanel();
            this.lblTotalLiquido = new System.Windows.Forms.Label();
            this.pnlSubTotalInfo = new System.Windows.Forms.TableLayoutPanel();
            this.lblTotalAtendimento = new System.Windows.Forms.Label();
            this.lblTotalAtendimentoInfo = new System.Windows.Forms.Label();
            this.lblTotalFaturamentos = new System.Windows.Forms.Label();
            this.lblTotalFaturamentosInfo = new System.Windows.Forms.Label();
            this.lblTotalItens = new System.Windows.Forms.Label();
            this.lblTotalItensInfo = new System.Windows.Forms.Label();
            this.lblValorServicosInfo = new System.Windows.Forms.Label();
            this.lblValorServicos = new System.Windows.Forms.Label();
            this.pnlDetalhe = new System.Windows.Forms.TableLayoutPanel();
            this.imgConsumidor = new PelnoDex.PDV.Forms.Venda.RoundPictureBox();
            this.lblConsumidor = new System.Windows.Forms.Label();
            this.lblDetalhe = new System.Windows.Forms.Label();
            this.lblLocalizacao = new System.Windows.Forms.Label();
            this.pnlGridAtendimentoMesaItem = new System.Windows.Forms.Panel();
            this.gridPanelAtendimentoItem = new PelnoDex.PDV.Gui.Panels.GridPanel.UcGridPanelAtendimentoItem();
            this.pnlConsultaProdutoTochScreen = new PelnoDex.PDV.Gui.Panels.UcPanelConsultaProdutoTochScreen();
            this.pnlMain.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.pnlAtendimentoMesaItem.SuspendLayout();
            this.pnlTotal.ContentPanel.SuspendLayout();
            this.pnlTotalContent.SuspendLayout();
            this.pnlSubTotalInfo.SuspendLayout();
            this.pnlDetalhe.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgConsumidor)).BeginInit();
            this.pnlGridAtendimentoMesaItem.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.pnlLayout);
            this.pnlMain.Size = new System.Drawing.Size(1075, 614);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 2;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.Controls.Add(this.pnlAtendimentoMesaItem, 1, 0);
            this.pnlLayout.Controls.Add(this.pnlConsultaProdutoTochScreen, 0, 0);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(0, 0);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 1;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Size = new System.Drawing.Size(1075, 614);
            this.pnlLayout.TabIndex = 2;
            // 
            // pnlAtendimentoMesaItem
            // 
            this.pnlAtendimentoMesaItem.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlAtendimentoMesaItem.AutoSize = true;
            this.pnlAtendimentoMesaItem.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlAtendimentoMesaItem.ColumnCount = 1;
            this.pnlAtendimentoMesaItem.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlAtendimentoMesaItem.Controls.Add(this.pnlTotal, 0, 3);
            this.pnlAtendimentoMesaItem.Controls.Add(this.pnlDetalhe, 0, 1);
            this.pnlAtendimentoMesaItem.Controls.Add(this.pnlGridAtendimentoMesaItem, 0, 2);
            this.pnlAtendimentoMesaItem.Location = new System.Drawing.Point(673, 0);
            this.pnlAtendimentoMesaItem.Margin = new System.Windows.Forms.Padding(0);
            this.pnlAtendimentoMesaItem.Name = "pnlAtendimentoMesaItem";
            this.pnlAtendimentoMesaItem.Padding = new System.Windows.Forms.Padding(1);
            this.pnlAtendimentoMesaItem.RowCount = 4;
            this.pnlAtendimentoMesaItem.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlAtendimentoMesaItem.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlAtendimentoMesaItem.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlAtendimentoMesaItem.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlAtendimentoMesaItem.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlAtendimentoMesaItem.Size = new System.Drawing.Size(402, 614);
            this.pnlAtendimentoMesaItem.TabIndex = 0;
            this.pnlAtendimentoMesaItem.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlAtendimentoMesaItem_Paint);
            // 
            // pnlTotal
            // 
            this.pnlTotal.ApplyTheme = true;
            this.pnlTotal.AutoSize = true;
            this.pnlTotal.BackColor = System.Drawing.Color.White;
            this.pnlTotal.BorderColor = System.Drawing.Color.Silver;
            this.pnlTotal.BorderSize = 2;
            // 
            // pnlTotal.ContentPanel
            // 
            this.pnlTotal.ContentPanel.AutoSize = true;
            this.pnlTotal.ContentPanel.Controls.Add(this.pnlTotalContent);
            this.pnlTotal.ContentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTotal.ContentPanel.Location = new System.Drawing.Point(6, 21);
            this.pnlTotal.ContentPanel.Margin = new System.Windows.Forms.Padding(5);
            this.pnlTotal.ContentPanel.Name = "ucpanelContent";
            this.pnlTotal.ContentPanel.Size = new System.Drawing.Size(388, 80);
            this.pnlTotal.ContentPanel.TabIndex = 1;
            this.pnlTotal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTotal.Location = new System.Drawing.Point(1, 506);
            this.pnlTotal.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTotal.MinimumSize = new System.Drawing.Size(400, 0);
            this.pnlTotal.Name = "pnlTotal";
            this.pnlTotal.ShowBorder = false;
            this.pnlTotal.Size = new System.Drawing.Size(400, 107);
            this.pnlTotal.TabIndex = 3;
            this.pnlTotal.TabStop = false;
            this.pnlTotal.Title = "Total do Atendimento";
            this.pnlTotal.TitleAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlTotalContent
            // 
            this.pnlTotalContent.AutoSize = true;
            this.pnlTotalContent.BackColor = System.Drawing.Color.Transparent;
            this.pnlTotalContent.ColumnCount = 2;
            this.pnlTotalContent.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlTotalContent.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlTotalContent.Controls.Add(this.lblTotalLiquido, 1, 0);
            this.pnlTotalContent.Controls.Add(this.pnlSubTotalInfo, 0, 0);
            this.pnlTotalContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTotalContent.Location = new System.Drawing.Point(0, 0);
            this.pnlTotalContent.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTotalContent.Name = "pnlTotalContent";
            this.pnlTotalContent.RowCount = 1;
            this.pnlTotalContent.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTotalContent.Size = new System.Drawing.Size(388, 80);
            this.pnlTotalContent.TabIndex = 7;
            // 
            // lblTotalLiquido
            // 
            this.lblTotalLiquido.AutoSize = true;
            this.lblTotalLiquido.BackColor = System.Drawing.Color.Transparent;
            this.lblTotalLiquido.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblTotalLiquido.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblTotalLiquido.ForeColor = System.Drawing.Color.Black;
            this.lblTotalLiquido.Location = new System.Drawing.Point(135, 64);
            this.lblTotalLiquido.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalLiquido.Name = "lblTotalLiquido";
            this.lblTotalLiquido.Size = new System.Drawing.Size(252, 15);
            this.lblTotalLiquido.TabIndex = 1;
            this.lblTotalLiquido.Text = "0,00";
            this.lblTotalLiquido.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // pnlSubTotalInfo
            // 
            this.pnlSubTotalInfo.AutoSize = true;
            this.pnlSubTotalInfo.ColumnCount = 2;
            this.pnlSubTotalInfo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlSubTotalInfo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlSubTotalInfo.Controls.Add(this.lblTotalAtendimento, 1, 2);
            this.pnlSubTotalInfo.Controls.Add(this.lblTotalAtendimentoInfo, 0, 2);
            this.pnlSubTotalInfo.Controls.Add(this.lblTotalFaturamentos, 1, 4);
            this.pnlSubTotalInfo.Controls.Add(this.lblTotalFaturamentosInfo, 0, 4);
            this.pnlSubTotalInfo.Controls.Add(this.lblTotalItens, 1, 1);
            this.pnlSubTotalInfo.Controls.Add(this.lblTotalItensInfo, 0, 1);
            this.pnlSubTotalInfo.Controls.Add(this.lblValorServicosInfo, 0, 3);
            this.pnlSubTotalInfo.Controls.Add(this.lblValorServicos, 1, 3);
            this.pnlSubTotalInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlSubTotalInfo.Location = new System.Drawing.Point(0, 0);
            this.pnlSubTotalInfo.Margin = new System.Windows.Forms.Padding(0);
            this.pnlSubTotalInfo.Name = "pnlSubTotalInfo";
            this.pnlSubTotalInfo.RowCount = 5;
            this.pnlSubTotalInfo.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlSubTotalInfo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlSubTotalInfo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlSubTotalInfo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlSubTotalInfo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlSubTotalInfo.Size = new System.Drawing.Size(134, 80);
            this.pnlSubTotalInfo.TabIndex = 0;
            // 
            // lblTotalAtendimento
            // 
            this.lblTotalAtendimento.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTotalAtendimento.Location = new System.Drawing.Point(63, 21);
            this.lblTotalAtendimento.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalAtendimento.MinimumSize = new System.Drawing.Size(70, 0);
            this.lblTotalAtendimento.Name = "lblTotalAtendimento";
            this.lblTotalAtendimento.Size = new System.Drawing.Size(70, 18);
            this.lblTotalAtendimento.TabIndex = 5;
            this.lblTotalAtendimento.Text = "0,00";
            // 
            // lblTotalAtendimentoInfo
            // 
            this.lblTotalAtendimentoInfo.AutoSize = true;
            this.lblTotalAtendimentoInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTotalAtendimentoInfo.Location = new System.Drawing.Point(1, 21);
            this.lblTotalAtendimentoInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalAtendimentoInfo.Name = "lblTotalAtendimentoInfo";
            this.lblTotalAtendimentoInfo.Size = new System.Drawing.Size(60, 18);
            this.lblTotalAtendimentoInfo.TabIndex = 1;
            this.lblTotalAtendimentoInfo.Text = "SubTotal:";
            this.lblTotalAtendimentoInfo.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblTotalFaturamentos
            // 
            this.lblTotalFaturamentos.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTotalFaturamentos.Location = new System.Drawing.Point(63, 61);
            this.lblTotalFaturamentos.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalFaturamentos.MinimumSize = new System.Drawing.Size(70, 0);
            this.lblTotalFaturamentos.Name = "lblTotalFaturamentos";
            this.lblTotalFaturamentos.Size = new System.Drawing.Size(70, 18);
            this.lblTotalFaturamentos.TabIndex = 7;
            this.lblTotalFaturamentos.Text = "0,00";
            // 
            // lblTotalFaturamentosInfo
            // 
            this.lblTotalFaturamentosInfo.AutoSize = true;
            this.lblTotalFaturamentosInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTotalFaturamentosInfo.Location = new System.Drawing.Point(1, 61);
            this.lblTotalFaturamentosInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalFaturamentosInfo.Name = "lblTotalFaturamentosInfo";
            this.lblTotalFaturamentosInfo.Size = new System.Drawing.Size(60, 18);
            this.lblTotalFaturamentosInfo.TabIndex = 3;
            this.lblTotalFaturamentosInfo.Text = "Pagtos:";
            this.lblTotalFaturamentosInfo.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblTotalItens
            // 
            this.lblTotalItens.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTotalItens.Location = new System.Drawing.Point(63, 1);
            this.lblTotalItens.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalItens.MinimumSize = new System.Drawing.Size(70, 0);
            this.lblTotalItens.Name = "lblTotalItens";
            this.lblTotalItens.Size = new System.Drawing.Size(70, 18);
            this.lblTotalItens.TabIndex = 4;
            this.lblTotalItens.Text = "0";
            // 
            // lblTotalItensInfo
            // 
            this.lblTotalItensInfo.AutoSize = true;
            this.lblTotalItensInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTotalItensInfo.Location = new System.Drawing.Point(1, 1);
            this.lblTotalItensInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalItensInfo.Name = "lblTotalItensInfo";
            this.lblTotalItensInfo.Size = new System.Drawing.Size(60, 18);
            this.lblTotalItensInfo.TabIndex = 0;
            this.lblTotalItensInfo.Text = "Itens:";
            this.lblTotalItensInfo.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblValorServicosInfo
            // 
            this.lblValorServicosInfo.AutoSize = true;
            this.lblValorServicosInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorServicosInfo.Location = new System.Drawing.Point(1, 41);
            this.lblValorServicosInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblValorServicosInfo.Name = "lblValorServicosInfo";
            this.lblValorServicosInfo.Size = new System.Drawing.Size(60, 18);
            this.lblValorServicosInfo.TabIndex = 2;
            this.lblValorServicosInfo.Text = "Serviços:";
            this.lblValorServicosInfo.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblValorServicos
            // 
            this.lblValorServicos.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorServicos.Location = new System.Drawing.Point(63, 41);
            this.lblValorServicos.Margin = new System.Windows.Forms.Padding(1);
            this.lblValorServicos.MinimumSize = new System.Drawing.Size(70, 0);
            this.lblValorServicos.Name = "lblValorServicos";
            this.lblValorServicos.Size = new System.Drawing.Size(70, 18);
            this.lblValorServicos.TabIndex = 6;
            this.lblValorServicos.Text = "0,00";
            // 
            // pnlDetalhe
            // 
            this.pnlDetalhe.AutoSize = true;
            this.pnlDetalhe.ColumnCount = 2;
            this.pnlDetalhe.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlDetalhe.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlDetalhe.Controls.Add(this.imgConsumidor, 0, 0);
            this.pnlDetalhe.Controls.Add(this.lblConsumidor, 1, 2);
            this.pnlDetalhe.Controls.Add(this.lblDetalhe, 1, 0);
            this.pnlDetalhe.Controls.Add(this.lblLocalizacao, 1, 1);
            this.pnlDetalhe.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlDetalhe.Location = new System.Drawing.Point(1, 1);
            this.pnlDetalhe.Margin = new System.Windows.Forms.Padding(0);
            this.pnlDetalhe.Name = "pnlDetalhe";
            this.pnlDetalhe.Padding = new System.Windows.Forms.Padding(1);
            this.pnlDetalhe.RowCount = 3;
            this.pnlDetalhe.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlDetalhe.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlDetalhe.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlDetalhe.Size = new System.Drawing.Size(400, 78);
            this.pnlDetalhe.TabIndex = 1;
            this.pnlDetalhe.Paint += new System.Windows.Forms.PaintEventHandler(this.LblDetalheCupom_Paint);
            // 
            // imgConsumidor
            // 
            this.imgConsumidor.Location = new System.Drawing.Point(1, 1);
            this.imgConsumidor.Margin = new System.Windows.Forms.Padding(0);
            this.imgConsumidor.Name = "imgConsumidor";
            this.pnlDetalhe.SetRowSpan(this.imgConsumidor, 3);
            this.imgConsumidor.Size = new System.Drawing.Size(68, 76);
            this.imgConsumidor.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.imgConsumidor.TabIndex = 0;
            this.imgConsumidor.TabStop = false;
            // 
            // lblConsumidor
            // 
            this.lblConsumidor.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblConsumidor.Location = new System.Drawing.Point(70, 44);
            this.lblConsumidor.Margin = new System.Windows.Forms.Padding(1);
            this.lblConsumidor.Name = "lblConsumidor";
            this.lblConsumidor.Padding = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.lblConsumidor.Size = new System.Drawing.Size(328, 26);
            this.lblConsumidor.TabIndex = 2;
            this.lblConsumidor.Text = "Consumidor";
            this.lblConsumidor.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblDetalhe
            // 
            this.lblDetalhe.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDetalhe.AutoSize = true;
            this.lblDetalhe.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblDetalhe.Location = new System.Drawing.Point(70, 2);
            this.lblDetalhe.Margin = new System.Windows.Forms.Padding(1);
            this.lblDetalhe.Name = "lblDetalhe";
            this.lblDetalhe.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.lblDetalhe.Size = new System.Drawing.Size(328, 23);
            this.lblDetalhe.TabIndex = 0;
            this.lblDetalhe.Text = "Detalhe";
            this.lblDetalhe.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.lblDetalhe.Click += new System.EventHandler(this.LblDetalhe_Click);
            // 
            // lblLocalizacao
            // 
            this.lblLocalizacao.AutoSize = true;
            this.lblLocalizacao.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblLocalizacao.Location = new System.Drawing.Point(70, 27);
            this.lblLocalizacao.Margin = new System.Windows.Forms.Padding(1);
            this.lblLocalizacao.Name = "lblLocalizacao";
            this.lblLocalizacao.Size = new System.Drawing.Size(328, 15);
            this.lblLocalizacao.TabIndex = 1;
            this.lblLocalizacao.Text = "Mesa";
            this.lblLocalizacao.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // pnlGridAtendimentoMesaItem
            // 
            this.pnlGridAtendimentoMesaItem.Controls.Add(this.gridPanelAtendimentoItem);
            this.pnlGridAtendimentoMesaItem.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlGridAtendimentoMesaItem.Location = new System.Drawing.Point(1, 79);
            this.pnlGridAtendimentoMesaItem.Margin = new System.Windows.Forms.Padding(0);
            this.pnlGridAtendimentoMesaItem.Name = "pnlGridAtendimentoMesaItem";
            this.pnlGridAtendimentoMesaItem.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
            this.pnlGridAtendimentoMesaItem.Size = new System.Drawing.Size(400, 427);
            this.pnlGridAtendimentoMesaItem.TabIndex = 4;
            this.pnlGridAtendimentoMesaItem.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlGridAtendimentoMesaItem_Paint);
            // 
            // gridPanelAtendimentoItem
            // 
            this.gridPanelAtendimentoItem.AutoScroll = true;
            this.gridPanelAtendimentoItem.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridPanelAtendimentoItem.Location = new System.Drawing.Point(0, 0);
            this.gridPanelAtendimentoItem.Margin = new System.Windows.Forms.Padding(0);
            this.gridPanelAtendimentoItem.Name = "gridPanelAtendimentoItem";
            this.gridPanelAtendimentoItem.Size = new System.Drawing.Size(400, 426);
            this.gridPanelAtendimentoItem.TabIndex = 2;
            this.gridPanelAtendimentoItem.TabStop = true;
            // 
            // pnlConsultaProdutoTochScreen
            // 
            this.pnlConsultaProdutoTochScreen.BackColor = System.Drawing.Color.Transparent;
            this.pnlConsultaProdutoTochScreen.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlConsultaProdutoTochScreen.IsGourmet = false;
            this.pnlConsultaProdutoTochScreen.Location = new System.Drawing.Point(0, 0);
            this.pnlConsultaProdutoTochScreen.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.pnlConsultaProdutoTochScreen.Name = "pnlConsultaProdutoTochScreen";
            this.pnlConsultaProdutoTochScreen.GridItemProdutoClick = null;
            this.pnlConsultaProdutoTochScreen.Size = new System.Drawing.Size(663, 614);
            this.pnlConsultaProdutoTochScreen.TabIndex = 1;
            // 
            // PanelAtendimentoMesaOperacao
            // 
            this.Name = "PanelAtendimentoMesaOperacao";
            this.Size = new System.Drawing.Size(1075, 614);
            this.pnlMain.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlAtendimentoMesaItem.ResumeLayout(false);
            this.pnlAtendimentoMesaItem.PerformLayout();
            this.pnlTotal.ContentPanel.ResumeLayout(false);
            this.pnlTotal.ContentPanel.PerformLayout();
            this.pnlTotalContent.ResumeLayout(false);
            this.pnlTotalContent.PerformLayout();
            this.pnlSubTotalInfo.ResumeLayout(false);
            this.pnlSubTotalInfo.PerformLayout();
            this.pnlDetalhe.ResumeLayout(false);
            this.pnlDetalhe.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgConsumidor)).EndInit();
            this.pnlGridAtendimentoMesaItem.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private System.Windows.Forms.TableLayoutPanel pnlAtendimentoMesaItem;
        private System.Windows.Forms.Label lblDetalhe;
        private Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel pnlTotal;
        private System.Windows.Forms.TableLayoutPanel pnlTotalContent;
        private System.Windows.Forms.Label lblTotalLiquido;
        private PelnoDex.PDV.Gui.Panels.GridPanel.UcGridPanelAtendimentoItem gridPanelAtendimentoItem;
        private System.Windows.Forms.Label lblConsumidor;
        private System.Windows.Forms.TableLayoutPanel pnlSubTotalInfo;
        private System.Windows.Forms.Label lblTotalItensInfo;
        private System.Windows.Forms.Label lblTotalItens;
        private System.Windows.Forms.TableLayoutPanel pnlDetalhe;
        private PelnoDex.PDV.Forms.Venda.RoundPictureBox imgConsumidor;
        private System.Windows.Forms.Label lblTotalAtendimento;
        private System.Windows.Forms.Label lblTotalAtendimentoInfo;
        private System.Windows.Forms.Label lblLocalizacao;
        private PelnoDex.PDV.Gui.Panels.UcPanelConsultaProdutoTochScreen pnlConsultaProdutoTochScreen;
        private System.Windows.Forms.Label lblTotalFaturamentos;
        private System.Windows.Forms.Label lblTotalFaturamentosInfo;
        private System.Windows.Forms.Label lblValorServicosInfo;
        private System.Windows.Forms.Label lblValorServicos;
        private System.Windows.Forms.Panel pnlGridAtendimentoMesaItem;
    }
}
