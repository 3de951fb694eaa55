/*
 * Loads a full price formation for one product packaging into the price formation window. It reads
 * the packaging, passes its tax rule to the browser, shows the company's total stock and reads the
 * purchase item from an encrypted hidden field. It then loads the current formation from the
 * company's default price table and looks for a formation already saved for this operation. From
 * these it builds a new formation whose entry (purchase) fields and exit (sale) fields come from
 * different sources. Fresh formations get a packaging-size adjustment, a lower-price warning and a
 * sale price recalculation, while saved ones are shown as stored.
 */
using System;
using System.Drawing;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Relatorio;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Enum;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;


namespace PelnoDex.Web.Operacoes.Compra
{
    public partial class FrmOperacaoFormacaoPreco : WPGenerica
    {
		#region Methods
		/// <summary>
		/// Rebuilds both the current and the new price formation panels for one packaging. When
		/// selectedValue is omitted, the packaging key comes from the packaging combo, so callers
		/// that react to a combo change can pass the new value before the combo reflects it.
		/// </summary>
		private void ProcessarCarregamentoPrecoCompleto(string selectedValue = null)
		{
			// The ?? keeps an explicit argument and falls back to the combo's selected value only
			// when no argument is given.
			selectedValue = selectedValue ?? cmbEmbalagens.SelectedItem.Value;

			ProdutoEmbalagemVO embalagemSelecionada = new ProdutoEmbalagemVO();
			// Loads only the listed paths of the packaging whose key is selectedValue. Later steps
			// read RegraTributaria and CstIcmsSaida from this result, so the key is expected to
			// match a packaging that carries a tax rule.
			embalagemSelecionada = EntityUtils.GetEntityByCriteria<ProdutoEmbalagemVO>(embalagemSelecionada
				, ExpressionList.New(() => embalagemSelecionada.Id
						, () => embalagemSelecionada.QtdeEmbalagem
						, () => embalagemSelecionada.Comissao
						, () => embalagemSelecionada.Descricao
						, () => embalagemSelecionada.Produto.Descricao
						, () => embalagemSelecionada.ProdutoUnidade.Sigla
						, () => embalagemSelecionada.Produto.ComissaoNaVendaPercentual
						, () => embalagemSelecionada.RegraTributaria.Id
						, () => embalagemSelecionada.RegraTributaria.CstIcmsSaida.Id
						, () => embalagemSelecionada.Produto.ProdutoEmbalagemTributavel.Id
					)
				, DetachedCriteria.NewFromKeys(embalagemSelecionada, selectedValue)
			);
			// Fills the packaging search field with the loaded entity directly, without running
			// its search.
			txtProdutoEmbalagem.SearchEntityWithoutSearch(embalagemSelecionada);
			// Sets RegraTributariaId as a property on the client-side control so browser code can
			// read it. The id is converted to an integer, so it is written as a bare number.
			ControlUtils.Call(String.Format("{0}.RegraTributariaId = {1};", txtProdutoEmbalagem.ClientID, embalagemSelecionada.RegraTributaria.Id.ToInteger()));
			// The CST id is wrapped in single quotes here, so the client receives it as a string
			// rather than a number.
			ControlUtils.Call(String.Format("{0}.CstIcmsSaida = '{1}';", txtProdutoEmbalagem.ClientID, embalagemSelecionada.RegraTributaria.CstIcmsSaida.Id));

			// The logged company selects the default price table used for the current formation
			// lookup and the company whose stock is totalled.
			EmpresaVW empresaLogada = PageUtils.GetEmpresaVWLogada(this.Page);
			TabelaPrecoVO tabelaPrecoPadrao = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresaLogada);

			decimal estoqueTotal = ProdutoBusiness.GetEstoqueTotal(empresaLogada, embalagemSelecionada);
			// Shows the stock total for the selected packaging and this company in the
			// new-formation panel.
			txtEstoqueAtualDisplayNovo.SetTextValue(estoqueTotal);

