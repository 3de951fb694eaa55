/*
 * Loads the simplified price-formation window for one package of the current operation and fills
 * its "current price" and "new price" panels. It reads the chosen package, the current price
 * record in the company's default price table, and the optional price in the price table with Id
 * 2. It also looks for the operation's stored item for this package, then fills both panels from
 * these records. When no stored item exists, the new side is built from the origin item's base
 * values and tax rule, scaled by the ratio of package quantities. It is then recalculated, and its
 * sale price and markup are reset from the current price when table 2 exists. Both panels are
 * cleared only after the default-table check passes, and the new panel is loaded before it is
 * recalculated.
 */
namespace PelnoDex.Web.Operacoes.FormacaoPreco
{
    using Veltatec.Data.Framework.Criteria;
    using PelnoDex.Business.Preferencias.Empresa.Cadastro;
    using PelnoDex.Domain.Entities.Cadastro.Produto;
    using PelnoDex.Domain.Entities.Operacao.Compra;
    using PelnoDex.Web.UI.Entity.Extensions;
    using PelnoDex.Web.UI.Entity.Master.Pages;
    using PelnoDex.Web.UI.Enum;
    using PelnoDex.Web.UI.Rendering;
    using System.Drawing;
    using ControlUtils = PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils;
    using EncryptUtils = Veltatec.Base.Utils.EncryptUtils;
    using EntityUtils = Veltatec.Data.Utils.EntityUtils;
    using FormaterUtils = Veltatec.Base.Utils.FormaterUtils;
    using ManagedEntityUtils = Veltatec.Data.Framework.Util.ManagedEntityUtils;
    using MathUtils = Veltatec.Base.Utils.MathUtils;
    using PageUtils = PelnoDex.Web.UI.Utils.PageUtils;

    public partial class WMFormacaoPrecoOperacao : WMGenericClass
    {
        /// <summary>
        /// The package key comes from the caller when given, otherwise from the currently selected
        /// item of the package combo.
        /// </summary>
        private void ProcessarCarregamentoPrecoCompletoFormacaoSimplificada(string selectedValue = null)
        {
            var embalagemSelecionada = new ProdutoEmbalagemVO();
            selectedValue = selectedValue ?? cmbEmbalagensFormacaoSimplificada.SelectedItem.Value;
            // Only the listed properties are requested, so the package carries its id, quantity,
            // commission, descriptions, unit abbreviation and product commission percentage and
            // little else.
            embalagemSelecionada = EntityUtils.GetEntityByCriteria<ProdutoEmbalagemVO>(embalagemSelecionada,
                ExpressionList.New(
                    () => embalagemSelecionada.Id,
                    () => embalagemSelecionada.QtdeEmbalagem,
                    () => embalagemSelecionada.Comissao,
                    () => embalagemSelecionada.Descricao,
                    () => embalagemSelecionada.Produto.Descricao,
                    () => embalagemSelecionada.ProdutoUnidade.Sigla,
                    () => embalagemSelecionada.Produto.ComissaoNaVendaPercentual
                ),
                DetachedCriteria.NewFromKeys<ProdutoEmbalagemVO>(embalagemSelecionada, selectedValue));

            // Shows the loaded package in the package search field without running a search.
            txtProdutoEmbalagemFormacaoSimplificada.SearchEntityWithoutSearch(embalagemSelecionada);
            var empresaVW = PageUtils.GetEmpresaVWLogada(Page);
            // The default price table is resolved from the logged-in company's preferences, and
            // every later lookup of the current price is scoped to it.
            var tabelaPrecoPadrao = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresaVW);

            // Without a default table the method shows an error and returns before either panel is
            // cleared, so whatever the window showed before stays on screen.
            if (tabelaPrecoPadrao == null)
            {
                ControlUtils.ShowNotificationError(
                    "É necessário configurar uma tabela de preço padrão.",
                    null,
                    0
                );
                return;
            }

