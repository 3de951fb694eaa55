/*
 * Server-side events for a price-formation screen of supplier invoice items: deleting a selected
 * price-formation row, wiring focus-loss (blur) handlers onto the "new value" fields, and
 * recalculating. Three percentage fields turn their percentage into a monetary amount based on the
 * new purchase price, while the other registered fields all run one shared full recalculation
 * through CalcularValoresNovo(false). The "keep current price" button copies the previous retail
 * and wholesale prices into the suggested fields, recalculates, then hands over to the confirm
 * handler. The blur handlers only fire once AddBlurEvents has registered them on the controls.
 * Most handlers catch exceptions and show the message as an error notification instead of letting
 * them propagate.
 */
#region

using System;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;

#endregion

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorFormacaoPreco : WPGenerica
    {
        #region Eventos

        #region Event Handlers

        private void menuExcluirFormacaoPreco_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The delete only goes ahead when the client sends the extra parameter
                // "Confirmacao" with exactly the string "true"; any other value returns silently,
                // without a message and without touching the grids.
                if (e.ExtraParams["Confirmacao"] != "true")
                {
                    return;
                }
                var selecionado = gridFormacoesPreco.RowSelecionModel;
                // A SelectedIndex below zero means no grid row is selected, so the user gets a
                // message box and nothing is deleted.
                if (selecionado.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }
                //Preenche a formação de preço que será excluída
                NotaFiscalFornecedorFormacaoPrecoItemVO notaFiscalFornecedorFormacaoPrecoItem = new NotaFiscalFornecedorFormacaoPrecoItemVO();
                // FillEntity builds the entity from the selected row's record ID and also receives
                // the expression for ProdutoEmbalagem.Id; its return value replaces the empty
                // instance created just above, and that returned object is what gets deleted.
                notaFiscalFornecedorFormacaoPrecoItem = EntityUtils.FillEntity(notaFiscalFornecedorFormacaoPrecoItem, selecionado.SelectedRecordID, ExpressionList.New(() => notaFiscalFornecedorFormacaoPrecoItem.ProdutoEmbalagem.Id));
                EntityUtils.DeleteSingleOperation(notaFiscalFornecedorFormacaoPrecoItem);

                // Both grids reload only after a successful delete; if filling or deleting throws,
                // the catch shows the exception message and neither grid is refreshed.
                gridFormacoesPreco.Reload();
                gridProdutos.Reload();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        #endregion

        #region Métodos

        private void AddBlurEvents()
        {
            try
            {
                // The three percentage fields get their own handlers, which write the matching
                // monetary value field instead of running the full recalculation.
                txtFreteEntradaPercentualNovo.AddBlur(txtFreteEntradaPercentualNovo_Blur);
                txtOutrasDespesasEntradaPercentualNovo.AddBlur(txtOutrasDespesasEntradaPercentualNovo_Blur);
                txtDescontoEntradaPercentualNovo.AddBlur(txtDescontoEntradaPercentualNovo_Blur);

                // Each field from here on shares the same generic handler, so leaving any of them
                // reruns the whole calculation no matter which value changed.
                txtPrecoCompraNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtFreteEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtOutrasDespesasEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtDescontoEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtAliquotaIcmsEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtIcmsDesoneradoEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtAliquotaReducaoIcmsEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtAliquotaReducaoIcmsStEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtAliquotaIcmsStEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtMvaEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtPautaEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtAliquotaIpiEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtAliquotaPisEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtAliquotaCofinsEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtFreteFaturamentoEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtImpostosFaturamentoEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtOutrosFaturamentoEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);

                txtPrecoCustoNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtAliquotaSimplesSaidaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtImpostoRendaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtAliquotaCsllValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtAliquotaCppValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtAliquotaIcmsSaidaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtAliquotaReducaoIcmsSaidaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtAliquotaIpiSaidaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtAliquotaPisSaidaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtAliquotaCofinsSaidaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtPrecoCustoNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtCustoFuncionalValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtCustoFuncionalPercentualNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtComissaoValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtComissaoPercentualNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtLucroValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtLucroPercentualNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtLucroAtacadoValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtLucroAtacadoPercentualNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtPrecoEquilibrioFiscalNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtPrecoEquilibrioNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtMarkUpNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtPrecoVendaSugeridoNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
                txtPrecoAtacadoSugeridoNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The new purchase price is the base that all three percentage handlers multiply, so each
        /// of them reads it from the field at the moment the blur fires.
        /// </summary>
        private decimal GetPrecoCompraNovo()
        {
            return txtPrecoCompraNovo.GetDecimalValue();
        }

        #endregion

        private void txtFreteEntradaPercentualNovo_Blur(object sender, DirectEventArgs e)
        {
            decimal freteEntradaPercentualNovo = txtFreteEntradaPercentualNovo.GetDecimalValue();
            decimal precoCompraNovo = GetPrecoCompraNovo();
            // The percentage is divided by 100 before it is applied: a purchase price of 200 with
            // 5 percent freight writes 200 × 0.05 = 10 into the freight value field; an empty or
            // zero price gives 0.
            txtFreteEntradaValorNovo.SetTextValue(precoCompraNovo * (freteEntradaPercentualNovo / 100), false);
        }

        private void txtOutrasDespesasEntradaPercentualNovo_Blur(object sender, DirectEventArgs e)
        {
            decimal outrasDespesasEntradaPercentualNovo = txtOutrasDespesasEntradaPercentualNovo.GetDecimalValue();
            decimal precoCompraNovo = GetPrecoCompraNovo();
            // Same conversion for other expenses: a price of 80 with 2.5 percent gives 80 × 0.025
            // = 2 in the value field.
            txtOutrasDespesasEntradaValorNovo.SetTextValue(precoCompraNovo * (outrasDespesasEntradaPercentualNovo / 100), false);
        }

        private void txtDescontoEntradaPercentualNovo_Blur(object sender, DirectEventArgs e)
        {
            decimal descontoEntradaPercentualNovo = txtDescontoEntradaPercentualNovo.GetDecimalValue();
            decimal precoCompraNovo = GetPrecoCompraNovo();
            // Same conversion for the discount: a price of 150 with 10 percent gives 15 in the
            // discount value field.
            txtDescontoEntradaValorNovo.SetTextValue(precoCompraNovo * (descontoEntradaPercentualNovo / 100), false);
        }

        private void btnManterPrecoAtual_Click(object sender, DirectEventArgs e)
        {
            try
            {
                decimal precoVendaAtual = txtPrecoVendaAnterior.GetDecimalValue();
                // A previous price of zero or less is not copied, so the suggested field keeps
                // whatever it held; for example, a previous retail price of 12.90 replaces the
                // suggestion, while 0 leaves it alone.
                if (precoVendaAtual > 0)
                {
                    txtPrecoVendaSugeridoNovo.SetTextValue(precoVendaAtual, false);
                }

                // The wholesale price is checked on its own, so either price can be copied while
                // the other keeps its suggestion.
                decimal precoAtacadoAtual = txtPrecoAtacadoAnterior.GetDecimalValue();
                if (precoAtacadoAtual > 0)
                {
                    txtPrecoAtacadoSugeridoNovo.SetTextValue(precoAtacadoAtual, false);
                }

                // The recalculation runs before the confirm handler so that the values being
                // confirmed are derived from the copied prices; the same sender and event
                // arguments are passed on to the confirm handler.
                CalcularValoresNovo(false);
                btnConfirmarFormacaoPreco_Click(sender, e);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        private void btnCalcularValoresNovo_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The button runs the same recalculation as the blur events, and any error is
                // shown as a notification.
                CalcularValoresNovo(false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        private void CalcularValoresNovo_GenericBlurEvent(object sender, DirectEventArgs e)
        {
            try
            {
                // The sender is not used; every registered field triggers the identical
                // recalculation, and any error is reported as a notification so a failed
                // calculation does not break the blur request.
                CalcularValoresNovo(false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }
        #endregion
    }
}
