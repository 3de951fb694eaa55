/*
 * Maps one purchase order item to the TbOpr_PedidoCompraItem table through the Veltatec
 * attributes, each item belonging to a PedidoCompraVO and optionally to a product packaging.
 * Quantity, unit, gross and net values, discounts and freight are stored columns.
 * DescontoValorTotal, DescontoPercentual and ValorTotalLiquidoProduto are derived from the stored
 * discount and gross total values when read.
 */
using Newtonsoft.Json;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts.Persistence;

using PelnoDex.Domain.Entities.Cadastro.Produto;

using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Enums.Compra;

namespace PelnoDex.Domain.Entities.Operacao.Compra
{
    [Table(Name = "TbOpr_PedidoCompraItem", Description = "Tabela de Items de Pedido de Compra")]
	public class PedidoCompraItemVO : PelnoDexPersistableEntity
	{
        private decimal descontoPercentual;

		/// <summary>
		/// Incremental key; the setter is protected, so outside code cannot assign the item number.
		/// </summary>
		[IncrementalKey]
		[Column(Name="cPedidoCompraItem", Header="Código")]
        public double? Id{ get; protected set; }

        /// <summary>
        /// The parent order is marked as a composite key part together with the incremental Id.
        /// </summary>
        [CompositeKeyPart]
	    [BelongsTo(Name = "cPedidoCompra", ForeignKey = "cPedidoCompra", Description = "Pedido Compra")]
        public PedidoCompraVO PedidoCompra { get; set; }

	    [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", Description = "Código do Produto Embalagem", IsNullable = true)]
	    public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

	    [Column(Name = "Ean", Header = "Ean")]
	    public string Ean { get; set; }

        [Column(Name = "Descricao", Header = "Descricao", Length = 200)]
        public string Descricao { get; set; }

        [Column(Name = "Quantidade", Header = "Quantidade", Scale = 4)]
        public decimal Quantidade { get; set; }

        [BelongsTo(Name = "cProdutoUnidade", ForeignKey = "cProdutoUnidade", Description = "Unidade")]
        public ProdutoUnidadeVO Unidade { get; set; }

        [Column(Name = "ValorUnitarioBruto", Header = "ValorUnitarioBruto")]
        public decimal ValorUnitarioBruto { get; set; }

        [Column(Name = "ValorUnitarioLiquido", Header = "ValorUnitarioLiquido")]
        public decimal ValorUnitarioLiquido { get; set; }

        [Column(Name = "ValorTotalBruto", Header = "ValorTotalBruto")]
        public decimal ValorTotalBruto { get; set; }

        [Column(Name = "ValorTotalLiquido", Header = "ValorTotalLiquido")]
        public decimal ValorTotalLiquido { get; set; }

        [Column(Name = "CodigoProduto", Header = "CodigoProduto", IsNullable = true)]
        public string CodigoProduto { get; set; }

        [Column(Name = "Ncm", Header = "Ncm")]
	    public string Ncm { get; set; }

        [Column(Name = "DescontoValor", Header = "Desconto(R$)")]
        public decimal DescontoValor { get; set; }

        [Column(Name = "DescontoProdutoValor", Header = "Desconto Produto(R$)")]
        public decimal DescontoProdutoValor { get; set; }

        [Column(Name = "DescontoProdutoPercentual", Header = "Desconto Produto(%)")]
        public decimal DescontoProdutoPercentual { get; set; }
        
        /// <summary>
        /// Has no Column attribute; it is recomputed on every read as the fixed discount plus the
        /// product discount.
        /// </summary>
        public decimal DescontoValorTotal => DescontoValor + DescontoProdutoValor;

        [Column(Name = "DescontoPercentual", Header = "Desconto Total(%)", Default = 0)]
        public decimal DescontoPercentual
        {
            get {
                // Both discounts as a share of the gross total, e.g. gross 200, DescontoValor 10
                // and DescontoProdutoValor 20 give (20 + 10) * 100 / 200 = 15. A gross total of
                // zero or less returns 0, so there is no division by zero.
                return ValorTotalBruto > 0 ? (DescontoProdutoValor + DescontoValor) * 100 / ValorTotalBruto : 0;
            }
            set
            {
                descontoPercentual = value;
            }
        }

        [Column(Name = "FreteValor", Header = "FreteValor")]
        public decimal FreteValor { get; set; }

        [Column(Name = "FretePercentual", Header = "FretePercentual", Default = 0)]
        public decimal FretePercentual { get; set; }

        /// <summary>
        /// Gross total minus only the product discount; DescontoValor and freight are not
        /// subtracted, e.g. gross 200 with product discount 20 gives 180.
        /// </summary>
        public decimal ValorTotalLiquidoProduto => ValorTotalBruto - DescontoProdutoValor;

        [Column(Name="Tipo", Header="Tipo", Description="Tipo do Item", Default = 0)]
        public PedidoCompraItemTipoEnum Tipo { get; set; }
    }
}
