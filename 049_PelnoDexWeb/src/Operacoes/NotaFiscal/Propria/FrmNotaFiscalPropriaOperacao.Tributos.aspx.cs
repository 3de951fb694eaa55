/*
 * Fills and resets the item tax fields of the own-issue invoice form, opens the item window for a
 * new entry, and recalculates the invoice totals. Loading starts from the product typed in the
 * product lookup. Its packaging, the invoice's CFOP and recipient, and any CFOP-linked tax rule
 * are read, and TributacaoBusiness picks a tax rule. The rule's entry, interstate-exit or
 * in-state-exit values are copied into the item controls before CalcularImpostos runs. A failure
 * while loading clears those controls through LimparValoresTributos and shows the message. Totals
 * are computed on the invoice object with one shared entity manager and then written to the
 * summary fields.
 */
using System;
using System.Web.UI.WebControls;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Business;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Propria
{
    public partial class FrmNotaFiscalPropriaOperacao : WPGenerica
    {        
        /// <summary>
        /// Picks which columns of the chosen rule to copy from the invoice's CFOP: IsEntrada
        /// selects the Entrada columns, otherwise IsForaUF selects SaidaFora, and the remaining
        /// case takes Saida. Errors raised inside the try, including the two deliberate throws
        /// below, are caught in this method. A caller therefore only sees exceptions thrown by the
        /// clearing or message calls in the catch block.
        /// </summary>
        private void CarregarValoresTributos(IEntity entity = null)
        {            
            try
            {
                // The new instance exists so the lambdas below can name its properties. The call
                // replaces it with the entity resolved from the lookup's current value and
                // requests the listed property paths, including the packaging's rule ids and the
                // product's NCM and origin.
                var produtoConsulta = new ProdutoConsultaVW();

                produtoConsulta =
                    txtProdutoConsulta.GetEntityWithoutSearch<ProdutoConsultaVW>(
                        ExpressionList.New(() => produtoConsulta.PrecoVenda,
                                           () => produtoConsulta.PrecoCusto,
                                           () => produtoConsulta.PrecoCompra,
                                           () => produtoConsulta.ProdutoEmbalagem.Id,
                                           () => produtoConsulta.ProdutoEmbalagem.Ean,
                                           () => produtoConsulta.ProdutoEmbalagem.Descricao,
                                           () => produtoConsulta.ProdutoEmbalagem.ProdutoUnidade.Id,
                                           () => produtoConsulta.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                                           () => produtoConsulta.ProdutoEmbalagem.RegraTributaria.Id,
                                           () =>
                                           produtoConsulta.ProdutoEmbalagem.RegraTributaria.IdRegraTributariaDevolucao,
                                           () =>
                                           produtoConsulta.ProdutoEmbalagem.RegraTributaria.RegraTributariaNaoContribuinte
                                                          .Id,
                                           () =>
                                           produtoConsulta.ProdutoEmbalagem.RegraTributaria.RegraTributariaSimplesNacional
                                                          .Id,
                                           () =>
                                           produtoConsulta.ProdutoEmbalagem.RegraTributaria
                                                          .IsSomaOutrasDespesasBaseCalculoEntrada,
                                           () =>
                                           produtoConsulta.ProdutoEmbalagem.RegraTributaria
                                                          .IsUsarIcmsComoCreditoIcmsStZerarIcmsSaida,
                                           () =>
                                           produtoConsulta.ProdutoEmbalagem.RegraTributariaModuloCalreLia.Id,
                                           () => produtoConsulta.ProdutoEmbalagem.Produto.Id,
                                           () => produtoConsulta.ProdutoEmbalagem.Produto.Descricao,
                                           () => produtoConsulta.ProdutoEmbalagem.Produto.NCM.Id,
                                           () => produtoConsulta.ProdutoEmbalagem.Produto.NCM.Descricao,
                                           () => produtoConsulta.ProdutoEmbalagem.Produto.Origem));

                // Covers both a lookup that resolves to nothing and a product without packaging.
                // The message quotes the lookup text so the user sees exactly what was typed.
                if (produtoConsulta?.ProdutoEmbalagem == null)
                {
                    throw new InvalidOperationException(string.Concat("Produto '", txtProdutoConsulta.Text, "' inválido."));
                }

                var embalagem = produtoConsulta.ProdutoEmbalagem;

                // Same pattern as above: the keys come from hiddenNotaPrimaryKey formatted as a
                // string. The requested paths are the company, the CFOP flags, and the recipient
                // with its UF and IE indicator, which rule selection and the branch below read.
                var notaFiscalPropria = new NotaFiscalPropriaVO();
                notaFiscalPropria =
                    EntityUtils.GetEntityByCriteria(
                        notaFiscalPropria,
                        ExpressionList.New(() => notaFiscalPropria.Empresa.Id,
                                           () => notaFiscalPropria.Cfop.Id,
                                           () => notaFiscalPropria.Cfop.IsForaUF,
                                           () => notaFiscalPropria.Cfop.IsEntrada,
                                           () => notaFiscalPropria.Cfop.IsDevolucao,
                                           () => notaFiscalPropria.DestinatarioUF,
                                           () => notaFiscalPropria.DestinatarioPessoa.Id,
                                           () => notaFiscalPropria.DestinatarioPessoa.IndicadorIe),
                        DetachedCriteria.NewFromKeys(notaFiscalPropria, FormaterUtils.FormatString(hiddenNotaPrimaryKey.Value)));

                // Looks up a tax rule linked directly to the invoice's CFOP. In this method the
                // result serves only to build the flag below; its own rate values are never
                // copied.
                var regraTributariaCfop = new RegraTributariaCfopVO();
                regraTributariaCfop =
                    EntityUtils.GetEntityByCriteria(
                        regraTributariaCfop, ExpressionList.New(() => regraTributariaCfop.RegraTributaria.Id),
                        DetachedCriteria.New(
                            () => regraTributariaCfop.Cfop.Id == notaFiscalPropria.Cfop.Id));

                // True only when a CFOP link exists, has a rule, and that rule's Id has a value. A
                // missing link, or a link without a rule or without an Id, gives false. The flag
                // is handed to rule selection as its last argument.
                var isRegraTributariaCfopDevolucao =
                    (regraTributariaCfop != null) && (regraTributariaCfop.RegraTributaria != null) &&
                    (regraTributariaCfop.RegraTributaria.Id.HasValue);

                // Rule choice depends on the company, the packaging, the CFOP, the recipient and
                // the flag computed above. Every value copied into the controls below comes from
                // the rule returned here.
                var regraTributaria = TributacaoBusiness.GetRegraTributariaCorreta(
                    notaFiscalPropria.Empresa,
                    embalagem,
                    notaFiscalPropria.Cfop,
                    notaFiscalPropria.DestinatarioPessoa,
                    isRegraTributariaCfopDevolucao);

                // The lookup text is cleared before throwing. The catch then resets all item tax
                // fields as well, so the user starts again from an empty product.
                if (regraTributaria == null)
                {
                    txtProdutoConsulta.Clear();
                    throw new Exception(string.Format("Embalagem sem regra tributária. Embalagem {0:0}.", embalagem.Id));
                }

                // The NCM comes from the product behind the packaging, whose Id and description
                // were requested in the first query.
                var ncm = embalagem.Produto.NCM;
                txtProdutoNCM.SearchEntity(ncm);

                // Defaults for a fresh item are quantity 1 and no discount, so the net total
                // equals the sale price. For example, a PrecoVenda of 25.90 gives a price of 25.90
                // and a net total of 25.90. Freight, insurance and other expenses start at zero in
                // both percent and value.
                txtProdutoQuantidade.SetTextValue(1);
                txtProdutoPreco.SetTextValue(produtoConsulta.PrecoVenda);
                txtProdutoDescontoPercentual.SetTextValue(0);
                txtProdutoDescontoValor.SetTextValue(0);
                txtProdutoPrecoTotalLiquido.SetTextValue(produtoConsulta.PrecoVenda);

                txtProdutoFretePercentual.SetTextValue(0);
                txtProdutoFreteValor.SetTextValue(0);
                txtProdutoSeguroPercentual.SetTextValue(0);
                txtProdutoSeguroValor.SetTextValue(0);
                txtProdutoOutrasDespesasPercentual.SetTextValue(0);
                txtProdutoOutrasDespesasValor.SetTextValue(0);

                // Entry invoices take the Entrada columns. Here the ICMS CST is set without a
                // search, while both exit branches set it with a search.
                if (notaFiscalPropria.Cfop.IsEntrada)
                {
                    txtProdutoCfop.SearchEntity(regraTributaria.CfopEntrada);

                    txtProdutoCstIcms.SearchEntityWithoutSearch(regraTributaria.CstIcmsEntrada);
                    txtProdutoIcmsPercentual.SetTextValue(regraTributaria.AliquotaIcmsEntrada);
                    txtProdutoReducaoIcmsPercentual.SetTextValue(regraTributaria.AliquotaReducaoIcmsEntrada);
                    txtProdutoReducaoIcmsStPercentual.SetTextValue(regraTributaria.AliquotaReducaoIcmsStEntrada);
                    txtProdutoIcmsStCreditoPercentual.SetTextValue(regraTributaria.AliquotaIcmsStCreditoEntrada);
                    txtProdutoIcmsStPercentual.SetTextValue(regraTributaria.AliquotaIcmsStEntrada);
                    cmbModalidadeSt.SetValue(regraTributaria.ModalidadeStEntrada);
                    txtProdutoMvaPercentual.SetTextValue(regraTributaria.MvaEntrada);
                    txtProdutoPautaValor.SetTextValue(regraTributaria.PautaEntrada);

                    txtProdutoCstIpi.SearchEntity(regraTributaria.CstIpiEntrada);
                    txtProdutoIpiPercentual.SetTextValue(regraTributaria.AliquotaIpiEntrada);

                    txtProdutoCstPis.SearchEntity(regraTributaria.CstPisEntrada);
                    txtProdutoPisPercentual.SetTextValue(regraTributaria.AliquotaPisEntrada);

                    txtProdutoCstCofins.SearchEntity(regraTributaria.CstCofinsEntrada);
                    txtProdutoCofinsPercentual.SetTextValue(regraTributaria.AliquotaCofinsEntrada);
                }
                else
                {
                    // Interstate exits take the SaidaFora columns, except the ICMS ST credit rate.
                    // That rate is forced to zero instead of read from the rule.
                    if (notaFiscalPropria.Cfop.IsForaUF)
                    {
                        txtProdutoCfop.SearchEntity(regraTributaria.CfopSaidaFora);

                        txtProdutoCstIcms.SearchEntity(regraTributaria.CstIcmsSaidaFora);
                        txtProdutoIcmsPercentual.SetTextValue(regraTributaria.AliquotaIcmsSaidaFora);
                        txtProdutoReducaoIcmsPercentual.SetTextValue(regraTributaria.AliquotaReducaoIcmsSaidaFora);
                        txtProdutoReducaoIcmsStPercentual.SetTextValue(regraTributaria.AliquotaReducaoIcmsStSaidaFora);
                        txtProdutoIcmsStCreditoPercentual.SetTextValue(0);
                        txtProdutoIcmsStPercentual.SetTextValue(regraTributaria.AliquotaIcmsStSaidaFora);
                        cmbModalidadeSt.SetValue(regraTributaria.ModalidadeStSaidaFora);
                        txtProdutoMvaPercentual.SetTextValue(regraTributaria.MvaSaidaFora);
                        txtProdutoPautaValor.SetTextValue(regraTributaria.PautaSaidaFora);

                        txtProdutoCstIpi.SearchEntity(regraTributaria.CstIpiSaidaFora);
                        txtProdutoIpiPercentual.SetTextValue(regraTributaria.AliquotaIpiSaidaFora);

                        txtProdutoCstPis.SearchEntity(regraTributaria.CstPisSaidaFora);
                        txtProdutoPisPercentual.SetTextValue(regraTributaria.AliquotaPisSaidaFora);

                        txtProdutoCstCofins.SearchEntity(regraTributaria.CstCofinsSaidaFora);
                        txtProdutoCofinsPercentual.SetTextValue(regraTributaria.AliquotaCofinsSaidaFora);
                    }
                    else
                    {
                        // In-state exits mirror the entry block with the Saida columns, including
                        // the ICMS ST credit rate that the interstate branch zeroes.
                        txtProdutoCfop.SearchEntity(regraTributaria.CfopSaida);

                        txtProdutoCstIcms.SearchEntity(regraTributaria.CstIcmsSaida);
                        txtProdutoIcmsPercentual.SetTextValue(regraTributaria.AliquotaIcmsSaida);
                        txtProdutoReducaoIcmsPercentual.SetTextValue(regraTributaria.AliquotaReducaoIcmsSaida);
                        txtProdutoReducaoIcmsStPercentual.SetTextValue(regraTributaria.AliquotaReducaoIcmsStSaida);
                        txtProdutoIcmsStCreditoPercentual.SetTextValue(regraTributaria.AliquotaIcmsStCreditoSaida);
                        txtProdutoIcmsStPercentual.SetTextValue(regraTributaria.AliquotaIcmsStSaida);
                        cmbModalidadeSt.SetValue(regraTributaria.ModalidadeStSaida);
                        txtProdutoMvaPercentual.SetTextValue(regraTributaria.MvaSaida);
                        txtProdutoPautaValor.SetTextValue(regraTributaria.PautaSaida);

                        txtProdutoCstIpi.SearchEntity(regraTributaria.CstIpiSaida);
                        txtProdutoIpiPercentual.SetTextValue(regraTributaria.AliquotaIpiSaida);

                        txtProdutoCstPis.SearchEntity(regraTributaria.CstPisSaida);
                        txtProdutoPisPercentual.SetTextValue(regraTributaria.AliquotaPisSaida);

                        txtProdutoCstCofins.SearchEntity(regraTributaria.CstCofinsSaida);
                        txtProdutoCofinsPercentual.SetTextValue(regraTributaria.AliquotaCofinsSaida);
                    }
                }

                // Runs only after every CFOP, CST, rate, price and quantity control has been
                // filled, so it works on the values just set.
                CalcularImpostos();
            }
            catch (Exception ex)
            {
                // Clearing before the message leaves the form empty rather than holding a partly
                // applied rule. An exception from either call escapes to the caller.
                LimparValoresTributos();
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Resets the controls that CarregarValoresTributos fills, plus the ICMS credit value and
        /// percent fields, and returns focus to the product lookup for the next attempt. Quantity
        /// is reset to 0 here, while a successful load sets it to 1.
        /// </summary>
        private void LimparValoresTributos()
        {
            txtProdutoConsulta.ClearTexts();
            txtProdutoNCM.ClearTexts();
            txtProdutoCfop.ClearTexts();

            txtProdutoQuantidade.SetTextValue(0);
            txtProdutoPreco.SetTextValue(0);
            txtProdutoDescontoPercentual.SetTextValue(0);
            txtProdutoDescontoValor.SetTextValue(0);
            txtProdutoPrecoTotalLiquido.SetTextValue(0);

            txtProdutoFretePercentual.SetTextValue(0);
            txtProdutoFreteValor.SetTextValue(0);
            txtProdutoSeguroPercentual.SetTextValue(0);
            txtProdutoSeguroValor.SetTextValue(0);
            txtProdutoOutrasDespesasPercentual.SetTextValue(0);
            txtProdutoOutrasDespesasValor.SetTextValue(0);

            txtProdutoCstIcms.ClearTexts();
            txtProdutoIcmsPercentual.SetTextValue(0);
            txtProdutoReducaoIcmsPercentual.SetTextValue(0);
            txtProdutoIcmsCreditoValor.SetTextValue(0);
            txtProdutoIcmsCreditoPercentual.SetTextValue(0);
            txtProdutoReducaoIcmsStPercentual.SetTextValue(0);
            txtProdutoIcmsStCreditoPercentual.SetTextValue(0);
            txtProdutoIcmsStPercentual.SetTextValue(0);
            txtProdutoMvaPercentual.SetTextValue(0);
            txtProdutoPautaValor.SetTextValue(0);

            txtProdutoCstIpi.ClearTexts();
            txtProdutoIpiPercentual.SetTextValue(0);

            txtProdutoCstPis.ClearTexts();
            txtProdutoPisPercentual.SetTextValue(0);

            txtProdutoCstCofins.ClearTexts();
            txtProdutoCofinsPercentual.SetTextValue(0);

            txtProdutoConsulta.Focus();
        }

        /// <summary>
        /// This catch only receives errors that escape the catch inside CarregarValoresTributos,
        /// such as one raised while clearing fields or showing the message there.
        /// </summary>
        private void btnProdutoCarregarTributos_Click(object sender, DirectEventArgs e)
        {
            try
            {
                CarregarValoresTributos();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        private void btnIncluirProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The item, item DI and DI-flag keys are nulled before the window opens, so no key
                // from a previously edited item stays on the page.
                hiddenItemPrimaryKey.StatelessValue = null;
                hiddenItemDiPrimaryKey.StatelessValue = null;
                hiddenContemDi.StatelessValue = null;

                // Called with false before every field in windowProduto and in the
                // import-declaration window is emptied. Show comes last, so the user sees a blank
                // form.
                WindowProdutosBlock(false);
                ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);

                LimpaTodosOsCamposNoWindowDeclaracaoImportacao();

                windowProduto.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Overwrites the total properties of the given invoice object in place and then copies
        /// them into the summary fields. The caller's object therefore carries the new totals
        /// afterwards.
        /// </summary>
        private void CalcularTotais(NotaFiscalPropriaVO notaFiscalPropria)
        {
            // One entity manager serves every total query and is disposed when the block ends,
            // before any UI field is written.
            using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                notaFiscalPropria.BaseCalculoIcmsValor = NotaFiscalPropriaBusiness.GetTotalBaseIcms(notaFiscalPropria, entityManager);
                notaFiscalPropria.IcmsValor = NotaFiscalPropriaBusiness.GetTotalIcms(notaFiscalPropria, entityManager);
                notaFiscalPropria.BaseCalculoIcmsStValor = NotaFiscalPropriaBusiness.GetTotalBaseIcmsSt(notaFiscalPropria, entityManager);
                notaFiscalPropria.IcmsStValor = NotaFiscalPropriaBusiness.GetTotalIcmsSt(notaFiscalPropria, entityManager);

                notaFiscalPropria.BaseCalculoIpiValor = NotaFiscalPropriaBusiness.GetTotalBaseIpi(notaFiscalPropria, entityManager);
                notaFiscalPropria.IpiValor = NotaFiscalPropriaBusiness.GetTotalIpi(notaFiscalPropria, entityManager);

                notaFiscalPropria.BaseCalculoPisValor = NotaFiscalPropriaBusiness.GetTotalBasePis(notaFiscalPropria, entityManager);
                notaFiscalPropria.PisValor = NotaFiscalPropriaBusiness.GetTotalPis(notaFiscalPropria, entityManager);

                notaFiscalPropria.BaseCalculoCofinsValor = NotaFiscalPropriaBusiness.GetTotalBaseCofins(notaFiscalPropria, entityManager);
                notaFiscalPropria.CofinsValor = NotaFiscalPropriaBusiness.GetTotalCofins(notaFiscalPropria, entityManager);

                notaFiscalPropria.TotalProdutosValor = NotaFiscalPropriaBusiness.GetTotalProdutos(notaFiscalPropria, entityManager);
                notaFiscalPropria.FreteValor = NotaFiscalPropriaBusiness.GetTotalFrete(notaFiscalPropria, entityManager);
                notaFiscalPropria.SeguroValor = NotaFiscalPropriaBusiness.GetTotalSeguro(notaFiscalPropria, entityManager);
                notaFiscalPropria.DescontoValor = NotaFiscalPropriaBusiness.GetTotalDesconto(notaFiscalPropria, entityManager);
                // These three take the entity manager as the first argument, the reverse of the
                // calls above. Keep that order when editing or adding calls.
                notaFiscalPropria.OutrasDespesasValor = NotaFiscalPropriaBusiness.GetTotalOutrasDespesas(entityManager, notaFiscalPropria);
                notaFiscalPropria.FcpValor = NotaFiscalPropriaBusiness.GetTotalFcp(entityManager, notaFiscalPropria);
                notaFiscalPropria.FcpStValor = NotaFiscalPropriaBusiness.GetTotalFcpSt(entityManager, notaFiscalPropria);

                // The net product total is fetched separately and passed to GetTotalNotaValor with
                // the invoice, whose other totals are all assigned by this point.
                var totalProdutosLiquido = NotaFiscalPropriaBusiness.GetTotalProdutosLiquido(notaFiscalPropria, entityManager);
                notaFiscalPropria.TotalNotaValor = NotaFiscalPropriaBusiness.GetTotalNotaValor(notaFiscalPropria, totalProdutosLiquido);
            }

            txtBaseCalculoIcms.SetTextValue(notaFiscalPropria.BaseCalculoIcmsValor);
            txtValorIcms.SetTextValue(notaFiscalPropria.IcmsValor);
            txtBaseCalculoIcmsSt.SetTextValue(notaFiscalPropria.BaseCalculoIcmsStValor);
            txtValorIcmsSt.SetTextValue(notaFiscalPropria.IcmsStValor);
            txtValorProdutos.SetTextValue(notaFiscalPropria.TotalProdutosValor);
            txtValorFrete.SetTextValue(notaFiscalPropria.FreteValor);
            txtValorSeguro.SetTextValue(notaFiscalPropria.SeguroValor);
            txtValorDesconto.SetTextValue(notaFiscalPropria.DescontoValor);
            txtValorOutrasDespesas.SetTextValue(notaFiscalPropria.OutrasDespesasValor);
            // The item count is taken from the invoice object alone, without the entity manager,
            // which is already disposed here.
            txtQtdItens.SetTextValue(NotaFiscalPropriaBusiness.GetItensCount(notaFiscalPropria));
            txtBaseCalculoIpi.SetTextValue(notaFiscalPropria.BaseCalculoIpiValor);
            txtValorIpi.SetTextValue(notaFiscalPropria.IpiValor);
            txtBaseCalculoPis.SetTextValue(notaFiscalPropria.BaseCalculoPisValor);
            txtValorPis.SetTextValue(notaFiscalPropria.PisValor);
            txtBaseCalculoCofins.SetTextValue(notaFiscalPropria.BaseCalculoCofinsValor);
            txtValorCofins.SetTextValue(notaFiscalPropria.CofinsValor);
            txtValorFcp.SetTextValue(notaFiscalPropria.FcpValor);
            txtValorFcpSt.SetTextValue(notaFiscalPropria.FcpStValor);

            // The grand total is written last, after the component totals it is shown with.
            txtValorTotal.SetTextValue(notaFiscalPropria.TotalNotaValor);
        }
    }
}
