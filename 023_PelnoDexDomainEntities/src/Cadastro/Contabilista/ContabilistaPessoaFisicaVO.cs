/*
 * Maps an individual (pessoa física) accountant to TbCad_ContabilistaPessoaFisica, pairing a
 * lazily loaded person record with a CRC registration number.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;

namespace PelnoDex.Domain.Entities.Cadastro.Contabilista
{
	[Table(Name = "TbCad_ContabilistaPessoaFisica", Description = "Tabela de Cadastro de Contabilista Pessoa Física")]
	public class ContabilistaPessoaFisicaVO : PelnoDexEntity
	{
		[IncrementalKey]
		[Column(Name = "cContabilistaPessoaFisica", Header = "Código", Description = "Código da Transportadora")]
		public double? Id { get; protected set; }

		/// <summary>
		/// Declared unique, so one person can back at most one individual accountant row.
		/// </summary>
		[BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa", Lazy = true, IsUnique = true)]
		public PessoaFisicaVO PessoaFisica { get; set; }

		/// <summary>
		/// No nullability or length is declared, unlike the CRC on the company accountant.
		/// </summary>
		[Column(Name = "CRC", Header = "CRC", Description = "Número de inscrição do contabilista no Conselho Regional de Contabilidade")]
		public string CRC { get; set; }

		/// <summary>
		/// Walks from PessoaFisica to Pessoa to NomeRazao, so a null at either step throws
		/// NullReferenceException.
		/// </summary>
		public override string DefaultText => PessoaFisica.Pessoa.NomeRazao;
    }
}
