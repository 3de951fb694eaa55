/*
 * Builds price-formation items in bulk from the items of the operation that a price-formation
 * operation points to, and asks for a supervisor release to update purchase prices. For each
 * origin item without an item yet under the default price table, the click handler fills
 * TributacaoArgs from the packaging's entry and exit tax rules and the table's percentages. It
 * passes them to TributacaoBusiness.CalcularValores and saves a new item built from the rules, the
 * result and any earlier price formation. The second handler passes control to
 * OperacaoLiberacaoControl. VerificarLiberacoes registers the release request for the origin
 * operation on that control.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.UI.Entity;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Master.Pages;
using PelnoDex.Web.UI.Utils;
using System;
using System.Linq.Expressions;

namespace PelnoDex.Web.Operacoes.FormacaoPreco
{
    public partial class WMFormacaoPrecoOperacao : WMGenericClass
    {
        #region EVENTOS DOS CONTROLES

        /// <summary>
        /// Handles the "invoice all" button. The encrypted operation key is read from a hidden
        /// field, and one item is created per origin item that has none yet. Existing items are
        /// left untouched, so clicking again only adds items for origin items that still lack one.
        /// </summary>
        private void BtnFaturarTodos_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The hidden field holds the operation key encrypted. It is formatted as a string
                // and then decrypted before any lookup.
                var operacaoOrigemKey = EncryptUtils.Decrypt(FormaterUtils.FormatString(HiddenOperacaoPrimaryKey.StatelessValue));

                // The origin item list is what the loop walks; if it is empty, nothing is created
                // and no message is shown.
                var itemOrigemList = GetItemOrigemList(operacaoOrigemKey);

                var empresa = PageUtils.GetEmpresaVWLogada(this.Page);

                // All items in this run use the company's default price table. Its percentages
                // feed the calculation and its flag decides where profit comes from.
                var tabelaPrecoPadrao = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresa);

                // Decrypts the same hidden value again, so both lookups use the same key.
                var operacaoFormacaoPreco = GetOperacaoFormacaoPreco(EncryptUtils.Decrypt(FormaterUtils.FormatString(HiddenOperacaoPrimaryKey.StatelessValue)));

                foreach (var itemOrigem in itemOrigemList)
                {
                    // This object is built only to obtain a PrimaryKey from the operation, table
                    // and packaging for the lookup below. It is replaced and never saved.
                    var operacaoFormacaoPrecoItem = new OperacaoFormacaoPrecoItemVO()
                    {
                        OperacaoFormacaoPreco = operacaoFormacaoPreco,
                        TabelaPreco = tabelaPrecoPadrao,
                        ProdutoEmbalagem = itemOrigem.ProdutoEmbalagem
                    };

                    // The key is taken out before the variable is overwritten by the lookup
                    // result.
                    var itemPrimaryKey = operacaoFormacaoPrecoItem.PrimaryKey;

                    // The lookup result overwrites the placeholder. A non-null result means an
                    // item with this key already exists for this operation, table and packaging.
                    operacaoFormacaoPrecoItem = GetOperacaoFormacaoPrecoItem(itemPrimaryKey
                        , ExpressionList.New(() => itemOrigem.Id)
                    );

                    // Existing items are skipped rather than recalculated, which keeps manual
                    // edits made on them.
                    if (operacaoFormacaoPrecoItem != null)
                        continue;

                    // Apenas para facilitar a leitura
                    var produtoEmbalagem = itemOrigem.ProdutoEmbalagem;

                    // Entry taxes always come from the packaging's main tax rule.
                    var regraTributariaEntrada = itemOrigem.ProdutoEmbalagem.RegraTributaria;
                    // Exit taxes use RegraTributariaModuloCalreLia when it is set and otherwise
                    // fall back to RegraTributaria. With no module rule, entry and exit values are
                    // read from the same rule object.
                    var regraTributariaSaida = itemOrigem.ProdutoEmbalagem.RegraTributariaModuloCalreLia ?? itemOrigem.ProdutoEmbalagem.RegraTributaria;

                    // Gathers every input of the tax calculation. Freight, other expenses,
                    // discounts, suggested prices, income tax, CSLL and CPP are fixed at zero
                    // here, so the bulk run never includes them.
                    var tributacaoArgs = new TributacaoArgs();
                    // The gross unit value of the origin item is the starting price of the
                    // calculation and is also stored below as PrecoCompra.
                    tributacaoArgs.PrecoInicial = itemOrigem.ValorUnitarioBruto;
                    tributacaoArgs.PrecoVendaSugerido = 0;
                    tributacaoArgs.PrecoAtacadoSugerido = 0;
                    tributacaoArgs.ImpostoFreteValor = 0;
                    tributacaoArgs.ImpostoOutrasDespesasValor = 0;
                    tributacaoArgs.ImpostoDescontosValor = 0;
                    // Tributos de Entrada
                    tributacaoArgs.ImpostoIcmsPercentual = regraTributariaEntrada.AliquotaIcmsEntrada;
                    // Entry percentages are copied one to one from the entry rule, except the
                    // FCP-ST value, which comes from the origin item itself.
                    tributacaoArgs.ImpostoReducaoIcmsPercentual = regraTributariaEntrada.AliquotaReducaoIcmsEntrada;
                    tributacaoArgs.ImpostoReducaoIcmsStPercentual = regraTributariaEntrada.AliquotaReducaoIcmsStEntrada;
                    tributacaoArgs.ImpostoIcmsCreditoStPercentual = regraTributariaEntrada.AliquotaIcmsStCreditoEntrada;
                    tributacaoArgs.ImpostoIcmsStPercentual = regraTributariaEntrada.AliquotaIcmsStEntrada;
                    tributacaoArgs.ImpostoMvaStPercentual = regraTributariaEntrada.MvaEntrada;
                    tributacaoArgs.ImpostoPautaValor = regraTributariaEntrada.PautaEntrada;
                    tributacaoArgs.ImpostoFcpStValor = itemOrigem.FcpStValor;
                    tributacaoArgs.ImpostoIpiPercentual = regraTributariaEntrada.AliquotaIpiEntrada;
                    tributacaoArgs.ImpostoPisPercentual = regraTributariaEntrada.AliquotaPisEntrada;
                    tributacaoArgs.ImpostoCofinsPercentual = regraTributariaEntrada.AliquotaCofinsEntrada;
                    // Tributos de Saida
                    tributacaoArgs.PrecoImpostoRendaPercentual = 0;
                    // These zeros also flow into the saved item's exit percentages, because the
                    // item copies them back from tributacaoArgs.
                    tributacaoArgs.PrecoCsllPercentual = 0;
                    tributacaoArgs.PrecoCppPercentual = 0;
                    // Only the Id of the exit ICMS CST is passed. A rule without CstIcmsSaida
                    // throws here and ends the whole run in the catch.
                    tributacaoArgs.PrecoCstIcms = regraTributariaSaida.CstIcmsSaida.Id;
                    tributacaoArgs.PrecoIcmsPercentual = regraTributariaSaida.AliquotaIcmsSaida;
                    tributacaoArgs.PrecoReducaoIcmsPercentual = regraTributariaSaida.AliquotaReducaoIcmsSaida;
                    tributacaoArgs.PrecoReducaoIcmsStPercentual = regraTributariaSaida.AliquotaReducaoIcmsStSaida;
                    tributacaoArgs.PrecoIcmsCreditoStPercentual = regraTributariaSaida.AliquotaIcmsStCreditoSaida;
                    tributacaoArgs.PrecoIcmsStPercentual = regraTributariaSaida.AliquotaIcmsStSaida;
                    tributacaoArgs.PrecoMvaStPercentual = regraTributariaSaida.MvaSaida;
                    tributacaoArgs.PrecoPautaValor = regraTributariaSaida.PautaSaida;
                    tributacaoArgs.PrecoIpiPercentual = regraTributariaSaida.AliquotaIpiSaida;
                    tributacaoArgs.PrecoPisPercentual = regraTributariaSaida.AliquotaPisSaida;
                    tributacaoArgs.PrecoCofinsPercentual = regraTributariaSaida.AliquotaCofinsSaida;
                    // Functional cost and commission come from the default table, not from the tax
                    // rule.
                    tributacaoArgs.PrecoCustoFuncionalPercentual = tabelaPrecoPadrao.CustoFuncionalPercentual;
                    tributacaoArgs.PrecoComissaoPercentual = tabelaPrecoPadrao.ComissaoPercentual;

                    // Looks up the last price formation for the same default table and packaging,
                    // if there is one. Its values are used for the profit choice and for the
                    // "previous" fields of the new item.
                    FormacaoPrecoVO formacaoPrecoAnterior = new FormacaoPrecoVO();
                    // Only the seven listed fields are requested, and these are all the code reads
                    // from the result. The result is null when no record matches, and both later
                    // uses check for that.
                    formacaoPrecoAnterior = EntityUtils.GetEntityByCriteria<FormacaoPrecoVO>(formacaoPrecoAnterior
                        , ExpressionList.New(() => formacaoPrecoAnterior.PrecoVenda
                            , () => formacaoPrecoAnterior.PrecoEfetivoDeCompra
                            , () => formacaoPrecoAnterior.PrecoCusto
                            , () => formacaoPrecoAnterior.PrecoCompra
                            , () => formacaoPrecoAnterior.QtdeMinimaPrecoAtacado
                            , () => formacaoPrecoAnterior.LucroPercentual
                            , () => formacaoPrecoAnterior.LucroAtacadoPercentual)
                        , DetachedCriteria.New(() => formacaoPrecoAnterior.TabelaPreco.Id == tabelaPrecoPadrao.Id
                            , () => formacaoPrecoAnterior.ProdutoEmbalagem.Id == produtoEmbalagem.Id
                        )
                    );

                    // Profit is kept from the earlier formation only when the table's flag is on
                    // and such a formation exists. For example, with the flag on and an earlier
                    // 30% margin, 30% is used even if the table says 25%.
                    if (tabelaPrecoPadrao.IsManterLucroFaturarTodos && formacaoPrecoAnterior != null)
                    {
                        tributacaoArgs.PrecoLucroPercentual = formacaoPrecoAnterior.LucroPercentual;
                        tributacaoArgs.PrecoLucroAtacadoPercentual = formacaoPrecoAnterior.LucroAtacadoPercentual;
                    }
                    else
                    {
                        // Used when the flag is off, and also when there is no earlier formation
                        // for this packaging. In the example above this gives the table's 25%.
                        tributacaoArgs.PrecoLucroPercentual = tabelaPrecoPadrao.LucroPercentual;
                        tributacaoArgs.PrecoLucroAtacadoPercentual = tabelaPrecoPadrao.LucroAtacadoPercentual;
                    }

                    // The company's tax regime is read again on every pass of the loop and passed
                    // by Id.
                    tributacaoArgs.RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(empresa).Id;

                    // All derived values come from this one call: sale, wholesale and break-even
                    // prices, effective purchase price, cost, markups and the money amounts for
                    // taxes, commission and profit.
                    var tributacaoResult = TributacaoBusiness.CalcularValores(tributacaoArgs);

                    // Replaces the null lookup result with the item to save. ItemPrimaryKey ties
                    // it to the origin item, and the logged user with the server's local time
                    // marks the last change.
                    operacaoFormacaoPrecoItem = new OperacaoFormacaoPrecoItemVO()
                    {
                        TabelaPreco = tabelaPrecoPadrao,
                        ProdutoEmbalagem = produtoEmbalagem,
                        OperacaoFormacaoPreco = operacaoFormacaoPreco,
                        ItemPrimaryKey = itemOrigem.PrimaryKey,
                        UsuarioUltimaAlteracao = PageUtils.GetUsuarioLogado(this.Page),
                        DataUltimaAlteracao = DateTime.Now,
                        // Faturamento
                        PrecoCompra = itemOrigem.ValorUnitarioBruto,
                        // Entrada
                        FreteValorEntradaPercentual = tributacaoResult.ImpostoFretePercentual,
                        OutrasDespesasEntradaPercentual = tributacaoResult.ImpostoOutrasDespesasPercentual,
                        DescontoValorEntradaPercentual = tributacaoResult.ImpostoDescontosPercentual,
                        AliquotaIcmsEntradaPercentual = regraTributariaEntrada.AliquotaIcmsEntrada,
                        IcmsDesoneradoEntradaPercentual = tributacaoResult.ImpostoIcmsDesoneradoPercentual,
                        AliquotaIcmsStCreditoEntradaPercentual = regraTributariaEntrada.AliquotaIcmsStCreditoEntrada,
                        AliquotaReducaoIcmsEntradaPercentual = regraTributariaEntrada.AliquotaReducaoIcmsEntrada,
                        AliquotaReducaoIcmsStEntradaPercentual = regraTributariaEntrada.AliquotaReducaoIcmsStEntrada,
                        AliquotaIcmsStEntradaPercentual = regraTributariaEntrada.AliquotaIcmsStEntrada,
                        MvaEntradaPercentual = regraTributariaEntrada.MvaEntrada,
                        AliquotaIpiEntradaPercentual = regraTributariaEntrada.AliquotaIpiEntrada,
                        AliquotaPisEntradaPercentual = regraTributariaEntrada.AliquotaPisEntrada,
                        AliquotaCofinsEntradaPercentual = regraTributariaEntrada.AliquotaCofinsEntrada,
                        // Saida
                        ImpostoRendaSaidaPercentual = tributacaoArgs.PrecoImpostoRendaPercentual,
                        AliquotaCsllSaidaPercentual = tributacaoArgs.PrecoCsllPercentual,
                        AliquotaCppSaidaPercentual = tributacaoArgs.PrecoCppPercentual,
                        AliquotaIcmsSaidaPercentual = regraTributariaSaida.AliquotaIcmsSaida,
                        AliquotaReducaoIcmsSaidaPercentual = regraTributariaSaida.AliquotaReducaoIcmsSaida,
                        AliquotaReducaoIcmsStSaidaPercentual = regraTributariaSaida.AliquotaReducaoIcmsStSaida,
                        AliquotaIcmsStSaidaPercentual = regraTributariaSaida.AliquotaIcmsStSaida,
                        MvaSaidaPercentual = regraTributariaSaida.MvaSaida,
                        AliquotaIpiSaidaPercentual = regraTributariaSaida.AliquotaIpiSaida,
                        AliquotaPisSaidaPercentual = regraTributariaSaida.AliquotaPisSaida,
                        AliquotaCofinsSaidaPercentual = regraTributariaSaida.AliquotaCofinsSaida,
                        CustoFuncionalPercentual = tributacaoArgs.PrecoCustoFuncionalPercentual,
                        ComissaoSaidaPercentual = tributacaoArgs.PrecoComissaoPercentual,
                        // Resultado
                        LucroPercentual = tributacaoResult.LucroPercentual,
                        LucroAtacadoPercentual = tributacaoResult.LucroAtacadoPercentual,
                        // Entrada
                        FreteValorEntradaValor = tributacaoResult.ImpostoFreteValor,
                        OutrasDespesasEntradaValor = tributacaoResult.ImpostoOutrasDespesasValor,
                        DescontoValorEntradaValor = tributacaoResult.ImpostoDescontosValor,
                        AliquotaIcmsEntradaValor = regraTributariaEntrada.AliquotaIcmsEntrada,
                        IcmsDesoneradoEntradaValor = tributacaoResult.ImpostoIcmsDesoneradoValor,
                        AliquotaIcmsStCreditoEntradaValor = regraTributariaEntrada.AliquotaIcmsStCreditoEntrada,
                        AliquotaReducaoIcmsEntradaValor = regraTributariaEntrada.AliquotaReducaoIcmsEntrada,
                        AliquotaReducaoIcmsStEntradaValor = regraTributariaEntrada.AliquotaReducaoIcmsStEntrada,
                        AliquotaIcmsStEntradaValor = regraTributariaEntrada.AliquotaIcmsStEntrada,
                        MvaEntradaValor = regraTributariaEntrada.MvaEntrada,
                        PautaEntradaValor = regraTributariaEntrada.PautaEntrada,
                        FcpStEntradaValor = tributacaoArgs.ImpostoFcpStValor,
                        AliquotaIpiEntradaValor = regraTributariaEntrada.AliquotaIpiEntrada,
                        AliquotaPisEntradaValor = regraTributariaEntrada.AliquotaPisEntrada,
                        AliquotaCofinsEntradaValor = regraTributariaEntrada.AliquotaCofinsEntrada,
                        PrecoEfetivoDeCompra = tributacaoResult.PrecoEfetivoDeCompra,
                        PrecoCusto = tributacaoResult.PrecoCusto,
                        // Saida
                        ImpostoRendaSaidaValor = tributacaoResult.ImpostoRendaValor,
                        AliquotaCsllSaidaValor = tributacaoResult.CsllValor,
                        AliquotaCppSaidaValor = tributacaoResult.CppValor,
                        AliquotaIcmsSaidaValor = regraTributariaSaida.AliquotaIcmsSaida,
                        AliquotaReducaoIcmsSaidaValor = regraTributariaSaida.AliquotaReducaoIcmsSaida,
                        AliquotaReducaoIcmsStSaidaValor = regraTributariaSaida.AliquotaReducaoIcmsStSaida,
                        AliquotaIcmsStSaidaValor = regraTributariaSaida.AliquotaIcmsStSaida,
                        MvaSaidaValor = regraTributariaSaida.MvaSaida,
                        PautaSaidaValor = regraTributariaSaida.PautaSaida,
                        AliquotaIpiSaidaValor = regraTributariaSaida.AliquotaIpiSaida,
                        AliquotaPisSaidaValor = regraTributariaSaida.AliquotaPisSaida,
                        AliquotaCofinsSaidaValor = regraTributariaSaida.AliquotaCofinsSaida,
                        CustoFuncionalValor = tributacaoResult.CustoFuncionalValor,
                        ComissaoSaidaValor = tributacaoResult.ComissaoValor,
                        LucroValor = tributacaoResult.LucroValor,
                        LucroAtacadoValor = tributacaoResult.LucroAtacadoValor,
                    };

                    // Preco Compra Anterior
                    if (formacaoPrecoAnterior != null)
                    {
                        // The "previous" fields and the wholesale minimum quantity are filled only
                        // when an earlier formation exists; otherwise they keep the object's
                        // defaults.
                        operacaoFormacaoPrecoItem.PrecoEfetivoDeCompraAnterior = formacaoPrecoAnterior.PrecoEfetivoDeCompra;
                        operacaoFormacaoPrecoItem.PrecoCustoAnterior = formacaoPrecoAnterior.PrecoCusto;
                        operacaoFormacaoPrecoItem.PrecoCompraAnterior = formacaoPrecoAnterior.PrecoCompra;
                        operacaoFormacaoPrecoItem.PrecoVendaAnterior = formacaoPrecoAnterior.PrecoVenda;
                        // The wholesale minimum quantity is carried over unchanged, since the
                        // calculation does not produce one.
                        operacaoFormacaoPrecoItem.QtdeMinimaPrecoAtacado = formacaoPrecoAnterior.QtdeMinimaPrecoAtacado;
                    }

                    // Prices always come from the new calculation, even when profit was kept from
                    // the earlier formation; the earlier sale price is kept only in
                    // PrecoVendaAnterior.
                    operacaoFormacaoPrecoItem.PrecoVenda = tributacaoResult.PrecoVenda;
                    operacaoFormacaoPrecoItem.PrecoAtacado = tributacaoResult.PrecoAtacado;
                    operacaoFormacaoPrecoItem.PrecoEquilibrio = tributacaoResult.PrecoEquilibrio;
                    operacaoFormacaoPrecoItem.PrecoEquilibrioFiscal = tributacaoResult.PrecoEquilibrioFiscal;
                    operacaoFormacaoPrecoItem.MarkUpPercentual = tributacaoResult.MarkUp;
                    operacaoFormacaoPrecoItem.MarkUpPrecoCompraPercentual = tributacaoResult.MarkUpPrecoCompra;

                    // Each item is saved as soon as it is built. If a later item throws, the items
                    // before it have already gone through this call.
                    SaveOperacaoFormacaoPreco(operacaoFormacaoPrecoItem, false);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the loop ends the run, and only the exception message is shown to
                // the user.
                ControlUtils.ShowApplicationError(ex.Message);
                return;
            }
        }

        /// <summary>
        /// Handles the button that updates purchase prices by passing control to the release
        /// control's check. Errors raised there are shown in a message box, not as an application
        /// error.
        /// </summary>
        private void BtnAtualizarPrecosCompra_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The code shown does not update prices here; any change depends on what the
                // release control does after its check.
                this.OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception ex)
            {
                // Unlike the other handler, the whole exception object is passed to the message
                // box.
                ControlUtils.ShowMessageBox(ex);
            }
        }

        #endregion

        #region METODOS DA CLASSE

        /// <summary>
        /// Builds a release request for updating all purchase prices of the origin operation and
        /// adds it to the release control.
        /// </summary>
        protected void VerificarLiberacoes()
        {
            // The origin operation is read as a supplier invoice; its key and key description
            // identify the request.
            var notaFiscalFornecedor = this.GetOperacaoOrigem();

            var notaFiscalFornecedorLiberacao = SupervisorOperacaoLiberacaoBusiness.FaturarTodosPrecosCompraNotaFiscalFornecedor(notaFiscalFornecedor.PrimaryKey
                , String.Format("Atualizar todos os Preços de Compra da Operação[{0}]", notaFiscalFornecedor.PrimaryKeyDescription));
            // The request is only added to the control here; this method does not act on approval
            // or refusal.
            this.OperacaoLiberacaoControl.AddLiberacao(notaFiscalFornecedorLiberacao);
        }
        #endregion
    }
}
