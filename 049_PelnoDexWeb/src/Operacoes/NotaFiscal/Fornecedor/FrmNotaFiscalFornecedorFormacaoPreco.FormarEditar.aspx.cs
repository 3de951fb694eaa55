/*
 * Opens the price-formation windows for a supplier invoice item, either as a new formation from
 * the row picked in gridProdutos or as an edit of the row picked in gridFormacoesPreco. Each path
 * loads the selected record together with its invoice charges and packaging data, then sets the
 * two hidden fields that tell the page whether it is editing. The company's pricing type then
 * decides between the simplified window and the full product window. The menu entry and the row
 * double click both go through the edit path. A packaging choice in the new-entry combo reruns the
 * full price calculation and moves focus to the purchase price.
 */
using System;
using System.Linq.Expressions;

using Ext.Net;

using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Core.Utils;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;

using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;

using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorFormacaoPreco : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Starts a new price formation from the invoice item row selected in gridProdutos;
        /// exceptions are rethrown to the caller, not shown as notifications.
        /// </summary>
        public void ShowFormarPreco(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel selRow = gridProdutos.RowSelecionModel;

                // A SelectedIndex below zero means no row is selected, so the user is warned and
                // nothing is loaded.
                if (selRow.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", (string)null);
                    return;
                }

                NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
                // Loads the item by the selected record id; the expression list names the related
                // values to bring with it: the invoice's freight, tax and other amounts and
                // percentages, and the packaging with its unit, product and tax rule.
                notaFiscalFornecedorItem = notaFiscalFornecedorItem.FillEntity(selRow.SelectedRecordID, ExpressionList.New(
                    () => notaFiscalFornecedorItem,
                    () => notaFiscalFornecedorItem.NotaFiscalFornecedor.FreteFaturamentoValor,
                    () => notaFiscalFornecedorItem.NotaFiscalFornecedor.ImpostosFaturamentoValor,
                    () => notaFiscalFornecedorItem.NotaFiscalFornecedor.OutrosFaturamentoValor,
                    () => notaFiscalFornecedorItem.NotaFiscalFornecedor.FreteFaturamentoPercentual,
                    () => notaFiscalFornecedorItem.NotaFiscalFornecedor.ImpostosFaturamentoPercentual,
                    () => notaFiscalFornecedorItem.NotaFiscalFornecedor.OutrosFaturamentoPercentual,
                    () => notaFiscalFornecedorItem.ProdutoEmbalagem.Id,
                    () => notaFiscalFornecedorItem.ProdutoEmbalagem.Descricao,
                    () => notaFiscalFornecedorItem.ProdutoEmbalagem.Ean,
                    () => notaFiscalFornecedorItem.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                    () => notaFiscalFornecedorItem.ProdutoEmbalagem.Produto.Id,
                    () => notaFiscalFornecedorItem.ProdutoEmbalagem.Produto.Descricao,
                    () => notaFiscalFornecedorItem.ProdutoEmbalagem.RegraTributaria.Id));

                // Clearing both hidden fields marks the window as a new formation; the edit path
                // instead sets hiddenEditarFormacaoPreco to "true".
                hiddenNotaFiscalFornecedorItemNovo.StatelessValue = null;
                hiddenEditarFormacaoPreco.StatelessValue = null;

                // The pricing type is read from the logged company's stock preferences on every
                // call, so a preference change applies at the next click.
                EmpresaVW empresa = PageUtils.GetEmpresaVWLogada(this.Page);
                FormacaoPrecoTipoEnum formacaoPrecoTipo = PreferenciaEmpresaEstoqueBusiness.GetFormacaoPrecoTipo(empresa);
                // Companies set to SimplificadaTabelaDois or Simples get the simplified window. Every other
                // pricing type, including any added to the enum later, falls through to the full
                // window.
                if (formacaoPrecoTipo == FormacaoPrecoTipoEnum.SimplificadaTabelaDois
                    || formacaoPrecoTipo == FormacaoPrecoTipoEnum.Simples)
                {
                    // The invoice item is turned into a formation base by GetFormacaoPrecoBase,
                    // and the item's own primary key is passed as the invoice item key; the window
                    // is filled before it is shown.
                    this.ShowWindowFormacaoPrecoSimplesSimplificadaTabelaDois(this.GetFormacaoPrecoBase(notaFiscalFornecedorItem), notaFiscalFornecedorItem.PrimaryKey);
                    this.windowFormacaoPrecoSimplificada.Show();
                }
                else
                {
                    ShowWindowFormacaoPrecoCompleta(this.GetFormacaoPrecoBase(notaFiscalFornecedorItem), notaFiscalFornecedorItem.PrimaryKey);
                    windowProduto.Show();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same entry point as the grid double click; any exception that reaches here is shown as
        /// an error notification with its message.
        /// </summary>
        public void menuEditarFormacaoPrecoItem_Click(object sender, DirectEventArgs e)
        {
            try
            {
                EditarFormacaoPrecoItem(sender, e);
            }
            catch (Exception exception)
            {
                ControlUtils.ShowNotificationError(exception.Message, null);
            }
        }

        /// <summary>
        /// Double clicking a formation row edits it exactly as the menu entry does.
        /// </summary>
        public void gridFormacoesPreco_RowDblClick(object sender, DirectEventArgs e)
        {
            try
            {
                EditarFormacaoPrecoItem(sender, e);
            }
            catch (Exception exception)
            {
                ControlUtils.ShowNotificationError(exception.Message, null);
            }
        }

        /// <summary>
        /// Opens an existing formation item for editing; it catches its own exceptions and shows
        /// them as notifications, so its two callers receive no exception from it.
        /// </summary>
        public void EditarFormacaoPrecoItem(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel selRow = gridFormacoesPreco.RowSelecionModel;

                if (selRow.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", (string)null);
                    return;
                }

                EmpresaVW empresaVW = PageUtils.GetEmpresaVWLogada(this.Page);

                NotaFiscalFornecedorFormacaoPrecoItemVO notaFiscalFornecedorFormacaoPrecoItem = new NotaFiscalFornecedorFormacaoPrecoItemVO();
                // Loads the formation item by the selected id, reaching the invoice charges
                // through NotaFiscalFornecedorFormacaoPreco; unlike the new-formation load, it has
                // no Ean or product Descricao paths.
                notaFiscalFornecedorFormacaoPrecoItem = notaFiscalFornecedorFormacaoPrecoItem.FillEntity(selRow.SelectedRecordID, ExpressionList.New(
                    () => notaFiscalFornecedorFormacaoPrecoItem,
                    () => notaFiscalFornecedorFormacaoPrecoItem.NotaFiscalFornecedorFormacaoPreco.NotaFiscalFornecedor.FreteFaturamentoValor,
                    () => notaFiscalFornecedorFormacaoPrecoItem.NotaFiscalFornecedorFormacaoPreco.NotaFiscalFornecedor.ImpostosFaturamentoValor,
                    () => notaFiscalFornecedorFormacaoPrecoItem.NotaFiscalFornecedorFormacaoPreco.NotaFiscalFornecedor.OutrosFaturamentoValor,
                    () => notaFiscalFornecedorFormacaoPrecoItem.NotaFiscalFornecedorFormacaoPreco.NotaFiscalFornecedor.FreteFaturamentoPercentual,
                    () => notaFiscalFornecedorFormacaoPrecoItem.NotaFiscalFornecedorFormacaoPreco.NotaFiscalFornecedor.ImpostosFaturamentoPercentual,
                    () => notaFiscalFornecedorFormacaoPrecoItem.NotaFiscalFornecedorFormacaoPreco.NotaFiscalFornecedor.OutrosFaturamentoPercentual,
                    () => notaFiscalFornecedorFormacaoPrecoItem.ProdutoEmbalagem.Id,
                    () => notaFiscalFornecedorFormacaoPrecoItem.ProdutoEmbalagem.RegraTributaria.Id,
                    () => notaFiscalFornecedorFormacaoPrecoItem.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                    () => notaFiscalFornecedorFormacaoPrecoItem.ProdutoEmbalagem.Produto.Id,
                    () => notaFiscalFornecedorFormacaoPrecoItem.ProdutoEmbalagem.Descricao));

                hiddenNotaFiscalFornecedorItemNovo.StatelessValue = null;
                // "true" flags edit mode for the later steps that read this field, while the
                // new-item field is cleared as in the new path.
                hiddenEditarFormacaoPreco.StatelessValue = "true";

                FormacaoPrecoTipoEnum formacaoPrecoTipo = PreferenciaEmpresaEstoqueBusiness.GetFormacaoPrecoTipo(empresaVW);
                // Same window choice as in ShowFormarPreco, but the loaded formation item is
                // passed directly, with its NotaFiscalFornecedorItemPrimaryKey as the invoice item
                // key, instead of a base built from an invoice item.
                if (formacaoPrecoTipo == FormacaoPrecoTipoEnum.SimplificadaTabelaDois
                    || formacaoPrecoTipo == FormacaoPrecoTipoEnum.Simples)
                {
                    this.ShowWindowFormacaoPrecoSimplesSimplificadaTabelaDois(notaFiscalFornecedorFormacaoPrecoItem, notaFiscalFornecedorFormacaoPrecoItem.NotaFiscalFornecedorItemPrimaryKey);
                    this.windowFormacaoPrecoSimplificada.Show();
                }
                else
                {
                    this.ShowWindowFormacaoPrecoCompleta(
                        notaFiscalFornecedorFormacaoPrecoItem,
                        notaFiscalFornecedorFormacaoPrecoItem.NotaFiscalFornecedorItemPrimaryKey);
                    this.windowProduto.Show();
                }
            }
            catch (Exception exception)
            {
                ControlUtils.ShowNotificationError(exception.Message, null);
            }
        }

        /// <summary>
        /// After a packaging is picked in the new-entry combo, the full price processing runs again
        /// with a null argument, then focus goes to the purchase price field.
        /// </summary>
        private void cmbEmbalagens_SelectNovo(object sender, DirectEventArgs e)
        {
            this.ProcessarCarregamentoPrecoCompleto(null);
            // Focus is set only after the price processing finishes, so the field is ready for
            // input once the recalculated values are in place.
            ControlUtils.Call(ExtHelper.SetFocus(txtPrecoCompraNovo));
        }
    }
}
