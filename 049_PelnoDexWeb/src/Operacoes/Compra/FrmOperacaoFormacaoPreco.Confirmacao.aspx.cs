/*
 * Confirms the price-formation window for one purchase item: it validates the form, builds an
 * OperacaoFormacaoPrecoItemVO from the page's "Novo" and "Anterior" fields and saves it through
 * SaveOperacaoFormacaoPreco. Keys for the purchase item, the price-formation header and the
 * purchase arrive encrypted, from hidden fields and the query string, and are decrypted before
 * use. Two conditions can chain to the next item: the logged user's continuous-pricing preference
 * is on and the edit hidden field has a value. Then it looks up the next item of the same
 * operation and reopens a pricing window for it, choosing the layout from the company's
 * price-formation type. Otherwise, or when no item is found, the product window closes, and errors
 * at any step are shown in a message box instead of propagating.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;
using System.Linq;
using Ext.Net;
using Veltatec.Data.Framework.Data;
using Veltatec.Data.Framework.SqlCommand;

namespace PelnoDex.Web.Operacoes.Compra
{
    public partial class FrmOperacaoFormacaoPreco : WPGenerica
    {
        /// <summary>
        /// Ext.Net direct event for the confirm button. The steps run in a fixed order: validate,
        /// load the purchase item, build and save the price item, then either open the next item's
        /// window or close windowProduto.
        /// </summary>
        public void btnConfirmarFormacaoPreco_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // ValidateFormacaoPrecoNovo decides whether anything is saved. On false the
                // handler returns with no save and no window change, so the form stays open for
                // correction.
                if (!ValidateFormacaoPrecoNovo())
                {
                    return;
                }
                CompraNaoFiscalItemVO vCompraNaoFiscalItem = new();
                // Loads the purchase item whose decrypted key is held in hiddenOperacaoItemNovo,
                // fetching the package id and tax rule as extra columns. Its PrimaryKey is what
                // links the saved price item back to this purchase line, so this load has to
                // happen before the price item is built.
                vCompraNaoFiscalItem = EntityUtils.GetEntityByCriteria(vCompraNaoFiscalItem, ExpressionList.New(
                                                                                                () => vCompraNaoFiscalItem.ProdutoEmbalagem.Id,
                                                                                                () => vCompraNaoFiscalItem.ProdutoEmbalagem.RegraTributaria),
                                                         DetachedCriteria.NewFromKeys(vCompraNaoFiscalItem, EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenOperacaoItemNovo.StatelessValue))));
                // The logged company drives both the default price table below and the filters
                // used when searching for the next item.
                EmpresaVW vEmpresa = PageUtils.GetEmpresaVWLogada(Page);
                // Every price item saved here goes to the company's default price table from
                // company preferences, not to a table picked on the form.
                TabelaPrecoVO vTabelaPreco = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(vEmpresa);
                ProdutoEmbalagemVO vProdutoEmbalagem = new();
                // The package comes from the product field on the form, keeping only its Id, so
                // the price is recorded for whatever package that field currently holds.
                vProdutoEmbalagem = txtProdutoEmbalagem.GetEntity(vProdutoEmbalagem, ExpressionList.New(() => vProdutoEmbalagem.Id));
                // Resolves the price-formation header from the decrypted key in
                // hiddenOperacaoOrigemPrimaryKey, and the new item is attached to that header.
                OperacaoFormacaoPrecoVO vOperacaoFormacaoPreco = GetCompraNaoFiscalFormacaoPreco(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenOperacaoOrigemPrimaryKey.StatelessValue)));
                // Copies the form into the entity exactly as displayed. Most tax, freight,
                // expense, commission and profit figures are stored twice, as a percentage and as
                // the matching amount, read from paired "Percentual" and "Valor" fields. Nothing
                // is recomputed here, so each pair must already agree on screen. Previous cost,
                // purchase and sale prices come from the "Anterior" fields and the new ones from
                // the "Novo" fields. The logged user and DateTime.Now, which is the server's local
                // time, mark the last change.
                OperacaoFormacaoPrecoItemVO vOperacaoFormacaoPrecoItem = new() { TabelaPreco = vTabelaPreco,
                                                                                 ProdutoEmbalagem = vProdutoEmbalagem,
                                                                                 OperacaoFormacaoPreco = vOperacaoFormacaoPreco,
                                                                                 UsuarioUltimaAlteracao = PageUtils.GetUsuarioLogado(Page),
                                                                                 DataUltimaAlteracao = DateTime.Now,
                                                                                 PrecoCompra = txtPrecoCompraNovo.GetDecimalValue(),
                                                                                 FreteValorEntradaPercentual = txtFreteEntradaPercentualNovo.GetDecimalValue(),
                                                                                 OutrasDespesasEntradaPercentual = txtOutrasDespesasEntradaPercentualNovo.GetDecimalValue(),
                                                                                 DescontoValorEntradaPercentual = txtDescontoEntradaPercentualNovo.GetDecimalValue(),
                                                                                 AliquotaIcmsEntradaPercentual = txtAliquotaIcmsEntradaPercentualNovo.GetDecimalValue(),
                                                                                 IcmsDesoneradoEntradaPercentual = txtIcmsDesoneradoEntradaPercentualNovo.GetDecimalValue(),
                                                                                 AliquotaIcmsStCreditoEntradaPercentual = txtAliquotaIcmsStCreditoEntradaPercentualNovo.GetDecimalValue(),
                                                                                 AliquotaReducaoIcmsEntradaPercentual = txtAliquotaReducaoIcmsEntradaPercentualNovo.GetDecimalValue(),
                                                                                 AliquotaReducaoIcmsStEntradaPercentual = txtAliquotaReducaoIcmsStEntradaPercentualNovo.GetDecimalValue(),
                                                                                 AliquotaIcmsStEntradaPercentual = txtAliquotaIcmsStEntradaPercentualNovo.GetDecimalValue(),
                                                                                 MvaEntradaPercentual = txtMvaEntradaPercentualNovo.GetDecimalValue(),
                                                                                 PautaEntradaValor = txtPautaEntradaValorNovo.GetDecimalValue(),
                                                                                 AliquotaIpiEntradaPercentual = txtAliquotaIpiEntradaPercentualNovo.GetDecimalValue(),
                                                                                 AliquotaPisEntradaPercentual = txtAliquotaPisEntradaPercentualNovo.GetDecimalValue(),
                                                                                 AliquotaCofinsEntradaPercentual = txtAliquotaCofinsEntradaPercentualNovo.GetDecimalValue(),
                                                                                 FreteFaturamentoEntradaValor = txtFreteFaturamentoEntradaValorNovo.GetDecimalValue(),
                                                                                 ImpostosFaturamentoEntradaValor = txtImpostosFaturamentoEntradaValorNovo.GetDecimalValue(),
                                                                                 OutrosFaturamentoEntradaValor = txtOutrosFaturamentoEntradaValorNovo.GetDecimalValue(),
                                                                                 PrecoCusto = txtPrecoCustoNovo.GetDecimalValue(),
                                                                                 ImpostoRendaSaidaPercentual = txtImpostoRendaPercentualNovo.GetDecimalValue(),
                                                                                 AliquotaCsllSaidaPercentual = txtAliquotaCsllPercentualNovo.GetDecimalValue(),
                                                                                 AliquotaCppSaidaPercentual = txtAliquotaCppPercentualNovo.GetDecimalValue(),
                                                                                 AliquotaIcmsSaidaPercentual = txtAliquotaIcmsSaidaPercentualNovo.GetDecimalValue(),
                                                                                 AliquotaReducaoIcmsSaidaPercentual = txtAliquotaReducaoIcmsSaidaPercentualNovo.GetDecimalValue(),
                                                                                 AliquotaReducaoIcmsStSaidaPercentual = txtAliquotaReducaoIcmsStSaidaPercentualNovo.GetDecimalValue(),
                                                                                 AliquotaIcmsStSaidaPercentual = txtAliquotaIcmsStSaidaPercentualNovo.GetDecimalValue(),
                                                                                 MvaSaidaPercentual = txtMvaSaidaPercentualNovo.GetDecimalValue(),
                                                                                 AliquotaIpiSaidaPercentual = txtAliquotaIpiSaidaPercentualNovo.GetDecimalValue(),
                                                                                 AliquotaPisSaidaPercentual = txtAliquotaPisSaidaPercentualNovo.GetDecimalValue(),
                                                                                 AliquotaCofinsSaidaPercentual = txtAliquotaCofinsSaidaPercentualNovo.GetDecimalValue(),
                                                                                 CustoFuncionalPercentual = txtCustoFuncionalPercentualNovo.GetDecimalValue(),
                                                                                 ComissaoSaidaPercentual = txtComissaoPercentualNovo.GetDecimalValue(),
                                                                                 LucroPercentual = txtLucroPercentualNovo.GetDecimalValue(),
                                                                                 LucroAtacadoPercentual = txtLucroAtacadoPercentualNovo.GetDecimalValue(),
                                                                                 FreteValorEntradaValor = txtFreteEntradaValorNovo.GetDecimalValue(),
                                                                                 OutrasDespesasEntradaValor = txtOutrasDespesasEntradaValorNovo.GetDecimalValue(),
                                                                                 DescontoValorEntradaValor = txtDescontoEntradaValorNovo.GetDecimalValue(),
                                                                                 AliquotaIcmsEntradaValor = txtAliquotaIcmsEntradaValorNovo.GetDecimalValue(),
                                                                                 IcmsDesoneradoEntradaValor = txtIcmsDesoneradoEntradaValorNovo.GetDecimalValue(),
                                                                                 AliquotaIcmsStCreditoEntradaValor = txtAliquotaIcmsStCreditoEntradaValorNovo.GetDecimalValue(),
                                                                                 AliquotaReducaoIcmsEntradaValor = txtAliquotaReducaoIcmsEntradaValorNovo.GetDecimalValue(),
                                                                                 AliquotaReducaoIcmsStEntradaValor = txtAliquotaReducaoIcmsStEntradaValorNovo.GetDecimalValue(),
                                                                                 AliquotaIcmsStEntradaValor = txtAliquotaIcmsStEntradaValorNovo.GetDecimalValue(),
                                                                                 MvaEntradaValor = txtMvaEntradaValorNovo.GetDecimalValue(),
                                                                                 AliquotaIpiEntradaValor = txtAliquotaIpiEntradaValorNovo.GetDecimalValue(),
                                                                                 AliquotaPisEntradaValor = txtAliquotaPisEntradaValorNovo.GetDecimalValue(),
                                                                                 AliquotaCofinsEntradaValor = txtAliquotaCofinsEntradaValorNovo.GetDecimalValue(),
                                                                                 ImpostoRendaSaidaValor = txtImpostoRendaValorNovo.GetDecimalValue(),
                                                                                 AliquotaCsllSaidaValor = txtAliquotaCsllValorNovo.GetDecimalValue(),
                                                                                 AliquotaCppSaidaValor = txtAliquotaCppValorNovo.GetDecimalValue(),
                                                                                 AliquotaIcmsSaidaValor = txtAliquotaIcmsSaidaValorNovo.GetDecimalValue(),
                                                                                 AliquotaReducaoIcmsSaidaValor = txtAliquotaReducaoIcmsSaidaValorNovo.GetDecimalValue(),
                                                                                 AliquotaReducaoIcmsStSaidaValor = txtAliquotaReducaoIcmsStSaidaValorNovo.GetDecimalValue(),
                                                                                 AliquotaIcmsStSaidaValor = txtAliquotaIcmsStSaidaValorNovo.GetDecimalValue(),
                                                                                 MvaSaidaValor = txtMvaSaidaValorNovo.GetDecimalValue(),
                                                                                 PautaSaidaValor = txtPautaSaidaValorNovo.GetDecimalValue(),
                                                                                 AliquotaIpiSaidaValor = txtAliquotaIpiSaidaValorNovo.GetDecimalValue(),
                                                                                 AliquotaPisSaidaValor = txtAliquotaPisSaidaValorNovo.GetDecimalValue(),
                                                                                 AliquotaCofinsSaidaValor = txtAliquotaCofinsSaidaValorNovo.GetDecimalValue(),
                                                                                 CustoFuncionalValor = txtCustoFuncionalValorNovo.GetDecimalValue(),
                                                                                 ComissaoSaidaValor = txtComissaoValorNovo.GetDecimalValue(),
                                                                                 LucroValor = txtLucroValorNovo.GetDecimalValue(),
                                                                                 LucroAtacadoValor = txtLucroAtacadoValorNovo.GetDecimalValue(),
                                                                                 PrecoCustoAnterior = txtPrecoCustoAnterior.GetDecimalValue(),
                                                                                 PrecoCompraAnterior = txtPrecoCompraAnterior.GetDecimalValue(),
                                                                                 PrecoVendaAnterior = txtPrecoVendaAnterior.GetDecimalValue(),
                                                                                 PrecoVenda = txtPrecoVendaNovo.GetDecimalValue(),
                                                                                 QtdeMinimaPrecoAtacado = txtQtdeMinimaPrecoAtacadoNovo.GetDecimalValue(),
                                                                                 PrecoAtacado = txtPrecoAtacadoNovo.GetDecimalValue(),
                                                                                 PrecoEquilibrio = txtPrecoEquilibrioNovo.GetDecimalValue(),
                                                                                 PrecoEquilibrioFiscal = txtPrecoEquilibrioFiscalNovo.GetDecimalValue(),
                                                                                 MarkUpPercentual = txtMarkUpNovo.GetDecimalValue(),
                                                                                 MarkUpPrecoCompraPercentual = txtMarkUpPrecoCompraNovo.GetDecimalValue(),
                                                                                 ItemPrimaryKey = vCompraNaoFiscalItem.PrimaryKey};
                // Persists the assembled item before the continuation check. The current item's
                // price is therefore stored whether the flow then opens another item or just
                // closes the window.
                SaveOperacaoFormacaoPreco(vOperacaoFormacaoPrecoItem, false);
                
                // The logged user is read again here so the user-level preference can be looked up
                // together with the logged company.
                UsuarioVO vUsuarioLogado = PageUtils.GetUsuarioLogado(Page);
                // Both conditions must hold to chain into the next item: the user's preference for
                // forming supplier-invoice prices continuously, and a non-null value in
                // hiddenEditarFormacaoPreco. If either fails, the else branch closes the product
                // window.
                if (PreferenciaUsuarioEstoqueBusiness.IsFormarPrecoNotaFiscalFornecedorContinuamente(PageUtils.GetEmpresaLogada(Page), vUsuarioLogado).Equals(true) && hiddenEditarFormacaoPreco.StatelessValue != null)
                {
                    // A purchase object used only to carry keys. The query below filters on its
                    // Operacao Id.
                    CompraNaoFiscalVO vCompraNaoFiscal = new();
                    vCompraNaoFiscal.SetPrimaryKey(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenOperacaoPrimaryKey.StatelessValue)));
                    vCompraNaoFiscal.Operacao = new OperacaoVO();
                    // The operation key comes from the page's query string and is decrypted,
                    // rather than coming from a hidden field like the other keys.
                    vCompraNaoFiscal.Operacao.SetPrimaryKey(EncryptUtils.Decrypt(Request.QueryString["OperacaoPrimaryKey"]));

                    CompraNaoFiscalItemSemFormacaoPrecoVW vCompraNaoFiscalItemSemFormacaoPreco = new();
                    // Asks for at most one row of CompraNaoFiscalItemSemFormacaoPrecoVW, limited
                    // to the logged company and this operation and ordered by Id. FirstOrDefault
                    // then yields the matching row with the lowest Id, or null when none matches.
                    // For example, with matching rows of Id 7 and 12, row 7 is opened next. The
                    // expression list also loads the package description, EAN, unit abbreviation,
                    // product and tax rule that the next window displays.
                    vCompraNaoFiscalItemSemFormacaoPreco = EntityUtils.GetAll(vCompraNaoFiscalItemSemFormacaoPreco, ExpressionList.New(
                                                                                                                        () => vCompraNaoFiscalItemSemFormacaoPreco,
                                                                                                                        () => vCompraNaoFiscalItemSemFormacaoPreco.ProdutoEmbalagem.Id,
                                                                                                                        () => vCompraNaoFiscalItemSemFormacaoPreco.ProdutoEmbalagem.Descricao,
                                                                                                                        () => vCompraNaoFiscalItemSemFormacaoPreco.ProdutoEmbalagem.Ean,
                                                                                                                        () => vCompraNaoFiscalItemSemFormacaoPreco.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                                                                                                                        () => vCompraNaoFiscalItemSemFormacaoPreco.ProdutoEmbalagem.Produto.Id,
                                                                                                                        () => vCompraNaoFiscalItemSemFormacaoPreco.ProdutoEmbalagem.Produto.Descricao,
                                                                                                                        () => vCompraNaoFiscalItemSemFormacaoPreco.ProdutoEmbalagem.RegraTributaria.Id),
                                                        DetachedCriteria.New(() => vCompraNaoFiscalItemSemFormacaoPreco.CompraNaoFiscal.Empresa.Id == vEmpresa.Id,
                                                                             () => vCompraNaoFiscalItemSemFormacaoPreco.CompraNaoFiscal.Operacao.Id == vCompraNaoFiscal.Operacao.Id), OrderBy.NewArray(() => vCompraNaoFiscalItemSemFormacaoPreco.Id), 1).FirstOrDefault();

                    // A null result means no further row for this operation, so the flow ends the
                    // same way as the non-continuous path.
                    if (vCompraNaoFiscalItemSemFormacaoPreco != null)
                    {
                        // The company's price-formation type decides which window layout the next
                        // item gets.
                        FormacaoPrecoTipoEnum vFormacaoPrecoTipo = PreferenciaEmpresaEstoqueBusiness.GetFormacaoPrecoTipo(vEmpresa);
                        // Only FORMACAO_PRECO_SIMPLES and FORMACAO_PRECO_SIMPLES_SIMPLIFICADA lead
                        // to the simplified window. Every other value of the enum falls through to
                        // the complete window.
                        if (vFormacaoPrecoTipo.Equals(FormacaoPrecoTipoEnum.FORMACAO_PRECO_SIMPLES) || 
                            vFormacaoPrecoTipo.Equals(FormacaoPrecoTipoEnum.FORMACAO_PRECO_SIMPLES_SIMPLIFICADA))
                        {
                            // GetFormacaoPrecoBase turns the found row into the window's starting
                            // values. The row's PrimaryKey identifies the item that the next
                            // confirmation will save against.
                            ShowWindowFormacaoPrecoSimplesSimplificadaTabelaDois(GetFormacaoPrecoBase(vCompraNaoFiscalItemSemFormacaoPreco), vCompraNaoFiscalItemSemFormacaoPreco.PrimaryKey);
                        }
                        else
                        {
                            // Same inputs as the simplified branch, shown in the complete layout.
                            ShowWindowFormacaoPrecoCompleta(GetFormacaoPrecoBase(vCompraNaoFiscalItemSemFormacaoPreco), vCompraNaoFiscalItemSemFormacaoPreco.PrimaryKey);
                        }                        
                    }
                    else
                    {
                        // No next item, so hiding windowProduto ends the pricing sequence.
                        windowProduto.Hide();
                    }

                }
                else
                {
                    // Continuous pricing is off or the edit field is empty, so the window closes
                    // after this single save.
                    windowProduto.Hide();
                }
            }
            catch (Exception exception)
            {
                // Any exception from validation, loading, saving or opening the next window is
                // shown as its message text and not rethrown, so the direct event ends normally.
                // If the failure comes after SaveOperacaoFormacaoPreco has returned, that call has
                // already run and only the follow-up step is lost.
                ControlUtils.ShowMessageBox(exception.Message);
            }
        }
    }
}
