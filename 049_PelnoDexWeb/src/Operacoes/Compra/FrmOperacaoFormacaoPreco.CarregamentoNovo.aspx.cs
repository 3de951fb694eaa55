/*
 * Copies one price-formation result into the page's "Novo" text boxes and resets every "Anterior"
 * text box to zero. CarregarFormacaoPrecoNovo reads a FormacaoPrecoBaseVO field by field and
 * multiplies only the purchase price, cost and Entrada amount fields by an optional proportion
 * factor. It then sets a hidden flag. LimparFormacaoPrecoAnterior writes zero into the matching
 * "Anterior" boxes and leaves the flag and the "Novo" column alone. The two methods share no state
 * beyond the page's controls, and neither one calls the other.
 */
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Veltatec.Base.Utils;
using Veltatec.Web.Services.Lib;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;
using Info = PelnoDex.Business.Info.Info;

namespace PelnoDex.Web.Operacoes.Compra
{
    public partial class FrmOperacaoFormacaoPreco : WPGenerica
    {
        #region Funcoes

        /// <summary>
        /// Fills the "Novo" column from formacaoPrecoBase, scaling a fixed set of money fields by
        /// proporcao and copying everything else unchanged. With the default proporcao of 1, every
        /// box receives exactly the base's value. A null reference base throws at the first read,
        /// before any box has been written. Each write passes changedProperties: false, so a new
        /// field added here should pass it too, to match the rest.
        /// </summary>
        private void CarregarFormacaoPrecoNovo(FormacaoPrecoBaseVO formacaoPrecoBase, decimal proporcao = 1)
        {
            try
            {
                // Purchase price is scaled. For example, PrecoCompra 50 with proporcao 2 shows
                // 100, and proporcao 0 shows 0.
                txtPrecoCompraNovo.SetTextValue(formacaoPrecoBase.PrecoCompra * proporcao, changedProperties: false);
                // Every percentage field, Entrada and Saida alike, is copied without proporcao,
                // because a rate does not change with the quantity the factor represents. A
                // FreteValorEntradaPercentual of 10 stays 10 whatever proporcao is.
                txtFreteEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.FreteValorEntradaPercentual, changedProperties: false);
                txtOutrasDespesasEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.OutrasDespesasEntradaPercentual, changedProperties: false);
                txtDescontoEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.DescontoValorEntradaPercentual, changedProperties: false);
                txtAliquotaReducaoIcmsEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaReducaoIcmsEntradaPercentual, changedProperties: false);
                txtIcmsDesoneradoEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.IcmsDesoneradoEntradaPercentual, changedProperties: false);
                txtAliquotaIcmsEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsEntradaPercentual, changedProperties: false);
                txtAliquotaIcmsStCreditoEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsStCreditoEntradaPercentual, changedProperties: false);
                txtAliquotaReducaoIcmsStEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaReducaoIcmsStEntradaPercentual, changedProperties: false);
                txtAliquotaIcmsStEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsStEntradaPercentual, changedProperties: false);
                txtMvaEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.MvaEntradaPercentual, changedProperties: false);
                txtAliquotaIpiEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaIpiEntradaPercentual, changedProperties: false);
                txtAliquotaPisEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaPisEntradaPercentual, changedProperties: false);
                txtAliquotaCofinsEntradaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaCofinsEntradaPercentual, changedProperties: false);
                // The ImpostoRenda, Csll and Cpp boxes take the base's Saida properties even
                // though their control names carry no Saida suffix. Keep this pairing if these
                // lines are reordered.
                txtImpostoRendaPercentualNovo.SetTextValue(formacaoPrecoBase.ImpostoRendaSaidaPercentual, changedProperties: false);
                txtAliquotaCsllPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaCsllSaidaPercentual, changedProperties: false);
                txtAliquotaCppPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaCppSaidaPercentual, changedProperties: false);
                txtAliquotaIcmsSaidaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsSaidaPercentual, changedProperties: false);
                txtAliquotaReducaoIcmsSaidaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaReducaoIcmsSaidaPercentual, changedProperties: false);
                txtAliquotaIcmsStSaidaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsStSaidaPercentual, changedProperties: false);
                txtMvaSaidaPercentualNovo.SetTextValue(formacaoPrecoBase.MvaSaidaPercentual, changedProperties: false);
                txtAliquotaIpiSaidaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaIpiSaidaPercentual, changedProperties: false);
                txtAliquotaPisSaidaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaPisSaidaPercentual, changedProperties: false);
                txtAliquotaCofinsSaidaPercentualNovo.SetTextValue(formacaoPrecoBase.AliquotaCofinsSaidaPercentual, changedProperties: false);
                txtCustoFuncionalPercentualNovo.SetTextValue(formacaoPrecoBase.CustoFuncionalPercentual, changedProperties: false);
                txtComissaoPercentualNovo.SetTextValue(formacaoPrecoBase.ComissaoSaidaPercentual, changedProperties: false);
                txtLucroPercentualNovo.SetTextValue(formacaoPrecoBase.LucroPercentual, changedProperties: false);
                txtLucroAtacadoPercentualNovo.SetTextValue(formacaoPrecoBase.LucroAtacadoPercentual, changedProperties: false);
                // From here to AliquotaCofinsEntradaValor, each Entrada amount is multiplied by
                // proporcao so it scales with PrecoCompra. For example, FreteValorEntradaValor 5
                // with proporcao 2 becomes 10.
                txtFreteEntradaValorNovo.SetTextValue(formacaoPrecoBase.FreteValorEntradaValor * proporcao, changedProperties: false);
                txtOutrasDespesasEntradaValorNovo.SetTextValue(formacaoPrecoBase.OutrasDespesasEntradaValor * proporcao, changedProperties: false);
                txtDescontoEntradaValorNovo.SetTextValue(formacaoPrecoBase.DescontoValorEntradaValor * proporcao, changedProperties: false);
                txtAliquotaReducaoIcmsEntradaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaReducaoIcmsEntradaValor * proporcao, changedProperties: false);
                txtAliquotaIcmsEntradaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsEntradaValor * proporcao, changedProperties: false);
                txtIcmsDesoneradoEntradaValorNovo.SetTextValue(formacaoPrecoBase.IcmsDesoneradoEntradaValor * proporcao, changedProperties: false);
                txtAliquotaIcmsStCreditoEntradaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsStCreditoEntradaValor * proporcao, changedProperties: false);
                txtAliquotaReducaoIcmsStEntradaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaReducaoIcmsStEntradaValor * proporcao, changedProperties: false);
                txtAliquotaIcmsStEntradaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsStEntradaValor * proporcao, changedProperties: false);
                txtMvaEntradaValorNovo.SetTextValue(formacaoPrecoBase.MvaEntradaValor * proporcao, changedProperties: false);
                // PautaEntradaValor is copied unscaled, unlike the Entrada amounts on either side
                // of it. With proporcao 2 it keeps the base's figure.
                txtPautaEntradaValorNovo.SetTextValue(formacaoPrecoBase.PautaEntradaValor, changedProperties: false);
                txtAliquotaIpiEntradaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaIpiEntradaValor * proporcao, changedProperties: false);
                txtAliquotaPisEntradaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaPisEntradaValor * proporcao, changedProperties: false);
                txtAliquotaCofinsEntradaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaCofinsEntradaValor * proporcao, changedProperties: false);
                // The three FaturamentoEntrada amounts are copied without proporcao, so they keep
                // the base's totals while the Entrada amounts above are scaled.
                txtFreteFaturamentoEntradaValorNovo.SetTextValue(formacaoPrecoBase.FreteFaturamentoEntradaValor, changedProperties: false);
                txtImpostosFaturamentoEntradaValorNovo.SetTextValue(formacaoPrecoBase.ImpostosFaturamentoEntradaValor, changedProperties: false);
                txtOutrosFaturamentoEntradaValorNovo.SetTextValue(formacaoPrecoBase.OutrosFaturamentoEntradaValor, changedProperties: false);
                // PrecoCusto is scaled like PrecoCompra. It is the last field multiplied by
                // proporcao, and every box written after this line takes the base value as it is.
                txtPrecoCustoNovo.SetTextValue(formacaoPrecoBase.PrecoCusto * proporcao, changedProperties: false);
                // Saida amounts are copied unscaled. With proporcao 2, PrecoCusto doubles while
                // values such as AliquotaIcmsSaidaValor and ComissaoSaidaValor keep the base's
                // numbers.
                txtImpostoRendaValorNovo.SetTextValue(formacaoPrecoBase.ImpostoRendaSaidaValor, changedProperties: false);
                txtAliquotaCsllValorNovo.SetTextValue(formacaoPrecoBase.AliquotaCsllSaidaValor, changedProperties: false);
                txtAliquotaCppValorNovo.SetTextValue(formacaoPrecoBase.AliquotaCppSaidaValor, changedProperties: false);
                txtAliquotaIcmsSaidaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsSaidaValor, changedProperties: false);
                txtAliquotaReducaoIcmsSaidaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaReducaoIcmsSaidaValor, changedProperties: false);
                // AliquotaReducaoIcmsStSaidaValor has a value box here but no matching percentage
                // box among the Saida percentage writes above.
                txtAliquotaReducaoIcmsStSaidaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaReducaoIcmsStSaidaValor, changedProperties: false);
                txtAliquotaIcmsStSaidaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsStSaidaValor, changedProperties: false);
                txtMvaSaidaValorNovo.SetTextValue(formacaoPrecoBase.MvaSaidaValor, changedProperties: false);
                txtPautaSaidaValorNovo.SetTextValue(formacaoPrecoBase.PautaSaidaValor, changedProperties: false);
                txtAliquotaIpiSaidaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaIpiSaidaValor, changedProperties: false);
                txtAliquotaPisSaidaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaPisSaidaValor, changedProperties: false);
                txtAliquotaCofinsSaidaValorNovo.SetTextValue(formacaoPrecoBase.AliquotaCofinsSaidaValor, changedProperties: false);
                txtCustoFuncionalValorNovo.SetTextValue(formacaoPrecoBase.CustoFuncionalValor, changedProperties: false);
                txtComissaoValorNovo.SetTextValue(formacaoPrecoBase.ComissaoSaidaValor, changedProperties: false);
                // LucroValor and LucroAtacadoValor are taken as the base computed them and are not
                // rescaled, even when PrecoCusto was multiplied.
                txtLucroValorNovo.SetTextValue(formacaoPrecoBase.LucroValor, changedProperties: false);
                txtLucroAtacadoValorNovo.SetTextValue(formacaoPrecoBase.LucroAtacadoValor, changedProperties: false);
                // PrecoVenda, PrecoAtacado and the two PrecoEquilibrio values come straight from
                // the base. With proporcao other than 1, these prices therefore stay at the base's
                // level while cost and purchase price move.
                txtPrecoVendaNovo.SetTextValue(formacaoPrecoBase.PrecoVenda, changedProperties: false);
                // The minimum quantity for the PrecoAtacado price is a count, not an amount, and
                // is copied as is.
                txtQtdeMinimaPrecoAtacadoNovo.SetTextValue(formacaoPrecoBase.QtdeMinimaPrecoAtacado, changedProperties: false);
                txtPrecoAtacadoNovo.SetTextValue(formacaoPrecoBase.PrecoAtacado, changedProperties: false);
                txtPrecoEquilibrioNovo.SetTextValue(formacaoPrecoBase.PrecoEquilibrio, changedProperties: false);
                txtPrecoEquilibrioFiscalNovo.SetTextValue(formacaoPrecoBase.PrecoEquilibrioFiscal, changedProperties: false);
                // Both markup percentages are copied unscaled, like the other percentage fields.
                txtMarkUpNovo.SetTextValue(formacaoPrecoBase.MarkUpPercentual, changedProperties: false);
                txtMarkUpPrecoCompraNovo.SetTextValue(formacaoPrecoBase.MarkUpPrecoCompraPercentual, changedProperties: false);
                // This flag is set only after every box above was written without an exception. An
                // exception partway through leaves some boxes filled and the flag not updated. The
                // value written is the integer form of true produced by ConvertibleUtils.
                hiddenIsValoresCalculadosNovo.StatelessValue = ConvertibleUtils.ToInteger(true);
            }
            catch
            {
                // Rethrows the original exception unchanged, so the caller sees the failing write,
                // and boxes written before it keep their new text.
                throw;
            }
        }

        /// <summary>
        /// Zeroes the "Anterior" column box by box, passing changedProperties: false as the "Novo"
        /// loader does. It does not touch hiddenIsValoresCalculadosNovo or any "Novo" box, so it
        /// can run before or after CarregarFormacaoPrecoNovo without undoing it.
        /// </summary>
        private void LimparFormacaoPrecoAnterior()
        {
            try
            {
                // Writes a numeric 0 rather than empty text, so each box shows zero after
                // clearing.
                txtPrecoCompraAnterior.SetTextValue(0, changedProperties: false);
                txtFreteEntradaPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtOutrasDespesasEntradaPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtDescontoEntradaPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaIcmsEntradaPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtIcmsDesoneradoEntradaPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaIcmsStCreditoEntradaPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaReducaoIcmsEntradaPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaReducaoIcmsStEntradaPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaIcmsStEntradaPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtMvaEntradaPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtPautaEntradaValorAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaIpiEntradaPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaPisEntradaPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaCofinsEntradaPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtFreteFaturamentoEntradaValorAnterior.SetTextValue(0, changedProperties: false);
                txtImpostosFaturamentoEntradaValorAnterior.SetTextValue(0, changedProperties: false);
                txtOutrosFaturamentoEntradaValorAnterior.SetTextValue(0, changedProperties: false);
                txtPrecoCustoAnterior.SetTextValue(0, changedProperties: false);
                txtImpostoRendaPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaCsllPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaCppPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaIcmsSaidaPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaReducaoIcmsSaidaPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaIcmsStSaidaPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtMvaSaidaPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtPautaSaidaValorAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaIpiSaidaPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaPisSaidaPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaCofinsSaidaPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtCustoFuncionalPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtComissaoPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtLucroPercentualAnterior.SetTextValue(0, changedProperties: false);
                txtLucroAtacadoPercentualAnterior.SetTextValue(0, changedProperties: false);
                // From here on the Entrada amount boxes are zeroed, mirroring the scaled and
                // unscaled Entrada values that the "Novo" loader fills.
                txtFreteEntradaValorAnterior.SetTextValue(0, changedProperties: false);
                txtOutrasDespesasEntradaValorAnterior.SetTextValue(0, changedProperties: false);
                txtDescontoEntradaValorAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaIcmsEntradaValorAnterior.SetTextValue(0, changedProperties: false);
                txtIcmsDesoneradoEntradaValorAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaIcmsStCreditoEntradaValorAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaReducaoIcmsEntradaValorAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaReducaoIcmsStEntradaValorAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaIcmsStEntradaValorAnterior.SetTextValue(0, changedProperties: false);
                txtMvaEntradaValorAnterior.SetTextValue(0, changedProperties: false);
                txtPautaEntradaValorAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaIpiEntradaValorAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaPisEntradaValorAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaCofinsEntradaValorAnterior.SetTextValue(0, changedProperties: false);
                txtPrecoCustoAnterior.SetTextValue(0, changedProperties: false);
                // The ImpostoRenda, Csll and Cpp value boxes are cleared together with the Saida
                // amount boxes that follow.
                txtImpostoRendaValorAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaCsllValorAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaCppValorAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaIcmsSaidaValorAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaReducaoIcmsSaidaValorAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaReducaoIcmsStSaidaValorAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaIcmsStSaidaValorAnterior.SetTextValue(0, changedProperties: false);
                txtMvaSaidaValorAnterior.SetTextValue(0, changedProperties: false);
                txtPautaSaidaValorAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaIpiSaidaValorAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaPisSaidaValorAnterior.SetTextValue(0, changedProperties: false);
                txtAliquotaCofinsSaidaValorAnterior.SetTextValue(0, changedProperties: false);
                txtCustoFuncionalValorAnterior.SetTextValue(0, changedProperties: false);
                txtComissaoValorAnterior.SetTextValue(0, changedProperties: false);
                txtLucroValorAnterior.SetTextValue(0, changedProperties: false);
                txtLucroAtacadoValorAnterior.SetTextValue(0, changedProperties: false);
                // The price, atacado quantity, equilibrium and markup boxes are reset as well, so
                // after this call no "Anterior" figure from an earlier load stays visible.
                txtPrecoVendaAnterior.SetTextValue(0, changedProperties: false);
                txtQtdeMinimaPrecoAtacadoAnterior.SetTextValue(0, changedProperties: false);
                txtPrecoAtacadoAnterior.SetTextValue(0, changedProperties: false);
                txtPrecoEquilibrioAnterior.SetTextValue(0, changedProperties: false);
                txtPrecoEquilibrioFiscalAnterior.SetTextValue(0, changedProperties: false);
                txtMarkUpAnterior.SetTextValue(0, changedProperties: false);
                txtMarkUpPrecoCompraAnterior.SetTextValue(0, changedProperties: false);
            }
            catch
            {
                // Rethrows unchanged, so a failure leaves the boxes before the failing one at zero
                // and the rest as they were.
                throw;
            }
        }
        #endregion

    }
}