            // The origin item id is kept encrypted in a hidden field and is decrypted here before
            // the item is loaded.
            var itemOrigemId = EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenItemOrigemSimplificadaNovo.StatelessValue));
            var formacaoPrecoItemOrigem = GetItemOrigem(itemOrigemId);

            // Both panels are cleared before loading, so no value from a previously selected
            // package survives when a lookup below returns nothing.
            LimparFormacaoPrecoSimplificadaAnterior();
            LimparFormacaoPrecoSimplificadaNovo();

            var formacaoPrecoAnterior = new FormacaoPrecoVO();
            // This is the current price record for this package in the default table, or null when
            // the package has no price there yet. That null decides the window title, the markup
            // carry-over and the purchase-price warning.
            formacaoPrecoAnterior = EntityUtils.GetEntityByCriteria<FormacaoPrecoVO>(formacaoPrecoAnterior,
                ExpressionList.New(
                    () => formacaoPrecoAnterior
                ),
                DetachedCriteria.New(
                    () => formacaoPrecoAnterior.TabelaPreco.Id == tabelaPrecoPadrao.Id,
                    () => formacaoPrecoAnterior.ProdutoEmbalagem.Id == embalagemSelecionada.Id
                ));

            // The origin item's base values are the fallback source for the purchase (entry) side
            // when the operation has no stored item for this package.
            var formacaoPrecoBase = GetFormacaoPrecoBase(formacaoPrecoItemOrigem);

            var operacaoFormacaoPreco = new OperacaoFormacaoPrecoVO();
            // The operation key is also stored encrypted in a hidden field and is set as the
            // primary key of an otherwise empty operation object.
            ManagedEntityUtils.SetPrimaryKey(operacaoFormacaoPreco, EncryptUtils.Decrypt(FormaterUtils.FormatString(HiddenOperacaoPrimaryKey.StatelessValue)));

            // This item is built only to obtain its PrimaryKey from the operation, table and
            // package, which is then used to look up the stored item.
            var formacaoPrecoItemEntrada = new OperacaoFormacaoPrecoItemVO()
            {
                OperacaoFormacaoPreco = operacaoFormacaoPreco,
                TabelaPreco = tabelaPrecoPadrao,
                ProdutoEmbalagem = embalagemSelecionada
            };

            // A null result means the operation has no item for this package yet. Every "new
            // package" branch below keys on this null.
            var formacaoPrecoItemNota = GetOperacaoFormacaoPrecoItem(formacaoPrecoItemEntrada.PrimaryKey, null);
            // Held as the base type so that, when no stored item exists, the same variable can
            // take a freshly built base object.
            FormacaoPrecoBaseVO formacaoPrecoBaseItemNota = formacaoPrecoItemNota;

            var tabelaPrecoDois = new TabelaPrecoVO();
            // Only the Id is requested. The result is null when no price table with Id 2 exists,
            // and that null skips both the table 2 price lookup and the sale-price reset at the
            // end.
            tabelaPrecoDois = EntityUtils.GetEntityByCriteria<TabelaPrecoVO>(tabelaPrecoDois,
                ExpressionList.New(
                    () => tabelaPrecoDois.Id
                ),
                DetachedCriteria.New(
                    () => tabelaPrecoDois.Id == 2
                )
            );

            // This stays null when table 2 does not exist or has no price for the selected
            // package.
            FormacaoPrecoVO formacaoPrecoDois = null;
            if(tabelaPrecoDois != null)
            {
                formacaoPrecoDois = new FormacaoPrecoVO();
                // Only the sale price is requested, since that is the only value read from this
                // record.
                formacaoPrecoDois = EntityUtils.GetEntityByCriteria<FormacaoPrecoVO>(formacaoPrecoDois,
                    ExpressionList.New(
                        () => formacaoPrecoDois.PrecoVenda
                    ),
                    DetachedCriteria.New(
                        () => formacaoPrecoDois.TabelaPreco.Id == tabelaPrecoDois.Id,
                        () => formacaoPrecoDois.ProdutoEmbalagem.Id == embalagemSelecionada.Id
                    )
                );
            }

            //FORMACOES PRECO ANTERIOR            
            if (formacaoPrecoAnterior != null)
            {
                // The renderer formats the current sale price as a decimal in bold white 14-point
                // text for the window title.
                var text = new CustomTextRenderer()
                {
                    Color = ColorTranslator.FromHtml("#FFFFFF"),
                    FontSize = 14,
                    FontWeight = FontWeight.Bold,
                    TextRenderer = new DoubleRenderer()
                };

                windowFormacaoPrecoSimplificada.Title = string.Format("Formação de Preço - Preço Atual: {0}", text.Print(formacaoPrecoAnterior.PrecoVenda));

                // The table 2 record may be null here when the table or its price for this package
                // is absent.
                CarregarFormacaoPrecoSimplificadaAnterior(formacaoPrecoAnterior, formacaoPrecoDois);
            }
            else
            {
                windowFormacaoPrecoSimplificada.Title = string.Format("Formação de Preço");
            }

            // FORMACAO PRECO NOVA
            if (formacaoPrecoBaseItemNota == null)
            {
                // The tax rule of the origin item's package is used, not the selected package's.
                // The module-specific rule is preferred, and the general rule is the fallback.
                var regraTributaria = formacaoPrecoItemOrigem.ProdutoEmbalagem.RegraTributariaModuloCalreLia ?? formacaoPrecoItemOrigem.ProdutoEmbalagem.RegraTributaria;

                // Only output tax percentages are seeded from the rule. Every other sale-side
                // value stays at its default until it is recalculated.
                formacaoPrecoBaseItemNota = new FormacaoPrecoBaseVO()
                {
                    AliquotaIcmsSaidaPercentual = regraTributaria.AliquotaIcmsSaida,
                    AliquotaReducaoIcmsSaidaPercentual = regraTributaria.AliquotaReducaoIcmsSaida,
                    AliquotaReducaoIcmsStSaidaPercentual = regraTributaria.AliquotaReducaoIcmsStSaida,
                    AliquotaIcmsStSaidaPercentual = regraTributaria.AliquotaIcmsStSaida,
                    MvaSaidaPercentual = regraTributaria.MvaSaida,
                    AliquotaIpiSaidaPercentual = regraTributaria.AliquotaIpiSaida,
                    AliquotaPisSaidaPercentual = regraTributaria.AliquotaPisSaida,
                    AliquotaCofinsSaidaPercentual = regraTributaria.AliquotaCofinsSaida,
                };

                if (formacaoPrecoAnterior != null)
                {
                    // Keeps the markup of the current price, so the recalculation starts from the
                    // margin already in use.
                    formacaoPrecoBaseItemNota.MarkUpPercentual = formacaoPrecoAnterior.MarkUpPercentual;
                }
            }

            // Entry values come from the stored item first, then the origin item's base, and
            // finally an empty object, so this source is never null.
            var formacaoPrecoBase_NovoNota = formacaoPrecoItemNota ?? formacaoPrecoBase ?? new FormacaoPrecoBaseVO();
            // Purchase-side fields are copied from the entry source above, while sale-side fields
            // come from the stored item or the object built from the tax rule.
            var formacaoPrecoNota = new OperacaoFormacaoPrecoItemVO()
            {
                PrecoCompra = formacaoPrecoBase_NovoNota.PrecoCompra,
                FreteValorEntradaPercentual = formacaoPrecoBase_NovoNota.FreteValorEntradaPercentual,
                OutrasDespesasEntradaPercentual = formacaoPrecoBase_NovoNota.OutrasDespesasEntradaPercentual,
                DescontoValorEntradaPercentual = formacaoPrecoBase_NovoNota.DescontoValorEntradaPercentual,
                AliquotaIcmsEntradaPercentual = formacaoPrecoBase_NovoNota.AliquotaIcmsEntradaPercentual,
                IcmsDesoneradoEntradaPercentual = formacaoPrecoBase_NovoNota.IcmsDesoneradoEntradaPercentual,
                AliquotaIcmsStCreditoEntradaPercentual = formacaoPrecoBase_NovoNota.AliquotaIcmsStCreditoEntradaPercentual,
                AliquotaReducaoIcmsEntradaPercentual = formacaoPrecoBase_NovoNota.AliquotaReducaoIcmsEntradaPercentual,
                AliquotaReducaoIcmsStEntradaPercentual = formacaoPrecoBase_NovoNota.AliquotaReducaoIcmsStEntradaPercentual,
                AliquotaIcmsStEntradaPercentual = formacaoPrecoBase_NovoNota.AliquotaIcmsStEntradaPercentual,
                MvaEntradaPercentual = formacaoPrecoBase_NovoNota.MvaEntradaPercentual,
                AliquotaIpiEntradaPercentual = formacaoPrecoBase_NovoNota.AliquotaIpiEntradaPercentual,
                AliquotaPisEntradaPercentual = formacaoPrecoBase_NovoNota.AliquotaPisEntradaPercentual,
                AliquotaCofinsEntradaPercentual = formacaoPrecoBase_NovoNota.AliquotaCofinsEntradaPercentual,
                PrecoEfetivoDeCompra = formacaoPrecoBase_NovoNota.PrecoEfetivoDeCompra,
                PrecoCusto = formacaoPrecoBase_NovoNota.PrecoCusto,
                FreteValorEntradaValor = formacaoPrecoBase_NovoNota.FreteValorEntradaValor,
                OutrasDespesasEntradaValor = formacaoPrecoBase_NovoNota.OutrasDespesasEntradaValor,
                DescontoValorEntradaValor = formacaoPrecoBase_NovoNota.DescontoValorEntradaValor,
                AliquotaIcmsEntradaValor = formacaoPrecoBase_NovoNota.AliquotaIcmsEntradaValor,
                IcmsDesoneradoEntradaValor = formacaoPrecoBase_NovoNota.IcmsDesoneradoEntradaValor,
                AliquotaIcmsStCreditoEntradaValor = formacaoPrecoBase_NovoNota.AliquotaIcmsStCreditoEntradaValor,
                AliquotaReducaoIcmsEntradaValor = formacaoPrecoBase_NovoNota.AliquotaReducaoIcmsEntradaValor,
                AliquotaReducaoIcmsStEntradaValor = formacaoPrecoBase_NovoNota.AliquotaReducaoIcmsStEntradaValor,
                AliquotaIcmsStEntradaValor = formacaoPrecoBase_NovoNota.AliquotaIcmsStEntradaValor,
                MvaEntradaValor = formacaoPrecoBase_NovoNota.MvaEntradaValor,
                PautaEntradaValor = formacaoPrecoBase_NovoNota.PautaEntradaValor,
                FcpStEntradaValor = formacaoPrecoBase_NovoNota.FcpStEntradaValor,
                AliquotaIpiEntradaValor = formacaoPrecoBase_NovoNota.AliquotaIpiEntradaValor,
                AliquotaPisEntradaValor = formacaoPrecoBase_NovoNota.AliquotaPisEntradaValor,
                AliquotaCofinsEntradaValor = formacaoPrecoBase_NovoNota.AliquotaCofinsEntradaValor,
                FreteFaturamentoEntradaValor = formacaoPrecoBase_NovoNota.FreteFaturamentoEntradaValor,
                ImpostosFaturamentoEntradaValor = formacaoPrecoBase_NovoNota.ImpostosFaturamentoEntradaValor,
                OutrosFaturamentoEntradaValor = formacaoPrecoBase_NovoNota.OutrosFaturamentoEntradaValor,
                ImpostoRendaSaidaPercentual = formacaoPrecoBaseItemNota.ImpostoRendaSaidaPercentual,
                AliquotaCsllSaidaPercentual = formacaoPrecoBaseItemNota.AliquotaCsllSaidaPercentual,
                AliquotaCppSaidaPercentual = formacaoPrecoBaseItemNota.AliquotaCppSaidaPercentual,
                AliquotaIcmsSaidaPercentual = formacaoPrecoBaseItemNota.AliquotaIcmsSaidaPercentual,
                AliquotaReducaoIcmsSaidaPercentual = formacaoPrecoBaseItemNota.AliquotaReducaoIcmsSaidaPercentual,
                AliquotaReducaoIcmsStSaidaPercentual = formacaoPrecoBaseItemNota.AliquotaReducaoIcmsStSaidaPercentual,
                AliquotaIcmsStSaidaPercentual = formacaoPrecoBaseItemNota.AliquotaIcmsStSaidaPercentual,
                MvaSaidaPercentual = formacaoPrecoBaseItemNota.MvaSaidaPercentual,
                AliquotaIpiSaidaPercentual = formacaoPrecoBaseItemNota.AliquotaIpiSaidaPercentual,
                AliquotaPisSaidaPercentual = formacaoPrecoBaseItemNota.AliquotaPisSaidaPercentual,
                AliquotaCofinsSaidaPercentual = formacaoPrecoBaseItemNota.AliquotaCofinsSaidaPercentual,
                CustoFuncionalPercentual = formacaoPrecoBaseItemNota.CustoFuncionalPercentual,
                ComissaoSaidaPercentual = formacaoPrecoBaseItemNota.ComissaoSaidaPercentual,
                LucroPercentual = formacaoPrecoBaseItemNota.LucroPercentual,
                LucroAtacadoPercentual = formacaoPrecoBaseItemNota.LucroAtacadoPercentual,
                ImpostoRendaSaidaValor = formacaoPrecoBaseItemNota.ImpostoRendaSaidaValor,
                AliquotaCsllSaidaValor = formacaoPrecoBaseItemNota.AliquotaCsllSaidaValor,
                AliquotaCppSaidaValor = formacaoPrecoBaseItemNota.AliquotaCppSaidaValor,
                AliquotaIcmsSaidaValor = formacaoPrecoBaseItemNota.AliquotaIcmsSaidaValor,
                AliquotaReducaoIcmsSaidaValor = formacaoPrecoBaseItemNota.AliquotaReducaoIcmsSaidaValor,
                AliquotaReducaoIcmsStSaidaValor = formacaoPrecoBaseItemNota.AliquotaReducaoIcmsStSaidaValor,
                AliquotaIcmsStSaidaValor = formacaoPrecoBaseItemNota.AliquotaIcmsStSaidaValor,
                MvaSaidaValor = formacaoPrecoBaseItemNota.MvaSaidaValor,
                PautaSaidaValor = formacaoPrecoBaseItemNota.PautaSaidaValor,
                AliquotaIpiSaidaValor = formacaoPrecoBaseItemNota.AliquotaIpiSaidaValor,
                AliquotaPisSaidaValor = formacaoPrecoBaseItemNota.AliquotaPisSaidaValor,
                AliquotaCofinsSaidaValor = formacaoPrecoBaseItemNota.AliquotaCofinsSaidaValor,
                CustoFuncionalValor = formacaoPrecoBaseItemNota.CustoFuncionalValor,
                ComissaoSaidaValor = formacaoPrecoBaseItemNota.ComissaoSaidaValor,
                LucroValor = formacaoPrecoBaseItemNota.LucroValor,
                LucroAtacadoValor = formacaoPrecoBaseItemNota.LucroAtacadoValor,
                PrecoVenda = formacaoPrecoBaseItemNota.PrecoVenda,
                QtdeMinimaPrecoAtacado = formacaoPrecoBaseItemNota.QtdeMinimaPrecoAtacado,
                PrecoAtacado = formacaoPrecoBaseItemNota.PrecoAtacado,
                PrecoEquilibrio = formacaoPrecoBaseItemNota.PrecoEquilibrio,
                PrecoEquilibrioFiscal = formacaoPrecoBaseItemNota.PrecoEquilibrioFiscal,
                MarkUpPercentual = formacaoPrecoBaseItemNota.MarkUpPercentual,
                MarkUpPrecoCompraPercentual = formacaoPrecoBaseItemNota.MarkUpPrecoCompraPercentual
            };

            // The factor stays 1 when a stored item exists, because its values already belong to
            // the selected package.
            var qtdeEmbalagemConversao = 1m;

            //EMBALAGEM NOVA
            if (formacaoPrecoItemNota == null)
            {
                // For a new package, values are scaled from the origin package to the selected
                // one. For example, with 6 units in the origin package and 12 in the selected one,
                // the factor is 2; from 12 to 6 it is 0.5.
                qtdeEmbalagemConversao = embalagemSelecionada.QtdeEmbalagem / formacaoPrecoItemOrigem.ProdutoEmbalagem.QtdeEmbalagem;
            }

            // The panel receives the conversion factor alongside the unscaled values.
            CarregarFormacaoPrecoSimplificadaNovo(formacaoPrecoNota, qtdeEmbalagemConversao);

            // The warning applies only to a package that has no stored item but already has a
            // current price to compare against.
            if (formacaoPrecoItemNota == null && formacaoPrecoAnterior != null)
            {
                // Both sides are rounded to 2 decimals before comparing. For example, a purchase
                // price of 4.995 with factor 2 gives 9.99, which is below a current 10.00 and
                // raises the warning. The warning does not stop loading.
                if (MathUtils.RoundD(formacaoPrecoNota.PrecoCompra * qtdeEmbalagemConversao, 2) < MathUtils.RoundD(formacaoPrecoAnterior.PrecoCompra, 2))
                {
                    ControlUtils.ShowNotificationError(
                        "O preço de compra da nota fiscal é menor que o preço atual faturado.",
                        null,
                        0
                    );
                }
            }

            // Recalculation and price reset happen only for a new package, so a stored item is
            // shown exactly as it was saved.
            if (formacaoPrecoItemNota == null)
            {
                // The calculation works from the values just loaded into the new panel, so it must
                // follow the load above.
                CalcularValoresSimplificadaNovo();

                // The sale-price reset below runs only when price table 2 exists.
                if (tabelaPrecoDois != null)
                {
                    if (formacaoPrecoAnterior != null)
                    {
                        // This reads the cost produced by the calculation just run.
                        var custoAtual = txtPrecoCustoSimplificadaNovo.GetDecimalValue();

                        // The calculated sale price is overwritten by the current price, in both
                        // the suggested field and the final field.
                        txtPrecoVendaSugeridoSimplificadaNovo.SetTextValue(formacaoPrecoAnterior.PrecoVenda);
                        txtPrecoVendaSimplificadaNovo.SetTextValue(formacaoPrecoAnterior.PrecoVenda);

                        // A zero or negative cost skips the markup update, which also avoids
                        // dividing by zero. In that case the markup fields keep their calculated
                        // values.
                        if (custoAtual > 0)
                        {
                            // The markup is derived back from the price. For example, a cost of 8
                            // and a current price of 10 give a markup value of 2 and a percentage
                            // of 2 × 100 / 8 = 25.
                            var valorMarkUp = formacaoPrecoAnterior.PrecoVenda - custoAtual;
                            var percentualMarkup = (valorMarkUp * 100) / custoAtual;
                            txtMarkUpPercentualSimplificadaNovo.SetTextValue(percentualMarkup);
                            txtMarkUpValorSimplificadaNovo.SetTextValue(valorMarkUp);
                        }
                    }

                    if (formacaoPrecoDois != null)
                    {
                        // Shows the table 2 price in the new panel when that price exists for this
                        // package.
                        txtPrecoVendaTabelaDoisSimplificadaNovo.SetTextValue(formacaoPrecoDois.PrecoVenda);
                    }
                }
            }
        }
    }
}
