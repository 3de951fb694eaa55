using System;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Win.UI.Extensions;
using PelnoDex.PDV.Business.BusinessResult;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Entities.Operacao.ZeDelivery;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Gui.Panels;
using OpenAC.Net.TEF;

namespace PelnoDex.PDV.Panels.Venda
{
	public sealed partial class PanelPdv : PanelGenericoVenda
	{
		#region Entrada de dados

		/// <summary>
		/// A product chosen on screen may still be weighed on the scale, as a new item request is.
		/// </summary>
		private void ConcluirEntradaDeDadosOuEnfileirarDesenfileirarVendeItem(ProdutoVW produto)
		{
			ConcluirEntradaDeDadosOuEnfileirarDesenfileirarVendeItem(produto, true);
		}

		/// <summary>
		/// Adds every queued item to the sale now.
		/// </summary>
		private void EnfileirarVendaQueue()
		{
			DesenfileirarVendeItemTask();
		}

		private void AtualizarDescriaoDeMensagemNoLoaderThreadSafe(string msg)
		{
			MostrarMensagemCarregando(msg);
		}

		#endregion

		#region Venda

		/// <summary>
		/// Opens a new sale for the seller, the channel and the service or pre-sale given.
		/// </summary>
		private VendaVO GetVenda(VendedorVO vendedorIdentificado, bool isInformarCpfNaNota, bool isInformarVendedor, bool isInformarCanalVenda, AtendimentoTempVW atendimentoOuPreVenda)
		{
			var a = new CriarOuRetomarVendaAberta
			{
				isInformarCpfNaNota = isInformarCpfNaNota,
				isInformarVendedor = isInformarVendedor && vendedorIdentificado == null,
				isInformarCanalVenda = isInformarCanalVenda,
				atendimentoOuPreVenda = atendimentoOuPreVenda
			};
			return IniciarVenda(ref a);
		}

		/// <summary>
		/// The sale left open on this terminal by an earlier session.
		/// </summary>
		private VendaVO ObterVendaAberta()
		{
			return IdentificarUltimaVenda();
		}

		/// <summary>
		/// An open sale is taken back only by the operator who opened it.
		/// </summary>
		private bool IsOKCarregarVendaAberta(VendaVO vendaAberta, out string mensagem)
		{
			mensagem = null;
			var operadorId = vendaAberta.Operador?.Id;
			if (operadorId == null || operadorId == AppConfig.Ambiente.OperadorId)
				return true;

			mensagem = $"Venda {vendaAberta.Id} em aberto pertence ao operador '{operadorId}'.";
			return false;
		}

		/// <summary>
		/// A sale opened for a load that failed is abandoned while it has no item.
		/// </summary>
		private void FecharVendaSeEstiveIniciada()
		{
			if (Venda == null || VendaBusiness.ContemItemVendido(Venda))
				return;

			VendaBusiness.AbandonarVenda(Venda);
			Venda = null;
			EstadoVenda = EstadoVenda.Livre;
			MostrarEstadoVendaAtualNaTela();
		}

		/// <summary>
		/// Reads the sale again after its items were changed outside the screen.
		/// </summary>
		private void AtualizarVendaVOEstado()
		{
			if (Venda?.Id == null)
				return;

			Venda = VendaBusiness.GetVendaPorId(Venda.Id.Value);
			AtualizarSubTotalVenda();
		}

		private void TratarExcecaoVendaDelivery(Exception ex)
		{
			TratarExcecao(ex, true, true, true);
			AbandornarVendaDelivery();
		}

		#endregion

		#region Vende item

		/// <summary>
		/// The price of a delivery order item is the one agreed in the order.
		/// </summary>
		private ProdutoVW AjustePrecoPedidoAceitoItem(IEntityManager em, PedidoAceitoItemVO item)
		{
			var produto = ProdutoBusiness.GetProdutoByCodigo(em, item.ProdutoId.Value, TabelaPrecoId);
			if (produto != null)
				produto.PrecoVenda = item.Preco;
			return produto;
		}

		/// <summary>
		/// Only an item still weighed by quantity 1, of a product sold by the kilo, asks the scale.
		/// </summary>
		private bool IsObterPesoBalanca(VendeItemArgs vendeItemArgs)
		{
			return vendeItemArgs.IsPodeObterPesoBalanca && VendaEstaHabilitaBalanca() && AppConfig.Balanca.IsObterPesoAutomaticamente
				&& string.Equals(vendeItemArgs.Produto.Unidade, "KG", StringComparison.OrdinalIgnoreCase);
		}

		private void ObterPesoBalancaVendeItemCompleted(VendeItemArgs vendeItemArgs, TaskCompletionResult<decimal> tcs)
		{
			var peso = ObterPesoBalancaTaskCompletionResult(tcs, vendeItemArgs.Produto.Descricao);
			if (peso <= 0)
				return;

			vendeItemArgs.Quantidade = peso;
			vendeItemArgs.IsPodeObterPesoBalanca = false;
			EnfileirarDesenfileirarVendeItem(vendeItemArgs);
		}

