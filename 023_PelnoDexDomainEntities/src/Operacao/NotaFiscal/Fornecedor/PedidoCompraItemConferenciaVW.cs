/*
 * Maps a view, built from an embedded SQL script, that lists purchase order items for checking.
 * Each row ties a product packaging to a purchase order, with the ordered quantity, the quantity
 * already checked and the net unit value.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Compra;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor
{
    [TableAttribute(Name = "VwOpr_PedidoCompraItemConferencia", Description = "View de Itens da Conferência de Pedidos", IsView = true, Resource = "View.VwOpr_PedidoCompraItemConferencia.sql")]
    public class PedidoCompraItemConferenciaVW : PelnoDexEntity
    {
        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem")]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        [BelongsTo(Name = "cPedidoCompra", ForeignKey = "cPedidoCompra")]
        public PedidoCompraVO PedidoCompra { get; set; }

        /// <summary>
        /// Both quantities default to 0 in the mapping; unlike the other views here, this one
        /// declares no composite key.
        /// </summary>
        [Column(Name = "Quantidade", Header = "Quantidade", Default = 0)]
        public decimal Quantidade { get; set; }

        [Column(Name = "QuantidadeConferida", Header = "Quantidade Conferida", Default = 0)]
        public decimal QuantidadeConferida { get; set; }

        [Column(Name = "ValorUnitarioLiquido", Header = "ValorUnitarioLiquido")]
        public decimal ValorUnitarioLiquido { get; set; }
    }
}
