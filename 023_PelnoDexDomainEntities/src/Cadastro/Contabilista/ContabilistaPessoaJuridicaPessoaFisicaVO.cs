/*
 * Associates a company accountant with an individual accountant in
 * TbCad_ContabilistaPessoaJuridicaPessoaFisica. The row has no fields beyond the two links, which
 * together form its composite key.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Contabilista
{
	[Table(Name = "TbCad_ContabilistaPessoaJuridicaPessoaFisica", Description = "Tabela de Cadastro de Contabilista Pessoa Juridica")]
	public class ContabilistaPessoaJuridicaPessoaFisicaVO : PelnoDexEntity
	{

		[CompositeKeyPart]
		[BelongsTo(Name = "cContabilistaPessoaJuridica", ForeignKey = "cContabilistaPessoaJuridica", Description = "Código Contabilista Pessoa Jurídica")]
		public ContabilistaPessoaJuridicaVO ContabilistaPessoaJuridica { get; set; }
		
		/// <summary>
		/// Because only the pair forms the key, a given pair appears once, while either side alone
		/// may pair with many others.
		/// </summary>
		[CompositeKeyPart]
		[BelongsTo(Name = "cContabilistaPessoaFisica", ForeignKey = "cContabilistaPessoaFisica", Description = "Código Contabilista Pessoa Física")]
		public ContabilistaPessoaFisicaVO ContabilistaPessoaFisica { get; set; }
	}
}
