/*
 * Maps the same ProdutosEstoque table as ProdutoEstoqueVO, but holds the product key as a plain
 * double from column Produto instead of a lazily loaded reference. It derives the balance the same
 * way.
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
	public class SafeProdutoEstoqueVO : SafeEntity
	{
		[CompositeKeyPart, Column(Name = "Produto", Header = "Código")]
		public double ProdutoId { get; set; }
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
		/// Computed on every read by adding SaldoInicial, Entradas, EntradasNF, Compras and
		/// Estornos, then subtracting Saidas, SaidasNF, Vendas, Condicional and OrderServico. For
		/// example, 0 initial plus 50 Compras, minus 20 Vendas and 5 OrderServico, gives 25.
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
