/*
 * Builds one price-formation item from the values currently entered on the page, without saving
 * it. Each numeric field is read as a decimal from its matching text box: the new entry and sale
 * percentages, their money amounts, the previous and new prices, the wholesale minimum quantity
 * and price, the break-even prices and the markups. The item is linked to the price table and
 * operation the caller passes in, and to the packaging chosen in the packaging control. It is
 * stamped with the logged-in user and the current time, and it gets a key taken from a hidden
 * field.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Master.Pages;
using PelnoDex.Web.UI.Utils;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Operacoes.FormacaoPreco
{
	public partial class WMFormacaoPrecoOperacao : WMGenericClass
	{
		/// <summary>
		/// Returns a new, detached item, and storing it is left to the caller. The tabelaPreco and
		/// operacaoFormacaoPreco references are assigned as given, so a null argument leaves that
		/// link null on the item. Reading the same form twice gives two separate objects with equal
		/// values but distinct instances.
		/// </summary>
		private OperacaoFormacaoPrecoItemVO CreateOperacaoFormacaoPrecoItem(TabelaPrecoVO tabelaPreco, OperacaoFormacaoPrecoVO operacaoFormacaoPreco)
		{
			// The local must hold a value before the lambda on the next line reads
			// produtoEmbalagem.Id, because C# requires a captured variable to be definitely
			// assigned where the lambda is written. This placeholder instance is then replaced by
			// what GetEntity returns.
			var produtoEmbalagem = new ProdutoEmbalagemVO();

			// The expression list names only the Id member of the packaging type. Whatever
			// GetEntity returns for the selected packaging becomes the item's ProdutoEmbalagem as
			// is, including null if that is what comes back.
			produtoEmbalagem = this.txtProdutoEmbalagem.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagem.Id));

			// The initializer is grouped by meaning. First come the links and audit fields, then
			// the new percentages and the new money amounts. After those come the previous and new
			// prices, the wholesale pair, the break-even pair and the two markups, and last the
			// key. DataUltimaAlteracao uses DateTime.Now, which is the server's local clock rather
			// than UTC, taken when this line runs. Every decimal comes straight from the text box
			// named for it, so renaming or removing a control on the page breaks the build here.
			// The hidden field's stateless value first goes through FormaterUtils.FormatString and
			// then Decrypt, in that order, before it is stored as ItemPrimaryKey.
			var operacaoFormacaoPrecoItem = new OperacaoFormacaoPrecoItemVO
			{
				TabelaPreco = tabelaPreco,
				ProdutoEmbalagem = produtoEmbalagem,
				OperacaoFormacaoPreco = operacaoFormacaoPreco,
				UsuarioUltimaAlteracao = this.Page.GetUsuarioLogado(),
				DataUltimaAlteracao = DateTime.Now,

				PrecoCompra = this.txtPrecoCompraNovo.GetDecimalValue(),
				FreteValorEntradaPercentual = txtFreteEntradaPercentualNovo.GetDecimalValue(),
				OutrasDespesasEntradaPercentual = txtOutrasDespesasEntradaPercentualNovo.GetDecimalValue(),
				DescontoValorEntradaPercentual = txtDescontoEntradaPercentualNovo.GetDecimalValue(),
				AliquotaIcmsEntradaPercentual = txtAliquotaIcmsEntradaPercentualNovo.GetDecimalValue(),
				IcmsDesoneradoEntradaPercentual = txtIcmsDesoneradoEntradaPercentualNovo.GetDecimalValue(),
				AliquotaIcmsStCreditoEntradaPercentual = txtAliquotaIcmsStCreditoEntradaPercentualNovo.GetDecimalValue(),
				AliquotaReducaoIcmsEntradaPercentual = txtAliquotaReducaoIcmsEntradaPercentualNovo.GetDecimalValue(),
				AliquotaReducaoIcmsStEntradaPercentual = txtAliquotaReducaoIcmsStEntradaPercentualNovo.GetDecimalValue(),
				AliquotaIcmsStEntradaPercentual = txtAliquotaIcmsStEntradaPercentualNovo.GetDecimalValue(),
				MvaEntradaPercentual = txtMvaEntradaPercentualNovo.GetDecimalValue(),
				PautaEntradaValor = txtPautaEntradaValorNovo.GetDecimalValue(),
				AliquotaIpiEntradaPercentual = txtAliquotaIpiEntradaPercentualNovo.GetDecimalValue(),
				AliquotaPisEntradaPercentual = txtAliquotaPisEntradaPercentualNovo.GetDecimalValue(),
				AliquotaCofinsEntradaPercentual = txtAliquotaCofinsEntradaPercentualNovo.GetDecimalValue(),
				FreteFaturamentoEntradaValor = txtFreteFaturamentoEntradaValorNovo.GetDecimalValue(),
				ImpostosFaturamentoEntradaValor = txtImpostosFaturamentoEntradaValorNovo.GetDecimalValue(),
				OutrosFaturamentoEntradaValor = txtOutrosFaturamentoEntradaValorNovo.GetDecimalValue(),
				PrecoEfetivoDeCompra = txtPrecoEfetivoDeCompra.GetDecimalValue(),
				PrecoCusto = txtPrecoCustoNovo.GetDecimalValue(),
				AliquotaSimplesSaidaPercentual = txtAliquotaSimplesSaidaPercentualNovo.GetDecimalValue(),
				ImpostoRendaSaidaPercentual = txtImpostoRendaPercentualNovo.GetDecimalValue(),
				AliquotaCsllSaidaPercentual = txtAliquotaCsllPercentualNovo.GetDecimalValue(),
				AliquotaCppSaidaPercentual = txtAliquotaCppPercentualNovo.GetDecimalValue(),
				AliquotaIcmsSaidaPercentual = txtAliquotaIcmsSaidaPercentualNovo.GetDecimalValue(),
				AliquotaReducaoIcmsSaidaPercentual = txtAliquotaReducaoIcmsSaidaPercentualNovo.GetDecimalValue(),
				AliquotaReducaoIcmsStSaidaPercentual = txtAliquotaReducaoIcmsStSaidaPercentualNovo.GetDecimalValue(),
				AliquotaIcmsStSaidaPercentual = txtAliquotaIcmsStSaidaPercentualNovo.GetDecimalValue(),
				MvaSaidaPercentual = txtMvaSaidaPercentualNovo.GetDecimalValue(),
				AliquotaIpiSaidaPercentual = txtAliquotaIpiSaidaPercentualNovo.GetDecimalValue(),
				AliquotaPisSaidaPercentual = txtAliquotaPisSaidaPercentualNovo.GetDecimalValue(),
				AliquotaCofinsSaidaPercentual = txtAliquotaCofinsSaidaPercentualNovo.GetDecimalValue(),
				CustoFuncionalPercentual = txtCustoFuncionalPercentualNovo.GetDecimalValue(),
				ComissaoSaidaPercentual = txtComissaoPercentualNovo.GetDecimalValue(),
				LucroPercentual = txtLucroPercentualNovo.GetDecimalValue(),
				LucroAtacadoPercentual = txtLucroAtacadoPercentualNovo.GetDecimalValue(),

				FreteValorEntradaValor = txtFreteEntradaValorNovo.GetDecimalValue(),
				OutrasDespesasEntradaValor = txtOutrasDespesasEntradaValorNovo.GetDecimalValue(),
				DescontoValorEntradaValor = txtDescontoEntradaValorNovo.GetDecimalValue(),
				AliquotaIcmsEntradaValor = txtAliquotaIcmsEntradaValorNovo.GetDecimalValue(),
				IcmsDesoneradoEntradaValor = txtIcmsDesoneradoEntradaValorNovo.GetDecimalValue(),
				AliquotaIcmsStCreditoEntradaValor = txtAliquotaIcmsStCreditoEntradaValorNovo.GetDecimalValue(),
				AliquotaReducaoIcmsEntradaValor = txtAliquotaReducaoIcmsEntradaValorNovo.GetDecimalValue(),
				AliquotaReducaoIcmsStEntradaValor = txtAliquotaReducaoIcmsStEntradaValorNovo.GetDecimalValue(),
				AliquotaIcmsStEntradaValor = txtAliquotaIcmsStEntradaValorNovo.GetDecimalValue(),
				MvaEntradaValor = txtMvaEntradaValorNovo.GetDecimalValue(),
				FcpStEntradaValor = txtFcpStEntradaValorNovo.GetDecimalValue(),
				AliquotaIpiEntradaValor = txtAliquotaIpiEntradaValorNovo.GetDecimalValue(),
				AliquotaPisEntradaValor = txtAliquotaPisEntradaValorNovo.GetDecimalValue(),
				AliquotaCofinsEntradaValor = txtAliquotaCofinsEntradaValorNovo.GetDecimalValue(),
				AliquotaSimplesSaidaValor = txtAliquotaSimplesSaidaValorNovo.GetDecimalValue(),
				ImpostoRendaSaidaValor = txtImpostoRendaValorNovo.GetDecimalValue(),
				AliquotaCsllSaidaValor = txtAliquotaCsllValorNovo.GetDecimalValue(),
				AliquotaCppSaidaValor = txtAliquotaCppValorNovo.GetDecimalValue(),
				AliquotaIcmsSaidaValor = txtAliquotaIcmsSaidaValorNovo.GetDecimalValue(),
				AliquotaReducaoIcmsSaidaValor = txtAliquotaReducaoIcmsSaidaValorNovo.GetDecimalValue(),
				AliquotaReducaoIcmsStSaidaValor = txtAliquotaReducaoIcmsStSaidaValorNovo.GetDecimalValue(),
				AliquotaIcmsStSaidaValor = txtAliquotaIcmsStSaidaValorNovo.GetDecimalValue(),
				MvaSaidaValor = txtMvaSaidaValorNovo.GetDecimalValue(),
				PautaSaidaValor = txtPautaSaidaValorNovo.GetDecimalValue(),
				AliquotaIpiSaidaValor = txtAliquotaIpiSaidaValorNovo.GetDecimalValue(),
				AliquotaPisSaidaValor = txtAliquotaPisSaidaValorNovo.GetDecimalValue(),
				AliquotaCofinsSaidaValor = txtAliquotaCofinsSaidaValorNovo.GetDecimalValue(),
				CustoFuncionalValor = txtCustoFuncionalValorNovo.GetDecimalValue(),
				ComissaoSaidaValor = txtComissaoValorNovo.GetDecimalValue(),
				LucroValor = txtLucroValorNovo.GetDecimalValue(),
				LucroAtacadoValor = txtLucroAtacadoValorNovo.GetDecimalValue(),

				PrecoEfetivoDeCompraAnterior = txtPrecoEfetivoDeCompraAnterior.GetDecimalValue(),
				PrecoCustoAnterior = txtPrecoCustoAnterior.GetDecimalValue(),
				PrecoCompraAnterior = txtPrecoCompraAnterior.GetDecimalValue(),
				PrecoVendaAnterior = txtPrecoVendaAnterior.GetDecimalValue(),
				PrecoVenda = txtPrecoVendaNovo.GetDecimalValue(),

				QtdeMinimaPrecoAtacado = txtQtdeMinimaPrecoAtacadoNovo.GetDecimalValue(),
				PrecoAtacado = txtPrecoAtacadoNovo.GetDecimalValue(),

				PrecoEquilibrio = txtPrecoEquilibrioNovo.GetDecimalValue(),
				PrecoEquilibrioFiscal = txtPrecoEquilibrioFiscalNovo.GetDecimalValue(),

				MarkUpPercentual = txtMarkUpNovo.GetDecimalValue(),
				MarkUpPrecoCompraPercentual = txtMarkUpPrecoCompraNovo.GetDecimalValue(),

				ItemPrimaryKey = FormaterUtils.FormatString(this.hiddenItemOrigemNovo.StatelessValue).Decrypt()
			};

			// The returned item reflects the controls at the moment of the call. If one of them is
			// changed later, a new call is needed to pick up the change.
			return operacaoFormacaoPrecoItem;
		}
	}
}
