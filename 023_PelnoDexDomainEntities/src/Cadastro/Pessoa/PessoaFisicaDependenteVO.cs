using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Pessoa
{
    /// <summary>
    /// Each row links a client to one dependant, who is either a registered physical person through
    /// cPessoaDependente or only a typed name in PessoaDependenteNome. Both links are nullable, so
    /// neither is enforced here. DataNascimento is a non-nullable DateTime, so a row without a
    /// known birth date still carries a value.
    /// </summary>
    [TableAttribute(Name = "TbCad_PessoaFisicaDependente", Description = "Tabela de Cadastro de Dependentes")]
    public class PessoaFisicaDependenteVO : PelnoDexEntity
    {
		#region Atributos de Chaves

		/// <summary>
		/// ID da Entidade Dependente
		/// </summary>
        [IncrementalKey()]
        [Column(Name = "cDependente", Header = "Código", Description = "ID da Entidade Dependente")]
        public double? Id { get; protected set; }

        #endregion

		#region Relacionamentos

		/// <summary>
		/// Código da Cliente
		/// </summary>
		[BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Cliente")]
		public PessoaVO Pessoa { get; set; }

		/// <summary>
		/// Código da Cliente Dependente, caso houver
		/// </summary>
		[BelongsTo(Name = "cPessoaDependente", ForeignKey = "cPessoa", Description = "Código da Cliente Dependente, caso houver", IsNullable = true, Lazy = true)]
		public PessoaFisicaVO PessoaDependente { get; set; }

		/// <summary>
		/// Nome da Cliente Dependente
		/// </summary>
		[Column(Name = "PessoaDependenteNome", Header = "Nome", IsNullable = true, Description = "Nome da Cliente Dependente", Length = 60)]
		public string PessoaDependenteNome { get; set; }

		/// <summary>
		/// Código do Grau de Parentesco da Cliente Dependente
		/// </summary>
		[BelongsTo(Name = "cGrauParentesco", ForeignKey = "cGrauParentesco", Description = "Código do Grau de Parentesco da Cliente Dependente", IsNullable = true, Lazy = true)]
		public PessoaFisicaGrauParentescoVO GrauParentesco { get; set; }

		#endregion

		#region Atributos

		/// <summary>
		/// Data de Nascimento da Cliente Dependente
		/// </summary>
		[Column(Name = "DataNascimento", Header = "Nascimento", Description = "Data de Nascimento da Cliente Dependente")]
        public DateTime DataNascimento { get; set; }

		#endregion

	}
}
