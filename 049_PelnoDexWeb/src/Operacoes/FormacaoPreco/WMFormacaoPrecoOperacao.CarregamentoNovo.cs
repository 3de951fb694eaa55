/*
 * Copies a FormacaoPrecoBaseVO into the price-formation page's "Novo" text boxes and resets the
 * matching "Anterior" boxes to zero. Both methods work only on the page's own controls and return
 * nothing, so the form itself is the state they share. CarregarFormacaoPrecoNovo multiplies the
 * purchase-side money amounts by a proportion factor. It copies percentages and sale-side figures
 * unchanged, then stores a flag in a hidden field. LimparFormacaoPrecoAnterior does no calculation
 * and writes the literal 0 into each "Anterior" box it names. Neither method depends on the other
 * having run first.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Entity.Master.Pages;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Operacoes.FormacaoPreco
{
    public partial class WMFormacaoPrecoOperacao : WMGenericClass
    {
        /// <summary>
        /// Only the purchase price and the purchase-side amounts (freight, expenses, discount,
        /// entry taxes, billing charges, effective purchase price and cost) are multiplied by
        /// proporcao. The default of 1 copies every value as it is, and a proporcao of 0 makes each
        /// scaled box show zero. Decimal multiplication throws OverflowException rather than
        /// wrapping if a product is out of range.
        /// </summary>
        private void CarregarFormacaoPrecoNovo(FormacaoPrecoBaseVO formacaoPrecoBase, decimal proporcao = 1)
        {
			// With proporcao 0.5 and PrecoCompra 20.00, this box shows 10.00.
			txtPrecoCompraNovo.SetTextValue(formacaoPrecoBase.PrecoCompra * proporcao);

			// Entry percentages are copied without proporcao, so a 5% freight stays 5% whatever
			// the factor. Only the money amounts further down change with it.
			txtFreteEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.FreteValorEntradaPercentual);
			txtOutrasDespesasEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.OutrasDespesasEntradaPercentual);
			txtDescontoEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.DescontoValorEntradaPercentual);
			txtAliquotaReducaoIcmsEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaReducaoIcmsEntradaPercentual);
			txtIcmsDesoneradoEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.IcmsDesoneradoEntradaPercentual);
			txtAliquotaIcmsEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsEntradaPercentual);
			txtAliquotaIcmsStCreditoEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsStCreditoEntradaPercentual);
			txtAliquotaReducaoIcmsStEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaReducaoIcmsStEntradaPercentual);
			txtAliquotaIcmsStEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsStEntradaPercentual);
			txtMvaEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.MvaEntradaPercentual);
			txtAliquotaIpiEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaIpiEntradaPercentual);
			txtAliquotaPisEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaPisEntradaPercentual);
			txtAliquotaCofinsEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaCofinsEntradaPercentual);

			// Sale-side rates, cost, commission and profit percentages are likewise copied
			// unscaled.
			txtAliquotaSimplesSaidaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaSimplesSaidaPercentual);
			txtImpostoRendaPercentualNovo.SetTextValue(formacaoPrecoBase.ImpostoRendaSaidaPercentual);
			txtAliquotaCsllPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaCsllSaidaPercentual);
			txtAliquotaCppPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaCppSaidaPercentual);
			txtAliquotaIcmsSaidaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsSaidaPercentual);
			txtAliquotaReducaoIcmsSaidaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaReducaoIcmsSaidaPercentual);
			txtAliquotaIcmsStSaidaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsStSaidaPercentual);
			txtMvaSaidaPercentualNovo.SetTextValue(formacaoPrecoBase.MvaSaidaPercentual);
			txtAliquotaIpiSaidaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaIpiSaidaPercentual);
			txtAliquotaPisSaidaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaPisSaidaPercentual);
			txtAliquotaCofinsSaidaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaCofinsSaidaPercentual);
			txtCustoFuncionalPercentualNovo.SetTextValue(formacaoPrecoBase.CustoFuncionalPercentual);
			txtComissaoPercentualNovo.SetTextValue(formacaoPrecoBase.ComissaoSaidaPercentual);
			txtLucroPercentualNovo.SetTextValue(formacaoPrecoBase.LucroPercentual);
			txtLucroAtacadoPercentualNovo.SetTextValue(formacaoPrecoBase.LucroAtacadoPercentual);

			// Purchase-side money amounts are scaled with the purchase price, which keeps them in
			// the same ratio to it. With proporcao 0.5, a FreteValorEntradaValor of 2.00 shows as
			// 1.00, still 10% of the 10.00 purchase price.
			txtFreteEntradaValorNovo.SetTextValue(formacaoPrecoBase.FreteValorEntradaValor * proporcao);
			txtOutrasDespesasEntradaValorNovo.SetTextValue(formacaoPrecoBase.OutrasDespesasEntradaValor * proporcao);
			txtDescontoEntradaValorNovo.SetTextValue(formacaoPrecoBase.DescontoValorEntradaValor * proporcao);
			txtAliquotaReducaoIcmsEntradaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaReducaoIcmsEntradaValor * proporcao);
			txtAliquotaIcmsEntradaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsEntradaValor * proporcao);
			txtIcmsDesoneradoEntradaValorNovo.SetTextValue(formacaoPrecoBase.IcmsDesoneradoEntradaValor * proporcao);
			txtAliquotaIcmsStCreditoEntradaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsStCreditoEntradaValor * proporcao);
			txtAliquotaReducaoIcmsStEntradaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaReducaoIcmsStEntradaValor * proporcao);
			txtAliquotaIcmsStEntradaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsStEntradaValor * proporcao);
			txtMvaEntradaValorNovo.SetTextValue(formacaoPrecoBase.MvaEntradaValor * proporcao);
			// The entry pauta and FCP-ST amounts have no percentage box in the block above and are
			// only copied here as scaled values.
			txtPautaEntradaValorNovo.SetTextValue(formacaoPrecoBase.PautaEntradaValor * proporcao);
			txtFcpStEntradaValorNovo.SetTextValue(formacaoPrecoBase.FcpStEntradaValor * proporcao);
			txtAliquotaIpiEntradaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaIpiEntradaValor * proporcao);
			txtAliquotaPisEntradaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaPisEntradaValor * proporcao);
			txtAliquotaCofinsEntradaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaCofinsEntradaValor * proporcao);
			// The three billing amounts on the entry side are scaled the same way as the tax
			// amounts above them.
			txtFreteFaturamentoEntradaValorNovo.SetTextValue(formacaoPrecoBase.FreteFaturamentoEntradaValor * proporcao);
			txtImpostosFaturamentoEntradaValorNovo.SetTextValue(formacaoPrecoBase.ImpostosFaturamentoEntradaValor * proporcao);
			txtOutrosFaturamentoEntradaValorNovo.SetTextValue(formacaoPrecoBase.OutrosFaturamentoEntradaValor * proporcao);
			// The effective purchase price and the cost are both taken straight from the VO and
			// scaled. They are not recomputed from the scaled parts shown in the boxes.
			txtPrecoEfetivoDeCompra.SetTextValue(formacaoPrecoBase.PrecoEfetivoDeCompra * proporcao);
			txtPrecoCustoNovo.SetTextValue(formacaoPrecoBase.PrecoCusto * proporcao);
			
			// Sale-side money amounts are copied without proporcao, unlike the purchase-side
			// amounts. So with a factor other than 1, these boxes keep the VO's figures while the
			// cost boxes above show scaled ones.
			txtAliquotaSimplesSaidaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaSimplesSaidaValor);
			txtImpostoRendaValorNovo.SetTextValue(formacaoPrecoBase.ImpostoRendaSaidaValor);
			txtAliquotaCsllValorNovo.SetTextValue(formacaoPrecoBase.AliquotaCsllSaidaValor);
			txtAliquotaCppValorNovo.SetTextValue(formacaoPrecoBase.AliquotaCppSaidaValor);
			txtAliquotaIcmsSaidaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsSaidaValor);
			txtAliquotaReducaoIcmsSaidaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaReducaoIcmsSaidaValor);
			txtAliquotaReducaoIcmsStSaidaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaReducaoIcmsStSaidaValor);
			txtAliquotaIcmsStSaidaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsStSaidaValor);
			txtMvaSaidaValorNovo.SetTextValue(formacaoPrecoBase.MvaSaidaValor);
			txtPautaSaidaValorNovo.SetTextValue(formacaoPrecoBase.PautaSaidaValor);
			txtAliquotaIpiSaidaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaIpiSaidaValor);
			txtAliquotaPisSaidaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaPisSaidaValor);
			txtAliquotaCofinsSaidaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaCofinsSaidaValor);
			txtCustoFuncionalValorNovo.SetTextValue(formacaoPrecoBase.CustoFuncionalValor);
			txtComissaoValorNovo.SetTextValue(formacaoPrecoBase.ComissaoSaidaValor);
			txtLucroValorNovo.SetTextValue(formacaoPrecoBase.LucroValor);
			txtLucroAtacadoValorNovo.SetTextValue(formacaoPrecoBase.LucroAtacadoValor);
			// The sale price, wholesale minimum quantity and wholesale price are copied from the
			// VO without proporcao.
			txtPrecoVendaNovo.SetTextValue(formacaoPrecoBase.PrecoVenda);
			txtQtdeMinimaPrecoAtacadoNovo.SetTextValue(formacaoPrecoBase.QtdeMinimaPrecoAtacado);
			txtPrecoAtacadoNovo.SetTextValue(formacaoPrecoBase.PrecoAtacado);
            // The break-even prices and both markup percentages come unchanged from the VO, and
            // this method does no arithmetic on them.
            txtPrecoEquilibrioNovo.SetTextValue(formacaoPrecoBase.PrecoEquilibrio);
            txtPrecoEquilibrioFiscalNovo.SetTextValue(formacaoPrecoBase.PrecoEquilibrioFiscal);
            txtMarkUpNovo.SetTextValue(formacaoPrecoBase.MarkUpPercentual);
            txtMarkUpPrecoCompraNovo.SetTextValue(formacaoPrecoBase.MarkUpPrecoCompraPercentual);

			// Stores the integer form of true in the hidden field once every "Novo" box has been
			// filled. This runs only after all the copies above, so the flag is set only when the
			// whole block has completed without an exception.
			this.hiddenIsValoresCalculadosNovo.StatelessValue = true.ToInteger();
		}

		/// <summary>
		/// Writes the literal 0 into the "Anterior" boxes it names. It reads no VO and does not
		/// touch the hidden flag set by CarregarFormacaoPrecoNovo.
		/// </summary>
		private void LimparFormacaoPrecoAnterior()
		{
			// The previous purchase price is zeroed first, followed by the entry percentages, sale
			// percentages, entry amounts and sale amounts, in that order.
			txtPrecoCompraAnterior.SetTextValue(0);

			txtFreteEntradaPercentualAnterior.SetTextValue(0);
			txtOutrasDespesasEntradaPercentualAnterior.SetTextValue(0);
			txtDescontoEntradaPercentualAnterior.SetTextValue(0);
			txtAliquotaIcmsEntradaPercentualAnterior.SetTextValue(0);
			txtIcmsDesoneradoEntradaPercentualAnterior.SetTextValue(0);
			txtAliquotaIcmsStCreditoEntradaPercentualAnterior.SetTextValue(0);
			txtAliquotaReducaoIcmsEntradaPercentualAnterior.SetTextValue(0);
			txtAliquotaIcmsStEntradaPercentualAnterior.SetTextValue(0);
			txtMvaEntradaPercentualAnterior.SetTextValue(0);
			// This entry pauta amount is zeroed here among the percentages and again in the
			// amounts block further down. A second write of 0 leaves the box at 0.
			txtPautaEntradaValorAnterior.SetTextValue(0);
			txtAliquotaIpiEntradaPercentualAnterior.SetTextValue(0);
			txtAliquotaPisEntradaPercentualAnterior.SetTextValue(0);
			txtAliquotaCofinsEntradaPercentualAnterior.SetTextValue(0);
			// The entry billing amounts and the effective purchase and cost boxes are zeroed here
			// as well as in the amounts block below, where the last two appear again.
			txtFreteFaturamentoEntradaValorAnterior.SetTextValue(0);
			txtImpostosFaturamentoEntradaValorAnterior.SetTextValue(0);
			txtOutrosFaturamentoEntradaValorAnterior.SetTextValue(0);
			txtPrecoEfetivoDeCompraAnterior.SetTextValue(0);
			txtPrecoCustoAnterior.SetTextValue(0);

			// These are the previous sale-side percentages, with the sale pauta amount placed
			// among them.
			txtAliquotaSimplesSaidaPercentualAnterior.SetTextValue(0);
			txtImpostoRendaPercentualAnterior.SetTextValue(0);
			txtAliquotaCsllPercentualAnterior.SetTextValue(0);
			txtAliquotaCppPercentualAnterior.SetTextValue(0);
			txtAliquotaIcmsSaidaPercentualAnterior.SetTextValue(0);
			txtAliquotaReducaoIcmsSaidaPercentualAnterior.SetTextValue(0);
			txtAliquotaIcmsStSaidaPercentualAnterior.SetTextValue(0);
			txtMvaSaidaPercentualAnterior.SetTextValue(0);
			txtPautaSaidaValorAnterior.SetTextValue(0);
			txtAliquotaIpiSaidaPercentualAnterior.SetTextValue(0);
			txtAliquotaPisSaidaPercentualAnterior.SetTextValue(0);
			txtAliquotaCofinsSaidaPercentualAnterior.SetTextValue(0);
			txtCustoFuncionalPercentualAnterior.SetTextValue(0);
			txtComissaoPercentualAnterior.SetTextValue(0);
			txtLucroPercentualAnterior.SetTextValue(0);
			txtLucroAtacadoPercentualAnterior.SetTextValue(0);

			// These are the previous entry money amounts. The effective purchase price and cost at
			// the end of the block are written again with the same 0.
			txtFreteEntradaValorAnterior.SetTextValue(0);
			txtOutrasDespesasEntradaValorAnterior.SetTextValue(0);
			txtDescontoEntradaValorAnterior.SetTextValue(0);
			txtAliquotaIcmsEntradaValorAnterior.SetTextValue(0);
			txtIcmsDesoneradoEntradaValorAnterior.SetTextValue(0);
			txtAliquotaIcmsStCreditoEntradaValorAnterior.SetTextValue(0);
			txtAliquotaReducaoIcmsEntradaValorAnterior.SetTextValue(0);
			txtAliquotaReducaoIcmsStEntradaValorAnterior.SetTextValue(0);
			txtAliquotaIcmsStEntradaValorAnterior.SetTextValue(0);
			txtMvaEntradaValorAnterior.SetTextValue(0);
			txtPautaEntradaValorAnterior.SetTextValue(0);
			txtFcpStEntradaValorAnterior.SetTextValue(0);
			txtAliquotaIpiEntradaValorAnterior.SetTextValue(0);
			txtAliquotaPisEntradaValorAnterior.SetTextValue(0);
			txtAliquotaCofinsEntradaValorAnterior.SetTextValue(0);
			txtPrecoEfetivoDeCompraAnterior.SetTextValue(0);
			txtPrecoCustoAnterior.SetTextValue(0);

			// These are the previous sale money amounts, which end with the sale price and the
			// wholesale quantity and price.
			txtAliquotaSimplesSaidaValorAnterior.SetTextValue(0);
			txtImpostoRendaValorAnterior.SetTextValue(0);
			txtAliquotaCsllValorAnterior.SetTextValue(0);
			txtAliquotaCppValorAnterior.SetTextValue(0);
			txtAliquotaIcmsSaidaValorAnterior.SetTextValue(0);
			txtAliquotaReducaoIcmsSaidaValorAnterior.SetTextValue(0);
			txtAliquotaReducaoIcmsStSaidaValorAnterior.SetTextValue(0);
			txtAliquotaIcmsStSaidaValorAnterior.SetTextValue(0);
			txtMvaSaidaValorAnterior.SetTextValue(0);
			txtPautaSaidaValorAnterior.SetTextValue(0);
			txtAliquotaIpiSaidaValorAnterior.SetTextValue(0);
			txtAliquotaPisSaidaValorAnterior.SetTextValue(0);
			txtAliquotaCofinsSaidaValorAnterior.SetTextValue(0);
			txtCustoFuncionalValorAnterior.SetTextValue(0);
			txtComissaoValorAnterior.SetTextValue(0);
			txtLucroValorAnterior.SetTextValue(0);
			txtLucroAtacadoValorAnterior.SetTextValue(0);
			txtPrecoVendaAnterior.SetTextValue(0);
			txtQtdeMinimaPrecoAtacadoAnterior.SetTextValue(0);
			txtPrecoAtacadoAnterior.SetTextValue(0);
            // The previous break-even prices and both markup percentages are cleared last.
            txtPrecoEquilibrioAnterior.SetTextValue(0);
            txtPrecoEquilibrioFiscalAnterior.SetTextValue(0);
            txtMarkUpAnterior.SetTextValue(0);
            txtMarkUpPrecoCompraAnterior.SetTextValue(0);
		}
	}
}
