/*
 * Sets layout, input types and event handlers for the restaurant and NFC-e/NF-e settings controls
 * of this dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Veltatec.Base;
using Veltatec.Base.Enums;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Utils;
using PelnoDex.PDV.Shared;
using Veltatec.Integrator.Lib;
using Veltatec.Api.Pix.Client;
using OpenAC;

namespace PelnoDex.PDV.Forms.Config
{
	public partial class FrmGlobalConfig : FrmDialogConfirm
	{
		/// <summary>
		/// Every control field must already be instantiated before this runs, since each line
		/// dereferences one.
		/// </summary>
		private void InitializeComponentPart4()
		{
			txtRestauranteCouvertArtistico.IsSelctAllOnEnter = true;
			txtRestauranteCouvertArtistico.Location = new System.Drawing.Point(205, 119);
			txtRestauranteCouvertArtistico.Name = "txtRestauranteCouvertArtistico";
			txtRestauranteCouvertArtistico.Size = new System.Drawing.Size(247, 23);
			txtRestauranteCouvertArtistico.TabIndex = 14;
			txtRestauranteCouvertArtistico.Text = "0,00";
			txtRestauranteCouvertArtistico.TextMaxLength = 0;
			// 
			// txtRestauranteTaxaGarcom
			// 
			txtRestauranteTaxaGarcom.BorderColor = System.Drawing.Color.Silver;
			txtRestauranteTaxaGarcom.BorderColorFocused = System.Drawing.Color.Silver;
			txtRestauranteTaxaGarcom.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			txtRestauranteTaxaGarcom.BorderWidth = 1;
			txtRestauranteTaxaGarcom.ColorEnabled = System.Drawing.SystemColors.Window;
			txtRestauranteTaxaGarcom.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
			txtRestauranteTaxaGarcom.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
			txtRestauranteTaxaGarcom.DataType = DataType.Float;
			txtRestauranteTaxaGarcom.Decimals = 2;
			txtRestauranteTaxaGarcom.IsEnterTab = true;
			txtRestauranteTaxaGarcom.IsRequired = false;
			txtRestauranteTaxaGarcom.IsSelctAllOnEnter = true;
			txtRestauranteTaxaGarcom.Location = new System.Drawing.Point(205, 90);
			txtRestauranteTaxaGarcom.Name = "txtRestauranteTaxaGarcom";
			txtRestauranteTaxaGarcom.Size = new System.Drawing.Size(247, 23);
			txtRestauranteTaxaGarcom.TabIndex = 13;
			txtRestauranteTaxaGarcom.Text = "0,00";
			txtRestauranteTaxaGarcom.TextMaxLength = 0;
			// 
			// txtRestauranteGrupoObrigatorio
			// 
			txtRestauranteGrupoObrigatorio.BorderColor = System.Drawing.Color.Silver;
			txtRestauranteGrupoObrigatorio.BorderColorFocused = System.Drawing.Color.Silver;
			txtRestauranteGrupoObrigatorio.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			txtRestauranteGrupoObrigatorio.BorderWidth = 1;
			txtRestauranteGrupoObrigatorio.ColorEnabled = System.Drawing.SystemColors.Window;
			txtRestauranteGrupoObrigatorio.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
			txtRestauranteGrupoObrigatorio.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
			txtRestauranteGrupoObrigatorio.DataType = DataType.FormattedText;
			txtRestauranteGrupoObrigatorio.Decimals = 2;
			txtRestauranteGrupoObrigatorio.IsEnterTab = true;
			txtRestauranteGrupoObrigatorio.IsRequired = false;
			txtRestauranteGrupoObrigatorio.IsSelctAllOnEnter = true;
			txtRestauranteGrupoObrigatorio.Location = new System.Drawing.Point(205, 61);
			txtRestauranteGrupoObrigatorio.Name = "txtRestauranteGrupoObrigatorio";
			txtRestauranteGrupoObrigatorio.Size = new System.Drawing.Size(247, 23);
			txtRestauranteGrupoObrigatorio.TabIndex = 12;
			txtRestauranteGrupoObrigatorio.TextMaxLength = 0;
			// 
			// lblRestauranteGrupoObrigatorio
			// 
			lblRestauranteGrupoObrigatorio.AutoSize = true;
			lblRestauranteGrupoObrigatorio.Dock = System.Windows.Forms.DockStyle.Right;
			lblRestauranteGrupoObrigatorio.Location = new System.Drawing.Point(92, 59);
			lblRestauranteGrupoObrigatorio.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			lblRestauranteGrupoObrigatorio.Name = "lblRestauranteGrupoObrigatorio";
			lblRestauranteGrupoObrigatorio.Size = new System.Drawing.Size(107, 27);
			lblRestauranteGrupoObrigatorio.TabIndex = 2;
			lblRestauranteGrupoObrigatorio.Text = "Grupo obrigatório:";
			lblRestauranteGrupoObrigatorio.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblRestauranteTaxaGarcom
			// 
			lblRestauranteTaxaGarcom.AutoSize = true;
			lblRestauranteTaxaGarcom.Dock = System.Windows.Forms.DockStyle.Right;
			lblRestauranteTaxaGarcom.Location = new System.Drawing.Point(16, 88);
			lblRestauranteTaxaGarcom.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			lblRestauranteTaxaGarcom.Name = "lblRestauranteTaxaGarcom";
			lblRestauranteTaxaGarcom.Size = new System.Drawing.Size(183, 27);
			lblRestauranteTaxaGarcom.TabIndex = 3;
			lblRestauranteTaxaGarcom.Text = "Taxa de serviço de garçom (%):";
			lblRestauranteTaxaGarcom.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblRestauranteCouvertArtistico
			// 
			lblRestauranteCouvertArtistico.AutoSize = true;
			lblRestauranteCouvertArtistico.Dock = System.Windows.Forms.DockStyle.Right;
			lblRestauranteCouvertArtistico.Location = new System.Drawing.Point(70, 117);
			lblRestauranteCouvertArtistico.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			lblRestauranteCouvertArtistico.Name = "lblRestauranteCouvertArtistico";
			lblRestauranteCouvertArtistico.Size = new System.Drawing.Size(129, 27);
			lblRestauranteCouvertArtistico.TabIndex = 4;
			lblRestauranteCouvertArtistico.Text = "Couvert artístico (R$):";
			lblRestauranteCouvertArtistico.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtRestauranteTaxaEntregaPercentual
			// 
			txtRestauranteTaxaEntregaPercentual.BorderColor = System.Drawing.Color.Silver;
			txtRestauranteTaxaEntregaPercentual.BorderColorFocused = System.Drawing.Color.Silver;
			txtRestauranteTaxaEntregaPercentual.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			txtRestauranteTaxaEntregaPercentual.BorderWidth = 1;
			txtRestauranteTaxaEntregaPercentual.ColorEnabled = System.Drawing.SystemColors.Window;
			txtRestauranteTaxaEntregaPercentual.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
			txtRestauranteTaxaEntregaPercentual.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
			txtRestauranteTaxaEntregaPercentual.DataType = DataType.Float;
			txtRestauranteTaxaEntregaPercentual.Decimals = 2;
			txtRestauranteTaxaEntregaPercentual.IsEnterTab = true;
			txtRestauranteTaxaEntregaPercentual.IsRequired = false;
			txtRestauranteTaxaEntregaPercentual.IsSelctAllOnEnter = true;
			txtRestauranteTaxaEntregaPercentual.Location = new System.Drawing.Point(205, 148);
			txtRestauranteTaxaEntregaPercentual.Name = "txtRestauranteTaxaEntregaPercentual";
			txtRestauranteTaxaEntregaPercentual.Size = new System.Drawing.Size(247, 23);
			txtRestauranteTaxaEntregaPercentual.TabIndex = 15;
			txtRestauranteTaxaEntregaPercentual.Text = "0,00";
			txtRestauranteTaxaEntregaPercentual.TextMaxLength = 0;
			//
			// txtRestauranteTempoAtualizarComandas
			// 
			txtRestauranteTempoAtualizarComandas.BorderColor = System.Drawing.Color.Silver;
			txtRestauranteTempoAtualizarComandas.BorderColorFocused = System.Drawing.Color.Silver;
			txtRestauranteTempoAtualizarComandas.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			txtRestauranteTempoAtualizarComandas.BorderWidth = 1;
			txtRestauranteTempoAtualizarComandas.ColorEnabled = System.Drawing.SystemColors.Window;
			txtRestauranteTempoAtualizarComandas.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
			txtRestauranteTempoAtualizarComandas.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
			txtRestauranteTempoAtualizarComandas.DataType = DataType.FormattedText;
			txtRestauranteTempoAtualizarComandas.Decimals = 2;
			txtRestauranteTempoAtualizarComandas.IsEnterTab = true;
			txtRestauranteTempoAtualizarComandas.IsRequired = false;
			txtRestauranteTempoAtualizarComandas.IsSelctAllOnEnter = true;
			txtRestauranteTempoAtualizarComandas.Location = new System.Drawing.Point(205, 206);
			txtRestauranteTempoAtualizarComandas.Name = "txtRestauranteTempoAtualizarComandas";
			txtRestauranteTempoAtualizarComandas.Size = new System.Drawing.Size(247, 23);
			txtRestauranteTempoAtualizarComandas.TabIndex = 17;
			txtRestauranteTempoAtualizarComandas.TextMaxLength = 0;
			// 
			// lblRestauranteProdutoRefeicao
			// 
			lblRestauranteProdutoRefeicao.AutoSize = true;
			lblRestauranteProdutoRefeicao.Dock = System.Windows.Forms.DockStyle.Right;
			lblRestauranteProdutoRefeicao.Location = new System.Drawing.Point(95, 1);
			lblRestauranteProdutoRefeicao.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			lblRestauranteProdutoRefeicao.Name = "lblRestauranteProdutoRefeicao";
			lblRestauranteProdutoRefeicao.Size = new System.Drawing.Size(104, 27);
			lblRestauranteProdutoRefeicao.TabIndex = 0;
			lblRestauranteProdutoRefeicao.Text = "Produto refeição:";
			lblRestauranteProdutoRefeicao.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtRestauranteProdutoRefeicao
			// 
			txtRestauranteProdutoRefeicao.BorderColor = System.Drawing.Color.Silver;
			txtRestauranteProdutoRefeicao.BorderColorFocused = System.Drawing.Color.Silver;
			txtRestauranteProdutoRefeicao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			txtRestauranteProdutoRefeicao.BorderWidth = 1;
			txtRestauranteProdutoRefeicao.ColorEnabled = System.Drawing.SystemColors.Window;
			txtRestauranteProdutoRefeicao.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
			txtRestauranteProdutoRefeicao.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
			txtRestauranteProdutoRefeicao.DataType = DataType.FormattedText;
			txtRestauranteProdutoRefeicao.Decimals = 2;
			txtRestauranteProdutoRefeicao.IsEnterTab = true;
			txtRestauranteProdutoRefeicao.IsRequired = false;
			txtRestauranteProdutoRefeicao.IsSelctAllOnEnter = true;
			txtRestauranteProdutoRefeicao.Location = new System.Drawing.Point(205, 3);
			txtRestauranteProdutoRefeicao.Name = "txtRestauranteProdutoRefeicao";
			txtRestauranteProdutoRefeicao.Size = new System.Drawing.Size(247, 23);
			txtRestauranteProdutoRefeicao.TabIndex = 10;
			txtRestauranteProdutoRefeicao.TextMaxLength = 0;
			// 
			// lblRestauranteQuantidadeComandasGrid
			// 
			lblRestauranteQuantidadeComandasGrid.AutoSize = true;
			lblRestauranteQuantidadeComandasGrid.Dock = System.Windows.Forms.DockStyle.Right;
			lblRestauranteQuantidadeComandasGrid.Location = new System.Drawing.Point(41, 233);
			lblRestauranteQuantidadeComandasGrid.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			lblRestauranteQuantidadeComandasGrid.Name = "lblRestauranteQuantidadeComandasGrid";
			lblRestauranteQuantidadeComandasGrid.Size = new System.Drawing.Size(158, 27);
			lblRestauranteQuantidadeComandasGrid.TabIndex = 8;
			lblRestauranteQuantidadeComandasGrid.Text = "Qtde de comandas no grid:";
			lblRestauranteQuantidadeComandasGrid.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblRestauranteQuantidadeProdutosGrid
			// 
			lblRestauranteQuantidadeProdutosGrid.AutoSize = true;
			lblRestauranteQuantidadeProdutosGrid.Dock = System.Windows.Forms.DockStyle.Right;
			lblRestauranteQuantidadeProdutosGrid.Location = new System.Drawing.Point(51, 262);
			lblRestauranteQuantidadeProdutosGrid.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			lblRestauranteQuantidadeProdutosGrid.Name = "lblRestauranteQuantidadeProdutosGrid";
			lblRestauranteQuantidadeProdutosGrid.Size = new System.Drawing.Size(148, 27);
			lblRestauranteQuantidadeProdutosGrid.TabIndex = 9;
			lblRestauranteQuantidadeProdutosGrid.Text = "Qtde de produtos no grid:";
			lblRestauranteQuantidadeProdutosGrid.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// chkRestauranteLocalizarComandaEntrarTelaVenda
			// 
			chkRestauranteLocalizarComandaEntrarTelaVenda.AutoSize = true;
			chkRestauranteLocalizarComandaEntrarTelaVenda.Location = new System.Drawing.Point(3, 253);
			chkRestauranteLocalizarComandaEntrarTelaVenda.Name = "chkRestauranteLocalizarComandaEntrarTelaVenda";
			chkRestauranteLocalizarComandaEntrarTelaVenda.Size = new System.Drawing.Size(307, 19);
			chkRestauranteLocalizarComandaEntrarTelaVenda.TabIndex = 10;
			chkRestauranteLocalizarComandaEntrarTelaVenda.Text = "Localizar comanda ao entrar na tela de venda (F2)";
			chkRestauranteLocalizarComandaEntrarTelaVenda.UseVisualStyleBackColor = true;
			// 
			// chkRestauranteImprimirComandaVendaFastFood
			// 
			chkRestauranteImprimirComandaVendaFastFood.AutoSize = true;
			chkRestauranteImprimirComandaVendaFastFood.Location = new System.Drawing.Point(3, 203);
			chkRestauranteImprimirComandaVendaFastFood.Name = "chkRestauranteImprimirComandaVendaFastFood";
			chkRestauranteImprimirComandaVendaFastFood.Size = new System.Drawing.Size(248, 19);
			chkRestauranteImprimirComandaVendaFastFood.TabIndex = 8;
			chkRestauranteImprimirComandaVendaFastFood.Text = "Imprimir comanda na venda (fast-food)";
			chkRestauranteImprimirComandaVendaFastFood.UseVisualStyleBackColor = true;
			// 
			// chkRestauranteNaoMostrarFotoGrupoEProdutoNoGrid
			// 
			chkRestauranteNaoMostrarFotoGrupoEProdutoNoGrid.AutoSize = true;
			chkRestauranteNaoMostrarFotoGrupoEProdutoNoGrid.Location = new System.Drawing.Point(3, 278);
			chkRestauranteNaoMostrarFotoGrupoEProdutoNoGrid.Name = "chkRestauranteNaoMostrarFotoGrupoEProdutoNoGrid";
			chkRestauranteNaoMostrarFotoGrupoEProdutoNoGrid.Size = new System.Drawing.Size(362, 19);
			chkRestauranteNaoMostrarFotoGrupoEProdutoNoGrid.TabIndex = 11;
			chkRestauranteNaoMostrarFotoGrupoEProdutoNoGrid.Text = "Não mostrar foto do grupo e produto no grid do atendimento";
			chkRestauranteNaoMostrarFotoGrupoEProdutoNoGrid.UseVisualStyleBackColor = true;
			// 
			// chkRestauranteEnviarPedidoAutomaticamenteAtendimento
			// 
			chkRestauranteEnviarPedidoAutomaticamenteAtendimento.AutoSize = true;
			chkRestauranteEnviarPedidoAutomaticamenteAtendimento.Location = new System.Drawing.Point(3, 178);
			chkRestauranteEnviarPedidoAutomaticamenteAtendimento.Name = "chkRestauranteEnviarPedidoAutomaticamenteAtendimento";
			chkRestauranteEnviarPedidoAutomaticamenteAtendimento.Size = new System.Drawing.Size(295, 19);
			chkRestauranteEnviarPedidoAutomaticamenteAtendimento.TabIndex = 7;
			chkRestauranteEnviarPedidoAutomaticamenteAtendimento.Text = "Enviar pedido automaticamente no atendimento";
			chkRestauranteEnviarPedidoAutomaticamenteAtendimento.UseVisualStyleBackColor = true;
			// 
			// chkRestauranteNaoInformarQuantidadePedido
			// 
			chkRestauranteNaoInformarQuantidadePedido.AutoSize = true;
			chkRestauranteNaoInformarQuantidadePedido.Location = new System.Drawing.Point(3, 78);
			chkRestauranteNaoInformarQuantidadePedido.Name = "chkRestauranteNaoInformarQuantidadePedido";
			chkRestauranteNaoInformarQuantidadePedido.Size = new System.Drawing.Size(301, 19);
			chkRestauranteNaoInformarQuantidadePedido.TabIndex = 3;
			chkRestauranteNaoInformarQuantidadePedido.Text = "Não informar quantidade ao efetuar pedido (F10)";
			chkRestauranteNaoInformarQuantidadePedido.UseVisualStyleBackColor = true;
			// 
			// chkRestauranteImprimirSenhaComanda
			// 
			chkRestauranteImprimirSenhaComanda.AutoSize = true;
			chkRestauranteImprimirSenhaComanda.Location = new System.Drawing.Point(3, 228);
			chkRestauranteImprimirSenhaComanda.Name = "chkRestauranteImprimirSenhaComanda";
			chkRestauranteImprimirSenhaComanda.Size = new System.Drawing.Size(400, 19);
			chkRestauranteImprimirSenhaComanda.TabIndex = 9;
			chkRestauranteImprimirSenhaComanda.Text = "Imprimir senha de chamada na comanda (somente sitema gestor)";
			chkRestauranteImprimirSenhaComanda.UseVisualStyleBackColor = true;
			// 
			// chkRestauranteNaoMostrarValorTotalNoGridComandas
			// 
			chkRestauranteNaoMostrarValorTotalNoGridComandas.AutoSize = true;
			chkRestauranteNaoMostrarValorTotalNoGridComandas.Location = new System.Drawing.Point(3, 303);
			chkRestauranteNaoMostrarValorTotalNoGridComandas.Name = "chkRestauranteNaoMostrarValorTotalNoGridComandas";
			chkRestauranteNaoMostrarValorTotalNoGridComandas.Size = new System.Drawing.Size(280, 19);
			chkRestauranteNaoMostrarValorTotalNoGridComandas.TabIndex = 12;
			chkRestauranteNaoMostrarValorTotalNoGridComandas.Text = "Não mostrar Valor Total no grid de comandas";
			chkRestauranteNaoMostrarValorTotalNoGridComandas.UseVisualStyleBackColor = true;
			// 
			// chkRestauranteAutoFinaliarAtendimentoExpress
			// 
			chkRestauranteAutoFinaliarAtendimentoExpress.AutoSize = true;
			chkRestauranteAutoFinaliarAtendimentoExpress.Location = new System.Drawing.Point(3, 328);
			chkRestauranteAutoFinaliarAtendimentoExpress.Name = "chkRestauranteAutoFinaliarAtendimentoExpress";
			chkRestauranteAutoFinaliarAtendimentoExpress.Size = new System.Drawing.Size(299, 19);
			chkRestauranteAutoFinaliarAtendimentoExpress.TabIndex = 13;
			chkRestauranteAutoFinaliarAtendimentoExpress.Text = "Finalizar automaticamente Atendimento Express";
			chkRestauranteAutoFinaliarAtendimentoExpress.UseVisualStyleBackColor = true;

			// 
			// tabNFCe
			// 
			tabNFCe.Controls.Add(pnlNFCe);
			tabNFCe.Location = new System.Drawing.Point(4, 38);
			tabNFCe.Margin = new System.Windows.Forms.Padding(0);
			tabNFCe.Name = "tabNFCe";
			tabNFCe.Padding = new System.Windows.Forms.Padding(10);
			tabNFCe.Size = new System.Drawing.Size(925, 621);
			tabNFCe.TabIndex = 9;
			tabNFCe.Text = "NFC-e/NF-e";
			tabNFCe.UseVisualStyleBackColor = true;
			// 
			// pnlNFCe
			// 
			pnlNFCe.ColumnCount = 2;
			pnlNFCe.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			pnlNFCe.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			pnlNFCe.Controls.Add(chkNfeHabilita, 1, 13);
			pnlNFCe.Controls.Add(label11, 0, 5);
			pnlNFCe.Controls.Add(flowLayoutPanel5, 1, 14);
			pnlNFCe.Controls.Add(label36, 0, 3);
			pnlNFCe.Controls.Add(label31, 0, 2);
			pnlNFCe.Controls.Add(label29, 0, 1);
			pnlNFCe.Controls.Add(txtNfceSerie, 1, 0);
			pnlNFCe.Controls.Add(label26, 0, 0);
			pnlNFCe.Controls.Add(pnlNfceCertificado, 1, 2);
			pnlNFCe.Controls.Add(pnlNfceObterUltimoNumero, 1, 1);
			pnlNFCe.Controls.Add(pnlNfceCertificadoPin, 1, 3);
			pnlNFCe.Controls.Add(chkNfceSolicitarImpressaoDanfe, 1, 6);
			pnlNFCe.Controls.Add(chkNfceImprimirDetalheUmaLinhaDanfe, 1, 7);
			pnlNFCe.Controls.Add(chkNfceImprimirDetalheUmaLinhaConcatenadaDanfe, 1, 8);
			pnlNFCe.Controls.Add(chkNfcePermiteEmitirForaUf, 1, 9);
			pnlNFCe.Controls.Add(label25, 0, 4);
			pnlNFCe.Controls.Add(chkNfceRequerResponsavelTecnico, 1, 16);
			pnlNFCe.Controls.Add(flowLayoutPanel8, 1, 4);
			pnlNFCe.Controls.Add(chkNfcePermiteEmitirCnpj, 1, 10);
			pnlNFCe.Controls.Add(chkNfePermiteEmitirForaUf, 1, 15);
			pnlNFCe.Controls.Add(chkNfceGravarLogRequisicaoReposta, 1, 17);
			pnlNFCe.Controls.Add(chkNfceCadastrarAtualizarClienteIdentificacao, 1, 11);
			pnlNFCe.Controls.Add(chkNfceValidarXml, 1, 19);
			pnlNFCe.Controls.Add(flowLayoutPanel1, 1, 21);
			pnlNFCe.Controls.Add(chkNfceMostrarMotivoRejeicaoSefaz, 1, 20);
			pnlNFCe.Controls.Add(pnlNfceImpressora, 1, 5);
			pnlNFCe.Controls.Add(chkNfceGerarOperacaoEntregaDomicilio, 1, 12);
			pnlNFCe.Dock = System.Windows.Forms.DockStyle.Fill;
			pnlNFCe.Location = new System.Drawing.Point(10, 10);
			pnlNFCe.Margin = new System.Windows.Forms.Padding(0);
			pnlNFCe.Name = "pnlNFCe";
			pnlNFCe.RowCount = 23;
			pnlNFCe.RowStyles.Add(new System.Windows.Forms.RowStyle());
			pnlNFCe.RowStyles.Add(new System.Windows.Forms.RowStyle());
			pnlNFCe.RowStyles.Add(new System.Windows.Forms.RowStyle());
			pnlNFCe.RowStyles.Add(new System.Windows.Forms.RowStyle());
			pnlNFCe.RowStyles.Add(new System.Windows.Forms.RowStyle());
			pnlNFCe.RowStyles.Add(new System.Windows.Forms.RowStyle());
			pnlNFCe.RowStyles.Add(new System.Windows.Forms.RowStyle());
			pnlNFCe.RowStyles.Add(new System.Windows.Forms.RowStyle());
			pnlNFCe.RowStyles.Add(new System.Windows.Forms.RowStyle());
			pnlNFCe.RowStyles.Add(new System.Windows.Forms.RowStyle());
			pnlNFCe.RowStyles.Add(new System.Windows.Forms.RowStyle());
			pnlNFCe.RowStyles.Add(new System.Windows.Forms.RowStyle());
			pnlNFCe.RowStyles.Add(new System.Windows.Forms.RowStyle());
			pnlNFCe.RowStyles.Add(new System.Windows.Forms.RowStyle());
			pnlNFCe.RowStyles.Add(new System.Windows.Forms.RowStyle());
			pnlNFCe.RowStyles.Add(new System.Windows.Forms.RowStyle());
			pnlNFCe.RowStyles.Add(new System.Windows.Forms.RowStyle());
			pnlNFCe.RowStyles.Add(new System.Windows.Forms.RowStyle());
			pnlNFCe.RowStyles.Add(new System.Windows.Forms.RowStyle());
			pnlNFCe.RowStyles.Add(new System.Windows.Forms.RowStyle());
			pnlNFCe.RowStyles.Add(new System.Windows.Forms.RowStyle());
			pnlNFCe.RowStyles.Add(new System.Windows.Forms.RowStyle());
			pnlNFCe.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			pnlNFCe.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			pnlNFCe.Size = new System.Drawing.Size(905, 601);
			pnlNFCe.TabIndex = 0;
			// 
			// chkNfeHabilita
			// 
			chkNfeHabilita.AutoSize = true;
			chkNfeHabilita.Location = new System.Drawing.Point(188, 359);
			chkNfeHabilita.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
			chkNfeHabilita.Name = "chkNfeHabilita";
			chkNfeHabilita.Size = new System.Drawing.Size(172, 19);
			chkNfeHabilita.TabIndex = 21;
			chkNfeHabilita.Text = "Habilitar emissão de NF-e";
			chkNfeHabilita.UseVisualStyleBackColor = true;
			chkNfeHabilita.CheckedChanged += ChkNfeHabilita_CheckedChanged;
			// 
			// label11
			// 
			label11.AutoSize = true;
			label11.Dock = System.Windows.Forms.DockStyle.Fill;
			label11.Location = new System.Drawing.Point(3, 146);
			label11.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			label11.Name = "label11";
			label11.Size = new System.Drawing.Size(179, 27);
			label11.TabIndex = 6;
			label11.Text = "Impressora:";
			label11.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// flowLayoutPanel5
			// 
			flowLayoutPanel5.AutoSize = true;
			flowLayoutPanel5.Controls.Add(label10);
			flowLayoutPanel5.Controls.Add(cmbNfeImpressora);
			flowLayoutPanel5.Location = new System.Drawing.Point(208, 381);
			flowLayoutPanel5.Margin = new System.Windows.Forms.Padding(23, 0, 0, 0);
			flowLayoutPanel5.Name = "flowLayoutPanel5";
			flowLayoutPanel5.Size = new System.Drawing.Size(413, 29);
			flowLayoutPanel5.TabIndex = 22;
			// 
			// label10
			// 
			label10.AutoSize = true;
			label10.Dock = System.Windows.Forms.DockStyle.Left;
			label10.Location = new System.Drawing.Point(3, 1);
			label10.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			label10.Name = "label10";
			label10.Size = new System.Drawing.Size(75, 27);
			label10.TabIndex = 24;
			label10.Text = "Impressora:";
			label10.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cmbNfeImpressora
			// 
			cmbNfeImpressora.FormattingEnabled = true;
			cmbNfeImpressora.Location = new System.Drawing.Point(84, 3);
			cmbNfeImpressora.Name = "cmbNfeImpressora";
			cmbNfeImpressora.Size = new System.Drawing.Size(326, 23);
			cmbNfeImpressora.TabIndex = 26;
			// 
			// label36
			// 
			label36.AutoSize = true;
			label36.Dock = System.Windows.Forms.DockStyle.Fill;
			label36.Location = new System.Drawing.Point(3, 88);
			label36.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			label36.Name = "label36";
			label36.Size = new System.Drawing.Size(179, 27);
			label36.TabIndex = 4;
			label36.Text = "Senha do certificado:";
			label36.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label31
			// 
			label31.AutoSize = true;
			label31.Dock = System.Windows.Forms.DockStyle.Fill;
			label31.Location = new System.Drawing.Point(3, 59);
			label31.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			label31.Name = "label31";
			label31.Size = new System.Drawing.Size(179, 27);
			label31.TabIndex = 3;
			label31.Text = "Certificado digital:";
			label31.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label29
			// 
			label29.AutoSize = true;
			label29.Dock = System.Windows.Forms.DockStyle.Fill;
			label29.Location = new System.Drawing.Point(3, 30);
			label29.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			label29.Name = "label29";
			label29.Size = new System.Drawing.Size(179, 27);
			label29.TabIndex = 2;
			label29.Text = "Último número:";
			label29.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtNfceSerie
			// 
			txtNfceSerie.BorderColor = System.Drawing.Color.Silver;
			txtNfceSerie.BorderColorFocused = System.Drawing.Color.Silver;
			txtNfceSerie.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			txtNfceSerie.BorderWidth = 1;
			txtNfceSerie.ColorEnabled = System.Drawing.SystemColors.Window;
			txtNfceSerie.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
			txtNfceSerie.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
			txtNfceSerie.DataType = DataType.FormattedText;
			txtNfceSerie.Decimals = 2;
			txtNfceSerie.IsEnterTab = true;
			txtNfceSerie.IsRequired = false;
			txtNfceSerie.IsSelctAllOnEnter = true;
			txtNfceSerie.Location = new System.Drawing.Point(188, 3);
			txtNfceSerie.Name = "txtNfceSerie";
			txtNfceSerie.Size = new System.Drawing.Size(145, 23);
			txtNfceSerie.TabIndex = 8;
			txtNfceSerie.TextMaxLength = 0;
			// 
			// label26
			// 
			label26.AutoSize = true;
			label26.Dock = System.Windows.Forms.DockStyle.Fill;
			label26.Location = new System.Drawing.Point(3, 1);
			label26.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			label26.Name = "label26";
			label26.Size = new System.Drawing.Size(179, 27);
			label26.TabIndex = 1;
			label26.Text = "Série:";
			label26.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// pnlNfceCertificado
			// 
			pnlNfceCertificado.AutoSize = true;
			pnlNfceCertificado.ColumnCount = 4;
			pnlNfceCertificado.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			pnlNfceCertificado.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			pnlNfceCertificado.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			pnlNfceCertificado.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			pnlNfceCertificado.Controls.Add(txtNfceCertificado, 0, 0);
			pnlNfceCertificado.Controls.Add(btnNfceObterCertificadoSerialNumer, 1, 0);
			pnlNfceCertificado.Controls.Add(btnNfceObterCertificadoArquivo, 2, 0);
			pnlNfceCertificado.Controls.Add(btnNfceValidarCertificado, 3, 0);
			pnlNfceCertificado.Dock = System.Windows.Forms.DockStyle.Fill;
			pnlNfceCertificado.Location = new System.Drawing.Point(185, 58);
			pnlNfceCertificado.Margin = new System.Windows.Forms.Padding(0);
			pnlNfceCertificado.Name = "pnlNfceCertificado";
			pnlNfceCertificado.RowCount = 1;
			pnlNfceCertificado.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			pnlNfceCertificado.Size = new System.Drawing.Size(720, 29);
			pnlNfceCertificado.TabIndex = 10;
			// 
			// txtNfceCertificado
			// 
			txtNfceCertificado.BorderColor = System.Drawing.Color.Silver;
			txtNfceCertificado.BorderColorFocused = System.Drawing.Color.Silver;
			txtNfceCertificado.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			txtNfceCertificado.BorderWidth = 1;
			txtNfceCertificado.ColorEnabled = System.Drawing.SystemColors.Window;
			txtNfceCertificado.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
			txtNfceCertificado.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
			txtNfceCertificado.DataType = DataType.String;
			txtNfceCertificado.Decimals = 2;
			txtNfceCertificado.IsEnterTab = true;
			txtNfceCertificado.IsRequired = false;
			txtNfceCertificado.IsSelctAllOnEnter = true;
			txtNfceCertificado.Location = new System.Drawing.Point(3, 3);
			txtNfceCertificado.Name = "txtNfceCertificado";
			txtNfceCertificado.Size = new System.Drawing.Size(281, 23);
			txtNfceCertificado.TabIndex = 0;
			txtNfceCertificado.TextMaxLength = 0;
			// 
			// btnNfceObterCertificadoSerialNumer
			// 
			btnNfceObterCertificadoSerialNumer.BackColor = System.Drawing.Color.White;
			btnNfceObterCertificadoSerialNumer.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
			btnNfceObterCertificadoSerialNumer.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
			btnNfceObterCertificadoSerialNumer.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
			btnNfceObterCertificadoSerialNumer.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(250, 175, 175);
			btnNfceObterCertificadoSerialNumer.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			btnNfceObterCertificadoSerialNumer.ForeColor = System.Drawing.Color.Black;
			btnNfceObterCertificadoSerialNumer.Location = new System.Drawing.Point(290, 3);
			btnNfceObterCertificadoSerialNumer.Name = "btnNfceObterCertificadoSerialNumer";
			btnNfceObterCertificadoSerialNumer.Size = new System.Drawing.Size(37, 23);
			btnNfceObterCertificadoSerialNumer.TabIndex = 1;
			btnNfceObterCertificadoSerialNumer.UseVisualStyleBackColor = false;
			btnNfceObterCertificadoSerialNumer.Click += BtnNfceObterCertificadoSerialNumer_Click;
			// 
			// btnNfceObterCertificadoArquivo
			// 
			btnNfceObterCertificadoArquivo.BackColor = System.Drawing.Color.White;
			btnNfceObterCertificadoArquivo.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
			btnNfceObterCertificadoArquivo.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
			btnNfceObterCertificadoArquivo.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
			btnNfceObterCertificadoArquivo.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(250, 175, 175);
			btnNfceObterCertificadoArquivo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			btnNfceObterCertificadoArquivo.ForeColor = System.Drawing.Color.Black;
			btnNfceObterCertificadoArquivo.Location = new System.Drawing.Point(333, 3);
			btnNfceObterCertificadoArquivo.Name = "btnNfceObterCertificadoArquivo";
			btnNfceObterCertificadoArquivo.Size = new System.Drawing.Size(37, 23);
			btnNfceObterCertificadoArquivo.TabIndex = 25;
			btnNfceObterCertificadoArquivo.UseVisualStyleBackColor = false;
			btnNfceObterCertificadoArquivo.Click += BtnNfceObterCertificadoArquivo_Click;
			// 
			// btnNfceValidarCertificado
			// 
			btnNfceValidarCertificado.BackColor = System.Drawing.Color.White;
			btnNfceValidarCertificado.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
			btnNfceValidarCertificado.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
			btnNfceValidarCertificado.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
			btnNfceValidarCertificado.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(250, 175, 175);
			btnNfceValidarCertificado.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			btnNfceValidarCertificado.ForeColor = System.Drawing.Color.Black;
			btnNfceValidarCertificado.Location = new System.Drawing.Point(376, 3);
			btnNfceValidarCertificado.Name = "btnNfceValidarCertificado";
			btnNfceValidarCertificado.Size = new System.Drawing.Size(37, 23);
			btnNfceValidarCertificado.TabIndex = 26;
			btnNfceValidarCertificado.UseVisualStyleBackColor = false;
			btnNfceValidarCertificado.Click += BtnNfceValidarCertificado_Click;
			// 
			// pnlNfceObterUltimoNumero
			// 
			pnlNfceObterUltimoNumero.AutoSize = true;
			pnlNfceObterUltimoNumero.ColumnCount = 3;
			pnlNfceObterUltimoNumero.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			pnlNfceObterUltimoNumero.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			pnlNfceObterUltimoNumero.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			pnlNfceObterUltimoNumero.Controls.Add(btnNfceObterUltimoNumero, 1, 0);
			pnlNfceObterUltimoNumero.Controls.Add(txtNfceUltimoNumero, 0, 0);
			pnlNfceObterUltimoNumero.Controls.Add(lblNfceUltimoNumeroInfo, 2, 0);
			pnlNfceObterUltimoNumero.Dock = System.Windows.Forms.DockStyle.Fill;
			pnlNfceObterUltimoNumero.Location = new System.Drawing.Point(185, 29);
			pnlNfceObterUltimoNumero.Margin = new System.Windows.Forms.Padding(0);
			pnlNfceObterUltimoNumero.Name = "pnlNfceObterUltimoNumero";
			pnlNfceObterUltimoNumero.RowCount = 1;
			pnlNfceObterUltimoNumero.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			pnlNfceObterUltimoNumero.Size = new System.Drawing.Size(720, 29);
			pnlNfceObterUltimoNumero.TabIndex = 9;
			// 
			// btnNfceObterUltimoNumero
			// 
			btnNfceObterUltimoNumero.BackColor = System.Drawing.Color.White;
			btnNfceObterUltimoNumero.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
			btnNfceObterUltimoNumero.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
			btnNfceObterUltimoNumero.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
			btnNfceObterUltimoNumero.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(250, 175, 175);
			btnNfceObterUltimoNumero.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			btnNfceObterUltimoNumero.ForeColor = System.Drawing.Color.Black;
			btnNfceObterUltimoNumero.Location = new System.Drawing.Point(290, 3);
			btnNfceObterUltimoNumero.Name = "btnNfceObterUltimoNumero";
			btnNfceObterUltimoNumero.Size = new System.Drawing.Size(37, 23);
			btnNfceObterUltimoNumero.TabIndex = 1;
			btnNfceObterUltimoNumero.UseVisualStyleBackColor = false;
			btnNfceObterUltimoNumero.Click += BtnNfceObterUltimoNumero_Click;
			// 
			// txtNfceUltimoNumero
			// 
			txtNfceUltimoNumero.BorderColor = System.Drawing.Color.Silver;
			txtNfceUltimoNumero.BorderColorFocused = System.Drawing.Color.Silver;
			txtNfceUltimoNumero.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			txtNfceUltimoNumero.BorderWidth = 1;
			txtNfceUltimoNumero.ColorEnabled = System.Drawing.SystemColors.Window;
			txtNfceUltimoNumero.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
			txtNfceUltimoNumero.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
			txtNfceUltimoNumero.DataType = DataType.FormattedText;
			txtNfceUltimoNumero.Decimals = 2;
			txtNfceUltimoNumero.IsEnterTab = true;
			txtNfceUltimoNumero.IsRequired = false;
			txtNfceUltimoNumero.IsSelctAllOnEnter = true;
			txtNfceUltimoNumero.Location = new System.Drawing.Point(3, 3);
			txtNfceUltimoNumero.Name = "txtNfceUltimoNumero";
			txtNfceUltimoNumero.Size = new System.Drawing.Size(281, 23);
			txtNfceUltimoNumero.TabIndex = 0;
			txtNfceUltimoNumero.TextMaxLength = 0;
			// 
			// lblNfceUltimoNumeroInfo
			// 
			lblNfceUltimoNumeroInfo.AutoSize = true;
			lblNfceUltimoNumeroInfo.Dock = System.Windows.Forms.DockStyle.Left;
			lblNfceUltimoNumeroInfo.Location = new System.Drawing.Point(333, 3);
			lblNfceUltimoNumeroInfo.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			lblNfceUltimoNumeroInfo.Name = "lblNfceUltimoNumeroInfo";
			lblNfceUltimoNumeroInfo.Size = new System.Drawing.Size(233, 25);
			lblNfceUltimoNumeroInfo.TabIndex = 2;
			lblNfceUltimoNumeroInfo.Text = "*Após primeira NFC-e, se torna obsoleto";
			// 
			// pnlNfceCertificadoPin
			// 
			pnlNfceCertificadoPin.ColumnCount = 2;
			pnlNfceCertificadoPin.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			pnlNfceCertificadoPin.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			pnlNfceCertificadoPin.Controls.Add(btnNfceObterPin, 1, 0);
			pnlNfceCertificadoPin.Controls.Add(txtNfceCertificadoPin, 0, 0);
			pnlNfceCertificadoPin.Dock = System.Windows.Forms.DockStyle.Fill;
			pnlNfceCertificadoPin.Location = new System.Drawing.Point(185, 87);
			pnlNfceCertificadoPin.Margin = new System.Windows.Forms.Padding(0);
			pnlNfceCertificadoPin.Name = "pnlNfceCertificadoPin";
			pnlNfceCertificadoPin.RowCount = 1;
			pnlNfceCertificadoPin.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			pnlNfceCertificadoPin.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			pnlNfceCertificadoPin.Size = new System.Drawing.Size(720, 29);
			pnlNfceCertificadoPin.TabIndex = 11;
			// 
			// btnNfceObterPin
			// 
			btnNfceObterPin.BackColor = System.Drawing.Color.White;
			btnNfceObterPin.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
			btnNfceObterPin.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
			btnNfceObterPin.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
			btnNfceObterPin.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(250, 175, 175);
			btnNfceObterPin.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			btnNfceObterPin.ForeColor = System.Drawing.Color.Black;
			btnNfceObterPin.Location = new System.Drawing.Point(290, 3);
			btnNfceObterPin.Name = "btnNfceObterPin";
			btnNfceObterPin.Size = new System.Drawing.Size(37, 23);
			btnNfceObterPin.TabIndex = 17;
			btnNfceObterPin.UseVisualStyleBackColor = false;
			btnNfceObterPin.Click += BtnNfceObterUltimoNumero_Click;
			// 
			// txtNfceCertificadoPin
			// 
			txtNfceCertificadoPin.BorderColor = System.Drawing.Color.Silver;
			txtNfceCertificadoPin.BorderColorFocused = System.Drawing.Color.Silver;
			txtNfceCertificadoPin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			txtNfceCertificadoPin.BorderWidth = 1;
			txtNfceCertificadoPin.ColorEnabled = System.Drawing.SystemColors.Window;
			txtNfceCertificadoPin.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
			txtNfceCertificadoPin.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
			txtNfceCertificadoPin.DataType = DataType.String;
			txtNfceCertificadoPin.Decimals = 2;
			txtNfceCertificadoPin.IsEnterTab = true;
			txtNfceCertificadoPin.IsRequired = false;
			txtNfceCertificadoPin.IsSelctAllOnEnter = true;
			txtNfceCertificadoPin.Location = new System.Drawing.Point(3, 3);
			txtNfceCertificadoPin.Name = "txtNfceCertificadoPin";
			txtNfceCertificadoPin.PasswordChar = '*';
			txtNfceCertificadoPin.Size = new System.Drawing.Size(281, 23);
			txtNfceCertificadoPin.TabIndex = 16;
			txtNfceCertificadoPin.TextMaxLength = 0;
			// 
			// chkNfceSolicitarImpressaoDanfe
			// 
			chkNfceSolicitarImpressaoDanfe.AutoSize = true;
			chkNfceSolicitarImpressaoDanfe.Location = new System.Drawing.Point(188, 177);
			chkNfceSolicitarImpressaoDanfe.Name = "chkNfceSolicitarImpressaoDanfe";
			chkNfceSolicitarImpressaoDanfe.Size = new System.Drawing.Size(204, 19);
			chkNfceSolicitarImpressaoDanfe.TabIndex = 14;
			chkNfceSolicitarImpressaoDanfe.Text = "Confirmar impressão do DANFE";
			chkNfceSolicitarImpressaoDanfe.UseVisualStyleBackColor = true;
			// 
			// chkNfceImprimirDetalheUmaLinhaDanfe
			// 
			chkNfceImprimirDetalheUmaLinhaDanfe.AutoSize = true;
			chkNfceImprimirDetalheUmaLinhaDanfe.Location = new System.Drawing.Point(188, 202);
			chkNfceImprimirDetalheUmaLinhaDanfe.Name = "chkNfceImprimirDetalheUmaLinhaDanfe";
			chkNfceImprimirDetalheUmaLinhaDanfe.Size = new System.Drawing.Size(257, 19);
			chkNfceImprimirDetalheUmaLinhaDanfe.TabIndex = 15;
			chkNfceImprimirDetalheUmaLinhaDanfe.Text = "Imprimir detalhe em uma linha no DANFE";
			chkNfceImprimirDetalheUmaLinhaDanfe.UseVisualStyleBackColor = true;
			chkNfceImprimirDetalheUmaLinhaDanfe.CheckedChanged += ChkNfceImprimirDetalheUmaLinhaDanfe_CheckedChanged;
			chkNfceImprimirDetalheUmaLinhaDanfe.EnabledChanged += ChkNfceImprimirDetalheUmaLinhaDanfe_EnabledChanged;
			// 
			// chkNfceImprimirDetalheUmaLinhaConcatenadaDanfe
			// 
			chkNfceImprimirDetalheUmaLinhaConcatenadaDanfe.AutoSize = true;
			chkNfceImprimirDetalheUmaLinhaConcatenadaDanfe.Location = new System.Drawing.Point(188, 227);
			chkNfceImprimirDetalheUmaLinhaConcatenadaDanfe.Name = "chkNfceImprimirDetalheUmaLinhaConcatenadaDanfe";
			chkNfceImprimirDetalheUmaLinhaConcatenadaDanfe.Size = new System.Drawing.Size(334, 19);
			chkNfceImprimirDetalheUmaLinhaConcatenadaDanfe.TabIndex = 16;
			chkNfceImprimirDetalheUmaLinhaConcatenadaDanfe.Text = "Imprimir detalhe em uma linha concatenada no DANFE";
			chkNfceImprimirDetalheUmaLinhaConcatenadaDanfe.UseVisualStyleBackColor = true;
			// 
			// chkNfcePermiteEmitirForaUf
			// 
			chkNfcePermiteEmitirForaUf.AutoSize = true;
			chkNfcePermiteEmitirForaUf.Location = new System.Drawing.Point(188, 252);
			chkNfcePermiteEmitirForaUf.Name = "chkNfcePermiteEmitirForaUf";
			chkNfcePermiteEmitirForaUf.Size = new System.Drawing.Size(266, 19);
			chkNfcePermiteEmitirForaUf.TabIndex = 17;
			chkNfcePermiteEmitirForaUf.Text = "Permitir emissão de NFC-e para fora da UF";
			chkNfcePermiteEmitirForaUf.UseVisualStyleBackColor = true;
			// 
			// label25
			// 
			label25.AutoSize = true;
			label25.Dock = System.Windows.Forms.DockStyle.Fill;
			label25.Location = new System.Drawing.Point(3, 117);
			label25.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			label25.Name = "label25";
			label25.Size = new System.Drawing.Size(179, 27);
			label25.TabIndex = 5;
			label25.Text = "Limite máx. sem identificação:";
			label25.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// chkNfceRequerResponsavelTecnico
			// 
			chkNfceRequerResponsavelTecnico.AutoSize = true;
			chkNfceRequerResponsavelTecnico.Location = new System.Drawing.Point(188, 445);
			chkNfceRequerResponsavelTecnico.Name = "chkNfceRequerResponsavelTecnico";
			chkNfceRequerResponsavelTecnico.Size = new System.Drawing.Size(183, 19);
			chkNfceRequerResponsavelTecnico.TabIndex = 24;
			chkNfceRequerResponsavelTecnico.Text = "Requer responsável técnico";
			chkNfceRequerResponsavelTecnico.UseVisualStyleBackColor = true;
			// 
			// flowLayoutPanel8
			// 
			flowLayoutPanel8.AutoSize = true;
			flowLayoutPanel8.Controls.Add(txtNfceLimiteMaxSemIdentificacao);
			flowLayoutPanel8.Controls.Add(chkNfceSolicitatIdentificacaoConsumidorNoLimiteMax);
			flowLayoutPanel8.Location = new System.Drawing.Point(185, 116);
			flowLayoutPanel8.Margin = new System.Windows.Forms.Padding(0);
			flowLayoutPanel8.Name = "flowLayoutPanel8";
			flowLayoutPanel8.Size = new System.Drawing.Size(511, 29);
			flowLayoutPanel8.TabIndex = 12;
			// 
			// txtNfceLimiteMaxSemIdentificacao
			// 
			txtNfceLimiteMaxSemIdentificacao.BorderColor = System.Drawing.Color.Silver;
			txtNfceLimiteMaxSemIdentificacao.BorderColorFocused = System.Drawing.Color.Silver;
			txtNfceLimiteMaxSemIdentificacao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			txtNfceLimiteMaxSemIdentificacao.BorderWidth = 1;
			txtNfceLimiteMaxSemIdentificacao.ColorEnabled = System.Drawing.SystemColors.Window;
			txtNfceLimiteMaxSemIdentificacao.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
			txtNfceLimiteMaxSemIdentificacao.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
			txtNfceLimiteMaxSemIdentificacao.DataType = DataType.Float;
			txtNfceLimiteMaxSemIdentificacao.Decimals = 2;
			txtNfceLimiteMaxSemIdentificacao.IsEnterTab = true;
			txtNfceLimiteMaxSemIdentificacao.IsRequired = false;
			txtNfceLimiteMaxSemIdentificacao.IsSelctAllOnEnter = true;
			txtNfceLimiteMaxSemIdentificacao.Location = new System.Drawing.Point(3, 3);
			txtNfceLimiteMaxSemIdentificacao.Name = "txtNfceLimiteMaxSemIdentificacao";
			txtNfceLimiteMaxSemIdentificacao.Size = new System.Drawing.Size(145, 23);
			txtNfceLimiteMaxSemIdentificacao.TabIndex = 0;
			txtNfceLimiteMaxSemIdentificacao.TextMaxLength = 0;
			// 
			// chkNfceSolicitatIdentificacaoConsumidorNoLimiteMax
			// 
			chkNfceSolicitatIdentificacaoConsumidorNoLimiteMax.AutoSize = true;
			chkNfceSolicitatIdentificacaoConsumidorNoLimiteMax.Dock = System.Windows.Forms.DockStyle.Right;
			chkNfceSolicitatIdentificacaoConsumidorNoLimiteMax.Location = new System.Drawing.Point(154, 3);
			chkNfceSolicitatIdentificacaoConsumidorNoLimiteMax.Name = "chkNfceSolicitatIdentificacaoConsumidorNoLimiteMax";
			chkNfceSolicitatIdentificacaoConsumidorNoLimiteMax.Size = new System.Drawing.Size(354, 23);
			chkNfceSolicitatIdentificacaoConsumidorNoLimiteMax.TabIndex = 1;
			chkNfceSolicitatIdentificacaoConsumidorNoLimiteMax.Text = "Solicitar identificação do consumidor ao atingir limite máx.";
			chkNfceSolicitatIdentificacaoConsumidorNoLimiteMax.UseVisualStyleBackColor = true;
			// 
			// chkNfcePermiteEmitirCnpj
			// 
			chkNfcePermiteEmitirCnpj.AutoSize = true;
			chkNfcePermiteEmitirCnpj.Location = new System.Drawing.Point(188, 277);
			chkNfcePermiteEmitirCnpj.Name = "chkNfcePermiteEmitirCnpj";
			chkNfcePermiteEmitirCnpj.Size = new System.Drawing.Size(239, 19);
			chkNfcePermiteEmitirCnpj.TabIndex = 18;
			chkNfcePermiteEmitirCnpj.Text = "Permitir emissão de NFC-e para CNPJ";
			chkNfcePermiteEmitirCnpj.UseVisualStyleBackColor = true;
			// 
			// chkNfePermiteEmitirForaUf
			// 
			chkNfePermiteEmitirForaUf.AutoSize = true;
			chkNfePermiteEmitirForaUf.Location = new System.Drawing.Point(208, 413);
			chkNfePermiteEmitirForaUf.Margin = new System.Windows.Forms.Padding(23, 3, 3, 10);
			chkNfePermiteEmitirForaUf.Name = "chkNfePermiteEmitirForaUf";
			chkNfePermiteEmitirForaUf.Size = new System.Drawing.Size(258, 19);
			chkNfePermiteEmitirForaUf.TabIndex = 23;
			chkNfePermiteEmitirForaUf.Text = "Permite emissão de NF-e para fora da UF";
			chkNfePermiteEmitirForaUf.UseVisualStyleBackColor = true;
			// 
			// chkNfceGravarLogRequisicaoReposta
			// 
			chkNfceGravarLogRequisicaoReposta.AutoSize = true;
			chkNfceGravarLogRequisicaoReposta.Location = new System.Drawing.Point(188, 470);
			chkNfceGravarLogRequisicaoReposta.Name = "chkNfceGravarLogRequisicaoReposta";
			chkNfceGravarLogRequisicaoReposta.Size = new System.Drawing.Size(329, 19);
			chkNfceGravarLogRequisicaoReposta.TabIndex = 25;
			chkNfceGravarLogRequisicaoReposta.Text = "Gravar log de requisições e respostas (Serviço Sefaz)";
			chkNfceGravarLogRequisicaoReposta.UseVisualStyleBackColor = true;
			// 
			// chkNfceCadastrarAtualizarClienteIdentificacao
			// 
			chkNfceCadastrarAtualizarClienteIdentificacao.AutoSize = true;
			chkNfceCadastrarAtualizarClienteIdentificacao.Location = new System.Drawing.Point(188, 302);
			chkNfceCadastrarAtualizarClienteIdentificacao.Name = "chkNfceCadastrarAtualizarClienteIdentificacao";
			chkNfceCadastrarAtualizarClienteIdentificacao.Size = new System.Drawing.Size(382, 19);
			chkNfceCadastrarAtualizarClienteIdentificacao.TabIndex = 19;
			chkNfceCadastrarAtualizarClienteIdentificacao.Text = "Cadastrar e/ou atualizar cliente na identificação da NF-e/NFC-e";
			chkNfceCadastrarAtualizarClienteIdentificacao.UseVisualStyleBackColor = true;
			// 
			// chkNfceValidarXml
			// 
			chkNfceValidarXml.AutoSize = true;
			chkNfceValidarXml.Location = new System.Drawing.Point(188, 495);
			chkNfceValidarXml.Name = "chkNfceValidarXml";
			chkNfceValidarXml.Size = new System.Drawing.Size(94, 19);
			chkNfceValidarXml.TabIndex = 26;
			chkNfceValidarXml.Text = "Validar XML";
			chkNfceValidarXml.UseVisualStyleBackColor = true;
			// 
			// flowLayoutPanel1
			// 
			flowLayoutPanel1.AutoSize = true;
			flowLayoutPanel1.Controls.Add(chkNfceChecarPendencias);
			flowLayoutPanel1.Controls.Add(lblNfceQtdeDiasBloqueioAntesEncerrarMes);
			flowLayoutPanel1.Controls.Add(txtNfceQtdeDiasBloqueioAntesEncerrarMes);
			flowLayoutPanel1.Location = new System.Drawing.Point(185, 542);
			flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
			flowLayoutPanel1.Name = "flowLayoutPanel1";
			flowLayoutPanel1.Size = new System.Drawing.Size(573, 29);
			flowLayoutPanel1.TabIndex = 28;
			// 
			// chkNfceChecarPendencias
			// 
			chkNfceChecarPendencias.AutoSize = true;
			chkNfceChecarPendencias.Dock = System.Windows.Forms.DockStyle.Left;
			chkNfceChecarPendencias.Location = new System.Drawing.Point(3, 3);
			chkNfceChecarPendencias.Name = "chkNfceChecarPendencias";
			chkNfceChecarPendencias.Size = new System.Drawing.Size(174, 23);
			chkNfceChecarPendencias.TabIndex = 0;
			chkNfceChecarPendencias.Text = "Checar NFCe-s pendentes";
			chkNfceChecarPendencias.UseVisualStyleBackColor = true;
			chkNfceChecarPendencias.CheckedChanged += ChkNfceChecarPendencias_CheckedChanged;
			// 
			// lblNfceQtdeDiasBloqueioAntesEncerrarMes
			// 
			lblNfceQtdeDiasBloqueioAntesEncerrarMes.AutoSize = true;
			lblNfceQtdeDiasBloqueioAntesEncerrarMes.Dock = System.Windows.Forms.DockStyle.Left;
			lblNfceQtdeDiasBloqueioAntesEncerrarMes.Location = new System.Drawing.Point(183, 1);
			lblNfceQtdeDiasBloqueioAntesEncerrarMes.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			lblNfceQtdeDiasBloqueioAntesEncerrarMes.Name = "lblNfceQtdeDiasBloqueioAntesEncerrarMes";
			lblNfceQtdeDiasBloqueioAntesEncerrarMes.Size = new System.Drawing.Size(256, 27);
			lblNfceQtdeDiasBloqueioAntesEncerrarMes.TabIndex = 1;
			lblNfceQtdeDiasBloqueioAntesEncerrarMes.Text = "Qtde dias para bloqueio antes encerrar mês:";
			lblNfceQtdeDiasBloqueioAntesEncerrarMes.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtNfceQtdeDiasBloqueioAntesEncerrarMes
			// 
			txtNfceQtdeDiasBloqueioAntesEncerrarMes.BorderColor = System.Drawing.Color.Silver;
			txtNfceQtdeDiasBloqueioAntesEncerrarMes.BorderColorFocused = System.Drawing.Color.Silver;
			txtNfceQtdeDiasBloqueioAntesEncerrarMes.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			txtNfceQtdeDiasBloqueioAntesEncerrarMes.BorderWidth = 1;
			txtNfceQtdeDiasBloqueioAntesEncerrarMes.ColorEnabled = System.Drawing.SystemColors.Window;
			txtNfceQtdeDiasBloqueioAntesEncerrarMes.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
			txtNfceQtdeDiasBloqueioAntesEncerrarMes.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
			txtNfceQtdeDiasBloqueioAntesEncerrarMes.DataType = DataType.FormattedText;
			txtNfceQtdeDiasBloqueioAntesEncerrarMes.Decimals = 2;
			txtNfceQtdeDiasBloqueioAntesEncerrarMes.IsEnterTab = true;
			txtNfceQtdeDiasBloqueioAntesEncerrarMes.IsRequired = false;
			txtNfceQtdeDiasBloqueioAntesEncerrarMes.IsSelctAllOnEnter = true;
			txtNfceQtdeDiasBloqueioAntesEncerrarMes.Location = new System.Drawing.Point(445, 3);
			txtNfceQtdeDiasBloqueioAntesEncerrarMes.Name = "txtNfceQtdeDiasBloqueioAntesEncerrarMes";
			txtNfceQtdeDiasBloqueioAntesEncerrarMes.Size = new System.Drawing.Size(125, 23);
			txtNfceQtdeDiasBloqueioAntesEncerrarMes.TabIndex = 2;
			txtNfceQtdeDiasBloqueioAntesEncerrarMes.TextMaxLength = 0;
			// 
			// chkNfceMostrarMotivoRejeicaoSefaz
			// 
			chkNfceMostrarMotivoRejeicaoSefaz.AutoSize = true;
			chkNfceMostrarMotivoRejeicaoSefaz.Location = new System.Drawing.Point(188, 520);
			chkNfceMostrarMotivoRejeicaoSefaz.Name = "chkNfceMostrarMotivoRejeicaoSefaz";
			chkNfceMostrarMotivoRejeicaoSefaz.Size = new System.Drawing.Size(313, 19);
			chkNfceMostrarMotivoRejeicaoSefaz.TabIndex = 27;
			chkNfceMostrarMotivoRejeicaoSefaz.Text = "Mostrar mensagem do motivo da rejeição da Sefaz";
			chkNfceMostrarMotivoRejeicaoSefaz.UseVisualStyleBackColor = true;
			// 
			// pnlNfceImpressora
			// 
			pnlNfceImpressora.AutoSize = true;
			pnlNfceImpressora.Controls.Add(cmbNfceImpressora);
			pnlNfceImpressora.Controls.Add(cmbNfceImpressoraFormularioContinuo);
			pnlNfceImpressora.Location = new System.Drawing.Point(185, 145);
			pnlNfceImpressora.Margin = new System.Windows.Forms.Padding(0);
			pnlNfceImpressora.Name = "pnlNfceImpressora";
			pnlNfceImpressora.Size = new System.Drawing.Size(613, 29);
			pnlNfceImpressora.TabIndex = 13;
			// 
			// cmbNfceImpressora
			// 
			cmbNfceImpressora.FormattingEnabled = true;
			cmbNfceImpressora.Location = new System.Drawing.Point(3, 3);
			cmbNfceImpressora.Name = "cmbNfceImpressora";
			cmbNfceImpressora.Size = new System.Drawing.Size(410, 23);
			cmbNfceImpressora.TabIndex = 0;
			cmbNfceImpressoraFormularioContinuo.AutoSize = true;
		}

	}
}
