/*
 * Recomputes stored purchase and cost prices from the items of one non-fiscal purchase and writes
 * them back one entity at a time. The operation key comes from a hidden field and is placed on the
 * page's CompraNaoFiscal object, which is created here if it is null. The purchase items are then
 * loaded with their price and tax fields. For each item, every default-table price row of the
 * item's product goes through the tax calculation, and then every package of that product gets a
 * new purchase price. Every money value is scaled by the ratio of package quantities and rounded
 * to two places before it is used or stored.
 */
#region

using System;
using System.Collections.Generic;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using System.Web.UI;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
#endregion

namespace PelnoDex.Web.Operacoes.Compra
{
    public partial class FrmOperacaoFormacaoPreco : WPGenerica
    {
        /// <summary>
        /// Recomputes purchase and cost prices in the default price table for every item of the
        /// current non-fiscal purchase, then sets the purchase price of every package of each
        /// item's product. Each entity is saved on its own, so a failure partway leaves earlier
        /// items and packages already updated.
        /// </summary>
        private void AtualizarPrecosCompra()
        {
            // Any exception from the lookups, the package division or a save leaves this block and
            // reaches the caller, and the success message is skipped.
            try
            {
                // The logged-in company is used for the fiscal regime and for the default price
                // table.
                var empresaVW = PageUtils.GetEmpresaVWLogada(Page);
                // The logged-in user is stamped on each price row as its last editor.
                var usuarioVO = PageUtils.GetUsuarioLogado(Page);
                // An object that is already set is reused, so its other fields stay as they were.
                // The item query below reads CompraNaoFiscal.Empresa.Id, so a company must already
                // be present on this object.
                CompraNaoFiscal = CompraNaoFiscal ?? new CompraNaoFiscalVO();
                // The key is decrypted from the hidden field's text and always overwrites the Id,
                // even on an object that was reused. This ties the items loaded below to the
                // operation held in that field.
                ManagedEntityUtils.SetPrimaryKey(CompraNaoFiscal, hiddenOperacaoPrimaryKey.StatelessValue.FormatString().Decrypt());
                // This instance only anchors the lambdas that name the columns and filters. It is
                // never saved.
                var compraNaoFiscalItemVO = new CompraNaoFiscalItemVO();
                // GetAll fills only the listed properties, so any item field read later must be in
                // this list. Package quantity and product Id are needed for the conversion factor
                // and the product lookups. The rows are filtered by both the purchase Id and the
                // company Id. If the purchase has no items, the loops never run and the success
                // message is still shown.
                IList<CompraNaoFiscalItemVO> listPreviewItem = EntityUtils.GetAll(compraNaoFiscalItemVO, ExpressionList.New(
                                                                                    () => compraNaoFiscalItemVO.ValorUnitarioBruto,
                                                                                    () => compraNaoFiscalItemVO.FreteValor,
                                                                                    () => compraNaoFiscalItemVO.OutrasDespesasValor,
                                                                                    () => compraNaoFiscalItemVO.DescontoValor,
                                                                                    () => compraNaoFiscalItemVO.IcmsPercentual,
                                                                                    () => compraNaoFiscalItemVO.IcmsDesoneradoValor,
                                                                                    () => compraNaoFiscalItemVO.ReducaoIcmsPercentual,
                                                                                    () => compraNaoFiscalItemVO.ReducaoIcmsStPercentual,
                                                                                    () => compraNaoFiscalItemVO.IcmsStCreditoPercentual,
                                                                                    () => compraNaoFiscalItemVO.IcmsStPercentual,
                                                                                    () => compraNaoFiscalItemVO.MvaPercentual,
                                                                                    () => compraNaoFiscalItemVO.PautaValor,
                                                                                    () => compraNaoFiscalItemVO.IpiPercentual,
                                                                                    () => compraNaoFiscalItemVO.PisPercentual,
                                                                                    () => compraNaoFiscalItemVO.CofinsPercentual,
                                                                                    () => compraNaoFiscalItemVO.ProdutoEmbalagem.QtdeEmbalagem,
                                                                                    () => compraNaoFiscalItemVO.ProdutoEmbalagem.Produto.Id),
                                                                              DetachedCriteria.New(
                                                                                    () => compraNaoFiscalItemVO.CompraNaoFiscal.Id == CompraNaoFiscal.Id,
                                                                                    () => compraNaoFiscalItemVO.CompraNaoFiscal.Empresa.Id == CompraNaoFiscal.Empresa.Id));
                
                var regimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(empresaVW, false).Id;
                // The default table is read once per run, and every price-row query filters on its
                // Id. Rows in other price tables are never touched.
                TabelaPrecoVO tabelaPrecoPadrao = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresaVW);
                // Each purchase item is handled independently, despite the variable's name. Its
                // values feed both the price rows and the package prices of its product.
                foreach (var notaFiscalFornecedorItem in listPreviewItem)
                {

                    // The instance serves only as the expression anchor for the query below.
                    var formacaoPrecoVO = new FormacaoPrecoVO();
                    // Rows are matched by product, not by the purchased package, so rows for every
                    // package size of the product are returned. Only the package Id and quantity
                    // are loaded; every other field written below is computed here and saved by
                    // its property name.
                    var listFormacaoPreco = EntityUtils.GetAll(formacaoPrecoVO,
                    ExpressionList.New(() => formacaoPrecoVO.ProdutoEmbalagem.Id,
                                       () => formacaoPrecoVO.ProdutoEmbalagem.QtdeEmbalagem),
                    DetachedCriteria.New(() => formacaoPrecoVO.ProdutoEmbalagem.Produto.Id == notaFiscalFornecedorItem.ProdutoEmbalagem.Produto.Id,
                                         () => formacaoPrecoVO.TabelaPreco.Id == tabelaPrecoPadrao.Id));
                    

                    // Each row receives its own conversion factor, so the rows for different
                    // package sizes of one product end up with different prices.
                    foreach (var formacaoPreco in listFormacaoPreco)
                    {
                        // Scales the item's per-package values to this price row's package size.
                        // Example: item bought in a package of 12 at 24.00, row package of 6 gives
                        // factor 0.5 and a purchase price of 12.00. A package quantity of zero on
                        // the purchased item makes this division fail.
                        decimal? fatorConversaoDecimal = formacaoPreco.ProdutoEmbalagem.QtdeEmbalagem.ToDecimal() / notaFiscalFornecedorItem.ProdutoEmbalagem.QtdeEmbalagem.ToDecimal();

                        formacaoPreco.UsuarioUltimaAlteracao = usuarioVO;
                        formacaoPreco.DataUltimaAlteracao = DateTime.Now;
                        // Rounded to two places before it is passed as PrecoInicial, so the tax
                        // calculation starts from the stored price, not the unrounded product.
                        formacaoPreco.PrecoCompra = MathUtils.RoundD(notaFiscalFornecedorItem.ValorUnitarioBruto * fatorConversaoDecimal, 2);
                        // Money amounts are multiplied by the factor and rounded, while
                        // percentages pass through unchanged because they do not depend on package
                        // size. Example: freight of 6.00 on a package of 12 becomes 3.00 for a row
                        // whose package holds 6, and an ICMS rate of 18 stays 18.
                        var tributacaoArgs = new TributacaoArgs
                        {
                            PrecoInicial = formacaoPreco.PrecoCompra,
                            PrecoVendaSugerido = 0.0M,
                            PrecoAtacadoSugerido = 0.0M,

                            ImpostoFreteValor = MathUtils.RoundD(notaFiscalFornecedorItem.FreteValor * fatorConversaoDecimal, 2),
                            ImpostoOutrasDespesasValor = MathUtils.RoundD(notaFiscalFornecedorItem.OutrasDespesasValor * fatorConversaoDecimal, 2),
                            ImpostoDescontosValor = MathUtils.RoundD(notaFiscalFornecedorItem.DescontoValor * fatorConversaoDecimal, 2),
                            ImpostoIcmsPercentual = notaFiscalFornecedorItem.IcmsPercentual,
                            ImpostoIcmsDesoneradoValor = MathUtils.RoundD(notaFiscalFornecedorItem.IcmsDesoneradoValor * fatorConversaoDecimal, 2),
                            ImpostoReducaoIcmsPercentual = notaFiscalFornecedorItem.ReducaoIcmsPercentual,
                            ImpostoReducaoIcmsStPercentual = notaFiscalFornecedorItem.ReducaoIcmsStPercentual,
                            ImpostoIcmsCreditoStPercentual = notaFiscalFornecedorItem.IcmsStCreditoPercentual,
                            ImpostoIcmsStPercentual = notaFiscalFornecedorItem.IcmsStPercentual,
                            ImpostoMvaStPercentual = notaFiscalFornecedorItem.MvaPercentual,
                            ImpostoPautaValor = MathUtils.RoundD(notaFiscalFornecedorItem.PautaValor * fatorConversaoDecimal, 2),
                            ImpostoIpiPercentual = notaFiscalFornecedorItem.IpiPercentual,
                            ImpostoPisPercentual = notaFiscalFornecedorItem.PisPercentual,
                            ImpostoCofinsPercentual = notaFiscalFornecedorItem.CofinsPercentual,
                            RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(empresaVW, false).Id
                        };



                        // Only the returned result is used afterwards. Its values and percentages
                        // are derived from the rounded initial price and the scaled amounts set
                        // above.
                        TributacaoResult tributacaoResult = TributacaoBusiness.CalcularValores(tributacaoArgs);

                        // Freight, other expenses and discounts are stored as the percentages
                        // returned by the calculation. They do not come from the purchase item,
                        // which only supplies the amounts.
                        formacaoPreco.FreteValorEntradaPercentual = tributacaoResult.ImpostoFretePercentual;
                        formacaoPreco.OutrasDespesasEntradaPercentual = tributacaoResult.ImpostoOutrasDespesasPercentual;
                        formacaoPreco.DescontoValorEntradaPercentual = tributacaoResult.ImpostoDescontosPercentual;
                        // Percentages that the tax calculation only consumes are taken straight
                        // from the purchase item; only freight, other expenses, discounts and
                        // exempted ICMS have their percentages taken from the result.
                        formacaoPreco.AliquotaIcmsEntradaPercentual = notaFiscalFornecedorItem.IcmsPercentual;
                        // The exempted ICMS percentage comes from the result, while its amount is
                        // the scaled input returned in ImpostoIcmsDesoneradoValor below.
                        formacaoPreco.IcmsDesoneradoEntradaPercentual = tributacaoResult.ImpostoIcmsDesoneradoPercentual;
                        formacaoPreco.AliquotaIcmsStCreditoEntradaPercentual = notaFiscalFornecedorItem.IcmsStCreditoPercentual;
                        formacaoPreco.AliquotaReducaoIcmsEntradaPercentual = notaFiscalFornecedorItem.ReducaoIcmsPercentual;
                        formacaoPreco.AliquotaReducaoIcmsStEntradaPercentual = notaFiscalFornecedorItem.ReducaoIcmsStPercentual;
                        formacaoPreco.AliquotaIcmsStEntradaPercentual = notaFiscalFornecedorItem.IcmsStPercentual;
                        formacaoPreco.MvaEntradaPercentual = notaFiscalFornecedorItem.MvaPercentual;
                        // Stores the scaled and rounded input value, not a value from the result,
                        // so the stored amount matches the package of this row.
                        formacaoPreco.PautaEntradaValor = tributacaoArgs.ImpostoPautaValor;
                        formacaoPreco.AliquotaIpiEntradaPercentual = notaFiscalFornecedorItem.IpiPercentual;
                        formacaoPreco.AliquotaPisEntradaPercentual = notaFiscalFornecedorItem.PisPercentual;
                        formacaoPreco.AliquotaCofinsEntradaPercentual = notaFiscalFornecedorItem.CofinsPercentual;

                        // Every stored amount comes from the tax result, so the amounts and the
                        // cost price below are computed from the same rounded inputs.
                        formacaoPreco.FreteValorEntradaValor = tributacaoResult.ImpostoFreteValor;
                        formacaoPreco.OutrasDespesasEntradaValor = tributacaoResult.ImpostoOutrasDespesasValor;
                        formacaoPreco.DescontoValorEntradaValor = tributacaoResult.ImpostoDescontosValor;
                        formacaoPreco.AliquotaIcmsEntradaValor = tributacaoResult.ImpostoIcmsValor;
                        formacaoPreco.IcmsDesoneradoEntradaValor = tributacaoResult.ImpostoIcmsDesoneradoValor;
                        formacaoPreco.AliquotaIcmsStCreditoEntradaValor = tributacaoResult.ImpostoCreditoIcmsStValor;
                        formacaoPreco.AliquotaReducaoIcmsEntradaValor = tributacaoResult.ImpostoReducaoIcmsValor;
                        formacaoPreco.AliquotaReducaoIcmsStEntradaValor = tributacaoResult.ImpostoReducaoIcmsStValor;
                        formacaoPreco.AliquotaIcmsStEntradaValor = tributacaoResult.ImpostoIcmsStValor;
                        formacaoPreco.MvaEntradaValor = tributacaoResult.ImpostoMvaStValor;
                        formacaoPreco.AliquotaIpiEntradaValor = tributacaoResult.ImpostoIpiValor;
                        formacaoPreco.AliquotaPisEntradaValor = tributacaoResult.ImpostoPisValor;
                        formacaoPreco.AliquotaCofinsEntradaValor = tributacaoResult.ImpostoCofinsValor;

                        // The cost price comes only from the tax calculation. PrecoCompra stays
                        // the rounded scaled gross unit value, so the two can differ for the same
                        // row.
                        formacaoPreco.PrecoCusto = tributacaoResult.PrecoCusto;

                        // Only the listed properties are written. UsuarioUltimaAlteracao and
                        // DataUltimaAlteracao are set above but are not in this list.
                        EntityUtils.SaveSingleOperation(formacaoPreco,
                            () => formacaoPreco.FreteValorEntradaPercentual,
                            () => formacaoPreco.OutrasDespesasEntradaPercentual,
                            () => formacaoPreco.DescontoValorEntradaPercentual,
                            () => formacaoPreco.AliquotaIcmsEntradaPercentual,
                            () => formacaoPreco.IcmsDesoneradoEntradaPercentual,
                            () => formacaoPreco.IcmsDesoneradoEntradaValor,
                            () => formacaoPreco.AliquotaIcmsStCreditoEntradaPercentual,
                            () => formacaoPreco.AliquotaReducaoIcmsEntradaPercentual,
                            () => formacaoPreco.AliquotaReducaoIcmsStEntradaPercentual,
                            () => formacaoPreco.AliquotaIcmsStEntradaPercentual,
                            () => formacaoPreco.MvaEntradaPercentual,
                            () => formacaoPreco.PautaEntradaValor,
                            () => formacaoPreco.AliquotaIpiEntradaPercentual,
                            () => formacaoPreco.AliquotaPisEntradaPercentual,
                            () => formacaoPreco.AliquotaCofinsEntradaPercentual,

                            () => formacaoPreco.FreteValorEntradaValor,
                            () => formacaoPreco.OutrasDespesasEntradaValor,
                            () => formacaoPreco.DescontoValorEntradaValor,
                            () => formacaoPreco.AliquotaIcmsEntradaValor,
                            () => formacaoPreco.AliquotaIcmsStCreditoEntradaValor,
                            () => formacaoPreco.AliquotaReducaoIcmsEntradaValor,
                            () => formacaoPreco.AliquotaReducaoIcmsStEntradaValor,
                            () => formacaoPreco.AliquotaIcmsStEntradaValor,
                            () => formacaoPreco.MvaEntradaValor,
                            () => formacaoPreco.AliquotaIpiEntradaValor,
                            () => formacaoPreco.AliquotaPisEntradaValor,
                            () => formacaoPreco.AliquotaCofinsEntradaValor,
                            () => formacaoPreco.PrecoCompra,
                            () => formacaoPreco.PrecoCusto
                            );


                    }

                    // Every package of the product is read, not only those in the default price
                    // table, so packages with no price row still get a purchase price.
                    var produtoEmbalagemVO = new ProdutoEmbalagemVO();
                    // Only the quantity is loaded, and only PrecoCompra is written back. Other
                    // package fields are neither read nor changed.
                    IList<ProdutoEmbalagemVO> listProdEmbalagem = EntityUtils.GetAll(produtoEmbalagemVO,
                    ExpressionList.New(() => produtoEmbalagemVO.QtdeEmbalagem),
                    DetachedCriteria.New(() => produtoEmbalagemVO.Produto.Id == notaFiscalFornecedorItem.ProdutoEmbalagem.Produto.Id));

                    // The purchased package itself is in this list. Its factor is 1, so its price
                    // becomes the item's gross unit value rounded to two places.
                    foreach (var produtoEmbalagem in listProdEmbalagem)
                    {
                        // Same conversion as for the price rows. Example: item package of 1 at
                        // 3.50, package of 24 gives factor 24 and a purchase price of 84.00.
                        decimal? fatorConversaoDecimal = produtoEmbalagem.QtdeEmbalagem.ToDecimal() / notaFiscalFornecedorItem.ProdutoEmbalagem.QtdeEmbalagem.ToDecimal();
                        // This uses the same formula and rounding as the price row's PrecoCompra.
                        // A package that also has a default-table row therefore gets the same
                        // purchase price in both places.
                        produtoEmbalagem.PrecoCompra = MathUtils.RoundD(notaFiscalFornecedorItem.ValorUnitarioBruto * fatorConversaoDecimal, 2);
               
                        // If a product appears in more than one item of the purchase, its packages
                        // and price rows are rewritten once per item, and the last item processed
                        // decides the stored prices.
                        EntityUtils.SaveSingleOperation(produtoEmbalagem, () => produtoEmbalagem.PrecoCompra);
                    }
                }

                // Shown only after every item has been processed; an exception thrown earlier
                // skips it.
                ControlUtils.ShowMessageBox("Preços de Compra atualizados com sucesso.");
            }
            catch (Exception e)
            {
                // Rethrowing the caught variable resets the stack trace to this line.
                throw e;
            }
        }
    }
}
