/*
 * Server-side events for the price-formation page: removing a selected price-formation item and
 * keeping the 'Novo Preço' tab's calculated fields up to date. AddBlurEvents wires three
 * percentage fields to dedicated handlers, each turning a percentage of the typed purchase price
 * into its matching value field. Every other listed field goes to one generic handler that reruns
 * CalcularValoresNovo(false). The recalculate button and the keep-current-price button reuse that
 * same calculation, and the latter then passes control to the confirm handler. Event handlers
 * catch exceptions and show the message as an error notification instead of letting them reach the
 * page.
 */
using DevExpress.Data.Extensions;
using DevExpress.Utils;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Ext.Net;
using FastReport;
using PelnoDex.Business;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using static PelnoDex.Web.UI.Generics.GenericPropertyControl<PelnoDex.Domain.Entities.Operacao.Compra.OperacaoFormacaoPrecoItemPropertyObject, PelnoDex.Domain.Entities.Operacao.Compra.OperacaoFormacaoPrecoItemVO>;
using static PelnoDex.Web.UI.Generics.GenericPropertyControl95;

namespace PelnoDex.Web.Operacoes.Compra
{
	public partial class FrmOperacaoFormacaoPreco : WPGenerica
	{
        #region Eventos
        #region Menus

        /// <summary>
        /// Deletes the item selected in gridFormacoesPreco once the client has confirmed, then
        /// reloads gridFormacoesPreco and gridProdutos so both grids show data read after the
        /// deletion.
        /// </summary>
        private void menuExcluirFormacaoPreco_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The handler goes on only when the client sends the extra parameter "Confirmacao"
                // as the exact string "true"; any other value returns at once with no message.
                if (e.ExtraParams["Confirmacao"] != "true")
                    return;

