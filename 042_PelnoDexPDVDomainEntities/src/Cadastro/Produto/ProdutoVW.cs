/*
 * Extends ProdutoVO with five extra columns under its own Table attribute, VwCad_Produto, and
 * inherits every ProdutoVO property.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Produto
{
	[Table(Name = "VwCad_Produto", Description = "Produtos/Mercadorias")]
	public class ProdutoVW : ProdutoVO
	{
		[Column(Name = "cTabelaPreco", Header = "Tabela de Preço")]
		public double TabelaPrecoId { get; set; }

		[Column(Name = "EstoqueParcial", Header = "Estoque Parcial")]
		public decimal EstoqueParcial { get; set; }

		[Column(Name = "PrecoTabela", Header = "Preço Unitário")]
		public decimal PrecoTabela { get; set; }

		[Column(Name = "Referencia", Header = "Referência")]
		public string Referencia { get; set; }

		/// <summary>
		/// DefaultText here calls ProdutoVO's version, so the chain is Descricao, then Descricao
		/// again, then Ean, then PdvEntity's text. A null Descricao with Ean "123" still yields
		/// "123".
		/// </summary>
		[Column(Name = "MarcaDescricao", Header = "Descrição da Marca")]
		public string MarcaDescricao { get; set; }

		/// <summary>
		/// O texto padrão da entidade
		/// </summary>
		public override string DefaultText
			=> Descricao ?? base.DefaultText;
	}
}
