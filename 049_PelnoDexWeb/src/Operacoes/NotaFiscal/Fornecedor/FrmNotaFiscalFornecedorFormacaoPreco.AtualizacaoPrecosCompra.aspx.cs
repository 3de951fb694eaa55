/*
 * Refreshes purchase price, entry-tax breakdown and cost in the price formation records after a
 * supplier note has been entered, and copies the purchase price onto every package of each product
 * on the note. AtualizarPrecosCompra reads the note key from a hidden field, loads the note's
 * items, and walks two nested passes per item. The first pass rescales the item's unit values to
 * each formation record of the default price table, runs them through
 * TributacaoBusiness.CalcularValores and saves the results. The second pass rescales the unit
 * price onto each of the product's packages and saves it.
 */
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using Ext.Net;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorFormacaoPreco : WPGenerica
    {
        #region "Events"

        /// <summary>
        /// Runs all work for one note in a single pass and ends with a success message. Each save
        /// is a separate EntityUtils.SaveSingleOperation call. If the note has two items for the
        /// same product, the later item's values overwrite the earlier ones in both passes.
        /// </summary>
        private void AtualizarPrecosCompra()
        {
            try
            {
                // Company and user come from the logged-in page context. The company selects the
                // tax regime and default price table, and the user is stamped on each formation
                // record.
                EmpresaVW empresa = PageUtils.GetEmpresaVWLogada(Page);
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);

                // Reuses the note already held by the page when there is one, so only its primary
                // key is replaced.
                this.NotaFiscalFornecedor = this.NotaFiscalFornecedor ?? new NotaFiscalFornecedorVO();
                // The hidden field holds the note's key in encrypted form. It is decrypted before
                // being applied, and the query below reads Empresa, Pessoa, Modelo, Serie and
                // Numero from this note, so this line must run first.
                this.NotaFiscalFornecedor.SetPrimaryKey(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue).Decrypt());

                // An empty instance used only as the target of the lambda expressions that name
                // columns and filters in the query below.
                NotaFiscalFornecedorItemVO notaFiscalFornecedorItemVO = new NotaFiscalFornecedorItemVO();

                // Loads every item of this note, matched on the five note fields. The listed
                // properties are exactly the ones the loops read later: prices, taxes and the
                // item's package size and product. Any new item field used below should be added
                // here.
                IList<NotaFiscalFornecedorItemVO> notaFiscalFornecedorItens = EntityUtils.GetAll(notaFiscalFornecedorItemVO,
                                                                                 ExpressionList.New(
                                                                                                    () => notaFiscalFornecedorItemVO.ValorUnitarioBruto,
                                                                                                    () => notaFiscalFornecedorItemVO.FreteValor,
                                                                                                    () => notaFiscalFornecedorItemVO.OutrasDespesas,
                                                                                                    () => notaFiscalFornecedorItemVO.DescontoValor,
                                                                                                    () => notaFiscalFornecedorItemVO.IcmsPercentual,
                                                                                                    () => notaFiscalFornecedorItemVO.IcmsDesoneradoValor,
                                                                                                    () => notaFiscalFornecedorItemVO.ReducaoIcmsPercentual,
                                                                                                    () => notaFiscalFornecedorItemVO.ReducaoIcmsStPercentual,
                                                                                                    () => notaFiscalFornecedorItemVO.IcmsStCreditoPercentual,
                                                                                                    () => notaFiscalFornecedorItemVO.IcmsStPercentual,
                                                                                                    () => notaFiscalFornecedorItemVO.MvaPercentual,
                                                                                                    () => notaFiscalFornecedorItemVO.PautaValor,
                                                                                                    () => notaFiscalFornecedorItemVO.IpiPercentual,
                                                                                                    () => notaFiscalFornecedorItemVO.PisPercentual,
                                                                                                    () => notaFiscalFornecedorItemVO.CofinsPercentual,
                                                                                                    () => notaFiscalFornecedorItemVO.ProdutoEmbalagem.QtdeEmbalagem,
                                                                                                    () => notaFiscalFornecedorItemVO.ProdutoEmbalagem.Produto.Id),
                                                                                 DetachedCriteria.New(
                                                                                                              () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Empresa.Id == this.NotaFiscalFornecedor.Empresa.Id,
                                                                                                              () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Pessoa.Id == this.NotaFiscalFornecedor.Pessoa.Id,
                                                                                                              () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Modelo.Id == this.NotaFiscalFornecedor.Modelo.Id,
                                                                                                              () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Serie == this.NotaFiscalFornecedor.Serie,
                                                                                                              () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Numero == this.NotaFiscalFornecedor.Numero));

                // The company's tax regime id, read without the boolean option set.
                Double? regimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal((EmpresaVO)empresa, false).Id;

                // Only formation records belonging to this default table are updated. Other tables
                // keep their purchase prices.
                TabelaPrecoVO tabelaPrecoPadrao = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao((EmpresaVO)empresa);

                // Each item drives both passes: formation records first, then product packages.
                foreach (NotaFiscalFornecedorItemVO notaFiscalFornecedorItem in notaFiscalFornecedorItens)
                {
                    FormacaoPrecoVO formacaoPrecoVO = new FormacaoPrecoVO();

                    // Finds every formation record of the item's product in the default table,
                    // whatever its package, and loads each one's package id and size so the factor
                    // can be computed.
                    IList<FormacaoPrecoVO> formacaosPrecos = EntityUtils.GetAll(formacaoPrecoVO,
                                                                                 ExpressionList.New(
                                                                                                    () => formacaoPrecoVO.ProdutoEmbalagem.Id,
                                                                                                    () => formacaoPrecoVO.ProdutoEmbalagem.QtdeEmbalagem),
                                                                                 DetachedCriteria.New(
                                                                                                        () => formacaoPrecoVO.ProdutoEmbalagem.Produto.Id == notaFiscalFornecedorItem.ProdutoEmbalagem.Produto.Id,
                                                                                                        () => formacaoPrecoVO.TabelaPreco.Id == tabelaPrecoPadrao.Id));

                    foreach (FormacaoPrecoVO formacaoPreco in formacaosPrecos)
                    {
                        // Scales note values from the package bought to the package being priced.
                        // Example: a formation package of 12 and a note package of 6 give fator 2.
                        // A note package size of zero makes the decimal division throw, and the
                        // exception leaves the method through the catch below.
                        decimal fator = ConvertibleUtils.ToDecimal(formacaoPreco.ProdutoEmbalagem.QtdeEmbalagem) / ConvertibleUtils.ToDecimal(notaFiscalFornecedorItem.ProdutoEmbalagem.QtdeEmbalagem);

                        // Audit fields are set in memory before the price is recalculated.
                        formacaoPreco.UsuarioUltimaAlteracao = usuario;
                        formacaoPreco.DataUltimaAlteracao = DateTime.Now;
                        // Example: ValorUnitarioBruto 10.00 with fator 2 gives PrecoCompra 20.00,
                        // rounded to two decimals.
                        formacaoPreco.PrecoCompra = MathUtils.Round((notaFiscalFornecedorItem.ValorUnitarioBruto * fator), 2);

                        // Builds the tax calculation input from the rescaled purchase price. Money
                        // amounts (freight, other expenses, discount, exempted ICMS, pauta) are
                        // multiplied by fator and rounded, while percentages are passed unchanged
                        // because a rate does not depend on package size. Both sale price
                        // suggestions are zero, so only the entry side of the result is used here.
                        TributacaoArgs tributacao = new TributacaoArgs
                        {
                            PrecoInicial = formacaoPreco.PrecoCompra,
                            PrecoVendaSugerido = 0,
                            PrecoAtacadoSugerido = 0,
                            ImpostoFreteValor = MathUtils.Round((notaFiscalFornecedorItem.FreteValor * fator), 2),
                            ImpostoOutrasDespesasValor = MathUtils.Round((notaFiscalFornecedorItem.OutrasDespesas * fator), 2),
                            ImpostoDescontosValor = MathUtils.Round((notaFiscalFornecedorItem.DescontoValor * fator), 2),
                            ImpostoIcmsPercentual = notaFiscalFornecedorItem.IcmsPercentual,
                            ImpostoIcmsDesoneradoValor = MathUtils.Round((notaFiscalFornecedorItem.IcmsDesoneradoValor * fator), 2),
                            ImpostoReducaoIcmsPercentual = notaFiscalFornecedorItem.ReducaoIcmsPercentual,
                            ImpostoReducaoIcmsStPercentual = notaFiscalFornecedorItem.ReducaoIcmsStPercentual,
                            ImpostoIcmsCreditoStPercentual = notaFiscalFornecedorItem.IcmsStCreditoPercentual,
                            ImpostoIcmsStPercentual = notaFiscalFornecedorItem.IcmsStPercentual,
                            ImpostoMvaStPercentual = notaFiscalFornecedorItem.MvaPercentual,
                            ImpostoPautaValor = MathUtils.Round((notaFiscalFornecedorItem.PautaValor * fator), 2),
                            ImpostoIpiPercentual = notaFiscalFornecedorItem.IpiPercentual,
                            ImpostoPisPercentual = notaFiscalFornecedorItem.PisPercentual,
                            ImpostoCofinsPercentual = notaFiscalFornecedorItem.CofinsPercentual,
                            RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal((EmpresaVO)empresa, false).Id
                        };

                        // The result supplies the percentages derived from the money amounts, the
                        // tax values in currency and the final cost.
                        TributacaoResult resultado = TributacaoBusiness.CalcularValores(tributacao);

                        // Freight, other expenses, discount and exempted ICMS are stored as
                        // percentages computed by CalcularValores, since the note only holds them
                        // as amounts.
                        formacaoPreco.FreteValorEntradaPercentual = resultado.ImpostoFretePercentual;
                        formacaoPreco.OutrasDespesasEntradaPercentual = resultado.ImpostoOutrasDespesasPercentual;
                        formacaoPreco.DescontoValorEntradaPercentual = resultado.ImpostoDescontosPercentual;
                        // Rate fields are copied straight from the note item, not from the result,
                        // so they match what the supplier declared.
                        formacaoPreco.AliquotaIcmsEntradaPercentual = notaFiscalFornecedorItem.IcmsPercentual;
                        formacaoPreco.IcmsDesoneradoEntradaPercentual = resultado.ImpostoIcmsDesoneradoPercentual;
                        formacaoPreco.AliquotaIcmsStCreditoEntradaPercentual = notaFiscalFornecedorItem.IcmsStCreditoPercentual;
                        formacaoPreco.AliquotaReducaoIcmsEntradaPercentual = notaFiscalFornecedorItem.ReducaoIcmsPercentual;
                        formacaoPreco.AliquotaReducaoIcmsStEntradaPercentual = notaFiscalFornecedorItem.ReducaoIcmsStPercentual;
                        formacaoPreco.AliquotaIcmsStEntradaPercentual = notaFiscalFornecedorItem.IcmsStPercentual;
                        formacaoPreco.MvaEntradaPercentual = notaFiscalFornecedorItem.MvaPercentual;
                        // The pauta value is the rescaled input sent to the calculation, not a
                        // value returned by it.
                        formacaoPreco.PautaEntradaValor = tributacao.ImpostoPautaValor;
                        formacaoPreco.AliquotaIpiEntradaPercentual = notaFiscalFornecedorItem.IpiPercentual;
                        formacaoPreco.AliquotaPisEntradaPercentual = notaFiscalFornecedorItem.PisPercentual;
                        formacaoPreco.AliquotaCofinsEntradaPercentual = notaFiscalFornecedorItem.CofinsPercentual;
                        // Currency amounts for each tax come from the result, alongside the rates
                        // stored above.
                        formacaoPreco.FreteValorEntradaValor = resultado.ImpostoFreteValor;
                        formacaoPreco.OutrasDespesasEntradaValor = resultado.ImpostoOutrasDespesasValor;
                        formacaoPreco.DescontoValorEntradaValor = resultado.ImpostoDescontosValor;
                        formacaoPreco.AliquotaIcmsEntradaValor = resultado.ImpostoIcmsValor;
                        formacaoPreco.IcmsDesoneradoEntradaValor = resultado.ImpostoIcmsDesoneradoValor;
                        formacaoPreco.AliquotaIcmsStCreditoEntradaValor = resultado.ImpostoCreditoIcmsStValor;
                        formacaoPreco.AliquotaReducaoIcmsEntradaValor = resultado.ImpostoReducaoIcmsValor;
                        formacaoPreco.AliquotaReducaoIcmsStEntradaValor = resultado.ImpostoReducaoIcmsStValor;
                        formacaoPreco.AliquotaIcmsStEntradaValor = resultado.ImpostoIcmsStValor;
                        formacaoPreco.MvaEntradaValor = resultado.ImpostoMvaStValor;
                        formacaoPreco.AliquotaIpiEntradaValor = resultado.ImpostoIpiValor;
                        formacaoPreco.AliquotaPisEntradaValor = resultado.ImpostoPisValor;
                        formacaoPreco.AliquotaCofinsEntradaValor = resultado.ImpostoCofinsValor;
                        // Cost is the calculated figure after taxes and expenses, distinct from
                        // PrecoCompra, which is the rescaled gross unit price.
                        formacaoPreco.PrecoCusto = resultado.PrecoCusto;

                        // Saves the record passing only the listed properties: every entry
                        // percentage and value, PrecoCompra and PrecoCusto. Adding a new
                        // calculated field requires adding it to this list as well.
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
                                                    () => formacaoPreco.PrecoCusto);
                    }

                    // Fresh alias instance for the package query, separate from the formation
                    // record query.
                    ProdutoEmbalagemVO produtoEmbalagemVO = new ProdutoEmbalagemVO();

                    // Loads every package of the item's product with its size, across all price
                    // tables, so even packages without a formation record get a purchase price.
                    IList<ProdutoEmbalagemVO> produtoEmbalagens = EntityUtils.GetAll(produtoEmbalagemVO,
                                                                                 ExpressionList.New(
                                                                                                    () => produtoEmbalagemVO.QtdeEmbalagem),
                                                                                 DetachedCriteria.New(
                                                                                                        () => produtoEmbalagemVO.Produto.Id == notaFiscalFornecedorItem.ProdutoEmbalagem.Produto.Id));

                    foreach (ProdutoEmbalagemVO produtoEmbalagem in produtoEmbalagens)
                    {
                        // Same scaling as for formation records. Example: a package of 1 against a
                        // note package of 6 gives fator 1/6, and a gross price of 12.00 becomes
                        // 2.00.
                        decimal fator = ConvertibleUtils.ToDecimal(produtoEmbalagem.QtdeEmbalagem) / ConvertibleUtils.ToDecimal(notaFiscalFornecedorItem.ProdutoEmbalagem.QtdeEmbalagem);

                        // Packages receive only the rescaled gross price, with no tax calculation.
                        produtoEmbalagem.PrecoCompra = MathUtils.Round((notaFiscalFornecedorItem.ValorUnitarioBruto * fator), 2);

                        // Only PrecoCompra is passed to the save for each package.
                        EntityUtils.SaveSingleOperation(produtoEmbalagem, () => produtoEmbalagem.PrecoCompra);
                    }
                }

                // Shown once, after all items and packages have been processed.
                ControlUtils.ShowMessageBox("Preços de Compra atualizados com sucesso.");
            }
            catch (Exception ex)
            {
                // Any failure, including a lookup or save error, is passed on to the caller, so
                // the success message is not shown.
                throw ex;
            }
        }


        #endregion

    }
}
