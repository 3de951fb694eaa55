/*
 * Loads the simplified price-formation window for one selected package by combining the package
 * record, the purchase line held in hidden fields, the current price in the company's default
 * price table and the price in table 2. The cost side comes from a saved formation item when one
 * exists, otherwise from GetFormacaoPrecoBase. The sale-side tax rates come from the saved item
 * or, failing that, from the package's tax rule. The old panels are cleared first, then filled by
 * CarregarFormacaoPrecoSimplificadaAnterior and CarregarFormacaoPrecoSimplificadaNovo. For a new
 * formation only, CalcularValoresSimplificadaNovo runs, and the current sale price and its markup
 * are then written over the computed fields.
 */
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Enum;
using PelnoDex.Web.UI.Rendering;
using System.Drawing;
using System.Web.UI;
using Ext.Net;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Util;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Compra;

namespace PelnoDex.Web.Operacoes.Compra
{
    public partial class FrmOperacaoFormacaoPreco : WPGenerica
    {
        /// <summary>
        /// Builds the "new" and "previous" pricing panels for the package whose key is
        /// selectedValue, or for the combo's selection when no key is passed. It stops with an
        /// error notification, before anything is cleared, when the company has no default price
        /// table, so the window keeps whatever it showed before.
        /// </summary>
        private void ProcessarCarregamentoPrecoCompletoFormacaoSimplificada(string selectedValue = null)
        {
            selectedValue = selectedValue ?? cmbEmbalagensFormacaoSimplificada.SelectedItem.Value;
            var embalagemSelecionada = new ProdutoEmbalagemVO();
            // Fetches the package by its keys, asking only for the listed properties; the product
            // description, unit abbreviation and commission values used later must be among them.
            embalagemSelecionada = embalagemSelecionada.GetEntityByCriteria(ExpressionList.New(() => embalagemSelecionada.Id,
                                                                                               () => embalagemSelecionada.QtdeEmbalagem,
                                                                                               () => embalagemSelecionada.Comissao,
                                                                                               () => embalagemSelecionada.Descricao,
                                                                                               () => embalagemSelecionada.Produto.Descricao,
                                                                                               () => embalagemSelecionada.ProdutoUnidade.Sigla,
                                                                                               () => embalagemSelecionada.Produto.ComissaoNaVendaPercentual),
                                                                            DetachedCriteria.NewFromKeys<ProdutoEmbalagemVO>(embalagemSelecionada, selectedValue));

            // Shows the fetched package in the search field without triggering a new search.
            txtProdutoEmbalagemFormacaoSimplificada.SearchEntityWithoutSearch(embalagemSelecionada);

            var empresa = PageUtils.GetEmpresaVWLogada(Page);
            var tabelaPrecoPadrao = Business.Preferencias.Empresa.Cadastro.PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresa);

            // This check comes before the clearing calls below, so an early return leaves the
            // previous panels untouched.
            if (tabelaPrecoPadrao == null)
            {
                ControlUtils.ShowNotificationError("É necessário configurar uma tabela de preço padrão.");
                return;
            }

