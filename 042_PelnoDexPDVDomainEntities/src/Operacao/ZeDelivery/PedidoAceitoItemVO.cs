/*
 * Holds one item of an accepted delivery order: the channel's product code, EAN, description and
 * unit, and its prices and quantity. It also holds discount, freight and fee amounts, the net
 * total, an optional local product id, and optional sale and sale item ids. PedidoAceito attaches
 * it to its parent order.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using System;

namespace PelnoDex.PDV.Domain.Entities.Operacao.ZeDelivery
{
    [Table(Name = "TbOpr_ZeDeliveryPedidoAceitoItem", Description = "Pedidos Aceitos - Itens")]
    public class PedidoAceitoItemVO : PdvEntity
    {
        /// <summary>
        /// Id has a protected setter, so outside code cannot assign it; only this class, a subclass
        /// or reflection can set the incremental value.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cPedidoAceitoItem", Header = "Item")]
        public double? Id { get; protected set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cPedidoAceito", ForeignKey = "cPedidoAceito", IsNullable = false, Lazy = false)]
        public PedidoAceitoVO PedidoAceito { get; set; }

        /// <summary>
        /// Nullable, so an item can be stored with no local product linked.
        /// </summary>
        [Column(Name = "cProduto", Header = "Produto", IsNullable = true)]
        public double? ProdutoId { get; set; }

        [Column(Name = "CodigoZeDelivery", Header = "Código Zé")]
        public string CodigoZeDelivery { get; set; }

        [Column(Name = "Ean", Header = "GTIN", IsNullable = false, Length = 14)]
        public string Ean { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 120)]
        public string Descricao { get; set; }

        [Column(Name = "Unidade", Header = "Unidade", Length = 2)]
        public string Unidade { get; set; }

        [Column(Name = "PrecoVenda", Header = "Pr. Venda")]
        public decimal PrecoVenda { get; set; }

        [Column(Name = "Preco", Header = "Preço")]
        public decimal Preco { get; set; }

        [Column(Name = "Quantidade", Header = "Qtde")]
        public decimal Quantidade { get; set; }

        [Column(Name = "PrecoTotal", Header = "Preço Total")]
        public decimal PrecoTotal { get; set; }

        [Column(Name = "DescontoValor", Header = "Desconto($)")]
        public decimal DescontoValor { get; set; }

        [Column(Name = "FreteValor", Header = "Frete($)")]
        public decimal FreteValor { get; set; }

        [Column(Name = "TaxaValor", Header = "Taxa($)")]
        public decimal TaxaValor { get; set; }

        [Column(Name = "PrecoTotalLiquido", Header = "Preço Total Líquido")]
        public decimal PrecoTotalLiquido { get; set; }

        /// <summary>
        /// VendaId and VendaItemId are nullable and default to null, so an item can exist without a
        /// sale line.
        /// </summary>
        [Column(Name = "cVenda", Header = "Venda Id")]
        public double? VendaId { get; set; }

        [Column(Name = "cVendaItem", Header = "Venda Item Id")]
        public int? VendaItemId { get; set; }
    }
}