			CompraNaoFiscalItemVO compraNaoFiscalItem = new CompraNaoFiscalItemVO();
			// Rebuilds the purchase item from the decrypted hidden field, filling only the listed
			// paths. Its packaging can differ from the selected one, and its QtdeEmbalagem becomes
			// the divisor of the price multiplier below.
			compraNaoFiscalItem = EntityUtils.FillEntity(compraNaoFiscalItem, hiddenOperacaoItemNovo.StatelessValue.FormatString().Decrypt(), ExpressionList.New(() => compraNaoFiscalItem
				, () => compraNaoFiscalItem.ProdutoEmbalagem.Id
				, () => compraNaoFiscalItem.ProdutoEmbalagem.Descricao
				, () => compraNaoFiscalItem.ProdutoEmbalagem.QtdeEmbalagem
				, () => compraNaoFiscalItem.ProdutoEmbalagem.ProdutoUnidade.Sigla
				, () => compraNaoFiscalItem.ProdutoEmbalagem.Produto.Id
				, () => compraNaoFiscalItem.ProdutoEmbalagem.Produto.Descricao
				, () => compraNaoFiscalItem.ProdutoEmbalagem.RegraTributaria.Id));

			// Both panels are cleared before anything is loaded, so values from an earlier
			// packaging do not remain when the new source has no value for a field.
			LimparFormacaoPrecoAnterior();
            LimparFormacaoPrecoNovo();

            FormacaoPrecoVO formacaoPrecoAnterior = new FormacaoPrecoVO();
            // Current formation for the default price table and the selected packaging. It stays
            // null when none exists, and the title, the exit defaults and the price warning all
            // branch on that.
            formacaoPrecoAnterior = EntityUtils.GetEntityByCriteria<FormacaoPrecoVO>(formacaoPrecoAnterior, 
				ExpressionList.New(() => formacaoPrecoAnterior),
                DetachedCriteria.New(() => formacaoPrecoAnterior.TabelaPreco.Id == tabelaPrecoPadrao.Id, () => formacaoPrecoAnterior.ProdutoEmbalagem.Id == embalagemSelecionada.Id));

            // Base derived from the purchase item. It is the fallback source for the entry fields
            // when no saved formation exists for this operation.
            FormacaoPrecoBaseVO formacaoPrecoBaseAnterior = GetFormacaoPrecoBase(compraNaoFiscalItem);

            FormacaoPrecoBaseVO formacaoPrecoBaseAtual;

            OperacaoFormacaoPrecoVO operacaoFormacaoPreco = new OperacaoFormacaoPrecoVO();
            // The operation's key comes from another encrypted hidden field, so it survives
            // between requests.
            operacaoFormacaoPreco.SetPrimaryKey(hiddenOperacaoOrigemPrimaryKey.StatelessValue.FormatString().Decrypt());

            // This item is built only to produce its PrimaryKey. The key is composed from the
            // operation, the default price table and the selected packaging.
            OperacaoFormacaoPrecoItemVO operacaoFormacaoPrecoItemVO = new OperacaoFormacaoPrecoItemVO();
            operacaoFormacaoPrecoItemVO.OperacaoFormacaoPreco = operacaoFormacaoPreco;
            operacaoFormacaoPrecoItemVO.TabelaPreco = tabelaPrecoPadrao;
            operacaoFormacaoPrecoItemVO.ProdutoEmbalagem = embalagemSelecionada;

            string key = operacaoFormacaoPrecoItemVO.PrimaryKey;
            // A non-null result means a formation was already saved for this operation, price
            // table and packaging. It then supplies both the entry and the exit side, and the
            // multiplier, the warning and the recalculation below are skipped.
            OperacaoFormacaoPrecoItemVO operacaoEntradaFormacaoPreco = GetCompraNaoFiscalFormacaoPrecoItem(key, null);
            formacaoPrecoBaseAtual = operacaoEntradaFormacaoPreco;

            if (formacaoPrecoAnterior != null)
            {
                // The title shows the current sale price rendered as a bold, black, 14-point
                // decimal, and the current formation fills the left panel.
                windowProduto.Title = String.Format("Formação de Preço - Preço Atual: {0}", new CustomTextRenderer()
                    {
                        FontSize = 14, 
                        FontWeight = FontWeight.Bold, 
                        TextRenderer = new DoubleRenderer(null), 
                        Color = ColorTranslator.FromHtml("#000000")
                    }.Print(formacaoPrecoAnterior.PrecoVenda));
                CarregarFormacaoPrecoAnterior(formacaoPrecoAnterior);
            }
            else
            {
                windowProduto.Title = String.Format("Formação de Preço");
            }

