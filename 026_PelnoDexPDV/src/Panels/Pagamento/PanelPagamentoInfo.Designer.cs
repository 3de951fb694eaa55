namespace PelnoDex.PDV.Panels.Pagamento
{
    partial class PanelPagamentoInfo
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
            this.pnlLayoutCentro = new System.Windows.Forms.TableLayoutPanel();
            this.pnlSomaContent = new System.Windows.Forms.Panel();
            this.pnlSoma = new Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel();
            this.pnlPagamentos = new System.Windows.Forms.TableLayoutPanel();
            this.lblValorTotalPagoPix = new System.Windows.Forms.Label();
            this.lblValorTotalPagoPixInfo = new System.Windows.Forms.Label();
            this.lblValorTotalPagoTroca = new System.Windows.Forms.Label();
            this.lblValorTotalPagoTrocaInfo = new System.Windows.Forms.Label();
            this.lblValorTotalPagoCredito = new System.Windows.Forms.Label();
            this.lblValorTotalPagoBoleto = new System.Windows.Forms.Label();
            this.lblValorTotalPagoCreditoInfo = new System.Windows.Forms.Label();
            this.lblValorTotalPagoBoletoInfo = new System.Windows.Forms.Label();
            this.lblValorTotalPagoVale = new System.Windows.Forms.Label();
            this.lblValorTotalPagoCheque = new System.Windows.Forms.Label();
            this.lblValorTotalPagoPrazo = new System.Windows.Forms.Label();
            this.lblValorTotalPagoCartao = new System.Windows.Forms.Label();
            this.lblValorTotalPagoDinheiro = new System.Windows.Forms.Label();
            this.lblValorTotalPagoValeInfo = new System.Windows.Forms.Label();
            this.lblValorTotalPagoChequeInfo = new System.Windows.Forms.Label();
            this.lblValorTotalPagoPrazoInfo = new System.Windows.Forms.Label();
            this.lblValorTotalPagoCartaoInfo = new System.Windows.Forms.Label();
            this.lblValorTotalPagoDinheiroInfo = new System.Windows.Forms.Label();
            this.lblValorTotalPagoDepositoInfo = new System.Windows.Forms.Label();
            this.lblValorTotalPagoDeposito = new System.Windows.Forms.Label();
            this.pnlDetalheLayout = new System.Windows.Forms.TableLayoutPanel();
            this.pnlDetalhe = new Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel();
            this.pnlDetalhes = new System.Windows.Forms.TableLayoutPanel();
            this.lblLancamentoValor = new System.Windows.Forms.Label();
            this.lblLancamentoDescricao = new System.Windows.Forms.Label();
            this.pnlTroco = new System.Windows.Forms.TableLayoutPanel();
            this.lblValorTroco = new System.Windows.Forms.Label();
            this.lblValorTrocoInfo = new System.Windows.Forms.Label();
            this.pnlTotalVendaFinal = new System.Windows.Forms.TableLayoutPanel();
            this.lblTotalVendaFinal = new System.Windows.Forms.Label();
            this.lblTotalVendaFinalInfo = new System.Windows.Forms.Label();
            this.pnlTotais = new System.Windows.Forms.TableLayoutPanel();
            this.pnlRestante = new Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel();
            this.pnlRestanteLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblRestante = new System.Windows.Forms.Label();
            this.pnlTotalVenda = new Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel();
            this.pnlTotalVendaLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblTotalVenda = new System.Windows.Forms.Label();
            this.pnlTotalPago = new Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel();
            this.pnlTotalPagoLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblTotalPago = new System.Windows.Forms.Label();
            this.lblVendaConcluida = new System.Windows.Forms.Label();
            this.pnlMain.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.pnlLayoutCentro.SuspendLayout();
            this.pnlSomaContent.SuspendLayout();
            this.pnlSoma.ContentPanel.SuspendLayout();
            this.pnlPagamentos.SuspendLayout();
            this.pnlDetalheLayout.SuspendLayout();
            this.pnlDetalhe.ContentPanel.SuspendLayout();
            this.pnlDetalhes.SuspendLayout();
            this.pnlTroco.SuspendLayout();
            this.pnlTotalVendaFinal.SuspendLayout();
            this.pnlTotais.SuspendLayout();
            this.pnlRestante.ContentPanel.SuspendLayout();
            this.pnlRestanteLayout.SuspendLayout();
            this.pnlTotalVenda.ContentPanel.SuspendLayout();
            this.pnlTotalVendaLayout.SuspendLayout();
            this.pnlTotalPago.ContentPanel.SuspendLayout();
            this.pnlTotalPagoLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.pnlLayout);
            this.pnlMain.Size = new System.Drawing.Size(565, 462);
            // 
            // pnlLayout
            // 
            this.pnlLayout.BackColor = System.Drawing.Color.White;
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.pnlLayoutCentro, 0, 1);
            this.pnlLayout.Controls.Add(this.pnlTotais, 0, 2);
            this.pnlLayout.Controls.Add(this.lblVendaConcluida, 0, 0);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(0, 0);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 3;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.Size = new System.Drawing.Size(565, 462);
            this.pnlLayout.TabIndex = 0;
            // 
            // pnlLayoutCentro
            // 
            this.pnlLayoutCentro.AutoSize = true;
            this.pnlLayoutCentro.ColumnCount = 2;
            this.pnlLayoutCentro.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayoutCentro.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayoutCentro.Controls.Add(this.pnlSomaContent, 0, 0);
            this.pnlLayoutCentro.Controls.Add(this.pnlDetalheLayout, 1, 0);
            this.pnlLayoutCentro.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayoutCentro.Location = new System.Drawing.Point(0, 25);
            this.pnlLayoutCentro.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayoutCentro.Name = "pnlLayoutCentro";
            this.pnlLayoutCentro.RowCount = 1;
            this.pnlLayoutCentro.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayoutCentro.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayoutCentro.Size = new System.Drawing.Size(565, 383);
            this.pnlLayoutCentro.TabIndex = 14;
            // 
            // pnlSomaContent
            // 
            this.pnlSomaContent.BackColor = System.Drawing.Color.WhiteSmoke;
            this.pnlSomaContent.Controls.Add(this.pnlSoma);
            this.pnlSomaContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlSomaContent.Location = new System.Drawing.Point(0, 0);
            this.pnlSomaContent.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.pnlSomaContent.Name = "pnlSomaContent";
            this.pnlSomaContent.Size = new System.Drawing.Size(232, 383);
            this.pnlSomaContent.TabIndex = 0;
            this.pnlSomaContent.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlSoma_Paint);
            // 
            // pnlSoma
            // 
            this.pnlSoma.ApplyTheme = true;
            this.pnlSoma.AutoSize = true;
            this.pnlSoma.BackColor = System.Drawing.Color.WhiteSmoke;
            this.pnlSoma.BorderColor = System.Drawing.Color.Transparent;
            this.pnlSoma.BorderSize = 2;
            // 
            // pnlSoma.ucpanelContent
            // 
            this.pnlSoma.ContentPanel.AutoSize = true;
            this.pnlSoma.ContentPanel.Controls.Add(this.pnlPagamentos);
            this.pnlSoma.ContentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlSoma.ContentPanel.Location = new System.Drawing.Point(6, 21);
            this.pnlSoma.ContentPanel.Margin = new System.Windows.Forms.Padding(5);
            this.pnlSoma.ContentPanel.Name = "ucpanelContent";
            this.pnlSoma.ContentPanel.Size = new System.Drawing.Size(220, 356);
            this.pnlSoma.ContentPanel.TabIndex = 1;
            this.pnlSoma.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlSoma.Location = new System.Drawing.Point(0, 0);
            this.pnlSoma.Margin = new System.Windows.Forms.Padding(0);
            this.pnlSoma.Name = "pnlSoma";
            this.pnlSoma.ShowBorder = false;
            this.pnlSoma.Size = new System.Drawing.Size(232, 383);
            this.pnlSoma.TabIndex = 3;
            this.pnlSoma.Title = "Resumo";
            this.pnlSoma.TitleAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlPagamentos
            // 
            this.pnlPagamentos.AutoSize = true;
            this.pnlPagamentos.ColumnCount = 2;
            this.pnlPagamentos.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlPagamentos.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlPagamentos.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlPagamentos.Controls.Add(this.lblValorTotalPagoPix, 1, 7);
            this.pnlPagamentos.Controls.Add(this.lblValorTotalPagoPixInfo, 0, 7);
            this.pnlPagamentos.Controls.Add(this.lblValorTotalPagoTroca, 1, 9);
            this.pnlPagamentos.Controls.Add(this.lblValorTotalPagoTrocaInfo, 0, 9);
            this.pnlPagamentos.Controls.Add(this.lblValorTotalPagoCredito, 1, 6);
            this.pnlPagamentos.Controls.Add(this.lblValorTotalPagoBoleto, 1, 5);
            this.pnlPagamentos.Controls.Add(this.lblValorTotalPagoCreditoInfo, 0, 6);
            this.pnlPagamentos.Controls.Add(this.lblValorTotalPagoBoletoInfo, 0, 5);
            this.pnlPagamentos.Controls.Add(this.lblValorTotalPagoVale, 1, 4);
            this.pnlPagamentos.Controls.Add(this.lblValorTotalPagoCheque, 1, 3);
            this.pnlPagamentos.Controls.Add(this.lblValorTotalPagoPrazo, 1, 2);
            this.pnlPagamentos.Controls.Add(this.lblValorTotalPagoCartao, 1, 1);
            this.pnlPagamentos.Controls.Add(this.lblValorTotalPagoDinheiro, 1, 0);
            this.pnlPagamentos.Controls.Add(this.lblValorTotalPagoValeInfo, 0, 4);
            this.pnlPagamentos.Controls.Add(this.lblValorTotalPagoChequeInfo, 0, 3);
            this.pnlPagamentos.Controls.Add(this.lblValorTotalPagoPrazoInfo, 0, 2);
            this.pnlPagamentos.Controls.Add(this.lblValorTotalPagoCartaoInfo, 0, 1);
            this.pnlPagamentos.Controls.Add(this.lblValorTotalPagoDinheiroInfo, 0, 0);
            this.pnlPagamentos.Controls.Add(this.lblValorTotalPagoDepositoInfo, 0, 8);
            this.pnlPagamentos.Controls.Add(this.lblValorTotalPagoDeposito, 1, 8);
            this.pnlPagamentos.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlPagamentos.Location = new System.Drawing.Point(0, 0);
            this.pnlPagamentos.Margin = new System.Windows.Forms.Padding(0);
            this.pnlPagamentos.Name = "pnlPagamentos";
            this.pnlPagamentos.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.pnlPagamentos.RowCount = 11;
            this.pnlPagamentos.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlPagamentos.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlPagamentos.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlPagamentos.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlPagamentos.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlPagamentos.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlPagamentos.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlPagamentos.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlPagamentos.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlPagamentos.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlPagamentos.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlPagamentos.Size = new System.Drawing.Size(220, 356);
            this.pnlPagamentos.TabIndex = 1;
            // 
            // lblValorTotalPagoPix
            // 
            this.lblValorTotalPagoPix.AutoSize = true;
            this.lblValorTotalPagoPix.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorTotalPagoPix.Location = new System.Drawing.Point(94, 121);
            this.lblValorTotalPagoPix.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorTotalPagoPix.Name = "lblValorTotalPagoPix";
            this.lblValorTotalPagoPix.Size = new System.Drawing.Size(123, 15);
            this.lblValorTotalPagoPix.TabIndex = 18;
            this.lblValorTotalPagoPix.Text = "0,00";
            this.lblValorTotalPagoPix.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblValorTotalPagoPixInfo
            // 
            this.lblValorTotalPagoPixInfo.AutoSize = true;
            this.lblValorTotalPagoPixInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorTotalPagoPixInfo.Location = new System.Drawing.Point(3, 121);
            this.lblValorTotalPagoPixInfo.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorTotalPagoPixInfo.Name = "lblValorTotalPagoPixInfo";
            this.lblValorTotalPagoPixInfo.Size = new System.Drawing.Size(85, 15);
            this.lblValorTotalPagoPixInfo.TabIndex = 7;
            this.lblValorTotalPagoPixInfo.Text = "Pix (R$)";
            // 
            // lblValorTotalPagoTroca
            // 
            this.lblValorTotalPagoTroca.AutoSize = true;
            this.lblValorTotalPagoTroca.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorTotalPagoTroca.Location = new System.Drawing.Point(94, 155);
            this.lblValorTotalPagoTroca.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorTotalPagoTroca.Name = "lblValorTotalPagoTroca";
            this.lblValorTotalPagoTroca.Size = new System.Drawing.Size(123, 15);
            this.lblValorTotalPagoTroca.TabIndex = 20;
            this.lblValorTotalPagoTroca.Text = "0,00";
            this.lblValorTotalPagoTroca.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblValorTotalPagoTrocaInfo
            // 
            this.lblValorTotalPagoTrocaInfo.AutoSize = true;
            this.lblValorTotalPagoTrocaInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorTotalPagoTrocaInfo.Location = new System.Drawing.Point(3, 155);
            this.lblValorTotalPagoTrocaInfo.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorTotalPagoTrocaInfo.Name = "lblValorTotalPagoTrocaInfo";
            this.lblValorTotalPagoTrocaInfo.Size = new System.Drawing.Size(85, 15);
            this.lblValorTotalPagoTrocaInfo.TabIndex = 9;
            this.lblValorTotalPagoTrocaInfo.Text = "Troca (R$)";
            // 
            // lblValorTotalPagoCredito
            // 
            this.lblValorTotalPagoCredito.AutoSize = true;
            this.lblValorTotalPagoCredito.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorTotalPagoCredito.Location = new System.Drawing.Point(94, 104);
            this.lblValorTotalPagoCredito.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorTotalPagoCredito.Name = "lblValorTotalPagoCredito";
            this.lblValorTotalPagoCredito.Size = new System.Drawing.Size(123, 15);
            this.lblValorTotalPagoCredito.TabIndex = 17;
            this.lblValorTotalPagoCredito.Text = "0,00";
            this.lblValorTotalPagoCredito.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblValorTotalPagoBoleto
            // 
            this.lblValorTotalPagoBoleto.AutoSize = true;
            this.lblValorTotalPagoBoleto.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorTotalPagoBoleto.Location = new System.Drawing.Point(94, 87);
            this.lblValorTotalPagoBoleto.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorTotalPagoBoleto.Name = "lblValorTotalPagoBoleto";
            this.lblValorTotalPagoBoleto.Size = new System.Drawing.Size(123, 15);
            this.lblValorTotalPagoBoleto.TabIndex = 16;
            this.lblValorTotalPagoBoleto.Text = "0,00";
            this.lblValorTotalPagoBoleto.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblValorTotalPagoCreditoInfo
            // 
            this.lblValorTotalPagoCreditoInfo.AutoSize = true;
            this.lblValorTotalPagoCreditoInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorTotalPagoCreditoInfo.Location = new System.Drawing.Point(3, 104);
            this.lblValorTotalPagoCreditoInfo.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorTotalPagoCreditoInfo.Name = "lblValorTotalPagoCreditoInfo";
            this.lblValorTotalPagoCreditoInfo.Size = new System.Drawing.Size(85, 15);
            this.lblValorTotalPagoCreditoInfo.TabIndex = 6;
            this.lblValorTotalPagoCreditoInfo.Text = "Crédito (R$)";
            // 
            // lblValorTotalPagoBoletoInfo
            // 
            this.lblValorTotalPagoBoletoInfo.AutoSize = true;
            this.lblValorTotalPagoBoletoInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorTotalPagoBoletoInfo.Location = new System.Drawing.Point(3, 87);
            this.lblValorTotalPagoBoletoInfo.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorTotalPagoBoletoInfo.Name = "lblValorTotalPagoBoletoInfo";
            this.lblValorTotalPagoBoletoInfo.Size = new System.Drawing.Size(85, 15);
            this.lblValorTotalPagoBoletoInfo.TabIndex = 5;
            this.lblValorTotalPagoBoletoInfo.Text = "Boleto (R$)";
            // 
            // lblValorTotalPagoVale
            // 
            this.lblValorTotalPagoVale.AutoSize = true;
            this.lblValorTotalPagoVale.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorTotalPagoVale.Location = new System.Drawing.Point(94, 70);
            this.lblValorTotalPagoVale.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorTotalPagoVale.Name = "lblValorTotalPagoVale";
            this.lblValorTotalPagoVale.Size = new System.Drawing.Size(123, 15);
            this.lblValorTotalPagoVale.TabIndex = 15;
            this.lblValorTotalPagoVale.Text = "0,00";
            this.lblValorTotalPagoVale.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblValorTotalPagoCheque
            // 
            this.lblValorTotalPagoCheque.AutoSize = true;
            this.lblValorTotalPagoCheque.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorTotalPagoCheque.Location = new System.Drawing.Point(94, 53);
            this.lblValorTotalPagoCheque.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorTotalPagoCheque.Name = "lblValorTotalPagoCheque";
            this.lblValorTotalPagoCheque.Size = new System.Drawing.Size(123, 15);
            this.lblValorTotalPagoCheque.TabIndex = 14;
            this.lblValorTotalPagoCheque.Text = "0,00";
            this.lblValorTotalPagoCheque.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblValorTotalPagoPrazo
            // 
            this.lblValorTotalPagoPrazo.AutoSize = true;
            this.lblValorTotalPagoPrazo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorTotalPagoPrazo.Location = new System.Drawing.Point(94, 36);
            this.lblValorTotalPagoPrazo.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorTotalPagoPrazo.Name = "lblValorTotalPagoPrazo";
            this.lblValorTotalPagoPrazo.Size = new System.Drawing.Size(123, 15);
            this.lblValorTotalPagoPrazo.TabIndex = 13;
            this.lblValorTotalPagoPrazo.Text = "0,00";
            this.lblValorTotalPagoPrazo.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblValorTotalPagoCartao
            // 
            this.lblValorTotalPagoCartao.AutoSize = true;
            this.lblValorTotalPagoCartao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorTotalPagoCartao.Location = new System.Drawing.Point(94, 19);
            this.lblValorTotalPagoCartao.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorTotalPagoCartao.Name = "lblValorTotalPagoCartao";
            this.lblValorTotalPagoCartao.Size = new System.Drawing.Size(123, 15);
            this.lblValorTotalPagoCartao.TabIndex = 12;
            this.lblValorTotalPagoCartao.Text = "0,00";
            this.lblValorTotalPagoCartao.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblValorTotalPagoDinheiro
            // 
            this.lblValorTotalPagoDinheiro.AutoSize = true;
            this.lblValorTotalPagoDinheiro.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorTotalPagoDinheiro.Location = new System.Drawing.Point(94, 2);
            this.lblValorTotalPagoDinheiro.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorTotalPagoDinheiro.Name = "lblValorTotalPagoDinheiro";
            this.lblValorTotalPagoDinheiro.Size = new System.Drawing.Size(123, 15);
            this.lblValorTotalPagoDinheiro.TabIndex = 11;
            this.lblValorTotalPagoDinheiro.Text = "0,00";
            this.lblValorTotalPagoDinheiro.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblValorTotalPagoValeInfo
            // 
            this.lblValorTotalPagoValeInfo.AutoSize = true;
            this.lblValorTotalPagoValeInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorTotalPagoValeInfo.Location = new System.Drawing.Point(3, 70);
            this.lblValorTotalPagoValeInfo.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorTotalPagoValeInfo.Name = "lblValorTotalPagoValeInfo";
            this.lblValorTotalPagoValeInfo.Size = new System.Drawing.Size(85, 15);
            this.lblValorTotalPagoValeInfo.TabIndex = 4;
            this.lblValorTotalPagoValeInfo.Text = "Vale (R$)";
            // 
            // lblValorTotalPagoChequeInfo
            // 
            this.lblValorTotalPagoChequeInfo.AutoSize = true;
            this.lblValorTotalPagoChequeInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorTotalPagoChequeInfo.Location = new System.Drawing.Point(3, 53);
            this.lblValorTotalPagoChequeInfo.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorTotalPagoChequeInfo.Name = "lblValorTotalPagoChequeInfo";
            this.lblValorTotalPagoChequeInfo.Size = new System.Drawing.Size(85, 15);
            this.lblValorTotalPagoChequeInfo.TabIndex = 3;
            this.lblValorTotalPagoChequeInfo.Text = "Cheque (R$)";
            // 
            // lblValorTotalPagoPrazoInfo
            // 
            this.lblValorTotalPagoPrazoInfo.AutoSize = true;
            this.lblValorTotalPagoPrazoInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorTotalPagoPrazoInfo.Location = new System.Drawing.Point(3, 36);
            this.lblValorTotalPagoPrazoInfo.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorTotalPagoPrazoInfo.Name = "lblValorTotalPagoPrazoInfo";
            this.lblValorTotalPagoPrazoInfo.Size = new System.Drawing.Size(85, 15);
            this.lblValorTotalPagoPrazoInfo.TabIndex = 2;
            this.lblValorTotalPagoPrazoInfo.Text = "Crediário (R$)";
            // 
            // lblValorTotalPagoCartaoInfo
            // 
            this.lblValorTotalPagoCartaoInfo.AutoSize = true;
            this.lblValorTotalPagoCartaoInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorTotalPagoCartaoInfo.Location = new System.Drawing.Point(3, 19);
            this.lblValorTotalPagoCartaoInfo.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorTotalPagoCartaoInfo.Name = "lblValorTotalPagoCartaoInfo";
            this.lblValorTotalPagoCartaoInfo.Size = new System.Drawing.Size(85, 15);
            this.lblValorTotalPagoCartaoInfo.TabIndex = 1;
            this.lblValorTotalPagoCartaoInfo.Text = "Cartão (R$)";
            // 
            // lblValorTotalPagoDinheiroInfo
            // 
            this.lblValorTotalPagoDinheiroInfo.AutoSize = true;
            this.lblValorTotalPagoDinheiroInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorTotalPagoDinheiroInfo.Location = new System.Drawing.Point(3, 2);
            this.lblValorTotalPagoDinheiroInfo.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorTotalPagoDinheiroInfo.Name = "lblValorTotalPagoDinheiroInfo";
            this.lblValorTotalPagoDinheiroInfo.Size = new System.Drawing.Size(85, 15);
            this.lblValorTotalPagoDinheiroInfo.TabIndex = 0;
            this.lblValorTotalPagoDinheiroInfo.Text = "Dinheiro (R$)";
            // 
            // lblValorTotalPagoDepositoInfo
            // 
            this.lblValorTotalPagoDepositoInfo.AutoSize = true;
            this.lblValorTotalPagoDepositoInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorTotalPagoDepositoInfo.Location = new System.Drawing.Point(3, 138);
            this.lblValorTotalPagoDepositoInfo.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorTotalPagoDepositoInfo.Name = "lblValorTotalPagoDepositoInfo";
            this.lblValorTotalPagoDepositoInfo.Size = new System.Drawing.Size(85, 15);
            this.lblValorTotalPagoDepositoInfo.TabIndex = 8;
            this.lblValorTotalPagoDepositoInfo.Text = "Depósito (R$)";
            // 
            // lblValorTotalPagoDeposito
            // 
            this.lblValorTotalPagoDeposito.AutoSize = true;
            this.lblValorTotalPagoDeposito.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorTotalPagoDeposito.Location = new System.Drawing.Point(94, 138);
            this.lblValorTotalPagoDeposito.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorTotalPagoDeposito.Name = "lblValorTotalPagoDeposito";
            this.lblValorTotalPagoDeposito.Size = new System.Drawing.Size(123, 15);
            this.lblValorTotalPagoDeposito.TabIndex = 19;
            this.lblValorTotalPagoDeposito.Text = "0,00";
            this.lblValorTotalPagoDeposito.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // pnlDetalheLayout
            // 
            this.pnlDetalheLayout.BackColor = System.Drawing.Color.WhiteSmoke;
            this.pnlDetalheLayout.ColumnCount = 1;
            this.pnlDetalheLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlDetalheLayout.Controls.Add(this.pnlDetalhe, 0, 1);
            this.pnlDetalheLayout.Controls.Add(this.pnlTroco, 0, 2);
            this.pnlDetalheLayout.Controls.Add(this.pnlTotalVendaFinal, 0, 0);
            this.pnlDetalheLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlDetalheLayout.Location = new System.Drawing.Point(242, 0);
            this.pnlDetalheLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlDetalheLayout.Name = "pnlDetalheLayout";
            this.pnlDetalheLayout.RowCount = 3;
            this.pnlDetalheLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlDetalheLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlDetalheLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlDetalheLayout.Size = new System.Drawing.Size(323, 383);
            this.pnlDetalheLayout.TabIndex = 2;
            // 
            // pnlDetalhe
            // 
            this.pnlDetalhe.ApplyTheme = true;
            this.pnlDetalhe.AutoSize = true;
            this.pnlDetalhe.BackColor = System.Drawing.Color.WhiteSmoke;
            this.pnlDetalhe.BorderColor = System.Drawing.Color.Silver;
            this.pnlDetalhe.BorderSize = 2;
            // 
            // pnlDetalhe.ucpanelContent
            // 
            this.pnlDetalhe.ContentPanel.AutoSize = true;
            this.pnlDetalhe.ContentPanel.Controls.Add(this.pnlDetalhes);
            this.pnlDetalhe.ContentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlDetalhe.ContentPanel.Location = new System.Drawing.Point(6, 21);
            this.pnlDetalhe.ContentPanel.Margin = new System.Windows.Forms.Padding(5);
            this.pnlDetalhe.ContentPanel.Name = "ucpanelContent";
            this.pnlDetalhe.ContentPanel.Size = new System.Drawing.Size(311, 19);
            this.pnlDetalhe.ContentPanel.TabIndex = 1;
            this.pnlDetalhe.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlDetalhe.Location = new System.Drawing.Point(0, 37);
            this.pnlDetalhe.Margin = new System.Windows.Forms.Padding(0);
            this.pnlDetalhe.Name = "pnlDetalhe";
            this.pnlDetalhe.ShowBorder = false;
            this.pnlDetalhe.Size = new System.Drawing.Size(323, 46);
            this.pnlDetalhe.TabIndex = 1;
            this.pnlDetalhe.Title = "Pagamento(s)";
            this.pnlDetalhe.TitleAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlDetalhes
            // 
            this.pnlDetalhes.AutoSize = true;
            this.pnlDetalhes.ColumnCount = 2;
            this.pnlDetalhes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlDetalhes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlDetalhes.Controls.Add(this.lblLancamentoValor, 1, 0);
            this.pnlDetalhes.Controls.Add(this.lblLancamentoDescricao, 0, 0);
            this.pnlDetalhes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlDetalhes.Location = new System.Drawing.Point(0, 0);
            this.pnlDetalhes.Margin = new System.Windows.Forms.Padding(0);
            this.pnlDetalhes.MinimumSize = new System.Drawing.Size(220, 0);
            this.pnlDetalhes.Name = "pnlDetalhes";
            this.pnlDetalhes.Padding = new System.Windows.Forms.Padding(1);
            this.pnlDetalhes.RowCount = 1;
            this.pnlDetalhes.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlDetalhes.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlDetalhes.Size = new System.Drawing.Size(311, 19);
            this.pnlDetalhes.TabIndex = 10;
            // 
            // lblLancamentoValor
            // 
            this.lblLancamentoValor.AutoSize = true;
            this.lblLancamentoValor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblLancamentoValor.Location = new System.Drawing.Point(75, 2);
            this.lblLancamentoValor.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblLancamentoValor.Name = "lblLancamentoValor";
            this.lblLancamentoValor.Size = new System.Drawing.Size(232, 15);
            this.lblLancamentoValor.TabIndex = 1;
            this.lblLancamentoValor.Text = "0,00";
            this.lblLancamentoValor.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblLancamentoDescricao
            // 
            this.lblLancamentoDescricao.AutoSize = true;
            this.lblLancamentoDescricao.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblLancamentoDescricao.Location = new System.Drawing.Point(4, 2);
            this.lblLancamentoDescricao.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblLancamentoDescricao.Name = "lblLancamentoDescricao";
            this.lblLancamentoDescricao.Size = new System.Drawing.Size(65, 15);
            this.lblLancamentoDescricao.TabIndex = 0;
            this.lblLancamentoDescricao.Text = "Descrição";
            // 
            // pnlTroco
            // 
            this.pnlTroco.AutoSize = true;
            this.pnlTroco.ColumnCount = 2;
            this.pnlTroco.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlTroco.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTroco.Controls.Add(this.lblValorTroco, 1, 0);
            this.pnlTroco.Controls.Add(this.lblValorTrocoInfo, 0, 0);
            this.pnlTroco.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTroco.Location = new System.Drawing.Point(0, 93);
            this.pnlTroco.Margin = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.pnlTroco.Name = "pnlTroco";
            this.pnlTroco.RowCount = 1;
            this.pnlTroco.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTroco.Size = new System.Drawing.Size(323, 17);
            this.pnlTroco.TabIndex = 22;
            // 
            // lblValorTroco
            // 
            this.lblValorTroco.AutoSize = true;
            this.lblValorTroco.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblValorTroco.Location = new System.Drawing.Point(289, 1);
            this.lblValorTroco.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorTroco.Name = "lblValorTroco";
            this.lblValorTroco.Size = new System.Drawing.Size(31, 15);
            this.lblValorTroco.TabIndex = 1;
            this.lblValorTroco.Text = "0,00";
            this.lblValorTroco.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblValorTrocoInfo
            // 
            this.lblValorTrocoInfo.AutoSize = true;
            this.lblValorTrocoInfo.Location = new System.Drawing.Point(3, 1);
            this.lblValorTrocoInfo.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorTrocoInfo.Name = "lblValorTrocoInfo";
            this.lblValorTrocoInfo.Size = new System.Drawing.Size(67, 15);
            this.lblValorTrocoInfo.TabIndex = 0;
            this.lblValorTrocoInfo.Text = "Troco (R$)";
            // 
            // pnlTotalVendaFinal
            // 
            this.pnlTotalVendaFinal.AutoSize = true;
            this.pnlTotalVendaFinal.ColumnCount = 2;
            this.pnlTotalVendaFinal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlTotalVendaFinal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTotalVendaFinal.Controls.Add(this.lblTotalVendaFinal, 1, 0);
            this.pnlTotalVendaFinal.Controls.Add(this.lblTotalVendaFinalInfo, 0, 0);
            this.pnlTotalVendaFinal.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTotalVendaFinal.Location = new System.Drawing.Point(0, 10);
            this.pnlTotalVendaFinal.Margin = new System.Windows.Forms.Padding(0, 10, 6, 10);
            this.pnlTotalVendaFinal.Name = "pnlTotalVendaFinal";
            this.pnlTotalVendaFinal.RowCount = 1;
            this.pnlTotalVendaFinal.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTotalVendaFinal.Size = new System.Drawing.Size(317, 17);
            this.pnlTotalVendaFinal.TabIndex = 23;
            // 
            // lblTotalVendaFinal
            // 
            this.lblTotalVendaFinal.AutoSize = true;
            this.lblTotalVendaFinal.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblTotalVendaFinal.Location = new System.Drawing.Point(283, 1);
            this.lblTotalVendaFinal.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblTotalVendaFinal.Name = "lblTotalVendaFinal";
            this.lblTotalVendaFinal.Size = new System.Drawing.Size(31, 15);
            this.lblTotalVendaFinal.TabIndex = 2;
            this.lblTotalVendaFinal.Text = "0,00";
            this.lblTotalVendaFinal.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblTotalVendaFinalInfo
            // 
            this.lblTotalVendaFinalInfo.AutoSize = true;
            this.lblTotalVendaFinalInfo.Location = new System.Drawing.Point(3, 1);
            this.lblTotalVendaFinalInfo.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblTotalVendaFinalInfo.Name = "lblTotalVendaFinalInfo";
            this.lblTotalVendaFinalInfo.Size = new System.Drawing.Size(94, 15);
            this.lblTotalVendaFinalInfo.TabIndex = 1;
            this.lblTotalVendaFinalInfo.Text = "Valor Total (R$)";
            // 
            // pnlTotais
            // 
            this.pnlTotais.AutoSize = true;
            this.pnlTotais.ColumnCount = 3;
            this.pnlTotais.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlTotais.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlTotais.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTotais.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlTotais.Controls.Add(this.pnlRestante, 2, 0);
            this.pnlTotais.Controls.Add(this.pnlTotalVenda, 0, 0);
            this.pnlTotais.Controls.Add(this.pnlTotalPago, 1, 0);
            this.pnlTotais.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlTotais.Location = new System.Drawing.Point(0, 418);
            this.pnlTotais.Margin = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.pnlTotais.Name = "pnlTotais";
            this.pnlTotais.RowCount = 1;
            this.pnlTotais.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTotais.Size = new System.Drawing.Size(565, 44);
            this.pnlTotais.TabIndex = 16;
            // 
            // pnlRestante
            // 
            this.pnlRestante.ApplyTheme = true;
            this.pnlRestante.AutoSize = true;
            this.pnlRestante.BackColor = System.Drawing.Color.WhiteSmoke;
            this.pnlRestante.BorderColor = System.Drawing.Color.Silver;
            this.pnlRestante.BorderSize = 2;
            // 
            // pnlRestante.ucpanelContent
            // 
            this.pnlRestante.ContentPanel.AutoSize = true;
            this.pnlRestante.ContentPanel.Controls.Add(this.pnlRestanteLayout);
            this.pnlRestante.ContentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlRestante.ContentPanel.Location = new System.Drawing.Point(6, 21);
            this.pnlRestante.ContentPanel.Margin = new System.Windows.Forms.Padding(5);
            this.pnlRestante.ContentPanel.Name = "ucpanelContent";
            this.pnlRestante.ContentPanel.Size = new System.Drawing.Size(131, 17);
            this.pnlRestante.ContentPanel.TabIndex = 1;
            this.pnlRestante.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlRestante.Location = new System.Drawing.Point(422, 0);
            this.pnlRestante.Margin = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.pnlRestante.Name = "pnlRestante";
            this.pnlRestante.ShowBorder = true;
            this.pnlRestante.Size = new System.Drawing.Size(143, 44);
            this.pnlRestante.TabIndex = 12;
            this.pnlRestante.Title = "Valor Restante (R$)";
            this.pnlRestante.TitleAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlRestanteLayout
            // 
            this.pnlRestanteLayout.AutoSize = true;
            this.pnlRestanteLayout.ColumnCount = 1;
            this.pnlRestanteLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlRestanteLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlRestanteLayout.Controls.Add(this.lblRestante, 0, 0);
            this.pnlRestanteLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlRestanteLayout.Location = new System.Drawing.Point(0, 0);
            this.pnlRestanteLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlRestanteLayout.Name = "pnlRestanteLayout";
            this.pnlRestanteLayout.RowCount = 1;
            this.pnlRestanteLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlRestanteLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlRestanteLayout.Size = new System.Drawing.Size(131, 17);
            this.pnlRestanteLayout.TabIndex = 0;
            // 
            // lblRestante
            // 
            this.lblRestante.AutoSize = true;
            this.lblRestante.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblRestante.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblRestante.ForeColor = System.Drawing.Color.Black;
            this.lblRestante.Location = new System.Drawing.Point(1, 1);
            this.lblRestante.Margin = new System.Windows.Forms.Padding(1);
            this.lblRestante.Name = "lblRestante";
            this.lblRestante.Size = new System.Drawing.Size(129, 15);
            this.lblRestante.TabIndex = 1;
            this.lblRestante.Text = "0,00";
            this.lblRestante.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlTotalVenda
            // 
            this.pnlTotalVenda.ApplyTheme = true;
            this.pnlTotalVenda.AutoSize = true;
            this.pnlTotalVenda.BackColor = System.Drawing.Color.WhiteSmoke;
            this.pnlTotalVenda.BorderColor = System.Drawing.Color.Silver;
            this.pnlTotalVenda.BorderSize = 2;
            // 
            // pnlTotalVenda.ucpanelContent
            // 
            this.pnlTotalVenda.ContentPanel.AutoSize = true;
            this.pnlTotalVenda.ContentPanel.Controls.Add(this.pnlTotalVendaLayout);
            this.pnlTotalVenda.ContentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTotalVenda.ContentPanel.Location = new System.Drawing.Point(6, 21);
            this.pnlTotalVenda.ContentPanel.Margin = new System.Windows.Forms.Padding(5);
            this.pnlTotalVenda.ContentPanel.Name = "ucpanelContent";
            this.pnlTotalVenda.ContentPanel.Size = new System.Drawing.Size(220, 17);
            this.pnlTotalVenda.ContentPanel.TabIndex = 1;
            this.pnlTotalVenda.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlTotalVenda.Location = new System.Drawing.Point(0, 0);
            this.pnlTotalVenda.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTotalVenda.MinimumSize = new System.Drawing.Size(232, 0);
            this.pnlTotalVenda.Name = "pnlTotalVenda";
            this.pnlTotalVenda.ShowBorder = true;
            this.pnlTotalVenda.Size = new System.Drawing.Size(232, 44);
            this.pnlTotalVenda.TabIndex = 0;
            this.pnlTotalVenda.Title = "Valor Total (R$)";
            this.pnlTotalVenda.TitleAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlTotalVendaLayout
            // 
            this.pnlTotalVendaLayout.AutoSize = true;
            this.pnlTotalVendaLayout.ColumnCount = 1;
            this.pnlTotalVendaLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTotalVendaLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlTotalVendaLayout.Controls.Add(this.lblTotalVenda, 0, 0);
            this.pnlTotalVendaLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTotalVendaLayout.Location = new System.Drawing.Point(0, 0);
            this.pnlTotalVendaLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTotalVendaLayout.Name = "pnlTotalVendaLayout";
            this.pnlTotalVendaLayout.RowCount = 1;
            this.pnlTotalVendaLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTotalVendaLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlTotalVendaLayout.Size = new System.Drawing.Size(220, 17);
            this.pnlTotalVendaLayout.TabIndex = 0;
            // 
            // lblTotalVenda
            // 
            this.lblTotalVenda.AutoSize = true;
            this.lblTotalVenda.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblTotalVenda.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblTotalVenda.Location = new System.Drawing.Point(1, 1);
            this.lblTotalVenda.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalVenda.Name = "lblTotalVenda";
            this.lblTotalVenda.Size = new System.Drawing.Size(218, 15);
            this.lblTotalVenda.TabIndex = 1;
            this.lblTotalVenda.Text = "0,00";
            this.lblTotalVenda.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlTotalPago
            // 
            this.pnlTotalPago.ApplyTheme = true;
            this.pnlTotalPago.AutoSize = true;
            this.pnlTotalPago.BackColor = System.Drawing.Color.WhiteSmoke;
            this.pnlTotalPago.BorderColor = System.Drawing.Color.Silver;
            this.pnlTotalPago.BorderSize = 2;
            // 
            // pnlTotalPago.ucpanelContent
            // 
            this.pnlTotalPago.ContentPanel.AutoSize = true;
            this.pnlTotalPago.ContentPanel.Controls.Add(this.pnlTotalPagoLayout);
            this.pnlTotalPago.ContentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTotalPago.ContentPanel.Location = new System.Drawing.Point(6, 21);
            this.pnlTotalPago.ContentPanel.Margin = new System.Windows.Forms.Padding(5);
            this.pnlTotalPago.ContentPanel.Name = "ucpanelContent";
            this.pnlTotalPago.ContentPanel.Size = new System.Drawing.Size(158, 17);
            this.pnlTotalPago.ContentPanel.TabIndex = 1;
            this.pnlTotalPago.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlTotalPago.Location = new System.Drawing.Point(242, 0);
            this.pnlTotalPago.Margin = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.pnlTotalPago.MinimumSize = new System.Drawing.Size(170, 0);
            this.pnlTotalPago.Name = "pnlTotalPago";
            this.pnlTotalPago.ShowBorder = true;
            this.pnlTotalPago.Size = new System.Drawing.Size(170, 44);
            this.pnlTotalPago.TabIndex = 2;
            this.pnlTotalPago.Title = "Valor Pago (R$)";
            this.pnlTotalPago.TitleAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlTotalPagoLayout
            // 
            this.pnlTotalPagoLayout.AutoSize = true;
            this.pnlTotalPagoLayout.ColumnCount = 1;
            this.pnlTotalPagoLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTotalPagoLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlTotalPagoLayout.Controls.Add(this.lblTotalPago, 0, 0);
            this.pnlTotalPagoLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTotalPagoLayout.Location = new System.Drawing.Point(0, 0);
            this.pnlTotalPagoLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTotalPagoLayout.Name = "pnlTotalPagoLayout";
            this.pnlTotalPagoLayout.RowCount = 1;
            this.pnlTotalPagoLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTotalPagoLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlTotalPagoLayout.Size = new System.Drawing.Size(158, 17);
            this.pnlTotalPagoLayout.TabIndex = 0;
            // 
            // lblTotalPago
            // 
            this.lblTotalPago.AutoSize = true;
            this.lblTotalPago.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblTotalPago.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblTotalPago.Location = new System.Drawing.Point(1, 1);
            this.lblTotalPago.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalPago.Name = "lblTotalPago";
            this.lblTotalPago.Size = new System.Drawing.Size(156, 15);
            this.lblTotalPago.TabIndex = 3;
            this.lblTotalPago.Text = "0,00";
            this.lblTotalPago.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblVendaConcluida
            // 
            this.lblVendaConcluida.AutoSize = true;
            this.lblVendaConcluida.BackColor = System.Drawing.Color.WhiteSmoke;
            this.lblVendaConcluida.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblVendaConcluida.Location = new System.Drawing.Point(0, 0);
            this.lblVendaConcluida.Margin = new System.Windows.Forms.Padding(0);
            this.lblVendaConcluida.Name = "lblVendaConcluida";
            this.lblVendaConcluida.Padding = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.lblVendaConcluida.Size = new System.Drawing.Size(565, 25);
            this.lblVendaConcluida.TabIndex = 12;
            this.lblVendaConcluida.Text = "Venda concluida";
            this.lblVendaConcluida.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblVendaConcluida.Visible = false;
            // 
            // PanelPagamentoInfo
            // 
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "PanelPagamentoInfo";
            this.Size = new System.Drawing.Size(565, 462);
            this.pnlMain.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlLayoutCentro.ResumeLayout(false);
            this.pnlSomaContent.ResumeLayout(false);
            this.pnlSomaContent.PerformLayout();
            this.pnlSoma.ContentPanel.ResumeLayout(false);
            this.pnlSoma.ContentPanel.PerformLayout();
            this.pnlPagamentos.ResumeLayout(false);
            this.pnlPagamentos.PerformLayout();
            this.pnlDetalheLayout.ResumeLayout(false);
            this.pnlDetalheLayout.PerformLayout();
            this.pnlDetalhe.ContentPanel.ResumeLayout(false);
            this.pnlDetalhe.ContentPanel.PerformLayout();
            this.pnlDetalhes.ResumeLayout(false);
            this.pnlDetalhes.PerformLayout();
            this.pnlTroco.ResumeLayout(false);
            this.pnlTroco.PerformLayout();
            this.pnlTotalVendaFinal.ResumeLayout(false);
            this.pnlTotalVendaFinal.PerformLayout();
            this.pnlTotais.ResumeLayout(false);
            this.pnlTotais.PerformLayout();
            this.pnlRestante.ContentPanel.ResumeLayout(false);
            this.pnlRestante.ContentPanel.PerformLayout();
            this.pnlRestanteLayout.ResumeLayout(false);
            this.pnlRestanteLayout.PerformLayout();
            this.pnlTotalVenda.ContentPanel.ResumeLayout(false);
            this.pnlTotalVenda.ContentPanel.PerformLayout();
            this.pnlTotalVendaLayout.ResumeLayout(false);
            this.pnlTotalVendaLayout.PerformLayout();
            this.pnlTotalPago.ContentPanel.ResumeLayout(false);
            this.pnlTotalPago.ContentPanel.PerformLayout();
            this.pnlTotalPagoLayout.ResumeLayout(false);
            this.pnlTotalPagoLayout.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private System.Windows.Forms.Label lblRestante;
        private System.Windows.Forms.TableLayoutPanel pnlDetalhes;
        private System.Windows.Forms.Label lblLancamentoValor;
        private System.Windows.Forms.Label lblLancamentoDescricao;
        private System.Windows.Forms.TableLayoutPanel pnlPagamentos;
        private System.Windows.Forms.Label lblValorTotalPagoVale;
        private System.Windows.Forms.Label lblValorTotalPagoCheque;
        private System.Windows.Forms.Label lblValorTotalPagoPrazo;
        private System.Windows.Forms.Label lblValorTotalPagoCartao;
        private System.Windows.Forms.Label lblValorTotalPagoDinheiro;
        private System.Windows.Forms.Label lblValorTotalPagoValeInfo;
        private System.Windows.Forms.Label lblValorTotalPagoChequeInfo;
        private System.Windows.Forms.Label lblValorTotalPagoPrazoInfo;
        private System.Windows.Forms.Label lblValorTotalPagoCartaoInfo;
        private System.Windows.Forms.Label lblValorTotalPagoDinheiroInfo;
        private System.Windows.Forms.Label lblTotalPago;
        private System.Windows.Forms.Label lblValorTotalPagoCredito;
        private System.Windows.Forms.Label lblValorTotalPagoBoleto;
        private System.Windows.Forms.Label lblValorTotalPagoCreditoInfo;
        private System.Windows.Forms.Label lblValorTotalPagoBoletoInfo;
        private Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel pnlDetalhe;
        private Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel pnlTotalVenda;
        private Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel pnlTotalPago;
        private Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel pnlSoma;
        private Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel pnlRestante;
        private System.Windows.Forms.TableLayoutPanel pnlRestanteLayout;
        private System.Windows.Forms.TableLayoutPanel pnlTotalPagoLayout;
        private System.Windows.Forms.Label lblValorTotalPagoTroca;
        private System.Windows.Forms.Label lblValorTotalPagoTrocaInfo;
        private System.Windows.Forms.Panel pnlSomaContent;
        private System.Windows.Forms.Label lblValorTotalPagoPix;
        private System.Windows.Forms.Label lblValorTotalPagoPixInfo;
        private System.Windows.Forms.TableLayoutPanel pnlLayoutCentro;
        private System.Windows.Forms.Label lblVendaConcluida;
        private System.Windows.Forms.TableLayoutPanel pnlTotais;
        private System.Windows.Forms.Label lblTotalVenda;
        private System.Windows.Forms.TableLayoutPanel pnlTotalVendaLayout;
        private System.Windows.Forms.Label lblValorTrocoInfo;
        private System.Windows.Forms.Label lblValorTroco;
        private System.Windows.Forms.Label lblValorTotalPagoDepositoInfo;
        private System.Windows.Forms.Label lblValorTotalPagoDeposito;
        private System.Windows.Forms.TableLayoutPanel pnlDetalheLayout;
        private System.Windows.Forms.TableLayoutPanel pnlTroco;
        private System.Windows.Forms.TableLayoutPanel pnlTotalVendaFinal;
        private System.Windows.Forms.Label lblTotalVendaFinal;
        private System.Windows.Forms.Label lblTotalVendaFinalInfo;
    }
}
