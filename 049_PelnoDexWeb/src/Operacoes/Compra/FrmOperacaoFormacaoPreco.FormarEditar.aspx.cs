/*
 * Opens price-formation windows for the purchase screen and builds the per-unit cost and tax base
 * they start from. A menu click or a row double-click on either grid reaches ShowFormarPreco
 * (purchase items) or EditarFormacaoPrecoItem (saved price-formation items). Each loads the
 * selected record with its packaging and product paths, sets the two hidden fields that mark the
 * window as new or edit, and reads the logged company's price-formation type. That type chooses
 * between the simplified window and the complete one. Errors are reported to the user as
 * notifications instead of propagating.
 */
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Utils;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls.Grids;

namespace PelnoDex.Web.Operacoes.Compra
{
    public partial class FrmOperacaoFormacaoPreco : WPGenerica
    {
        #region Private methods        
        /// <summary>
        /// Loads one OperacaoFormacaoPrecoItemVO by primary key through em. The new instance is
        /// both the template for the key criteria and the result shape. With no expressions, only
        /// the entity's own fields are requested; otherwise the caller's list decides which related
        /// paths come back.
        /// </summary>
        public OperacaoFormacaoPrecoItemVO GetCompraNaoFiscalFormacaoPrecoItem(IEntityManager em, string primaryKey, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            OperacaoFormacaoPrecoItemVO compraNaoFiscalFormacaoPrecoItem = new OperacaoFormacaoPrecoItemVO();

            if (expressions == null)
                return EntityUtils.GetEntityByCriteria(em, compraNaoFiscalFormacaoPrecoItem,
                    ExpressionList.New(() => compraNaoFiscalFormacaoPrecoItem),
                    DetachedCriteria.NewFromKeys(compraNaoFiscalFormacaoPrecoItem, primaryKey));
            else
                return EntityUtils.GetEntityByCriteria(em, compraNaoFiscalFormacaoPrecoItem,
                    expressions, DetachedCriteria.NewFromKeys(compraNaoFiscalFormacaoPrecoItem, primaryKey));
        }
        #endregion

        #region Control Events
        /// <summary>
        /// Locks the supplier field and explicitly sets the confirm button to enabled.
        /// </summary>
        private void DisablePrimaryControls()
        {
            txtFornecedor.Disabled = true;

            btnConfirmar.Disabled = false;
        }

        /// <summary>
        /// Inverted flag: passing true enables the products panel, false disables it.
        /// </summary>
        public void EnablePanels(bool value)
        {
            pnlProdutos.Disabled = !value;
        }

