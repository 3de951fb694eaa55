/*
 * Maps a row of the discounted sale item view. It holds the discount kind as TipoDescontoEnum with
 * its description, the sale and product with EAN and description, and the item's minimum quantity,
 * sold quantity, sale price, discount value and total. It declares no DefaultText override, so its
 * display text comes from the base entity.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VwOpr_VendaItemComDesconto", Description = "Itens de Venda com Desconto")]
    public class VendaItemComDescontoVW : PdvEntity
    {
		[Column(Name = "cTipo", Header = "Tipo")]
		public TipoDescontoEnum Tipo { get; set; }
		[Column(Name = "TipoDescricao", Header = "Descrição do Tipo")]
		public string TipoDescricao { get; set; }

		[Column(Name = "cVenda", Header = "Venda")]
		public double VendaId { get; set; }
		[Column(Name = "cProduto", Header = "Produto")]
		public double ProdutoId { get; set; }
		[Column(Name = "Ean", Header = "EAN")]
		public string Ean { get; set; }
		[Column(Name = "ProdutoDescricao", Header = "Descrição")]
		public string ProdutoDescricao { get; set; }
		/// <summary>
		/// The minimum quantity and the quantity sold in the sale are separate columns, so both
		/// stay available on the same row.
		/// </summary>
		[Column(Name = "QuantidadeMinima", Header = "Quantidade Mínima")]
		public decimal QuantidadeMinima { get; set; }
		[Column(Name = "QuantidadeVenda", Header = "Quantidade nda Venda")]
		public decimal QuantidadeVenda { get; set; }
		[Column(Name = "PrecoVenda", Header = "Preço Venda")]
		public decimal PrecoVenda { get; set; }
		[Column(Name = "DescontoValor", Header = "Valor do Desconto")]
		public decimal DescontoValor { get; set; }
		[Column(Name = "PrecoTotal", Header = "Preço Total")]
		public decimal PrecoTotal { get; set; }
	}
}
