/*
 * Reads rows of the view VwProdutoConsultaPDA: each row links an Id and Descricao, whose headers
 * say Embalagem, to a product code, a barcode and a sale price.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Produto
{
	/// <summary>
	/// Caminho: PontoDeVenda >> Cadastro >> ProdutoConsultaVW
	/// Tabela: VwProdutoConsultaPDA
	/// </summary>
	[Table(Name = "VwProdutoConsultaPDA", IsView = true)]
	public class ProdutoConsultaVW : SafeEntity
	{
		/// <summary>
		/// No member carries a key attribute and the class does not override DefaultText, unlike
		/// most entities here; Id is nullable.
		/// </summary>
		[Column(Name = "Codigo", Header = "Código Embalagem", Description = "Código da Embalagem")]
		public double? Id { get; set; }

		[Column(Name = "Descricao", Header = "Descrição Embalagem", Description = "Descrição Embalagem")]
		public string Descricao { get; set; }

		[Column(Name = "cProduto", Header = "cProduto", Description = "Código do Produto")]
		public double Produto { get; set; }

		[Column(Name = "Ean", Header = "Código de barras", Description = "Código de barras")]
		public string Ean { get; set; }

		[Column(Name = "PrecoVenda", Header = "Preço de Venda", Description = "Preço de Venda")]
		public decimal PrecoVenda { get; set; }
	}
}
