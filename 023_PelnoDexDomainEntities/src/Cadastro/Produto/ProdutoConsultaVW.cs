using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
	/// <summary>
	/// View de Consulta de Produtos.
	/// </summary>
	[Table(Name = "VwCad_ProdutoConsulta", Description = "View de Consulta de Produtos", IsView = true, Resource = "View.VwCad_ProdutoConsulta.sql")]
	public class ProdutoConsultaVW : FormacaoPrecoVO
	{
		#region Propriedades
		/// <summary>
		/// Códiog da Empresa.
		/// </summary>
		[CompositeKeyPart]
		[BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", Lazy = false)]
		public EmpresaVO Empresa { get; set; }

		/// <summary>
		/// This is the product linked by cProduto. It is nullable, so rows without a product still
		/// load.
		/// </summary>
		[BelongsTo(Name = "cProduto", ForeignKey = "cProduto", IsNullable = true)]
		public ProdutoVO Produto { get; set; }

		/// <summary>
		/// Produto Referencia.
		/// </summary>
		[BelongsTo(Name = "cProdutoReferencia", ForeignKey = "cProdutoReferencia", IsNullable = true)]
		public ProdutoReferenciaVO ProdutoReferencia { get; set; }

		/// <summary>
		/// Produto Embalagem Preferencia.
		/// </summary>
		[BelongsTo(Name = "cProdutoEmbalagemPreferencia", ForeignKey = "cProdutoEmbalagemPreferencia", IsNullable = true)]
		public ProdutoEmbalagemPreferenciaVO ProdutoEmbalagemPreferencia { get; set; }

		/// <summary>
		/// Entradas da NFe.
		/// </summary>
		[Column(Name = "EntradasNFe")]
		public Decimal EntradasNFe { get; set; }

		/// <summary>
		/// Saídas da NFe.
		/// </summary>
		[Column(Name = "SaidasNFe")]
		public Decimal SaidasNFe { get; set; }

		/// <summary>
		/// Saídas da ECF.
		/// </summary>
		[Column(Name = "SaidasECF")]
		public Decimal SaidasECF { get; set; }

		/// <summary>
		/// Entrega Futura.
		/// </summary>
		[Column(Name = "EntregaFutura")]
		public Decimal EntregaFutura { get; set; }

		/// <summary>
		/// Estoque Atual.
		/// </summary>
		[Column(Name = "EstoqueAtual")]
		public Decimal EstoqueAtual { get; set; }

		/// <summary>
		/// Valor Real à Vista.
		/// </summary>
		[Column(Name = "ValorReal")]
		public Decimal ValorReal { get; set; }

		/// <summary>
		/// Dias sem Movimentação.
		/// </summary>
		[Column(Name = "DiasSemMovimentacao", IsNullable = true)]
		public int? DiasSemMovimentacao { get; set; }

		/// <summary>
		/// Data/Hora da Última Movimentação.
		/// </summary>
		[Column(Name = "DataHoraUltimaMovimentacao", Header = "Data/Hora Última Movimentação", IsOnlyDatePart = false, IsNullable = true)]
		public DateTime? DataHoraUltimaMovimentacao { get; set; }

		/// <summary>
		/// Código da Operação da Imagem.
		/// </summary>
		[Column(Name = "cOperacaoImagem", Header = "Código Operacao Imagem", IsNullable = true)]
		public double? cOperacaoImagem { get; set; }

		/// <summary>
		/// Promoção Ativa?
		/// </summary>
		[Column(Name = "IsPromocaoAtiva", Header = "Promoção Ativa?", Default = false)]
		public bool IsPromocaoAtiva { get; set; }
		#endregion

		/// <summary>
		/// Replaces the inherited search keys with packaging Id, Descricao, unit Sigla, Ean, and
		/// the product's brand Descricao. The last path goes through
		/// ProdutoEmbalagem.Produto.Marca, which is separate from the Produto property declared on
		/// this class.
		/// </summary>
		public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
		{
			get
			{
				// A local copy of this is captured so each lambda reads as entity.Member.
				var entity = this;
				// These are expression trees that are only inspected, so intermediate nulls along
				// a path such as Marca do not throw at this point.
				return new Expression<Func<object>>[]
				{
					() => entity.ProdutoEmbalagem.Id,
					() => entity.ProdutoEmbalagem.Descricao,
					() => entity.ProdutoEmbalagem.ProdutoUnidade.Sigla,
					() => entity.ProdutoEmbalagem.Ean,
					() => entity.ProdutoEmbalagem.Produto.Marca.Descricao
				};
			}
		}
	}
}
