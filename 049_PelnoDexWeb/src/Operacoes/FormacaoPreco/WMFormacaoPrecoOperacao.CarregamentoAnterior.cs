/*
 * Fills the page's ...Anterior text boxes from a stored FormacaoPrecoVO, so a previous price
 * formation can be shown beside the values being edited. One private method copies each property
 * into its matching control through SetTextValue; it does no calculation or validation of its own.
 * The order is Entrada percentages, then Saida percentages, then monetary amounts for both sides,
 * then final prices. The purchase, cost and sale prices are also written to three
 * ...AtualDisplayNovo boxes.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Veltatec.Data.Framework;
using Veltatec.Data.SqlBuilder;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Master.Pages;

namespace PelnoDex.Web.Operacoes.FormacaoPreco
{
    public partial class WMFormacaoPrecoOperacao : WMGenericClass
    {
        /// <summary>
        /// formacaoPreco must not be null: the first statement reads its PrecoCompra, so a null
        /// argument throws NullReferenceException before any control is filled. The code only reads
        /// the object's properties and returns nothing; its whole effect is on the page's controls.
        /// </summary>
        private void CarregarFormacaoPrecoAnterior(FormacaoPrecoVO formacaoPreco)
        {
            // PrecoCompra, PrecoCusto and PrecoVenda each feed two controls: these three
            // ...AtualDisplayNovo boxes and the ...Anterior boxes further down. Changing either
            // group means keeping the other in step.
            txtPrecoCompraAnterior.SetTextValue(formacaoPreco.PrecoCompra);
            txtPrecoCompraAtualDisplayNovo.SetTextValue(formacaoPreco.PrecoCompra);
            txtPrecoCustoAtualDisplayNovo.SetTextValue(formacaoPreco.PrecoCusto);
            txtPrecoVendaAtualDisplayNovo.SetTextValue(formacaoPreco.PrecoVenda);
            // Entrada-side percentages come first: freight, other expenses, discount and the ICMS,
            // ICMS desonerado, ICMS-ST credit, ICMS reduction, ICMS-ST, MVA, IPI, PIS and COFINS
            // rates.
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
            // Saida-side percentages start here, with Simples, then ImpostoRenda, CSLL and CPP,
            // the Saida ICMS family, IPI, PIS and COFINS, and finally CustoFuncional, commission
            // and both Lucro margins.
            txtAliquotaSimplesSaidaPercentualAnterior.SetTextValue(formacaoPreco.AliquotaSimplesSaidaPercentual);
            // For ImpostoRenda, CSLL, CPP and commission, the control name leaves out the word
            // Saida that the source property carries, so search by property name when tracing one
            // of these fields.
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
            // Monetary amounts mirror the percentages above but also include values that have no
            // percent control in this method, such as the Entrada ICMS-ST reduction, Pauta and
            // FCP-ST.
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
            txtFcpStEntradaValorAnterior.SetTextValue(formacaoPreco.FcpStEntradaValor);
            txtAliquotaIpiEntradaValorAnterior.SetTextValue(formacaoPreco.AliquotaIpiEntradaValor);
            txtAliquotaPisEntradaValorAnterior.SetTextValue(formacaoPreco.AliquotaPisEntradaValor);
            txtAliquotaCofinsEntradaValorAnterior.SetTextValue(formacaoPreco.AliquotaCofinsEntradaValor);
            // The three Faturamento amounts and PrecoEfetivoDeCompra appear only as amounts; no
            // percentage is shown for them.
            txtFreteFaturamentoEntradaValorAnterior.SetTextValue(formacaoPreco.FreteFaturamentoEntradaValor);
            txtImpostosFaturamentoEntradaValorAnterior.SetTextValue(formacaoPreco.ImpostosFaturamentoEntradaValor);
            txtOutrosFaturamentoEntradaValorAnterior.SetTextValue(formacaoPreco.OutrosFaturamentoEntradaValor);
            txtPrecoEfetivoDeCompraAnterior.SetTextValue(formacaoPreco.PrecoEfetivoDeCompra);
            txtPrecoCustoAnterior.SetTextValue(formacaoPreco.PrecoCusto);
            // Saida amounts start here. Unlike the Saida percentages, there is no Simples amount,
            // while the ICMS-ST reduction and Pauta have amounts but no percentage.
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
            // Closing prices. PrecoVenda is the same stored value already written to
            // txtPrecoVendaAtualDisplayNovo, and PrecoCusto went to txtPrecoCustoAnterior a few
            // lines above.
            txtPrecoVendaAnterior.SetTextValue(formacaoPreco.PrecoVenda);
            txtQtdeMinimaPrecoAtacadoAnterior.SetTextValue(formacaoPreco.QtdeMinimaPrecoAtacado);
            txtPrecoAtacadoAnterior.SetTextValue(formacaoPreco.PrecoAtacado);
            // PrecoEquilibrio and PrecoEquilibrioFiscal are shown exactly as stored; this method
            // does not recompute them from the rates above.
            txtPrecoEquilibrioAnterior.SetTextValue(formacaoPreco.PrecoEquilibrio);
            txtPrecoEquilibrioFiscalAnterior.SetTextValue(formacaoPreco.PrecoEquilibrioFiscal);
            // Both mark-up controls receive MarkUpPercentual, so txtMarkUpAnterior and
            // txtMarkUpPrecoCompraAnterior show the same number after this method runs.
            txtMarkUpAnterior.SetTextValue(formacaoPreco.MarkUpPercentual);
            txtMarkUpPrecoCompraAnterior.SetTextValue(formacaoPreco.MarkUpPercentual);
        }
    }
}
