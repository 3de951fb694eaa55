using Veltatec.Base.Utils;
using PelnoDex.PDV.BusinessArgs;
using Veltatec.Win.UI.Extensions;
using PelnoDex.PDV.Gui.Panels;

namespace PelnoDex.PDV.Panels.Venda
{
	public sealed partial class PanelPdv : PanelGenericoVenda
	{
		private bool ConfirmarCpfNaNota()
		{
			return MessageBoxExtensions.ShowQuestion("CPF na Nota?");
		}

		#region Ajustes do item

		// The steps below adjust an item request for features whose data this terminal does not
		// keep (IVA rate, conditional discounts, stock by location, on-time credit, meter readings,
		// waiter, reprint, per-person service, slips, service orders, counter delivery invoice,
		// orders, composition, packages): a fuelling, an order or a service item already comes
		// with its price, quantity and origin, so each leaves the request as it is.

		private void AtribuirAliquotaIvaAoItem(VendeItemArgs vendeItemArgs)
		{
		}

		private void AplicarDescontosCondicionais(ref VendeItemArgs vendeItemArgs)
		{
		}

		private void AplicarEstoquesDisponiveis(ref VendeItemArgs vendeItemArgs)
		{
		}

		private void AjustarFiadoOnTimeParaItem(ref VendeItemArgs vendeItemArgs)
		{
		}

		private void AjustarEncerranteParaItem(ref VendeItemArgs vendeItemArgs)
		{
		}

		private void AjustarGarcomParaItem(ref VendeItemArgs vendeItemArgs)
		{
		}

		private void AjustarAbastecimentoParaItem(ref VendeItemArgs vendeItemArgs)
		{
			// A pump delivery comes with its price and volume; its line total is worked out as a typed item's.
			if (vendeItemArgs.Abastecimento != null)
				vendeItemArgs.PrecoTotal = MathUtils.Round(vendeItemArgs.Preco * vendeItemArgs.Quantidade, 2);
		}

		private void AjustarReimpressaoVendaParaItem(ref VendeItemArgs vendeItemArgs)
		{
		}

		private void AjustarAtendimentoPorPessoaParaItem(ref VendeItemArgs vendeItemArgs)
		{
		}

		private void AjustarFichaParaItem(ref VendeItemArgs vendeItemArgs)
		{
		}

		private void AjustarOsParaItem(ref VendeItemArgs vendeItemArgs)
		{
		}

		private void AjustarNfBalcaoEntregaParaItem(ref VendeItemArgs vendeItemArgs)
		{
		}

		private void AjustarPedidoParaItem(ref VendeItemArgs vendeItemArgs)
		{
		}

		private void AjustarComposicaoAvaliacaoParaItem(ref VendeItemArgs vendeItemArgs)
		{
		}

		private void AjustarVenderEmbalagemParaItem(ref VendeItemArgs vendeItemArgs)
		{
		}

		#endregion
	}
}
