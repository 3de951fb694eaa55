/*
 * Fills and clears the price-formation text boxes of a supplier invoice page. There are two sets
 * of boxes, one marked Novo and one marked Anterior. The Novo loader copies each percentage and
 * amount from a FormacaoPrecoBaseVO into its matching box. It scales the purchase price, the cost
 * and most entry amounts by a proportion factor, and it copies percentages, the Pauta and
 * faturamento amounts and every exit and sale figure as stored; it then sets a hidden flag for the
 * Novo values. The Anterior method writes zero into its boxes and does not touch that flag. Both
 * methods are private, work only through the page's controls, and pass any exception on unchanged.
 */
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorFormacaoPreco : WPGenerica
    {
        #region formação de preço [novo]
        /// <summary>
        /// Copies one FormacaoPrecoBaseVO into the Novo boxes. proporcao scales only PrecoCompra,
        /// PrecoCusto and the entry amounts from frete through Cofins, except Pauta; with the
        /// default of 1, every box shows the stored value. Example: with proporcao 0.5, PrecoCompra
        /// 20 and PrecoCusto 24 show as 10 and 12, while a PrecoVenda of 30 still shows 30. A null
        /// formacaoPrecoBase fails on the first property read, before any box changes.
        /// </summary>
        private void CarregarFormacaoPrecoNovo(FormacaoPrecoBaseVO formacaoPrecoBase, decimal proporcao = 1)
        {
            // Any exception from a property read or from SetTextValue stops the fill partway.
            // Boxes already written keep their new values, and the hidden flag at the end is not
            // set.
            try
            {
                //Percentuais
                txtPrecoCompraNovo.SetTextValue(formacaoPrecoBase.PrecoCompra * proporcao);
                // Percentages are copied without proporcao, so scaling the amounts further down
                // leaves each rate exactly as stored.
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
                // From here on, the percentages are the exit-side rates (Saida) followed by the
                // cost, commission and profit shares, all still unscaled.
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
                // The retail and wholesale profit percentages are copied separately, so each price
                // below can carry its own margin.
                txtLucroPercentualNovo.SetTextValue(formacaoPrecoBase.LucroPercentual);
                txtLucroAtacadoPercentualNovo.SetTextValue(formacaoPrecoBase.LucroAtacadoPercentual);
                //Valores
                txtFreteEntradaValorNovo.SetTextValue(formacaoPrecoBase.FreteValorEntradaValor * proporcao);
                // Each entry amount from frete to Cofins is multiplied by proporcao, in step with
                // the scaled purchase price. Example: with a proportion of 2, a stored frete of
                // 3.50 shows as 7.00.
                txtOutrasDespesasEntradaValorNovo.SetTextValue(formacaoPrecoBase.OutrasDespesasEntradaValor * proporcao);
                txtDescontoEntradaValorNovo.SetTextValue(formacaoPrecoBase.DescontoValorEntradaValor * proporcao);
                txtAliquotaReducaoIcmsEntradaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaReducaoIcmsEntradaValor * proporcao);
                txtAliquotaIcmsEntradaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsEntradaValor * proporcao);
                txtIcmsDesoneradoEntradaValorNovo.SetTextValue(formacaoPrecoBase.IcmsDesoneradoEntradaValor * proporcao);
                txtAliquotaIcmsStCreditoEntradaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsStCreditoEntradaValor * proporcao);
                txtAliquotaReducaoIcmsStEntradaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaReducaoIcmsStEntradaValor * proporcao);
                txtAliquotaIcmsStEntradaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsStEntradaValor * proporcao);
                txtMvaEntradaValorNovo.SetTextValue(formacaoPrecoBase.MvaEntradaValor * proporcao);
                // PautaEntradaValor is copied as stored, without proporcao, even though it sits
                // among the scaled entry amounts.
                txtPautaEntradaValorNovo.SetTextValue(formacaoPrecoBase.PautaEntradaValor);
                txtAliquotaIpiEntradaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaIpiEntradaValor * proporcao);
                txtAliquotaPisEntradaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaPisEntradaValor * proporcao);
                txtAliquotaCofinsEntradaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaCofinsEntradaValor * proporcao);
                // The three faturamento amounts are also copied unscaled.
                txtFreteFaturamentoEntradaValorNovo.SetTextValue(formacaoPrecoBase.FreteFaturamentoEntradaValor);
                txtImpostosFaturamentoEntradaValorNovo.SetTextValue(formacaoPrecoBase.ImpostosFaturamentoEntradaValor);
                txtOutrosFaturamentoEntradaValorNovo.SetTextValue(formacaoPrecoBase.OutrosFaturamentoEntradaValor);
                // PrecoCusto is the last value scaled by proporcao; every box after it shows the
                // figure held in the VO.
                txtPrecoCustoNovo.SetTextValue(formacaoPrecoBase.PrecoCusto * proporcao);
                // Exit tax, cost, commission and profit amounts are copied unscaled. With a
                // proporcao other than 1 they still match the stored totals, not the scaled cost
                // shown above.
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
                // Sale price, wholesale minimum quantity and wholesale price come straight from
                // the VO with no scaling.
                txtPrecoVendaNovo.SetTextValue(formacaoPrecoBase.PrecoVenda);
                txtQtdeMinimaPrecoAtacadoNovo.SetTextValue(formacaoPrecoBase.QtdeMinimaPrecoAtacado);
                txtPrecoAtacadoNovo.SetTextValue(formacaoPrecoBase.PrecoAtacado);
                // Both break-even prices are copied as stored, so they are not recomputed from the
                // scaled cost.
                txtPrecoEquilibrioNovo.SetTextValue(formacaoPrecoBase.PrecoEquilibrio);
                txtPrecoEquilibrioFiscalNovo.SetTextValue(formacaoPrecoBase.PrecoEquilibrioFiscal);
                // Both markup percentages are also taken as stored rather than derived from the
                // boxes filled above.
                txtMarkUpNovo.SetTextValue(formacaoPrecoBase.MarkUpPercentual);
                txtMarkUpPrecoCompraNovo.SetTextValue(formacaoPrecoBase.MarkUpPrecoCompraPercentual);
                // Runs only after every box above has been written, so the flag marks a Novo fill
                // that completed; it holds the integer form of true from the ToInteger extension.
                hiddenIsValoresCalculadosNovo.StatelessValue = true.ToInteger();
            }
            catch
            {
                // A bare throw passes the same exception on with its original stack trace, so
                // callers see the failure exactly where it arose inside the fill.
                throw;
            }
        }
        #endregion

        #region formação de preço [anterior]

        /// <summary>
        /// Writes zero into every Anterior box listed, so nothing from an earlier load stays
        /// visible. It takes no input and does not touch the hidden flag that the Novo loader sets.
        /// </summary>
        private void LimparFormacaoPrecoAnterior()
        {
            // A failing SetTextValue leaves the boxes before it at zero and the rest with whatever
            // they held.
            try
            {
                //Percentuais
                txtPrecoCompraAnterior.SetTextValue(0);
                // Entry-side percentages are zeroed first, in an order that differs slightly from
                // the Novo loader; the order has no effect because each box is set on its own.
                txtFreteEntradaPercentualAnterior.SetTextValue(0);
                txtOutrasDespesasEntradaPercentualAnterior.SetTextValue(0);
                txtDescontoEntradaPercentualAnterior.SetTextValue(0);
                txtAliquotaIcmsEntradaPercentualAnterior.SetTextValue(0);
                txtIcmsDesoneradoEntradaPercentualAnterior.SetTextValue(0);
                txtAliquotaIcmsStCreditoEntradaPercentualAnterior.SetTextValue(0);
                txtAliquotaReducaoIcmsEntradaPercentualAnterior.SetTextValue(0);
                txtAliquotaReducaoIcmsStEntradaPercentualAnterior.SetTextValue(0);
                txtAliquotaIcmsStEntradaPercentualAnterior.SetTextValue(0);
                txtMvaEntradaPercentualAnterior.SetTextValue(0);
                txtPautaEntradaValorAnterior.SetTextValue(0);
                txtAliquotaIpiEntradaPercentualAnterior.SetTextValue(0);
                txtAliquotaPisEntradaPercentualAnterior.SetTextValue(0);
                txtAliquotaCofinsEntradaPercentualAnterior.SetTextValue(0);
                // The faturamento amount boxes are not written again in the Valores block below,
                // so this block is the only place they are cleared.
                txtFreteFaturamentoEntradaValorAnterior.SetTextValue(0);
                txtImpostosFaturamentoEntradaValorAnterior.SetTextValue(0);
                txtOutrosFaturamentoEntradaValorAnterior.SetTextValue(0);
                txtPrecoCustoAnterior.SetTextValue(0);
                // Exit-side rates and the cost, commission and profit shares are cleared next.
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
                //Valores
                txtFreteEntradaValorAnterior.SetTextValue(0);
                // Amount boxes are cleared from here on, starting with the entry amounts and
                // moving to the exit taxes.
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
                txtAliquotaIpiEntradaValorAnterior.SetTextValue(0);
                txtAliquotaPisEntradaValorAnterior.SetTextValue(0);
                txtAliquotaCofinsEntradaValorAnterior.SetTextValue(0);
                txtPrecoCustoAnterior.SetTextValue(0);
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
                // Cost, commission and profit amounts go to zero together with their percentages
                // above.
                txtCustoFuncionalValorAnterior.SetTextValue(0);
                txtComissaoValorAnterior.SetTextValue(0);
                txtLucroValorAnterior.SetTextValue(0);
                txtLucroAtacadoValorAnterior.SetTextValue(0);
                // Sale, wholesale, break-even and markup boxes are also zeroed, so no derived
                // price from an earlier load remains.
                txtPrecoVendaAnterior.SetTextValue(0);
                txtQtdeMinimaPrecoAtacadoAnterior.SetTextValue(0);
                txtPrecoAtacadoAnterior.SetTextValue(0);
                txtPrecoEquilibrioAnterior.SetTextValue(0);
                txtPrecoEquilibrioFiscalAnterior.SetTextValue(0);
                txtMarkUpAnterior.SetTextValue(0);
                txtMarkUpPrecoCompraAnterior.SetTextValue(0);
            }
            catch
            {
                // Passes the same exception on unchanged, so the caller decides how a failed clear
                // is handled.
                throw;
            }
        }
        #endregion
    }
}
