/*
 * Builds a TributacaoArgs from the product line's fiscal codes, net total, freight, insurance,
 * other expenses and rates, has TributacaoBusiness.CalcularValores compute the taxes, and writes
 * the results back into the form. The calcularBase flag picks the mode. With true, the calculated
 * bases overwrite the base fields. With false, the base fields stay as typed, and the typed ICMS
 * ST base is passed in. The ST, IPI, PIS and COFINS blur handlers call it: rate fields with true,
 * base and FCP ST fields with false. The IPI, PIS and COFINS handlers report errors via
 * ShowApplicationError, the others via ShowMessageBox. A cancel handler closes and clears the
 * product window.
 */
using System;
using PelnoDex.Web.UI.Validation;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Web.UI.Entity;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Business.Utils;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Business.Cadastros.Produto;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Propria
{
    public partial class FrmNotaFiscalPropriaOperacao
    {
        /// <summary>
        /// The CalcularIcmsSt overloads only forward to CalcularImpostos. ST values are computed in
        /// the same single run as every other tax.
        /// </summary>
        public void CalcularIcmsSt()
        {
            CalcularIcmsSt(true);
        }

        public void CalcularIcmsSt(bool calcularBase)
        {
            CalcularImpostos(calcularBase);
        }

        public void CalcularImpostos()
        {
            CalcularImpostos(true);
        }

        /// <summary>
        /// Reads every input from the current form fields on each call, so callers must update net
        /// total, freight, insurance and other-expense values first. The tax values are always
        /// written back. The bases are written back only when calcularBase is true.
        /// </summary>
        public void CalcularImpostos(bool calcularBase)
        {
            var modelo = txtModelo.DefaultId;
            var cfop = txtProdutoCfop.DefaultId.ToDouble();
            var cstIcms = txtProdutoCstIcms.DefaultId;
            var cstPis = txtProdutoCstPis.DefaultId;
            var cstCofins = txtProdutoCstCofins.DefaultId;
            var cstIpi = txtProdutoCstIpi.DefaultId;

            var empresaLogada = this.Page.GetEmpresaLogada();

            TributacaoArgs tributacaoArgs = new TributacaoArgs();
            // The fiscal regime comes from the logged-in company's EFD preferences, not from the
            // invoice.
            tributacaoArgs.RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(empresaLogada, false).Id;
            tributacaoArgs.NotaFiscalModelo = modelo;
            tributacaoArgs.Cfop = cfop;
            tributacaoArgs.CstIcms = cstIcms;
            tributacaoArgs.CstIpi = cstIpi;
            tributacaoArgs.CstPis = cstPis;
            tributacaoArgs.CstCofins = cstCofins;
            tributacaoArgs.PrecoInicial = txtProdutoPrecoTotalLiquido.GetDecimalValue();
            // Quantity is fixed at one because PrecoInicial is already the whole line total. E.g.
            // 4 × 12.50 less 5.00 is passed as price 45.00 with quantity 1.
            tributacaoArgs.Quantidade = decimal.One;
            tributacaoArgs.ImpostoFreteValor = txtProdutoFreteValor.GetDecimalValue();
            tributacaoArgs.ImpostoFretePercentual = txtProdutoFretePercentual.GetDecimalValue();
            tributacaoArgs.ImpostoSeguroValor = txtProdutoSeguroValor.GetDecimalValue();
            tributacaoArgs.ImpostoSeguroPercentual = txtProdutoSeguroPercentual.GetDecimalValue();
            tributacaoArgs.ImpostoOutrasDespesasValor = txtProdutoOutrasDespesasValor.GetDecimalValue();
            tributacaoArgs.ImpostoOutrasDespesasPercentual = txtProdutoOutrasDespesasPercentual.GetDecimalValue();

            // Discounts are passed as zero because the net total in PrecoInicial has already had
            // the discount taken off. Passing it again would subtract it twice.
            tributacaoArgs.ImpostoDescontosValor = 0;
            tributacaoArgs.ImpostoDescontosPercentual = 0;

            tributacaoArgs.ImpostoIcmsPercentual = txtProdutoIcmsPercentual.GetDecimalValue();
            tributacaoArgs.ImpostoIcmsCreditoPercentual = txtProdutoIcmsCreditoPercentual.GetDecimalValue();
            tributacaoArgs.ImpostoReducaoIcmsPercentual = txtProdutoReducaoIcmsPercentual.GetDecimalValue();
            
            tributacaoArgs.ImpostoReducaoIcmsStPercentual = txtProdutoReducaoIcmsStPercentual.GetDecimalValue();
            tributacaoArgs.ImpostoIcmsCreditoStPercentual = txtProdutoIcmsStCreditoPercentual.GetDecimalValue();
            tributacaoArgs.ImpostoIcmsStPercentual = txtProdutoIcmsStPercentual.GetDecimalValue();
            tributacaoArgs.ImpostoMvaStPercentual = txtProdutoMvaPercentual.GetDecimalValue();
            tributacaoArgs.ImpostoPautaValor = txtProdutoPautaValor.GetDecimalValue();
            tributacaoArgs.ImpostoIpiPercentual = txtProdutoIpiPercentual.GetDecimalValue();
            tributacaoArgs.ImpostoPisPercentual = txtProdutoPisPercentual.GetDecimalValue();
            tributacaoArgs.ImpostoCofinsPercentual = txtProdutoCofinsPercentual.GetDecimalValue();
            tributacaoArgs.ImpostoFcpPercentual = txtProdutoFcpPercentual.GetDecimalValue();
            tributacaoArgs.ImpostoFcpStPercentual = txtProdutoFcpStPercentual.GetDecimalValue();
            // A base kept as typed is the one the ST value is taken from.
            if (!calcularBase)
                tributacaoArgs.ImpostoBaseCalculoIcmsSt = txtProdutoBaseCalculoIcmsSt.GetDecimalValue();

            // The two lambdas name the RegraTributaria flags to load with the product. The call's
            // result replaces the instance created on the line above.
            ProdutoConsultaVW produtoConsulta = new ProdutoConsultaVW();
            produtoConsulta = txtProdutoConsulta.GetEntity<ProdutoConsultaVW>(
                ExpressionList.New(
                    () => produtoConsulta.ProdutoEmbalagem.RegraTributaria.IsSomaOutrasDespesasBaseCalculoEntrada,
                    () => produtoConsulta.ProdutoEmbalagem.RegraTributaria.IsUsarIcmsComoCreditoIcmsStZerarIcmsSaida
            ));
            // With no product selected, the two rule flags keep whatever defaults TributacaoArgs
            // has.
            if (produtoConsulta != null)
            {
                tributacaoArgs.IsSomaOutrasDespesasBaseCalculoEntrada = produtoConsulta.ProdutoEmbalagem.RegraTributaria.IsSomaOutrasDespesasBaseCalculoEntrada;
                tributacaoArgs.IsUsarIcmsComoCreditoIcmsStZerarIcmsSaida = produtoConsulta.ProdutoEmbalagem.RegraTributaria.IsUsarIcmsComoCreditoIcmsStZerarIcmsSaida;
            }            
            
            tributacaoArgs.IsExcluirIcmsDaBaseCalculoPisCofins = PreferenciaEmpresaEFDBusiness.IsExcluirIcmsDaBaseCalculoPisCofins(empresaLogada);            

            // Only CST codes 101 and 201 switch on the ICMS credit calculation. Any other code
            // leaves IsCalculaIcmsCredito at its default.
            if (cstIcms == "101" || cstIcms == "201")
            {
                tributacaoArgs.IsCalculaIcmsCredito = true;
            }

            var impostosCalculados = TributacaoBusiness.CalcularValores(tributacaoArgs);
            
            // Skipped when calcularBase is false, so a base the user has just typed is not
            // replaced by the calculated one.
            if (calcularBase)
            {
                txtProdutoBaseCalculoIcms.SetTextValue(impostosCalculados.ImpostoBaseCalculoIcms);
                txtProdutoBaseCalculoIcmsCredito.SetTextValue(impostosCalculados.ImpostoBaseCalculoIcmsCredito);
                txtProdutoBaseCalculoIcmsSt.SetTextValue(impostosCalculados.ImpostoBaseCalculoIcmsSt);
                txtProdutoBaseCalculoIpi.SetTextValue(impostosCalculados.ImpostoBaseCalculoIpi);
                txtProdutoBaseCalculoPis.SetTextValue(impostosCalculados.ImpostoBaseCalculoPis);
                txtProdutoBaseCalculoCofins.SetTextValue(impostosCalculados.ImpostoBaseCalculoCofins);
            }
            
            // The ICMS percentage is written back along with the values, so the field shows the
            // rate the calculation returned, which may differ from the one typed.
            txtProdutoIcmsValor.SetTextValue(impostosCalculados.ImpostoIcmsValor);
            txtProdutoIcmsPercentual.SetTextValue(impostosCalculados.ImpostoIcmsPercentual);
            txtProdutoIcmsCreditoValor.SetTextValue(impostosCalculados.ImpostoIcmsCreditoValor);
            txtProdutoIcmsStValor.SetTextValue(impostosCalculados.ImpostoIcmsStValor);
            
            txtProdutoIpiValor.SetTextValue(impostosCalculados.ImpostoIpiValor);
            txtProdutoPisValor.SetTextValue(impostosCalculados.ImpostoPisValor);
            txtProdutoCofinsValor.SetTextValue(impostosCalculados.ImpostoCofinsValor);
            txtProdutoFcpValor.SetTextValue(impostosCalculados.ImpostoFcpValor);
            txtProdutoFcpStValor.SetTextValue(impostosCalculados.ImpostoFcpStValor);
        }

        /// <summary>
        /// MVA, price-list value, ST rate, ST reduction and ST credit changes all recalculate with
        /// bases, so the ST base is derived again from them.
        /// </summary>
        private void txtProdutoMvaPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                CalcularIcmsSt();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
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
                ControlUtils.ShowMessageBox(ex.Message);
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
                ControlUtils.ShowMessageBox(ex.Message);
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
                ControlUtils.ShowMessageBox(ex.Message);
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
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Passes false so the typed ST base becomes the input for the ST value instead of being
        /// overwritten.
        /// </summary>
        private void txtProdutoBaseCalculoIcmsSt_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                CalcularIcmsSt(false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// FCP ST changes keep the typed bases, including the ST base, which is then used as input.
        /// </summary>
        private void TxtProdutoFcpStPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                CalcularIcmsSt(false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// txtProdutoFcpStValor is among the fields written back, so a typed FCP ST value is
        /// replaced by the calculated one.
        /// </summary>
        private void TxtProdutoFcpStValor_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                CalcularIcmsSt(false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// The IPI, PIS and COFINS handlers show errors with ShowApplicationError rather than
        /// ShowMessageBox.
        /// </summary>
        private void txtProdutoIpiPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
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
        /// Keeps typed bases. Only tax values are recomputed and shown.
        /// </summary>
        private void txtProdutoBaseCalculoIpi_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                CalcularImpostos(false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// The rate change recalculates with bases, so the PIS base is overwritten.
        /// </summary>
        private void txtProdutoPisPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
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
        /// Passes false so the typed PIS base is left in place.
        /// </summary>
        private void txtProdutoBaseCalculoPis_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                CalcularImpostos(false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// The rate change recalculates with bases, so the COFINS base is overwritten.
        /// </summary>
        private void txtProdutoCofinsPercentual_Blur(object sender, Ext.Net.DirectEventArgs e)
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
        /// Passes false so the typed COFINS base is left in place.
        /// </summary>
        private void txtProdutoBaseCalculoCofins_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                CalcularImpostos(false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Hides the product window, clears its fields and the import-declaration window's fields,
        /// then sets the item key, the DI key and hiddenContemDi to null. That way no key from the
        /// cancelled edit stays on the page.
        /// </summary>
        private void BtnCancelarProduto_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                windowProduto.Hide();

                ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
                this.LimpaTodosOsCamposNoWindowDeclaracaoImportacao();

                hiddenItemPrimaryKey.SetValueCall(null);
                hiddenItemDiPrimaryKey.SetValueCall(null);
                hiddenContemDi.SetValueCall(null);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }            
        }
    }
}