            // No saved formation exists, so the exit base is built fresh. Tax rates come from the
            // tax rule of the purchase item's packaging, not from the selected packaging.
            if (formacaoPrecoBaseAtual == null)
            {
                RegraTributariaVO regraTributaria = new RegraTributariaVO();
                regraTributaria = EntityUtils.GetEntityByCriteria<RegraTributariaVO>(regraTributaria,
                    ExpressionList.New(() => regraTributaria),
                    DetachedCriteria.New(() => regraTributaria.Id == compraNaoFiscalItem.ProdutoEmbalagem.RegraTributaria.Id));

                formacaoPrecoBaseAtual = new FormacaoPrecoBaseVO();
                formacaoPrecoBaseAtual.AliquotaIcmsSaidaPercentual = regraTributaria.AliquotaIcmsSaida;
                formacaoPrecoBaseAtual.AliquotaReducaoIcmsSaidaPercentual = regraTributaria.AliquotaReducaoIcmsSaida;
                formacaoPrecoBaseAtual.AliquotaReducaoIcmsStSaidaPercentual = regraTributaria.AliquotaReducaoIcmsStSaida;
                formacaoPrecoBaseAtual.AliquotaIcmsStSaidaPercentual = regraTributaria.AliquotaIcmsStSaida;
                formacaoPrecoBaseAtual.MvaSaidaPercentual = regraTributaria.MvaSaida;
                formacaoPrecoBaseAtual.AliquotaIpiSaidaPercentual = regraTributaria.AliquotaIpiSaida;
                formacaoPrecoBaseAtual.AliquotaPisSaidaPercentual = regraTributaria.AliquotaPisSaida;
                formacaoPrecoBaseAtual.AliquotaCofinsSaidaPercentual = regraTributaria.AliquotaCofinsSaida;

                // With a current formation, the cost, commission and profit percentages carry over
                // from it, along with the wholesale profit and minimum wholesale quantity.
                if (formacaoPrecoAnterior != null)
                {
                    formacaoPrecoBaseAtual.CustoFuncionalPercentual = formacaoPrecoAnterior.CustoFuncionalPercentual;
                    formacaoPrecoBaseAtual.ComissaoSaidaPercentual = formacaoPrecoAnterior.ComissaoSaidaPercentual;
                    formacaoPrecoBaseAtual.LucroPercentual = formacaoPrecoAnterior.LucroPercentual;
                    formacaoPrecoBaseAtual.LucroAtacadoPercentual = formacaoPrecoAnterior.LucroAtacadoPercentual;
                    formacaoPrecoBaseAtual.QtdeMinimaPrecoAtacado = formacaoPrecoAnterior.QtdeMinimaPrecoAtacado;
                }
                else
                {
                    // Without a current formation, the percentages come from the default price
                    // table. The wholesale fields keep the defaults of a new FormacaoPrecoBaseVO.
                    formacaoPrecoBaseAtual.CustoFuncionalPercentual = tabelaPrecoPadrao.CustoFuncionalPercentual;
                    formacaoPrecoBaseAtual.ComissaoSaidaPercentual = tabelaPrecoPadrao.ComissaoPercentual;
                    formacaoPrecoBaseAtual.LucroPercentual = tabelaPrecoPadrao.LucroPercentual;
                }
            }

            // Sets the entry source in order of precedence: a saved formation first, then the
            // purchase-derived base, then an empty base. For example, with no saved formation and
            // a null purchase base, every entry field copies a new object's defaults.
            formacaoPrecoBaseAnterior = operacaoEntradaFormacaoPreco ?? formacaoPrecoBaseAnterior ?? new FormacaoPrecoBaseVO();

