#pragma warning disable IDE1006 // Estilos de Nomenclatura
namespace PelnoDex.PDV.Forms.Pagamento
{
    partial class FrmPagamentoNaoFiscal
    {
        /// <summary>
        /// Variavel de designer necessária.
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

        #region Código do Designer do Windows Form

        /// <summary>
        /// Método necessário para suporte ao Designer - não modifique 
        /// o conteúdo deste método com o editor de códigos.
        /// </summary>
        private void InitializeComponent()
        {
            pnlTopo = new System.Windows.Forms.TableLayoutPanel();
            imgPagamento = new System.Windows.Forms.PictureBox();
            lblSubTotalInfo = new System.Windows.Forms.Label();
            lblSubTotal = new System.Windows.Forms.Label();
            lblValorPagoInfo = new System.Windows.Forms.Label();
            lblValorRestanteInfo = new System.Windows.Forms.Label();
            lblValorPago = new System.Windows.Forms.Label();
            lblValorRestante = new System.Windows.Forms.Label();
            pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            pnlBotoes = new Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel();
            pnlBotoesContent = new System.Windows.Forms.TableLayoutPanel();
            btnPix = new System.Windows.Forms.Button();
            btnBoleto = new System.Windows.Forms.Button();
            btnVale = new System.Windows.Forms.Button();
            btnPrazo = new System.Windows.Forms.Button();
            btnCredito = new System.Windows.Forms.Button();
            btnTef = new System.Windows.Forms.Button();
            btnCartao = new System.Windows.Forms.Button();
            btnDinheiro = new System.Windows.Forms.Button();
            btnCheque = new System.Windows.Forms.Button();
            pnlMain.SuspendLayout();
            pnlContent.SuspendLayout();
            pnlTopo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)imgPagamento).BeginInit();
            pnlLayout.SuspendLayout();
            pnlBotoes.ContentPanel.SuspendLayout();
            pnlBotoesContent.SuspendLayout();
            SuspendLayout();
            // 
            // pnlMain
            // 
            pnlMain.Size = new System.Drawing.Size(501, 766);
            // 
            // titleBar
            //            
            titleBar.Size = new System.Drawing.Size(501, 32);
            // 
            // pnlContent
            // 
            pnlContent.Controls.Add(pnlLayout);
            pnlContent.Size = new System.Drawing.Size(501, 678);
            // 
            // bottomBar
            // 
            bottomBar.Location = new System.Drawing.Point(0, 710);
            bottomBar.Size = new System.Drawing.Size(501, 56);
            // 
            // pnlTopo
            // 
            pnlTopo.AutoSize = true;
            pnlTopo.ColumnCount = 4;
            pnlTopo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            pnlTopo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            pnlTopo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            pnlTopo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            pnlTopo.Controls.Add(imgPagamento, 0, 0);
            pnlTopo.Controls.Add(lblSubTotalInfo, 2, 0);
            pnlTopo.Controls.Add(lblSubTotal, 3, 0);
            pnlTopo.Controls.Add(lblValorPagoInfo, 2, 1);
            pnlTopo.Controls.Add(lblValorRestanteInfo, 2, 2);
            pnlTopo.Controls.Add(lblValorPago, 3, 1);
            pnlTopo.Controls.Add(lblValorRestante, 3, 2);
            pnlTopo.Dock = System.Windows.Forms.DockStyle.Top;
            pnlTopo.Location = new System.Drawing.Point(0, 0);
            pnlTopo.Margin = new System.Windows.Forms.Padding(0);
            pnlTopo.Name = "pnlTopo";
            pnlTopo.Padding = new System.Windows.Forms.Padding(0, 0, 0, 10);
            pnlTopo.RowCount = 3;
            pnlTopo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnlTopo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnlTopo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnlTopo.Size = new System.Drawing.Size(481, 90);
            pnlTopo.TabIndex = 1;
            pnlTopo.Paint += PnlTopo_Paint;
            // 
            // imgPagamento
            // 
            imgPagamento.Location = new System.Drawing.Point(1, 1);
            imgPagamento.Margin = new System.Windows.Forms.Padding(1, 1, 0, 0);
            imgPagamento.Name = "imgPagamento";
            pnlTopo.SetRowSpan(imgPagamento, 3);
            imgPagamento.Size = new System.Drawing.Size(80, 79);
            imgPagamento.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            imgPagamento.TabIndex = 13;
            imgPagamento.TabStop = false;
            // 
            // lblSubTotalInfo
            // 
            lblSubTotalInfo.AutoSize = true;
            lblSubTotalInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            lblSubTotalInfo.Location = new System.Drawing.Point(341, 1);
            lblSubTotalInfo.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            lblSubTotalInfo.Name = "lblSubTotalInfo";
            lblSubTotalInfo.Size = new System.Drawing.Size(100, 15);
            lblSubTotalInfo.TabIndex = 5;
            lblSubTotalInfo.Text = "Valor Total:";
            lblSubTotalInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblSubTotal
            // 
            lblSubTotal.AutoSize = true;
            lblSubTotal.Dock = System.Windows.Forms.DockStyle.Fill;
            lblSubTotal.Location = new System.Drawing.Point(447, 1);
            lblSubTotal.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            lblSubTotal.Name = "lblSubTotal";
            lblSubTotal.Size = new System.Drawing.Size(31, 15);
            lblSubTotal.TabIndex = 8;
            lblSubTotal.Text = "0,00";
            lblSubTotal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblValorPagoInfo
            // 
            lblValorPagoInfo.AutoSize = true;
            lblValorPagoInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            lblValorPagoInfo.ForeColor = System.Drawing.SystemColors.ControlText;
            lblValorPagoInfo.Location = new System.Drawing.Point(341, 18);
            lblValorPagoInfo.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            lblValorPagoInfo.Name = "lblValorPagoInfo";
            lblValorPagoInfo.Size = new System.Drawing.Size(100, 15);
            lblValorPagoInfo.TabIndex = 9;
            lblValorPagoInfo.Text = "Valor Pago:";
            lblValorPagoInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblValorRestanteInfo
            // 
            lblValorRestanteInfo.AutoSize = true;
            lblValorRestanteInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            lblValorRestanteInfo.ForeColor = System.Drawing.SystemColors.ControlText;
            lblValorRestanteInfo.Location = new System.Drawing.Point(341, 35);
            lblValorRestanteInfo.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            lblValorRestanteInfo.Name = "lblValorRestanteInfo";
            lblValorRestanteInfo.Size = new System.Drawing.Size(100, 44);
            lblValorRestanteInfo.TabIndex = 10;
            lblValorRestanteInfo.Text = "Valor em Aberto:";
            lblValorRestanteInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblValorPago
            // 
            lblValorPago.AutoSize = true;
            lblValorPago.Dock = System.Windows.Forms.DockStyle.Fill;
            lblValorPago.ForeColor = System.Drawing.SystemColors.ControlText;
            lblValorPago.Location = new System.Drawing.Point(447, 18);
            lblValorPago.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            lblValorPago.Name = "lblValorPago";
            lblValorPago.Size = new System.Drawing.Size(31, 15);
            lblValorPago.TabIndex = 11;
            lblValorPago.Text = "0,00";
            lblValorPago.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblValorRestante
            // 
            lblValorRestante.AutoSize = true;
            lblValorRestante.Dock = System.Windows.Forms.DockStyle.Fill;
            lblValorRestante.ForeColor = System.Drawing.SystemColors.ControlText;
            lblValorRestante.Location = new System.Drawing.Point(447, 35);
            lblValorRestante.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            lblValorRestante.Name = "lblValorRestante";
            lblValorRestante.Size = new System.Drawing.Size(31, 44);
            lblValorRestante.TabIndex = 12;
            lblValorRestante.Text = "0,00";
            lblValorRestante.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlLayout
            // 
            pnlLayout.ColumnCount = 1;
            pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            pnlLayout.Controls.Add(pnlTopo, 0, 0);
            pnlLayout.Controls.Add(pnlBotoes, 0, 1);
            pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlLayout.Location = new System.Drawing.Point(10, 10);
            pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            pnlLayout.Name = "pnlLayout";
            pnlLayout.RowCount = 2;
            pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            pnlLayout.Size = new System.Drawing.Size(481, 658);
            pnlLayout.TabIndex = 3;
            // 
            // pnlBotoes
            // 
            pnlBotoes.ApplyTheme = false;
            pnlBotoes.AutoSize = true;
            pnlBotoes.BackColor = System.Drawing.Color.WhiteSmoke;
            pnlBotoes.BorderColor = System.Drawing.Color.Silver;
            pnlBotoes.BorderSize = 2;
            // 
            // pnlBotoes.ContentPanel
            // 
            pnlBotoes.ContentPanel.AutoSize = true;
            pnlBotoes.ContentPanel.Controls.Add(pnlBotoesContent);
            pnlBotoes.ContentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlBotoes.ContentPanel.Location = new System.Drawing.Point(6, 21);
            pnlBotoes.ContentPanel.Margin = new System.Windows.Forms.Padding(5);
            pnlBotoes.ContentPanel.Name = "ucpanelContent";
            pnlBotoes.ContentPanel.Size = new System.Drawing.Size(467, 530);
            pnlBotoes.ContentPanel.TabIndex = 1;
            pnlBotoes.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlBotoes.Location = new System.Drawing.Point(1, 100);
            pnlBotoes.Margin = new System.Windows.Forms.Padding(1, 10, 1, 1);
            pnlBotoes.Name = "pnlBotoes";
            pnlBotoes.ShowBorder = false;
            pnlBotoes.Size = new System.Drawing.Size(479, 557);
            pnlBotoes.TabIndex = 2;
            pnlBotoes.Title = "Meios de Pagamentos";
            pnlBotoes.TitleAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlBotoesContent
            // 
            pnlBotoesContent.AutoSize = true;
            pnlBotoesContent.ColumnCount = 1;
            pnlBotoesContent.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            pnlBotoesContent.Controls.Add(btnPix, 0, 8);
            pnlBotoesContent.Controls.Add(btnBoleto, 0, 6);
            pnlBotoesContent.Controls.Add(btnVale, 0, 5);
            pnlBotoesContent.Controls.Add(btnPrazo, 0, 3);
            pnlBotoesContent.Controls.Add(btnCredito, 0, 7);
            pnlBotoesContent.Controls.Add(btnTef, 0, 2);
            pnlBotoesContent.Controls.Add(btnCartao, 0, 1);
            pnlBotoesContent.Controls.Add(btnDinheiro, 0, 0);
            pnlBotoesContent.Controls.Add(btnCheque, 0, 4);
            pnlBotoesContent.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlBotoesContent.Location = new System.Drawing.Point(0, 0);
            pnlBotoesContent.Margin = new System.Windows.Forms.Padding(0);
            pnlBotoesContent.Name = "pnlBotoesContent";
            pnlBotoesContent.Padding = new System.Windows.Forms.Padding(10);
            pnlBotoesContent.RowCount = 10;
            pnlBotoesContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnlBotoesContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnlBotoesContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnlBotoesContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnlBotoesContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnlBotoesContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnlBotoesContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnlBotoesContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnlBotoesContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnlBotoesContent.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            pnlBotoesContent.Size = new System.Drawing.Size(467, 530);
            pnlBotoesContent.TabIndex = 1;
            // 
            // btnPix
            // 
            btnPix.BackColor = System.Drawing.Color.White;
            btnPix.Dock = System.Windows.Forms.DockStyle.Top;
            btnPix.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnPix.ForeColor = System.Drawing.Color.Black;
            btnPix.Image = PelnoDex.PDV.Properties.Resources.ImgBtnPix;
            btnPix.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnPix.Location = new System.Drawing.Point(10, 458);
            btnPix.Margin = new System.Windows.Forms.Padding(0);
            btnPix.Name = "btnPix";
            btnPix.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            btnPix.Size = new System.Drawing.Size(447, 56);
            btnPix.TabIndex = 8;
            btnPix.Text = "PIX (9)";
            btnPix.UseVisualStyleBackColor = true;
            btnPix.Click += Button_Click;
            // 
            // btnBoleto
            // 
            btnBoleto.BackColor = System.Drawing.Color.White;
            btnBoleto.Dock = System.Windows.Forms.DockStyle.Top;
            btnBoleto.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnBoleto.ForeColor = System.Drawing.Color.Black;
            btnBoleto.Image = PelnoDex.PDV.Properties.Resources.ImgBtnBoleto;
            btnBoleto.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnBoleto.Location = new System.Drawing.Point(10, 346);
            btnBoleto.Margin = new System.Windows.Forms.Padding(0);
            btnBoleto.Name = "btnBoleto";
            btnBoleto.Size = new System.Drawing.Size(447, 56);
            btnBoleto.TabIndex = 6;
            btnBoleto.Text = "Boleto (7)";
            btnBoleto.UseVisualStyleBackColor = true;
            btnBoleto.Click += Button_Click;
            // 
            // btnVale
            // 
            btnVale.BackColor = System.Drawing.Color.White;
            btnVale.Dock = System.Windows.Forms.DockStyle.Top;
            btnVale.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnVale.ForeColor = System.Drawing.Color.Black;
            btnVale.Image = PelnoDex.PDV.Properties.Resources.ImgBtnVale;
            btnVale.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnVale.Location = new System.Drawing.Point(10, 290);
            btnVale.Margin = new System.Windows.Forms.Padding(0);
            btnVale.Name = "btnVale";
            btnVale.Size = new System.Drawing.Size(447, 56);
            btnVale.TabIndex = 5;
            btnVale.Text = "Vale (6)";
            btnVale.UseVisualStyleBackColor = true;
            btnVale.Click += Button_Click;
            // 
            // btnPrazo
            // 
            btnPrazo.BackColor = System.Drawing.Color.White;
            btnPrazo.Dock = System.Windows.Forms.DockStyle.Top;
            btnPrazo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnPrazo.ForeColor = System.Drawing.Color.Black;
            btnPrazo.Image = PelnoDex.PDV.Properties.Resources.ImgBtnPrazo;
            btnPrazo.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnPrazo.Location = new System.Drawing.Point(10, 178);
            btnPrazo.Margin = new System.Windows.Forms.Padding(0);
            btnPrazo.Name = "btnPrazo";
            btnPrazo.Size = new System.Drawing.Size(447, 56);
            btnPrazo.TabIndex = 3;
            btnPrazo.Text = "Crediário (4)";
            btnPrazo.UseVisualStyleBackColor = true;
            btnPrazo.Click += Button_Click;
            // 
            // btnCredito
            // 
            btnCredito.BackColor = System.Drawing.Color.White;
            btnCredito.Dock = System.Windows.Forms.DockStyle.Top;
            btnCredito.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnCredito.ForeColor = System.Drawing.Color.Black;
            btnCredito.Image = PelnoDex.PDV.Properties.Resources.ImgBtnCredito;
            btnCredito.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnCredito.Location = new System.Drawing.Point(10, 402);
            btnCredito.Margin = new System.Windows.Forms.Padding(0);
            btnCredito.Name = "btnCredito";
            btnCredito.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            btnCredito.Size = new System.Drawing.Size(447, 56);
            btnCredito.TabIndex = 7;
            btnCredito.Text = "Crédito (8)";
            btnCredito.UseVisualStyleBackColor = true;
            btnCredito.Click += Button_Click;
            // 
            // btnTef
            // 
            btnTef.BackColor = System.Drawing.Color.White;
            btnTef.Dock = System.Windows.Forms.DockStyle.Top;
            btnTef.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnTef.ForeColor = System.Drawing.Color.Black;
            btnTef.Image = PelnoDex.PDV.Properties.Resources.ImgBtnTEF;
            btnTef.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnTef.Location = new System.Drawing.Point(10, 122);
            btnTef.Margin = new System.Windows.Forms.Padding(0);
            btnTef.Name = "btnTef";
            btnTef.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            btnTef.Size = new System.Drawing.Size(447, 56);
            btnTef.TabIndex = 2;
            btnTef.Text = "TEF (3)";
            btnTef.UseVisualStyleBackColor = true;
            btnTef.Click += Button_Click;
            // 
            // btnCartao
            // 
            btnCartao.BackColor = System.Drawing.Color.White;
            btnCartao.Dock = System.Windows.Forms.DockStyle.Top;
            btnCartao.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnCartao.ForeColor = System.Drawing.Color.Black;
            btnCartao.Image = PelnoDex.PDV.Properties.Resources.ImgBtnCartao;
            btnCartao.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnCartao.Location = new System.Drawing.Point(10, 66);
            btnCartao.Margin = new System.Windows.Forms.Padding(0);
            btnCartao.Name = "btnCartao";
            btnCartao.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            btnCartao.Size = new System.Drawing.Size(447, 56);
            btnCartao.TabIndex = 1;
            btnCartao.Text = "POS (2)";
            btnCartao.UseVisualStyleBackColor = true;
            btnCartao.Click += Button_Click;
            // 
            // btnDinheiro
            // 
            btnDinheiro.BackColor = System.Drawing.Color.White;
            btnDinheiro.Dock = System.Windows.Forms.DockStyle.Top;
            btnDinheiro.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnDinheiro.ForeColor = System.Drawing.Color.Black;
            btnDinheiro.Image = PelnoDex.PDV.Properties.Resources.ImgBtnDinheiro;
            btnDinheiro.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnDinheiro.Location = new System.Drawing.Point(10, 10);
            btnDinheiro.Margin = new System.Windows.Forms.Padding(0);
            btnDinheiro.Name = "btnDinheiro";
            btnDinheiro.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            btnDinheiro.Size = new System.Drawing.Size(447, 56);
            btnDinheiro.TabIndex = 0;
            btnDinheiro.Text = "Dinheiro (1)";
            btnDinheiro.UseVisualStyleBackColor = true;
            btnDinheiro.Click += Button_Click;
            // 
            // btnCheque
            // 
            btnCheque.BackColor = System.Drawing.Color.White;
            btnCheque.Dock = System.Windows.Forms.DockStyle.Top;
            btnCheque.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnCheque.ForeColor = System.Drawing.Color.Black;
            btnCheque.Image = PelnoDex.PDV.Properties.Resources.ImgBtnCheque;
            btnCheque.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnCheque.Location = new System.Drawing.Point(10, 234);
            btnCheque.Margin = new System.Windows.Forms.Padding(0);
            btnCheque.Name = "btnCheque";
            btnCheque.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            btnCheque.Size = new System.Drawing.Size(447, 56);
            btnCheque.TabIndex = 4;
            btnCheque.Text = "Cheque (5)";
            btnCheque.UseVisualStyleBackColor = true;
            btnCheque.Click += Button_Click;
            // 
            // FrmPagamentoNaoFiscal
            // 
            ClientSize = new System.Drawing.Size(503, 768);
            Name = "FrmPagamentoNaoFiscal";
            FormClosing += FrmPagamentoNaoFiscal_FormClosing;
            Shown += FrmPagamentoNaoFiscal_Shown;
            KeyDown += FrmContasReceberBaixa_KeyDown;
            pnlMain.ResumeLayout(false);
            pnlMain.PerformLayout();
            pnlContent.ResumeLayout(false);
            pnlTopo.ResumeLayout(false);
            pnlTopo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)imgPagamento).EndInit();
            pnlLayout.ResumeLayout(false);
            pnlLayout.PerformLayout();
            pnlBotoes.ContentPanel.ResumeLayout(false);
            pnlBotoes.ContentPanel.PerformLayout();
            pnlBotoesContent.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel pnlTopo;
        private System.Windows.Forms.Label lblSubTotalInfo;
        private System.Windows.Forms.Label lblSubTotal;
        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private System.Windows.Forms.Label lblValorPagoInfo;
        private System.Windows.Forms.Label lblValorRestanteInfo;
        private System.Windows.Forms.Label lblValorPago;
        private System.Windows.Forms.Label lblValorRestante;
        private Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel pnlBotoes;
        private System.Windows.Forms.TableLayoutPanel pnlBotoesContent;
        private System.Windows.Forms.Button btnCredito;
        private System.Windows.Forms.Button btnTef;
        private System.Windows.Forms.Button btnCartao;
        private System.Windows.Forms.Button btnDinheiro;
        private System.Windows.Forms.Button btnCheque;
        private System.Windows.Forms.Button btnPrazo;
        private System.Windows.Forms.Button btnVale;
        private System.Windows.Forms.Button btnBoleto;
        protected System.Windows.Forms.PictureBox imgPagamento;
        private System.Windows.Forms.Button btnPix;
    }
}
