/*
 * Manages price formation for supplier-invoice items on this page: it resets the "Novo" input
 * fields, saves a price-formation item, and checks that values were calculated before going on.
 * Both save methods follow the same order. Each opens its own entity manager and begins a
 * transaction. It then works out whether the item already exists, either from the caller's flag or
 * a lookup by primary key. It copies the previous sale price from a page field, saves, reloads the
 * price-formation and product grids, and commits. Any failure rolls back and rethrows. The two
 * save methods differ only in which previous-price field they read.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using Ext.Net;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorFormacaoPreco : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        #region Methods

        #region Formação de Preço

        /// <summary>
        /// Puts the new price-formation form back to its starting state, in this order: entry costs
        /// and taxes, exit taxes, margins, the value fields that match those percentages, then
        /// final, suggested, break-even and markup prices.
        /// </summary>
        private void LimparFormacaoPrecoNovo()
        {
            // The catch only rethrows, so if one control throws, the fields after it in the list
            // are left with their old values.
            try
            {
                txtPrecoCompraNovo.SetTextValue(0);
                // Package quantity and expiry date are cleared to empty instead of being set to
                // zero like the numeric fields.
                txtProdutoQtdEmbalagemNovo.Clear();
                txtProdutoDataVencimentoNovo.Clear();

                txtFreteEntradaPercentualNovo.SetTextValue(0);
                txtOutrasDespesasEntradaPercentualNovo.SetTextValue(0);
                txtDescontoEntradaPercentualNovo.SetTextValue(0);
                txtAliquotaIcmsEntradaPercentualNovo.SetTextValue(0);
                txtIcmsDesoneradoEntradaPercentualNovo.SetTextValue(0);
                txtAliquotaIcmsStCreditoEntradaPercentualNovo.SetTextValue(0);
                txtAliquotaReducaoIcmsEntradaPercentualNovo.SetTextValue(0);
                txtAliquotaIcmsStEntradaPercentualNovo.SetTextValue(0);
                txtMvaEntradaPercentualNovo.SetTextValue(0);
                txtPautaEntradaValorNovo.SetTextValue(0);
                txtAliquotaIpiEntradaPercentualNovo.SetTextValue(0);
                txtAliquotaPisEntradaPercentualNovo.SetTextValue(0);
                txtAliquotaCofinsEntradaPercentualNovo.SetTextValue(0);
                txtFreteFaturamentoEntradaValorNovo.SetTextValue(0);
                txtImpostosFaturamentoEntradaValorNovo.SetTextValue(0);
                txtOutrosFaturamentoEntradaValorNovo.SetTextValue(0);
                txtPrecoCustoNovo.SetTextValue(0);

                // Exit-side tax rates, reset to zero so no earlier calculation carries into the
                // next item.
                txtAliquotaSimplesSaidaPercentualNovo.SetTextValue(0);
                txtImpostoRendaPercentualNovo.SetTextValue(0);
                txtAliquotaCsllPercentualNovo.SetTextValue(0);
                txtAliquotaCppPercentualNovo.SetTextValue(0);
                txtAliquotaIcmsSaidaPercentualNovo.SetTextValue(0);
                txtAliquotaReducaoIcmsSaidaPercentualNovo.SetTextValue(0);
                txtAliquotaIcmsStSaidaPercentualNovo.SetTextValue(0);
                txtMvaSaidaPercentualNovo.SetTextValue(0);
                txtPautaSaidaValorNovo.SetTextValue(0);
                txtAliquotaIpiSaidaPercentualNovo.SetTextValue(0);
                txtAliquotaPisSaidaPercentualNovo.SetTextValue(0);
                txtAliquotaCofinsSaidaPercentualNovo.SetTextValue(0);

                // Margin percentages: operational cost, commission, profit and wholesale profit.
                txtCustoFuncionalPercentualNovo.SetTextValue(0);
                txtComissaoPercentualNovo.SetTextValue(0);
                txtLucroPercentualNovo.SetTextValue(0);
                txtLucroAtacadoPercentualNovo.SetTextValue(0);

                // Monetary counterparts of the entry percentages above, zeroed so they cannot
                // disagree with the reset rates.
                txtFreteEntradaValorNovo.SetTextValue(0);
                txtOutrasDespesasEntradaValorNovo.SetTextValue(0);
                txtDescontoEntradaValorNovo.SetTextValue(0);
                txtAliquotaIcmsEntradaValorNovo.SetTextValue(0);
                txtIcmsDesoneradoEntradaValorNovo.SetTextValue(0);
                txtAliquotaIcmsStCreditoEntradaValorNovo.SetTextValue(0);
                txtAliquotaReducaoIcmsEntradaValorNovo.SetTextValue(0);
                txtAliquotaReducaoIcmsStEntradaValorNovo.SetTextValue(0);
                txtAliquotaIcmsStEntradaValorNovo.SetTextValue(0);
                txtMvaEntradaValorNovo.SetTextValue(0);
                txtPautaEntradaValorNovo.SetTextValue(0);
                txtAliquotaIpiEntradaValorNovo.SetTextValue(0);
                txtAliquotaPisEntradaValorNovo.SetTextValue(0);
                txtAliquotaCofinsEntradaValorNovo.SetTextValue(0);
                txtPrecoCustoNovo.SetTextValue(0);

                txtAliquotaSimplesSaidaValorNovo.SetTextValue(0);
                txtImpostoRendaValorNovo.SetTextValue(0);
                txtAliquotaCsllValorNovo.SetTextValue(0);
                txtAliquotaCppValorNovo.SetTextValue(0);
                txtAliquotaIcmsSaidaValorNovo.SetTextValue(0);
                txtAliquotaReducaoIcmsSaidaValorNovo.SetTextValue(0);
                txtAliquotaReducaoIcmsStSaidaValorNovo.SetTextValue(0);
                txtAliquotaIcmsStSaidaValorNovo.SetTextValue(0);
                txtMvaSaidaValorNovo.SetTextValue(0);
                txtPautaSaidaValorNovo.SetTextValue(0);
                txtAliquotaIpiSaidaValorNovo.SetTextValue(0);
                txtAliquotaPisSaidaValorNovo.SetTextValue(0);
                txtAliquotaCofinsSaidaValorNovo.SetTextValue(0);

                txtCustoFuncionalValorNovo.SetTextValue(0);
                txtComissaoValorNovo.SetTextValue(0);
                txtLucroValorNovo.SetTextValue(0);
                txtLucroAtacadoValorNovo.SetTextValue(0);

                // Final sale price, wholesale minimum quantity and wholesale price.
                txtPrecoVendaNovo.SetTextValue(0);
                txtQtdeMinimaPrecoAtacadoNovo.SetTextValue(0);
                txtPrecoAtacadoNovo.SetTextValue(0);

                txtPrecoVendaSugeridoNovo.SetTextValue(0);
                txtPrecoAtacadoSugeridoNovo.SetTextValue(0);

                txtPrecoEquilibrioNovo.SetTextValue(0);
                txtPrecoEquilibrioFiscalNovo.SetTextValue(0);

                txtMarkUpNovo.SetTextValue(0);
                txtMarkUpPrecoCompraNovo.SetTextValue(0);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Saves one price-formation item in its own transaction and takes the previous sale price
        /// from txtPrecoVendaAnterior. A caller that already knows the item exists passes true to
        /// skip the lookup.
        /// </summary>
        private void SaveNotaFiscalFornecedorFormacaoPreco(NotaFiscalFornecedorFormacaoPrecoItemVO formacaoPrecoItem, bool isFormacaoPrecoItemExists = false)
        {
            try
            {
                using (IEntityManager manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();

                        // A true flag is trusted without checking. A false flag triggers a lookup
                        // through the same manager, so the check runs inside the open transaction.
                        if (!isFormacaoPrecoItemExists)
                            isFormacaoPrecoItemExists = GetNotaFiscalFormacaoPrecoItem(manager, formacaoPrecoItem.PrimaryKey) != null;

                        // Only items found to exist get MakeLoaded before Save. A new item reaches
                        // Save without that call.
                        if (isFormacaoPrecoItemExists)
                            formacaoPrecoItem.MakeLoaded();

                        // The previous sale price is set on the item just before saving, so the
                        // value in the page field at save time is what gets stored.
                        formacaoPrecoItem.PrecoVendaAnterior = txtPrecoVendaAnterior.GetDecimalValue();
                        manager.Save(formacaoPrecoItem);

                        // The grids are reloaded before the commit. If a reload throws, the catch
                        // rolls back the save as well.
                        gridFormacoesPreco.Reload();
                        gridProdutos.Reload();

                        manager.CommitTransaction();
                    }
                    catch
                    {
                        // Rolls back, then rethrows so the caller still sees the error. The using
                        // block disposes the manager on both paths.
                        manager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same transaction flow as SaveNotaFiscalFornecedorFormacaoPreco. The only difference is
        /// that the previous sale price comes from txtPrecoVendaSimplificadaAnterior.
        /// </summary>
        private void SaveNotaFiscalFornecedorFormacaoPrecoSimplificada(NotaFiscalFornecedorFormacaoPrecoItemVO formacaoPrecoItem, bool isFormacaoPrecoItemExists = false)
        {
            try
            {
                using (IEntityManager manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();

                        if (!isFormacaoPrecoItemExists)
                            isFormacaoPrecoItemExists = GetNotaFiscalFormacaoPrecoItem(manager, formacaoPrecoItem.PrimaryKey) != null;

                        if (isFormacaoPrecoItemExists)
                            formacaoPrecoItem.MakeLoaded();

                        // Reads the simplified form's previous-price field instead of
                        // txtPrecoVendaAnterior.
                        formacaoPrecoItem.PrecoVendaAnterior = txtPrecoVendaSimplificadaAnterior.GetDecimalValue();
                        manager.Save(formacaoPrecoItem);

                        gridFormacoesPreco.Reload();
                        gridProdutos.Reload();

                        manager.CommitTransaction();
                    }
                    catch
                    {
                        manager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only when hiddenIsValoresCalculadosNovo shows that values were calculated.
        /// Otherwise it shows a notification and returns false.
        /// </summary>
        private bool ValidateFormacaoPrecoNovo()
        {
            try
            {
                // The hidden value is converted first to an integer and then to a boolean. A false
                // result means the values were not marked as calculated.
                if (!ConvertibleUtils.ToBoolean(ConvertibleUtils.ToInteger(hiddenIsValoresCalculadosNovo.StatelessValue)))
                {
                    ControlUtils.ShowNotificationError("É necessário calcular os valores!");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
                return false;
            }
        }

        #endregion  

        #endregion
    }
}
