/*
 * Maps the view VwOpr_RetirarOperacaoItemControle, which tracks items to be withdrawn per company,
 * person and product packaging. Each row carries entry, exit, remaining and to-withdraw quantities
 * plus a concluded flag. The same key without the packaging is used by
 * RetirarOperacaoPessoaControleVW.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.Estoque.Retirada;

namespace PelnoDex.Domain.Entities.Operacao.RetirarItem
{
	[Table(Name = "VwOpr_RetirarOperacaoItemControle", Description = "Tabela de Controle dos Itens à Retirar"
		, IsView = true, Resource = "View.VwOpr_RetirarOperacaoItemControle.sql")]
	public class RetirarOperacaoItemControleVW : PelnoDexEntity
	{
		/// <summary>
		/// Empresa, Pessoa and ProdutoEmbalagem together form the key, so each packaging appears
		/// once per person per company.
		/// </summary>
		[CompositeKeyPart]
		[BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
		public virtual EmpresaVO Empresa { get; set; }

		[CompositeKeyPart]
		[BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa")]
		public virtual PessoaVO Pessoa { get; set; }

		[CompositeKeyPart]
		[BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem"
			, Description = "Código da Embalagem do Produto")]
		public virtual ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

		/// <summary>
		/// All four quantities use four decimal places.
		/// </summary>
		[Column(Name = "QuantidadeEntrada", Header = "Quantidade Entrada", Scale = 4)]
		public virtual decimal QuantidadeEntrada { get; set; }

		[Column(Name = "QuantidadeSaida", Header = "Quantidade Saida", Scale = 4)]
		public virtual decimal QuantidadeSaida { get; set; }

		[Column(Name = "QuantidadeRestante", Header = "Quantidade Restante", Scale = 4)]
		public virtual decimal QuantidadeRestante { get; set; }

		[Column(Name = "QuantidadeRetirar", Header = "Quantidade Retirar", Scale = 4)]
		public virtual decimal QuantidadeRetirar { get; set; }

		/// <summary>
		/// Read from the view as a plain flag.
		/// </summary>
		[Column(Name = "IsConcluido", Header = "Concluido?")]
		public virtual bool IsConcluido { get; set; }
		/// <summary>
		/// Unlike the other columns it is flagged IsAppComputed, so its RetirarItemEnum value is
		/// meant to be set by the application, not read from the view.
		/// </summary>
		[Column(Name = "FiltarProdutosRestantes", Header = "Filtar Produtos Restantes", IsAppComputed = true)]
		public virtual RetirarItemEnum FiltarProdutosRestantes { get; set; }
	}
}
