/*
 * Handles the two ways a user opens a price-formation window: forming a price from a selected
 * product row, or editing a price-formation item that already exists. Each path reads the selected
 * grid row and resets two hidden fields. It then gets the company's price-formation type from its
 * stock preferences and, by that type, fills and shows either the simplified window or the
 * complete window. Menu clicks and row double-clicks call the same methods, and exceptions end up
 * as error notifications. ShowFormarPreco leaves hiddenEditarFormacaoPreco null, while
 * EditarFormacaoPrecoItem sets it to "true".
 */
namespace PelnoDex.Web.Operacoes.FormacaoPreco
{
    using System; 
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq.Expressions;
    using System.Web.UI;
    using Veltatec.Data.Utils;
    using PelnoDex.Core;
    using PelnoDex.Domain.Entities.Cadastro.Tabelas;  
    using PelnoDex.Domain.Entities.Operacao.Generic;
    using PelnoDex.Domain.Enums.Atendimento;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Entity.Master.Pages;
    using PelnoDex.Web.UI.Entity.Utils;
    using Ext.Net;
    using Icon = Ext.Net.Icon;
    using PelnoDex.Domain.Entities.Cadastro.Produto;
    
    public partial class WMFormacaoPrecoOperacao : WMGenericClass
    {
        /// <summary>
        /// Loads one price-formation item by primary key. With no expressions, the list holds only
        /// the root entity lambda; otherwise the caller's expressions choose which paths are
        /// loaded. The same new instance serves as the template for both the expression list and
        /// the key criteria, so any caller lambdas must refer to entity paths that match it.
        /// </summary>
        public PelnoDex.Domain.Entities.Operacao.Compra.OperacaoFormacaoPrecoItemVO GetOperacaoFormacaoPrecoItem(Veltatec.Data.Framework.Manager.IEntityManager em, string primaryKey, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            var operacaoFormacaoPrecoItem = new PelnoDex.Domain.Entities.Operacao.Compra.OperacaoFormacaoPrecoItemVO();

            if (expressions == null)
                return EntityUtils.GetEntityByCriteria(em, operacaoFormacaoPrecoItem, Veltatec.Data.Framework.Criteria.ExpressionList.New(() => operacaoFormacaoPrecoItem),
                    Veltatec.Data.Framework.Criteria.DetachedCriteria.NewFromKeys(operacaoFormacaoPrecoItem, primaryKey));
            else
                return EntityUtils.GetEntityByCriteria(em, operacaoFormacaoPrecoItem, expressions, Veltatec.Data.Framework.Criteria.DetachedCriteria.NewFromKeys(operacaoFormacaoPrecoItem, primaryKey));
        }

        /// <summary>
        /// Only pnlProdutos is affected: passing false disables it and passing true enables it.
        /// </summary>
        private void EnablePanels(bool value)
        { 
            pnlProdutos.Disabled = !value;
        }

        /// <summary>
        /// Delegates to GetFormacaoPrecoBaseNested; ShowFormarPreco passes the result to whichever
        /// window it opens as the base for the new formation.
        /// </summary>
        private FormacaoPrecoBaseVO GetFormacaoPrecoBase(PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor.IFormacaoPrecoItemOrigem itemOrigem)
        {
            return GetFormacaoPrecoBaseNested(itemOrigem);
        }

