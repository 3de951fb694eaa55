/*
 * Maps the view VwOpr_RetirarOperacaoPessoaControle, which gives one row per company and person
 * with a quantity and a concluded flag. It is the item control view without the product packaging
 * in its key.
 */
using Veltatec.Data.Framework.Attributes;
using Newtonsoft.Json;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Operacao.RetirarItem
{
	[Table(Name = "VwOpr_RetirarOperacaoPessoaControle", Description = "Tabela de Controle dos Pessoa à retirar"
		, IsView = true, Resource = "View.VwOpr_RetirarOperacaoPessoaControle.sql")]
	public class RetirarOperacaoPessoaControleVW : PelnoDexEntity
	{
		/// <summary>
		/// The key is Empresa plus Pessoa, so there is no per-product split here.
		/// </summary>
		[CompositeKeyPart]
		[BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
		public virtual EmpresaVO Empresa { get; set; }

		[CompositeKeyPart]
		[BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa")]
		public virtual PessoaVO Pessoa { get; set; }

		[Column(Name = "Quantidade", Header = "Quantidade", Scale = 4)]
		public virtual decimal Quantidade { get; set; }

		[Column(Name = "IsConcluido", Header = "Concluido?")]
		public virtual bool IsConcluido { get; set; }
	}
}
