/*
 * Maps a bonus item of a purchase order onto TbOpr_PedidoCompraItemBonificado, keyed by an
 * incremental Id plus the owning PedidoCompraVO. The row carries its own copies of EAN,
 * description, NCM and product code beside an optional ProdutoEmbalagem reference. It also holds
 * quantities, unit and total values, discounts and freight. DescontoValorTotal and
 * ValorTotalLiquidoProduto are recomputed from the stored values on each read. The getter of
 * DescontoPercentual is computed the same way, even though the property is mapped to a column.
 */
#region Usings
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Compra;
#endregion

namespace PelnoDex.Domain.Entities.Operacao.Compra {
	[Table(Name = "TbOpr_PedidoCompraItemBonificado", Description = "Tabela de Items Bonificados de Pedido de Compra")]
	public class PedidoCompraItemBonificadoVO : PelnoDexPersistableEntity {

		#region Incremental key

		/// <summary>
		/// The protected setter means outside code cannot assign the key; it is null until a value
		/// is set within the class hierarchy.
		/// </summary>
		[IncrementalKey]
		[Column(Name = "cPedidoCompraItemBonificado", Header = "Código")]
		public double? Id { get; protected set; }

		#endregion

		#region Composite

		[CompositeKeyPart]
		[BelongsTo(Name = "cPedidoCompra", ForeignKey = "cPedidoCompra", Description = "Pedido Compra")]
		public PedidoCompraVO PedidoCompra { get; set; }

		#endregion
		
		#region Properties
		
		/// <summary>
		/// Nullable, so an item can be stored without a registered package.
		/// </summary>
		[BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", Description = "Código do Produto Embalagem", IsNullable = true)]
		public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }
				
		[Column(Name = "Ean", Header = "Ean")]
		public string Ean { get; set; }
		
		[Column(Name = "Descricao", Header = "Descricao", Length = 200)]
		public string Descricao { get; set; }
		
		/// <summary>
		/// Stored with four decimal places.
		/// </summary>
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
		public double CodigoProduto { get; set; }

		[Column(Name = "Ncm", Header = "Ncm")]
		public string Ncm { get; set; }
								
		[Column(Name = "DescontoValor", Header = "Desconto(R$)")]
		public decimal DescontoValor { get; set; }
		
		[Column(Name = "DescontoProdutoValor", Header = "Desconto Produto(R$)")]
		public decimal DescontoProdutoValor { get; set; }

		[Column(Name = "DescontoProdutoPercentual", Header = "Desconto Produto(%)")]
		public decimal DescontoProdutoPercentual { get; set; }
		
		/// <summary>
		/// Unmapped sum; DescontoValor 12 and DescontoProdutoValor 3 give 15.
		/// </summary>
		public decimal DescontoValorTotal {
			get { return DescontoValor + DescontoProdutoValor; }
		}

		[Column(Name = "DescontoPercentual", Header = "Desconto Total(%)", Default = 0)]
		public decimal DescontoPercentual {
			// Computes the total discount as a percentage of ValorTotalBruto: bruto 200 with
			// discounts 10 and 5 gives (15 × 100) / 200 = 7.5; a bruto of zero or less returns 0
			// instead of dividing.
			get {
				if (this.ValorTotalBruto > 0)
					return ((this.DescontoProdutoValor + this.DescontoValor) * 100) / this.ValorTotalBruto;
				return 0;
			}
			set {
				descontoPercentual = value;
			}
		}

		private decimal descontoPercentual = 0;

		[Column(Name = "FreteValor", Header = "FreteValor")]
		public decimal FreteValor { get; set; }

		[Column(Name = "FretePercentual", Header = "FretePercentual", Default = 0)]
		public decimal FretePercentual { get; set; }
		
		/// <summary>
		/// Subtracts only the product discount, not DescontoValor: bruto 200 with product discount
		/// 5 gives 195.
		/// </summary>
		public decimal ValorTotalLiquidoProduto {
			get { return this.ValorTotalBruto - this.DescontoProdutoValor; }
		}
		
		/// <summary>
		/// New rows default to PedidoCompraItemTipoEnum.Cadastrado.
		/// </summary>
		[Column(Name = "Tipo", Header = "Tipo", Description = "Tipo do Item", Default = PedidoCompraItemTipoEnum.Cadastrado)]
		public PedidoCompraItemTipoEnum Tipo { get; set; }

		#endregion

	}
}