                // The grid is cast to UcGridPanel to reach its row selection model; a
                // SelectedIndex below zero means no row is selected, so the user is warned and
                // nothing is deleted.
                RowSelectionModel selectionModel = ((UcGridPanel)this.gridFormacoesPreco).RowSelecionModel;
                if (selectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                // The freshly created instance is replaced by whatever FillEntity returns, loaded
                // from the selected record id with an expression list naming ProdutoEmbalagem.Id.
                OperacaoFormacaoPrecoItemVO compraNaoFiscalFormacaoPrecoItem = new OperacaoFormacaoPrecoItemVO();
                compraNaoFiscalFormacaoPrecoItem = EntityUtils.FillEntity(compraNaoFiscalFormacaoPrecoItem, selectionModel.SelectedRecordID, ExpressionList.New(() => compraNaoFiscalFormacaoPrecoItem.ProdutoEmbalagem.Id));
                // The entity loaded above is passed to DeleteSingleOperation as a single deletion.
                EntityUtils.DeleteSingleOperation(compraNaoFiscalFormacaoPrecoItem);

                // The grids are reloaded only after a successful delete; if loading or deleting
                // throws, control jumps to the catch and both grids keep their current rows.
                this.gridFormacoesPreco.Reload();
                this.gridProdutos.Reload();
            }
            catch (Exception ex)
            {
                // Any failure in lookup, delete or reload reaches the user only as this
                // notification text and is not rethrown.
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }
        #endregion
        #region Tab Novo Preço
        /// <summary>
        /// Registra os eventos de Blur dos campos calculados no tabpanel 'Novo Preço'
        /// </summary>
        private void AddBlurEvents()
        {
            // Any exception raised while registering the handlers goes back to the caller
            // unchanged, since the catch only rethrows.
            try
            {
                // Percentuais de FreteEntrada, OutrasDespesasEntrada e DescontoEntrada
                this.txtFreteEntradaPercentualNovo.AddBlur(txtFreteEntradaPercentualNovo_Blur, nameof(OperacaoFormacaoPrecoItemVO.FreteEntradaPercentual));
                // Each AddBlur call pairs a handler with the VO property name taken through
                // nameof, so renaming a property on OperacaoFormacaoPrecoItemVO updates these
                // strings at compile time.
                this.txtOutrasDespesasEntradaPercentualNovo.AddBlur(txtOutrasDespesasEntradaPercentualNovo_Blur, nameof(OperacaoFormacaoPrecoItemVO.OutrasDespesasEntradaPercentual));
                this.txtDescontoEntradaPercentualNovo.AddBlur(txtDescontoEntradaPercentualNovo_Blur, nameof(OperacaoFormacaoPrecoItemVO.DescontoEntradaPercentual));

                // PrecoCompra, FreteEntradaValor, OutrasDespesasEntradaValor e DescontoEntradaValor
                this.txtPrecoCompraNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.PrecoCompra));
                // Value fields use the generic handler rather than a dedicated one, so leaving any
                // of them reruns the full CalcularValoresNovo(false) calculation.
                this.txtFreteEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.FreteEntradaValor));
                this.txtOutrasDespesasEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.OutrasDespesasEntradaValor));
                this.txtDescontoEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.DescontoEntradaValor));

                // AliquotasEntrada
                this.txtAliquotaIcmsEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.AliquotaIcmsEntradaValor));
                // From here to the end of the method every field, covering taxes, costs, margins
                // and suggested prices, is bound to the same generic handler, each with its own
                // property name.
                this.txtIcmsDesoneradoEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.IcmsDesoneradoEntradaValor));
                this.txtAliquotaReducaoIcmsEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.AliquotaReducaoIcmsEntradaValor));
                this.txtAliquotaReducaoIcmsStEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.AliquotaReducaoIcmsStEntradaValor));
                this.txtAliquotaIcmsStEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.AliquotaIcmsStEntradaValor));
                this.txtMvaEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.MvaEntradaValor));
                this.txtPautaEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.PautaEntradaValor));
                this.txtAliquotaIpiEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.AliquotaIpiEntradaValor));
                this.txtAliquotaPisEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.AliquotaPisEntradaValor));
                this.txtAliquotaCofinsEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.AliquotaCofinsEntradaValor));

                // PrecoFatEntrada, FreteFatEntrada, ImpostoFatEntrada e OutrosFatEntrada
                this.txtFreteFaturamentoEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.FreteFaturamentoEntradaValor));
                this.txtImpostosFaturamentoEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.ImpostosFaturamentoEntradaValor));
                this.txtOutrosFaturamentoEntradaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.OutrosFaturamentoEntradaValor));

                // PrecoCusto
                this.txtPrecoCustoNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.PrecoCustoNovo));

                // ImpostoRendaValorNovo, AliquotaCsllValor e AliquotaCppValor
                this.txtImpostoRendaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.ImpostoRendaValorNovo));
                this.txtAliquotaCsllValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.AliquotaCsllValor));
                this.txtAliquotaCppValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.AliquotaCppValor));

                // AliquotasSaida
                this.txtAliquotaIcmsSaidaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.AliquotaIcmsSaidaValor));
                this.txtAliquotaReducaoIcmsSaidaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.AliquotaReducaoIcmsSaidaValor));
                this.txtAliquotaIpiSaidaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.AliquotaIpiSaidaValor));
                this.txtAliquotaPisSaidaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.AliquotaPisSaidaValor));
                this.txtAliquotaCofinsSaidaValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.AliquotaCofinsSaidaValor));

                // PrecoCusto
                this.txtPrecoCustoNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.PrecoCustoNovo));

                // CustoFuncional
                this.txtCustoFuncionalValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.CustoFuncionalValor));
                this.txtCustoFuncionalPercentualNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.CustoFuncionalPercentual));

                // ComissaoValor e ComissaoPercentual
                this.txtComissaoValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.ComissaoValor));
                this.txtComissaoPercentualNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.ComissaoPercentual));

                // LucroValor e LucroPercentual
                this.txtLucroValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.LucroValor));
                this.txtLucroPercentualNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.LucroPercentual));

                // LucroAtacadoValor e LucroAtacadoPercentual
                this.txtLucroAtacadoValorNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.LucroAtacadoValor));
                this.txtLucroAtacadoPercentualNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.LucroAtacadoPercentual));

                // PrecoEquiFiscal
                this.txtPrecoEquilibrioFiscalNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.PrecoEquilibrioFiscalNovo));

                // PrecoEqui
                this.txtPrecoEquilibrioNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.PrecoEquilibrioNovo));

                // Markup
                this.txtMarkUpNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.MarkUpNovo));

                // PrecoSugerido e PrecoAtaSugerido
                this.txtPrecoVendaSugeridoNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.PrecoVendaSugeridoNovo));
                // The suggested wholesale price is the last field registered;
                // btnManterPrecoAtual_Click writes to it and to the suggested sale price.
                this.txtPrecoAtacadoSugeridoNovo.AddBlur(CalcularValoresNovo_GenericBlurEvent, nameof(OperacaoFormacaoPrecoItemVO.PrecoAtacadoSugeridoNovo));
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Recupera o preço de compra digitado pelo usuário
        /// </summary>
        private decimal GetPrecoCompraNovo()
        {
            // Shared by the three percentage handlers as the base amount that each percentage is
            // applied to.
            return this.txtPrecoCompraNovo.GetDecimalValue();
        }

        /// <summary>
        /// Evento de Blur do campo Freste Entrada Percentual
        /// </summary>
        private void txtFreteEntradaPercentualNovo_Blur(object sender, DirectEventArgs e)
        {
            // Executa o cálculo do Valor de Frete para Entrada
            decimal freteEntradaPercentual = this.txtFreteEntradaPercentualNovo.GetDecimalValue();
            // The purchase price is read again on every blur, so the freight value reflects the
            // purchase price currently typed, not the one from the earlier calculation.
            decimal precoCompra = GetPrecoCompraNovo();
            // The percentage is divided by 100 before multiplying; for example, a price of 200
            // with 5 percent gives 200 * 0.05 = 10, which is written to the freight value field.
            this.txtFreteEntradaValorNovo.SetTextValue(precoCompra * (freteEntradaPercentual / 100));
        }

        /// <summary>
        /// Evento de Blur do campo Outras Despesas Entrada Percentual
        /// </summary>
        private void txtOutrasDespesasEntradaPercentualNovo_Blur(object sender, DirectEventArgs e)
        {
            // Executa o cálculo do Valor de Outras Despesas para Entrada
            decimal outrasDespesasEntradaPercentual = this.txtOutrasDespesasEntradaPercentualNovo.GetDecimalValue();
            // Works like the freight handler: only the matching value field is filled, and
            // CalcularValoresNovo is not called here.
            decimal precoCompra = GetPrecoCompraNovo();
            // For example, a purchase price of 150 with 2.5 percent gives 150 * 0.025 = 3.75 in
            // the other-expenses value field.
            this.txtOutrasDespesasEntradaValorNovo.SetTextValue(precoCompra * (outrasDespesasEntradaPercentual / 100));
        }

        /// <summary>
        /// Evento de Blur do campo Desconto Entrada Percentual
        /// </summary>
        private void txtDescontoEntradaPercentualNovo_Blur(object sender, DirectEventArgs e)
        {
            // Executa o cálculo do Valor de Desconto para Entrada
            decimal descontoEntradaPercentual = this.txtDescontoEntradaPercentualNovo.GetDecimalValue();
            // Uses the same base and formula as freight and other expenses.
            decimal precoCompra = GetPrecoCompraNovo();
            // The discount value is written as a positive amount, for example 400 * (10 / 100) =
            // 40, and this method leaves it to other code to apply it.
            this.txtDescontoEntradaValorNovo.SetTextValue(precoCompra * (descontoEntradaPercentual / 100));
        }

        /// <summary>
        /// Puts the previous sale and wholesale prices into the suggested fields, recalculates, and
        /// then confirms the formation in one step.
        /// </summary>
        private void btnManterPrecoAtual_Click(object sender, DirectEventArgs e)
        {
            try
            {
                decimal precoVendaAnterior = this.txtPrecoVendaAnterior.GetDecimalValue();
                // Only a positive previous price is copied, so a zero previous price leaves the
                // current suggested value in place rather than writing zero.
                if (precoVendaAnterior > 0)
                {
                    this.txtPrecoVendaSugeridoNovo.SetTextValue(precoVendaAnterior);
                }

                decimal precoAtacadoAnterior = this.txtPrecoAtacadoAnterior.GetDecimalValue();
                if (precoAtacadoAnterior > 0)
                {
                    this.txtPrecoAtacadoSugeridoNovo.SetTextValue(precoAtacadoAnterior);
                }

                // Recalculation comes before confirmation so that the derived fields match the
                // copied suggested prices when the confirm handler reads the form.
                this.CalcularValoresNovo(false);

                // The confirm handler gets the same sender and event arguments; an exception
                // thrown inside it that reaches this method is caught by the catch below.
                this.btnConfirmarFormacaoPreco_Click(sender, e);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        /// <summary>
        /// Button that runs the same calculation as the blur events on demand, with the same error
        /// handling.
        /// </summary>
        private void btnCalcularValoresNovo_Click(object sender, DirectEventArgs e)
        {
            try
            {
                CalcularValoresNovo(false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        /// <summary>
        /// Evento genérico chamado quando o foco é retirado dos campos
        /// </summary>
        private void CalcularValoresNovo_GenericBlurEvent(object sender, DirectEventArgs e)
        {
            // Shared by nearly every field registered in AddBlurEvents, so each blur runs as an
            // Ext.Net direct event on the server and reruns the whole calculation.
            try
            {
                CalcularValoresNovo(false);
            }
            catch (Exception ex)
            {
                // A failing calculation produces a notification and leaves the fields as they are;
                // the exception does not propagate to the page.
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }
        #endregion
        #endregion
    }
}
