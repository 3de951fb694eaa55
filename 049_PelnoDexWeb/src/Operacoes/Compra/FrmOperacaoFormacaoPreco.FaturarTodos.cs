/*
 * Generates price-formation items for the items of a non-fiscal purchase operation and handles the
 * request to update every purchase price of that operation. btnFaturarTodos_Click loads the
 * purchase items, the logged company's default price table and the price-formation header. For
 * each item that has no formation item yet, it fills TributacaoArgs from the item's tax rule and
 * the price table, runs TributacaoBusiness.CalcularValores and saves the result through
 * SaveOperacaoFormacaoPreco. btnAtualizarPrecosCompra_Click only asks OperacaoLiberacaoControl to
 * check releases. VerificarLiberacoes registers a supervisor release for the same purchase, whose
 * key it reads from the hidden field that the first handler also uses.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Operacoes.Compra {
    
    
    public partial class FrmOperacaoFormacaoPreco : PelnoDex.Web.Gui.Web.Pages.WPGenerica {

        /// <summary>
        /// Each missing item is calculated and saved on its own inside the loop. This method never
        /// rolls back, so if an exception stops the loop partway, the items already passed to
        /// SaveOperacaoFormacaoPreco are not undone here. The error text is then shown as a
        /// notification.
        /// </summary>
        private void btnFaturarTodos_Click(object sender, Ext.Net.DirectEventArgs e) {
            try {
                // Buscar dados da operação
                Domain.Entities.Operacao.Compra.CompraNaoFiscalVO compraNaoFiscal = new Domain.Entities.Operacao.Compra.CompraNaoFiscalVO();
                // The purchase key comes from the encrypted hidden field, while the key of its
                // Operacao comes from the encrypted OperacaoPrimaryKey query-string value. Both
                // are decrypted before being applied, and the item query below filters on both.
                ManagedEntityUtils.SetPrimaryKey(compraNaoFiscal, EncryptUtils.Decrypt(FormaterUtils.FormatString(this.hiddenOperacaoPrimaryKey.StatelessValue)));
                compraNaoFiscal.Operacao = new Domain.Entities.Operacao.Generic.OperacaoVO();
                ManagedEntityUtils.SetPrimaryKey(compraNaoFiscal.Operacao, EncryptUtils.Decrypt(this.Request.QueryString["OperacaoPrimaryKey"]));

                // Buscar itens da operação
                Domain.Entities.Operacao.Compra.CompraNaoFiscalItemVO compraNaoFiscalItemVO = new Domain.Entities.Operacao.Compra.CompraNaoFiscalItemVO();
                // Loads every item of this purchase, filtered by company and operation, with
                // ProdutoEmbalagem.Id and ProdutoEmbalagem.RegraTributaria fetched because the
                // loop reads the tax rule of each packaging. If the list is empty the loop does
                // nothing and no message is shown.
                IList<Domain.Entities.Operacao.Compra.CompraNaoFiscalItemVO> compraNaoFiscalItemReads = EntityUtils.GetAll(compraNaoFiscalItemVO,
                    ExpressionList.New(
                        () => compraNaoFiscalItemVO,
                        () => compraNaoFiscalItemVO.ProdutoEmbalagem.Id,
                        () => compraNaoFiscalItemVO.ProdutoEmbalagem.RegraTributaria
                    ),
                    DetachedCriteria.New(
                        () => compraNaoFiscalItemVO.CompraNaoFiscal.Empresa.Id == compraNaoFiscal.Empresa.Id,
                        () => compraNaoFiscalItemVO.CompraNaoFiscal.Operacao.Id == compraNaoFiscal.Operacao.Id
                    ));

                // The company of the logged user decides the default price table. That single
                // table supplies the margins for every item and is part of the key of each
                // formation item.
                Domain.Entities.Cadastro.Tabelas.EmpresaVO empresa = (Domain.Entities.Cadastro.Tabelas.EmpresaVO)PageUtils.GetEmpresaVWLogada(this.Page);
                Domain.Entities.Cadastro.Produto.TabelaPrecoVO tabelaPreco = Business.Preferencias.Empresa.Cadastro.PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresa);

                var operacaoFormacaoPreco = new Domain.Entities.Operacao.Compra.OperacaoFormacaoPrecoVO();
                // Loads the price-formation header from the origin-operation key in its own hidden
                // field, passing null as the second argument. Every item created in the loop is
                // attached to this header.
                operacaoFormacaoPreco = this.GetCompraNaoFiscalFormacaoPreco(EncryptUtils.Decrypt(FormaterUtils.FormatString(this.hiddenOperacaoOrigemPrimaryKey.StatelessValue)), null);

                // Inserir item
                foreach (Domain.Entities.Operacao.Compra.CompraNaoFiscalItemVO compraNaoFiscalItem in compraNaoFiscalItemReads)
                {
                    // Builds a probe item from header, price table and packaging only to obtain
                    // its PrimaryKey, then uses that key to look for an already stored formation
                    // item with the same combination.
                    var operacaoFormacaoPrecoItemFind = new Domain.Entities.Operacao.Compra.OperacaoFormacaoPrecoItemVO();
                    operacaoFormacaoPrecoItemFind.OperacaoFormacaoPreco = operacaoFormacaoPreco;
                    operacaoFormacaoPrecoItemFind.TabelaPreco = tabelaPreco;
                    operacaoFormacaoPrecoItemFind.ProdutoEmbalagem = compraNaoFiscalItem.ProdutoEmbalagem;
                    string operacaoFormacaoPrecoItemFindPrimaryKey = operacaoFormacaoPrecoItemFind.PrimaryKey;
                    operacaoFormacaoPrecoItemFind = this.GetCompraNaoFiscalFormacaoPrecoItem(operacaoFormacaoPrecoItemFindPrimaryKey, ExpressionList.New(
                    () => compraNaoFiscalItem.Id));
                    // A non-null result means this packaging already has a formation item under
                    // this header and table. It is skipped and not recalculated, so pressing the
                    // button again only adds the items still missing.
                    if (operacaoFormacaoPrecoItemFind != null)
                    {
                        continue;
                    }

                    // Calcular as regras de formação de preço
                    Domain.Entities.Cadastro.Produto.ProdutoEmbalagemVO produtoEmbalagem = compraNaoFiscalItem.ProdutoEmbalagem;
                    // The tax rule is read without a null check. A packaging without a rule raises
                    // an exception that ends the loop and reaches the catch below.
                    Domain.Entities.Cadastro.EFD.RegraTributariaVO regraTributaria = compraNaoFiscalItem.ProdutoEmbalagem.RegraTributaria;
                    Business.Cadastros.Produto.TributacaoArgs formacaoPrecoTributacaoArgs = new Business.Cadastros.Produto.TributacaoArgs();

                    // The gross unit value of the purchase item is the starting price. Suggested
                    // prices, freight, other expenses and discounts are fixed at zero, so the
                    // calculation depends only on that price and on the rates below.
                    formacaoPrecoTributacaoArgs.PrecoInicial = compraNaoFiscalItem.ValorUnitarioBruto;
                    formacaoPrecoTributacaoArgs.PrecoVendaSugerido = decimal.Zero;
                    formacaoPrecoTributacaoArgs.PrecoAtacadoSugerido = decimal.Zero;
                    formacaoPrecoTributacaoArgs.ImpostoFreteValor = decimal.Zero;
                    formacaoPrecoTributacaoArgs.ImpostoOutrasDespesasValor = decimal.Zero;
                    formacaoPrecoTributacaoArgs.ImpostoDescontosValor = decimal.Zero;
                    // Entry-side rates (ICMS, reductions, ST credit, ST, MVA, pauta, IPI, PIS,
                    // COFINS) come from the Entrada fields of the packaging's tax rule.
                    formacaoPrecoTributacaoArgs.ImpostoIcmsPercentual = regraTributaria.AliquotaIcmsEntrada;
                    formacaoPrecoTributacaoArgs.ImpostoReducaoIcmsPercentual = regraTributaria.AliquotaReducaoIcmsEntrada;
                    formacaoPrecoTributacaoArgs.ImpostoReducaoIcmsStPercentual = regraTributaria.AliquotaReducaoIcmsStEntrada;
                    formacaoPrecoTributacaoArgs.ImpostoIcmsCreditoStPercentual = regraTributaria.AliquotaIcmsStCreditoEntrada;
                    formacaoPrecoTributacaoArgs.ImpostoIcmsStPercentual = regraTributaria.AliquotaIcmsStEntrada;
                    formacaoPrecoTributacaoArgs.ImpostoMvaStPercentual = regraTributaria.MvaEntrada;
                    formacaoPrecoTributacaoArgs.ImpostoPautaValor = regraTributaria.PautaEntrada;
                    formacaoPrecoTributacaoArgs.ImpostoIpiPercentual = regraTributaria.AliquotaIpiEntrada;
                    formacaoPrecoTributacaoArgs.ImpostoPisPercentual = regraTributaria.AliquotaPisEntrada;
                    formacaoPrecoTributacaoArgs.ImpostoCofinsPercentual = regraTributaria.AliquotaCofinsEntrada;
                    // Income tax, CSLL and CPP percentages are fixed at zero. They are later
                    // copied into the saved item from these arguments, not from the result, so the
                    // stored percentages are zero as well.
                    formacaoPrecoTributacaoArgs.PrecoImpostoRendaPercentual = decimal.Zero;
                    formacaoPrecoTributacaoArgs.PrecoCsllPercentual = decimal.Zero;
                    formacaoPrecoTributacaoArgs.PrecoCppPercentual = decimal.Zero;
                    // Exit-side parameters come from the Saida fields of the same rule, starting
                    // with the Id of its exit ICMS CST, which the rule must have set.
                    formacaoPrecoTributacaoArgs.PrecoCstIcms = regraTributaria.CstIcmsSaida.Id;
                    formacaoPrecoTributacaoArgs.PrecoIcmsPercentual = regraTributaria.AliquotaIcmsSaida;
                    formacaoPrecoTributacaoArgs.PrecoReducaoIcmsPercentual = regraTributaria.AliquotaReducaoIcmsSaida;
                    formacaoPrecoTributacaoArgs.PrecoReducaoIcmsStPercentual = regraTributaria.AliquotaReducaoIcmsStSaida;
                    formacaoPrecoTributacaoArgs.PrecoIcmsCreditoStPercentual = regraTributaria.AliquotaIcmsStCreditoSaida;
                    formacaoPrecoTributacaoArgs.PrecoIcmsStPercentual = regraTributaria.AliquotaIcmsStSaida;
                    formacaoPrecoTributacaoArgs.PrecoMvaStPercentual = regraTributaria.MvaSaida;
                    formacaoPrecoTributacaoArgs.PrecoPautaValor = regraTributaria.PautaSaida;
                    formacaoPrecoTributacaoArgs.PrecoIpiPercentual = regraTributaria.AliquotaIpiSaida;
                    formacaoPrecoTributacaoArgs.PrecoPisPercentual = regraTributaria.AliquotaPisSaida;
                    formacaoPrecoTributacaoArgs.PrecoCofinsPercentual = regraTributaria.AliquotaCofinsSaida;
                    // Functional cost, commission, retail profit and wholesale profit percentages
                    // come from the default price table, not from the product.
                    formacaoPrecoTributacaoArgs.PrecoCustoFuncionalPercentual = tabelaPreco.CustoFuncionalPercentual;
                    formacaoPrecoTributacaoArgs.PrecoComissaoPercentual = tabelaPreco.ComissaoPercentual;
                    formacaoPrecoTributacaoArgs.PrecoLucroPercentual = tabelaPreco.LucroPercentual;
                    formacaoPrecoTributacaoArgs.PrecoLucroAtacadoPercentual = tabelaPreco.LucroAtacadoPercentual;
                    // The fiscal regime is read from the company's EFD preferences on every pass
                    // of the loop, with false as the second argument, and only its Id is passed
                    // on.
                    formacaoPrecoTributacaoArgs.RegimeFiscal = Business.Preferencias.Empresa.EFD.PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(empresa, false).Id;

                    // All derived figures below (cost, sale and wholesale prices, equilibrium
                    // prices, markups and the value amounts) come from this single calculation.
                    Business.Cadastros.Produto.TributacaoResult formacaoPrecoTributacaoResult = Business.Cadastros.Produto.TributacaoBusiness.CalcularValores(formacaoPrecoTributacaoArgs);

                    // ItemPrimaryKey links the new formation item to the purchase item it was
                    // computed from. The last-changed user and time are stamped before the save.
                    Domain.Entities.Operacao.Compra.OperacaoFormacaoPrecoItemVO operacaoFormacaoPrecoItemInsert = new Domain.Entities.Operacao.Compra.OperacaoFormacaoPrecoItemVO();
                    operacaoFormacaoPrecoItemInsert.TabelaPreco = tabelaPreco;
                    operacaoFormacaoPrecoItemInsert.ProdutoEmbalagem = produtoEmbalagem;
                    operacaoFormacaoPrecoItemInsert.OperacaoFormacaoPreco = operacaoFormacaoPreco;
                    operacaoFormacaoPrecoItemInsert.ItemPrimaryKey = compraNaoFiscalItem.PrimaryKey;
                    operacaoFormacaoPrecoItemInsert.UsuarioUltimaAlteracao = PageUtils.GetUsuarioLogado(this.Page);
                    operacaoFormacaoPrecoItemInsert.DataUltimaAlteracao = DateTime.Now;

                    // The percentage block mixes three sources: freight, other expenses, discount,
                    // exempted ICMS and profit come from the calculation result; the tax rates are
                    // copied straight from the tax rule; functional cost, commission, income tax,
                    // CSLL and CPP come from the arguments built above.
                    operacaoFormacaoPrecoItemInsert.PrecoCompra = compraNaoFiscalItem.ValorUnitarioBruto;
                    operacaoFormacaoPrecoItemInsert.FreteValorEntradaPercentual = formacaoPrecoTributacaoResult.ImpostoFretePercentual;
                    operacaoFormacaoPrecoItemInsert.OutrasDespesasEntradaPercentual = formacaoPrecoTributacaoResult.ImpostoOutrasDespesasPercentual;
                    operacaoFormacaoPrecoItemInsert.DescontoValorEntradaPercentual = formacaoPrecoTributacaoResult.ImpostoDescontosPercentual;
                    operacaoFormacaoPrecoItemInsert.AliquotaIcmsEntradaPercentual = regraTributaria.AliquotaIcmsEntrada;
                    operacaoFormacaoPrecoItemInsert.IcmsDesoneradoEntradaPercentual = formacaoPrecoTributacaoResult.ImpostoIcmsDesoneradoPercentual;
                    operacaoFormacaoPrecoItemInsert.AliquotaIcmsStCreditoEntradaPercentual = regraTributaria.AliquotaIcmsStCreditoEntrada;
                    operacaoFormacaoPrecoItemInsert.AliquotaReducaoIcmsEntradaPercentual = regraTributaria.AliquotaReducaoIcmsEntrada;
                    operacaoFormacaoPrecoItemInsert.AliquotaReducaoIcmsStEntradaPercentual = regraTributaria.AliquotaReducaoIcmsStEntrada;
                    operacaoFormacaoPrecoItemInsert.AliquotaIcmsStEntradaPercentual = regraTributaria.AliquotaIcmsStEntrada;
                    operacaoFormacaoPrecoItemInsert.MvaEntradaPercentual = regraTributaria.MvaEntrada;
                    operacaoFormacaoPrecoItemInsert.PautaEntradaValor = regraTributaria.PautaEntrada;
                    operacaoFormacaoPrecoItemInsert.AliquotaIpiEntradaPercentual = regraTributaria.AliquotaIpiEntrada;
                    operacaoFormacaoPrecoItemInsert.AliquotaPisEntradaPercentual = regraTributaria.AliquotaPisEntrada;
                    operacaoFormacaoPrecoItemInsert.AliquotaCofinsEntradaPercentual = regraTributaria.AliquotaCofinsEntrada;
                    operacaoFormacaoPrecoItemInsert.ImpostoRendaSaidaPercentual = formacaoPrecoTributacaoArgs.PrecoImpostoRendaPercentual;
                    operacaoFormacaoPrecoItemInsert.AliquotaCsllSaidaPercentual = formacaoPrecoTributacaoArgs.PrecoCsllPercentual;
                    operacaoFormacaoPrecoItemInsert.AliquotaCppSaidaPercentual = formacaoPrecoTributacaoArgs.PrecoCppPercentual;
                    operacaoFormacaoPrecoItemInsert.AliquotaIcmsSaidaPercentual = regraTributaria.AliquotaIcmsSaida;
                    operacaoFormacaoPrecoItemInsert.AliquotaReducaoIcmsSaidaPercentual = regraTributaria.AliquotaReducaoIcmsSaida;
                    operacaoFormacaoPrecoItemInsert.AliquotaReducaoIcmsStSaidaPercentual = regraTributaria.AliquotaReducaoIcmsStSaida;
                    operacaoFormacaoPrecoItemInsert.AliquotaIcmsStSaidaPercentual = regraTributaria.AliquotaIcmsStSaida;
                    operacaoFormacaoPrecoItemInsert.MvaSaidaPercentual = regraTributaria.MvaSaida;
                    operacaoFormacaoPrecoItemInsert.PautaSaidaValor = regraTributaria.PautaSaida;
                    operacaoFormacaoPrecoItemInsert.AliquotaIpiSaidaPercentual = regraTributaria.AliquotaIpiSaida;
                    operacaoFormacaoPrecoItemInsert.AliquotaPisSaidaPercentual = regraTributaria.AliquotaPisSaida;
                    operacaoFormacaoPrecoItemInsert.AliquotaCofinsSaidaPercentual = regraTributaria.AliquotaCofinsSaida;
                    operacaoFormacaoPrecoItemInsert.CustoFuncionalPercentual = formacaoPrecoTributacaoArgs.PrecoCustoFuncionalPercentual;
                    operacaoFormacaoPrecoItemInsert.ComissaoSaidaPercentual = formacaoPrecoTributacaoArgs.PrecoComissaoPercentual;
                    operacaoFormacaoPrecoItemInsert.LucroPercentual = formacaoPrecoTributacaoResult.LucroPercentual;
                    operacaoFormacaoPrecoItemInsert.LucroAtacadoPercentual = formacaoPrecoTributacaoResult.LucroAtacadoPercentual;

                    // The value block follows the same pattern. Amounts computed by
                    // CalcularValores come from the result, and the remaining fields are filled
                    // from the tax rule's Entrada and Saida fields.
                    operacaoFormacaoPrecoItemInsert.FreteValorEntradaValor = formacaoPrecoTributacaoResult.ImpostoFreteValor;
                    operacaoFormacaoPrecoItemInsert.OutrasDespesasEntradaValor = formacaoPrecoTributacaoResult.ImpostoOutrasDespesasValor;
                    operacaoFormacaoPrecoItemInsert.DescontoValorEntradaValor = formacaoPrecoTributacaoResult.ImpostoDescontosValor;
                    operacaoFormacaoPrecoItemInsert.AliquotaIcmsEntradaValor = regraTributaria.AliquotaIcmsEntrada;
                    operacaoFormacaoPrecoItemInsert.IcmsDesoneradoEntradaValor = formacaoPrecoTributacaoResult.ImpostoIcmsDesoneradoValor;
                    operacaoFormacaoPrecoItemInsert.AliquotaIcmsStCreditoEntradaValor = regraTributaria.AliquotaIcmsStCreditoEntrada;
                    operacaoFormacaoPrecoItemInsert.AliquotaReducaoIcmsEntradaValor = regraTributaria.AliquotaReducaoIcmsEntrada;
                    operacaoFormacaoPrecoItemInsert.AliquotaReducaoIcmsStEntradaValor = regraTributaria.AliquotaReducaoIcmsStEntrada;
                    operacaoFormacaoPrecoItemInsert.AliquotaIcmsStEntradaValor = regraTributaria.AliquotaIcmsStEntrada;
                    operacaoFormacaoPrecoItemInsert.MvaEntradaValor = regraTributaria.MvaEntrada;
                    operacaoFormacaoPrecoItemInsert.PautaEntradaValor = regraTributaria.PautaEntrada;
                    operacaoFormacaoPrecoItemInsert.AliquotaIpiEntradaValor = regraTributaria.AliquotaIpiEntrada;
                    operacaoFormacaoPrecoItemInsert.AliquotaPisEntradaValor = regraTributaria.AliquotaPisEntrada;
                    operacaoFormacaoPrecoItemInsert.AliquotaCofinsEntradaValor = regraTributaria.AliquotaCofinsEntrada;
                    // The cost price is taken from the calculation, not from the purchase, so it
                    // reflects the entry taxes applied to the gross unit value.
                    operacaoFormacaoPrecoItemInsert.PrecoCusto = formacaoPrecoTributacaoResult.PrecoCusto;
                    operacaoFormacaoPrecoItemInsert.ImpostoRendaSaidaValor = formacaoPrecoTributacaoResult.ImpostoRendaValor;
                    operacaoFormacaoPrecoItemInsert.AliquotaCsllSaidaValor = formacaoPrecoTributacaoResult.CsllValor;
                    operacaoFormacaoPrecoItemInsert.AliquotaCppSaidaValor = formacaoPrecoTributacaoResult.CppValor;
                    operacaoFormacaoPrecoItemInsert.AliquotaIcmsSaidaValor = regraTributaria.AliquotaIcmsSaida;
                    operacaoFormacaoPrecoItemInsert.AliquotaReducaoIcmsSaidaValor = regraTributaria.AliquotaReducaoIcmsSaida;
                    operacaoFormacaoPrecoItemInsert.AliquotaReducaoIcmsStSaidaValor = regraTributaria.AliquotaReducaoIcmsStSaida;
                    operacaoFormacaoPrecoItemInsert.AliquotaIcmsStSaidaValor = regraTributaria.AliquotaIcmsStSaida;
                    operacaoFormacaoPrecoItemInsert.MvaSaidaValor = regraTributaria.MvaSaida;
                    operacaoFormacaoPrecoItemInsert.PautaSaidaValor = regraTributaria.PautaSaida;
                    operacaoFormacaoPrecoItemInsert.AliquotaIpiSaidaValor = regraTributaria.AliquotaIpiSaida;
                    operacaoFormacaoPrecoItemInsert.AliquotaPisSaidaValor = regraTributaria.AliquotaPisSaida;
                    operacaoFormacaoPrecoItemInsert.AliquotaCofinsSaidaValor = regraTributaria.AliquotaCofinsSaida;
                    operacaoFormacaoPrecoItemInsert.CustoFuncionalValor = formacaoPrecoTributacaoResult.CustoFuncionalValor;
                    operacaoFormacaoPrecoItemInsert.ComissaoSaidaValor = formacaoPrecoTributacaoResult.ComissaoValor;
                    operacaoFormacaoPrecoItemInsert.LucroValor = formacaoPrecoTributacaoResult.LucroValor;
                    operacaoFormacaoPrecoItemInsert.LucroAtacadoValor = formacaoPrecoTributacaoResult.LucroAtacadoValor;

                    // Reads the stored sale, cost and purchase prices and the wholesale minimum
                    // quantity for the same price table and packaging, so the new item can show
                    // the earlier figures next to the new ones.
                    var precoVendaAnterior = new Domain.Entities.Cadastro.Produto.FormacaoPrecoVO();
                    precoVendaAnterior = EntityUtils.GetEntityByCriteria(precoVendaAnterior,
                        ExpressionList.New(
                            () => precoVendaAnterior.PrecoVenda,
                            () => precoVendaAnterior.PrecoCusto,
                            () => precoVendaAnterior.PrecoCompra,
                            () => precoVendaAnterior.QtdeMinimaPrecoAtacado
                        ),
                        DetachedCriteria.New(
                            () => precoVendaAnterior.TabelaPreco.Id == tabelaPreco.Id,
                            () => precoVendaAnterior.ProdutoEmbalagem.Id == produtoEmbalagem.Id
                        ));

                    // When the product has no stored price for this table, the previous-price
                    // fields and QtdeMinimaPrecoAtacado are left at the defaults of a new
                    // OperacaoFormacaoPrecoItemVO.
                    if (precoVendaAnterior != null)
                    {
                        operacaoFormacaoPrecoItemInsert.PrecoCustoAnterior = precoVendaAnterior.PrecoCusto;
                        operacaoFormacaoPrecoItemInsert.PrecoCompraAnterior = precoVendaAnterior.PrecoCompra;
                        operacaoFormacaoPrecoItemInsert.PrecoVendaAnterior = precoVendaAnterior.PrecoVenda;
                        operacaoFormacaoPrecoItemInsert.QtdeMinimaPrecoAtacado = precoVendaAnterior.QtdeMinimaPrecoAtacado;
                    }

                    // The new sale and wholesale prices, the equilibrium prices and both markups
                    // are taken from the calculation. They are stored next to the previous values
                    // and do not replace them here.
                    operacaoFormacaoPrecoItemInsert.PrecoVenda = formacaoPrecoTributacaoResult.PrecoVenda;
                    operacaoFormacaoPrecoItemInsert.PrecoAtacado = formacaoPrecoTributacaoResult.PrecoAtacado;
                    operacaoFormacaoPrecoItemInsert.PrecoEquilibrio = formacaoPrecoTributacaoResult.PrecoEquilibrio;
                    operacaoFormacaoPrecoItemInsert.PrecoEquilibrioFiscal = formacaoPrecoTributacaoResult.PrecoEquilibrioFiscal;
                    operacaoFormacaoPrecoItemInsert.MarkUpPercentual = formacaoPrecoTributacaoResult.MarkUp;
                    operacaoFormacaoPrecoItemInsert.MarkUpPrecoCompraPercentual = formacaoPrecoTributacaoResult.MarkUpPrecoCompra;

                    // Each item is saved as soon as it is built, passing false as the second
                    // argument, before the next purchase item is read.
                    this.SaveOperacaoFormacaoPreco(operacaoFormacaoPrecoItemInsert, false);
                }
            } catch (Exception ex) {
                // Any exception from decryption, queries, calculation or saving ends the whole run
                // and is shown as an error notification with its message text, with 0 as the last
                // argument.
                ControlUtils.ShowNotificationError(ex.Message, null, 0);
            }
        }

        /// <summary>
        /// Only forwards the request to OperacaoLiberacaoControl.OnVerificarLiberacoes. Unlike the
        /// handler above, errors are shown in a message box built from the exception.
        /// </summary>
        private void btnAtualizarPrecosCompra_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                this.OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Reuses the page's CompraNaoFiscal when it is already set and creates a new one
        /// otherwise. In both cases its key is reset from the hidden field, so it always points to
        /// the purchase currently on the page.
        /// </summary>
        protected void VerificarLiberacoes()
        {
            this.CompraNaoFiscal = this.CompraNaoFiscal ?? new Domain.Entities.Operacao.Compra.CompraNaoFiscalVO();
            Veltatec.Data.Framework.Util.ManagedEntityUtils.SetPrimaryKey(this.CompraNaoFiscal, EncryptUtils.Decrypt(FormaterUtils.FormatString(this.hiddenOperacaoPrimaryKey.StatelessValue)));

            // Asks the supervisor business for a release tied to this purchase and adds it to
            // OperacaoLiberacaoControl. The description embeds the purchase's DefaultText, read
            // after its key was set above.
            this.OperacaoLiberacaoControl.AddLiberacao(Business.Operacoes.Supervisao.SupervisorOperacaoLiberacaoBusiness.FaturarTodosPrecosCompraNotaFiscalFornecedor(this.CompraNaoFiscal, String.Format("Atualizar todos os Preços de Compra da NF[{0}]", this.CompraNaoFiscal.DefaultText)));
        }
    }
}
