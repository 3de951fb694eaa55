/*
 * Maps a row of the promotion view for sale items. It joins each sale line (sale, item number and
 * product) to the promotion and promotion item it falls under, and to the external promotion's id,
 * type, quantity and item type. The pack columns give the quantity per pack, the pack limit and
 * total, and the pack price and discount cap. The remaining columns carry the item's price,
 * quantity, discount and net total. There is no behaviour here, so readers combine the fields
 * themselves to see how the promotion applied to the item.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VwOpr_VendaItemPromocaoScan", Description = "Tabela de Itens de Venda com Promoão Scanntech")]
    public class VendaItemPromocaoScanntechVW : PdvEntity
	{
		/// <summary>
		/// The sale and item number identify the sale line, but no key attribute is declared on
		/// either of them.
		/// </summary>
		[Column(Name = "cVenda", Header = "Venda")]
		public double VendaId { get; set; }
		[Column(Name = "cVendaItem", Header = "Item")]
		public int VendaItemId { get; set; }
		[Column(Name = "cProduto", Header = "Produto")]
		public double ProdutoId { get; set; }
		[Column(Name = "Descricao", Header = "Descrição")]
		public string Descricao { get; set; }
		[Column(Name = "cPromocao", Header = "Promoção")]
		public double PromocaoId { get; set; }
		[Column(Name = "cPromocaoItem", Header = "Promoção Item")]
		public double PromocaoItem { get; set; }
		[Column(Name = "ScanntechPromocaoId", Header = "Promoção Scanntech - ID")]
		public double ScanntechPromocaoId { get; set; }
		/// <summary>
		/// The promotion type is read into PromocaoScanntechTipoEnum, while the promotion quantity
		/// is an int and the pack counts below are long.
		/// </summary>
		[Column(Name = "ScanntechPromocaoTipo", Header = "Promoção Scanntech - Tipo")]
		public PromocaoScanntechTipoEnum ScanntechPromocaoTipo { get; set; }
		[Column(Name = "ScanntechPromocaoQtd", Header = "Promoção Scanntech - Quantidade")]
		public int ScanntechPromocaoQuantidade { get; set; }
		/// <summary>
		/// The type of the promotion's item, apart from the promotion type above.
		/// </summary>
		[Column(Name = "ScanntechPromocaoItemTipo", Header = "Promoção Scanntech Item - Tipo")]
		public PromocaoScanntechItemTipoEnum ScanntechPromocaoItemTipo { get; set; }
		/// <summary>
		/// Pack columns hold the quantity per pack, the maximum number of packs and the total
		/// number of packs, all as whole numbers.
		/// </summary>
		[Column(Name = "QuantidadePorPack", Header = "Quantidade por Pack")]
		public long QuantidadePorPack { get; set; }
		[Column(Name = "QuantidadePackMax", Header = "Quantidade Máxima de Packs")]
		public long QuantidadePackMax { get; set; }
		[Column(Name = "QuantidadePackTotal", Header = "Quantidade Total de Packs")]
		public long QuantidadePackTotal { get; set; }
		/// <summary>
		/// The discount cap per pack, the pack price and the unit price inside a pack are decimal
		/// amounts kept apart from the item's own prices below.
		/// </summary>
		[Column(Name = "DescontoValorPackMax", Header = "Desconto Valor Máximo por Pack")]
		public decimal DescontoValorPackMax { get; set; }
		[Column(Name = "PrecoPorPack", Header = "Preço por Pack")]
		public decimal PrecoPorPack { get; set; }
		[Column(Name = "PrecoUnitarioNoPack", Header = "Preço Unitário no Pack")]
		public decimal PrecoUnitarioNoPack { get; set; }
		/// <summary>
		/// Preco and PrecoVenda are separate columns, and the first is headed as the item's price
		/// in the sale. The quantity, total, discount value, discount percentage and net total
		/// follow.
		/// </summary>
		[Column(Name = "Preco", Header = "Preço do item na Venda")]
		public decimal Preco { get; set; }
		[Column(Name = "PrecoVenda", Header = "Preço Venda")]
		public decimal PrecoVenda { get; set; }
		[Column(Name = "Quantidade", Header = "Quantidade")]
		public decimal Quantidade { get; set; }
		[Column(Name = "PrecoTotal", Header = "Preço Total")]
		public decimal PrecoTotal { get; set; }
		[Column(Name = "DescontoValor", Header = "Desconto Valor")]
		public decimal DescontoValor { get; set; }
		[Column(Name = "DescontoPercentual", Header = "Desconto Percentual")]
		public decimal DescontoPercentual { get; set; }
		[Column(Name = "PrecoTotalLiquido", Header = "Preço Liquído Total")]
		public decimal PrecoTotalLiquido { get; set; }
	}
}
