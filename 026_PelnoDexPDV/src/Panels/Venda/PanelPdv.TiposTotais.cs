/*
 * Helpers for the sale panel that ask the operator questions, format error text with the sale id,
 * and push sale totals, the product image and the price table name to the screen. Several nested
 * types carry data between the panel's other steps. Label updates go through PostCallback. Each
 * value is read into a local before posting, so every callback uses the values from the call that
 * posted it.
 */
#region Imports

using Veltatec.Base.Utils;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using PelnoDex.PDV.Business.BusinessResult;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Sistema;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace PelnoDex.PDV.Panels.Venda
{
	public sealed partial class PanelPdv : PanelGenericoVenda
	{
		#region Private Methods

		/// <summary>
		/// Returns true only when the user picks Yes. Any other answer, or closing the box, gives
		/// false.
		/// </summary>
		internal static bool PerguntarCpfNaNota()
		{
			// The box is raised through the main form's InvokeIfRequired wrapper, and the dialog's
			// result is compared with Yes.
			return Global.FrmMain.InvokeIfRequired(form => PMessageBox.Show(
				form, "CPF na Nota?", "Informação", MessageBoxButtons.YesNo, MessageBoxIcon.Warning)) == DialogResult.Yes;
		}

		private void SugerirTabelaPrecoExclusivaDoCliente(ClienteVO cliente)
		{
			// No lookup happens for a null customer, a customer without Id, or the consumer
			// customer identified by ClienteConsumidorId.
			if (cliente == null || cliente.Id == null || cliente.Id == ClienteConsumidorId) { return; }

			TabelaPrecoVO tabelaPrecoCliente = VendaHelper.GetTabelaPrecoPorCliente(cliente);

			// With no exclusive table, the operator is not asked anything.
			if (tabelaPrecoCliente == null) { return; }

			var mensagem = $"Cliente {cliente.Id} ({cliente.DefaultText}) possuí Tabela de Preços exclusiva." +
							$"{NewLine(2)}Deseja utilizá-la?";
			var result = PMessageBox.Show(this.FrmMain, mensagem, "Tabela de Preços", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

			// The table is applied only on Yes; answering No leaves the sale's current table
			// unchanged.
			if (result == DialogResult.Yes)
			{ AplicarCarregarMostrarTabelaPreco(this.Venda, tabelaPrecoCliente, true); }
		}

		/// <summary>
		/// pVendaItem and its Venda must not be null, since both branches read Venda.Id. For sale
		/// 15, message "X" and exception text "Y", the result is "Venda (Id: 15).", then the
		/// NewLine(2) separator, "Y", the separator again and "X". Without an exception the "Y"
		/// part and its separator are left out.
		/// </summary>
		internal static string FormatarMensagemComExcecao(VendaItemVO pVendaItem, string pMsg, Exception pEx)
		{
			if (pEx == null)
			{
				return $"Venda (Id: {pVendaItem.Venda.Id}).{NewLine(2)}{pMsg}";
			}

			return $"Venda (Id: {pVendaItem.Venda.Id}).{NewLine(2)}{pEx.Message}{NewLine(2)}{pMsg}";
		}

		private void AtualizarTotaisVenda(VendaTotaisResult pTotais)
		{
			var quantidadeItensTotal = pTotais.QuantidadeItensTotal;
			var valorTotal = pTotais.ValorTotal;
			var freteValorTotal = pTotais.FreteValorTotal;
			var descontoValorTotal = pTotais.DescontoValorTotal;
			var acrescimoValorTotal = pTotais.AcrescimoValorTotal;
			var servicosValorTotal = pTotais.ServicosValorTotal;
			var pagamentosValorTotal = pTotais.PagamentosValorTotal;
			var valorTotalLiquido = pTotais.ValorTotalLiquido;
			
			// The item count is formatted by FormatDoubleOrLong with 3 as its argument, and the
			// money values by FormatDecimal.
			lblTotalItens.PostCallback(label => label.Text = quantidadeItensTotal.
				FormatDoubleOrLong(3));
			lblValorVenda.PostCallback(label => label.Text = valorTotal.FormatDecimal());
			lblValorFrete.PostCallback(label => label.Text = freteValorTotal.FormatDecimal());
			lblValorDescontos.PostCallback(label => label.Text = descontoValorTotal.FormatDecimal());
			lblValorAcrescimos.PostCallback(label => label.Text = acrescimoValorTotal.FormatDecimal());
			lblValorServicos.PostCallback(label => label.Text = servicosValorTotal.FormatDecimal());
			lblValorPagamentos.PostCallback(label => label.Text = pagamentosValorTotal.FormatDecimal());

			// The net total label only gets its text here. Unlike the other labels, its visibility
			// is never changed.
			lblValorTotal.PostCallback(label => label.Text = valorTotalLiquido.FormatDecimal());

            // Each value label and its Info caption are toggled together, so a caption never shows
            // without its value.
            lblTotalItens.PostCallback(label => label.Visible = quantidadeItensTotal > 0);
            lblTotalItensInfo.PostCallback(label => label.Visible = quantidadeItensTotal > 0);

            // The gross value shows only when it differs from the net value. Gross 100 and net 100
            // hides it; gross 100 with a 10 discount and net 90 shows it.
            lblValorVenda.PostCallback(label => label.Visible = valorTotalLiquido != valorTotal);
            lblValorVendaInfo.PostCallback(label => label.Visible = valorTotalLiquido != valorTotal);

            // From here on, a zero or negative total hides its pair of labels.
            lblValorFrete.PostCallback(label => label.Visible = freteValorTotal > 0);
            lblValorFreteInfo.PostCallback(label => label.Visible = freteValorTotal > 0);

			lblValorDescontos.PostCallback(label => label.Visible = descontoValorTotal > 0);
			lblValorDescontosInfo.PostCallback(label => label.Visible = descontoValorTotal > 0);

			lblValorAcrescimos.PostCallback(label => label.Visible = acrescimoValorTotal > 0);
			lblValorAcrescimosInfo.PostCallback(label => label.Visible = acrescimoValorTotal > 0);

			lblValorServicos.PostCallback(label => label.Visible = servicosValorTotal > 0);
			lblValorServicosInfo.PostCallback(label => label.Visible = servicosValorTotal > 0);

			lblValorPagamentos.PostCallback(label => label.Visible = pagamentosValorTotal > 0);
			lblValorPagamentosInfo.PostCallback(label => label.Visible = pagamentosValorTotal > 0);
		}

		private void MostrarImagemProdutoVendido(ProdutoVW produto)
		{
			string codigoItemAnterior = string.Empty;
			var linhas = gridCupom.Rows;
			int quantidadeLinhas = linhas.Count;

			// With 3 rows, index 1 is read, the row before the last one. With one row or none, the
			// comparison is against an empty string.
			if (quantidadeLinhas > 1) { codigoItemAnterior = linhas[quantidadeLinhas - 2].Codigo; }

			// A matching Ean returns early, so the image shown on screen stays as it is.
			if (produto.Ean == codigoItemAnterior) { return; }

			Image imagem = ProdutoHelper.GetProdutoImagem(produto.Id, AppConfig.Ambiente.IsOnline, false);
			MostrarLogoMarcaEstabelecimentoNaTela(imagem);
		}

		private void AtualizarTabelaPreco(string pText)
		{
			// StrMax is given 40, so long table names are shortened before being shown.
			lblTabelaPreco.PostCallback(control => control.Text = pText.StrMax(40));
		}
		#endregion
	}

	public sealed partial class PanelPdv
	{
		#region Constants
		private const decimal QTDE_PADRAO = 1m;
		#endregion

		#region ChecaEstadoResult

		private sealed class ChecaEstadoResult
		{
			#region Public Properties
			public bool IsEfetuarSangria { get; set; }
			public bool IsLocalizarComanda { get; set; }
			public VendaVO VendaAberta { get; set; }
			public string MensagemFalhaCarregarVendaAberta { get; set; }
			#endregion
		}
		#endregion

		#region VendeItemResult

		private sealed class VendeItemResult
		{
			#region Public Properties
			public int? Item { get; set; }
			public string CodigoOuEan { get; set; }
			public string Descricao { get; set; }
			public string Unidade { get; set; }
			public decimal Quantidade { get; set; }
			public decimal Preco { get; set; }
			public decimal Desconto { get; set; }
			public decimal PrecoTotal { get; set; }
			public ComandaVO Comanda { get; set; }
			public VendedorVO Vendedor { get; set; }
			public DateTime? DataHora { get; set; }
			public bool IsPromocaoAtiva { get; set; }
			public ProdutoVW Produto { get; set; }
			#endregion
		}
		#endregion

		#region AtendimentoArgs

		private sealed class AtendimentoArgs
		{
			#region Public Properties
			public AtendimentoTempVW Atendimento { get; set; }
			public bool IsCancelamento { get; set; }
			#endregion
		}
		#endregion

		#region VendeItemQueue

		/// <summary>
		/// Wraps a first-in, first-out queue of item-sale requests. Dequeue on an empty
		/// Queue&lt;T&gt; throws InvalidOperationException, so callers check Any first.
		/// </summary>
		private sealed class VendeItemQueue
		{
			#region Private Fields
			/// <summary>
			/// Created once in the constructor. Clear empties it but never replaces it.
			/// </summary>
			private readonly Queue<VendeItemArgs> vendeItemQueue;
			#endregion

			#region Constructors
			public VendeItemQueue()
			{
				vendeItemQueue = new Queue<VendeItemArgs>();
			}
			#endregion

			#region Public Methods
			public bool Any() => vendeItemQueue.Count > 0;

			public void Enqueue(VendeItemArgs args) => vendeItemQueue.Enqueue(args);

			public VendeItemArgs Dequeue() => vendeItemQueue.Dequeue();

			public void Clear() => vendeItemQueue.Clear();
			#endregion
		}
		#endregion
	}
}
