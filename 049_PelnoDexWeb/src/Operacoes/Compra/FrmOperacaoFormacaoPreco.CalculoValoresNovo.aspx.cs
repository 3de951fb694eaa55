/*
 * Recalculates the "Novo" pricing panel of the purchase price-formation page. It loads the tax
 * rule of the selected product packaging and copies the panel's entry-tax, income-tax and
 * sale-side fields into one TributacaoArgs. It then calls TributacaoBusiness.CalcularValores once
 * and writes the returned amounts, margins, markups and prices back into the panel's text fields
 * and tooltips. A hidden field records that the new values were calculated.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Ext.Net;

using Veltatec.Data.Framework.Criteria;
using Veltatec.Base.Utils;

using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Business;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Preferencias.Empresa.EFD;

namespace PelnoDex.Web.Operacoes.Compra
{
    public partial class FrmOperacaoFormacaoPreco : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Every call reads the current field values. Several of those fields, such as freight,
        /// other expenses, discounts, exempted ICMS and profit percentages, are overwritten with
        /// results. A second call therefore starts from the first call's outputs rather than the
        /// user's original input.
        /// </summary>
        private void CalcularValoresNovo(bool isApenasEntrada = false)
        {
            try
            {
                // The lambdas below serve only as property paths on this variable. The instance
                // created here is replaced by what GetEntity returns.
                ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
                // Only the listed properties are requested: the packaging Id, the rule Id, the
                // output ICMS CST Id and the entry-note ICMS ST flag. These are the only rule
                // members this method reads, so reading another one requires adding its path here.
                produtoEmbalagem = txtProdutoEmbalagem.GetEntity<ProdutoEmbalagemVO>
                    (ExpressionList.New(() => produtoEmbalagem.Id,
                    () => produtoEmbalagem.RegraTributaria.Id,
                    () => produtoEmbalagem.RegraTributaria.CstIcmsSaida.Id,
                    () => produtoEmbalagem.RegraTributaria.IsUsarIcmsStNotaEntrada));

                RegraTributariaVO regraTributaria = produtoEmbalagem.RegraTributaria;

                // This check runs before any field is changed. When the rule is missing, the panel
                // keeps its previous values and the calculated flag is not set.
                if (ReferenceEquals(regraTributaria, null))
                {
                    ControlUtils.ShowNotificationError("Regra tributaria do item inválida.");
                    return;
                }
                TributacaoArgs tributacaoArgs = new TributacaoArgs();
                // Purchase price, suggested retail and wholesale prices come first. They are
                // followed by entry-side (Imposto*) amounts and rates, then sale-side (Preco*)
                // rates, all read as decimals from the panel.
                tributacaoArgs.PrecoInicial = txtPrecoCompraNovo.GetDecimalValue();

                tributacaoArgs.PrecoVendaSugerido = txtPrecoVendaSugeridoNovo.GetDecimalValue();
                tributacaoArgs.PrecoAtacadoSugerido = txtPrecoAtacadoSugeridoNovo.GetDecimalValue();

                tributacaoArgs.ImpostoFreteValor = txtFreteEntradaValorNovo.GetDecimalValue();
                tributacaoArgs.ImpostoOutrasDespesasValor = txtOutrasDespesasEntradaValorNovo.GetDecimalValue();
                tributacaoArgs.ImpostoDescontosValor = txtDescontoEntradaValorNovo.GetDecimalValue();
                tributacaoArgs.ImpostoIcmsPercentual = txtAliquotaIcmsEntradaPercentualNovo.GetDecimalValue();
                tributacaoArgs.ImpostoIcmsDesoneradoValor = txtIcmsDesoneradoEntradaValorNovo.GetDecimalValue();
                tributacaoArgs.ImpostoIcmsCreditoStPercentual = txtAliquotaIcmsStCreditoEntradaPercentualNovo.GetDecimalValue();
                tributacaoArgs.ImpostoReducaoIcmsPercentual = txtAliquotaReducaoIcmsEntradaPercentualNovo.GetDecimalValue();
                tributacaoArgs.ImpostoReducaoIcmsStPercentual = txtAliquotaReducaoIcmsStEntradaPercentualNovo.GetDecimalValue();
                tributacaoArgs.ImpostoIcmsStPercentual = txtAliquotaIcmsStEntradaPercentualNovo.GetDecimalValue();
                tributacaoArgs.ImpostoIcmsStValor = txtAliquotaIcmsStEntradaValorNovo.GetDecimalValue();
                tributacaoArgs.ImpostoMvaStPercentual = txtMvaEntradaPercentualNovo.GetDecimalValue();
                tributacaoArgs.ImpostoPautaValor = txtPautaEntradaValorNovo.GetDecimalValue();
                tributacaoArgs.ImpostoIpiPercentual = txtAliquotaIpiEntradaPercentualNovo.GetDecimalValue();
                tributacaoArgs.ImpostoPisPercentual = txtAliquotaPisEntradaPercentualNovo.GetDecimalValue();
                tributacaoArgs.ImpostoCofinsPercentual = txtAliquotaCofinsEntradaPercentualNovo.GetDecimalValue();
                tributacaoArgs.ImpostoFreteFaturamentoValor = txtFreteFaturamentoEntradaValorNovo.GetDecimalValue();
                tributacaoArgs.ImpostoImpostosFaturamentoValor = txtImpostosFaturamentoEntradaValorNovo.GetDecimalValue();
                tributacaoArgs.ImpostoOutrosFaturamentoValor = txtOutrosFaturamentoEntradaValorNovo.GetDecimalValue();
                tributacaoArgs.PrecoImpostoRendaPercentual = txtImpostoRendaPercentualNovo.GetDecimalValue();
                tributacaoArgs.PrecoCsllPercentual = txtAliquotaCsllPercentualNovo.GetDecimalValue();
                tributacaoArgs.PrecoCppPercentual = txtAliquotaCppPercentualNovo.GetDecimalValue();
                // The output ICMS CST comes from the tax rule, not from a form field. It relies on
                // CstIcmsSaida having been requested in the expression list above.
                tributacaoArgs.PrecoCstIcms = regraTributaria.CstIcmsSaida.Id;
                tributacaoArgs.PrecoIcmsPercentual = txtAliquotaIcmsSaidaPercentualNovo.GetDecimalValue();
                tributacaoArgs.PrecoReducaoIcmsPercentual = txtAliquotaReducaoIcmsSaidaPercentualNovo.GetDecimalValue();
                tributacaoArgs.PrecoReducaoIcmsStPercentual = txtAliquotaReducaoIcmsStSaidaPercentualNovo.GetDecimalValue();
                tributacaoArgs.PrecoIcmsCreditoStPercentual = txtAliquotaIcmsStCreditoSaidaPercentualNovo.GetDecimalValue();
                tributacaoArgs.PrecoIcmsStPercentual = txtAliquotaIcmsStSaidaPercentualNovo.GetDecimalValue();
                tributacaoArgs.PrecoMvaStPercentual = txtMvaSaidaPercentualNovo.GetDecimalValue();
                tributacaoArgs.PrecoPautaValor = txtPautaSaidaValorNovo.GetDecimalValue();
                tributacaoArgs.PrecoIpiPercentual = txtAliquotaIpiSaidaPercentualNovo.GetDecimalValue();
                tributacaoArgs.PrecoPisPercentual = txtAliquotaPisSaidaPercentualNovo.GetDecimalValue();
                tributacaoArgs.PrecoCofinsPercentual = txtAliquotaCofinsSaidaPercentualNovo.GetDecimalValue();
                tributacaoArgs.PrecoCustoFuncionalPercentual = txtCustoFuncionalPercentualNovo.GetDecimalValue();
                tributacaoArgs.PrecoComissaoPercentual = txtComissaoPercentualNovo.GetDecimalValue();
                tributacaoArgs.PrecoLucroPercentual = txtLucroPercentualNovo.GetDecimalValue();
                tributacaoArgs.PrecoLucroAtacadoPercentual = txtLucroAtacadoPercentualNovo.GetDecimalValue();
                // The tax regime is taken from the logged-in company's EFD preferences, so the
                // same inputs can produce different results for different companies.
                tributacaoArgs.RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(PageUtils.GetEmpresaLogada(Page), false).Id;

                // This is the only calculation step. Everything after it copies results into the
                // UI.
                TributacaoResult resultado = TributacaoBusiness.CalcularValores(tributacaoArgs);

                // Each button's first tooltip is indexed directly, so each of these buttons must
                // have at least one tooltip configured.
                btnDescricaoIcmsEntradaNovo.ToolTips[0].Html = resultado.ImpostoDescricaoIcms;
                btnDescricaoIcmsStEntradaNovo.ToolTips[0].Html = resultado.ImpostoDescricaoIcmsSt;
                btnDescricaoIcmsSaidaNovo.ToolTips[0].Html = resultado.PrecoDescricaoIcms;

                // Only the two entry-side description buttons are made visible here. The sale-side
                // button gets new tooltip text but is not shown by this method.
                btnDescricaoIcmsEntradaNovo.Show();
                btnDescricaoIcmsStEntradaNovo.Show();

                // Input fields are written back with the values from the result, so the user sees
                // the figures the calculation actually used.
                txtFreteEntradaValorNovo.SetTextValue(resultado.ImpostoFreteValor);
                txtOutrasDespesasEntradaValorNovo.SetTextValue(resultado.ImpostoOutrasDespesasValor);
                txtDescontoEntradaValorNovo.SetTextValue(resultado.ImpostoDescontosValor);
                txtAliquotaIcmsEntradaValorNovo.SetTextValue(resultado.ImpostoIcmsValor);
                txtIcmsDesoneradoEntradaValorNovo.SetTextValue(resultado.ImpostoIcmsDesoneradoValor);
                txtAliquotaReducaoIcmsEntradaValorNovo.SetTextValue(resultado.ImpostoReducaoIcmsValor);
                // When the rule says to use the ICMS ST from the entry note, the ST fields are
                // left exactly as typed. Otherwise they are replaced with calculated credit,
                // reduction, ST and MVA amounts.
                if (!regraTributaria.IsUsarIcmsStNotaEntrada)
                {
                    txtAliquotaIcmsStCreditoEntradaValorNovo.SetTextValue(resultado.ImpostoCreditoIcmsStValor);
                    txtAliquotaReducaoIcmsStEntradaValorNovo.SetTextValue(resultado.ImpostoReducaoIcmsStValor);
                    txtAliquotaIcmsStEntradaValorNovo.SetTextValue(resultado.ImpostoIcmsStValor);
                    txtMvaEntradaValorNovo.SetTextValue(resultado.ImpostoMvaStValor);
                    // Pauta is written back from the arguments, not from the result, so it shows
                    // the value that was read from the same field.
                    txtPautaEntradaValorNovo.SetTextValue(tributacaoArgs.ImpostoPautaValor);
                }

                txtAliquotaIpiEntradaValorNovo.SetTextValue(resultado.ImpostoIpiValor);
                txtAliquotaPisEntradaValorNovo.SetTextValue(resultado.ImpostoPisValor);
                txtAliquotaCofinsEntradaValorNovo.SetTextValue(resultado.ImpostoCofinsValor);
                // Cost price is the base for the equilibrium prices and markups shown further
                // down.
                txtPrecoCustoNovo.SetTextValue(resultado.PrecoCusto);
                txtImpostoRendaValorNovo.SetTextValue(resultado.ImpostoRendaValor);
                txtAliquotaCsllValorNovo.SetTextValue(resultado.CsllValor);
                txtAliquotaCppValorNovo.SetTextValue(resultado.CppValor);
                txtAliquotaIcmsSaidaValorNovo.SetTextValue(resultado.PrecoIcmsValor);
                txtAliquotaReducaoIcmsSaidaValorNovo.SetTextValue(resultado.PrecoReducaoIcmsValor);
                txtAliquotaIpiSaidaValorNovo.SetTextValue(resultado.PrecoIpiValor);
                txtAliquotaPisSaidaValorNovo.SetTextValue(resultado.PrecoPisValor);
                txtAliquotaCofinsSaidaValorNovo.SetTextValue(resultado.PrecoCofinsValor);
                txtCustoFuncionalValorNovo.SetTextValue(resultado.CustoFuncionalValor);
                txtComissaoValorNovo.SetTextValue(resultado.ComissaoValor);
                txtLucroValorNovo.SetTextValue(resultado.LucroValor);
                // The profit percentage was also an input. The returned percentage replaces it,
                // and the next call reads it from here.
                txtLucroPercentualNovo.SetTextValue(resultado.LucroPercentual);
                txtLucroAtacadoValorNovo.SetTextValue(resultado.LucroAtacadoValor);
                txtLucroAtacadoPercentualNovo.SetTextValue(resultado.LucroAtacadoPercentual);
                txtPrecoEquilibrioFiscalNovo.SetTextValue(resultado.PrecoEquilibrioFiscal);
                txtPrecoEquilibrioNovo.SetTextValue(resultado.PrecoEquilibrio);
                txtMarkUpNovo.SetTextValue(resultado.MarkUp);
                txtMarkUpPrecoCompraNovo.SetTextValue(resultado.MarkUpPrecoCompra);

                // Final retail and wholesale prices are written last among the text fields.
                txtPrecoVendaNovo.SetTextValue(resultado.PrecoVenda);
                txtPrecoAtacadoNovo.SetTextValue(resultado.PrecoAtacado);

                // The flag is set only after every field has been filled. An exception anywhere
                // above leaves it at its previous value.
                hiddenIsValoresCalculadosNovo.StatelessValue = ConvertibleUtils.ToInteger(true);
            }
            catch
            {
                // Exceptions propagate unchanged to the caller. Fields written before the failure
                // keep their new values, so the panel can be left partly updated.
                throw;
            }
        }
    }
}
