/*
 * Extends VendaItemVO with ItemsVenda columns for the PDV. These are an AtendimentoMesaPedidoPDV
 * code with a flag for whether it is valid, plus the Scanntech promotion id, item, type and
 * quantity.
 */
using Veltatec.Data.Framework.Attributes;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "ItemsVenda", Description = "Tabela de Itens Venda")]
    public class PdvVendaItemVO : VendaItemVO
    {
        /// <summary>
        /// Every added property is a nullable type on a nullable column, so a sale item with no
        /// such link or promotion can leave them all null.
        /// </summary>
        [Column(Name = "AtendimentoMesaPedidoPDV", Header = "Código Atendimento MesaPedido PDV", IsNullable = true)]
        public double? AtendimentoMesaPedidoPDV { get; set; }

        [Column(Name = "AtendimentoMesaPedidoPDVValido", Header = "É Atendimento MesaPedido PDV válido", IsNullable = true)]
        public bool? AtendimentoMesaPedidoPDVValido { get; set; }

        [Column(Name = "ScanntechPromocaoId", Header = "Promoção Scanntech", IsNullable = true)]
        public double? ScanntechPromocaoId { get; set; }

        [Column(Name = "ScanntechPromocaoItem", Header = "Promoção Scanntech - Item", IsNullable = true)]
        public double? ScanntechPromocaoItem { get; set; }

        [Column(Name = "ScanntechPromocaoTipo", Header = "Promoção Scanntech - Tipo", IsNullable = true)]
        public int? ScanntechPromocaoTipo { get; set; }

        [Column(Name = "ScanntechPromocaoQuantidade", Header = "Promoção Scanntech - Quantidade", IsNullable = true)]
        public int? ScanntechPromocaoQuantidade { get; set; }
    }
}
