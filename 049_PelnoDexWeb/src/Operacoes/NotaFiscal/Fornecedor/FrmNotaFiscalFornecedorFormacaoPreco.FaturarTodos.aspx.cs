/*
 * Builds the price-formation records for every item of the current supplier invoice, and registers
 * a supervisor release request for updating its purchase prices. btnFaturarTodos_Click loads the
 * invoice items and the logged company's default price table. For each item that has no
 * price-formation item yet, it fills TributacaoArgs from the item's tax rule and the table, runs
 * TributacaoBusiness.CalcularValores and saves a new item built from the rule, the arguments and
 * the result. btnAtualizarPrecosCompra_Click hands off to
 * OperacaoLiberacaoControl.OnVerificarLiberacoes. VerificarLiberacoes sets the invoice key from
 * the encrypted hidden field and adds a release request to that control.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using PelnoDex.Web.Gui.Controls;
using Ext.Net;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorFormacaoPreco : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Prices every item of the open invoice against the default price table. It needs
        /// this.NotaFiscalFornecedor loaded with Empresa, Pessoa, Modelo, Serie and Numero, and
        /// hiddenNotaPrimaryKey holding the encrypted key of the price-formation header. Items that
        /// already have a price-formation item are skipped, so a second click only adds the items
        /// still missing.
        /// </summary>
        private void btnFaturarTodos_Click(object sender, DirectEventArgs e)
        {
            // One try covers the whole loop. The first exception, from any item, ends the loop, so
            // later items are not processed, and only its message is shown.
            try
            {
                NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
                // Filters on the five fields that identify the current invoice: company, person,
                // model, series and number. Only items of that invoice come back. The select list
                // brings each item's packaging Id and tax rule, which the loop reads for every
                // item.
                IList<NotaFiscalFornecedorItemVO> notasItem = EntityUtils.GetAll<NotaFiscalFornecedorItemVO>(notaFiscalFornecedorItem, Veltatec.Data.Framework.Criteria.ExpressionList.New(
                        () => notaFiscalFornecedorItem,
                        () => notaFiscalFornecedorItem.NotaFiscalFornecedor.FreteFaturamentoValor,
                        () => notaFiscalFornecedorItem.NotaFiscalFornecedor.ImpostosFaturamentoValor,
                        () => notaFiscalFornecedorItem.NotaFiscalFornecedor.OutrosFaturamentoValor,
                        () => notaFiscalFornecedorItem.NotaFiscalFornecedor.FreteFaturamentoPercentual,
                        () => notaFiscalFornecedorItem.NotaFiscalFornecedor.ImpostosFaturamentoPercentual,
                        () => notaFiscalFornecedorItem.NotaFiscalFornecedor.OutrosFaturamentoPercentual,
                        () => notaFiscalFornecedorItem.ProdutoEmbalagem.Id,
                        () => notaFiscalFornecedorItem.ProdutoEmbalagem.RegraTributaria),
                    Veltatec.Data.Framework.Criteria.DetachedCriteria.New(
                        () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id == this.NotaFiscalFornecedor.Empresa.Id,
                        () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id == this.NotaFiscalFornecedor.Pessoa.Id,
                        () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id == this.NotaFiscalFornecedor.Modelo.Id,
                        () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie == this.NotaFiscalFornecedor.Serie,
                        () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero == this.NotaFiscalFornecedor.Numero)
                );

                // The logged company drives two choices: the default price table here, and the
                // fiscal regime read inside the loop.
                EmpresaVW empresaVW = PelnoDex.Web.UI.Utils.PageUtils.GetEmpresaVWLogada(this.Page);
                // This single table supplies the functional cost, commission and default margins
                // for every item, and it is part of each item's lookup key.
                TabelaPrecoVO tabelaPrecoPrincipal = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao((EmpresaVO)empresaVW);

                NotaFiscalFornecedorFormacaoPrecoVO notaFiscalFornecedorFormacaoPreco = new NotaFiscalFornecedorFormacaoPrecoVO();
                // Loads the price-formation header from the decrypted hidden key. Every item
                // created below is linked to this same header.
                notaFiscalFornecedorFormacaoPreco = GetNotaFiscalFormacaoPreco(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)), null);

                foreach (NotaFiscalFornecedorItemVO itemNota in notasItem)
                {
                    // This object is only a probe. It carries just the header, the table and the
                    // packaging, so its PrimaryKey can be read as the lookup key for an existing
                    // item.
                    NotaFiscalFornecedorFormacaoPrecoItemVO notaFiscalFormacaoPreco = new NotaFiscalFornecedorFormacaoPrecoItemVO { NotaFiscalFornecedorFormacaoPreco = notaFiscalFornecedorFormacaoPreco, TabelaPreco = tabelaPrecoPrincipal, ProdutoEmbalagem = itemNota.ProdutoEmbalagem };
                    string wherePrimaryKey = notaFiscalFormacaoPreco.PrimaryKey;

                    // Returns null when no item exists under that key. A non-null result means
                    // this packaging is already priced on this header for this table.
                    notaFiscalFormacaoPreco = GetNotaFiscalFormacaoPrecoItem(wherePrimaryKey, Veltatec.Data.Framework.Criteria.ExpressionList.New(() => itemNota.Id));

                    // An existing item is left untouched, so prices already formed for it are not
                    // recalculated or overwritten.
                    if (notaFiscalFormacaoPreco != null)
                    {
                        continue;
                    }

                    ProdutoEmbalagemVO produtoEmbalagem = itemNota.ProdutoEmbalagem;
                    RegraTributariaVO regraTributaria = itemNota.ProdutoEmbalagem.RegraTributaria;
                    // Entry-side arguments (Imposto*) come from the rule's Entrada rates and
                    // exit-side arguments (Preco*) from its Saida rates. The calculation starts
                    // from the item's gross unit value. Freight, other expenses, discounts,
                    // suggested prices and the income tax, CSLL and CPP rates all go in as zero.
                    TributacaoArgs argsTributos = new TributacaoArgs();
                    argsTributos.PrecoInicial = itemNota.ValorUnitarioBruto;
                    argsTributos.PrecoVendaSugerido = 0;
                    argsTributos.PrecoAtacadoSugerido = 0;
                    argsTributos.ImpostoFreteValor = 0;
                    argsTributos.ImpostoOutrasDespesasValor = 0;
                    argsTributos.ImpostoDescontosValor = 0;
                    // The packaging must have a tax rule. A null rule throws here and ends the
                    // whole run.
                    argsTributos.ImpostoIcmsPercentual = regraTributaria.AliquotaIcmsEntrada;
                    argsTributos.ImpostoReducaoIcmsPercentual = regraTributaria.AliquotaReducaoIcmsEntrada;
                    argsTributos.ImpostoReducaoIcmsStPercentual = regraTributaria.AliquotaReducaoIcmsStEntrada;
                    argsTributos.ImpostoIcmsCreditoStPercentual = regraTributaria.AliquotaIcmsStCreditoEntrada;
                    argsTributos.ImpostoIcmsStPercentual = regraTributaria.AliquotaIcmsStEntrada;
                    argsTributos.ImpostoMvaStPercentual = regraTributaria.MvaEntrada;
                    argsTributos.ImpostoPautaValor = regraTributaria.PautaEntrada;
                    argsTributos.ImpostoIpiPercentual = regraTributaria.AliquotaIpiEntrada;
                    argsTributos.ImpostoPisPercentual = regraTributaria.AliquotaPisEntrada;
                    argsTributos.ImpostoCofinsPercentual = regraTributaria.AliquotaCofinsEntrada;
                    argsTributos.PrecoImpostoRendaPercentual = 0;
                    argsTributos.PrecoCsllPercentual = 0;
                    argsTributos.PrecoCppPercentual = 0;
                    // CstIcmsSaida must be set on the rule, since its Id is read directly. A null
                    // value throws and stops all remaining items.
                    argsTributos.PrecoCstIcms = regraTributaria.CstIcmsSaida.Id;
                    argsTributos.PrecoIcmsPercentual = regraTributaria.AliquotaIcmsSaida;
                    argsTributos.PrecoReducaoIcmsPercentual = regraTributaria.AliquotaReducaoIcmsSaida;
                    argsTributos.PrecoReducaoIcmsStPercentual = regraTributaria.AliquotaReducaoIcmsStSaida;
                    argsTributos.PrecoIcmsCreditoStPercentual = regraTributaria.AliquotaIcmsStCreditoSaida;
                    argsTributos.PrecoIcmsStPercentual = regraTributaria.AliquotaIcmsStSaida;
                    argsTributos.PrecoMvaStPercentual = regraTributaria.MvaSaida;
                    argsTributos.PrecoPautaValor = regraTributaria.PautaSaida;
                    argsTributos.PrecoIpiPercentual = regraTributaria.AliquotaIpiSaida;
                    argsTributos.PrecoPisPercentual = regraTributaria.AliquotaPisSaida;
                    argsTributos.PrecoCofinsPercentual = regraTributaria.AliquotaCofinsSaida;
                    // Functional cost and commission come only from the price table, never from
                    // the product or a previous pricing.
                    argsTributos.PrecoCustoFuncionalPercentual = tabelaPrecoPrincipal.CustoFuncionalPercentual;
                    argsTributos.PrecoComissaoPercentual = tabelaPrecoPrincipal.ComissaoPercentual;

                    FormacaoPrecoVO formacaoPrecoAnterior = new FormacaoPrecoVO();
                    // Finds the last pricing of this packaging in the same table. The result is
                    // null when there is none, and both the margin choice and the carried-over
                    // fields below check for that.
                    formacaoPrecoAnterior = EntityUtils.GetEntityByCriteria<FormacaoPrecoVO>(formacaoPrecoAnterior
                        , Veltatec.Data.Framework.Criteria.ExpressionList.New(
                            () => formacaoPrecoAnterior.PrecoVenda,
                            () => formacaoPrecoAnterior.QtdeMinimaPrecoAtacado,
                            () => formacaoPrecoAnterior.LucroPercentual,
                            () => formacaoPrecoAnterior.LucroAtacadoPercentual)
                        , Veltatec.Data.Framework.Criteria.DetachedCriteria.New(
                            () => formacaoPrecoAnterior.TabelaPreco.Id == tabelaPrecoPrincipal.Id,
                            () => formacaoPrecoAnterior.ProdutoEmbalagem.Id == produtoEmbalagem.Id));

                    // With IsManterLucroFaturarTodos set, each product keeps the profit margins
                    // from its previous pricing instead of the table's margins. A product with
                    // no previous pricing uses the table's margins.
                    if (tabelaPrecoPrincipal.IsManterLucroFaturarTodos && formacaoPrecoAnterior != null)
                    {
                        // For example, with a table margin of 30% and a previous margin of 25%,
                        // the flag makes the calculation use 25%.
                        argsTributos.PrecoLucroPercentual = formacaoPrecoAnterior.LucroPercentual;
                        argsTributos.PrecoLucroAtacadoPercentual = formacaoPrecoAnterior.LucroAtacadoPercentual;
                    }
                    else
                    {
                        argsTributos.PrecoLucroPercentual = tabelaPrecoPrincipal.LucroPercentual;
                        argsTributos.PrecoLucroAtacadoPercentual = tabelaPrecoPrincipal.LucroAtacadoPercentual;
                    }

                    // The fiscal regime is passed by its Id. It is read again for each item,
                    // although the company stays the same for the whole loop.
                    argsTributos.RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal((EmpresaVO)empresaVW, false).Id;

                    // Turns the arguments into the cost, the retail and wholesale prices, the
                    // break-even prices, the markups, and the margin values and percentages stored
                    // below.
                    TributacaoResult tributacaoResult = TributacaoBusiness.CalcularValores(argsTributos);

                    // A fresh item is built because the lookup variable is null at this point. It
                    // is linked to the header, the table, the packaging and the source invoice
                    // item's key, and it records the user and time of the change.
                    NotaFiscalFornecedorFormacaoPrecoItemVO formacaoPrecoItem = new NotaFiscalFornecedorFormacaoPrecoItemVO();
                    formacaoPrecoItem.TabelaPreco = tabelaPrecoPrincipal;
                    formacaoPrecoItem.ProdutoEmbalagem = produtoEmbalagem;
                    formacaoPrecoItem.NotaFiscalFornecedorFormacaoPreco = notaFiscalFornecedorFormacaoPreco;
                    formacaoPrecoItem.NotaFiscalFornecedorItemPrimaryKey = itemNota.PrimaryKey;
                    formacaoPrecoItem.UsuarioUltimaAlteracao = PelnoDex.Web.UI.Utils.PageUtils.GetUsuarioLogado(this.Page);
                    formacaoPrecoItem.DataUltimaAlteracao = DateTime.Now;
                    formacaoPrecoItem.PrecoCompra = itemNota.ValorUnitarioBruto;
                    // Freight, other expenses, discount and exempted ICMS percentages come from
                    // the calculation result. The other entry rates are copied straight from the
                    // tax rule.
                    formacaoPrecoItem.FreteValorEntradaPercentual = tributacaoResult.ImpostoFretePercentual;
                    formacaoPrecoItem.OutrasDespesasEntradaPercentual = tributacaoResult.ImpostoOutrasDespesasPercentual;
                    formacaoPrecoItem.DescontoValorEntradaPercentual = tributacaoResult.ImpostoDescontosPercentual;
                    formacaoPrecoItem.AliquotaIcmsEntradaPercentual = regraTributaria.AliquotaIcmsEntrada;
                    formacaoPrecoItem.IcmsDesoneradoEntradaPercentual = tributacaoResult.ImpostoIcmsDesoneradoPercentual;
                    formacaoPrecoItem.AliquotaIcmsStCreditoEntradaPercentual = regraTributaria.AliquotaIcmsStCreditoEntrada;
                    formacaoPrecoItem.AliquotaReducaoIcmsEntradaPercentual = regraTributaria.AliquotaReducaoIcmsEntrada;
                    formacaoPrecoItem.AliquotaReducaoIcmsStEntradaPercentual = regraTributaria.AliquotaReducaoIcmsStEntrada;
                    formacaoPrecoItem.AliquotaIcmsStEntradaPercentual = regraTributaria.AliquotaIcmsStEntrada;
                    formacaoPrecoItem.MvaEntradaPercentual = regraTributaria.MvaEntrada;
                    formacaoPrecoItem.PautaEntradaValor = regraTributaria.PautaEntrada;
                    formacaoPrecoItem.AliquotaIpiEntradaPercentual = regraTributaria.AliquotaIpiEntrada;
                    formacaoPrecoItem.AliquotaPisEntradaPercentual = regraTributaria.AliquotaPisEntrada;
                    formacaoPrecoItem.AliquotaCofinsEntradaPercentual = regraTributaria.AliquotaCofinsEntrada;
                    // Income tax, CSLL and CPP rates were passed as zero, so these three fields
                    // are stored as zero.
                    formacaoPrecoItem.ImpostoRendaSaidaPercentual = argsTributos.PrecoImpostoRendaPercentual;
                    formacaoPrecoItem.AliquotaCsllSaidaPercentual = argsTributos.PrecoCsllPercentual;
                    formacaoPrecoItem.AliquotaCppSaidaPercentual = argsTributos.PrecoCppPercentual;
                    formacaoPrecoItem.AliquotaIcmsSaidaPercentual = regraTributaria.AliquotaIcmsSaida;
                    formacaoPrecoItem.AliquotaReducaoIcmsSaidaPercentual = regraTributaria.AliquotaReducaoIcmsSaida;
                    formacaoPrecoItem.AliquotaReducaoIcmsStSaidaPercentual = regraTributaria.AliquotaReducaoIcmsStSaida;
                    formacaoPrecoItem.AliquotaIcmsStSaidaPercentual = regraTributaria.AliquotaIcmsStSaida;
                    formacaoPrecoItem.MvaSaidaPercentual = regraTributaria.MvaSaida;
                    formacaoPrecoItem.PautaSaidaValor = regraTributaria.PautaSaida;
                    formacaoPrecoItem.AliquotaIpiSaidaPercentual = regraTributaria.AliquotaIpiSaida;
                    formacaoPrecoItem.AliquotaPisSaidaPercentual = regraTributaria.AliquotaPisSaida;
                    formacaoPrecoItem.AliquotaCofinsSaidaPercentual = regraTributaria.AliquotaCofinsSaida;
                    formacaoPrecoItem.CustoFuncionalPercentual = argsTributos.PrecoCustoFuncionalPercentual;
                    formacaoPrecoItem.ComissaoSaidaPercentual = argsTributos.PrecoComissaoPercentual;
                    // Margins are stored as the calculation returned them. They can be the
                    // previous pricing's or the table's, depending on the branch above.
                    formacaoPrecoItem.LucroPercentual = tributacaoResult.LucroPercentual;
                    formacaoPrecoItem.LucroAtacadoPercentual = tributacaoResult.LucroAtacadoPercentual;
                    // The freight, other-expense, discount and exempted-ICMS amounts come from the
                    // result. The rate-named Valor fields that follow receive the same tax-rule
                    // rates as their Percentual counterparts.
                    formacaoPrecoItem.FreteValorEntradaValor = tributacaoResult.ImpostoFreteValor;
                    formacaoPrecoItem.OutrasDespesasEntradaValor = tributacaoResult.ImpostoOutrasDespesasValor;
                    formacaoPrecoItem.DescontoValorEntradaValor = tributacaoResult.ImpostoDescontosValor;
                    formacaoPrecoItem.AliquotaIcmsEntradaValor = regraTributaria.AliquotaIcmsEntrada;
                    formacaoPrecoItem.IcmsDesoneradoEntradaValor = tributacaoResult.ImpostoIcmsDesoneradoValor;
                    formacaoPrecoItem.AliquotaIcmsStCreditoEntradaValor = regraTributaria.AliquotaIcmsStCreditoEntrada;
                    formacaoPrecoItem.AliquotaReducaoIcmsEntradaValor = regraTributaria.AliquotaReducaoIcmsEntrada;
                    formacaoPrecoItem.AliquotaReducaoIcmsStEntradaValor = regraTributaria.AliquotaReducaoIcmsStEntrada;
                    formacaoPrecoItem.AliquotaIcmsStEntradaValor = regraTributaria.AliquotaIcmsStEntrada;
                    formacaoPrecoItem.MvaEntradaValor = regraTributaria.MvaEntrada;
                    formacaoPrecoItem.PautaEntradaValor = regraTributaria.PautaEntrada;
                    formacaoPrecoItem.AliquotaIpiEntradaValor = regraTributaria.AliquotaIpiEntrada;
                    formacaoPrecoItem.AliquotaPisEntradaValor = regraTributaria.AliquotaPisEntrada;
                    formacaoPrecoItem.AliquotaCofinsEntradaValor = regraTributaria.AliquotaCofinsEntrada;
                    // Cost price and the amounts for income tax, CSLL, CPP, functional cost,
                    // commission and margins all come from the calculation result.
                    formacaoPrecoItem.PrecoCusto = tributacaoResult.PrecoCusto;
                    formacaoPrecoItem.ImpostoRendaSaidaValor = tributacaoResult.ImpostoRendaValor;
                    formacaoPrecoItem.AliquotaCsllSaidaValor = tributacaoResult.CsllValor;
                    formacaoPrecoItem.AliquotaCppSaidaValor = tributacaoResult.CppValor;
                    formacaoPrecoItem.AliquotaIcmsSaidaValor = regraTributaria.AliquotaIcmsSaida;
                    formacaoPrecoItem.AliquotaReducaoIcmsSaidaValor = regraTributaria.AliquotaReducaoIcmsSaida;
                    formacaoPrecoItem.AliquotaReducaoIcmsStSaidaValor = regraTributaria.AliquotaReducaoIcmsStSaida;
                    formacaoPrecoItem.AliquotaIcmsStSaidaValor = regraTributaria.AliquotaIcmsStSaida;
                    formacaoPrecoItem.MvaSaidaValor = regraTributaria.MvaSaida;
                    formacaoPrecoItem.PautaSaidaValor = regraTributaria.PautaSaida;
                    formacaoPrecoItem.AliquotaIpiSaidaValor = regraTributaria.AliquotaIpiSaida;
                    formacaoPrecoItem.AliquotaPisSaidaValor = regraTributaria.AliquotaPisSaida;
                    formacaoPrecoItem.AliquotaCofinsSaidaValor = regraTributaria.AliquotaCofinsSaida;
                    formacaoPrecoItem.CustoFuncionalValor = tributacaoResult.CustoFuncionalValor;
                    formacaoPrecoItem.ComissaoSaidaValor = tributacaoResult.ComissaoValor;
                    formacaoPrecoItem.LucroValor = tributacaoResult.LucroValor;
                    formacaoPrecoItem.LucroAtacadoValor = tributacaoResult.LucroAtacadoValor;

                    // The previous sale price and the minimum wholesale quantity are carried over
                    // only when a prior pricing exists. Otherwise they keep the new item's
                    // defaults.
                    if (formacaoPrecoAnterior != null)
                    {
                        formacaoPrecoItem.PrecoVendaAnterior = formacaoPrecoAnterior.PrecoVenda;
                        formacaoPrecoItem.QtdeMinimaPrecoAtacado = formacaoPrecoAnterior.QtdeMinimaPrecoAtacado;
                    }

                    // Retail, wholesale and break-even prices and both markups come directly from
                    // the calculation.
                    formacaoPrecoItem.PrecoVenda = tributacaoResult.PrecoVenda;
                    formacaoPrecoItem.PrecoAtacado = tributacaoResult.PrecoAtacado;
                    formacaoPrecoItem.PrecoEquilibrio = tributacaoResult.PrecoEquilibrio;
                    formacaoPrecoItem.PrecoEquilibrioFiscal = tributacaoResult.PrecoEquilibrioFiscal;
                    formacaoPrecoItem.MarkUpPercentual = tributacaoResult.MarkUp;
                    formacaoPrecoItem.MarkUpPrecoCompraPercentual = tributacaoResult.MarkUpPrecoCompra;

                    // Each item is saved as soon as it is built, one call per invoice item.
                    SaveNotaFiscalFornecedorFormacaoPreco(formacaoPrecoItem, false);
                }
            }
            catch (Exception ex)
            {
                // The error goes to the user only as its message text. Any items saved before the
                // failure have already gone through the save call.
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Leaves the release check to OperacaoLiberacaoControl. Any exception is passed whole to
        /// ShowMessageBox, while the other handler shows only ex.Message.
        /// </summary>
        private void btnAtualizarPrecosCompra_Click(object sender, DirectEventArgs e)
        {
            try
            {
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception ex)
            {
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Prepares the release request for updating all purchase prices of the invoice. It
        /// identifies the invoice by the decrypted hidden key and adds the request to
        /// OperacaoLiberacaoControl.
        /// </summary>
        protected void VerificarLiberacoes()
        {
            // Creates a blank invoice only when none is loaded, so that SetPrimaryKey has an
            // object to write into. An invoice that is already loaded keeps its other fields.
            this.NotaFiscalFornecedor = this.NotaFiscalFornecedor ?? new NotaFiscalFornecedorVO();

            // Only the primary key is set from the hidden field. The invoice's other fields are
            // not loaded here.
            Veltatec.Data.Framework.Util.ManagedEntityUtils.SetPrimaryKey<NotaFiscalFornecedorVO>(this.NotaFiscalFornecedor, EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)));

            // The request carries the invoice and a description that puts the invoice's
            // DefaultText in square brackets. The supervisor business class builds the release
            // from these two values.
            OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.FaturarTodosPrecosCompraNotaFiscalFornecedor(
                this.NotaFiscalFornecedor, string.Format("Atualizar todos os Preços de Compra da NF[{0}]", this.NotaFiscalFornecedor.DefaultText)));

        }
    }
}
