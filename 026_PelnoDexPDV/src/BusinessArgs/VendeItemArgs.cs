/*
 * Adds a code-or-EAN field and a scale flag to the sale-item arguments, with factories for manual
 * insertion by code or by product.
 */
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.PDV.BusinessArgs
{
	public class VendeItemArgs : IncluirVendaItemBusinessArgs
	{
		public static VendeItemArgs NewInsercaoManual(string codigoOuEan, decimal quantidade)
		{
			return new VendeItemArgs
			{
				CodigoOuEan = codigoOuEan,
				Quantidade = quantidade,
				IsInsercaoManual = true
			};
		}

		public static VendeItemArgs NewInsercaoManual(ProdutoVW produto, decimal quantidade)
		{
			return new VendeItemArgs
			{
				Produto = produto,
				Quantidade = quantidade,
				IsInsercaoManual = true
			};
		}

		public string CodigoOuEan { get; set; }
		public bool IsPodeObterPesoBalanca { get; set; }

		/// <summary>
		/// The factories run this constructor first, so their initializers keep price 0 and scale
		/// reading allowed while overriding quantity.
		/// </summary>
		public VendeItemArgs()
		{
			this.Preco = 0m;
			this.Quantidade = 1m;
			this.IsPodeObterPesoBalanca = true;
		}
	}
}
