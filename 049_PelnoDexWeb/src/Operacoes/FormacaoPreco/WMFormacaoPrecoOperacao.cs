/*
 * Backs part of the price-formation screen. It deletes the price-formation row selected in the
 * grid once the client confirms. It also wires blur handlers on the "Novo" column fields, so
 * leaving a field recalculates the new column on the server, and it turns three percentage fields
 * into amounts based on the new purchase price. Another action copies the previous retail and
 * wholesale prices into the suggested fields, recalculates and confirms. Every handler reads and
 * writes the page's controls directly, and the blur handlers only run after AddBlurEvents has
 * attached them.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Master.Pages;
using System;

namespace PelnoDex.Web.Operacoes.FormacaoPreco
{
	public partial class WMFormacaoPrecoOperacao : WMGenericClass
	{
		/// <summary>
		/// 2.1 - Trata o botão de excluir a formação de preço.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event arguments.</param>
		private void MenuExcluirFormacaoPreco_Click(object sender, DirectEventArgs e)
		{
			// Declared outside the try block, but it is only used inside it.
			OperacaoFormacaoPrecoItemVO formacaoPrecoItem;

			try
			{
				// Segurança, caso a operação seja diferente de Confirmar, não faz nada.
				if (e.ExtraParams["Confirmacao"] != "true")
				{
					// Anything other than the exact string "true" ends the handler silently, with
					// no notification and no change.
					return;
				}

				// Não permite deleção se não tiver linha selecionada.
				if (this.GridFormacoesPreco.RowSelecionModel.SelectedIndex < 0)
				{
					// A negative SelectedIndex means no grid row is selected, so the user is told
					// to pick a row and nothing is deleted.
					ControlUtils.ShowNotification("É necessário selecionar uma linha do grid!");
					return;
				}

				// Recupera a formação de preço completa.
				formacaoPrecoItem = new OperacaoFormacaoPrecoItemVO();
				// Replaces the empty instance from the line above with the one FillEntity returns,
				// loaded from the selected record ID. The expression list names the
				// ProdutoEmbalagem.Id path to take part in the fill.
				formacaoPrecoItem = EntityUtils.FillEntity<OperacaoFormacaoPrecoItemVO>(formacaoPrecoItem, GridFormacoesPreco.RowSelecionModel.SelectedRecordID,
				ExpressionList.New(() => formacaoPrecoItem.ProdutoEmbalagem.Id));

				// Realiza a deleção.
				EntityUtils.DeleteSingleOperation(formacaoPrecoItem);

				// Atualiza grids.
				this.GridFormacoesPreco.Reload();
				// Both grids are reloaded so each one shows the state after the deletion. If the
				// fill or the delete throws, neither grid is reloaded.
				this.GridProdutos.Reload();
			}
			catch (Exception exc)
			{
				// Any failure while loading or deleting is shown to the user as an error
				// notification instead of being thrown further.
				ControlUtils.ShowNotificationError(exc.Message);
			}
		}

		/// <summary>
		/// 3.1 - Adiciona os eventos de Blur das controles.
		/// </summary>
		private void AddBlurEvents()
		{
			// Each of these three percentage fields gets its own handler, which fills the matching
			// amount field, instead of the generic recalculation.
			this.txtFreteEntradaPercentualNovo.AddBlur(TxtFreteEntradaPercentualNovo_Blur);
			this.txtOutrasDespesasEntradaPercentualNovo.AddBlur(TxtOutrasDespesasEntradaPercentualNovo_Blur);
			this.txtDescontoEntradaPercentualNovo.AddBlur(TxtDescontoEntradaPercentualNovo_Blur);

			// Every remaining "Novo" field shares one handler, so leaving any of them reruns the
			// full calculation of the new column.
			this.txtPrecoCompraNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtFreteEntradaValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtOutrasDespesasEntradaValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtDescontoEntradaValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtAliquotaIcmsEntradaValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtIcmsDesoneradoEntradaValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtAliquotaReducaoIcmsEntradaValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtAliquotaReducaoIcmsStEntradaValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtAliquotaIcmsStEntradaValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtFcpStEntradaValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtMvaEntradaValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtPautaEntradaValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtAliquotaIpiEntradaValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtAliquotaPisEntradaValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtAliquotaCofinsEntradaValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtFreteFaturamentoEntradaValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtImpostosFaturamentoEntradaValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtOutrosFaturamentoEntradaValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtPrecoCustoNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtAliquotaSimplesSaidaValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtImpostoRendaValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtAliquotaCsllValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtAliquotaCppValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtAliquotaIcmsSaidaValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtAliquotaReducaoIcmsSaidaValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtAliquotaIpiSaidaValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtAliquotaPisSaidaValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtAliquotaCofinsSaidaValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtPrecoCustoNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtCustoFuncionalValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtCustoFuncionalPercentualNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtComissaoValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtComissaoPercentualNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtLucroValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtLucroPercentualNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtLucroAtacadoValorNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtLucroAtacadoPercentualNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtPrecoEquilibrioFiscalNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtPrecoEquilibrioNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtMarkUpNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtPrecoVendaSugeridoNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
			this.txtPrecoAtacadoSugeridoNovo.AddBlur(this.CalcularValoresNovo_GenericBlurEvent);
		}

		/// <summary>
		/// 3.2 - Busca o preco de compra da coluna Novo.
		/// </summary>
		private decimal GetPrecoCompraNovo()
		{
			// Every percentage-to-amount conversion below uses this value as its base.
			return this.txtPrecoCompraNovo.GetDecimalValue();
		}

		/// <summary>
		/// 3.3 - Trata o blur das controles.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event arguments.</param>
		private void TxtFreteEntradaPercentualNovo_Blur(object sender, DirectEventArgs e)
		{
			decimal percentual = this.txtFreteEntradaPercentualNovo.GetDecimalValue(),
				precoCompra = GetPrecoCompraNovo();

			// The percentage is applied to the purchase price. For example, a purchase price of
			// 200 and a percentage of 5 give 200 * (5 / 100) = 10 in the freight amount field.
			// Decimal arithmetic keeps the division exact here.
			this.txtFreteEntradaValorNovo.SetTextValue(precoCompra * (percentual / 100));
		}

		/// <summary>
		/// 3.4 - Trata o blur das controles.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event arguments.</param>
		private void TxtOutrasDespesasEntradaPercentualNovo_Blur(object sender, DirectEventArgs e)
		{
			decimal percentual = this.txtOutrasDespesasEntradaPercentualNovo.GetDecimalValue(),
				precoCompra = GetPrecoCompraNovo();

			// Same formula as for freight. A purchase price of 80 and a percentage of 2.5 give 2
			// in the other-expenses amount field.
			this.txtOutrasDespesasEntradaValorNovo.SetTextValue(precoCompra * (percentual / 100));
		}

		/// <summary>
		/// 3.5 - Trata o blur das controles.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event arguments.</param>
		private void TxtDescontoEntradaPercentualNovo_Blur(object sender, DirectEventArgs e)
		{
			decimal percentual = this.txtDescontoEntradaPercentualNovo.GetDecimalValue(),
				precoCompra = GetPrecoCompraNovo();

			// Same formula again. A purchase price of 50 and a percentage of 10 give a discount
			// amount of 5. A purchase price of 0 gives 0 for any percentage.
			this.txtDescontoEntradaValorNovo.SetTextValue(precoCompra * (percentual / 100));
		}

		/// <summary>
		/// 4.1 - Mantém os preços atuais do produto como preços sugeridos e confirma a formação de preço.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event arguments.</param>
		private void BtnManterPrecoAtual_Click(object sender, DirectEventArgs e)
		{
			// Reused for the previous retail price and then for the previous wholesale price.
			decimal valor;

			try
			{
				valor = this.txtPrecoVendaAnterior.GetDecimalValue();
				// Only a positive previous price is copied. A value of 0 or less leaves the
				// suggested retail field as it was.
				if (valor > 0)
				{
					this.txtPrecoVendaSugeridoNovo.SetTextValue(valor);
				}

				// The previous wholesale price follows the same rule: for example, 12.90 is
				// copied, while 0 keeps the current suggestion.
				valor = this.txtPrecoAtacadoAnterior.GetDecimalValue();
				if (valor > 0)
				{
					this.txtPrecoAtacadoSugeridoNovo.SetTextValue(valor);
				}

				// Recalculation runs after the copies and before the confirmation, so the derived
				// values match the kept prices.
				CalcularValoresNovo();

				// Confirma formação de preço automaticamente.
				this.BtnConfirmarFormacaoPreco_Click(sender, e);
			}
			catch (Exception exc)
			{
				// An error from the recalculation or the confirmation is shown as a notification.
				// Prices copied before the error stay in the fields.
				ControlUtils.ShowNotificationError(exc.Message);
			}
		}

		/// <summary>
		/// 4.2 - Recalcula os valores da coluna Novo.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event arguments.</param>
		private void BtnCalcularValoresNovo_Click(object sender, DirectEventArgs e)
		{
			try
			{
				// The same calculation the blur handler runs, started here by the button. Errors
				// become a notification instead of escaping the direct event.
				CalcularValoresNovo();
			}
			catch (Exception exc)
			{
				ControlUtils.ShowNotificationError(exc.Message);
			}
		}

		/// <summary>
		/// 4.3 - Trata o blur das controles.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event arguments.</param>
		private void CalcularValoresNovo_GenericBlurEvent(object sender, DirectEventArgs e)
		{
			try
			{
				// Runs for every field registered with this handler, whichever one lost focus. The
				// sender is not inspected.
				CalcularValoresNovo();
			}
			catch (Exception exc)
			{
				// A failed recalculation only shows a notification, so the fields keep whatever
				// values they had.
				ControlUtils.ShowNotificationError(exc.Message);
			}
		}
	}
}
