/*
 * Recomputes a product line's amounts on the invoice form each time one of its fields loses focus,
 * then reruns the tax calculation. InitializeProdutoControlBlurEvents registers a server handler
 * for each field, and passes each one the same script fragment built from chkNaoRealizarCalculos.
 * Quantity, price, discount and net-total handlers keep three values consistent: net total = price
 * × quantity − discount value. Freight, other-expenses and insurance handlers derive their value
 * fields from the net total. Every handler ends by calling CalcularImpostos, so the net total and
 * the value fields must be written before it reads them. Errors inside a handler are shown in a
 * message box.
 */
using System;
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Validation;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Propria
{
    public partial class FrmNotaFiscalPropriaOperacao
    {
        private void InitializeProdutoControlBlurEvents()
        {
            // Script fragment given to every AddBlur call below; on the client it returns false
            // when chkNaoRealizarCalculos is checked. The doubled braces are string.Format escapes
            // for literal { and }.
            string junction = string.Format("if ({0}.checked) {{ return false; }}", chkNaoRealizarCalculos.ClientID);

            txtProdutoDescontoPercentual.AddBlur(txtProdutoDescontoPercentual_Blur, junction);
            txtProdutoDescontoValor.AddBlur(txtProdutoDescontoValor_Blur, junction);
            txtProdutoFretePercentual.AddBlur(txtProdutoFretePercentualPercentual_Blur, junction);
            txtProdutoOutrasDespesasPercentual.AddBlur(txtProdutoOutrasDespesasPercentualPercentual_Blur, junction);
            txtProdutoSeguroPercentual.AddBlur(TxtProdutoSeguroPercentual_Blur, junction);
            txtProdutoQuantidade.AddBlur(txtProdutoQuantidade_Blur, junction);
            txtProdutoPreco.AddBlur(txtProdutoPreco_Blur, junction);
            txtProdutoPrecoTotalLiquido.AddBlur(txtProdutoPrecoTotalLiquido_Blur, junction);

            txtProdutoIcmsPercentual.AddBlur(txtProdutoIcmsPercentual_Blur, junction);
            txtProdutoReducaoIcmsPercentual.AddBlur(txtProdutoReducaoIcmsPercentual_Blur, junction);
            txtProdutoBaseCalculoIcms.AddBlur(txtProdutoBaseCalculoIcms_Blur, junction);
            txtProdutoFcpPercentual.AddBlur(TxtProdutoFcpPercentual_Blur, junction);
            txtProdutoFcpValor.AddBlur(TxtProdutoFcpValor_Blur, junction);
            
            txtProdutoIcmsCreditoPercentual.AddBlur(txtProdutoIcmsCreditoPercentual_Blur, junction);
            txtProdutoBaseCalculoIcmsCredito.AddBlur(txtProdutoBaseCalculoIcmsCredito_Blur, junction);

            txtProdutoMvaPercentual.AddBlur(txtProdutoMvaPercentual_Blur, junction);
            txtProdutoPautaValor.AddBlur(txtProdutoPautaValor_Blur, junction);
            txtProdutoIcmsStPercentual.AddBlur(txtProdutoIcmsStPercentual_Blur, junction);
            txtProdutoReducaoIcmsStPercentual.AddBlur(txtProdutoReducaoIcmsStPercentual_Blur, junction);
            txtProdutoIcmsStCreditoPercentual.AddBlur(txtProdutoIcmsCreditoStPercentual_Blur, junction);
            txtProdutoBaseCalculoIcmsSt.AddBlur(txtProdutoBaseCalculoIcmsSt_Blur, junction);
            txtProdutoFcpStPercentual.AddBlur(TxtProdutoFcpStPercentual_Blur, junction);
            txtProdutoFcpStValor.AddBlur(TxtProdutoFcpStValor_Blur, junction);

            txtProdutoIpiPercentual.AddBlur(txtProdutoIpiPercentual_Blur, junction);
            txtProdutoBaseCalculoIpi.AddBlur(txtProdutoBaseCalculoIpi_Blur, junction);

            txtProdutoPisPercentual.AddBlur(txtProdutoPisPercentual_Blur, junction);
            txtProdutoBaseCalculoPis.AddBlur(txtProdutoBaseCalculoPis_Blur, junction);
            txtProdutoCofinsPercentual.AddBlur(txtProdutoCofinsPercentual_Blur, junction);
            txtProdutoBaseCalculoCofins.AddBlur(txtProdutoBaseCalculoCofins_Blur, junction);
        }

        /// <summary>
        /// Net line total: gross minus the discount value field, with no rounding here. E.g. price
        /// 12.50 × quantity 4 = 50.00, less discount 5.00, gives 45.00.
        /// </summary>
        private decimal GetPrecoLiquido()
        {
            return this.GetPrecoBruto() - txtProdutoDescontoValor.GetDecimalValue();
        }
        /// <summary>
        /// Gross line total: unit price times quantity, unrounded, so 3.333 × 3 gives 9.999.
        /// </summary>
        private decimal GetPrecoBruto()
        {
            return txtProdutoPreco.GetDecimalValue() * txtProdutoQuantidade.GetDecimalValue();
        }

        /// <summary>
        /// The net total is refreshed before CalcularImpostos because the calculation takes
        /// txtProdutoPrecoTotalLiquido as its starting price. The other way round, taxes would be
        /// computed on the old total.
        /// </summary>
        private void txtProdutoQuantidade_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                txtProdutoPrecoTotalLiquido.SetTextValue(this.GetPrecoLiquido());
                CalcularImpostos();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        private void txtProdutoPreco_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                txtProdutoPrecoTotalLiquido.SetTextValue(this.GetPrecoLiquido());
                CalcularImpostos();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Works backwards from a typed net total to the discount value. With gross 100.00, a net
        /// of 90.00 gives discount 10.00, and a net of 100.00 gives discount 0. A net of 110.00 is
        /// rejected, because it would need a negative discount.
        /// </summary>
        private void txtProdutoPrecoTotalLiquido_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // The gross is passed through Round(2) before it is compared and subtracted, so
                // the check uses the rounded gross rather than the raw product of price and
                // quantity.
                decimal precoBruto = this.GetPrecoBruto().Round(2);
                decimal precoLiquido = txtProdutoPrecoTotalLiquido.GetDecimalValue();

                if (precoLiquido <= precoBruto)
                {
                    txtProdutoDescontoValor.SetTextValue(precoBruto - precoLiquido);
                }
                else
                {
                    ValidationNotification notification = new ValidationNotification();
                    notification.Message = "O valor total liquido não pode ser maior que o valor bruto.";
                    notification.ShowMassage = true;

                    ControlUtils.ShowNotificationError(notification);

                    // On rejection, the net total is reset to gross minus the current discount and
                    // selected so the user can type again. The discount field is left as it was.
                    txtProdutoPrecoTotalLiquido.SetTextValue(precoBruto - txtProdutoDescontoValor.GetDecimalValue());
                    txtProdutoPrecoTotalLiquido.SelectText();
                }
                // Runs in both branches, so taxes always follow whatever net total the field holds
                // now, whether the typed value was accepted or reset.
                CalcularImpostos();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Discount value = percentage / 100 × price × quantity. E.g. 10% of 4 × 12.50 gives 5.00.
        /// The discount field is set first, so that GetPrecoLiquido on the next line computes the
        /// net total (45.00) from it before taxes run.
        /// </summary>
        private void txtProdutoDescontoPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                txtProdutoDescontoValor.SetTextValue(((txtProdutoDescontoPercentual.GetDecimalValue() / 100) * (txtProdutoPreco.GetDecimalValue() * txtProdutoQuantidade.GetDecimalValue())));
                txtProdutoPrecoTotalLiquido.SetTextValue(GetPrecoLiquido());
                CalcularImpostos();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        private void txtProdutoDescontoValor_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                txtProdutoPrecoTotalLiquido.SetTextValue(GetPrecoLiquido());
                CalcularImpostos();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// The freight value is TributacaoArgs.PrecoFretePercentual percent of the net total. E.g.
        /// 5 on a net total of 200.00 gives 10.00. A zero net total sets freight to 0. The value is
        /// written before CalcularImpostos, which reads txtProdutoFreteValor.
        /// </summary>
        private void txtProdutoFretePercentualPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var preco = txtProdutoPrecoTotalLiquido.GetDecimalValue();
                if (preco != 0)
                {
                    txtProdutoFreteValor.SetTextValue(TributacaoArgs.PrecoFretePercentual / 100 * txtProdutoPrecoTotalLiquido.GetDecimalValue());
                }
                else
                {
                    txtProdutoFreteValor.SetTextValue(0);
                }
                CalcularImpostos();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Same scheme as freight: TributacaoArgs.PrecoOutrasDespesasPercentual percent of the net
        /// total, or 0 when the net total is zero, written before the tax run reads it.
        /// </summary>
        private void txtProdutoOutrasDespesasPercentualPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var preco = txtProdutoPrecoTotalLiquido.GetDecimalValue();
                if (preco != 0)
                {
                    txtProdutoOutrasDespesasValor.SetTextValue(TributacaoArgs.PrecoOutrasDespesasPercentual / 100 * txtProdutoPrecoTotalLiquido.GetDecimalValue());
                }
                else
                {
                    txtProdutoOutrasDespesasValor.SetTextValue(0);
                }
                CalcularImpostos();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Same scheme for insurance, using TributacaoArgs.PrecoSeguroPercentual. A zero net total
        /// gives 0.
        /// </summary>
        private void TxtProdutoSeguroPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var preco = txtProdutoPrecoTotalLiquido.GetDecimalValue();
                if (preco != 0)
                {
                    txtProdutoSeguroValor.SetTextValue(TributacaoArgs.PrecoSeguroPercentual / 100 * preco);
                }
                else
                {
                    txtProdutoSeguroValor.SetTextValue(0);
                }
                CalcularImpostos();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Passing false leaves every base field as typed and only recomputes tax values. In that
        /// mode only txtProdutoBaseCalculoIcmsSt is fed into the calculation, so a typed ICMS base
        /// itself is not used as input.
        /// </summary>
        private void txtProdutoBaseCalculoIcms_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try {
                CalcularImpostos(false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// A rate change uses the default true, so every base field is overwritten with freshly
        /// calculated bases before the values are shown.
        /// </summary>
        private void txtProdutoIcmsPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try {                
                CalcularImpostos();
            } 
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Like the rate handlers, this recalculates and overwrites all bases.
        /// </summary>
        private void txtProdutoReducaoIcmsPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                CalcularImpostos();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Uses the default true, so the calculated ICMS credit base replaces the value just typed
        /// here.
        /// </summary>
        private void txtProdutoBaseCalculoIcmsCredito_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                CalcularImpostos();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        private void txtProdutoIcmsCreditoPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                CalcularImpostos();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }            
        }

        /// <summary>
        /// FCP handlers pass false so that bases the user has typed are not replaced when only the
        /// FCP inputs change.
        /// </summary>
        private void TxtProdutoFcpPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                CalcularImpostos(false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Also false. CalcularImpostos writes txtProdutoFcpValor back from the calculation result,
        /// so the value typed here is replaced.
        /// </summary>
        private void TxtProdutoFcpValor_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                CalcularImpostos(false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
    }
}
