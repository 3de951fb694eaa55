/*
 * Maps a company (pessoa jurídica) accountant to TbCad_ContabilistaPessoaJuridica, tying a lazily
 * loaded company person to an optional, deprecated CRC.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;

namespace PelnoDex.Domain.Entities.Cadastro.Contabilista
{
	[Table(Name = "TbCad_ContabilistaPessoaJuridica", Description = "Tabela de Cadastro de Contabilista Pessoa Juridica")]
	public class ContabilistaPessoaJuridicaVO : PelnoDexEntity
	{
		[IncrementalKey]
		[Column(Name = "cContabilistaPessoaJuridica", Header = "Código", Description = "Código da Transportadora")]
		public double? Id { get; protected set; }

		/// <summary>
		/// Declared unique, so one company can back at most one accountant row.
		/// </summary>
		[BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa", Lazy = true, IsUnique = true)]
		public PessoaJuridicaVO PessoaJuridica { get; set; }

		/// <summary>
		/// Marked IsDeprecated and nullable, so rows can omit it. The individual accountant keeps
		/// its CRC without these flags.
		/// </summary>
		[Column(Name = "CRC", Header = "CRC", Description = "Número de inscrição do contabilista no Conselho Regional de Contabilidade", IsNullable = true, IsDeprecated = true)]
		public string CRC { get; set; }

		/// <summary>
		/// Walks PessoaJuridica and then Pessoa, so a null at either step throws
		/// NullReferenceException.
		/// </summary>
		public override string DefaultText => PessoaJuridica.Pessoa.NomeRazao;

	}
}