		private static string FormatMessageNaoPermiteAterarItem(string title)
		{
			return $"{title}: não é permitido alterar os itens.";
		}

		private string GetMessageCodigoOuEanSolicitaAutorizacaoSupervisor(string title, ref VendeItemArgs vendeItemArgs, ref decimal precoTotal)
		{
			return FormatExtraProduto($"{title}: inclusão de item", vendeItemArgs.Produto, vendeItemArgs.Quantidade, precoTotal);
		}

		/// <summary>
		/// What the request leaves empty comes from the product: description, unit, price (when
		/// none was given) and promotion; the line total is the price times the quantity.
		/// </summary>
		private void AtribuirValoresPadroesVendaAoItem(ref VendeItemArgs vendeItemArgs)
		{
			var produto = vendeItemArgs.Produto;
			if (string.IsNullOrEmpty(vendeItemArgs.Descricao))
				vendeItemArgs.Descricao = produto.Descricao;
			if (string.IsNullOrEmpty(vendeItemArgs.Unidade))
				vendeItemArgs.Unidade = produto.Unidade;
			if (vendeItemArgs.Preco == 0)
			{
				vendeItemArgs.Preco = produto.PrecoVenda;
				vendeItemArgs.IsPromocaoAtiva = produto.IsPromocaoAtiva;
			}
			vendeItemArgs.PrecoTotal = MathUtils.RoundD(vendeItemArgs.Preco * vendeItemArgs.Quantidade, 2);
			vendeItemArgs.IsNfce = !AppConfig.Ambiente.IsNaoFiscal;
		}

		private static bool IsQuantidadeFracionada(VendeItemArgs vendeItemArgs)
		{
			return vendeItemArgs.Quantidade != decimal.Truncate(vendeItemArgs.Quantidade);
		}

		/// <summary>
		/// The value this item adds to the sale.
		/// </summary>
		private static decimal GetValorGeradoVenda(VendeItemArgs vendeItemArgs)
		{
			return vendeItemArgs.PrecoTotal - vendeItemArgs.Desconto + vendeItemArgs.Acrescimo;
		}

		/// <summary>
		/// The value of the sale still open, before this item.
		/// </summary>
		private decimal GetValorAbertoOuPendenteVenda(VendeItemArgs vendeItemArgs)
		{
			return Venda?.Id == null ? 0 : VendaBusiness.GetValorTotalVendaComDescontoAcrescimoFrete(Venda, 0);
		}

		private void IncluirItemNaListaVendaItem(VendeItemResult vendeItemResult, VendeItemArgs vendeItemArgs)
		{
			MostrarItemVendidoNoGrid(vendeItemResult.Item, vendeItemResult.CodigoOuEan, vendeItemResult.Descricao, vendeItemResult.Unidade,
				vendeItemResult.Quantidade, vendeItemResult.Preco, vendeItemResult.Desconto, vendeItemResult.PrecoTotal,
				vendeItemResult.Comanda, vendeItemResult.Vendedor, vendeItemResult.DataHora, vendeItemResult.IsPromocaoAtiva);
		}

		private void IncluirItemMostrarNoGridMostrarNaTela(VendeItemResult vendeItemResult, VendeItemArgs vendeItemArgs)
		{
			MostrarItemVendidoNaTela(vendeItemResult.Descricao, vendeItemResult.Quantidade, vendeItemResult.Preco, vendeItemResult.Desconto, vendeItemResult.PrecoTotal);
		}

		/// <summary>
		/// Keeps the last sold row in view.
		/// </summary>
		private void FocusGb()
		{
			gridCupom.PostCallback(grid =>
			{
				if (grid.Controls.Count > 0)
					grid.ScrollControlIntoView(grid.Controls[grid.Controls.Count - 1]);
			});
		}

		private void MakerSales()
		{
			MostrarMensagemEstadoVendaNaTela();
		}

		#endregion

		#region Tela

		private static string GetMsgResourceOf(VendaItemVO vendaItem, string msg, Exception ex)
		{
			return FormatarMensagemComExcecao(vendaItem, msg, ex);
		}

		private void MostrarSubTotalVendaNaTela(VendaTotaisResult totais)
		{
			AtualizarTotaisVenda(totais);
		}

		private void CarregarImagemProdutoNaTela(ProdutoVW produto)
		{
			MostrarImagemProdutoVendido(produto);
		}

		private void MostrarTabelaPrecoNaTela(string text)
		{
			AtualizarTabelaPreco(text);
		}

		private string FormatExtraProduto(string titulo, double id, string ean, string descricao, decimal precoVenda)
		{
			return FormatExtraProduto(titulo, id, ean, descricao, precoVenda, 1);
		}

		#endregion
	}
}