            // Entry fields through OutrosFaturamentoEntradaValor are copied from the entry source,
            // while the fields from ImpostoRendaSaidaPercentual on come from the exit base. When a
            // saved formation exists, both sources are that same object.
            OperacaoFormacaoPrecoItemVO formacaoPrecoNovoVO = new OperacaoFormacaoPrecoItemVO();
            formacaoPrecoNovoVO.PrecoCompra = formacaoPrecoBaseAnterior.PrecoCompra;
            formacaoPrecoNovoVO.FreteValorEntradaPercentual = formacaoPrecoBaseAnterior.FreteValorEntradaPercentual;
            formacaoPrecoNovoVO.OutrasDespesasEntradaPercentual = formacaoPrecoBaseAnterior.OutrasDespesasEntradaPercentual;
            formacaoPrecoNovoVO.DescontoValorEntradaPercentual = formacaoPrecoBaseAnterior.DescontoValorEntradaPercentual;
            formacaoPrecoNovoVO.AliquotaIcmsEntradaPercentual = formacaoPrecoBaseAnterior.AliquotaIcmsEntradaPercentual;
            formacaoPrecoNovoVO.IcmsDesoneradoEntradaPercentual = formacaoPrecoBaseAnterior.IcmsDesoneradoEntradaPercentual;
            formacaoPrecoNovoVO.AliquotaIcmsStCreditoEntradaPercentual = formacaoPrecoBaseAnterior.AliquotaIcmsStCreditoEntradaPercentual;
            formacaoPrecoNovoVO.AliquotaReducaoIcmsEntradaPercentual = formacaoPrecoBaseAnterior.AliquotaReducaoIcmsEntradaPercentual;
            formacaoPrecoNovoVO.AliquotaReducaoIcmsStEntradaPercentual = formacaoPrecoBaseAnterior.AliquotaReducaoIcmsStEntradaPercentual;
            formacaoPrecoNovoVO.AliquotaIcmsStEntradaPercentual = formacaoPrecoBaseAnterior.AliquotaIcmsStEntradaPercentual;
            formacaoPrecoNovoVO.MvaEntradaPercentual = formacaoPrecoBaseAnterior.MvaEntradaPercentual;
            formacaoPrecoNovoVO.PautaEntradaValor = formacaoPrecoBaseAnterior.PautaEntradaValor;
            formacaoPrecoNovoVO.AliquotaIpiEntradaPercentual = formacaoPrecoBaseAnterior.AliquotaIpiEntradaPercentual;
            formacaoPrecoNovoVO.AliquotaPisEntradaPercentual = formacaoPrecoBaseAnterior.AliquotaPisEntradaPercentual;
            formacaoPrecoNovoVO.AliquotaCofinsEntradaPercentual = formacaoPrecoBaseAnterior.AliquotaCofinsEntradaPercentual;
            formacaoPrecoNovoVO.PrecoCusto = formacaoPrecoBaseAnterior.PrecoCusto;
            formacaoPrecoNovoVO.FreteValorEntradaValor = formacaoPrecoBaseAnterior.FreteValorEntradaValor;
            formacaoPrecoNovoVO.OutrasDespesasEntradaValor = formacaoPrecoBaseAnterior.OutrasDespesasEntradaValor;
            formacaoPrecoNovoVO.DescontoValorEntradaValor = formacaoPrecoBaseAnterior.DescontoValorEntradaValor;
            formacaoPrecoNovoVO.AliquotaIcmsEntradaValor = formacaoPrecoBaseAnterior.AliquotaIcmsEntradaValor;
            formacaoPrecoNovoVO.IcmsDesoneradoEntradaValor = formacaoPrecoBaseAnterior.IcmsDesoneradoEntradaValor;
            formacaoPrecoNovoVO.AliquotaIcmsStCreditoEntradaValor = formacaoPrecoBaseAnterior.AliquotaIcmsStCreditoEntradaValor;
            formacaoPrecoNovoVO.AliquotaReducaoIcmsEntradaValor = formacaoPrecoBaseAnterior.AliquotaReducaoIcmsEntradaValor;
            formacaoPrecoNovoVO.AliquotaReducaoIcmsStEntradaValor = formacaoPrecoBaseAnterior.AliquotaReducaoIcmsStEntradaValor;
            formacaoPrecoNovoVO.AliquotaIcmsStEntradaValor = formacaoPrecoBaseAnterior.AliquotaIcmsStEntradaValor;
            formacaoPrecoNovoVO.MvaEntradaValor = formacaoPrecoBaseAnterior.MvaEntradaValor;
            formacaoPrecoNovoVO.PautaEntradaValor = formacaoPrecoBaseAnterior.PautaEntradaValor;
            formacaoPrecoNovoVO.AliquotaIpiEntradaValor = formacaoPrecoBaseAnterior.AliquotaIpiEntradaValor;
            formacaoPrecoNovoVO.AliquotaPisEntradaValor = formacaoPrecoBaseAnterior.AliquotaPisEntradaValor;
            formacaoPrecoNovoVO.AliquotaCofinsEntradaValor = formacaoPrecoBaseAnterior.AliquotaCofinsEntradaValor;
            formacaoPrecoNovoVO.FreteFaturamentoEntradaValor = formacaoPrecoBaseAnterior.FreteFaturamentoEntradaValor;
            formacaoPrecoNovoVO.ImpostosFaturamentoEntradaValor = formacaoPrecoBaseAnterior.ImpostosFaturamentoEntradaValor;
            formacaoPrecoNovoVO.OutrosFaturamentoEntradaValor = formacaoPrecoBaseAnterior.OutrosFaturamentoEntradaValor;
            formacaoPrecoNovoVO.PrecoCusto = formacaoPrecoBaseAnterior.PrecoCusto;
            // The exit side starts here. Income tax, CSLL and CPP are not set in the fresh base
            // built above, so for a new formation they keep that object's defaults.
            formacaoPrecoNovoVO.ImpostoRendaSaidaPercentual = formacaoPrecoBaseAtual.ImpostoRendaSaidaPercentual;
            formacaoPrecoNovoVO.AliquotaCsllSaidaPercentual = formacaoPrecoBaseAtual.AliquotaCsllSaidaPercentual;
            formacaoPrecoNovoVO.AliquotaCppSaidaPercentual = formacaoPrecoBaseAtual.AliquotaCppSaidaPercentual;
            formacaoPrecoNovoVO.AliquotaIcmsSaidaPercentual = formacaoPrecoBaseAtual.AliquotaIcmsSaidaPercentual;
            formacaoPrecoNovoVO.AliquotaReducaoIcmsSaidaPercentual = formacaoPrecoBaseAtual.AliquotaReducaoIcmsSaidaPercentual;
            formacaoPrecoNovoVO.AliquotaReducaoIcmsStSaidaPercentual = formacaoPrecoBaseAtual.AliquotaReducaoIcmsStSaidaPercentual;
            formacaoPrecoNovoVO.AliquotaIcmsStSaidaPercentual = formacaoPrecoBaseAtual.AliquotaIcmsStSaidaPercentual;
            formacaoPrecoNovoVO.MvaSaidaPercentual = formacaoPrecoBaseAtual.MvaSaidaPercentual;
            formacaoPrecoNovoVO.AliquotaIpiSaidaPercentual = formacaoPrecoBaseAtual.AliquotaIpiSaidaPercentual;
            formacaoPrecoNovoVO.AliquotaPisSaidaPercentual = formacaoPrecoBaseAtual.AliquotaPisSaidaPercentual;
            formacaoPrecoNovoVO.AliquotaCofinsSaidaPercentual = formacaoPrecoBaseAtual.AliquotaCofinsSaidaPercentual;
            formacaoPrecoNovoVO.CustoFuncionalPercentual = formacaoPrecoBaseAtual.CustoFuncionalPercentual;
            formacaoPrecoNovoVO.ComissaoSaidaPercentual = formacaoPrecoBaseAtual.ComissaoSaidaPercentual;
            formacaoPrecoNovoVO.LucroPercentual = formacaoPrecoBaseAtual.LucroPercentual;
            formacaoPrecoNovoVO.LucroAtacadoPercentual = formacaoPrecoBaseAtual.LucroAtacadoPercentual;
            formacaoPrecoNovoVO.ImpostoRendaSaidaValor = formacaoPrecoBaseAtual.ImpostoRendaSaidaValor;
            formacaoPrecoNovoVO.AliquotaCsllSaidaValor = formacaoPrecoBaseAtual.AliquotaCsllSaidaValor;
            formacaoPrecoNovoVO.AliquotaCppSaidaValor = formacaoPrecoBaseAtual.AliquotaCppSaidaValor;
            formacaoPrecoNovoVO.AliquotaIcmsSaidaValor = formacaoPrecoBaseAtual.AliquotaIcmsSaidaValor;
            formacaoPrecoNovoVO.AliquotaReducaoIcmsSaidaValor = formacaoPrecoBaseAtual.AliquotaReducaoIcmsSaidaValor;
            formacaoPrecoNovoVO.AliquotaReducaoIcmsStSaidaValor = formacaoPrecoBaseAtual.AliquotaReducaoIcmsStSaidaValor;
            formacaoPrecoNovoVO.AliquotaIcmsStSaidaValor = formacaoPrecoBaseAtual.AliquotaIcmsStSaidaValor;
            formacaoPrecoNovoVO.MvaSaidaValor = formacaoPrecoBaseAtual.MvaSaidaValor;
            formacaoPrecoNovoVO.PautaSaidaValor = formacaoPrecoBaseAtual.PautaSaidaValor;
            formacaoPrecoNovoVO.AliquotaIpiSaidaValor = formacaoPrecoBaseAtual.AliquotaIpiSaidaValor;
            formacaoPrecoNovoVO.AliquotaPisSaidaValor = formacaoPrecoBaseAtual.AliquotaPisSaidaValor;
            formacaoPrecoNovoVO.AliquotaCofinsSaidaValor = formacaoPrecoBaseAtual.AliquotaCofinsSaidaValor;
            formacaoPrecoNovoVO.CustoFuncionalValor = formacaoPrecoBaseAtual.CustoFuncionalValor;
            formacaoPrecoNovoVO.ComissaoSaidaValor = formacaoPrecoBaseAtual.ComissaoSaidaValor;
            formacaoPrecoNovoVO.LucroValor = formacaoPrecoBaseAtual.LucroValor;
            formacaoPrecoNovoVO.LucroAtacadoValor = formacaoPrecoBaseAtual.LucroAtacadoValor;
            // Sale price, wholesale price, break-even prices and markups are copied as they are.
            // For a new formation they are recomputed by CalcularValoresNovo at the end.
            formacaoPrecoNovoVO.PrecoVenda = formacaoPrecoBaseAtual.PrecoVenda;
            formacaoPrecoNovoVO.QtdeMinimaPrecoAtacado = formacaoPrecoBaseAtual.QtdeMinimaPrecoAtacado;
            formacaoPrecoNovoVO.PrecoAtacado = formacaoPrecoBaseAtual.PrecoAtacado;
            formacaoPrecoNovoVO.PrecoEquilibrio = formacaoPrecoBaseAtual.PrecoEquilibrio;
            formacaoPrecoNovoVO.PrecoEquilibrioFiscal = formacaoPrecoBaseAtual.PrecoEquilibrioFiscal;
            formacaoPrecoNovoVO.MarkUpPercentual = formacaoPrecoBaseAtual.MarkUpPercentual;
            formacaoPrecoNovoVO.MarkUpPrecoCompraPercentual = formacaoPrecoBaseAtual.MarkUpPrecoCompraPercentual;

