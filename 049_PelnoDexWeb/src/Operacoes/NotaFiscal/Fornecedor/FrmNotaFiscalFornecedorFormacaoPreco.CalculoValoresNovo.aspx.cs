/*
 * Recomputes a supplier invoice item's entry taxes, costs and sale prices from the values typed
 * into the "Novo" fields of the price-formation form, and writes the results back into those
 * fields. CalcularValoresNovo loads the item's packaging and its tax rule from
 * txtProdutoEmbalagem, then copies the form's entry-tax, exit-tax, cost and profit inputs into a
 * TributacaoArgs together with the logged company's fiscal regime.
 * TributacaoBusiness.CalcularValores does the arithmetic, and the method copies each
 * TributacaoResult value into its matching field. The form fields are both the input and the
 * output, so a later call starts from the values the previous call wrote.
 */
using System.Linq.Expressions;
using System.Security.Cryptography;
using Ext.Net;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Preferencias;
using PelnoDex.Business.Preferencias.Empresa;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;

using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorFormacaoPreco : WPGenerica
    {
        /// <summary>
        /// Calcula os valores dos produtos utilizando a nova classe de negocio TributacaoBusiness.
        /// </summary>
        private void CalcularValoresNovo(bool isApenasEntrada = false)
        {
            try
            {
                ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
                // The lambdas only name the property paths GetEntity must fill: the id, the tax
                // rule, its exit ICMS CST and its entry ICMS ST flag. The placeholder instance is
                // there because produtoEmbalagem must hold a value before the lambdas can refer to
                // it. It is then replaced by the returned entity.
                produtoEmbalagem = txtProdutoEmbalagem.GetEntity<ProdutoEmbalagemVO>(
                    ExpressionList.New<object>(
                        () => produtoEmbalagem.Id,
                        () => produtoEmbalagem.RegraTributaria.Id,
                        () => produtoEmbalagem.RegraTributaria.CstIcmsSaida.Id,
                        () => produtoEmbalagem.RegraTributaria.IsUsarIcmsStNotaEntrada
                    )
                );

                var regraTributaria = produtoEmbalagem.RegraTributaria;
                if (regraTributaria == null)
                {
                    ControlUtils.ShowNotificationError("Regra tributaria do item inválida.");
                    return;
                }

                // Entry-side values go into the Imposto* properties and exit-side values into the
                // Preco* properties. Fields are read as decimals through GetDecimalValue.
                TributacaoArgs paramsCalculo = new TributacaoArgs();
                paramsCalculo.PrecoInicial = txtPrecoCompraNovo.GetDecimalValue();
                paramsCalculo.PrecoVendaSugerido = txtPrecoVendaSugeridoNovo.GetDecimalValue();
                paramsCalculo.PrecoAtacadoSugerido = txtPrecoAtacadoSugeridoNovo.GetDecimalValue();

                #region IMPOSTOS ENTRADA
                paramsCalculo.ImpostoFreteValor = this.txtFreteEntradaValorNovo.GetDecimalValue();
                paramsCalculo.ImpostoOutrasDespesasValor = this.txtOutrasDespesasEntradaValorNovo.GetDecimalValue();
                paramsCalculo.ImpostoDescontosValor = this.txtDescontoEntradaValorNovo.GetDecimalValue();

                paramsCalculo.ImpostoIcmsPercentual = this.txtAliquotaIcmsEntradaPercentualNovo.GetDecimalValue();
                paramsCalculo.ImpostoIcmsDesoneradoValor = this.txtIcmsDesoneradoEntradaValorNovo.GetDecimalValue();
                paramsCalculo.ImpostoIcmsCreditoStPercentual = this.txtAliquotaIcmsStCreditoEntradaPercentualNovo.GetDecimalValue();
                paramsCalculo.ImpostoReducaoIcmsPercentual = this.txtAliquotaReducaoIcmsEntradaPercentualNovo.GetDecimalValue();
                paramsCalculo.ImpostoReducaoIcmsStPercentual = this.txtAliquotaReducaoIcmsStEntradaPercentualNovo.GetDecimalValue();
                paramsCalculo.ImpostoIcmsStPercentual = this.txtAliquotaIcmsStEntradaPercentualNovo.GetDecimalValue();
                paramsCalculo.ImpostoIcmsStValor = this.txtAliquotaIcmsStEntradaValorNovo.GetDecimalValue();
                paramsCalculo.ImpostoMvaStPercentual = this.txtMvaEntradaPercentualNovo.GetDecimalValue();
                paramsCalculo.ImpostoPautaValor = this.txtPautaEntradaValorNovo.GetDecimalValue();

                paramsCalculo.ImpostoIpiPercentual = this.txtAliquotaIpiEntradaPercentualNovo.GetDecimalValue();
                paramsCalculo.ImpostoPisPercentual = this.txtAliquotaPisEntradaPercentualNovo.GetDecimalValue();
                paramsCalculo.ImpostoCofinsPercentual = this.txtAliquotaCofinsEntradaPercentualNovo.GetDecimalValue();

                paramsCalculo.ImpostoFreteFaturamentoValor = this.txtFreteFaturamentoEntradaValorNovo.GetDecimalValue();
                paramsCalculo.ImpostoImpostosFaturamentoValor = this.txtImpostosFaturamentoEntradaValorNovo.GetDecimalValue();
                paramsCalculo.ImpostoOutrosFaturamentoValor = this.txtOutrosFaturamentoEntradaValorNovo.GetDecimalValue();
                #endregion

                #region IMPOSTOS SAIDA
                paramsCalculo.PrecoAliquotaSimples = this.txtAliquotaSimplesSaidaPercentualNovo.GetDecimalValue();
                paramsCalculo.PrecoImpostoRendaPercentual = this.txtImpostoRendaPercentualNovo.GetDecimalValue();
                paramsCalculo.PrecoCsllPercentual = this.txtAliquotaCsllPercentualNovo.GetDecimalValue();
                paramsCalculo.PrecoCppPercentual = this.txtAliquotaCppPercentualNovo.GetDecimalValue();

                // The exit ICMS CST comes from the product's tax rule, not from a form field. It
                // is the only exit-side input taken from the rule.
                paramsCalculo.PrecoCstIcms = regraTributaria.CstIcmsSaida.Id;
                paramsCalculo.PrecoIcmsPercentual = this.txtAliquotaIcmsSaidaPercentualNovo.GetDecimalValue();
                paramsCalculo.PrecoReducaoIcmsPercentual = this.txtAliquotaReducaoIcmsSaidaPercentualNovo.GetDecimalValue();
                paramsCalculo.PrecoReducaoIcmsStPercentual = this.txtAliquotaReducaoIcmsStSaidaPercentualNovo.GetDecimalValue();
                paramsCalculo.PrecoIcmsCreditoStPercentual = this.txtAliquotaIcmsStCreditoSaidaPercentualNovo.GetDecimalValue();
                paramsCalculo.PrecoIcmsStPercentual = this.txtAliquotaIcmsStSaidaPercentualNovo.GetDecimalValue();
                paramsCalculo.PrecoMvaStPercentual = this.txtMvaSaidaPercentualNovo.GetDecimalValue();
                paramsCalculo.PrecoPautaValor = this.txtPautaSaidaValorNovo.GetDecimalValue();
                paramsCalculo.PrecoIpiPercentual = this.txtAliquotaIpiSaidaPercentualNovo.GetDecimalValue();
                paramsCalculo.PrecoPisPercentual = this.txtAliquotaPisSaidaPercentualNovo.GetDecimalValue();
                paramsCalculo.PrecoCofinsPercentual = this.txtAliquotaCofinsSaidaPercentualNovo.GetDecimalValue();

                paramsCalculo.PrecoCustoFuncionalPercentual = this.txtCustoFuncionalPercentualNovo.GetDecimalValue();
                paramsCalculo.PrecoComissaoPercentual = this.txtComissaoPercentualNovo.GetDecimalValue();
                paramsCalculo.PrecoLucroPercentual = this.txtLucroPercentualNovo.GetDecimalValue();
                paramsCalculo.PrecoLucroAtacadoPercentual = this.txtLucroAtacadoPercentualNovo.GetDecimalValue();
                // The fiscal regime is looked up from the EFD preferences of the company logged
                // into this page, and only its id is passed.
                paramsCalculo.RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(PageUtils.GetEmpresaLogada(this.Page)).Id;

                #endregion

                // All derived values come from this single call. The method adds no arithmetic of
                // its own beyond copying values.
                TributacaoResult result = TributacaoBusiness.CalcularValores(paramsCalculo);

                #region ENTRADA
                // Each of these lines writes to ToolTips[0], so these buttons need at least one
                // tooltip configured. The exit ICMS tooltip is filled here, but only the two entry
                // buttons are shown.
                this.btnDescricaoIcmsEntradaNovo.ToolTips[0].Html = result.ImpostoDescricaoIcms;
                this.btnDescricaoIcmsStEntradaNovo.ToolTips[0].Html = result.ImpostoDescricaoIcmsSt;
                this.btnDescricaoIcmsSaidaNovo.ToolTips[0].Html = result.PrecoDescricaoIcms;
                btnDescricaoIcmsEntradaNovo.Show();
                this.btnDescricaoIcmsStEntradaNovo.Show();

                txtFreteEntradaValorNovo.SetTextValue(result.ImpostoFreteValor);
                txtOutrasDespesasEntradaValorNovo.SetTextValue(result.ImpostoOutrasDespesasValor);
                txtDescontoEntradaValorNovo.SetTextValue(result.ImpostoDescontosValor);
                txtAliquotaIcmsEntradaValorNovo.SetTextValue(result.ImpostoIcmsValor);
                txtIcmsDesoneradoEntradaValorNovo.SetTextValue(result.ImpostoIcmsDesoneradoValor);
                txtAliquotaReducaoIcmsEntradaValorNovo.SetTextValue(result.ImpostoReducaoIcmsValor);
                // When the rule says to use the ICMS ST from the entry note, the ST credit,
                // reduction, ST, MVA and pauta fields are left as typed instead of being replaced
                // by calculated amounts.
                if (!regraTributaria.IsUsarIcmsStNotaEntrada)
                {
                    this.txtAliquotaIcmsStCreditoEntradaValorNovo.SetTextValue(result.ImpostoCreditoIcmsStValor);
                    txtAliquotaReducaoIcmsStEntradaValorNovo.SetTextValue(result.ImpostoReducaoIcmsStValor);
                    txtAliquotaIcmsStEntradaValorNovo.SetTextValue(result.ImpostoIcmsStValor);
                    this.txtMvaEntradaValorNovo.SetTextValue(result.ImpostoMvaStValor);
                    // The pauta field gets back the input value from paramsCalculo, not a value
                    // from the result.
                    txtPautaEntradaValorNovo.SetTextValue(paramsCalculo.ImpostoPautaValor);
                }
                txtAliquotaIpiEntradaValorNovo.SetTextValue(result.ImpostoIpiValor);
                txtAliquotaPisEntradaValorNovo.SetTextValue(result.ImpostoPisValor);
                txtAliquotaCofinsEntradaValorNovo.SetTextValue(result.ImpostoCofinsValor);
                #endregion

                #region PRECO FINAL
                // Cost price and the exit-side tax amounts follow. The percentages that produced
                // these amounts stay as the user entered them.
                this.txtPrecoCustoNovo.SetTextValue(result.PrecoCusto);
                this.txtAliquotaSimplesSaidaValorNovo.SetTextValue(result.PrecoSimplesValor);

                txtImpostoRendaValorNovo.SetTextValue(result.ImpostoRendaValor);
                this.txtAliquotaCsllValorNovo.SetTextValue(result.CsllValor);
                this.txtAliquotaCppValorNovo.SetTextValue(result.CppValor);

                this.txtAliquotaIcmsSaidaValorNovo.SetTextValue(result.PrecoIcmsValor);
                this.txtAliquotaReducaoIcmsSaidaValorNovo.SetTextValue(result.PrecoReducaoIcmsValor);

                this.txtAliquotaIpiSaidaValorNovo.SetTextValue(result.PrecoIpiValor);
                this.txtAliquotaPisSaidaValorNovo.SetTextValue(result.PrecoPisValor);
                this.txtAliquotaCofinsSaidaValorNovo.SetTextValue(result.PrecoCofinsValor);
                #endregion

                #region CUSTOS
                this.txtCustoFuncionalValorNovo.SetTextValue(result.CustoFuncionalValor);
                this.txtComissaoValorNovo.SetTextValue(result.ComissaoValor);
                this.txtLucroValorNovo.SetTextValue(result.LucroValor);
                // The percentage returned by the calculation replaces the typed one, so the field
                // shows the profit rate that matches the computed amount.
                this.txtLucroPercentualNovo.SetTextValue(result.LucroPercentual);
                this.txtLucroAtacadoValorNovo.SetTextValue(result.LucroAtacadoValor);
                this.txtLucroAtacadoPercentualNovo.SetTextValue(result.LucroAtacadoPercentual);
                #endregion

                #region VALORES FINAIS
                // These are the final outputs: the two break-even prices, both markups, and the
                // retail and wholesale sale prices.
                this.txtPrecoEquilibrioFiscalNovo.SetTextValue(result.PrecoEquilibrioFiscal);
                this.txtPrecoEquilibrioNovo.SetTextValue(result.PrecoEquilibrio);
                this.txtMarkUpNovo.SetTextValue(result.MarkUp);
                this.txtMarkUpPrecoCompraNovo.SetTextValue(result.MarkUpPrecoCompra);
                this.txtPrecoVendaNovo.SetTextValue(result.PrecoVenda);
                this.txtPrecoAtacadoNovo.SetTextValue(result.PrecoAtacado);
                #endregion

                // Marks, in a hidden field, that the "Novo" values have been calculated. The field
                // stores the integer form of true and is reached only after every field above has
                // been written.
                this.hiddenIsValoresCalculadosNovo.StatelessValue = ConvertibleUtils.ToInteger(true);

            }
            catch
            {
                // Exceptions are rethrown unchanged to the caller. Fields already written before
                // the failure keep their new values, and the calculated flag is not set.
                throw;
            }
        }
    }
}
