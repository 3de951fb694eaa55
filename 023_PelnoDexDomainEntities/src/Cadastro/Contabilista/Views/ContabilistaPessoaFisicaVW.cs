/*
 * Reads individual accountants through the VwCad_ContabilistaPessoaFisica view, whose SQL is named
 * by the Resource setting. The class inherits every mapped member of ContabilistaPessoaFisicaVO
 * and adds optional, lazy links to an address, a phone and an e-mail.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;


namespace PelnoDex.Domain.Entities.Cadastro.Contabilista.Views
{
	[Table(Name = "VwCad_ContabilistaPessoaFisica", Description = "View de Cadastro de Contabilistaes PF", IsView = true, Resource = "View.VwCad_ContabilistaPessoaFisica.sql")]
	public class ContabilistaPessoaFisicaVW : ContabilistaPessoaFisicaVO
	{
		/// <summary>
		/// The view supplies cEndereco, cFone and cEmail keys for these three links, each declared
		/// nullable.
		/// </summary>
		[BelongsTo(Name = "Endereco", ForeignKey = "cEndereco", Description = "Código do Endereço", IsNullable = true, Lazy = true)]
		public PessoaEnderecoVO Endereco { get; set; }

		[BelongsTo(Name = "Fone", ForeignKey = "cFone", Description = "Código do Fone", IsNullable = true, Lazy = true)]
		public PessoaFoneVO Fone { get; set; }

		[BelongsTo(Name = "Email", ForeignKey = "cEmail", IsNullable = true, Lazy = true)]
		public PessoaEmailVO Email { get; set; }
	}
}
