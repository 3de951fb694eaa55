using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Produto
{
	/// <summary>
	/// Caminho: Cadastro >> Produto
	/// Tabela: Produtos
	/// Prices, commission and the tax data that a sale item and an invoice item take from the product.
	/// </summary>
	[Table(Name = "Produtos", Description = "Tabela de Cadastro de Produtos")]
	public class ProdutoVO : SafeEntity
	{
		[IncrementalKey]
		[Column(Name = "Codigo", Header = "Código")]
		public double? Id { get; protected set; }
		[Column(Name = "Descricao", Header = "Descrição", Length = 100)]
		public string Descricao { get; set; }
		[Column(Name = "EAN", Header = "EAN", Length = 14)]
		public string Ean { get; set; }
		[Column(Name = "Numero", Header = "Numero", Length = 14)]
		public string Numero { get; set; }
		[Column(Name = "Unidade", Header = "Unidade de Medida", Length = 2)]
		public string Unidade { get; set; }
		[Column(Name = "PrecoVenda", Header = "Preço Venda")]
		public decimal PrecoVenda { get; set; }
		[Column(Name = "PrecoCompra", Header = "Preço Compra")]
		public decimal PrecoCompra { get; set; }
		[Column(Name = "PrecoCusto", Header = "Preço Custo")]
		public decimal PrecoCusto { get; set; }
		[Column(Name = "Comissao", Header = "Comissão(%)")]
		public decimal Comissao { get; set; }
		/// <summary>
		/// Tax code (CST) of the product; CSOSN is used instead when the company is in the simple regime.
		/// </summary>
		[Column(Name = "CodAliquota", Header = "CST", Length = 3)]
		public string CodAliquota { get; set; }
		[Column(Name = "CSOSN", Header = "CSOSN", Length = 3)]
		public string CSOSN { get; set; }
		[Column(Name = "Origem", Header = "Origem", Length = 1)]
		public string Origem { get; set; }
		[Column(Name = "NCM", Header = "NCM")]
		public string Ncm { get; set; }
		/// <summary>
		/// Invoice unit: EANNF, UnidadeNF and the factor that turns sale quantities into it.
		/// </summary>
		[Column(Name = "EANNF", Header = "EAN NF", Length = 14)]
		public string EANNF { get; set; }
		[Column(Name = "UnidadeNF", Header = "Unidade NF")]
		public string UnidadeNF { get; set; }
		[Column(Name = "FatorUnNF", Header = "Fator Unidade NF")]
		public decimal FatorUnNF { get; set; }
		[Column(Name = "cBenef", Header = "Código Benefício Fiscal")]
		public string cBenef { get; set; }
		[Column(Name = "cProdANP", Header = "Código ANP")]
		public string cProdANP { get; set; }

		public override string DefaultText
		{
			get
			{
				return Descricao == null ? base.DefaultText : Descricao;
			}
		}
	}
}
