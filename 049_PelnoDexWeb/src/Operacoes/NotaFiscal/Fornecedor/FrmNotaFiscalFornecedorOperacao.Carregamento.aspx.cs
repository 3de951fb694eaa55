/*
 * Loads a supplier invoice and its items into the page's form controls, and recomputes an item's
 * price fields when quantity or gross unit price loses focus. LoadNotaFiscal fills the
 * NotaFiscalFornecedor property and the hidden key fields. RenderNotaFiscal then copies that
 * property into the visible controls and reloads both product grids, so the property must be set
 * before it runs. FillWindowProduto reads the row selected in gridProdutos into the item window.
 * The blur handlers, wired by InitializeProdutoControlBlurEvents behind a client-side check of
 * chkNaoRealizarCalculos, chain the price helpers over the current control values and then call
 * CalcularImpostos.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using Ext.Net;
using System.Web.Services;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Web.Gui.Web.Pages;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Business.Operacoes.NotaFiscal;
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Entity.Controls;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorOperacao : WPGenerica
    {

        #region Produto

        /// <summary>
        /// Fills the item window from the row selected in gridProdutos. Only the discount
        /// percentage is derived here; every other field is copied from the stored item as it is.
        /// </summary>
        public void FillWindowProduto()
        {
            RowSelectionModel selectedModel = this.gridProdutos.RowSelecionModel;

            // A SelectedIndex below zero means no row is selected. The window is hidden first so
            // that it is not left open when the exception reaches the caller.
            if (selectedModel.SelectedIndex < 0)
            {
                this.windowProduto.Hide();
                throw new Exception("É necessário selecionar uma linha do grid!");
            }

            NotaFiscalFornecedorItemVO vo = new NotaFiscalFornecedorItemVO();
            // FillEntity loads the item by the selected record id using the item expression list.
            // Its return value replaces the empty instance created above.
            vo = EntityUtils.FillEntity(vo, selectedModel.SelectedRecordID, NotaFiscalFornecedorBusiness.NotaFiscalFornecedorItemExpressionList);

            // The item's primary key is kept in a hidden field so that later requests can tell
            // which item the window is editing.
            this.hiddenProdutoPrimaryKey.StatelessValue = vo.PrimaryKey;

            txtProdutoEmbalagem.SearchEntity(vo.ProdutoEmbalagem);

            this.txtProdutoDataVencimento.SetTextValue(vo.DataVencimento);

            // The date box is editable when the item already has an expiry date or its packaging
            // controls expiry. Otherwise only the read-only display field is shown.
            if (vo.DataVencimento.HasValue || vo.ProdutoEmbalagem.IsControlaDataVencimento)
            {
                this.txtProdutoDataVencimento.Show();
                this.displayFieldProdutoDataVencimento.Hide();
            }
            else
            {
                this.txtProdutoDataVencimento.Hide();
                this.displayFieldProdutoDataVencimento.Show();
            }

            this.txtProdutoCfop.SetTextValue(vo.Cfop);
            this.txtProdutoQuantidade.SetTextValue(vo.Quantidade);

            this.txtProdutoPrecoUnitarioBruto.SetTextValue(vo.ValorUnitarioBruto, false);
            this.txtProdutoDescontoValor.SetTextValue(vo.DescontoValor, false);
            this.txtProdutoFreteValor.SetTextValue(vo.FreteValor, false);
            this.txtProdutoOutrasDespesasValor.SetTextValue(vo.OutrasDespesas, false);
            this.txtProdutoPrecoUnitarioLiquido.SetTextValue(vo.ValorUnitarioLiquido, false);
            this.txtProdutoPrecoTotalLiquido.SetTextValue(vo.ValorTotalLiquido, false);
            vo.ValorTotalBruto = MathUtils.RoundD(vo.ValorUnitarioBruto * vo.Quantidade, 2);
            // The percentage is computed from the controls rather than read from the item, so it
            // must come after the gross unit price, quantity and discount value are filled. For
            // example, a unit price of 10, quantity 5 and discount 5 give a gross total of 50 and
            // a net total of 45, so the result is 100 - 4500 / 50 = 10.
            this.txtProdutoDescontoPercentual.SetTextValue(this.GetDescontoPercentualTotal(), false);

            // The ICMS, ST, IPI, PIS and COFINS fields below are copied exactly as stored, with no
            // recalculation.
            this.txtProdutoCstIcms.SetTextValue(vo.CstIcms);

            this.txtProdutoIcmsPercentual.SetTextValue(vo.IcmsPercentual, false);
            this.txtProdutoReducaoIcmsPercentual.SetTextValue(vo.ReducaoIcmsPercentual, false);
            this.txtProdutoBaseCalculoIcms.SetTextValue(vo.BaseCalculoIcms, false);
            this.txtProdutoIcmsValor.SetTextValue(vo.IcmsValor, false);

            this.txtProdutoIcmsDesoneradoValor.SetTextValue(vo.IcmsDesoneradoValor, false);

            this.cmbModalidadeSt.SetValue(vo.ModalidadeSt);

            this.txtProdutoMvaPercentual.SetTextValue(vo.MvaPercentual, false);
            this.txtProdutoPautaValor.SetTextValue(vo.PautaValor, false);

            this.txtProdutoIcmsStPercentual.SetTextValue(vo.IcmsStPercentual, false);
            this.txtProdutoReducaoIcmsStPercentual.SetTextValue(vo.ReducaoIcmsStPercentual, false);
            this.txtProdutoIcmsStCreditoPercentual.SetTextValue(vo.IcmsStCreditoPercentual, false);
            this.txtProdutoBaseCalculoIcmsSt.SetTextValue(vo.BaseCalculoIcmsSt, false);
            this.txtProdutoIcmsStValor.SetTextValue(vo.IcmsStValor, false);

            this.txtProdutoFcpStValor.SetTextValue(vo.FcpStValor, false);

            this.txtProdutoCstIpi.SetTextValue(vo.CstIpi);

            this.txtProdutoIpiPercentual.SetTextValue(vo.IpiPercentual, false);
            this.txtProdutoBaseCalculoIpi.SetTextValue(vo.BaseCalculoIpi, false);
            this.txtProdutoIpiValor.SetTextValue(vo.IpiValor, false);

            this.txtProdutoCstPis.SetTextValue(vo.CstPis);

            this.txtProdutoPisPercentual.SetTextValue(vo.PisPercentual, false);
            this.txtProdutoBaseCalculoPis.SetTextValue(vo.BaseCalculoPis, false);
            this.txtProdutoPisValor.SetTextValue(vo.PisValor, false);

            this.txtProdutoCstCofins.SetTextValue(vo.CstCofins);

            this.txtProdutoCofinsPercentual.SetTextValue(vo.CofinsPercentual, false);
            this.txtProdutoBaseCalculoCofins.SetTextValue(vo.BaseCalculoCofins, false);
            this.txtProdutoCofinsValor.SetTextValue(vo.CofinsValor, false);
        }

        #endregion

        #region Nota Fiscal

        /// <summary>
        /// Loads the invoice into NotaFiscalFornecedor and copies its identifying values into
        /// hidden fields. Empresa, Pessoa and Modelo are dereferenced here, so the header
        /// expression list has to load them.
        /// </summary>
        private void LoadNotaFiscal(string primaryKey)
        {
            NotaFiscalFornecedorVO vo = new NotaFiscalFornecedorVO();

            // The entity returned by FillEntity is what gets stored. The local instance only
            // serves as its starting point.
            this.NotaFiscalFornecedor = EntityUtils.FillEntity(vo, primaryKey, NotaFiscalFornecedorBusiness.NotaFiscalFornecedorExpressionList);
            this.hiddenNotaPrimaryKey.StatelessValue = this.NotaFiscalFornecedor.PrimaryKey;

            this.hiddenEmpresa.StatelessValue = this.NotaFiscalFornecedor.Empresa.Id;
            this.hiddenPessoa.StatelessValue = this.NotaFiscalFornecedor.Pessoa.Id;
            this.hiddenModelo.StatelessValue = this.NotaFiscalFornecedor.Modelo.Id;
            this.hiddenSerie.StatelessValue = this.NotaFiscalFornecedor.Serie;
            this.hiddenNumero.StatelessValue = this.NotaFiscalFornecedor.Numero;
        }

        /// <summary>
        /// Copies the loaded invoice into the header, transport, billing and totals controls. It
        /// reads NotaFiscalFornecedor throughout, so LoadNotaFiscal or another assignment must run
        /// first.
        /// </summary>
        private void RenderNotaFiscal()
        {
            this.txtPessoa.SearchEntity(this.NotaFiscalFornecedor.Pessoa);
            this.txtModelo.SearchEntity(this.NotaFiscalFornecedor.Modelo);

            this.txtSerie.SetTextValue(this.NotaFiscalFornecedor.Serie, false);
            this.txtNumero.SetTextValue(this.NotaFiscalFornecedor.Numero, false);

            // Observacao passes through RemoveInvalidChars before it is shown, so the text box may
            // differ from the stored value.
            this.txtObservacao.SetTextValue(NotaFiscalFornecedor.Observacao.RemoveInvalidChars());

            this.chkNaoContabilizaEstoque.Checked = this.NotaFiscalFornecedor.IsNaoContabilizaEstoque;

            this.txtChave.SetTextValue(this.NotaFiscalFornecedor.Chave, false);

            this.txtCfop.SearchEntity(this.NotaFiscalFornecedor.Cfop);

            this.txtDataEmissao.SetTextValue(this.NotaFiscalFornecedor.DataEmissao);
            this.txtDataLancamento.SetTextValue(this.NotaFiscalFornecedor.DataLancamento);

            this.txtDataSaida.SetTextValue(this.NotaFiscalFornecedor.DataSaida);
            this.txtHoraSaida.SelectedTime = this.NotaFiscalFornecedor.HoraSaida;
            // DisablePrimaryControls runs once the identifying fields above (person, model,
            // series, number, key, CFOP and dates) are filled.
            this.DisablePrimaryControls();

            this.txtTransportadora.SetTextValue(this.NotaFiscalFornecedor.TransportadoraPessoa);
            this.cmbModalidadeFrete.SetTextValue(this.NotaFiscalFornecedor.TransportadoraModalidadeFrete);
            this.txtTransportadoraEspecie.SetTextValue(this.NotaFiscalFornecedor.TransportadoraEspecie, false);
            this.txtTransportadoraMarca.SetTextValue(this.NotaFiscalFornecedor.TransportadoraMarcaVolumes, false);
            this.txtTransportadoraNumeracao.SetTextValue(this.NotaFiscalFornecedor.TransportadoraNumeracao, false);
            this.txtTransportadoraPesoBruto.SetTextValue(this.NotaFiscalFornecedor.TransportadoraPesoBruto, false);
            this.txtTransportadoraPesoLiquido.SetTextValue(this.NotaFiscalFornecedor.TransportadoraPesoLiquido, false);
            this.txtTransportadoraQuantidade.SetTextValue(this.NotaFiscalFornecedor.TransportadoraQuantidade, false);
            this.txtFreteFaturamentoValor.SetTextValue(this.NotaFiscalFornecedor.FreteFaturamentoValor, false);
            this.txtImpostosFaturamentoValor.SetTextValue(this.NotaFiscalFornecedor.ImpostosFaturamentoValor, false);
            this.txtOutrosFaturamentoValor.SetTextValue(this.NotaFiscalFornecedor.OutrosFaturamentoValor, false);
            this.txtFreteFaturamentoPercentual.SetTextValue(this.NotaFiscalFornecedor.FreteFaturamentoPercentual, false);
            this.txtImpostosFaturamentoPercentual.SetTextValue(this.NotaFiscalFornecedor.ImpostosFaturamentoPercentual, false);
            this.txtOutrosFaturamentoPercentual.SetTextValue(this.NotaFiscalFornecedor.OutrosFaturamentoPercentual, false);

            this.txtBaseCalculoIcms.SetTextValue(this.NotaFiscalFornecedor.BaseCalculoIcmsValor, false);
            this.txtValorIcms.SetTextValue(this.NotaFiscalFornecedor.IcmsValor, false);
            this.txtBaseCalculoIcmsSt.SetTextValue(this.NotaFiscalFornecedor.BaseCalculoIcmsStValor, false);
            this.txtValorIcmsSt.SetTextValue(this.NotaFiscalFornecedor.IcmsStValor, false);

            this.txtValorProdutos.SetTextValue(this.NotaFiscalFornecedor.TotalProdutosValor, false);
            this.txtValorFrete.SetTextValue(this.NotaFiscalFornecedor.FreteValor, false);
            this.txtValorSeguro.SetTextValue(this.NotaFiscalFornecedor.SeguroValor, false);
            this.txtValorDesconto.SetTextValue(this.NotaFiscalFornecedor.DescontoValor, false);
            this.txtValorOutrasDespesas.SetTextValue(this.NotaFiscalFornecedor.OutrasDespesasValor, false);
            this.txtValorIpi.SetTextValue(this.NotaFiscalFornecedor.IpiValor, false);
            this.txtValorPis.SetTextValue(this.NotaFiscalFornecedor.PisValor, false);
            this.txtValorCofins.SetTextValue(this.NotaFiscalFornecedor.CofinsValor, false);

            this.txtValorIcmsDesonerado.SetTextValue(this.NotaFiscalFornecedor.IcmsDesoneradoValor, false);
            this.txtValorFcpSt.SetTextValue(this.NotaFiscalFornecedor.FcpStValor, false);

            // The grand total goes into a label, formatted by FormatDecimalFlex, rather than into
            // an input control.
            this.lblTotal.Text = this.NotaFiscalFornecedor.TotalNotaValor.FormatDecimalFlex(null, true);

            // Both product grids are reloaded at the end, after the header controls hold the
            // current invoice.
            this.gridProdutos.Reload();
            this.gridProdutosNaoCadastrados.Reload();

            this.txtChave.Focus();
        }

        /// <summary>
        /// Registers a server blur handler on each item field that feeds a calculation. Every
        /// handler shares the same client-side guard.
        /// </summary>
        private void InitializeProdutoControlBlurEvents()
        {
            // The doubled braces are String.Format escapes, so the script reads "if (<checkbox
            // client id>.checked) { return false; }". Returning false aims to stop the server call
            // while the no-calculation checkbox is checked.
            string preventClientEvent = String.Format("if ({0}.checked) {{ return false; }}", this.chkNaoRealizarCalculos.ClientID);

            this.txtProdutoDescontoPercentual.AddBlur(this.txtProdutoDescontoPercentual_Blur, preventClientEvent);
            this.txtProdutoDescontoValor.AddBlur(this.txtProdutoDescontoValor_Blur, preventClientEvent);

            this.txtProdutoFretePercentual.AddBlur(this.txtProdutoFretePercentualPercentual_Blur, preventClientEvent);
            this.txtProdutoOutrasDespesasPercentual.AddBlur(this.txtProdutoOutrasDespesasPercentualPercentual_Blur, preventClientEvent);

            this.txtProdutoQuantidade.AddBlur(this.txtProdutoQuantidade_Blur, preventClientEvent);
            this.txtProdutoPrecoUnitarioBruto.AddBlur(this.txtProdutoPrecoBruto_Blur, preventClientEvent);

            this.txtProdutoPrecoTotalLiquido.AddBlur(this.txtProdutoPrecoTotalLiquido_Blur, preventClientEvent);

            this.txtProdutoIcmsPercentual.AddBlur(this.txtProdutoIcmsPercentual_Blur, preventClientEvent);
            this.txtProdutoReducaoIcmsPercentual.AddBlur(this.txtProdutoReducaoIcmsPercentual_Blur, preventClientEvent);
            this.txtProdutoBaseCalculoIcms.AddBlur(this.txtProdutoBaseCalculoIcms_Blur, preventClientEvent);

            this.txtProdutoMvaPercentual.AddBlur(this.txtProdutoMvaPercentual_Blur, preventClientEvent);
            this.txtProdutoPautaValor.AddBlur(this.txtProdutoPautaValor_Blur, preventClientEvent);
            this.txtProdutoIcmsStPercentual.AddBlur(this.txtProdutoIcmsStPercentual_Blur, preventClientEvent);
            this.txtProdutoReducaoIcmsStPercentual.AddBlur(this.txtProdutoReducaoIcmsStPercentual_Blur, preventClientEvent);
            this.txtProdutoIcmsStCreditoPercentual.AddBlur(this.txtProdutoIcmsCreditoStPercentual_Blur, preventClientEvent);
            this.txtProdutoBaseCalculoIcmsSt.AddBlur(this.txtProdutoBaseCalculoIcmsSt_Blur, preventClientEvent);

            this.txtProdutoIpiPercentual.AddBlur(this.txtProdutoIpiPercentual_Blur, preventClientEvent);
            this.txtProdutoBaseCalculoIpi.AddBlur(this.txtProdutoBaseCalculoIpi_Blur, preventClientEvent);

            this.txtProdutoPisPercentual.AddBlur(this.txtProdutoPisPercentual_Blur, preventClientEvent);
            this.txtProdutoBaseCalculoPis.AddBlur(this.txtProdutoBaseCalculoPis_Blur, preventClientEvent);

            this.txtProdutoCofinsPercentual.AddBlur(this.txtProdutoCofinsPercentual_Blur, preventClientEvent);
            this.txtProdutoBaseCalculoCofins.AddBlur(this.txtProdutoBaseCalculoCofins_Blur, preventClientEvent);
        }

        /// <summary>
        /// Gross total minus the discount value currently in the discount box, with no rounding.
        /// For example, 10 × 5 - 5 = 45.
        /// </summary>
        private decimal GetPrecoTotalLiquido()
        {
            return this.GetPrecoTotalBruto() - this.txtProdutoDescontoValor.GetDecimalValue();
        }

        /// <summary>
        /// The variable preco actually holds the quantity. A zero quantity is replaced by one to
        /// avoid dividing by zero, in which case the result is just the net total.
        /// </summary>
        private decimal GetPrecoUnitarioLiquido()
        {
            decimal preco = this.txtProdutoQuantidade.GetDecimalValue();
            if (preco == decimal.Zero)
                preco = decimal.One;

            // The result is rounded to the decimal places configured on the net unit price
            // control. For example, (50 - 5) / 5 = 9.
            return MathUtils.RoundD((this.GetPrecoTotalBruto() - this.txtProdutoDescontoValor.GetDecimalValue()) / preco, this.txtProdutoPrecoUnitarioLiquido.CasasDecimais);
        }

        /// <summary>
        /// Applies the discount percentage to the gross total, and only the gross product is
        /// rounded to two places. For example, a price of 12.5 times a quantity of 4 gives 50.00,
        /// and 7.5% of that gives 3.750.
        /// </summary>
        private decimal GetDescontoValorTotal()
        {
            return (this.txtProdutoDescontoPercentual.GetDecimalValue() / 100) * (this.txtProdutoPrecoUnitarioBruto.GetDecimalValue() * this.txtProdutoQuantidade.GetDecimalValue()).RoundD(2);
        }

        /// <summary>
        /// A zero gross total, from a zero price or quantity, returns zero instead of dividing by
        /// zero.
        /// </summary>
        private decimal GetDescontoPercentualTotal()
        {
            decimal precoTotalBruto = this.GetPrecoTotalBruto();
            if (precoTotalBruto == decimal.Zero)
                return decimal.Zero;

            // The net-to-gross ratio is turned into a percentage and subtracted from 100, then
            // rounded to two places.
            return ((100 - (this.GetPrecoTotalLiquido() * 100) / precoTotalBruto)).RoundD(2);
        }

        /// <summary>
        /// Unrounded product of the gross unit price and quantity controls. GetPrecoTotalLiquido,
        /// GetPrecoUnitarioLiquido and GetDescontoPercentualTotal all build on this value.
        /// </summary>
        private decimal GetPrecoTotalBruto()
        {
            return this.txtProdutoPrecoUnitarioBruto.GetDecimalValue() * this.txtProdutoQuantidade.GetDecimalValue();
        }

        #endregion

        /// <summary>
        /// When quantity changes, the discount value is recomputed from the percentage, and the
        /// totals follow from it. Any error is shown to the user instead of being rethrown.
        /// </summary>
        private void txtProdutoQuantidade_Blur(object sender, DirectEventArgs e)
        {
            try
            {
                // The discount value must be written first because GetPrecoTotalLiquido and
                // GetPrecoUnitarioLiquido read it from the discount control. Changing this order
                // would compute the net prices from the old discount.
                this.txtProdutoDescontoValor.SetTextValue(this.GetDescontoValorTotal(), false);
                this.txtProdutoPrecoTotalLiquido.SetTextValue(this.GetPrecoTotalLiquido(), false);
                this.txtProdutoPrecoUnitarioLiquido.SetTextValue(this.GetPrecoUnitarioLiquido(), false);
                // Taxes are recalculated only after the net price fields hold their new values.
                this.CalcularImpostos(true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Same sequence as the quantity handler: a change to the gross unit price keeps the
        /// discount percentage fixed and recomputes the discount value, the net total, the net unit
        /// price and the taxes, in that order.
        /// </summary>
        private void txtProdutoPrecoBruto_Blur(object sender, DirectEventArgs e)
        {
            try
            {
                this.txtProdutoDescontoValor.SetTextValue(this.GetDescontoValorTotal(), false);
                this.txtProdutoPrecoTotalLiquido.SetTextValue(this.GetPrecoTotalLiquido(), false);
                this.txtProdutoPrecoUnitarioLiquido.SetTextValue(this.GetPrecoUnitarioLiquido(), false);
                this.CalcularImpostos(true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
    }
}
