/*
 * Maps ProdutosEstoque rows, keyed by a lazy BelongsTo link to the product, with one counter for
 * each kind of stock movement. EstoqueAtual derives the balance from these counters each time it
 * is read.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Produto
{
	/// <summary>
	/// Caminho: Cadastro >> Estoque
	/// Tabela: ProdutosEstoque
	/// </summary>
	[Table(Name = "ProdutosEstoque")]
	public class ProdutoEstoqueVO : SafeEntity
	{
		[CompositeKeyPart, BelongsTo(Name = "Produto", ForeignKey = "Codigo", Header = "Produto", IsNullable = false, Lazy = true)]
		public ProdutoVO Produto { get; set; }
		[Column(Name = "SaldoInicial", Header = "Saldo Inicial")]
		public double SaldoInicial { get; set; }
		[Column(Name = "Entradas", Header = "Entradas")]
		public double Entradas { get; set; }
		[Column(Name = "EntradasNF", Header = "Entradas NF")]
		public double EntradasNF { get; set; }
		[Column(Name = "Compras", Header = "Compras")]
		public double Compras { get; set; }
		[Column(Name = "Estornos", Header = "Estornos")]
		public double Estornos { get; set; }
		[Column(Name = "Saidas", Header = "Saidas")]
		public double Saidas { get; set; }
		[Column(Name = "SaidasNF", Header = "Saidas NF")]
		public double SaidasNF { get; set; }
		[Column(Name = "Vendas", Header = "Vendas")]
		public double Vendas { get; set; }
		[Column(Name = "Condicional", Header = "Condicional")]
		public double Condicional { get; set; }
		[Column(Name = "Os", Header = "Os")]
		public double OrderServico { get; set; }

		/// <summary>
		/// Has no Column attribute. Adds the five inflow counters and subtracts the five outflows:
		/// for example, 10+5+0+20+1 = 36 in and 2+0+12+3+1 = 18 out gives a balance of 18. The
		/// result goes negative when outflows exceed inflows.
		/// </summary>
		public double EstoqueAtual
		{
			get
			{
				return this.SaldoInicial + this.Entradas + this.EntradasNF + this.Compras + this.Estornos - (this.Saidas + this.SaidasNF + this.Vendas + this.Condicional + this.OrderServico);
			}
		}
	}
}
