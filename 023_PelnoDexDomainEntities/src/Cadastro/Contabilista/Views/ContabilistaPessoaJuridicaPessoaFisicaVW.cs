/*
 * Mirrors the link between company and individual accountants through the
 * VwCad_ContabilistaPessoaJuridicaPessoaFisica view, built from the named SQL resource. It derives
 * from PelnoDexEntity directly rather than from the table entity.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Contabilista.Views
{
	[Table(Name = "VwCad_ContabilistaPessoaJuridicaPessoaFisica", Description = "Tabela de Cadastro de Contabilista Pessoa Juridica", IsView = true, Resource = "View.VwCad_ContabilistaPessoaJuridicaPessoaFisica.sql")]
	public class ContabilistaPessoaJuridicaPessoaFisicaVW : PelnoDexEntity
	{

		/// <summary>
		/// Both key parts point to the view types instead of the plain entities, so following them
		/// reaches the extra address, phone and e-mail links.
		/// </summary>
		[CompositeKeyPart]
		[BelongsTo(Name = "cContabilistaPessoaJuridica", ForeignKey = "cContabilistaPessoaJuridica", Description = "Código Contabilista Pessoa Jurídica")]
		public ContabilistaPessoaJuridicaVW ContabilistaPessoaJuridica { get; set; }

		[CompositeKeyPart]
		[BelongsTo(Name = "cContabilistaPessoaFisica", ForeignKey = "cContabilistaPessoaFisica", Description = "Código Contabilista Pessoa Física")]
		public ContabilistaPessoaFisicaVW ContabilistaPessoaFisica { get; set; }
	}
}