        /// <summary>
        /// Turns a purchase item into the starting base for price formation. Entry rates are copied
        /// from the item and exit rates from the packaging's tax rule. Income tax, CSLL, CPP,
        /// functional cost, commission and both profit percentages start at zero. Money amounts
        /// become per-unit values by dividing the item's totals by Quantidade.
        /// </summary>
        public FormacaoPrecoBaseVO GetFormacaoPrecoBase(CompraNaoFiscalItemVO compraNaoFiscalItem)
        {
            // Precondition: the packaging must have a tax rule, since every exit rate comes from
            // it. Otherwise the EAN is named in the exception, which the calling handlers show as
            // a notification.
            if (compraNaoFiscalItem.ProdutoEmbalagem.RegraTributaria == null)
                throw new Exception(string.Format("Embalagem {0} sem regra tributária.", compraNaoFiscalItem.ProdutoEmbalagem.Ean));

            // Each per-unit value is the item total divided by Quantidade, rounded to 2 decimals.
            // For example, FreteValor 10 and Quantidade 3 give 3.33. The matching percentage comes
            // from GetPercentualValue on ValorUnitarioBruto and that same rounded value, so value
            // and percentage agree. The ICMS entry percentage is copied from the item instead, and
            // ICMS ST, pauta, IPI, PIS and COFINS get only per-unit values here.
            FormacaoPrecoBaseVO formacaoPrecoBase = new FormacaoPrecoBaseVO()
            {
                ProdutoEmbalagem = compraNaoFiscalItem.ProdutoEmbalagem,

                PrecoCompra = compraNaoFiscalItem.ValorUnitarioBruto,

                AliquotaReducaoIcmsEntradaPercentual = compraNaoFiscalItem.ReducaoIcmsPercentual,
                AliquotaIcmsEntradaPercentual = compraNaoFiscalItem.IcmsPercentual,
                AliquotaIcmsStCreditoEntradaPercentual = compraNaoFiscalItem.IcmsStCreditoPercentual,
                AliquotaReducaoIcmsStEntradaPercentual = compraNaoFiscalItem.ReducaoIcmsStPercentual,
                AliquotaIcmsStEntradaPercentual = compraNaoFiscalItem.IcmsStPercentual,
                MvaEntradaPercentual = compraNaoFiscalItem.MvaPercentual,
                AliquotaIpiEntradaPercentual = compraNaoFiscalItem.IpiPercentual,
                AliquotaPisEntradaPercentual = compraNaoFiscalItem.PisPercentual,
                AliquotaCofinsEntradaPercentual = compraNaoFiscalItem.CofinsPercentual,

                ImpostoRendaSaidaPercentual = 0,
                AliquotaCsllSaidaPercentual = 0,
                AliquotaCppSaidaPercentual = 0,
                AliquotaIcmsSaidaPercentual = compraNaoFiscalItem.ProdutoEmbalagem.RegraTributaria.AliquotaIcmsSaida,
                AliquotaReducaoIcmsSaidaPercentual = compraNaoFiscalItem.ProdutoEmbalagem.RegraTributaria.AliquotaReducaoIcmsSaida,
                AliquotaIcmsStSaidaPercentual = compraNaoFiscalItem.ProdutoEmbalagem.RegraTributaria.AliquotaIcmsStSaida,
                MvaSaidaPercentual = compraNaoFiscalItem.ProdutoEmbalagem.RegraTributaria.MvaSaida,
                AliquotaIpiSaidaPercentual = compraNaoFiscalItem.ProdutoEmbalagem.RegraTributaria.AliquotaIpiSaida,
                AliquotaPisSaidaPercentual = compraNaoFiscalItem.ProdutoEmbalagem.RegraTributaria.AliquotaPisSaida,
                AliquotaCofinsSaidaPercentual = compraNaoFiscalItem.ProdutoEmbalagem.RegraTributaria.AliquotaCofinsSaida,
                CustoFuncionalPercentual = 0,
                ComissaoSaidaPercentual = 0,
                LucroPercentual = 0,
                LucroAtacadoPercentual = 0,

                FreteValorEntradaValor = MathUtils.RoundD(compraNaoFiscalItem.FreteValor / compraNaoFiscalItem.Quantidade, 2),
                FreteValorEntradaPercentual = FinancialsUtils.GetPercentualValue(compraNaoFiscalItem.ValorUnitarioBruto, MathUtils.RoundD(compraNaoFiscalItem.FreteValor / compraNaoFiscalItem.Quantidade, 2)),

                OutrasDespesasEntradaValor = MathUtils.RoundD(compraNaoFiscalItem.OutrasDespesasValor / compraNaoFiscalItem.Quantidade, 2),
                OutrasDespesasEntradaPercentual = FinancialsUtils.GetPercentualValue(compraNaoFiscalItem.ValorUnitarioBruto, MathUtils.RoundD(compraNaoFiscalItem.OutrasDespesasValor / compraNaoFiscalItem.Quantidade, 2)),

                DescontoValorEntradaValor = MathUtils.RoundD(compraNaoFiscalItem.DescontoValor / compraNaoFiscalItem.Quantidade, 2),
                DescontoValorEntradaPercentual = FinancialsUtils.GetPercentualValue(compraNaoFiscalItem.ValorUnitarioBruto, MathUtils.RoundD(compraNaoFiscalItem.DescontoValor / compraNaoFiscalItem.Quantidade, 2)),

                AliquotaIcmsEntradaValor = MathUtils.RoundD(compraNaoFiscalItem.IcmsValor / compraNaoFiscalItem.Quantidade, 2),

                IcmsDesoneradoEntradaValor = MathUtils.RoundD(compraNaoFiscalItem.IcmsDesoneradoValor / compraNaoFiscalItem.Quantidade, 2),
                IcmsDesoneradoEntradaPercentual = FinancialsUtils.GetPercentualValue(compraNaoFiscalItem.ValorUnitarioBruto, MathUtils.RoundD(compraNaoFiscalItem.IcmsDesoneradoValor / compraNaoFiscalItem.Quantidade, 2)),

                AliquotaIcmsStCreditoEntradaValor = MathUtils.RoundD(compraNaoFiscalItem.IcmsStCreditoValor / compraNaoFiscalItem.Quantidade, 2),
                AliquotaIcmsStEntradaValor = MathUtils.RoundD(compraNaoFiscalItem.IcmsStValor / compraNaoFiscalItem.Quantidade, 2),

                PautaEntradaValor = MathUtils.RoundD(compraNaoFiscalItem.PautaValor / compraNaoFiscalItem.Quantidade, 2),

                AliquotaIpiEntradaValor = MathUtils.RoundD(compraNaoFiscalItem.IpiValor / compraNaoFiscalItem.Quantidade, 2),
                AliquotaPisEntradaValor = MathUtils.RoundD(compraNaoFiscalItem.PisValor / compraNaoFiscalItem.Quantidade, 2),
                AliquotaCofinsEntradaValor = MathUtils.RoundD(compraNaoFiscalItem.CofinsValor / compraNaoFiscalItem.Quantidade, 2)
            };

            return formacaoPrecoBase;
        }

