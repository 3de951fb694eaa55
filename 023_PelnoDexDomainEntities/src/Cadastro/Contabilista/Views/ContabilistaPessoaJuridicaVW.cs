/*
 * Reads company accountants through the VwCad_ContabilistaPessoaJuridica view, whose SQL is named
 * by the Resource setting. The class inherits all of ContabilistaPessoaJuridicaVO and adds
 * optional, lazily loaded address, phone and e-mail links.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;

namespace PelnoDex.Domain.Entities.Cadastro.Contabilista.Views
{
	[Table(Name = "VwCad_ContabilistaPessoaJuridica", Description = "View de Cadastro de Contabilista PJ", IsView = true, Resource = "View.VwCad_ContabilistaPessoaJuridica.sql")]
	public class ContabilistaPessoaJuridicaVW : ContabilistaPessoaJuridicaVO
	{
		/// <summary>
		/// Each link is keyed by a column the view exposes (cEndereco, cFone, cEmail) and is
		/// declared nullable.
		/// </summary>
		[BelongsTo(Name = "Endereco", ForeignKey = "cEndereco", Description = "Código do Endereço", IsNullable = true, Lazy = true)]
		public PessoaEnderecoVO Endereco { get; set; }

		[BelongsTo(Name = "Fone", ForeignKey = "cFone", Description = "Código do Fone", IsNullable = true, Lazy = true)]
		public PessoaFoneVO Fone { get; set; }

		[BelongsTo(Name = "Email", ForeignKey = "cEmail", IsNullable = true, Lazy = true)]
		public PessoaEmailVO Email { get; set; }
	}
}
