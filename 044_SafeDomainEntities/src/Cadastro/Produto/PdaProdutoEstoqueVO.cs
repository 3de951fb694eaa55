/*
 * Maps a row of the pda.ProdutosEstoque table holding one order stock quantity, EstoquePedido. The
 * row is keyed by seller, company and product together through the three CompositeKeyPart
 * properties. The keys mix types: seller and product are double and company is int.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Produto
{
    /// <summary>
    /// EstoquePedido is decimal here, while PdaProdutoVW reads a column of the same name as double.
    /// </summary>
    [Table(Name = "pda.ProdutosEstoque" )]
    public class PdaProdutoEstoqueVO : SafeEntity
    {
        /// <summary>
        /// Vendedor
        /// </summary>
        [CompositeKeyPart, Column(Name = "Vendedor", Header = "Código do Vendedor" )]
        public double VendedorId { get; set; }

        /// <summary>
        /// Empresa
        /// </summary>
        [CompositeKeyPart, Column(Name = "Empresa", Header = "Código da Empresa" )]
        public int EmpresaId { get; set; }

        /// <summary>
        /// Produto
        /// </summary>
        [CompositeKeyPart, Column(Name = "Produto" )]
        public double Produto { get; set; }

        /// <summary>
        /// EstoquePedido
        /// </summary>
        [Column(Name = "EstoquePedido", Header = "Estoque do Pedido" )]
        public decimal EstoquePedido { get; set; }
    }
}
