/*
 * Lays out the sale, pre-sale, fuel-station and restaurant option controls for the configuration
 * dialog.
 */
namespace PelnoDex.PDV.Forms.Config {
	public partial class FrmGlobalConfig : PelnoDex.PDV.Gui.Forms.FrmDialogConfirm {
		/// <summary>
		/// Creates no controls, so each field it configures must already be instantiated.
		/// </summary>
		private void InitializeComponentPart3() {this.txtVendaQtdeSegundosFecharPainelImpressoes.Size = new System.Drawing.Size(164, 23);
			this.txtVendaQtdeSegundosFecharPainelImpressoes.TabIndex = 9;
			this.txtVendaQtdeSegundosFecharPainelImpressoes.TextMaxLength = 0;
			this.label3.AutoSize = true;
			this.label3.Dock = System.Windows.Forms.DockStyle.Right;
			this.label3.Location = new System.Drawing.Point(19, 90);
			this.label3.Margin = new System.Windows.Forms.Padding(3);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(230, 23);
			this.label3.TabIndex = 3;
			this.label3.Text = "Tempo p/ fechar Painel de Impressões:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// chkVendaMostrarEstoqueAtualProdutoF9
			// 
			this.chkVendaMostrarEstoqueAtualProdutoF9.AutoSize = true;
			this.chkVendaMostrarEstoqueAtualProdutoF9.Location = new System.Drawing.Point(3, 328);
			this.chkVendaMostrarEstoqueAtualProdutoF9.Name = "chkVendaMostrarEstoqueAtualProdutoF9";
			this.chkVendaMostrarEstoqueAtualProdutoF9.Size = new System.Drawing.Size(297, 19);
			this.chkVendaMostrarEstoqueAtualProdutoF9.TabIndex = 13;
			this.chkVendaMostrarEstoqueAtualProdutoF9.Text = "Mostrar campo \"Estoque Atual\" na Consulta (F9)";
			this.chkVendaMostrarEstoqueAtualProdutoF9.UseVisualStyleBackColor = true;
			// 
			// chkVendaMostrarProdutoComEstoqueInsuficienteF9
			// 
			this.chkVendaMostrarProdutoComEstoqueInsuficienteF9.AutoSize = true;
			this.chkVendaMostrarProdutoComEstoqueInsuficienteF9.Location = new System.Drawing.Point(3, 353);
			this.chkVendaMostrarProdutoComEstoqueInsuficienteF9.Name = "chkVendaMostrarProdutoComEstoqueInsuficienteF9";
			this.chkVendaMostrarProdutoComEstoqueInsuficienteF9.Size = new System.Drawing.Size(358, 19);
			this.chkVendaMostrarProdutoComEstoqueInsuficienteF9.TabIndex = 14;
			this.chkVendaMostrarProdutoComEstoqueInsuficienteF9.Text = "Mostrar produto com estoque insuficiente na Consulta (F9)";
			this.chkVendaMostrarProdutoComEstoqueInsuficienteF9.UseVisualStyleBackColor = true;
			// 
			// chkVendaRequerSenhaAoCancelar
			// 
			this.chkVendaRequerSenhaAoCancelar.AutoSize = true;
			this.chkVendaRequerSenhaAoCancelar.Location = new System.Drawing.Point(367, 328);
			this.chkVendaRequerSenhaAoCancelar.Name = "chkVendaRequerSenhaAoCancelar";
			this.chkVendaRequerSenhaAoCancelar.Size = new System.Drawing.Size(282, 19);
			this.chkVendaRequerSenhaAoCancelar.TabIndex = 36;
			this.chkVendaRequerSenhaAoCancelar.Text = "Requer senha de supervisor o cancelar venda";
			this.chkVendaRequerSenhaAoCancelar.UseVisualStyleBackColor = true;
			// 
			// chkVendaRequerSenhaAoCancelarItem
			// 
			this.chkVendaRequerSenhaAoCancelarItem.AutoSize = true;
			this.chkVendaRequerSenhaAoCancelarItem.Location = new System.Drawing.Point(367, 353);
			this.chkVendaRequerSenhaAoCancelarItem.Name = "chkVendaRequerSenhaAoCancelarItem";
			this.chkVendaRequerSenhaAoCancelarItem.Size = new System.Drawing.Size(327, 19);
			this.chkVendaRequerSenhaAoCancelarItem.TabIndex = 37;
			this.chkVendaRequerSenhaAoCancelarItem.Text = "Requer senha de supervisor o cancelar item da venda";
			this.chkVendaRequerSenhaAoCancelarItem.UseVisualStyleBackColor = true;
			// 
			// pnlVendaHabilitarConsultaF9
			// 
			this.pnlVendaHabilitarConsultaF9.AutoSize = true;
			this.pnlVendaHabilitarConsultaF9.Controls.Add(this.chkVendaHabilitarConsultaF9);
			this.pnlVendaHabilitarConsultaF9.Controls.Add(this.chkVendaRequerSenhaSupervisorAoConsultarF9);
			this.pnlVendaHabilitarConsultaF9.Location = new System.Drawing.Point(0, 300);
			this.pnlVendaHabilitarConsultaF9.Margin = new System.Windows.Forms.Padding(0);
			this.pnlVendaHabilitarConsultaF9.Name = "pnlVendaHabilitarConsultaF9";
			this.pnlVendaHabilitarConsultaF9.Size = new System.Drawing.Size(347, 25);
			this.pnlVendaHabilitarConsultaF9.TabIndex = 12;
			// 
			// chkVendaHabilitarConsultaF9
			// 
			this.chkVendaHabilitarConsultaF9.AutoSize = true;
			this.chkVendaHabilitarConsultaF9.Location = new System.Drawing.Point(3, 3);
			this.chkVendaHabilitarConsultaF9.Name = "chkVendaHabilitarConsultaF9";
			this.chkVendaHabilitarConsultaF9.Size = new System.Drawing.Size(152, 19);
			this.chkVendaHabilitarConsultaF9.TabIndex = 11;
			this.chkVendaHabilitarConsultaF9.Text = "Habilitar Consulta (F9)";
			this.chkVendaHabilitarConsultaF9.UseVisualStyleBackColor = true;
			this.chkVendaHabilitarConsultaF9.CheckedChanged += new System.EventHandler(this.ChkVendaHabilitarConsultaF9_CheckedChanged);
			this.chkVendaHabilitarConsultaF9.EnabledChanged += new System.EventHandler(this.ChkVendaHabilitarConsultaF9_EnabledChanged);
			// 
			// chkVendaRequerSenhaSupervisorAoConsultarF9
			// 
			this.chkVendaRequerSenhaSupervisorAoConsultarF9.AutoSize = true;
			this.chkVendaRequerSenhaSupervisorAoConsultarF9.Location = new System.Drawing.Point(161, 3);
			this.chkVendaRequerSenhaSupervisorAoConsultarF9.Name = "chkVendaRequerSenhaSupervisorAoConsultarF9";
			this.chkVendaRequerSenhaSupervisorAoConsultarF9.Size = new System.Drawing.Size(183, 19);
			this.chkVendaRequerSenhaSupervisorAoConsultarF9.TabIndex = 12;
			this.chkVendaRequerSenhaSupervisorAoConsultarF9.Text = "Requer senha de supervisor";
			this.chkVendaRequerSenhaSupervisorAoConsultarF9.UseVisualStyleBackColor = true;
			// 
			// chkVendaPermiteTrocoPagamentoCartaoPos
			// 
			this.chkVendaPermiteTrocoPagamentoCartaoPos.AutoSize = true;
			this.chkVendaPermiteTrocoPagamentoCartaoPos.Location = new System.Drawing.Point(3, 103);
			this.chkVendaPermiteTrocoPagamentoCartaoPos.Name = "chkVendaPermiteTrocoPagamentoCartaoPos";
			this.chkVendaPermiteTrocoPagamentoCartaoPos.Size = new System.Drawing.Size(242, 19);
			this.chkVendaPermiteTrocoPagamentoCartaoPos.TabIndex = 4;
			this.chkVendaPermiteTrocoPagamentoCartaoPos.Text = "Permitir troco no pagamento com POS";
			this.chkVendaPermiteTrocoPagamentoCartaoPos.UseVisualStyleBackColor = true;
			// 
			// pnlVendaIdentificarCanalVenda
			// 
			this.pnlVendaIdentificarCanalVenda.AutoSize = true;
			this.pnlVendaIdentificarCanalVenda.Controls.Add(this.chkVendaIdentificarCanalVenda);
			this.pnlVendaIdentificarCanalVenda.Controls.Add(this.chkVendaIdentificarCanalVendaNaAberturaVenda);
			this.pnlVendaIdentificarCanalVenda.Location = new System.Drawing.Point(364, 200);
			this.pnlVendaIdentificarCanalVenda.Margin = new System.Windows.Forms.Padding(0);
			this.pnlVendaIdentificarCanalVenda.Name = "pnlVendaIdentificarCanalVenda";
			this.pnlVendaIdentificarCanalVenda.Size = new System.Drawing.Size(403, 25);
			this.pnlVendaIdentificarCanalVenda.TabIndex = 31;
			// 
			// chkVendaIdentificarCanalVenda
			// 
			this.chkVendaIdentificarCanalVenda.AutoSize = true;
			this.chkVendaIdentificarCanalVenda.Location = new System.Drawing.Point(3, 3);
			this.chkVendaIdentificarCanalVenda.Name = "chkVendaIdentificarCanalVenda";
			this.chkVendaIdentificarCanalVenda.Size = new System.Drawing.Size(263, 19);
			this.chkVendaIdentificarCanalVenda.TabIndex = 0;
			this.chkVendaIdentificarCanalVenda.Text = "Identificar canal de venda no ato da venda";
			this.chkVendaIdentificarCanalVenda.UseVisualStyleBackColor = true;
			this.chkVendaIdentificarCanalVenda.CheckedChanged += new System.EventHandler(this.ChkVendaIdentificarCanal_CheckedChanged);
			this.chkVendaIdentificarCanalVenda.EnabledChanged += new System.EventHandler(this.ChkVendaIdentificarCanal_EnabledChanged);
			// 
			// chkVendaIdentificarCanalVendaNaAberturaVenda
			// 
			this.chkVendaIdentificarCanalVendaNaAberturaVenda.AutoSize = true;
			this.chkVendaIdentificarCanalVendaNaAberturaVenda.Location = new System.Drawing.Point(272, 3);
			this.chkVendaIdentificarCanalVendaNaAberturaVenda.Name = "chkVendaIdentificarCanalVendaNaAberturaVenda";
			this.chkVendaIdentificarCanalVendaNaAberturaVenda.Size = new System.Drawing.Size(128, 19);
			this.chkVendaIdentificarCanalVendaNaAberturaVenda.TabIndex = 1;
			this.chkVendaIdentificarCanalVendaNaAberturaVenda.Text = "Abertura da venda";
			this.chkVendaIdentificarCanalVendaNaAberturaVenda.UseVisualStyleBackColor = true;
			// 
			// chkVendaRequerNrAutorizacaoPagamentoCartaoPos
			// 
			this.chkVendaRequerNrAutorizacaoPagamentoCartaoPos.AutoSize = true;
			this.chkVendaRequerNrAutorizacaoPagamentoCartaoPos.Location = new System.Drawing.Point(3, 528);
			this.chkVendaRequerNrAutorizacaoPagamentoCartaoPos.Name = "chkVendaRequerNrAutorizacaoPagamentoCartaoPos";
			this.chkVendaRequerNrAutorizacaoPagamentoCartaoPos.Size = new System.Drawing.Size(294, 19);
			this.chkVendaRequerNrAutorizacaoPagamentoCartaoPos.TabIndex = 21;
			this.chkVendaRequerNrAutorizacaoPagamentoCartaoPos.Text = "Requer Nr. Autorização no pagamento com POS";
			this.chkVendaRequerNrAutorizacaoPagamentoCartaoPos.UseVisualStyleBackColor = true;
			// 
			// chkVendaValidarCnpjRedeCartao
			// 
			this.chkVendaValidarCnpjRedeCartao.AutoSize = true;
			this.chkVendaValidarCnpjRedeCartao.Location = new System.Drawing.Point(3, 553);
			this.chkVendaValidarCnpjRedeCartao.Name = "chkVendaValidarCnpjRedeCartao";
			this.chkVendaValidarCnpjRedeCartao.Size = new System.Drawing.Size(200, 19);
			this.chkVendaValidarCnpjRedeCartao.TabIndex = 22;
			this.chkVendaValidarCnpjRedeCartao.Text = "Validar CNPJ de rede de cartão";
			this.chkVendaValidarCnpjRedeCartao.UseVisualStyleBackColor = true;
			// 
			// tabPreVenda
			// 
			this.tabPreVenda.Controls.Add(this.pnlPreVenda);
			this.tabPreVenda.Location = new System.Drawing.Point(4, 38);
			this.tabPreVenda.Margin = new System.Windows.Forms.Padding(0);
			this.tabPreVenda.Name = "tabPreVenda";
			this.tabPreVenda.Padding = new System.Windows.Forms.Padding(10);
			this.tabPreVenda.Size = new System.Drawing.Size(925, 621);
			this.tabPreVenda.TabIndex = 18;
			this.tabPreVenda.Text = "Pré-Venda";
			this.tabPreVenda.UseVisualStyleBackColor = true;
			// 
			// pnlPreVenda
			// 
			this.pnlPreVenda.ColumnCount = 1;
			this.pnlPreVenda.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.pnlPreVenda.Controls.Add(this.chkPreVendaIdentificarComprador, 0, 9);
			this.pnlPreVenda.Controls.Add(this.chkPreVendaMostrarFormaPagamentoNoGrid, 0, 8);
			this.pnlPreVenda.Controls.Add(this.pnlPreVendaPermiteAlterarItem, 0, 3);
			this.pnlPreVenda.Controls.Add(this.pnlPreVendaPermiteMesclar, 0, 5);
			this.pnlPreVenda.Controls.Add(this.pnlPreVendaPermiteAlterarVendedor, 0, 4);
			this.pnlPreVenda.Controls.Add(this.chkPreVendaHabilita, 0, 0);
			this.pnlPreVenda.Controls.Add(this.chkPreVendaUsarFaturamento, 0, 1);
			this.pnlPreVenda.Controls.Add(this.pnlPreVendaPermiteAlterarFaturamento, 0, 2);
			this.pnlPreVenda.Controls.Add(this.pnlPreVendaPermiteRetornarBalcao, 0, 6);
			this.pnlPreVenda.Controls.Add(this.chkPreVendaPermiteEmitir, 0, 7);
			this.pnlPreVenda.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlPreVenda.Location = new System.Drawing.Point(10, 10);
			this.pnlPreVenda.Margin = new System.Windows.Forms.Padding(0);
			this.pnlPreVenda.Name = "pnlPreVenda";
			this.pnlPreVenda.RowCount = 11;
			this.pnlPreVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlPreVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlPreVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlPreVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlPreVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlPreVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlPreVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlPreVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlPreVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlPreVenda.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlPreVenda.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.pnlPreVenda.Size = new System.Drawing.Size(905, 601);
			this.pnlPreVenda.TabIndex = 0;
			// 
			// chkPreVendaIdentificarComprador
			// 
			this.chkPreVendaIdentificarComprador.AutoSize = true;
			this.chkPreVendaIdentificarComprador.Location = new System.Drawing.Point(23, 228);
			this.chkPreVendaIdentificarComprador.Margin = new System.Windows.Forms.Padding(23, 3, 3, 3);
			this.chkPreVendaIdentificarComprador.Name = "chkPreVendaIdentificarComprador";
			this.chkPreVendaIdentificarComprador.Size = new System.Drawing.Size(147, 19);
			this.chkPreVendaIdentificarComprador.TabIndex = 9;
			this.chkPreVendaIdentificarComprador.Text = "Identificar comprador";
			this.chkPreVendaIdentificarComprador.UseVisualStyleBackColor = true;
			// 
			// chkPreVendaMostrarFormaPagamentoNoGrid
			// 
			this.chkPreVendaMostrarFormaPagamentoNoGrid.AutoSize = true;
			this.chkPreVendaMostrarFormaPagamentoNoGrid.Location = new System.Drawing.Point(23, 203);
			this.chkPreVendaMostrarFormaPagamentoNoGrid.Margin = new System.Windows.Forms.Padding(23, 3, 3, 3);
			this.chkPreVendaMostrarFormaPagamentoNoGrid.Name = "chkPreVendaMostrarFormaPagamentoNoGrid";
			this.chkPreVendaMostrarFormaPagamentoNoGrid.Size = new System.Drawing.Size(284, 19);
			this.chkPreVendaMostrarFormaPagamentoNoGrid.TabIndex = 8;
			this.chkPreVendaMostrarFormaPagamentoNoGrid.Text = "Mostrar campo \"Forma de Pagamento\" no grid";
			this.chkPreVendaMostrarFormaPagamentoNoGrid.UseVisualStyleBackColor = true;
			// 
			// pnlPreVendaPermiteAlterarItem
			// 
			this.pnlPreVendaPermiteAlterarItem.AutoSize = true;
			this.pnlPreVendaPermiteAlterarItem.Controls.Add(this.chkPreVendaPermiteAlterarItem);
			this.pnlPreVendaPermiteAlterarItem.Controls.Add(this.chkPreVendaRequerSenhaSupervisorAoAlterarItem);
			this.pnlPreVendaPermiteAlterarItem.Location = new System.Drawing.Point(20, 75);
			this.pnlPreVendaPermiteAlterarItem.Margin = new System.Windows.Forms.Padding(20, 0, 0, 0);
			this.pnlPreVendaPermiteAlterarItem.Name = "pnlPreVendaPermiteAlterarItem";
			this.pnlPreVendaPermiteAlterarItem.Size = new System.Drawing.Size(382, 25);
			this.pnlPreVendaPermiteAlterarItem.TabIndex = 3;
			// 
			// chkPreVendaPermiteAlterarItem
			// 
			this.chkPreVendaPermiteAlterarItem.AutoSize = true;
			this.chkPreVendaPermiteAlterarItem.Location = new System.Drawing.Point(3, 3);
			this.chkPreVendaPermiteAlterarItem.Name = "chkPreVendaPermiteAlterarItem";
			this.chkPreVendaPermiteAlterarItem.Size = new System.Drawing.Size(187, 19);
			this.chkPreVendaPermiteAlterarItem.TabIndex = 0;
			this.chkPreVendaPermiteAlterarItem.Text = "Permitir alteração de item(s)";
			this.chkPreVendaPermiteAlterarItem.UseVisualStyleBackColor = true;
			this.chkPreVendaPermiteAlterarItem.CheckedChanged += new System.EventHandler(this.ChkPreVendaPermiteAlterarItem_CheckedChanged);
			this.chkPreVendaPermiteAlterarItem.EnabledChanged += new System.EventHandler(this.ChkPreVendaPermiteAlterarItem_EnabledChanged);
			// 
			// chkPreVendaRequerSenhaSupervisorAoAlterarItem
			// 
			this.chkPreVendaRequerSenhaSupervisorAoAlterarItem.AutoSize = true;
			this.chkPreVendaRequerSenhaSupervisorAoAlterarItem.Location = new System.Drawing.Point(196, 3);
			this.chkPreVendaRequerSenhaSupervisorAoAlterarItem.Name = "chkPreVendaRequerSenhaSupervisorAoAlterarItem";
			this.chkPreVendaRequerSenhaSupervisorAoAlterarItem.Size = new System.Drawing.Size(183, 19);
			this.chkPreVendaRequerSenhaSupervisorAoAlterarItem.TabIndex = 1;
			this.chkPreVendaRequerSenhaSupervisorAoAlterarItem.Text = "Requer senha de supervisor";
			this.chkPreVendaRequerSenhaSupervisorAoAlterarItem.UseVisualStyleBackColor = true;
			// 
			// pnlPreVendaPermiteMesclar
			// 
			this.pnlPreVendaPermiteMesclar.AutoSize = true;
			this.pnlPreVendaPermiteMesclar.Controls.Add(this.chkPreVendaPermiteMesclar);
			this.pnlPreVendaPermiteMesclar.Controls.Add(this.chkPreVendaRequerSenhaSupervisorAoMesclar);
			this.pnlPreVendaPermiteMesclar.Location = new System.Drawing.Point(20, 125);
			this.pnlPreVendaPermiteMesclar.Margin = new System.Windows.Forms.Padding(20, 0, 0, 0);
			this.pnlPreVendaPermiteMesclar.Name = "pnlPreVendaPermiteMesclar";
			this.pnlPreVendaPermiteMesclar.Size = new System.Drawing.Size(421, 25);
			this.pnlPreVendaPermiteMesclar.TabIndex = 5;
			// 
			// chkPreVendaPermiteMesclar
			// 
			this.chkPreVendaPermiteMesclar.AutoSize = true;
			this.chkPreVendaPermiteMesclar.Location = new System.Drawing.Point(3, 3);
			this.chkPreVendaPermiteMesclar.Name = "chkPreVendaPermiteMesclar";
			this.chkPreVendaPermiteMesclar.Size = new System.Drawing.Size(226, 19);
			this.chkPreVendaPermiteMesclar.TabIndex = 0;
			this.chkPreVendaPermiteMesclar.Text = "Permitir mesclagem de Pré-Vendas";
			this.chkPreVendaPermiteMesclar.UseVisualStyleBackColor = true;
			this.chkPreVendaPermiteMesclar.CheckedChanged += new System.EventHandler(this.ChkPreVendaPermiteMesclar_CheckedChanged);
			this.chkPreVendaPermiteMesclar.EnabledChanged += new System.EventHandler(this.ChkPreVendaPermiteMesclar_EnabledChanged);
			// 
			// chkPreVendaRequerSenhaSupervisorAoMesclar
			// 
			this.chkPreVendaRequerSenhaSupervisorAoMesclar.AutoSize = true;
			this.chkPreVendaRequerSenhaSupervisorAoMesclar.Location = new System.Drawing.Point(235, 3);
			this.chkPreVendaRequerSenhaSupervisorAoMesclar.Name = "chkPreVendaRequerSenhaSupervisorAoMesclar";
			this.chkPreVendaRequerSenhaSupervisorAoMesclar.Size = new System.Drawing.Size(183, 19);
			this.chkPreVendaRequerSenhaSupervisorAoMesclar.TabIndex = 1;
			this.chkPreVendaRequerSenhaSupervisorAoMesclar.Text = "Requer senha de supervisor";
			this.chkPreVendaRequerSenhaSupervisorAoMesclar.UseVisualStyleBackColor = true;
			// 
			// pnlPreVendaPermiteAlterarVendedor
			// 
			this.pnlPreVendaPermiteAlterarVendedor.AutoSize = true;
			this.pnlPreVendaPermiteAlterarVendedor.Controls.Add(this.chkPreVendaPermiteAlterarVendedor);
			this.pnlPreVendaPermiteAlterarVendedor.Controls.Add(this.chkPreVendaRequerSenhaSupervisorAoAlterarVendedor);
			this.pnlPreVendaPermiteAlterarVendedor.Location = new System.Drawing.Point(20, 100);
			this.pnlPreVendaPermiteAlterarVendedor.Margin = new System.Windows.Forms.Padding(20, 0, 0, 0);
			this.pnlPreVendaPermiteAlterarVendedor.Name = "pnlPreVendaPermiteAlterarVendedor";
			this.pnlPreVendaPermiteAlterarVendedor.Size = new System.Drawing.Size(393, 25);
			this.pnlPreVendaPermiteAlterarVendedor.TabIndex = 4;
			// 
			// chkPreVendaPermiteAlterarVendedor
			// 
			this.chkPreVendaPermiteAlterarVendedor.AutoSize = true;
			this.chkPreVendaPermiteAlterarVendedor.Location = new System.Drawing.Point(3, 3);
			this.chkPreVendaPermiteAlterarVendedor.Name = "chkPreVendaPermiteAlterarVendedor";
			this.chkPreVendaPermiteAlterarVendedor.Size = new System.Drawing.Size(198, 19);
			this.chkPreVendaPermiteAlterarVendedor.TabIndex = 0;
			this.chkPreVendaPermiteAlterarVendedor.Text = "Permitir alteração de vendedor";
			this.chkPreVendaPermiteAlterarVendedor.UseVisualStyleBackColor = true;
			this.chkPreVendaPermiteAlterarVendedor.CheckedChanged += new System.EventHandler(this.ChkPreVendaPermiteAlterarVendedor_CheckedChanged);
			this.chkPreVendaPermiteAlterarVendedor.EnabledChanged += new System.EventHandler(this.ChkPreVendaPermiteAlterarVendedor_EnabledChanged);
			// 
			// chkPreVendaRequerSenhaSupervisorAoAlterarVendedor
			// 
			this.chkPreVendaRequerSenhaSupervisorAoAlterarVendedor.AutoSize = true;
			this.chkPreVendaRequerSenhaSupervisorAoAlterarVendedor.Location = new System.Drawing.Point(207, 3);
			this.chkPreVendaRequerSenhaSupervisorAoAlterarVendedor.Name = "chkPreVendaRequerSenhaSupervisorAoAlterarVendedor";
			this.chkPreVendaRequerSenhaSupervisorAoAlterarVendedor.Size = new System.Drawing.Size(183, 19);
			this.chkPreVendaRequerSenhaSupervisorAoAlterarVendedor.TabIndex = 1;
			this.chkPreVendaRequerSenhaSupervisorAoAlterarVendedor.Text = "Requer senha de supervisor";
			this.chkPreVendaRequerSenhaSupervisorAoAlterarVendedor.UseVisualStyleBackColor = true;
			// 
			// chkPreVendaHabilita
			// 
			this.chkPreVendaHabilita.AutoSize = true;
			this.chkPreVendaHabilita.Location = new System.Drawing.Point(3, 3);
			this.chkPreVendaHabilita.Name = "chkPreVendaHabilita";
			this.chkPreVendaHabilita.Size = new System.Drawing.Size(135, 19);
			this.chkPreVendaHabilita.TabIndex = 0;
			this.chkPreVendaHabilita.Text = "Habilitar Pré-Venda";
			this.chkPreVendaHabilita.UseVisualStyleBackColor = true;
			this.chkPreVendaHabilita.CheckedChanged += new System.EventHandler(this.ChkPreVendaHabilita_CheckedChanged);
			this.chkPreVendaHabilita.EnabledChanged += new System.EventHandler(this.ChkPreVendaHabilita_EnabledChanged);
			// 
			// chkPreVendaUsarFaturamento
			// 
			this.chkPreVendaUsarFaturamento.AutoSize = true;
			this.chkPreVendaUsarFaturamento.Location = new System.Drawing.Point(23, 28);
			this.chkPreVendaUsarFaturamento.Margin = new System.Windows.Forms.Padding(23, 3, 3, 3);
			this.chkPreVendaUsarFaturamento.Name = "chkPreVendaUsarFaturamento";
			this.chkPreVendaUsarFaturamento.Size = new System.Drawing.Size(141, 19);
			this.chkPreVendaUsarFaturamento.TabIndex = 1;
			this.chkPreVendaUsarFaturamento.Text = "Usar faturamento(s)";
			this.chkPreVendaUsarFaturamento.UseVisualStyleBackColor = true;
			// 
			// pnlPreVendaPermiteAlterarFaturamento
			// 
			this.pnlPreVendaPermiteAlterarFaturamento.AutoSize = true;
			this.pnlPreVendaPermiteAlterarFaturamento.Controls.Add(this.chkPreVendaPermiteAlterarFaturamento);
			this.pnlPreVendaPermiteAlterarFaturamento.Controls.Add(this.chkPreVendaRequerSenhaSupervisorAoAlterarFaturamento);
			this.pnlPreVendaPermiteAlterarFaturamento.Location = new System.Drawing.Point(20, 50);
			this.pnlPreVendaPermiteAlterarFaturamento.Margin = new System.Windows.Forms.Padding(20, 0, 0, 0);
			this.pnlPreVendaPermiteAlterarFaturamento.Name = "pnlPreVendaPermiteAlterarFaturamento";
			this.pnlPreVendaPermiteAlterarFaturamento.Size = new System.Drawing.Size(427, 25);
			this.pnlPreVendaPermiteAlterarFaturamento.TabIndex = 2;
			// 
			// chkPreVendaPermiteAlterarFaturamento
			// 
			this.chkPreVendaPermiteAlterarFaturamento.AutoSize = true;
			this.chkPreVendaPermiteAlterarFaturamento.Location = new System.Drawing.Point(3, 3);
			this.chkPreVendaPermiteAlterarFaturamento.Name = "chkPreVendaPermiteAlterarFaturamento";
			this.chkPreVendaPermiteAlterarFaturamento.Size = new System.Drawing.Size(232, 19);
			this.chkPreVendaPermiteAlterarFaturamento.TabIndex = 0;
			this.chkPreVendaPermiteAlterarFaturamento.Text = "Permitir alteração de faturamento(s)";
			this.chkPreVendaPermiteAlterarFaturamento.UseVisualStyleBackColor = true;
			this.chkPreVendaPermiteAlterarFaturamento.CheckedChanged += new System.EventHandler(this.ChkPreVendaPermiteAlterarFaturamento_CheckedChanged);
			this.chkPreVendaPermiteAlterarFaturamento.EnabledChanged += new System.EventHandler(this.ChkPreVendaPermiteAlterarFaturamento_EnabledChanged);
			// 
			// chkPreVendaRequerSenhaSupervisorAoAlterarFaturamento
			// 
			this.chkPreVendaRequerSenhaSupervisorAoAlterarFaturamento.AutoSize = true;
			this.chkPreVendaRequerSenhaSupervisorAoAlterarFaturamento.Location = new System.Drawing.Point(241, 3);
			this.chkPreVendaRequerSenhaSupervisorAoAlterarFaturamento.Name = "chkPreVendaRequerSenhaSupervisorAoAlterarFaturamento";
			this.chkPreVendaRequerSenhaSupervisorAoAlterarFaturamento.Size = new System.Drawing.Size(183, 19);
			this.chkPreVendaRequerSenhaSupervisorAoAlterarFaturamento.TabIndex = 1;
			this.chkPreVendaRequerSenhaSupervisorAoAlterarFaturamento.Text = "Requer senha de supervisor";
			this.chkPreVendaRequerSenhaSupervisorAoAlterarFaturamento.UseVisualStyleBackColor = true;
			// 
			// pnlPreVendaPermiteRetornarBalcao
			// 
			this.pnlPreVendaPermiteRetornarBalcao.AutoSize = true;
			this.pnlPreVendaPermiteRetornarBalcao.Controls.Add(this.chkPreVendaPermiteRetornarBalcao);
			this.pnlPreVendaPermiteRetornarBalcao.Controls.Add(this.chkPreVendaRequerSenhaSupervisorAoRetornarBalcao);
			this.pnlPreVendaPermiteRetornarBalcao.Location = new System.Drawing.Point(20, 150);
			this.pnlPreVendaPermiteRetornarBalcao.Margin = new System.Windows.Forms.Padding(20, 0, 0, 0);
			this.pnlPreVendaPermiteRetornarBalcao.Name = "pnlPreVendaPermiteRetornarBalcao";
			this.pnlPreVendaPermiteRetornarBalcao.Size = new System.Drawing.Size(466, 25);
			this.pnlPreVendaPermiteRetornarBalcao.TabIndex = 6;
			// 
			// chkPreVendaPermiteRetornarBalcao
			// 
			this.chkPreVendaPermiteRetornarBalcao.AutoSize = true;
			this.chkPreVendaPermiteRetornarBalcao.Location = new System.Drawing.Point(3, 3);
			this.chkPreVendaPermiteRetornarBalcao.Name = "chkPreVendaPermiteRetornarBalcao";
			this.chkPreVendaPermiteRetornarBalcao.Size = new System.Drawing.Size(271, 19);
			this.chkPreVendaPermiteRetornarBalcao.TabIndex = 0;
			this.chkPreVendaPermiteRetornarBalcao.Text = "Permitir retorno da Pré-Venda para o balcão";
			this.chkPreVendaPermiteRetornarBalcao.UseVisualStyleBackColor = true;
			this.chkPreVendaPermiteRetornarBalcao.CheckedChanged += new System.EventHandler(this.ChkPreVendaPermiteRetornarBalcao_CheckedChanged);
			this.chkPreVendaPermiteRetornarBalcao.EnabledChanged += new System.EventHandler(this.ChkPreVendaPermiteRetornarBalcao_EnabledChanged);
			// 
			// chkPreVendaRequerSenhaSupervisorAoRetornarBalcao
			// 
			this.chkPreVendaRequerSenhaSupervisorAoRetornarBalcao.AutoSize = true;
			this.chkPreVendaRequerSenhaSupervisorAoRetornarBalcao.Location = new System.Drawing.Point(280, 3);
			this.chkPreVendaRequerSenhaSupervisorAoRetornarBalcao.Name = "chkPreVendaRequerSenhaSupervisorAoRetornarBalcao";
			this.chkPreVendaRequerSenhaSupervisorAoRetornarBalcao.Size = new System.Drawing.Size(183, 19);
			this.chkPreVendaRequerSenhaSupervisorAoRetornarBalcao.TabIndex = 1;
			this.chkPreVendaRequerSenhaSupervisorAoRetornarBalcao.Text = "Requer senha de supervisor";
			this.chkPreVendaRequerSenhaSupervisorAoRetornarBalcao.UseVisualStyleBackColor = true;
			// 
			// chkPreVendaPermiteEmitir
			// 
			this.chkPreVendaPermiteEmitir.AutoSize = true;
			this.chkPreVendaPermiteEmitir.Location = new System.Drawing.Point(23, 178);
			this.chkPreVendaPermiteEmitir.Margin = new System.Windows.Forms.Padding(23, 3, 3, 3);
			this.chkPreVendaPermiteEmitir.Name = "chkPreVendaPermiteEmitir";
			this.chkPreVendaPermiteEmitir.Size = new System.Drawing.Size(201, 19);
			this.chkPreVendaPermiteEmitir.TabIndex = 7;
			this.chkPreVendaPermiteEmitir.Text = "Permitir emissão de Pré-Venda";
			this.chkPreVendaPermiteEmitir.UseVisualStyleBackColor = true;
			// 
			// tabPosto
			// 
			this.tabPosto.Controls.Add(this.pnlPosto);
			this.tabPosto.Location = new System.Drawing.Point(4, 38);
			this.tabPosto.Margin = new System.Windows.Forms.Padding(0);
			this.tabPosto.Name = "tabPosto";
			this.tabPosto.Padding = new System.Windows.Forms.Padding(10);
			this.tabPosto.Size = new System.Drawing.Size(925, 621);
			this.tabPosto.TabIndex = 15;
			this.tabPosto.Text = "Posto";
			this.tabPosto.UseVisualStyleBackColor = true;
			// 
			// pnlPosto
			// 
			this.pnlPosto.ColumnCount = 1;
			this.pnlPosto.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.pnlPosto.Controls.Add(this.chkAbastecimentoHabilita, 0, 0);
			this.pnlPosto.Controls.Add(this.chkAbastecimentoAutomatizado, 0, 1);
			this.pnlPosto.Controls.Add(this.chkAbastecimentoRequerSenhaVendedorNaConclusao, 0, 4);
			this.pnlPosto.Controls.Add(this.chkAbastecimentoCalculaPrecoTotal, 0, 3);
			this.pnlPosto.Controls.Add(this.pnlAbastecimentoPermiteAterarEncerrante, 0, 6);
			this.pnlPosto.Controls.Add(this.chkAbastecimentoLeituraLocal, 0, 2);
			this.pnlPosto.Controls.Add(this.chkAbastecimentoRequerSenhaVendedorAoLancarItem, 0, 5);
			this.pnlPosto.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlPosto.Location = new System.Drawing.Point(10, 10);
			this.pnlPosto.Margin = new System.Windows.Forms.Padding(0);
			this.pnlPosto.Name = "pnlPosto";
			this.pnlPosto.RowCount = 8;
			this.pnlPosto.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlPosto.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlPosto.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlPosto.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlPosto.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlPosto.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlPosto.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlPosto.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.pnlPosto.Size = new System.Drawing.Size(905, 601);
			this.pnlPosto.TabIndex = 0;
			// 
			// chkAbastecimentoHabilita
			// 
			this.chkAbastecimentoHabilita.AutoSize = true;
			this.chkAbastecimentoHabilita.Location = new System.Drawing.Point(3, 3);
			this.chkAbastecimentoHabilita.Name = "chkAbastecimentoHabilita";
			this.chkAbastecimentoHabilita.Size = new System.Drawing.Size(73, 19);
			this.chkAbastecimentoHabilita.TabIndex = 0;
			this.chkAbastecimentoHabilita.Text = "Habilitar";
			this.chkAbastecimentoHabilita.UseVisualStyleBackColor = true;
			this.chkAbastecimentoHabilita.CheckedChanged += new System.EventHandler(this.ChkAbastecimentoHabilitaAbastecimento_CheckedChanged);
			this.chkAbastecimentoHabilita.EnabledChanged += new System.EventHandler(this.ChkAbastecimentoHabilitaAbastecimento_EnabledChanged);
			// 
			// chkAbastecimentoAutomatizado
			// 
			this.chkAbastecimentoAutomatizado.AutoSize = true;
			this.chkAbastecimentoAutomatizado.Location = new System.Drawing.Point(23, 28);
			this.chkAbastecimentoAutomatizado.Margin = new System.Windows.Forms.Padding(23, 3, 3, 3);
			this.chkAbastecimentoAutomatizado.Name = "chkAbastecimentoAutomatizado";
			this.chkAbastecimentoAutomatizado.Size = new System.Drawing.Size(192, 19);
			this.chkAbastecimentoAutomatizado.TabIndex = 1;
			this.chkAbastecimentoAutomatizado.Text = "Abastecimento automatizado";
			this.chkAbastecimentoAutomatizado.UseVisualStyleBackColor = true;
			this.chkAbastecimentoAutomatizado.CheckedChanged += new System.EventHandler(this.ChkAbastecimentoAutomatizado_CheckedChanged);
			this.chkAbastecimentoAutomatizado.EnabledChanged += new System.EventHandler(this.ChkAbastecimentoAutomatizado_EnabledChanged);
			// 
			// chkAbastecimentoRequerSenhaVendedorNaConclusao
			// 
			this.chkAbastecimentoRequerSenhaVendedorNaConclusao.AutoSize = true;
			this.chkAbastecimentoRequerSenhaVendedorNaConclusao.Location = new System.Drawing.Point(23, 103);
			this.chkAbastecimentoRequerSenhaVendedorNaConclusao.Margin = new System.Windows.Forms.Padding(23, 3, 3, 3);
			this.chkAbastecimentoRequerSenhaVendedorNaConclusao.Name = "chkAbastecimentoRequerSenhaVendedorNaConclusao";
			this.chkAbastecimentoRequerSenhaVendedorNaConclusao.Size = new System.Drawing.Size(369, 19);
			this.chkAbastecimentoRequerSenhaVendedorNaConclusao.TabIndex = 4;
			this.chkAbastecimentoRequerSenhaVendedorNaConclusao.Text = "Requer senha do frentista ao lançar abastecimento na venda";
			this.chkAbastecimentoRequerSenhaVendedorNaConclusao.UseVisualStyleBackColor = true;
			// 
			// chkAbastecimentoCalculaPrecoTotal
			// 
			this.chkAbastecimentoCalculaPrecoTotal.AutoSize = true;
			this.chkAbastecimentoCalculaPrecoTotal.Location = new System.Drawing.Point(23, 78);
			this.chkAbastecimentoCalculaPrecoTotal.Margin = new System.Windows.Forms.Padding(23, 3, 3, 3);
			this.chkAbastecimentoCalculaPrecoTotal.Name = "chkAbastecimentoCalculaPrecoTotal";
			this.chkAbastecimentoCalculaPrecoTotal.Size = new System.Drawing.Size(384, 19);
			this.chkAbastecimentoCalculaPrecoTotal.TabIndex = 3;
			this.chkAbastecimentoCalculaPrecoTotal.Text = "Calcular preço total do abastecimento (volume X preço unitário)";
			this.chkAbastecimentoCalculaPrecoTotal.UseVisualStyleBackColor = true;
			// 
			// pnlAbastecimentoPermiteAterarEncerrante
			// 
			this.pnlAbastecimentoPermiteAterarEncerrante.AutoSize = true;
			this.pnlAbastecimentoPermiteAterarEncerrante.Controls.Add(this.chkAbastecimentoPermiteAterarEncerrante);
			this.pnlAbastecimentoPermiteAterarEncerrante.Controls.Add(this.chkAbastecimentoRequerSenhaSupervisorAoAterarEncerrante);
			this.pnlAbastecimentoPermiteAterarEncerrante.Location = new System.Drawing.Point(20, 150);
			this.pnlAbastecimentoPermiteAterarEncerrante.Margin = new System.Windows.Forms.Padding(20, 0, 0, 0);
			this.pnlAbastecimentoPermiteAterarEncerrante.Name = "pnlAbastecimentoPermiteAterarEncerrante";
			this.pnlAbastecimentoPermiteAterarEncerrante.Size = new System.Drawing.Size(636, 25);
			this.pnlAbastecimentoPermiteAterarEncerrante.TabIndex = 6;
			// 
			// chkAbastecimentoPermiteAterarEncerrante
			// 
			this.chkAbastecimentoPermiteAterarEncerrante.AutoSize = true;
			this.chkAbastecimentoPermiteAterarEncerrante.Location = new System.Drawing.Point(3, 3);
			this.chkAbastecimentoPermiteAterarEncerrante.Name = "chkAbastecimentoPermiteAterarEncerrante";
			this.chkAbastecimentoPermiteAterarEncerrante.Size = new System.Drawing.Size(441, 19);
			this.chkAbastecimentoPermiteAterarEncerrante.TabIndex = 0;
			this.chkAbastecimentoPermiteAterarEncerrante.Text = "Permitir alterar valor(es) do(s) encerrante(s) na abertura ou encerramento";
			this.chkAbastecimentoPermiteAterarEncerrante.UseVisualStyleBackColor = true;
			this.chkAbastecimentoPermiteAterarEncerrante.CheckedChanged += new System.EventHandler(this.ChkAbastecimentoPermiteAterarEncerrante_CheckedChanged);
			this.chkAbastecimentoPermiteAterarEncerrante.EnabledChanged += new System.EventHandler(this.ChkAbastecimentoPermiteAterarEncerrante_EnabledChanged);
			// 
			// chkAbastecimentoRequerSenhaSupervisorAoAterarEncerrante
			// 
			this.chkAbastecimentoRequerSenhaSupervisorAoAterarEncerrante.AutoSize = true;
			this.chkAbastecimentoRequerSenhaSupervisorAoAterarEncerrante.Location = new System.Drawing.Point(450, 3);
			this.chkAbastecimentoRequerSenhaSupervisorAoAterarEncerrante.Name = "chkAbastecimentoRequerSenhaSupervisorAoAterarEncerrante";
			this.chkAbastecimentoRequerSenhaSupervisorAoAterarEncerrante.Size = new System.Drawing.Size(183, 19);
			this.chkAbastecimentoRequerSenhaSupervisorAoAterarEncerrante.TabIndex = 1;
			this.chkAbastecimentoRequerSenhaSupervisorAoAterarEncerrante.Text = "Requer senha de supervisor";
			this.chkAbastecimentoRequerSenhaSupervisorAoAterarEncerrante.UseVisualStyleBackColor = true;
			// 
			// chkAbastecimentoLeituraLocal
			// 
			this.chkAbastecimentoLeituraLocal.AutoSize = true;
			this.chkAbastecimentoLeituraLocal.Location = new System.Drawing.Point(23, 53);
			this.chkAbastecimentoLeituraLocal.Margin = new System.Windows.Forms.Padding(23, 3, 3, 3);
			this.chkAbastecimentoLeituraLocal.Name = "chkAbastecimentoLeituraLocal";
			this.chkAbastecimentoLeituraLocal.Size = new System.Drawing.Size(209, 19);
			this.chkAbastecimentoLeituraLocal.TabIndex = 2;
			this.chkAbastecimentoLeituraLocal.Text = "Leitura em banco de dados local";
			this.chkAbastecimentoLeituraLocal.UseVisualStyleBackColor = true;
			// 
			// chkAbastecimentoRequerSenhaVendedorAoLancarItem
			// 
			this.chkAbastecimentoRequerSenhaVendedorAoLancarItem.AutoSize = true;
			this.chkAbastecimentoRequerSenhaVendedorAoLancarItem.Location = new System.Drawing.Point(23, 128);
			this.chkAbastecimentoRequerSenhaVendedorAoLancarItem.Margin = new System.Windows.Forms.Padding(23, 3, 3, 3);
			this.chkAbastecimentoRequerSenhaVendedorAoLancarItem.Name = "chkAbastecimentoRequerSenhaVendedorAoLancarItem";
			this.chkAbastecimentoRequerSenhaVendedorAoLancarItem.Size = new System.Drawing.Size(331, 19);
			this.chkAbastecimentoRequerSenhaVendedorAoLancarItem.TabIndex = 5;
			this.chkAbastecimentoRequerSenhaVendedorAoLancarItem.Text = "Requer senha do vendedor ao lançar produto na venda";
			this.chkAbastecimentoRequerSenhaVendedorAoLancarItem.UseVisualStyleBackColor = true;
			// 
			// tabRestaurante
			// 
			this.tabRestaurante.Controls.Add(this.pnlRestaurante);
			this.tabRestaurante.Location = new System.Drawing.Point(4, 38);
			this.tabRestaurante.Margin = new System.Windows.Forms.Padding(0);
			this.tabRestaurante.Name = "tabRestaurante";
			this.tabRestaurante.Padding = new System.Windows.Forms.Padding(10);
			this.tabRestaurante.Size = new System.Drawing.Size(925, 621);
			this.tabRestaurante.TabIndex = 13;
			this.tabRestaurante.Text = "Restaurante";
			this.tabRestaurante.UseVisualStyleBackColor = true;
			// 
			// pnlRestaurante
			// 
			this.pnlRestaurante.ColumnCount = 2;
			this.pnlRestaurante.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.pnlRestaurante.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.pnlRestaurante.Controls.Add(this.chkRestauranteHabilita, 0, 0);
			this.pnlRestaurante.Controls.Add(this.chkRestauranteMostrarConsultaTouchScreenF9, 0, 1);
			this.pnlRestaurante.Controls.Add(this.chkRestauranteRequerSenhaVendedorPedido, 0, 2);
			this.pnlRestaurante.Controls.Add(this.chkRestauranteImpressaoComandaPeloGestor, 0, 4);
			this.pnlRestaurante.Controls.Add(this.chkRestauranteSolicitarImpressaoComanda, 0, 5);
			this.pnlRestaurante.Controls.Add(this.chkRestauranteImprimirComandaAtendimento, 0, 6);
			this.pnlRestaurante.Controls.Add(this.pnlRestauranteGrupo, 1, 1);
			this.pnlRestaurante.Controls.Add(this.chkRestauranteLocalizarComandaEntrarTelaVenda, 0, 10);
			this.pnlRestaurante.Controls.Add(this.chkRestauranteImprimirComandaVendaFastFood, 0, 8);
			this.pnlRestaurante.Controls.Add(this.chkRestauranteNaoMostrarFotoGrupoEProdutoNoGrid, 0, 11);
			this.pnlRestaurante.Controls.Add(this.chkRestauranteEnviarPedidoAutomaticamenteAtendimento, 0, 7);
			this.pnlRestaurante.Controls.Add(this.chkRestauranteNaoInformarQuantidadePedido, 0, 3);
			this.pnlRestaurante.Controls.Add(this.chkRestauranteImprimirSenhaComanda, 0, 9);
			this.pnlRestaurante.Controls.Add(this.chkRestauranteNaoMostrarValorTotalNoGridComandas, 0, 12);
			this.pnlRestaurante.Controls.Add(this.chkRestauranteAutoFinaliarAtendimentoExpress, 0, 13);
			this.pnlRestaurante.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlRestaurante.Location = new System.Drawing.Point(10, 10);
			this.pnlRestaurante.Margin = new System.Windows.Forms.Padding(0);
			this.pnlRestaurante.Name = "pnlRestaurante";
			this.pnlRestaurante.RowCount = 15;
			this.pnlRestaurante.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlRestaurante.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlRestaurante.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlRestaurante.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlRestaurante.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlRestaurante.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlRestaurante.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlRestaurante.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlRestaurante.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlRestaurante.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlRestaurante.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlRestaurante.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlRestaurante.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlRestaurante.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlRestaurante.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.pnlRestaurante.Size = new System.Drawing.Size(905, 601);
			this.pnlRestaurante.TabIndex = 1;
			// 
			// chkRestauranteHabilita
			// 
			this.chkRestauranteHabilita.AutoSize = true;
			this.chkRestauranteHabilita.Location = new System.Drawing.Point(3, 3);
			this.chkRestauranteHabilita.Name = "chkRestauranteHabilita";
			this.chkRestauranteHabilita.Size = new System.Drawing.Size(73, 19);
			this.chkRestauranteHabilita.TabIndex = 0;
			this.chkRestauranteHabilita.Text = "Habilitar";
			this.chkRestauranteHabilita.UseVisualStyleBackColor = true;
			this.chkRestauranteHabilita.CheckedChanged += new System.EventHandler(this.ChkRestauranteHabilitaRestaurante_CheckedChanged);
			this.chkRestauranteHabilita.EnabledChanged += new System.EventHandler(this.ChkRestauranteHabilitaRestaurante_EnabledChanged);
			// 
			// chkRestauranteMostrarConsultaTouchScreenF9
			// 
			this.chkRestauranteMostrarConsultaTouchScreenF9.AutoSize = true;
			this.chkRestauranteMostrarConsultaTouchScreenF9.Location = new System.Drawing.Point(3, 28);
			this.chkRestauranteMostrarConsultaTouchScreenF9.Name = "chkRestauranteMostrarConsultaTouchScreenF9";
			this.chkRestauranteMostrarConsultaTouchScreenF9.Size = new System.Drawing.Size(295, 19);
			this.chkRestauranteMostrarConsultaTouchScreenF9.TabIndex = 1;
			this.chkRestauranteMostrarConsultaTouchScreenF9.Text = "Mostrar consulta de produtos touch screen (F9)";
			this.chkRestauranteMostrarConsultaTouchScreenF9.UseVisualStyleBackColor = true;
			// 
			// chkRestauranteRequerSenhaVendedorPedido
			// 
			this.chkRestauranteRequerSenhaVendedorPedido.AutoSize = true;
			this.chkRestauranteRequerSenhaVendedorPedido.Location = new System.Drawing.Point(3, 53);
			this.chkRestauranteRequerSenhaVendedorPedido.Name = "chkRestauranteRequerSenhaVendedorPedido";
			this.chkRestauranteRequerSenhaVendedorPedido.Size = new System.Drawing.Size(311, 19);
			this.chkRestauranteRequerSenhaVendedorPedido.TabIndex = 2;
			this.chkRestauranteRequerSenhaVendedorPedido.Text = "Requer senha do vendedor ao efetuar pedido (F10)";
			this.chkRestauranteRequerSenhaVendedorPedido.UseVisualStyleBackColor = true;
			// 
			// chkRestauranteImpressaoComandaPeloGestor
			// 
			this.chkRestauranteImpressaoComandaPeloGestor.AutoSize = true;
			this.chkRestauranteImpressaoComandaPeloGestor.Location = new System.Drawing.Point(3, 103);
			this.chkRestauranteImpressaoComandaPeloGestor.Name = "chkRestauranteImpressaoComandaPeloGestor";
			this.chkRestauranteImpressaoComandaPeloGestor.Size = new System.Drawing.Size(275, 19);
			this.chkRestauranteImpressaoComandaPeloGestor.TabIndex = 4;
			this.chkRestauranteImpressaoComandaPeloGestor.Text = "Impressão da comanda pelo sistema gestor";
			this.chkRestauranteImpressaoComandaPeloGestor.UseVisualStyleBackColor = true;
			this.chkRestauranteImpressaoComandaPeloGestor.CheckedChanged += new System.EventHandler(this.ChkRestauranteImpressaoComandaPeloGestor_CheckedChanged);
			this.chkRestauranteImpressaoComandaPeloGestor.EnabledChanged += new System.EventHandler(this.ChkRestauranteImpressaoComandaPeloGestor_EnabledChanged);
			// 
			// chkRestauranteSolicitarImpressaoComanda
			// 
			this.chkRestauranteSolicitarImpressaoComanda.AutoSize = true;
			this.chkRestauranteSolicitarImpressaoComanda.Location = new System.Drawing.Point(3, 128);
			this.chkRestauranteSolicitarImpressaoComanda.Name = "chkRestauranteSolicitarImpressaoComanda";
			this.chkRestauranteSolicitarImpressaoComanda.Size = new System.Drawing.Size(309, 19);
			this.chkRestauranteSolicitarImpressaoComanda.TabIndex = 5;
			this.chkRestauranteSolicitarImpressaoComanda.Text = "Confirmar impressão da comanda (somente local)";
			this.chkRestauranteSolicitarImpressaoComanda.UseVisualStyleBackColor = true;
			// 
			// chkRestauranteImprimirComandaAtendimento
			// 
			this.chkRestauranteImprimirComandaAtendimento.AutoSize = true;
			this.chkRestauranteImprimirComandaAtendimento.Location = new System.Drawing.Point(3, 153);
			this.chkRestauranteImprimirComandaAtendimento.Name = "chkRestauranteImprimirComandaAtendimento";
			this.chkRestauranteImprimirComandaAtendimento.Size = new System.Drawing.Size(220, 19);
			this.chkRestauranteImprimirComandaAtendimento.TabIndex = 6;
			this.chkRestauranteImprimirComandaAtendimento.Text = "Imprimir comanda no atendimento";
			this.chkRestauranteImprimirComandaAtendimento.UseVisualStyleBackColor = true;
			// 
			// pnlRestauranteGrupo
			// 
			this.pnlRestauranteGrupo.AutoSize = true;
			this.pnlRestauranteGrupo.ColumnCount = 2;
			this.pnlRestauranteGrupo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.pnlRestauranteGrupo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.pnlRestauranteGrupo.Controls.Add(this.txtRestauranteProdutoSobremesa, 1, 1);
			this.pnlRestauranteGrupo.Controls.Add(this.lblRestauranteProdutoSobremesa, 0, 1);
			this.pnlRestauranteGrupo.Controls.Add(this.txtRestauranteTaxaEntregaValor, 1, 6);
			this.pnlRestauranteGrupo.Controls.Add(this.lblRestauranteTaxaEntregaValor, 0, 6);
			this.pnlRestauranteGrupo.Controls.Add(this.txtRestauranteQuantidadeProdutosGrid, 1, 9);
			this.pnlRestauranteGrupo.Controls.Add(this.txtRestauranteQuantidadeComandasGrid, 1, 8);
			this.pnlRestauranteGrupo.Controls.Add(this.lblRestauranteTempoAtualizarComandas, 0, 7);
			this.pnlRestauranteGrupo.Controls.Add(this.lblRestauranteTaxaEntregaPercentual, 0, 5);
			this.pnlRestauranteGrupo.Controls.Add(this.txtRestauranteCouvertArtistico, 1, 4);
			this.pnlRestauranteGrupo.Controls.Add(this.txtRestauranteTaxaGarcom, 1, 3);
			this.pnlRestauranteGrupo.Controls.Add(this.txtRestauranteGrupoObrigatorio, 1, 2);
			this.pnlRestauranteGrupo.Controls.Add(this.lblRestauranteGrupoObrigatorio, 0, 2);
			this.pnlRestauranteGrupo.Controls.Add(this.lblRestauranteTaxaGarcom, 0, 3);
			this.pnlRestauranteGrupo.Controls.Add(this.lblRestauranteCouvertArtistico, 0, 4);
			this.pnlRestauranteGrupo.Controls.Add(this.txtRestauranteTaxaEntregaPercentual, 1, 5);
			this.pnlRestauranteGrupo.Controls.Add(this.txtRestauranteTempoAtualizarComandas, 1, 7);
			this.pnlRestauranteGrupo.Controls.Add(this.lblRestauranteProdutoRefeicao, 0, 0);
			this.pnlRestauranteGrupo.Controls.Add(this.txtRestauranteProdutoRefeicao, 1, 0);
			this.pnlRestauranteGrupo.Controls.Add(this.lblRestauranteQuantidadeComandasGrid, 0, 8);
			this.pnlRestauranteGrupo.Controls.Add(this.lblRestauranteQuantidadeProdutosGrid, 0, 9);
			this.pnlRestauranteGrupo.Location = new System.Drawing.Point(426, 25);
			this.pnlRestauranteGrupo.Margin = new System.Windows.Forms.Padding(20, 0, 0, 0);
			this.pnlRestauranteGrupo.Name = "pnlRestauranteGrupo";
			this.pnlRestauranteGrupo.RowCount = 10;
			this.pnlRestaurante.SetRowSpan(this.pnlRestauranteGrupo, 14);
			this.pnlRestauranteGrupo.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlRestauranteGrupo.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlRestauranteGrupo.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlRestauranteGrupo.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlRestauranteGrupo.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlRestauranteGrupo.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlRestauranteGrupo.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlRestauranteGrupo.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlRestauranteGrupo.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlRestauranteGrupo.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlRestauranteGrupo.Size = new System.Drawing.Size(455, 290);
			this.pnlRestauranteGrupo.TabIndex = 14;
			// 
			// txtRestauranteProdutoSobremesa
			// 
			this.txtRestauranteProdutoSobremesa.BorderColor = System.Drawing.Color.Silver;
			this.txtRestauranteProdutoSobremesa.BorderColorFocused = System.Drawing.Color.Silver;
			this.txtRestauranteProdutoSobremesa.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtRestauranteProdutoSobremesa.BorderWidth = 1;
			this.txtRestauranteProdutoSobremesa.ColorEnabled = System.Drawing.SystemColors.Window;
			this.txtRestauranteProdutoSobremesa.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
			this.txtRestauranteProdutoSobremesa.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
			this.txtRestauranteProdutoSobremesa.DataType = Veltatec.Base.Enums.DataType.NumeroInteiro;
			this.txtRestauranteProdutoSobremesa.Decimals = 2;
			this.txtRestauranteProdutoSobremesa.IsEnterTab = true;
			this.txtRestauranteProdutoSobremesa.IsRequired = false;
			this.txtRestauranteProdutoSobremesa.IsSelctAllOnEnter = true;
			this.txtRestauranteProdutoSobremesa.Location = new System.Drawing.Point(205, 32);
			this.txtRestauranteProdutoSobremesa.Name = "txtRestauranteProdutoSobremesa";
			this.txtRestauranteProdutoSobremesa.Size = new System.Drawing.Size(247, 23);
			this.txtRestauranteProdutoSobremesa.TabIndex = 11;
			this.txtRestauranteProdutoSobremesa.TextMaxLength = 0;
			// 
			// lblRestauranteProdutoSobremesa
			// 
			this.lblRestauranteProdutoSobremesa.AutoSize = true;
			this.lblRestauranteProdutoSobremesa.Dock = System.Windows.Forms.DockStyle.Right;
			this.lblRestauranteProdutoSobremesa.Location = new System.Drawing.Point(78, 30);
			this.lblRestauranteProdutoSobremesa.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			this.lblRestauranteProdutoSobremesa.Name = "lblRestauranteProdutoSobremesa";
			this.lblRestauranteProdutoSobremesa.Size = new System.Drawing.Size(121, 27);
			this.lblRestauranteProdutoSobremesa.TabIndex = 1;
			this.lblRestauranteProdutoSobremesa.Text = "Produto sobremesa:";
			this.lblRestauranteProdutoSobremesa.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtRestauranteTaxaEntregaValor
			// 
			this.txtRestauranteTaxaEntregaValor.BorderColor = System.Drawing.Color.Silver;
			this.txtRestauranteTaxaEntregaValor.BorderColorFocused = System.Drawing.Color.Silver;
			this.txtRestauranteTaxaEntregaValor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtRestauranteTaxaEntregaValor.BorderWidth = 1;
			this.txtRestauranteTaxaEntregaValor.ColorEnabled = System.Drawing.SystemColors.Window;
			this.txtRestauranteTaxaEntregaValor.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
			this.txtRestauranteTaxaEntregaValor.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
			this.txtRestauranteTaxaEntregaValor.DataType = Veltatec.Base.Enums.DataType.Monetario;
			this.txtRestauranteTaxaEntregaValor.Decimals = 2;
			this.txtRestauranteTaxaEntregaValor.IsEnterTab = true;
			this.txtRestauranteTaxaEntregaValor.IsRequired = false;
			this.txtRestauranteTaxaEntregaValor.IsSelctAllOnEnter = true;
			this.txtRestauranteTaxaEntregaValor.Location = new System.Drawing.Point(205, 177);
			this.txtRestauranteTaxaEntregaValor.Name = "txtRestauranteTaxaEntregaValor";
			this.txtRestauranteTaxaEntregaValor.Size = new System.Drawing.Size(247, 23);
			this.txtRestauranteTaxaEntregaValor.TabIndex = 16;
			this.txtRestauranteTaxaEntregaValor.Text = "0,00";
			this.txtRestauranteTaxaEntregaValor.TextMaxLength = 0;
			// 
			// lblRestauranteTaxaEntregaValor
			// 
			this.lblRestauranteTaxaEntregaValor.AutoSize = true;
			this.lblRestauranteTaxaEntregaValor.Dock = System.Windows.Forms.DockStyle.Right;
			this.lblRestauranteTaxaEntregaValor.Location = new System.Drawing.Point(72, 175);
			this.lblRestauranteTaxaEntregaValor.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			this.lblRestauranteTaxaEntregaValor.Name = "lblRestauranteTaxaEntregaValor";
			this.lblRestauranteTaxaEntregaValor.Size = new System.Drawing.Size(127, 27);
			this.lblRestauranteTaxaEntregaValor.TabIndex = 6;
			this.lblRestauranteTaxaEntregaValor.Text = "Taxa de entrega (R$):";
			this.lblRestauranteTaxaEntregaValor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtRestauranteQuantidadeProdutosGrid
			// 
			this.txtRestauranteQuantidadeProdutosGrid.BorderColor = System.Drawing.Color.Silver;
			this.txtRestauranteQuantidadeProdutosGrid.BorderColorFocused = System.Drawing.Color.Silver;
			this.txtRestauranteQuantidadeProdutosGrid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtRestauranteQuantidadeProdutosGrid.BorderWidth = 1;
			this.txtRestauranteQuantidadeProdutosGrid.ColorEnabled = System.Drawing.SystemColors.Window;
			this.txtRestauranteQuantidadeProdutosGrid.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
			this.txtRestauranteQuantidadeProdutosGrid.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
			this.txtRestauranteQuantidadeProdutosGrid.DataType = Veltatec.Base.Enums.DataType.NumeroInteiro;
			this.txtRestauranteQuantidadeProdutosGrid.Decimals = 2;
			this.txtRestauranteQuantidadeProdutosGrid.IsEnterTab = true;
			this.txtRestauranteQuantidadeProdutosGrid.IsRequired = false;
			this.txtRestauranteQuantidadeProdutosGrid.IsSelctAllOnEnter = true;
			this.txtRestauranteQuantidadeProdutosGrid.Location = new System.Drawing.Point(205, 264);
			this.txtRestauranteQuantidadeProdutosGrid.Name = "txtRestauranteQuantidadeProdutosGrid";
			this.txtRestauranteQuantidadeProdutosGrid.Size = new System.Drawing.Size(247, 23);
			this.txtRestauranteQuantidadeProdutosGrid.TabIndex = 19;
			this.txtRestauranteQuantidadeProdutosGrid.TextMaxLength = 0;
			// 
			// txtRestauranteQuantidadeComandasGrid
			// 
			this.txtRestauranteQuantidadeComandasGrid.BorderColor = System.Drawing.Color.Silver;
			this.txtRestauranteQuantidadeComandasGrid.BorderColorFocused = System.Drawing.Color.Silver;
			this.txtRestauranteQuantidadeComandasGrid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtRestauranteQuantidadeComandasGrid.BorderWidth = 1;
			this.txtRestauranteQuantidadeComandasGrid.ColorEnabled = System.Drawing.SystemColors.Window;
			this.txtRestauranteQuantidadeComandasGrid.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
			this.txtRestauranteQuantidadeComandasGrid.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
			this.txtRestauranteQuantidadeComandasGrid.DataType = Veltatec.Base.Enums.DataType.NumeroInteiro;
			this.txtRestauranteQuantidadeComandasGrid.Decimals = 2;
			this.txtRestauranteQuantidadeComandasGrid.IsEnterTab = true;
			this.txtRestauranteQuantidadeComandasGrid.IsRequired = false;
			this.txtRestauranteQuantidadeComandasGrid.IsSelctAllOnEnter = true;
			this.txtRestauranteQuantidadeComandasGrid.Location = new System.Drawing.Point(205, 235);
			this.txtRestauranteQuantidadeComandasGrid.Name = "txtRestauranteQuantidadeComandasGrid";
			this.txtRestauranteQuantidadeComandasGrid.Size = new System.Drawing.Size(247, 23);
			this.txtRestauranteQuantidadeComandasGrid.TabIndex = 18;
			this.txtRestauranteQuantidadeComandasGrid.TextMaxLength = 0;
			// 
			// lblRestauranteTempoAtualizarComandas
			// 
			this.lblRestauranteTempoAtualizarComandas.AutoSize = true;
			this.lblRestauranteTempoAtualizarComandas.Dock = System.Windows.Forms.DockStyle.Right;
			this.lblRestauranteTempoAtualizarComandas.Location = new System.Drawing.Point(3, 204);
			this.lblRestauranteTempoAtualizarComandas.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			this.lblRestauranteTempoAtualizarComandas.Name = "lblRestauranteTempoAtualizarComandas";
			this.lblRestauranteTempoAtualizarComandas.Size = new System.Drawing.Size(196, 27);
			this.lblRestauranteTempoAtualizarComandas.TabIndex = 7;
			this.lblRestauranteTempoAtualizarComandas.Text = "Segundos p/ atualizar comandas:";
			this.lblRestauranteTempoAtualizarComandas.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblRestauranteTaxaEntregaPercentual
			// 
			this.lblRestauranteTaxaEntregaPercentual.AutoSize = true;
			this.lblRestauranteTaxaEntregaPercentual.Dock = System.Windows.Forms.DockStyle.Right;
			this.lblRestauranteTaxaEntregaPercentual.Location = new System.Drawing.Point(77, 146);
			this.lblRestauranteTaxaEntregaPercentual.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			this.lblRestauranteTaxaEntregaPercentual.Name = "lblRestauranteTaxaEntregaPercentual";
			this.lblRestauranteTaxaEntregaPercentual.Size = new System.Drawing.Size(122, 27);
			this.lblRestauranteTaxaEntregaPercentual.TabIndex = 5;
			this.lblRestauranteTaxaEntregaPercentual.Text = "Taxa de entrega (%):";
			this.lblRestauranteTaxaEntregaPercentual.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtRestauranteCouvertArtistico
			// 
			this.txtRestauranteCouvertArtistico.BorderColor = System.Drawing.Color.Silver;
			this.txtRestauranteCouvertArtistico.BorderColorFocused = System.Drawing.Color.Silver;
			this.txtRestauranteCouvertArtistico.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtRestauranteCouvertArtistico.BorderWidth = 1;
			this.txtRestauranteCouvertArtistico.ColorEnabled = System.Drawing.SystemColors.Window;
			this.txtRestauranteCouvertArtistico.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
			this.txtRestauranteCouvertArtistico.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
			this.txtRestauranteCouvertArtistico.DataType = Veltatec.Base.Enums.DataType.Monetario;
			this.txtRestauranteCouvertArtistico.Decimals = 2;
			this.txtRestauranteCouvertArtistico.IsEnterTab = true;
			this.txtRestauranteCouvertArtistico.IsRequired = false;
		}
	}
}
