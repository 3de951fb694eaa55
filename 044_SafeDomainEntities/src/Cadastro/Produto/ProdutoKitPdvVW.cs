/*
 * Reads view VwProdutoKitPDV into rows keyed by the pair cProdutoPrincipal and cProduto, both
 * marked CompositeKeyPart, each with a decimal sale price and quantity; the class has no logic.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Produto
{
	[Table(Name = "VwProdutoKitPDV", Description = "TbCad_ProdutoKit", IsView = true)]
	public class ProdutoKitPdvVW : SafeEntity
	{
		[CompositeKeyPart, Column(Name = "cProdutoPrincipal")]
		public double ProdutoPrincipalId { get; set; }

		[CompositeKeyPart, Column(Name = "cProduto")]
		public double ProdutoId { get; set; }

		[Column(Name = "PrecoVenda", Header = "Preço Venda")]
		public decimal PrecoVenda { get; set; }

		[Column(Name = "Quantidade", Header = "Quantidade")]
		public decimal Quantidade { get; set; }
	}
}