        private void MenuFormarPreco_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ShowFormarPreco(sender, e);
            }
            catch (Exception ex)
            {
                // Only the exception message is shown and nothing is rethrown, so a failed open
                // leaves the page as it was.
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        private void GridProdutos_RowDblClick(object sender, DirectEventArgs e)
        {
            try
            {
                ShowFormarPreco(sender, e);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens a new price formation for the row selected in GridProdutos. The window type
        /// depends on the company of the origin operation, not on the row itself.
        /// </summary>
        private void ShowFormarPreco(object sender, DirectEventArgs e)
        {
            RowSelectionModel rowSelectionModel = this.GridProdutos.RowSelecionModel;

            // A SelectedIndex below zero means no row is selected; returning here leaves the
            // hidden fields untouched.
            if (rowSelectionModel.SelectedIndex < 0)
            {
                ControlUtils.ShowNotification("É necessário selecionar uma linha do grid!", Icon.Exclamation);
                return;
            }

            // Clearing both fields means a "true" left by an earlier EditarFormacaoPrecoItem call
            // does not carry over into this new formation.
            hiddenItemOrigemNovo.StatelessValue = null;
            hiddenEditarFormacaoPreco.StatelessValue = null;

            // The same record ID is used to look up the item origin and is passed to the window as
            // its key.
            var recordID = rowSelectionModel.SelectedRecordID;

            PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor.IFormacaoPrecoItemOrigem itemOrigem = GetItemOrigem(recordID);
            OperacaoVO operacaoOrigem = GetOperacaoOrigem();
            EmpresaVO empresa = operacaoOrigem.Empresa;
            
            FormacaoPrecoTipoEnum formacaoPrecoTipo = PelnoDex.Business.Preferencias.Empresa.Cadastro.PreferenciaEmpresaEstoqueBusiness.GetFormacaoPrecoTipo(empresa);
            // Simples and SimplificadaTabelaDois share the simplified window; every other type
            // falls through to the complete window.
            if (formacaoPrecoTipo == FormacaoPrecoTipoEnum.Simples || formacaoPrecoTipo == FormacaoPrecoTipoEnum.SimplificadaTabelaDois)
            {
                // The window is filled before Show, so it opens already showing the item's values.
                ShowWindowFormacaoPrecoSimplesSimplificadaTabelaDois(empresa, GetFormacaoPrecoBase(itemOrigem), recordID);
                windowFormacaoPrecoSimplificada.Show();
            }
            else
            {
                ShowWindowFormacaoPrecoCompleta(empresa, GetFormacaoPrecoBase(itemOrigem), recordID);
                windowProduto.Show();
            }

        }

        private void MenuEditarFormacaoPrecoItem_Click(object sender, DirectEventArgs e)
        {
            try
            {
                EditarFormacaoPrecoItem(sender, e);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            } 
        }

        private void GridFormacoesPreco_RowDblClick(object sender, DirectEventArgs e)
        {
            try
            {
                EditarFormacaoPrecoItem(sender, e);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            } 
        }

        /// <summary>
        /// Edits the item selected in GridFormacoesPreco. Its own try/catch wraps every step, so
        /// the catch blocks in its two callers only see exceptions raised while showing the error
        /// notification.
        /// </summary>
        private void EditarFormacaoPrecoItem(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel rowSelectionModel = this.GridFormacoesPreco.RowSelecionModel;
                if (rowSelectionModel.SelectedIndex < 0)
        {
            ControlUtils.ShowNotification("É necessário selecionar uma linha do grid!", Icon.Exclamation);
            return;
        }

                var operacaoFormacaoPrecoItem = new PelnoDex.Domain.Entities.Operacao.Compra.OperacaoFormacaoPrecoItemVO();
                // FillEntity loads the row's item along with the listed paths. The company Id path
                // is needed because the next step reads Operacao.Empresa, and the ProdutoEmbalagem
                // paths supply the packaging, tax rule, unit and product data the windows use.
                operacaoFormacaoPrecoItem = EntityUtils.FillEntity(operacaoFormacaoPrecoItem, rowSelectionModel.SelectedRecordID, 
                    Veltatec.Data.Framework.Criteria.ExpressionList.New(
                        () => operacaoFormacaoPrecoItem,
                        () => operacaoFormacaoPrecoItem.OperacaoFormacaoPreco.Operacao.Empresa.Id,
                        () => operacaoFormacaoPrecoItem.ProdutoEmbalagem.Id,
                        () => operacaoFormacaoPrecoItem.ProdutoEmbalagem.RegraTributaria.Id,
                        () => operacaoFormacaoPrecoItem.ProdutoEmbalagem.RegraTributariaModuloCalreLia.Id,
                        () => operacaoFormacaoPrecoItem.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                        () => operacaoFormacaoPrecoItem.ProdutoEmbalagem.Produto.Id,
                        () => operacaoFormacaoPrecoItem.ProdutoEmbalagem.Descricao
                        )
                );

                EmpresaVO empresa = operacaoFormacaoPrecoItem.OperacaoFormacaoPreco.Operacao.Empresa;

                hiddenItemOrigemNovo.StatelessValue = null;
                // "true" marks this as an edit, whereas ShowFormarPreco leaves the field null.
                hiddenEditarFormacaoPreco.StatelessValue = "true";

                // Here the window key comes from the loaded item's ItemPrimaryKey rather than the
                // grid record ID. The item itself is passed where ShowFormarPreco passes a
                // FormacaoPrecoBaseVO.
                var primaryKey = operacaoFormacaoPrecoItem.ItemPrimaryKey;
                FormacaoPrecoTipoEnum formacaoPrecoTipo = PelnoDex.Business.Preferencias.Empresa.Cadastro.PreferenciaEmpresaEstoqueBusiness.GetFormacaoPrecoTipo(empresa);

                // Same type choice as ShowFormarPreco, so a company's new and edited formations
                // always open the same kind of window.
                if (formacaoPrecoTipo == FormacaoPrecoTipoEnum.Simples || formacaoPrecoTipo == FormacaoPrecoTipoEnum.SimplificadaTabelaDois)
                {
                    ShowWindowFormacaoPrecoSimplesSimplificadaTabelaDois(empresa, operacaoFormacaoPrecoItem, primaryKey);
                    windowFormacaoPrecoSimplificada.Show();
                }
                else
                {
                    ShowWindowFormacaoPrecoCompleta(empresa, operacaoFormacaoPrecoItem, primaryKey);
                    windowProduto.Show();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            } 
        }

        /// <summary>
        /// When a packaging is chosen in the "Novo" combo, the complete price data is reloaded with
        /// a null argument.
        /// </summary>
        private void CmbEmbalagens_SelectNovo(object sender, DirectEventArgs e)
        {
            ProcessarCarregamentoPrecoCompleto(null);
            // Focus moves to the new purchase-price field only after the reload, so the user can
            // type the price straight away.
            ControlUtils.Call(ExtHelper.SetFocus(txtPrecoCompraNovo));
        } 
    }
}
