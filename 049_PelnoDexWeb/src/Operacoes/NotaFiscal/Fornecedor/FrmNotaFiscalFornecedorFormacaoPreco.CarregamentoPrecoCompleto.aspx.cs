/*
 * Fills the price-formation window for one product package, taken from the argument or from the
 * package combo box. It reads the package, its total stock, the logged company's default price
 * table, the note item kept encrypted in a hidden field, the current price formation for that
 * table and package, and any saved price-formation item for this note. The current record fills
 * the "previous" panel and sets the window title. Purchase-side values and sale-side values are
 * merged into one new item, which is loaded into the "new" panel, scaled by the ratio between the
 * two packages' quantities. When no saved item exists, it also warns if the note's price is lower
 * and then recalculates.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Drawing;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorFormacaoPreco : WPGenerica
    {
        /// <summary>
        /// Passing null uses the combo box's current item, so callers can load either a package
        /// picked by the user or one chosen in code.
        /// </summary>
        private void ProcessarCarregamentoPrecoCompleto(string selectedValue = null)
        {
            // Throws if selectedValue is null and the combo box has no selected item, because
            // SelectedItem is dereferenced.
            selectedValue = selectedValue ?? cmbEmbalagens.SelectedItem.Value;
            var embalagemSelecionada = new ProdutoEmbalagemVO();
            // Loads the package by the keys in selectedValue, reading only the listed paths. Later
            // steps read its Id, QtdeEmbalagem, RegraTributaria.Id and CstIcmsSaida.Id, so those
            // paths must stay in this projection.
            embalagemSelecionada = EntityUtils.GetEntityByCriteria<ProdutoEmbalagemVO>(
                embalagemSelecionada,
                ExpressionList.New(
                    () => embalagemSelecionada.Id,
                    () => embalagemSelecionada.QtdeEmbalagem,
                    () => embalagemSelecionada.Comissao,
                    () => embalagemSelecionada.Descricao,
                    () => embalagemSelecionada.Produto.Descricao,
                    () => embalagemSelecionada.ProdutoUnidade.Sigla,
                    () => embalagemSelecionada.Produto.ComissaoNaVendaPercentual,
                    () => embalagemSelecionada.RegraTributaria.Id,
                    () => embalagemSelecionada.RegraTributaria.CstIcmsSaida.Id,
                    () => embalagemSelecionada.Produto.ProdutoEmbalagemTributavel.Id
                ),
                DetachedCriteria.NewFromKeys(embalagemSelecionada, selectedValue)
            );

            // Puts the loaded package into the search field directly, without running that field's
            // search.
            txtProdutoEmbalagem.SearchEntityWithoutSearch(embalagemSelecionada);
            // Writes the package's tax rule id as an integer onto the field's client-side object,
            // so browser-side code can read it without a round trip.
            ControlUtils.Call(string.Format("{0}.RegraTributariaId = {1};", txtProdutoEmbalagem.ClientID, embalagemSelecionada.RegraTributaria.Id.ToInteger()));
            // The CST code is written as a quoted string literal, while the rule id above is
            // written unquoted.
            ControlUtils.Call(string.Format("{0}.CstIcmsSaida = '{1}';", txtProdutoEmbalagem.ClientID, embalagemSelecionada.RegraTributaria.CstIcmsSaida.Id));
            // Both the default price table and the stock total depend on the logged company taken
            // from the page.
            var empresa = PageUtils.GetEmpresaVWLogada(this.Page);
            var tabelaPrecoPadrao = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresa);
            // The stock total is for the selected package, not for the note item's package.
            var estoqueTotal = ProdutoBusiness.GetEstoqueTotal(empresa, embalagemSelecionada);   
            txtEstoqueAtualDisplayNovo.SetTextValue(estoqueTotal);
            
            var notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
            // Rebuilds the note item from the hidden field by decrypting it and filling the listed
            // paths. The package's RegraTributaria is filled here because its exit rates seed the
            // sale side later, when no saved item exists.
            notaFiscalFornecedorItem = EntityUtils.FillEntity<NotaFiscalFornecedorItemVO>(notaFiscalFornecedorItem, hiddenNotaFiscalFornecedorItemNovo.StatelessValue.FormatString().Decrypt(),
                ExpressionList.New(
                    () => notaFiscalFornecedorItem,
                    () => notaFiscalFornecedorItem.NotaFiscalFornecedor.FreteFaturamentoValor,
                    () => notaFiscalFornecedorItem.NotaFiscalFornecedor.ImpostosFaturamentoValor,
                    () => notaFiscalFornecedorItem.NotaFiscalFornecedor.OutrosFaturamentoValor,
                    () => notaFiscalFornecedorItem.NotaFiscalFornecedor.FreteFaturamentoPercentual,
                    () => notaFiscalFornecedorItem.NotaFiscalFornecedor.ImpostosFaturamentoPercentual,
                    () => notaFiscalFornecedorItem.NotaFiscalFornecedor.OutrosFaturamentoPercentual,
                    () => notaFiscalFornecedorItem.ProdutoEmbalagem.Id,
                    () => notaFiscalFornecedorItem.ProdutoEmbalagem.Descricao,
                    () => notaFiscalFornecedorItem.ProdutoEmbalagem.QtdeEmbalagem,
                    () => notaFiscalFornecedorItem.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                    () => notaFiscalFornecedorItem.ProdutoEmbalagem.Produto.Id,
                    () => notaFiscalFornecedorItem.ProdutoEmbalagem.Produto.Descricao,
                    () => notaFiscalFornecedorItem.ProdutoEmbalagem.RegraTributaria
                )
            );
                
            // Both panels are cleared before anything is loaded, so values from a package loaded
            // earlier don't stay on screen when this package has no current price or saved item.
            LimparFormacaoPrecoAnterior();
            LimparFormacaoPrecoNovo();

            // Shows the selected package's quantity. This can differ from the note item's package,
            // and that difference drives the scaling factor below.
            txtProdutoQtdEmbalagemNovo.SetTextValue(embalagemSelecionada.QtdeEmbalagem);
            // Quantity and due date come from the note item, so they are only filled when the
            // hidden field produced an item.
            if (notaFiscalFornecedorItem != null)
            {
                txtProdutoQtdNota.SetTextValue(notaFiscalFornecedorItem.Quantidade);
                txtProdutoDataVencimentoNovo.SetTextValue(notaFiscalFornecedorItem.DataVencimento);
            }

            var formacaoPrecoAnterior = new FormacaoPrecoVO();
            // Finds the current price formation for the pair (default price table, selected
            // package). Null means this package has no price in that table yet.
            formacaoPrecoAnterior = EntityUtils.GetEntityByCriteria<FormacaoPrecoVO>(
                formacaoPrecoAnterior,
                ExpressionList.New(
                    () => formacaoPrecoAnterior
                ),
                DetachedCriteria.New(
                    () => formacaoPrecoAnterior.TabelaPreco.Id == tabelaPrecoPadrao.Id,
                    () => formacaoPrecoAnterior.ProdutoEmbalagem.Id == embalagemSelecionada.Id
                )
            );

            // The fallback base is derived from the note item. It is only used for purchase-side
            // values when no saved item exists for this note.
            var formacaoPrecoBase = GetFormacaoPrecoBase(notaFiscalFornecedorItem);

            // Holds the sale-side source. It is set to the saved item, or built from the tax rule
            // and the previous or default margins when that item is null.
            FormacaoPrecoBaseVO formacaoPrecoBaseProjecaoBaseSelecionada;

            var notaFiscalFornecedorFormacaoPreco = new NotaFiscalFornecedorFormacaoPrecoVO();
            // The note's key comes from a second encrypted hidden field. It is only used to form
            // the item key below.
            notaFiscalFornecedorFormacaoPreco.SetPrimaryKey(hiddenNotaPrimaryKey.StatelessValue.FormatString().Decrypt());

            // This item is never saved or shown. It exists only so that its PrimaryKey can be read
            // after the note, the default table and the selected package are assigned.
            var notaFiscalFornecedorFormacaoPrecoItem = new NotaFiscalFornecedorFormacaoPrecoItemVO();
            notaFiscalFornecedorFormacaoPrecoItem.NotaFiscalFornecedorFormacaoPreco = notaFiscalFornecedorFormacaoPreco;
            notaFiscalFornecedorFormacaoPrecoItem.TabelaPreco = tabelaPrecoPadrao;
            notaFiscalFornecedorFormacaoPrecoItem.ProdutoEmbalagem = embalagemSelecionada;

            var pkNotaFiscalFormacaoPrecoItem = notaFiscalFornecedorFormacaoPrecoItem.PrimaryKey;
            // Looks up a price-formation item already saved for this note, table and package. Null
            // means the package is being priced for the first time in this note.
            var notaFiscalFormacaoPrecoItem = GetNotaFiscalFormacaoPrecoItem(pkNotaFiscalFormacaoPrecoItem);
            // The saved item is used as the sale-side source. The rest of the method branches on
            // whether it is null.
            formacaoPrecoBaseProjecaoBaseSelecionada = notaFiscalFormacaoPrecoItem;

            if (formacaoPrecoAnterior != null)
            {
                // The renderer formats the current sale price in bold black at size 14 using a
                // double renderer, and its output is inserted into the window title.
                var labelDescription = new CustomTextRenderer
                {
                    Color = ColorTranslator.FromHtml("#000000"),
                    FontSize = 14,
                    FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold,
                    TextRenderer = new DoubleRenderer()
                };
                windowProduto.Title = String.Format("Formação de Preço - Preço Atual: {0}", labelDescription.Print(formacaoPrecoAnterior.PrecoVenda));
                // The previous panel is only loaded when a current record exists. Otherwise it
                // stays as cleared above.
                CarregarFormacaoPrecoAnterior(formacaoPrecoAnterior);
            }
            else
            {
                windowProduto.Title = String.Format("Formação de Preço");
            }

            // No saved item: the sale side is built from scratch. Exit tax rates come from the tax
            // rule of the note item's package, while operating cost, commission and profit come
            // from the current price formation, or from the default table if there is none.
            if (formacaoPrecoBaseProjecaoBaseSelecionada == null)
            {
                // Reads the rule from the note item's package, not from the selected package. The
                // rule from the selected package was only loaded down to its Id and CST.
                var regraTributaria = notaFiscalFornecedorItem.ProdutoEmbalagem.RegraTributaria;

                formacaoPrecoBaseProjecaoBaseSelecionada = new FormacaoPrecoBaseVO();
                formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaIcmsSaidaPercentual = regraTributaria.AliquotaIcmsSaida;
                formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaReducaoIcmsSaidaPercentual = regraTributaria.AliquotaReducaoIcmsSaida;
                formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaReducaoIcmsStSaidaPercentual = regraTributaria.AliquotaReducaoIcmsStSaida;
                formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaIcmsStSaidaPercentual = regraTributaria.AliquotaIcmsStSaida;
                formacaoPrecoBaseProjecaoBaseSelecionada.MvaSaidaPercentual = regraTributaria.MvaSaida;
                formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaIpiSaidaPercentual = regraTributaria.AliquotaIpiSaida;
                formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaPisSaidaPercentual = regraTributaria.AliquotaPisSaida;
                formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaCofinsSaidaPercentual = regraTributaria.AliquotaCofinsSaida;

                // A current price formation keeps the margins and wholesale settings already in
                // use for this package, so reopening the window keeps them unchanged.
                if(formacaoPrecoAnterior != null)
                {
                    formacaoPrecoBaseProjecaoBaseSelecionada.CustoFuncionalPercentual = formacaoPrecoAnterior.CustoFuncionalPercentual;
                    formacaoPrecoBaseProjecaoBaseSelecionada.ComissaoSaidaPercentual = formacaoPrecoAnterior.ComissaoSaidaPercentual;
                    formacaoPrecoBaseProjecaoBaseSelecionada.LucroPercentual = formacaoPrecoAnterior.LucroPercentual;
                    formacaoPrecoBaseProjecaoBaseSelecionada.LucroAtacadoPercentual = formacaoPrecoAnterior.LucroAtacadoPercentual;
                    formacaoPrecoBaseProjecaoBaseSelecionada.QtdeMinimaPrecoAtacado = formacaoPrecoAnterior.QtdeMinimaPrecoAtacado;
                }
                else
                {
                    // With no current record, the defaults come from the price table. Wholesale
                    // profit and minimum wholesale quantity stay at the new object's defaults,
                    // because the table supplies no value for them here.
                    formacaoPrecoBaseProjecaoBaseSelecionada.CustoFuncionalPercentual = tabelaPrecoPadrao.CustoFuncionalPercentual;
                    formacaoPrecoBaseProjecaoBaseSelecionada.ComissaoSaidaPercentual = tabelaPrecoPadrao.ComissaoPercentual;
                    formacaoPrecoBaseProjecaoBaseSelecionada.LucroPercentual = tabelaPrecoPadrao.LucroPercentual;
                }
            }
            // Chooses the purchase-side source in order: the saved item, then the base derived
            // from the note item, then an empty base. For example, a first-time package whose base
            // is null gets zero or default purchase values rather than a null reference.
            formacaoPrecoBase = notaFiscalFormacaoPrecoItem ?? formacaoPrecoBase ?? new FormacaoPrecoBaseVO();
            // The new projection merges two sources. Entry (purchase) fields are copied from
            // formacaoPrecoBase, and exit (sale) fields from
            // formacaoPrecoBaseProjecaoBaseSelecionada. With a saved item, both sources are that
            // same item.
            var formacaoPrecoBaseProjecaoBaseNova = new NotaFiscalFornecedorFormacaoPrecoItemVO();
            // Purchase price, entry percentages and entry values, including the freight, taxes and
            // other charges from billing, are all copied unchanged. Any scaling happens when the
            // panel is loaded.
            formacaoPrecoBaseProjecaoBaseNova.PrecoCompra = formacaoPrecoBase.PrecoCompra;
            formacaoPrecoBaseProjecaoBaseNova.FreteValorEntradaPercentual = formacaoPrecoBase.FreteValorEntradaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.OutrasDespesasEntradaPercentual = formacaoPrecoBase.OutrasDespesasEntradaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.DescontoValorEntradaPercentual = formacaoPrecoBase.DescontoValorEntradaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaIcmsEntradaPercentual = formacaoPrecoBase.AliquotaIcmsEntradaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.IcmsDesoneradoEntradaPercentual = formacaoPrecoBase.IcmsDesoneradoEntradaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaIcmsStCreditoEntradaPercentual = formacaoPrecoBase.AliquotaIcmsStCreditoEntradaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaReducaoIcmsEntradaPercentual = formacaoPrecoBase.AliquotaReducaoIcmsEntradaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaReducaoIcmsStEntradaPercentual = formacaoPrecoBase.AliquotaReducaoIcmsStEntradaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaIcmsStEntradaPercentual = formacaoPrecoBase.AliquotaIcmsStEntradaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.MvaEntradaPercentual = formacaoPrecoBase.MvaEntradaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.PautaEntradaValor = formacaoPrecoBase.PautaEntradaValor;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaIpiEntradaPercentual = formacaoPrecoBase.AliquotaIpiEntradaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaPisEntradaPercentual = formacaoPrecoBase.AliquotaPisEntradaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaCofinsEntradaPercentual = formacaoPrecoBase.AliquotaCofinsEntradaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.PrecoCusto = formacaoPrecoBase.PrecoCusto;
            formacaoPrecoBaseProjecaoBaseNova.FreteValorEntradaValor = formacaoPrecoBase.FreteValorEntradaValor;
            formacaoPrecoBaseProjecaoBaseNova.OutrasDespesasEntradaValor = formacaoPrecoBase.OutrasDespesasEntradaValor;
            formacaoPrecoBaseProjecaoBaseNova.DescontoValorEntradaValor = formacaoPrecoBase.DescontoValorEntradaValor;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaIcmsEntradaValor = formacaoPrecoBase.AliquotaIcmsEntradaValor;
            formacaoPrecoBaseProjecaoBaseNova.IcmsDesoneradoEntradaValor = formacaoPrecoBase.IcmsDesoneradoEntradaValor;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaIcmsStCreditoEntradaValor = formacaoPrecoBase.AliquotaIcmsStCreditoEntradaValor;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaReducaoIcmsEntradaValor = formacaoPrecoBase.AliquotaReducaoIcmsEntradaValor;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaReducaoIcmsStEntradaValor = formacaoPrecoBase.AliquotaReducaoIcmsStEntradaValor;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaIcmsStEntradaValor = formacaoPrecoBase.AliquotaIcmsStEntradaValor;
            formacaoPrecoBaseProjecaoBaseNova.MvaEntradaValor = formacaoPrecoBase.MvaEntradaValor;
            formacaoPrecoBaseProjecaoBaseNova.PautaEntradaValor = formacaoPrecoBase.PautaEntradaValor;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaIpiEntradaValor = formacaoPrecoBase.AliquotaIpiEntradaValor;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaPisEntradaValor = formacaoPrecoBase.AliquotaPisEntradaValor;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaCofinsEntradaValor = formacaoPrecoBase.AliquotaCofinsEntradaValor;
            formacaoPrecoBaseProjecaoBaseNova.FreteFaturamentoEntradaValor = formacaoPrecoBase.FreteFaturamentoEntradaValor;
            formacaoPrecoBaseProjecaoBaseNova.ImpostosFaturamentoEntradaValor = formacaoPrecoBase.ImpostosFaturamentoEntradaValor;
            formacaoPrecoBaseProjecaoBaseNova.OutrosFaturamentoEntradaValor = formacaoPrecoBase.OutrosFaturamentoEntradaValor;
            formacaoPrecoBaseProjecaoBaseNova.PrecoCusto = formacaoPrecoBase.PrecoCusto;
            // Sale-side percentages start here. Income tax, CSLL and CPP are only set when the
            // source is a saved item, because the branch that builds a new source doesn't set
            // them.
            formacaoPrecoBaseProjecaoBaseNova.ImpostoRendaSaidaPercentual = formacaoPrecoBaseProjecaoBaseSelecionada.ImpostoRendaSaidaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaCsllSaidaPercentual = formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaCsllSaidaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaCppSaidaPercentual = formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaCppSaidaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaIcmsSaidaPercentual = formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaIcmsSaidaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaReducaoIcmsSaidaPercentual = formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaReducaoIcmsSaidaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaReducaoIcmsStSaidaPercentual = formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaReducaoIcmsStSaidaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaIcmsStSaidaPercentual = formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaIcmsStSaidaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.MvaSaidaPercentual = formacaoPrecoBaseProjecaoBaseSelecionada.MvaSaidaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaIpiSaidaPercentual = formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaIpiSaidaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaPisSaidaPercentual = formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaPisSaidaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaCofinsSaidaPercentual = formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaCofinsSaidaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.CustoFuncionalPercentual = formacaoPrecoBaseProjecaoBaseSelecionada.CustoFuncionalPercentual;
            formacaoPrecoBaseProjecaoBaseNova.ComissaoSaidaPercentual = formacaoPrecoBaseProjecaoBaseSelecionada.ComissaoSaidaPercentual;
            formacaoPrecoBaseProjecaoBaseNova.LucroPercentual = formacaoPrecoBaseProjecaoBaseSelecionada.LucroPercentual;
            formacaoPrecoBaseProjecaoBaseNova.LucroAtacadoPercentual = formacaoPrecoBaseProjecaoBaseSelecionada.LucroAtacadoPercentual;

            // Sale-side absolute values and prices are copied as stored. For a freshly built
            // source they hold the new object's defaults until the recalculation at the end.
            formacaoPrecoBaseProjecaoBaseNova.ImpostoRendaSaidaValor = formacaoPrecoBaseProjecaoBaseSelecionada.ImpostoRendaSaidaValor;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaCsllSaidaValor = formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaCsllSaidaValor;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaCppSaidaValor = formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaCppSaidaValor;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaIcmsSaidaValor = formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaIcmsSaidaValor;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaReducaoIcmsSaidaValor = formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaReducaoIcmsSaidaValor;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaReducaoIcmsStSaidaValor = formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaReducaoIcmsStSaidaValor;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaIcmsStSaidaValor = formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaIcmsStSaidaValor;
            formacaoPrecoBaseProjecaoBaseNova.MvaSaidaValor = formacaoPrecoBaseProjecaoBaseSelecionada.MvaSaidaValor;
            formacaoPrecoBaseProjecaoBaseNova.PautaSaidaValor = formacaoPrecoBaseProjecaoBaseSelecionada.PautaSaidaValor;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaIpiSaidaValor = formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaIpiSaidaValor;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaPisSaidaValor = formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaPisSaidaValor;
            formacaoPrecoBaseProjecaoBaseNova.AliquotaCofinsSaidaValor = formacaoPrecoBaseProjecaoBaseSelecionada.AliquotaCofinsSaidaValor;
            formacaoPrecoBaseProjecaoBaseNova.CustoFuncionalValor = formacaoPrecoBaseProjecaoBaseSelecionada.CustoFuncionalValor;
            formacaoPrecoBaseProjecaoBaseNova.ComissaoSaidaValor = formacaoPrecoBaseProjecaoBaseSelecionada.ComissaoSaidaValor;
            formacaoPrecoBaseProjecaoBaseNova.LucroValor = formacaoPrecoBaseProjecaoBaseSelecionada.LucroValor;
            formacaoPrecoBaseProjecaoBaseNova.LucroAtacadoValor = formacaoPrecoBaseProjecaoBaseSelecionada.LucroAtacadoValor;
            formacaoPrecoBaseProjecaoBaseNova.PrecoVenda = formacaoPrecoBaseProjecaoBaseSelecionada.PrecoVenda;

            // Wholesale quantity and price travel together. The quantity can come from the current
            // record, while the wholesale price comes only from a saved item.
            formacaoPrecoBaseProjecaoBaseNova.QtdeMinimaPrecoAtacado = formacaoPrecoBaseProjecaoBaseSelecionada.QtdeMinimaPrecoAtacado;
            formacaoPrecoBaseProjecaoBaseNova.PrecoAtacado = formacaoPrecoBaseProjecaoBaseSelecionada.PrecoAtacado;

            // Break-even prices and markups are derived results. They are copied so a saved item
            // shows its stored figures without being recalculated.
            formacaoPrecoBaseProjecaoBaseNova.PrecoEquilibrio = formacaoPrecoBaseProjecaoBaseSelecionada.PrecoEquilibrio;
            formacaoPrecoBaseProjecaoBaseNova.PrecoEquilibrioFiscal = formacaoPrecoBaseProjecaoBaseSelecionada.PrecoEquilibrioFiscal;
            formacaoPrecoBaseProjecaoBaseNova.MarkUpPercentual = formacaoPrecoBaseProjecaoBaseSelecionada.MarkUpPercentual;
            formacaoPrecoBaseProjecaoBaseNova.MarkUpPrecoCompraPercentual = formacaoPrecoBaseProjecaoBaseSelecionada.MarkUpPrecoCompraPercentual;
            // A saved item is loaded unscaled with factor 1. Otherwise the factor converts the
            // note item's package to the selected one. For example, 12 units selected against a
            // note package of 6 gives 12 / 6 = 2, so a 9.50 purchase price is shown as 19.00.
            decimal fatorMultilicadorQtdeEmbalagem = decimal.One;
            if(notaFiscalFormacaoPrecoItem == null)
            {
                // This division uses the note item's package quantity as the divisor, so that
                // quantity and the note item itself must be present.
                fatorMultilicadorQtdeEmbalagem = embalagemSelecionada.QtdeEmbalagem.ToDecimal() / notaFiscalFornecedorItem.ProdutoEmbalagem.QtdeEmbalagem.ToDecimal();
            }
            // The factor is passed along so the new panel can scale per-package values to the
            // selected package.
            CarregarFormacaoPrecoNovo(formacaoPrecoBaseProjecaoBaseNova, fatorMultilicadorQtdeEmbalagem);

            // The warning only applies on first pricing. A saved item means this comparison was
            // already seen for this note.
            if (notaFiscalFormacaoPrecoItem == null)
            {
                // Both prices are rounded to two decimals before comparing, so sub-cent
                // differences raise no warning. The comparison scales the new buy price to the
                // selected package and sets it against the current record's buy price.
                if (formacaoPrecoAnterior != null && (formacaoPrecoBaseProjecaoBaseNova.PrecoCompra * fatorMultilicadorQtdeEmbalagem).Round(2) < formacaoPrecoAnterior.PrecoCompra.Round(2))
                {
                    // Example: a new purchase price of 9.50 with a factor of 2 gives 19.00, which
                    // is below a current price of 20.00, so the notification is shown. The form
                    // still loads either way.
                    ControlUtils.ShowNotificationError("O preço de compra da nota fiscal é menor que o preço atual faturado.");
                }
            }

            // Recalculation only runs for a newly built projection, filling in its sale values and
            // prices. A saved item keeps the figures loaded from storage.
            if (notaFiscalFormacaoPrecoItem == null)
            {
                CalcularValoresNovo(true);
            }
        }
    }
}
