/*
 * Maps a row of PdaPedidoItens, one item of a PDA order holding the product, its quantity and two
 * prices; it declares no key attribute of its own.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "PdaPedidoItens", Description = "Tabela de PDA Pedidos Itens")]
    public class PdaPedidoItemVO : SafeEntity
    {
        [Column(Name = "Pedido")]
        public double? Pedido { get; set; }

        /// <summary>
        /// Uses the column cPedidoItemRowId, the same column name that PdaVendaItemVW exposes.
        /// </summary>
        [Column(Name = "cPedidoItemRowId")]
        public double? PedidoItemRowId { get; set; }

        [Column(Name = "Venda")]
        public double? Venda { get; set; }

        [Column(Name = "VendaItemCod")]
        public double? VendaItemCod { get; set; }

        [Column(Name = "Produto", Header = "Produto", IsNullable = false)]
        public double Produto { get; set; }

        /// <summary>
        /// The EAN text lives in the column named Numero, not Ean.
        /// </summary>
        [Column(Name = "Numero", Header = "Número", IsNullable = false)]
        public string Ean { get; set; }

        [Column(Name = "Descricao", Header = "Descricao", IsNullable = false)]
        public string Descricao { get; set; }

        [Column(Name = "Qtde", Header = "Qtde", IsNullable = false)]
        public decimal Quantidade { get; set; }

        [Column(Name = "PrecoVenda", Header = "Pr. Venda")]
        public decimal PrecoVenda { get; set; }

        /// <summary>
        /// Preco reads PrecoVendido while PrecoVenda reads PrecoVenda, so these are two separate
        /// stored prices.
        /// </summary>
        [Column(Name = "PrecoVendido", Header = "Preço")]
        public decimal Preco { get; set; }
    }
}
