/*
 * Copies a previously saved price-formation record into the page's text boxes. One private method
 * on this partial page class reads the properties of a FormacaoPrecoVO and writes each one to a
 * matching control through the SetTextValue extension. It returns nothing and changes no state
 * other than those controls. The writes run in groups: purchase and current prices, entry
 * percentages, exit percentages, entry amounts ending with the cost price, and exit amounts ending
 * with the sale, wholesale, break-even and markup figures.
 */
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor {
    public partial class FrmNotaFiscalFornecedorFormacaoPreco : WPGenerica
    {
        /// <summary>
        /// Four source values each feed two controls: PrecoCompra, PrecoCusto and PrecoVenda go to
        /// an Anterior box and an AtualDisplayNovo box, and MarkUpPercentual goes to two markup
        /// boxes. A null formacaoPreco throws NullReferenceException at the first property read,
        /// before any control is touched.
        /// </summary>
        private void CarregarFormacaoPrecoAnterior(FormacaoPrecoVO formacaoPreco)
        {
            // Nothing is rolled back. If a write fails partway through, the controls already set
            // keep their new values and the rest keep whatever they held before.
            try
            {
                // The purchase price fills both its Anterior box and the AtualDisplayNovo box.
                // Cost and sale price are written here to their AtualDisplayNovo boxes and again
                // further down to their own Anterior boxes.
                txtPrecoCompraAnterior.SetTextValue(formacaoPreco.PrecoCompra);
                txtPrecoCompraAtualDisplayNovo.SetTextValue(formacaoPreco.PrecoCompra);
                txtPrecoCustoAtualDisplayNovo.SetTextValue(formacaoPreco.PrecoCusto);
                txtPrecoVendaAtualDisplayNovo.SetTextValue(formacaoPreco.PrecoVenda);

                // Entry percentages. Unlike the entry amounts below, this block has no ICMS ST
                // reduction, pauta or faturamento rows, so those figures appear only as amounts.
                txtFreteEntradaPercentualAnterior.SetTextValue(formacaoPreco.FreteValorEntradaPercentual);
                txtOutrasDespesasEntradaPercentualAnterior.SetTextValue(formacaoPreco.OutrasDespesasEntradaPercentual);
                txtDescontoEntradaPercentualAnterior.SetTextValue(formacaoPreco.DescontoValorEntradaPercentual);
                txtAliquotaIcmsEntradaPercentualAnterior.SetTextValue(formacaoPreco.AliquotaIcmsEntradaPercentual);
                txtIcmsDesoneradoEntradaPercentualAnterior.SetTextValue(formacaoPreco.IcmsDesoneradoEntradaPercentual);
                txtAliquotaIcmsStCreditoEntradaPercentualAnterior.SetTextValue(formacaoPreco.AliquotaIcmsStCreditoEntradaPercentual);
                txtAliquotaReducaoIcmsEntradaPercentualAnterior.SetTextValue(formacaoPreco.AliquotaReducaoIcmsEntradaPercentual);
                txtAliquotaIcmsStEntradaPercentualAnterior.SetTextValue(formacaoPreco.AliquotaIcmsStEntradaPercentual);
                txtMvaEntradaPercentualAnterior.SetTextValue(formacaoPreco.MvaEntradaPercentual);
                txtAliquotaIpiEntradaPercentualAnterior.SetTextValue(formacaoPreco.AliquotaIpiEntradaPercentual);
                txtAliquotaPisEntradaPercentualAnterior.SetTextValue(formacaoPreco.AliquotaPisEntradaPercentual);
                txtAliquotaCofinsEntradaPercentualAnterior.SetTextValue(formacaoPreco.AliquotaCofinsEntradaPercentual);

                // Exit percentages start with the Simples rate, which has no matching amount box
                // below. The IR, CSLL, CPP and commission controls leave the Saida part out of
                // their names although the properties carry it.
                txtAliquotaSimplesSaidaPercentualAnterior.SetTextValue(formacaoPreco.AliquotaSimplesSaidaPercentual);
                txtImpostoRendaPercentualAnterior.SetTextValue(formacaoPreco.ImpostoRendaSaidaPercentual);
                txtAliquotaCsllPercentualAnterior.SetTextValue(formacaoPreco.AliquotaCsllSaidaPercentual);
                txtAliquotaCppPercentualAnterior.SetTextValue(formacaoPreco.AliquotaCppSaidaPercentual);
                txtAliquotaIcmsSaidaPercentualAnterior.SetTextValue(formacaoPreco.AliquotaIcmsSaidaPercentual);
                txtAliquotaReducaoIcmsSaidaPercentualAnterior.SetTextValue(formacaoPreco.AliquotaReducaoIcmsSaidaPercentual);
                txtAliquotaIcmsStSaidaPercentualAnterior.SetTextValue(formacaoPreco.AliquotaIcmsStSaidaPercentual);
                txtMvaSaidaPercentualAnterior.SetTextValue(formacaoPreco.MvaSaidaPercentual);
                txtAliquotaIpiSaidaPercentualAnterior.SetTextValue(formacaoPreco.AliquotaIpiSaidaPercentual);
                txtAliquotaPisSaidaPercentualAnterior.SetTextValue(formacaoPreco.AliquotaPisSaidaPercentual);
                txtAliquotaCofinsSaidaPercentualAnterior.SetTextValue(formacaoPreco.AliquotaCofinsSaidaPercentual);
                txtCustoFuncionalPercentualAnterior.SetTextValue(formacaoPreco.CustoFuncionalPercentual);
                txtComissaoPercentualAnterior.SetTextValue(formacaoPreco.ComissaoSaidaPercentual);
                txtLucroPercentualAnterior.SetTextValue(formacaoPreco.LucroPercentual);
                txtLucroAtacadoPercentualAnterior.SetTextValue(formacaoPreco.LucroAtacadoPercentual);

                // Entry amounts follow the percentage order and add ICMS ST reduction, pauta and
                // three faturamento values. The block closes with the earlier cost price, the
                // second write of PrecoCusto in this method.
                txtFreteEntradaValorAnterior.SetTextValue(formacaoPreco.FreteValorEntradaValor);
                txtOutrasDespesasEntradaValorAnterior.SetTextValue(formacaoPreco.OutrasDespesasEntradaValor);
                txtDescontoEntradaValorAnterior.SetTextValue(formacaoPreco.DescontoValorEntradaValor);
                txtAliquotaIcmsEntradaValorAnterior.SetTextValue(formacaoPreco.AliquotaIcmsEntradaValor);
                txtIcmsDesoneradoEntradaValorAnterior.SetTextValue(formacaoPreco.IcmsDesoneradoEntradaValor);
                txtAliquotaIcmsStCreditoEntradaValorAnterior.SetTextValue(formacaoPreco.AliquotaIcmsStCreditoEntradaValor);
                txtAliquotaReducaoIcmsEntradaValorAnterior.SetTextValue(formacaoPreco.AliquotaReducaoIcmsEntradaValor);
                txtAliquotaReducaoIcmsStEntradaValorAnterior.SetTextValue(formacaoPreco.AliquotaReducaoIcmsStEntradaValor);
                txtAliquotaIcmsStEntradaValorAnterior.SetTextValue(formacaoPreco.AliquotaIcmsStEntradaValor);
                txtMvaEntradaValorAnterior.SetTextValue(formacaoPreco.MvaEntradaValor);
                txtPautaEntradaValorAnterior.SetTextValue(formacaoPreco.PautaEntradaValor);
                txtAliquotaIpiEntradaValorAnterior.SetTextValue(formacaoPreco.AliquotaIpiEntradaValor);
                txtAliquotaPisEntradaValorAnterior.SetTextValue(formacaoPreco.AliquotaPisEntradaValor);
                txtAliquotaCofinsEntradaValorAnterior.SetTextValue(formacaoPreco.AliquotaCofinsEntradaValor);
                txtFreteFaturamentoEntradaValorAnterior.SetTextValue(formacaoPreco.FreteFaturamentoEntradaValor);
                txtImpostosFaturamentoEntradaValorAnterior.SetTextValue(formacaoPreco.ImpostosFaturamentoEntradaValor);
                txtOutrosFaturamentoEntradaValorAnterior.SetTextValue(formacaoPreco.OutrosFaturamentoEntradaValor);
                txtPrecoCustoAnterior.SetTextValue(formacaoPreco.PrecoCusto);

                // Exit amounts follow the exit percentage order without a Simples row. They add
                // ICMS ST reduction and pauta, then move on to the resulting prices.
                txtImpostoRendaValorAnterior.SetTextValue(formacaoPreco.ImpostoRendaSaidaValor);
                txtAliquotaCsllValorAnterior.SetTextValue(formacaoPreco.AliquotaCsllSaidaValor);
                txtAliquotaCppValorAnterior.SetTextValue(formacaoPreco.AliquotaCppSaidaValor);
                txtAliquotaIcmsSaidaValorAnterior.SetTextValue(formacaoPreco.AliquotaIcmsSaidaValor);
                txtAliquotaReducaoIcmsSaidaValorAnterior.SetTextValue(formacaoPreco.AliquotaReducaoIcmsSaidaValor);
                txtAliquotaReducaoIcmsStSaidaValorAnterior.SetTextValue(formacaoPreco.AliquotaReducaoIcmsStSaidaValor);
                txtAliquotaIcmsStSaidaValorAnterior.SetTextValue(formacaoPreco.AliquotaIcmsStSaidaValor);
                txtMvaSaidaValorAnterior.SetTextValue(formacaoPreco.MvaSaidaValor);
                txtPautaSaidaValorAnterior.SetTextValue(formacaoPreco.PautaSaidaValor);
                txtAliquotaIpiSaidaValorAnterior.SetTextValue(formacaoPreco.AliquotaIpiSaidaValor);
                txtAliquotaPisSaidaValorAnterior.SetTextValue(formacaoPreco.AliquotaPisSaidaValor);
                txtAliquotaCofinsSaidaValorAnterior.SetTextValue(formacaoPreco.AliquotaCofinsSaidaValor);
                txtCustoFuncionalValorAnterior.SetTextValue(formacaoPreco.CustoFuncionalValor);
                txtComissaoValorAnterior.SetTextValue(formacaoPreco.ComissaoSaidaValor);
                txtLucroValorAnterior.SetTextValue(formacaoPreco.LucroValor);
                txtLucroAtacadoValorAnterior.SetTextValue(formacaoPreco.LucroAtacadoValor);
                // This is the second write of PrecoVenda. It matches the AtualDisplayNovo sale box
                // set near the top, so both show the same figure after this call.
                txtPrecoVendaAnterior.SetTextValue(formacaoPreco.PrecoVenda);
                // The wholesale minimum quantity goes through the same SetTextValue call as the
                // money and percentage fields, next to the wholesale price it applies to.
                txtQtdeMinimaPrecoAtacadoAnterior.SetTextValue(formacaoPreco.QtdeMinimaPrecoAtacado);
                txtPrecoAtacadoAnterior.SetTextValue(formacaoPreco.PrecoAtacado);
                // Both break-even figures, plain and fiscal, come straight from the record.
                // Nothing is recalculated on this page.
                txtPrecoEquilibrioAnterior.SetTextValue(formacaoPreco.PrecoEquilibrio);
                txtPrecoEquilibrioFiscalAnterior.SetTextValue(formacaoPreco.PrecoEquilibrioFiscal);
                // MarkUpPercentual fills two boxes, so the general markup and the purchase-price
                // markup show the same earlier figure after this call.
                txtMarkUpAnterior.SetTextValue(formacaoPreco.MarkUpPercentual);
                txtMarkUpPrecoCompraAnterior.SetTextValue(formacaoPreco.MarkUpPercentual);
            }
            catch
            {
                // A bare throw passes on the original exception with its stack trace. The caller
                // sees exactly what the failing property read or control write raised.
                throw;
            }
        }
    }
}
