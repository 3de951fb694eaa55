/*
 * Maps VwPreVendaItemPDV, one item of a pre-sale. It holds the product, EAN, description, unit
 * prices before and after adjustment, discount and surcharge as both value and percentage,
 * quantity, line totals and an optional seller.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VwPreVendaItemPDV", Description = "TbOpr_AtendimentoItemTemp")]
    public class PdvPreVendaItemVW : SafeEntity
    {
        /// <summary>
        /// The pre-sale id plus the int item number form the key, so item numbers need only be
        /// distinct within one pre-sale.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cAtendimento")]
        public double AtendimentoId { get; set; }

        [CompositeKeyPart]
        [Column(Name = "cAtendimentoItem")]
        public int Item { get; set; }

        [Column(Name = "cProduto")]
        public double ProdutoId { get; set; }

        [Column(Name = "EAN")]
        public string Ean { get; set; }

        [Column(Name = "Descricao")]
        public string Descricao { get; set; }

        [Column(Name = "PrecoVenda")]
        public decimal PrecoVenda { get; set; }

        [Column(Name = "PrecoUnitarioBruto")]
        public decimal PrecoUnitarioBruto { get; set; }

        [Column(Name = "PrecoUnitarioLiquido")]
        public decimal PrecoUnitarioLiquido { get; set; }

        [Column(Name = "DescontoValor")]
        public decimal DescontoValor { get; set; }

        [Column(Name = "DescontoPercentual")]
        public decimal DescontoPercentual { get; set; }

        [Column(Name = "AcrescimoValor")]
        public decimal AcrescimoValor { get; set; }

        [Column(Name = "AcrescimoPercentual")]
        public decimal AcrescimoPercentual { get; set; }

        /// <summary>
        /// Quantity and all amounts are decimal, so fractional quantities can be held exactly.
        /// </summary>
        [Column(Name = "Quantidade")]
        public decimal Quantidade { get; set; }

        [Column(Name = "PrecoTotalBruto")]
        public decimal PrecoTotalBruto { get; set; }

        [Column(Name = "PrecoTotalLiquido")]
        public decimal PrecoTotalLiquido { get; set; }

        /// <summary>
        /// The seller is nullable here, so an item may carry no seller of its own.
        /// </summary>
        [Column(Name = "cVendedor")]
        public double? VendedorId { get; set; }
    }
}