            var compraNaoFiscalItem = new CompraNaoFiscalItemVO();
            // Rebuilds the purchase line from the decrypted hidden-field value, filling only the
            // listed paths; the package quantity and RegraTributaria read later depend on them.
            compraNaoFiscalItem = compraNaoFiscalItem.FillEntity(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenOperacaoItemSimplificadaNovo.StatelessValue)),
                                                                 ExpressionList.New(() => compraNaoFiscalItem,
                                                                                    () => compraNaoFiscalItem.ProdutoEmbalagem.Id,
                                                                                    () => compraNaoFiscalItem.ProdutoEmbalagem.Descricao,
                                                                                    () => compraNaoFiscalItem.ProdutoEmbalagem.QtdeEmbalagem,
                                                                                    () => compraNaoFiscalItem.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                                                                                    () => compraNaoFiscalItem.ProdutoEmbalagem.Produto.Id,
                                                                                    () => compraNaoFiscalItem.ProdutoEmbalagem.Produto.Descricao,
                                                                                    () => compraNaoFiscalItem.ProdutoEmbalagem.RegraTributaria));

            // Both panels are emptied before loading so that values from a previously selected
            // package cannot remain when the new lookups return null.
            LimparFormacaoPrecoSimplificadaAnterior();
            LimparFormacaoPrecoSimplificadaNovo();

            var formacaoPrecoAnterior = new FormacaoPrecoVO();
            // Current price record for the default table and the selected package; null when the
            // package has never been priced in that table.
            formacaoPrecoAnterior = formacaoPrecoAnterior.GetEntityByCriteria(ExpressionList.New(() => formacaoPrecoAnterior),
            DetachedCriteria.New(() => formacaoPrecoAnterior.TabelaPreco.Id == tabelaPrecoPadrao.Id,
                                 () => formacaoPrecoAnterior.ProdutoEmbalagem.Id == embalagemSelecionada.Id));

            // Cost base derived from the purchase line; it may be null, which the fallback chain
            // further down allows for.
            var precoCusto = GetFormacaoPrecoBase(compraNaoFiscalItem);

            var operacaoFormacaoPreco = new OperacaoFormacaoPrecoVO();
            // The parent operation gets its key from the decrypted hidden-field value, so the item
            // built below can produce a composite key.
            ManagedEntityUtils.SetPrimaryKey(operacaoFormacaoPreco, EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenOperacaoOrigemPrimaryKey.StatelessValue)));

            var formacaoPrecoItem = new OperacaoFormacaoPrecoItemVO
            {
                OperacaoFormacaoPreco = operacaoFormacaoPreco,
                TabelaPreco = tabelaPrecoPadrao,
                ProdutoEmbalagem = embalagemSelecionada
            };

            // The item built above is used only to supply PrimaryKey; the returned saved item
            // replaces it and is null when no formation was stored for this operation, table and
            // package.
            formacaoPrecoItem = GetCompraNaoFiscalFormacaoPrecoItem(formacaoPrecoItem.PrimaryKey, null);

            // When a saved item exists, the sale-side values come from it; otherwise this stays
            // null and is built from the tax rule below.
            FormacaoPrecoBaseVO formacaoPrecoFiscal = formacaoPrecoItem;

            var tabelaPrecoDois = new TabelaPrecoVO();
            // Only the Id is requested, because the lookup serves as an existence check before the
            // table 2 price query.
            tabelaPrecoDois = tabelaPrecoDois.GetEntityByCriteria(ExpressionList.New(() => tabelaPrecoDois.Id),
            DetachedCriteria.New(() => tabelaPrecoDois.Id == 2));

            // This stays null when table 2 does not exist or has no price for the selected package.
            FormacaoPrecoVO formacaoPrecoDois = null;

            if (tabelaPrecoDois != null)
            {
                formacaoPrecoDois = new FormacaoPrecoVO();
                formacaoPrecoDois = formacaoPrecoDois.GetEntityByCriteria(ExpressionList.New(() => formacaoPrecoDois.PrecoVenda),
                DetachedCriteria.New(() => formacaoPrecoDois.TabelaPreco.Id == tabelaPrecoDois.Id,
                                     () => formacaoPrecoDois.ProdutoEmbalagem.Id == embalagemSelecionada.Id));
            }

            // With a current price, the window title shows it as a white, bold, size-14 number and
            // the previous panel is filled from it; table 2 may still be null.
            if (formacaoPrecoAnterior != null)
            {
                windowFormacaoPrecoSimplificada.Title = string.Format("Formação de Preço - Preço Atual: {0}",
                    new CustomTextRenderer
                    {
                        Color = ColorTranslator.FromHtml("#FFFFFF"),
                        FontSize = 14m,
                        FontWeight = FontWeight.Bold,
                        TextRenderer = new DoubleRenderer()
                    }.Print(formacaoPrecoAnterior.PrecoVenda));

                CarregarFormacaoPrecoSimplificadaAnterior(formacaoPrecoAnterior, formacaoPrecoDois);
            }
            else
            {
                windowFormacaoPrecoSimplificada.Title = string.Format("Formação de Preço");

            }

            // No saved item: the eight sale rates come from the package's tax rule, and every
            // other sale-side field keeps its default.
            if (formacaoPrecoFiscal == null)
            {
                var regraTributaria = compraNaoFiscalItem.ProdutoEmbalagem.RegraTributaria;

                formacaoPrecoFiscal = new FormacaoPrecoBaseVO
                {
                    AliquotaIcmsSaidaPercentual = regraTributaria.AliquotaIcmsSaida,
                    AliquotaReducaoIcmsSaidaPercentual = regraTributaria.AliquotaReducaoIcmsSaida,
                    AliquotaReducaoIcmsStSaidaPercentual = regraTributaria.AliquotaReducaoIcmsStSaida,
                    AliquotaIcmsStSaidaPercentual = regraTributaria.AliquotaIcmsStSaida,
                    MvaSaidaPercentual = regraTributaria.MvaSaida,
                    AliquotaIpiSaidaPercentual = regraTributaria.AliquotaIpiSaida,
                    AliquotaPisSaidaPercentual = regraTributaria.AliquotaPisSaida,
                    AliquotaCofinsSaidaPercentual = regraTributaria.AliquotaCofinsSaida
                };

                // The markup percentage is carried over from the current price so that the new
                // formation starts from the same margin.
                if (formacaoPrecoAnterior != null)
                {
                    formacaoPrecoFiscal.MarkUpPercentual = formacaoPrecoAnterior.MarkUpPercentual;
                }
            }

            // Precedence is saved item, then computed cost base, then an empty object, so the
            // initializer below never reads from null; when a saved item exists, both sources are
            // that same item.
            precoCusto = formacaoPrecoItem ?? precoCusto ?? new FormacaoPrecoBaseVO();

            // Entry-side (cost) fields are copied from precoCusto and sale-side fields from
            // formacaoPrecoFiscal into a fresh item used only to feed the panel.
            var formacaoPrecoNova = new OperacaoFormacaoPrecoItemVO
            {
                PrecoCompra = precoCusto.PrecoCompra,
                FreteValorEntradaPercentual = precoCusto.FreteValorEntradaPercentual,
                OutrasDespesasEntradaPercentual = precoCusto.OutrasDespesasEntradaPercentual,
                DescontoValorEntradaPercentual = precoCusto.DescontoValorEntradaPercentual,
                AliquotaIcmsEntradaPercentual = precoCusto.AliquotaIcmsEntradaPercentual,
                IcmsDesoneradoEntradaPercentual = precoCusto.IcmsDesoneradoEntradaPercentual,
                AliquotaIcmsStCreditoEntradaPercentual = precoCusto.AliquotaIcmsStCreditoEntradaPercentual,
                AliquotaReducaoIcmsEntradaPercentual = precoCusto.AliquotaReducaoIcmsEntradaPercentual,
                AliquotaReducaoIcmsStEntradaPercentual = precoCusto.AliquotaReducaoIcmsStEntradaPercentual,
                AliquotaIcmsStEntradaPercentual = precoCusto.AliquotaIcmsStEntradaPercentual,
                MvaEntradaPercentual = precoCusto.MvaEntradaPercentual,
                PautaEntradaValor = precoCusto.PautaEntradaValor,
                AliquotaIpiEntradaPercentual = precoCusto.AliquotaIpiEntradaPercentual,
                AliquotaPisEntradaPercentual = precoCusto.AliquotaPisEntradaPercentual,
                AliquotaCofinsEntradaPercentual = precoCusto.AliquotaCofinsEntradaPercentual,
                PrecoCusto = precoCusto.PrecoCusto,

                FreteValorEntradaValor = precoCusto.FreteValorEntradaValor,
                OutrasDespesasEntradaValor = precoCusto.OutrasDespesasEntradaValor,
                DescontoValorEntradaValor = precoCusto.DescontoValorEntradaValor,
                AliquotaIcmsEntradaValor = precoCusto.AliquotaIcmsEntradaValor,
                IcmsDesoneradoEntradaValor = precoCusto.IcmsDesoneradoEntradaValor,
                AliquotaIcmsStCreditoEntradaValor = precoCusto.AliquotaIcmsStCreditoEntradaValor,
                AliquotaReducaoIcmsEntradaValor = precoCusto.AliquotaReducaoIcmsEntradaValor,
                AliquotaReducaoIcmsStEntradaValor = precoCusto.AliquotaReducaoIcmsStEntradaValor,
                AliquotaIcmsStEntradaValor = precoCusto.AliquotaIcmsStEntradaValor,
                MvaEntradaValor = precoCusto.MvaEntradaValor,
                AliquotaIpiEntradaValor = precoCusto.AliquotaIpiEntradaValor,
                AliquotaPisEntradaValor = precoCusto.AliquotaPisEntradaValor,
                AliquotaCofinsEntradaValor = precoCusto.AliquotaCofinsEntradaValor,
                FreteFaturamentoEntradaValor = precoCusto.FreteFaturamentoEntradaValor,
                ImpostosFaturamentoEntradaValor = precoCusto.ImpostosFaturamentoEntradaValor,
                OutrosFaturamentoEntradaValor = precoCusto.OutrosFaturamentoEntradaValor,

                ImpostoRendaSaidaPercentual = formacaoPrecoFiscal.ImpostoRendaSaidaPercentual,
                AliquotaCsllSaidaPercentual = formacaoPrecoFiscal.AliquotaCsllSaidaPercentual,
                AliquotaCppSaidaPercentual = formacaoPrecoFiscal.AliquotaCppSaidaPercentual,
                AliquotaIcmsSaidaPercentual = formacaoPrecoFiscal.AliquotaIcmsSaidaPercentual,
                AliquotaReducaoIcmsSaidaPercentual = formacaoPrecoFiscal.AliquotaReducaoIcmsSaidaPercentual,
                AliquotaReducaoIcmsStSaidaPercentual = formacaoPrecoFiscal.AliquotaReducaoIcmsStSaidaPercentual,
                AliquotaIcmsStSaidaPercentual = formacaoPrecoFiscal.AliquotaIcmsStSaidaPercentual,
                MvaSaidaPercentual = formacaoPrecoFiscal.MvaSaidaPercentual,
                AliquotaIpiSaidaPercentual = formacaoPrecoFiscal.AliquotaIpiSaidaPercentual,
                AliquotaPisSaidaPercentual = formacaoPrecoFiscal.AliquotaPisSaidaPercentual,
                AliquotaCofinsSaidaPercentual = formacaoPrecoFiscal.AliquotaCofinsSaidaPercentual,
                CustoFuncionalPercentual = formacaoPrecoFiscal.CustoFuncionalPercentual,
                ComissaoSaidaPercentual = formacaoPrecoFiscal.ComissaoSaidaPercentual,
                LucroPercentual = formacaoPrecoFiscal.LucroPercentual,
                LucroAtacadoPercentual = formacaoPrecoFiscal.LucroAtacadoPercentual,

                ImpostoRendaSaidaValor = formacaoPrecoFiscal.ImpostoRendaSaidaValor,
                AliquotaCsllSaidaValor = formacaoPrecoFiscal.AliquotaCsllSaidaValor,
                AliquotaCppSaidaValor = formacaoPrecoFiscal.AliquotaCppSaidaValor,
                AliquotaIcmsSaidaValor = formacaoPrecoFiscal.AliquotaIcmsSaidaValor,
                AliquotaReducaoIcmsSaidaValor = formacaoPrecoFiscal.AliquotaReducaoIcmsSaidaValor,
                AliquotaReducaoIcmsStSaidaValor = formacaoPrecoFiscal.AliquotaReducaoIcmsStSaidaValor,
                AliquotaIcmsStSaidaValor = formacaoPrecoFiscal.AliquotaIcmsStSaidaValor,
                MvaSaidaValor = formacaoPrecoFiscal.MvaSaidaValor,
                PautaSaidaValor = formacaoPrecoFiscal.PautaSaidaValor,
                AliquotaIpiSaidaValor = formacaoPrecoFiscal.AliquotaIpiSaidaValor,
                AliquotaPisSaidaValor = formacaoPrecoFiscal.AliquotaPisSaidaValor,
                AliquotaCofinsSaidaValor = formacaoPrecoFiscal.AliquotaCofinsSaidaValor,
                CustoFuncionalValor = formacaoPrecoFiscal.CustoFuncionalValor,
                ComissaoSaidaValor = formacaoPrecoFiscal.ComissaoSaidaValor,
                LucroValor = formacaoPrecoFiscal.LucroValor,
                LucroAtacadoValor = formacaoPrecoFiscal.LucroAtacadoValor,
                PrecoVenda = formacaoPrecoFiscal.PrecoVenda,
                QtdeMinimaPrecoAtacado = formacaoPrecoFiscal.QtdeMinimaPrecoAtacado,
                PrecoAtacado = formacaoPrecoFiscal.PrecoAtacado,

                PrecoEquilibrio = formacaoPrecoFiscal.PrecoEquilibrio,
                PrecoEquilibrioFiscal = formacaoPrecoFiscal.PrecoEquilibrioFiscal,
                MarkUpPercentual = formacaoPrecoFiscal.MarkUpPercentual,
                MarkUpPrecoCompraPercentual = formacaoPrecoFiscal.MarkUpPrecoCompraPercentual
            };

            // The multiplier stays 1 for a saved item, whose values already belong to the selected
            // package.
            var multiplicador = decimal.One;

            if (formacaoPrecoItem == null)
            {
                // Converts purchase-package values to the selected package; e.g. a selected
                // package of 12 against a purchased package of 6 gives 2.
                multiplicador = embalagemSelecionada.QtdeEmbalagem.ToDecimal() / compraNaoFiscalItem.ProdutoEmbalagem.QtdeEmbalagem.ToDecimal();
            }

            CarregarFormacaoPrecoSimplificadaNovo(formacaoPrecoNova, multiplicador);

            // This check runs only for a new formation when a current price exists; it warns
            // without stopping the load.
            if (formacaoPrecoItem == null && formacaoPrecoAnterior != null)
            {
                // Prices are compared after rounding to two places, so 10.004 against 10.00
                // compares 10.00 with 10.00 and shows no warning.
                if (formacaoPrecoNova.PrecoCompra.RoundD(2) < formacaoPrecoAnterior.PrecoCompra.RoundD(2))
                {
                    ControlUtils.ShowNotificationError("O preço de compra da nota fiscal é menor que o preço atual faturado.");
                }
            }

            if (formacaoPrecoItem == null)
            {
                // The values below are set after this calculation so that it does not overwrite
                // the sale price and markup carried over from the current price.
                CalcularValoresSimplificadaNovo(true);

                // The current price is carried over when it exists, and the table 2 price is shown
                // when it exists.
                if (formacaoPrecoAnterior != null || formacaoPrecoDois != null)
                {
                    if (formacaoPrecoAnterior != null)
                    {
                        // The cost is read after the calculation, from the panel, so the markup
                        // reflects the recalculated cost.
                        var precoCustoAnterior = txtPrecoCustoSimplificadaNovo.GetDecimalValue();
                        txtPrecoVendaSugeridoSimplificadaNovo.SetTextValue(formacaoPrecoAnterior.PrecoVenda);
                        txtPrecoVendaSimplificadaNovo.SetTextValue(formacaoPrecoAnterior.PrecoVenda);

                        // A zero or negative cost skips the markup fields, which avoids dividing
                        // by zero; e.g. sale 15 and cost 10 give value 5 and percentage 50.
                        if (precoCustoAnterior > decimal.Zero)
                        {
                            var result = formacaoPrecoAnterior.PrecoVenda - precoCustoAnterior;
                            var percentual = (result * 100m) / precoCustoAnterior;
                            txtMarkUpPercentualSimplificadaNovo.SetTextValue(percentual);
                            txtMarkUpValorSimplificadaNovo.SetTextValue(result);
                        }
                    }

                    if (formacaoPrecoDois != null)
                    {
                        // Table 2's sale price is shown for reference only; it takes no part in
                        // the calculation above.
                        txtPrecoVendaTabelaDoisSimplificadaNovo.SetTextValue(formacaoPrecoDois.PrecoVenda);
                    }

                }
            }
        }
    }
}