            // The multiplier stays 1 when a saved formation supplies the values, because those are
            // already stored for the selected packaging.
            decimal precoCompraMultiplicador = Decimal.One;

            if (operacaoEntradaFormacaoPreco == null)
            {
                // Converts values taken from the purchase item's packaging to the selected
                // packaging. For example, selecting a packaging of 12 units when the purchase item
                // used 6 gives 12 / 6 = 2. Decimal division keeps fractions, so 6 / 12 gives 0.5.
                precoCompraMultiplicador = embalagemSelecionada.QtdeEmbalagem.ToDecimal() /
                                           compraNaoFiscalItem.ProdutoEmbalagem.QtdeEmbalagem.ToDecimal();
            }

            // The multiplier is passed along with the values so the new panel can scale them to
            // the selected packaging.
            CarregarFormacaoPrecoNovo(formacaoPrecoNovoVO, precoCompraMultiplicador);

            // Warns only for a fresh formation when a current formation exists and the new
            // purchase price is lower. Both prices pass through RoundD(2) first, so 10.004 against
            // 10.00 compares as equal and raises no warning.
            if (operacaoEntradaFormacaoPreco == null
                && formacaoPrecoAnterior != null
                && formacaoPrecoNovoVO.PrecoCompra.RoundD(2) < formacaoPrecoAnterior.PrecoCompra.RoundD(2))
            {
                ControlUtils.ShowNotificationError("O preço de compra da nota fiscal é menor que o preço atual faturado.");
            }

            if (operacaoEntradaFormacaoPreco == null)
            {
                // Only a fresh formation is recalculated, with atualizarPrecoVenda set to true. A
                // saved formation keeps the sale values it was stored with.
                CalcularValoresNovo(atualizarPrecoVenda: true);
            }
        }


		#endregion
    }
}
