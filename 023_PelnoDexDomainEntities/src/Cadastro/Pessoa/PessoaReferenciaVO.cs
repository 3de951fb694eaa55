using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Pessoa
{
	/// <summary>
	/// A personal or commercial reference for a client. The referee is either a registered person
	/// through cPessoaReferencia or a free name with an optional phone of up to 18 characters. Both
	/// options are nullable, and Observacao holds at most 200 characters.
	/// </summary>
	[TableAttribute(Name = "TbCad_PessoaReferencia", Description = "Tabela de Cadastro de Referêcias Pessoais/Comerciais")]
	public class PessoaReferenciaVO : PelnoDexEntity
	{
		#region Atributos de Chaves

		/// <summary>
		/// Código da Referência
		/// </summary>
		[IncrementalKey()]
		[Column(Name = "cReferencia", Header = "Código", Description = "Código da Referência")]
		public double? Id { get; protected set; }
		#endregion

		#region Atributos
		/// <summary>
		/// Código da Cliente
		/// </summary>
		[BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Cliente")]
		public PessoaVO Pessoa { get; set; }

		/// <summary>
		/// Código da Cliente Física ou Jurídica de Referência
		/// </summary>
		[BelongsTo(Name = "cPessoaReferencia", Header = "Referência", ForeignKey = "cPessoa",  Description = "Código da Cliente Física ou Jurídica de Referência", IsNullable = true, Lazy = true)]
		public PessoaVO PessoaReferencia { get; set; }

		/// <summary>
		/// Nome/Razão da Cliente Física ou Jurídica de Referência
		/// </summary>
		[Column(Name = "PessoaReferenciaNome", Header = "Nome",  IsNullable = true,  Description = "Nome/Razão da Cliente Física ou Jurídica de Referência", Length = 60)]
		public string PessoaReferenciaNome { get; set; }

		/// <summary>
		/// Fone da Referência Pessoal/Comercial
		/// </summary>
		[Column(Name = "Fone", Header = "Fone",  IsNullable = true, Description = "Fone da Referência Pessoal/Comercial", Length = 18)]
		public string Fone { get; set; }

		/// <summary>
		/// Observação
		/// </summary>
		[Column(Name = "Observacao", Header = "Observação",  IsNullable = true, Length = 200)]
		public string Observacao { get; set; }
		#endregion
	}
}
