/*
 * Copies one stored price-formation snapshot into the page's read-only "Anterior" fields, so the
 * earlier figures can be shown next to the ones being recalculated. The method reads every value
 * from the FormacaoPrecoVO it is given and writes it to a text control through SetTextValue,
 * always passing false as the second argument. No page state is read or changed other than these
 * controls, so the method can be called again with another snapshot and simply overwrites what is
 * shown.
 */
#region Diretivas
using Veltatec.Api.Client;
using Veltatec.Data.SqlBuilder;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity;
using PelnoDex.Web.UI.Entity.Extensions;
using System.Web;
using UR = PelnoDex.Domain.Entities.Cadastro.Usuario.UsuarioRegras;
using PelnoDex.Web.UI;
using ExtNet = Ext.Net;
using ExtNetControl = Ext.Net.Control;
#endregion

namespace PelnoDex.Web.Operacoes.Compra
{
    public partial class FrmOperacaoFormacaoPreco : WPGenerica
    {
        /// <summary>
        ///     Carrega os valores dos totalizadores da formação de preço anterior a alteração do mvapercentual(Métodos auxiliares)
        /// </summary>
        /// <param name="formacaoPreco">Informações da formação de preço atual</param>
        private void CarregarFormacaoPrecoAnterior(FormacaoPrecoVO formacaoPreco)
        {
            // If formacaoPreco is null, the first property read throws before any control is
            // written. An exception thrown partway through leaves the controls already set holding
            // the new values while the rest keep their old ones.
            try
            {
                //preco compras
                txtPrecoCompraAnterior.SetTextValue(formacaoPreco.PrecoCompra, false);
                // Purchase, cost and sale price each go to two controls: the "Anterior" field and
                // an "AtualDisplayNovo" field. For example, a PrecoCompra of 10.50 puts 10.50 in
                // both txtPrecoCompraAnterior and txtPrecoCompraAtualDisplayNovo.
                txtPrecoCompraAtualDisplayNovo.SetTextValue(formacaoPreco.PrecoCompra, false);

                //preco custo
                txtPrecoCustoAtualDisplayNovo.SetTextValue(formacaoPreco.PrecoCusto, false);

                //preco venda
                txtPrecoVendaAtualDisplayNovo.SetTextValue(formacaoPreco.PrecoVenda, false);

                //frente de entrada
                txtFreteEntradaPercentualAnterior.SetTextValue(formacaoPreco.FreteValorEntradaPercentual, false);
                // Each entry percentage has a matching value field set further down from the
                // property of the same stem, with "Valor" in place of "Percentual". Keep the two
                // blocks in step when adding a component.
                txtOutrasDespesasEntradaPercentualAnterior.SetTextValue(formacaoPreco.OutrasDespesasEntradaPercentual,
                    false);
                txtDescontoEntradaPercentualAnterior.SetTextValue(formacaoPreco.DescontoValorEntradaPercentual, false);
                txtAliquotaIcmsEntradaPercentualAnterior.SetTextValue(formacaoPreco.AliquotaIcmsEntradaPercentual,
                    false);
                txtIcmsDesoneradoEntradaPercentualAnterior.SetTextValue(formacaoPreco.IcmsDesoneradoEntradaPercentual,
                    false);
                // The ICMS ST credit percentage has its own field, separate from the ICMS ST
                // percentage set a few lines below.
                txtAliquotaIcmsStCreditoEntradaPercentualAnterior.SetTextValue(
                    formacaoPreco.AliquotaIcmsStCreditoEntradaPercentual, false);
                txtAliquotaReducaoIcmsEntradaPercentualAnterior.SetTextValue(
                    formacaoPreco.AliquotaReducaoIcmsEntradaPercentual, false);
                txtAliquotaIcmsStEntradaPercentualAnterior.SetTextValue(formacaoPreco.AliquotaIcmsStEntradaPercentual,
                    false);
                // The MVA percentages (entry here, exit in the next block) are the figures the
                // method's summary refers to.
                txtMvaEntradaPercentualAnterior.SetTextValue(formacaoPreco.MvaEntradaPercentual, false);
                txtAliquotaIpiEntradaPercentualAnterior.SetTextValue(formacaoPreco.AliquotaIpiEntradaPercentual, false);
                txtAliquotaPisEntradaPercentualAnterior.SetTextValue(formacaoPreco.AliquotaPisEntradaPercentual, false);
                txtAliquotaCofinsEntradaPercentualAnterior.SetTextValue(
                    formacaoPreco.AliquotaCofinsEntradaPercentual, false);

                //saida
                txtImpostoRendaPercentualAnterior.SetTextValue(formacaoPreco.ImpostoRendaSaidaPercentual, false);
                // The exit block pairs each control with the exit-side property. Income tax is the
                // exception: txtImpostoRendaPercentualAnterior takes ImpostoRendaSaidaPercentual
                // even though the control name has no exit suffix.
                txtAliquotaCsllPercentualAnterior.SetTextValue(formacaoPreco.AliquotaCsllSaidaPercentual, false);
                txtAliquotaCppPercentualAnterior.SetTextValue(formacaoPreco.AliquotaCppSaidaPercentual, false);
                txtAliquotaIcmsSaidaPercentualAnterior.SetTextValue(formacaoPreco.AliquotaIcmsSaidaPercentual, false);
                txtAliquotaReducaoIcmsSaidaPercentualAnterior.SetTextValue(
                    formacaoPreco.AliquotaReducaoIcmsSaidaPercentual, false);
                txtAliquotaIcmsStSaidaPercentualAnterior.SetTextValue(formacaoPreco.AliquotaIcmsStSaidaPercentual,
                    false);
                txtMvaSaidaPercentualAnterior.SetTextValue(formacaoPreco.MvaSaidaPercentual, false);
                txtAliquotaIpiSaidaPercentualAnterior.SetTextValue(formacaoPreco.AliquotaIpiSaidaPercentual, false);
                txtAliquotaPisSaidaPercentualAnterior.SetTextValue(formacaoPreco.AliquotaPisSaidaPercentual, false);
                txtAliquotaCofinsSaidaPercentualAnterior.SetTextValue(formacaoPreco.AliquotaCofinsSaidaPercentual,
                    false);
                // Operating cost, commission, profit and wholesale profit percentages go in this
                // block together with the exit taxes.
                txtCustoFuncionalPercentualAnterior.SetTextValue(formacaoPreco.CustoFuncionalPercentual, false);
                txtComissaoPercentualAnterior.SetTextValue(formacaoPreco.ComissaoSaidaPercentual, false);
                txtLucroPercentualAnterior.SetTextValue(formacaoPreco.LucroPercentual, false);
                txtLucroAtacadoPercentualAnterior.SetTextValue(formacaoPreco.LucroAtacadoPercentual, false);

                //Valores por baixo dos percentuais
                txtFreteEntradaValorAnterior.SetTextValue(formacaoPreco.FreteValorEntradaValor, false);
                txtOutrasDespesasEntradaValorAnterior.SetTextValue(formacaoPreco.OutrasDespesasEntradaValor, false);
                txtDescontoEntradaValorAnterior.SetTextValue(formacaoPreco.DescontoValorEntradaValor, false);
                txtAliquotaIcmsEntradaValorAnterior.SetTextValue(formacaoPreco.AliquotaIcmsEntradaValor, false);
                txtIcmsDesoneradoEntradaValorAnterior.SetTextValue(formacaoPreco.IcmsDesoneradoEntradaValor, false);
                txtAliquotaIcmsStCreditoEntradaValorAnterior.SetTextValue(
                    formacaoPreco.AliquotaIcmsStCreditoEntradaValor, false);
                txtAliquotaReducaoIcmsEntradaValorAnterior.SetTextValue(formacaoPreco.AliquotaReducaoIcmsEntradaValor,
                    false);
                // The ICMS ST reduction, pauta and three billing amounts are set only as values.
                // This method fills no percentage control for them.
                txtAliquotaReducaoIcmsStEntradaValorAnterior.SetTextValue(
                    formacaoPreco.AliquotaReducaoIcmsStEntradaValor, false);
                txtAliquotaIcmsStEntradaValorAnterior.SetTextValue(formacaoPreco.AliquotaIcmsStEntradaValor, false);
                txtMvaEntradaValorAnterior.SetTextValue(formacaoPreco.MvaEntradaValor, false);
                txtPautaEntradaValorAnterior.SetTextValue(formacaoPreco.PautaEntradaValor, false);
                txtAliquotaIpiEntradaValorAnterior.SetTextValue(formacaoPreco.AliquotaIpiEntradaValor, false);
                txtAliquotaPisEntradaValorAnterior.SetTextValue(formacaoPreco.AliquotaPisEntradaValor, false);
                txtAliquotaCofinsEntradaValorAnterior.SetTextValue(formacaoPreco.AliquotaCofinsEntradaValor, false);
                // The three billing amounts (freight, taxes, others) appear only in the entry
                // value block.
                txtFreteFaturamentoEntradaValorAnterior.SetTextValue(formacaoPreco.FreteFaturamentoEntradaValor, false);
                txtImpostosFaturamentoEntradaValorAnterior.SetTextValue(formacaoPreco.ImpostosFaturamentoEntradaValor,
                    false);
                txtOutrosFaturamentoEntradaValorAnterior.SetTextValue(formacaoPreco.OutrosFaturamentoEntradaValor,
                    false);
                // Cost price is written here a second time, from the same PrecoCusto already shown
                // in txtPrecoCustoAtualDisplayNovo, so that it also appears at the end of the
                // entry value column.
                txtPrecoCustoAnterior.SetTextValue(formacaoPreco.PrecoCusto, false);

                // The exit value block starts here. It mirrors the exit percentages, plus the
                // reduction-ST and pauta amounts.
                txtImpostoRendaValorAnterior.SetTextValue(formacaoPreco.ImpostoRendaSaidaValor, false);
                txtAliquotaCsllValorAnterior.SetTextValue(formacaoPreco.AliquotaCsllSaidaValor, false);
                txtAliquotaCppValorAnterior.SetTextValue(formacaoPreco.AliquotaCppSaidaValor, false);
                txtAliquotaIcmsSaidaValorAnterior.SetTextValue(formacaoPreco.AliquotaIcmsSaidaValor, false);
                txtAliquotaReducaoIcmsSaidaValorAnterior.SetTextValue(formacaoPreco.AliquotaReducaoIcmsSaidaValor,
                    false);
                txtAliquotaReducaoIcmsStSaidaValorAnterior.SetTextValue(
                    formacaoPreco.AliquotaReducaoIcmsStSaidaValor, false);
                txtAliquotaIcmsStSaidaValorAnterior.SetTextValue(formacaoPreco.AliquotaIcmsStSaidaValor, false);
                txtMvaSaidaValorAnterior.SetTextValue(formacaoPreco.MvaSaidaValor, false);
                txtPautaSaidaValorAnterior.SetTextValue(formacaoPreco.PautaSaidaValor, false);
                txtAliquotaIpiSaidaValorAnterior.SetTextValue(formacaoPreco.AliquotaIpiSaidaValor, false);
                txtAliquotaPisSaidaValorAnterior.SetTextValue(formacaoPreco.AliquotaPisSaidaValor, false);
                txtAliquotaCofinsSaidaValorAnterior.SetTextValue(formacaoPreco.AliquotaCofinsSaidaValor, false);
                txtCustoFuncionalValorAnterior.SetTextValue(formacaoPreco.CustoFuncionalValor, false);
                txtComissaoValorAnterior.SetTextValue(formacaoPreco.ComissaoSaidaValor, false);
                txtLucroValorAnterior.SetTextValue(formacaoPreco.LucroValor, false);
                txtLucroAtacadoValorAnterior.SetTextValue(formacaoPreco.LucroAtacadoValor, false);
                // Sale price, like cost price, is written a second time, closing the exit value
                // column with the same PrecoVenda shown in txtPrecoVendaAtualDisplayNovo.
                txtPrecoVendaAnterior.SetTextValue(formacaoPreco.PrecoVenda, false);
                // The wholesale minimum quantity and wholesale price are copied as they stand. No
                // check ties one to the other here.
                txtQtdeMinimaPrecoAtacadoAnterior.SetTextValue(formacaoPreco.QtdeMinimaPrecoAtacado, false);
                txtPrecoAtacadoAnterior.SetTextValue(formacaoPreco.PrecoAtacado, false);
                // Both break-even prices, the plain one and the fiscal one, are shown exactly as
                // stored in the snapshot and are not recalculated.
                txtPrecoEquilibrioAnterior.SetTextValue(formacaoPreco.PrecoEquilibrio, false);
                txtPrecoEquilibrioFiscalAnterior.SetTextValue(formacaoPreco.PrecoEquilibrioFiscal, false);

                //MarkUp
                txtMarkUpAnterior.SetTextValue(formacaoPreco.MarkUpPercentual, false);
                // Both markup controls receive the same MarkUpPercentual, so they always show the
                // same number after this call. A markup of 35 appears as 35 in txtMarkUpAnterior
                // and in txtMarkUpPrecoCompraAnterior.
                txtMarkUpPrecoCompraAnterior.SetTextValue(formacaoPreco.MarkUpPercentual, false);
            }
            catch
            {
                throw;
            }
        }
    }
}
