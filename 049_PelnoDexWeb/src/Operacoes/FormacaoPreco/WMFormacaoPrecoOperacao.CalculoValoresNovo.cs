/*
 * Recomputes the "new" price-formation panel from the numbers currently typed into it.
 * CalcularValoresNovo picks a tax rule from the selected product packaging and packs every
 * entry-tax, output-tax and margin box into one TributacaoArgs. It then hands that to
 * TributacaoBusiness.CalcularValores and writes the returned values back into the same page's
 * boxes and tooltips. Finally it records in a hidden field that the calculation ran. If no tax
 * rule can be found, it shows an error and changes nothing on the page.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Master.Pages;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Operacoes.FormacaoPreco
{
    public partial class WMFormacaoPrecoOperacao : WMGenericClass
    {
        #region Funções

        #region Calcular Valores Novo
        /// <summary>
        /// Reads and writes only the controls whose names end in Novo, plus the effective purchase
        /// price box and the hidden flag. It also reads the logged company's fiscal regime, so its
        /// result depends on which company is logged in.
        /// </summary>
        private void CalcularValoresNovo()
        {
            var produtoEmbalagem = new ProdutoEmbalagemVO();
            // The lambdas list the property paths wanted from the selected packaging. Every
            // property this method reads later, both rules' CstIcmsSaida ids and the
            // IsUsarIcmsStNotaEntrada flag, is named here.
            produtoEmbalagem = txtProdutoEmbalagem.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(
                () => produtoEmbalagem.Id,
                () => produtoEmbalagem.RegraTributaria.Id,
                () => produtoEmbalagem.RegraTributaria.CstIcmsSaida.Id,
                () => produtoEmbalagem.RegraTributaria.IsUsarIcmsStNotaEntrada,
                () => produtoEmbalagem.RegraTributariaModuloCalreLia.Id,
                () => produtoEmbalagem.RegraTributariaModuloCalreLia.CstIcmsSaida.Id
                ));

            // The CalreLia-module rule takes precedence; the product's own tax rule is used only
            // when no CalreLia rule is loaded. The chosen rule supplies the CST of outgoing ICMS
            // passed to the calculation as PrecoCstIcms.
            RegraTributariaVO regraTributariaEntrada = produtoEmbalagem.RegraTributariaModuloCalreLia ?? produtoEmbalagem.RegraTributaria;

            // This is reached only when both the CalreLia rule and the product's own rule are
            // null. The method then returns before any box, tooltip or the hidden flag is touched,
            // so the panel keeps its previous values.
            if(regraTributariaEntrada is null)
            {
                ControlUtils.ShowNotificationError("Regra tributaria do item inválida.");
                return;
            }
            // Each value comes straight from a Novo text box through GetDecimalValue. PrecoCstIcms
            // is the only input taken from the chosen rule, and RegimeFiscal is the only one taken
            // from company preferences. Several boxes read here, such as freight, discount and
            // profit percentage, are overwritten further down with the calculation's own figures.
            Business.Cadastros.Produto.TributacaoArgs parametros = new Business.Cadastros.Produto.TributacaoArgs {
                PrecoInicial = txtPrecoCompraNovo.GetDecimalValue(),
                PrecoVendaSugerido = txtPrecoVendaSugeridoNovo.GetDecimalValue(),
                PrecoAtacadoSugerido = txtPrecoAtacadoSugeridoNovo.GetDecimalValue(),
                ImpostoFreteValor = txtFreteEntradaValorNovo.GetDecimalValue(),
                ImpostoOutrasDespesasValor = txtOutrasDespesasEntradaValorNovo.GetDecimalValue(),
                ImpostoDescontosValor = txtDescontoEntradaValorNovo.GetDecimalValue(),
                ImpostoIcmsPercentual = txtAliquotaIcmsEntradaPercentualNovo.GetDecimalValue(),
                ImpostoIcmsDesoneradoValor = txtIcmsDesoneradoEntradaValorNovo.GetDecimalValue(),
                ImpostoIcmsCreditoStPercentual = txtAliquotaIcmsStCreditoEntradaPercentualNovo.GetDecimalValue(),
                ImpostoReducaoIcmsPercentual = txtAliquotaReducaoIcmsEntradaPercentualNovo.GetDecimalValue(),
                ImpostoReducaoIcmsStPercentual = txtAliquotaReducaoIcmsStEntradaPercentualNovo.GetDecimalValue(),
                ImpostoIcmsStPercentual = txtAliquotaIcmsStEntradaPercentualNovo.GetDecimalValue(),
                ImpostoIcmsStValor = txtAliquotaIcmsStEntradaValorNovo.GetDecimalValue(),
                ImpostoFcpStValor = txtFcpStEntradaValorNovo.GetDecimalValue(),
                ImpostoMvaStPercentual = txtMvaEntradaPercentualNovo.GetDecimalValue(),
                ImpostoPautaValor = txtPautaEntradaValorNovo.GetDecimalValue(),
                ImpostoIpiPercentual = txtAliquotaIpiEntradaPercentualNovo.GetDecimalValue(),
                ImpostoPisPercentual = txtAliquotaPisEntradaPercentualNovo.GetDecimalValue(),
                ImpostoCofinsPercentual = txtAliquotaCofinsEntradaPercentualNovo.GetDecimalValue(),
                ImpostoFreteFaturamentoValor = txtFreteFaturamentoEntradaValorNovo.GetDecimalValue(),
                ImpostoImpostosFaturamentoValor = txtImpostosFaturamentoEntradaValorNovo.GetDecimalValue(),
                ImpostoOutrosFaturamentoValor = txtOutrosFaturamentoEntradaValorNovo.GetDecimalValue(),
                PrecoAliquotaSimples = txtAliquotaSimplesSaidaPercentualNovo.GetDecimalValue(),
                PrecoImpostoRendaPercentual = txtImpostoRendaPercentualNovo.GetDecimalValue(),
                PrecoCsllPercentual = txtAliquotaCsllPercentualNovo.GetDecimalValue(),
                PrecoCppPercentual = txtAliquotaCppPercentualNovo.GetDecimalValue(),
                PrecoCstIcms = regraTributariaEntrada.CstIcmsSaida.Id,
                PrecoIcmsPercentual = txtAliquotaIcmsSaidaPercentualNovo.GetDecimalValue(),
                PrecoReducaoIcmsPercentual = txtAliquotaReducaoIcmsSaidaPercentualNovo.GetDecimalValue(),
                PrecoReducaoIcmsStPercentual = txtAliquotaReducaoIcmsStSaidaPercentualNovo.GetDecimalValue(),
                PrecoIcmsCreditoStPercentual = txtAliquotaIcmsStCreditoSaidaPercentualNovo.GetDecimalValue(),
                PrecoIcmsStPercentual = txtAliquotaIcmsStSaidaPercentualNovo.GetDecimalValue(),
                PrecoMvaStPercentual = txtMvaSaidaPercentualNovo.GetDecimalValue(),
                PrecoPautaValor = txtPautaSaidaValorNovo.GetDecimalValue(),
                PrecoIpiPercentual = txtAliquotaIpiSaidaPercentualNovo.GetDecimalValue(),
                PrecoPisPercentual = txtAliquotaPisSaidaPercentualNovo.GetDecimalValue(),
                PrecoCofinsPercentual = txtAliquotaCofinsSaidaPercentualNovo.GetDecimalValue(),
                PrecoCustoFuncionalPercentual = txtCustoFuncionalPercentualNovo.GetDecimalValue(),
                PrecoComissaoPercentual = txtComissaoPercentualNovo.GetDecimalValue(),
                PrecoLucroPercentual = txtLucroPercentualNovo.GetDecimalValue(),
                PrecoLucroAtacadoPercentual = txtLucroAtacadoPercentualNovo.GetDecimalValue(),
                RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(PageUtils.GetEmpresaLogada(Page), false).Id
            };

            // The computed values come back in tributacaoResult. The method still reads parametros
            // afterwards: ImpostoIcmsDesoneradoPercentual, pauta and FCP ST are written back from
            // the arguments object, not the result. ImpostoIcmsDesoneradoPercentual is never
            // assigned in this method.
            var tributacaoResult = Business.Cadastros.Produto.TributacaoBusiness.CalcularValores(parametros);

            // These lines assume each button already carries at least one tooltip, since index 0
            // is written directly.
            btnDescricaoIcmsEntradaNovo.ToolTips[0].Html = tributacaoResult.ImpostoDescricaoIcms;
            btnDescricaoIcmsStEntradaNovo.ToolTips[0].Html = tributacaoResult.ImpostoDescricaoIcmsSt;

            // The output ICMS description is refreshed, but unlike the two entry buttons below,
            // this button is not shown here, so its visibility stays as it was.
            btnDescricaoIcmsSaidaNovo.ToolTips[0].Html = tributacaoResult.PrecoDescricaoIcms;

            btnDescricaoIcmsEntradaNovo.Show();
            btnDescricaoIcmsStEntradaNovo.Show();

            // Freight, other expenses and discount were inputs a moment ago. Writing back the
            // result shows the figures the calculation actually used.
            txtFreteEntradaValorNovo.SetTextValue(tributacaoResult.ImpostoFreteValor);
            txtOutrasDespesasEntradaValorNovo.SetTextValue(tributacaoResult.ImpostoOutrasDespesasValor);
            txtDescontoEntradaValorNovo.SetTextValue(tributacaoResult.ImpostoDescontosValor);

            // Shows the computed entry ICMS, the exempted ICMS and the reduction amounts. The
            // exempted percentage is filled in next to them from the arguments object.
            txtAliquotaIcmsEntradaValorNovo.SetTextValue(tributacaoResult.ImpostoIcmsValor);
            txtIcmsDesoneradoEntradaValorNovo.SetTextValue(tributacaoResult.ImpostoIcmsDesoneradoValor);
            txtAliquotaReducaoIcmsEntradaValorNovo.SetTextValue(tributacaoResult.ImpostoReducaoIcmsValor);
            txtIcmsDesoneradoEntradaPercentualNovo.SetTextValue(parametros.ImpostoIcmsDesoneradoPercentual);

            // This check reads the product's own RegraTributaria, not the rule chosen above, so a
            // product with an CalreLia rule but no own rule reaches a null here. When the rule says
            // to use the ICMS ST from the entry invoice, the ST credit, reduction, ST, MVA and
            // pauta value boxes keep what the user typed instead of being overwritten by computed
            // values.
            if (!produtoEmbalagem.RegraTributaria.IsUsarIcmsStNotaEntrada)
            {
                txtAliquotaIcmsStCreditoEntradaValorNovo.SetTextValue(tributacaoResult.ImpostoCreditoIcmsStValor);
                txtAliquotaReducaoIcmsStEntradaValorNovo.SetTextValue(tributacaoResult.ImpostoReducaoIcmsStValor);
                txtAliquotaIcmsStEntradaValorNovo.SetTextValue(tributacaoResult.ImpostoIcmsStValor);
                txtMvaEntradaValorNovo.SetTextValue(tributacaoResult.ImpostoMvaStValor);
                txtPautaEntradaValorNovo.SetTextValue(parametros.ImpostoPautaValor);
            }
            // FCP ST is written whatever the rule's flag says. The value echoed is the one typed,
            // taken from parametros.
            txtFcpStEntradaValorNovo.SetTextValue(parametros.ImpostoFcpStValor);

            // Shows the entry IPI, PIS and COFINS amounts derived from the percentages typed
            // above.
            txtAliquotaIpiEntradaValorNovo.SetTextValue(tributacaoResult.ImpostoIpiValor);
            txtAliquotaPisEntradaValorNovo.SetTextValue(tributacaoResult.ImpostoPisValor);
            txtAliquotaCofinsEntradaValorNovo.SetTextValue(tributacaoResult.ImpostoCofinsValor);

            // Shows the effective purchase price and the cost, both taken from the calculation.
            txtPrecoEfetivoDeCompra.SetTextValue(tributacaoResult.PrecoEfetivoDeCompra);
            txtPrecoCustoNovo.SetTextValue(tributacaoResult.PrecoCusto);

            // Shows the Simples amount that results from the Simples rate typed as input.
            txtAliquotaSimplesSaidaValorNovo.SetTextValue(tributacaoResult.PrecoSimplesValor);

            // Shows the income tax, CSLL and CPP amounts from the result.
            txtImpostoRendaValorNovo.SetTextValue(tributacaoResult.ImpostoRendaValor);
            txtAliquotaCsllValorNovo.SetTextValue(tributacaoResult.CsllValor);
            txtAliquotaCppValorNovo.SetTextValue(tributacaoResult.CppValor);

            // Shows the output ICMS amounts. Their CST came from the chosen rule, not from any
            // text box.
            txtAliquotaIcmsSaidaValorNovo.SetTextValue(tributacaoResult.PrecoIcmsValor);
            txtAliquotaReducaoIcmsSaidaValorNovo.SetTextValue(tributacaoResult.PrecoReducaoIcmsValor);

            txtAliquotaIpiSaidaValorNovo.SetTextValue(tributacaoResult.PrecoIpiValor);
            txtAliquotaPisSaidaValorNovo.SetTextValue(tributacaoResult.PrecoPisValor);
            txtAliquotaCofinsSaidaValorNovo.SetTextValue(tributacaoResult.PrecoCofinsValor);

            // The profit percentage is replaced by the result's LucroPercentual. After this, the
            // box holds the calculated percentage rather than the one the user typed. The
            // wholesale profit pair below works the same way.
            txtCustoFuncionalValorNovo.SetTextValue(tributacaoResult.CustoFuncionalValor);
            txtComissaoValorNovo.SetTextValue(tributacaoResult.ComissaoValor);
            txtLucroValorNovo.SetTextValue(tributacaoResult.LucroValor);
            txtLucroPercentualNovo.SetTextValue(tributacaoResult.LucroPercentual);

            txtLucroAtacadoValorNovo.SetTextValue(tributacaoResult.LucroAtacadoValor);
            txtLucroAtacadoPercentualNovo.SetTextValue(tributacaoResult.LucroAtacadoPercentual);

            // Shows the break-even prices and the two markups from the result. They are
            // display-only here; none of them is read back in this method.
            txtPrecoEquilibrioFiscalNovo.SetTextValue(tributacaoResult.PrecoEquilibrioFiscal);
            txtPrecoEquilibrioNovo.SetTextValue(tributacaoResult.PrecoEquilibrio);
            txtMarkUpNovo.SetTextValue(tributacaoResult.MarkUp);
            txtMarkUpPrecoCompraNovo.SetTextValue(tributacaoResult.MarkUpPrecoCompra);

            // Shows the retail and wholesale sale prices, the final outputs of the panel.
            txtPrecoVendaNovo.SetTextValue(tributacaoResult.PrecoVenda);
            txtPrecoAtacadoNovo.SetTextValue(tributacaoResult.PrecoAtacado);

            // The flag is stored as an integer, 1 for true. It is set only after every box above
            // has been refreshed, so a run that stopped at the rule check leaves it unchanged.
            hiddenIsValoresCalculadosNovo.StatelessValue = true.ToInteger();
        }
        #endregion

        #endregion
    }
}