        #region Form events
        /// <summary>
        /// The menu entry and the products-grid double-click both route to ShowFormarPreco. Any
        /// exception it rethrows, including a missing tax rule, ends here as a notification.
        /// </summary>
        public void menuFormarPreco_Click(object sender, DirectEventArgs e)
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

        private void gridProdutos_RowDblClick(object sender, DirectEventArgs e)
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
        /// Starts a new price formation from the purchase item selected in the products grid. Its
        /// catch only rethrows, so error display is left to the two event handlers above.
        /// </summary>
        public void ShowFormarPreco(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel selectionModel = gridProdutos.RowSelecionModel;

                // With no selected row, only a message is shown and no window opens.
                if (selectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                CompraNaoFiscalItemVO compraNaoFiscalItem = new CompraNaoFiscalItemVO();

                // Reloads the selected purchase item by its record ID with the packaging, unit,
                // product and tax-rule paths. The tax rule is what GetFormacaoPrecoBase checks
                // before reading exit rates.
                compraNaoFiscalItem = EntityUtils.FillEntity(compraNaoFiscalItem, 
                    selectionModel.SelectedRecordID,
                    ExpressionList.New(
                    () => compraNaoFiscalItem,
                    () => compraNaoFiscalItem.ProdutoEmbalagem.Id,
                    () => compraNaoFiscalItem.ProdutoEmbalagem.Descricao,
                    () => compraNaoFiscalItem.ProdutoEmbalagem.Ean,
                    () => compraNaoFiscalItem.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                    () => compraNaoFiscalItem.ProdutoEmbalagem.Produto.Id,
                    () => compraNaoFiscalItem.ProdutoEmbalagem.Produto.Descricao,
                    () => compraNaoFiscalItem.ProdutoEmbalagem.RegraTributaria.Id));

                
                // Clearing both hidden values marks the window as a new formation.
                // EditarFormacaoPrecoItem sets the edit flag to "true" instead, so these must be
                // set before the window opens.
                hiddenOperacaoItemNovo.StatelessValue = null;
                hiddenEditarFormacaoPreco.StatelessValue = null;

                EmpresaVW empresa = PageUtils.GetEmpresaVWLogada(Page);

                // The company preference decides the window. SIMPLIFICADA and
                // SIMPLIFICADA_TABELA_2 share the simplified window, and any other type gets the
                // complete one.
                FormacaoPrecoTipoEnum formacaoPrecoTipoEnum = PelnoDex.Business.Preferencias.Empresa.Cadastro.PreferenciaEmpresaEstoqueBusiness.GetFormacaoPrecoTipo((EmpresaVO)empresa);

                if (formacaoPrecoTipoEnum == FormacaoPrecoTipoEnum.SIMPLIFICADA || formacaoPrecoTipoEnum == FormacaoPrecoTipoEnum.SIMPLIFICADA_TABELA_2)
                {
                    // The window is filled with the computed base and the purchase item's own key
                    // before it is shown.
                    ShowWindowFormacaoPrecoSimplesSimplificadaTabelaDois(GetFormacaoPrecoBase(compraNaoFiscalItem), compraNaoFiscalItem.PrimaryKey);
                    windowFormacaoPrecoSimplificada.Show();
                }
                else
                {
                    // The complete flow receives the same base and key but is displayed in
                    // windowProduto.
                    ShowWindowFormacaoPrecoCompleta(GetFormacaoPrecoBase(compraNaoFiscalItem), compraNaoFiscalItem.PrimaryKey);
                    windowProduto.Show();                                        
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The menu entry and the formations-grid double-click both lead to
        /// EditarFormacaoPrecoItem. That method already catches its own errors, so these outer
        /// catches are a second layer.
        /// </summary>
        public void menuEditarFormacaoPrecoItem_Click(object sender, DirectEventArgs e)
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

        public void gridFormacoesPreco_RowDblClick(object sender, DirectEventArgs e)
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
        /// Reopens a saved price-formation item from gridFormacoesPreco for editing. Unlike
        /// ShowFormarPreco, it passes the loaded item straight to the window builders without
        /// GetFormacaoPrecoBase. So the saved rates and values are shown as stored, not recomputed
        /// from a purchase item, and this path never checks for a missing tax rule.
        /// </summary>
        public void EditarFormacaoPrecoItem(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel selectionModel = gridFormacoesPreco.RowSelecionModel;

                if (selectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                OperacaoFormacaoPrecoItemVO compraNaoFiscalFormacaoPrecoItem = new OperacaoFormacaoPrecoItemVO();

                // Loads the same packaging, unit, product and tax-rule paths as the new-formation
                // path, so both window builders get the same related data.
                compraNaoFiscalFormacaoPrecoItem = EntityUtils.FillEntity(compraNaoFiscalFormacaoPrecoItem, selectionModel.SelectedRecordID,
                    ExpressionList.New(
                    () => compraNaoFiscalFormacaoPrecoItem,                    
                    () => compraNaoFiscalFormacaoPrecoItem.ProdutoEmbalagem.Id,
                    () => compraNaoFiscalFormacaoPrecoItem.ProdutoEmbalagem.Descricao,
                    () => compraNaoFiscalFormacaoPrecoItem.ProdutoEmbalagem.Ean,
                    () => compraNaoFiscalFormacaoPrecoItem.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                    () => compraNaoFiscalFormacaoPrecoItem.ProdutoEmbalagem.Produto.Id,
                    () => compraNaoFiscalFormacaoPrecoItem.ProdutoEmbalagem.Produto.Descricao,
                    () => compraNaoFiscalFormacaoPrecoItem.ProdutoEmbalagem.RegraTributaria.Id));

                hiddenOperacaoItemNovo.StatelessValue = null;
                // The string "true" flags edit mode, while the item-new marker stays cleared.
                hiddenEditarFormacaoPreco.StatelessValue = "true";

                EmpresaVW empresa = PageUtils.GetEmpresaVWLogada(Page);

                FormacaoPrecoTipoEnum formacaoPrecoTipoEnum = PelnoDex.Business.Preferencias.Empresa.Cadastro.PreferenciaEmpresaEstoqueBusiness.GetFormacaoPrecoTipo((EmpresaVO)empresa);

                if (formacaoPrecoTipoEnum == FormacaoPrecoTipoEnum.SIMPLIFICADA || formacaoPrecoTipoEnum == FormacaoPrecoTipoEnum.SIMPLIFICADA_TABELA_2)
                {                    
                    // This path keys the window by ItemPrimaryKey, not by the formation item's
                    // PrimaryKey.
                    ShowWindowFormacaoPrecoSimplesSimplificadaTabelaDois(compraNaoFiscalFormacaoPrecoItem, compraNaoFiscalFormacaoPrecoItem.ItemPrimaryKey);
                    windowFormacaoPrecoSimplificada.Show();
                }
                else
                {
                    ShowWindowFormacaoPrecoCompleta(compraNaoFiscalFormacaoPrecoItem, compraNaoFiscalFormacaoPrecoItem.ItemPrimaryKey);
                    windowProduto.Show();
                }
            }
            catch (Exception ex)
            {
                // This method shows its own errors, so a failure here never reaches the outer
                // handlers' catch blocks.
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }            

        /// <summary>
        /// When a packaging is picked in the new-item combo, the complete price calculation is
        /// reprocessed with a null argument. Focus then moves to the new purchase-price field, so
        /// that field is ready once the recalculation has run.
        /// </summary>
        private void cmbEmbalagens_SelectNovo(object sender, DirectEventArgs e)
        {
            ProcessarCarregamentoPrecoCompleto(null);
            ControlUtils.Call(ExtHelper.SetFocus(txtPrecoCompraNovo));
        } 
        #endregion
        #endregion
    }
}
