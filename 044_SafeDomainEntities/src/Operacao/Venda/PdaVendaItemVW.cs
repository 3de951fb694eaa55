/*
 * Reads rows of the VwPdaItensVenda view, marked IsView, listing PDA sale items with their origin
 * quantity and origin sale price beside the current ones. It also carries totals, discounts, table
 * price and ICMS ST value. All amounts here are double, while the order item entity keeps its
 * amounts as decimal.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VwPdaItensVenda", IsView = true)]
    public class PdaVendaItemVW : SafeEntity
    {
        /// <summary>
        /// The sale code comes from the view's Codigo column, has a protected setter and carries no
        /// key attribute.
        /// </summary>
        [Column(Name = "Codigo")]
        public double Venda { get; protected set; }

        [Column(Name = "CodigoOrigem")]
        public double CodigoOrigem { get; set; }

        [Column(Name = "Vendedor")]
        public double Vendedor { get; set; }

        [Column(Name = "Ean", Header = "Número", IsNullable = false)]
        public string Ean { get; set; }

        [Column(Name = "Descricao", Header = "Descricao", IsNullable = false)]
        public string Descricao { get; set; }

        [Column(Name = "Produto")]
        public double Produto { get; set; }

        [Column(Name = "QuantidadedOrigem")]
        public double QuantidadedOrigem { get; set; }

        [Column(Name = "Quantidade")]
        public double Quantidade { get; set; }

        [Column(Name = "PrecoVendaOrigem")]
        public double PrecoVendaOrigem { get; set; }

        [Column(Name = "PrecoVenda")]
        public double PrecoVenda { get; set; }

        [Column(Name = "PrecoVendaTotal")]
        public double PrecoVendaTotal { get; set; }

        [Column(Name = "TotalBruto")]
        public double TotalBruto { get; set; }

        /// <summary>
        /// DescontoValor maps to TotalDesconto, and the next property maps to a column whose name
        /// contains a percent sign, Desconto%.
        /// </summary>
        [Column(Name = "TotalDesconto")]
        public double DescontoValor { get; set; }

        [Column(Name = "Desconto%")]
        public double DescontoPercentual { get; set; }

        [Column(Name = "DescontoGeral")]
        public double DescontoGeral { get; set; }

        [Column(Name = "PrecoTabela")]
        public double PrecoTabela { get; set; }

        /// <summary>
        /// Tipo is a single char here, while PdaPedidoVO holds its Tipo as a one-character string.
        /// </summary>
        [Column(Name = "Tipo")]
        public char Tipo { get; set; }

        [Column(Name = "IcmsStValor")]
        public double IcmsStValor { get; set; }

        [Column(Name = "ItemsVendaCodPda")]
        public double? ItemsVendaCodPda { get; set; }

        [Column(Name = "cPedidoItemRowId")]
        public double? cPedidoItemRowId { get; set; }
    }
}
