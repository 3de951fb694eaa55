/*
 * Maps the item totals view: one row per register opening and product, with the product
 * description and the quantity and total sale price the view reports for them.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VwOpr_VendaItemTotal", Description = "View Totalizadores de Itens de Venda")]
    public class VendaItemTotalVW : PdvEntity
	{
		/// <summary>
		/// A row is told apart only by register opening and product together, and no key attribute
		/// is declared on either.
		/// </summary>
		[Column(Name = "cRegistradoraAbertura", Header = "Abertura Registradora")]
		public double RegistradoraAberturaId { get; set; }
		[Column(Name = "cProduto", Header = "Produto")]
		public double ProdutoId { get; set; }
		[Column(Name = "ProdutoDescricao", Header = "Descrição do Produto")]
		public string ProdutoDescricao { get; set; }
		[Column(Name = "Quantidade", Header = "Quantidade")]
		public decimal Quantidade { get; set; }
		[Column(Name = "PrecoVendaTotal", Header = "Preço Venda Total")]
		public decimal PrecoVendaTotal { get; set; }
	}
}
