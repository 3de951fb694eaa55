/*
 * Recalculates a product line's prices and taxes in the supplier invoice product window whenever
 * one of its input fields loses focus. Each blur handler first updates the dependent price,
 * discount, freight or other-expense field. Most handlers then call CalcularImpostos, which
 * gathers the field values, the packaging's tax-rule flags and the logged company's fiscal regime,
 * passes them to TributacaoBusiness.CalcularValores and writes the returned bases and amounts back
 * to the form. The IPI, PIS and COFINS handlers instead compute their amount locally from the base
 * already shown and do not call CalcularImpostos. The handlers catch exceptions and show the
 * message through ControlUtils.ShowApplicationError, while CalcularImpostos and its two wrappers
 * let exceptions reach their callers.
 */
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Domain;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Enums;
using PelnoDex.Web.UI.Entity.Extensions;
using System;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorOperacao : WPGenerica
    {

        #region Outros Controles

        /// <summary>
        /// Treats the typed net total as the value to keep: if it is below the gross total, the
        /// difference becomes the discount value, and taxes are then recalculated from the new net
        /// total.
        /// </summary>
        private void txtProdutoPrecoTotalLiquido_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var precoTotalLiquido = txtProdutoPrecoTotalLiquido.GetDecimalValue();

                // When the net total is equal to or above the gross total, the discount field
                // keeps its previous value. Example: a gross total of 100.00 and a net total of
                // 90.00 give a discount of 10.00.
                if (precoTotalLiquido < GetPrecoTotalBruto())
                {
                    txtProdutoDescontoValor.SetTextValue((GetPrecoTotalBruto() - precoTotalLiquido));
                }

                CalcularImpostos();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// The discount value is written first, then the net total and net unit price, and only
        /// then the taxes, so CalcularImpostos reads the updated net total from
        /// txtProdutoPrecoTotalLiquido.
        /// </summary>
        private void txtProdutoDescontoPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                txtProdutoDescontoValor.SetTextValue(GetDescontoValorTotal());
                txtProdutoPrecoTotalLiquido.SetTextValue(GetPrecoTotalLiquido());
                txtProdutoPrecoUnitarioLiquido.SetTextValue(GetPrecoUnitarioLiquido());

                CalcularImpostos();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Works like the percent-discount handler but starts from a typed discount value, so only
        /// the net total and net unit price are refreshed before the taxes.
        /// </summary>
        private void txtProdutoDescontoValor_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                txtProdutoPrecoTotalLiquido.SetTextValue(GetPrecoTotalLiquido());
                txtProdutoPrecoUnitarioLiquido.SetTextValue(GetPrecoUnitarioLiquido());

                CalcularImpostos();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Derives the freight value as TributacaoArgs.ImpostoFretePercentual percent of the net
        /// total on screen, then recalculates taxes with it. Example: 5 percent of a net total of
        /// 200.00 gives 10.00.
        /// </summary>
        private void txtProdutoFretePercentualPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var produtoPrecoTotalLiquido = txtProdutoPrecoTotalLiquido.GetDecimalValue();
                // A zero net total sets the freight value to 0 instead of multiplying.
                if (produtoPrecoTotalLiquido != decimal.Zero)
                {
                    txtProdutoFreteValor.SetTextValue(TributacaoArgs.ImpostoFretePercentual / 100 * txtProdutoPrecoTotalLiquido.GetDecimalValue());
                }
                else
                {
                    txtProdutoFreteValor.SetTextValue(0);
                }

                CalcularImpostos();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Follows the same rule as the freight handler for other expenses, using
        /// TributacaoArgs.ImpostoOutrasDespesasPercentual. A zero net total sets the value to 0.
        /// </summary>
        private void txtProdutoOutrasDespesasPercentualPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var produtoPrecoTotalLiquido = txtProdutoPrecoTotalLiquido.GetDecimalValue();
                if (produtoPrecoTotalLiquido != decimal.Zero)
                {
                    txtProdutoOutrasDespesasValor.SetTextValue(TributacaoArgs.ImpostoOutrasDespesasPercentual / 100 * txtProdutoPrecoTotalLiquido.GetDecimalValue());
                }
                else
                {
                    txtProdutoOutrasDespesasValor.SetTextValue(0);
                }

                CalcularImpostos();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Single entry point for the full tax recalculation. With calcularBase false, the base
        /// fields the user may have typed keep their values and only the tax amounts are refreshed.
        /// </summary>
        public void CalcularImpostos(bool calcularBase = true)
        {
            // Reads the selected packaging, asking for the two tax-rule flags used below. The
            // empty instance only serves as the target of the expression list before it is
            // replaced by the returned entity.
            var produtoEmbalagem = new ProdutoEmbalagemVO();
            produtoEmbalagem = txtProdutoEmbalagem.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagem.RegraTributaria.IsSomaOutrasDespesasBaseCalculoEntrada,
                                                                                 () => produtoEmbalagem.RegraTributaria.IsUsarIcmsComoCreditoIcmsStZerarIcmsSaida));

            var argsProduto = new TributacaoArgs();
            // The fiscal regime comes from the EFD preferences of the company logged into this
            // page.
            argsProduto.RegimeFiscal = PelnoDex.Business.Preferencias.Empresa.EFD.PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(PelnoDex.Web.UI.Utils.PageUtils.GetEmpresaLogada(Page), false).Id;
            
            // The line's net total is passed as the price of a single unit, so the calculation
            // works on the whole line at once.
            argsProduto.PrecoInicial = txtProdutoPrecoTotalLiquido.GetDecimalValue();
            argsProduto.Quantidade = 1;

            argsProduto.ImpostoFreteValor = txtProdutoFreteValor.GetDecimalValue();
            argsProduto.ImpostoFretePercentual = txtProdutoFretePercentual.GetDecimalValue();

            argsProduto.ImpostoOutrasDespesasValor = txtProdutoOutrasDespesasValor.GetDecimalValue();
            argsProduto.ImpostoOutrasDespesasPercentual = txtProdutoOutrasDespesasPercentual.GetDecimalValue();

            // The discount is sent as zero because the price passed in is already the net total
            // that the discount handlers above produce.
            argsProduto.ImpostoDescontosValor = decimal.Zero;
            argsProduto.ImpostoDescontosPercentual = decimal.Zero;

            argsProduto.ImpostoIcmsPercentual = txtProdutoIcmsPercentual.GetDecimalValue();
            argsProduto.ImpostoReducaoIcmsPercentual = txtProdutoReducaoIcmsPercentual.GetDecimalValue();
            argsProduto.ImpostoReducaoIcmsStPercentual = txtProdutoReducaoIcmsStPercentual.GetDecimalValue();
            argsProduto.ImpostoIcmsCreditoStPercentual = txtProdutoIcmsStCreditoPercentual.GetDecimalValue();
            argsProduto.ImpostoIcmsStPercentual = txtProdutoIcmsStPercentual.GetDecimalValue();

            argsProduto.ImpostoMvaStPercentual = txtProdutoMvaPercentual.GetDecimalValue();
            argsProduto.ImpostoPautaValor = txtProdutoPautaValor.GetDecimalValue();

            argsProduto.ImpostoIpiPercentual = txtProdutoIpiPercentual.GetDecimalValue();
            argsProduto.ImpostoPisPercentual = txtProdutoPisPercentual.GetDecimalValue();
            argsProduto.ImpostoCofinsPercentual = txtProdutoCofinsPercentual.GetDecimalValue();

            // These two flags come from the packaging's tax rule, not from a field on the form.
            argsProduto.IsSomaOutrasDespesasBaseCalculoEntrada = produtoEmbalagem.RegraTributaria.IsSomaOutrasDespesasBaseCalculoEntrada;
            argsProduto.IsUsarIcmsComoCreditoIcmsStZerarIcmsSaida = produtoEmbalagem.RegraTributaria.IsUsarIcmsComoCreditoIcmsStZerarIcmsSaida;

            // Exceptions thrown here are caught by the blur handlers that call this method,
            // directly or through CalcularIcms and CalcularIcmsSt.
            var result = TributacaoBusiness.CalcularValores(argsProduto);
            // The five bases are written only when calcularBase is true. The tax amounts below are
            // written in every case.
            if (calcularBase)
            {
                txtProdutoBaseCalculoIcms.SetTextValue(result.ImpostoBaseCalculoIcms);
                txtProdutoBaseCalculoIcmsSt.SetTextValue(result.ImpostoBaseCalculoIcmsSt);

                txtProdutoBaseCalculoIpi.SetTextValue(result.ImpostoBaseCalculoIpi);
                txtProdutoBaseCalculoPis.SetTextValue(result.ImpostoBaseCalculoPis);
                txtProdutoBaseCalculoCofins.SetTextValue(result.ImpostoBaseCalculoCofins);
            }

            txtProdutoIcmsValor.SetTextValue(result.ImpostoIcmsValor);
            txtProdutoIcmsStValor.SetTextValue(result.ImpostoIcmsStValor);
            txtProdutoIcmsDesoneradoValor.SetTextValue(result.ImpostoIcmsDesoneradoValor);

            txtProdutoIpiValor.SetTextValue(result.ImpostoIpiValor);
            txtProdutoPisValor.SetTextValue(result.ImpostoPisValor);
            txtProdutoCofinsValor.SetTextValue(result.ImpostoCofinsValor);
        }

        /// <summary>
        /// Only forwards to CalcularImpostos, so the whole tax set is recalculated, not just ICMS.
        /// </summary>
        public void CalcularIcms(bool calcularBase = true)
        {
            CalcularImpostos(calcularBase);            
        }


        private void txtProdutoIcmsPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                CalcularImpostos();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void txtProdutoReducaoIcmsPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                CalcularImpostos();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// The user has just typed the ICMS base, so the bases are not written back and only the
        /// amounts are refreshed.
        /// </summary>
        private void txtProdutoBaseCalculoIcms_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                CalcularIcms(false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Like CalcularIcms, this only forwards to CalcularImpostos with the same flag.
        /// </summary>
        public void CalcularIcmsSt(bool calcularBase = true)
        {
            CalcularImpostos(calcularBase);
        }


        /// <summary>
        /// The MVA, pauta, ICMS ST percent, ST reduction and ST credit fields all trigger the same
        /// full recalculation, including bases.
        /// </summary>
        private void txtProdutoMvaPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                CalcularIcmsSt();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void txtProdutoPautaValor_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {                
                CalcularIcmsSt();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void txtProdutoIcmsStPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                CalcularIcmsSt();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void txtProdutoReducaoIcmsStPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                CalcularIcmsSt();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void txtProdutoIcmsCreditoStPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                CalcularIcmsSt();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void txtProdutoBaseCalculoIcmsSt_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // The user has just typed the ICMS ST base, so it must not be recalculated over;
                // only the amounts are refreshed.
                CalcularIcmsSt(false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Computes the IPI amount locally from the base already on screen, without calling
        /// CalcularImpostos. The result is stored in TributacaoArgs.ImpostoIpiValor and also shown
        /// in the field.
        /// </summary>
        private void txtProdutoIpiPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                decimal valorBaseCalculoIpi = 0;
                // A percent that is not above zero uses a base of 0, so the amount becomes 0.
                // Example: 10 percent of a base of 150.00 gives 15.00.
                if (TributacaoArgs.ImpostoIpiPercentual > 0)
                {
                    valorBaseCalculoIpi = txtProdutoBaseCalculoIpi.GetDecimalValue();
                }
                else
                {
                    valorBaseCalculoIpi = 0;
                }

                TributacaoArgs.ImpostoIpiValor = (TributacaoArgs.ImpostoIpiPercentual / 100 * valorBaseCalculoIpi);
                txtProdutoIpiValor.SetTextValue(TributacaoArgs.ImpostoIpiValor);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Recomputes the IPI amount from the typed base and the percent held in TributacaoArgs.
        /// Unlike the percent handler, this handler does not check the percent first.
        /// </summary>
        private void txtProdutoBaseCalculoIpi_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var valorBaseCalculoIpi = txtProdutoBaseCalculoIpi.GetDecimalValue();
                TributacaoArgs.ImpostoIpiValor = (TributacaoArgs.ImpostoIpiPercentual / 100 * valorBaseCalculoIpi);

                txtProdutoIpiValor.SetTextValue(TributacaoArgs.ImpostoIpiValor);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Works like the IPI percent handler for PIS: a percent not above zero gives 0, otherwise
        /// the amount is percent divided by 100 times the shown base.
        /// </summary>
        private void txtProdutoPisPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                decimal valorBaseCalculoPis = 0;
                if (TributacaoArgs.ImpostoPisPercentual > 0)
                {
                    valorBaseCalculoPis = txtProdutoBaseCalculoPis.GetDecimalValue();
                }
                else
                {
                    valorBaseCalculoPis = 0;
                }

                TributacaoArgs.ImpostoPisValor = (TributacaoArgs.ImpostoPisPercentual / 100 * valorBaseCalculoPis);
                txtProdutoPisValor.SetTextValue(TributacaoArgs.ImpostoPisValor);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Recomputes the PIS amount from the typed base and TributacaoArgs.ImpostoPisPercentual,
        /// without running the full recalculation.
        /// </summary>
        private void txtProdutoBaseCalculoPis_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var valorBaseCalculo = txtProdutoBaseCalculoPis.GetDecimalValue();
                TributacaoArgs.ImpostoPisValor = (TributacaoArgs.ImpostoPisPercentual / 100 * valorBaseCalculo);

                txtProdutoPisValor.SetTextValue(TributacaoArgs.ImpostoPisValor);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }


        /// <summary>
        /// Applies the same local rule to COFINS as the IPI and PIS percent handlers. Example: 7.6
        /// percent of 500.00 gives 38.00.
        /// </summary>
        private void txtProdutoCofinsPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                decimal valorBaseCalculoCofins = 0;
                if (TributacaoArgs.ImpostoCofinsPercentual > 0)
                {
                    valorBaseCalculoCofins = txtProdutoBaseCalculoCofins.GetDecimalValue();
                }
                else
                {
                    valorBaseCalculoCofins = 0;
                }

                TributacaoArgs.ImpostoCofinsValor = (TributacaoArgs.ImpostoCofinsPercentual / 100 * valorBaseCalculoCofins);
                txtProdutoCofinsValor.SetTextValue(TributacaoArgs.ImpostoCofinsValor);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Recomputes the COFINS amount from the typed base and the percent held in TributacaoArgs,
        /// without calling CalcularImpostos.
        /// </summary>
        private void txtProdutoBaseCalculoCofins_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var valorBaseCalculoCofins = txtProdutoBaseCalculoCofins.GetDecimalValue();
                TributacaoArgs.ImpostoCofinsValor = (TributacaoArgs.ImpostoCofinsPercentual / 100 * valorBaseCalculoCofins);
                
                txtProdutoCofinsValor.SetTextValue(TributacaoArgs.ImpostoCofinsValor);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }


        #endregion Outros Controles

        #region Eventos Controles

        /// <summary>
        /// Discards the product being edited: the stored primary key is set to null, the window is
        /// hidden, and all fields inside it are emptied.
        /// </summary>
        private void btnCancelarProduto_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                hiddenProdutoPrimaryKey.SetValueCall(null);
                windowProduto.Hide();
                ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion
    }
}
