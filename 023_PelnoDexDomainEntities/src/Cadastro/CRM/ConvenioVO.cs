/*
 * Maps a convênio to TbCad_Convenio with a protected-set key and a lazily loaded owning client,
 * whose person name is its display text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;

namespace PelnoDex.Domain.Entities.Cadastro.CRM
{
	[Table(Name = "TbCad_Convenio", Description = "Tabela de Cadastro de Convênios")]
	public class ConvenioVO : PelnoDexEntity
	{
		[IncrementalKey]
		[Column(Name = "cConvenio", Header = "Código", Description = "Código do Convênio")]
		public double? Id { get; protected set; }

		[BelongsTo(Name = "cCliente", ForeignKey = "cCliente", Description = "Código do Cliente", Lazy = true)]
		public ClienteVO Cliente { get; set; }

		/// <summary>
		/// Dereferences Cliente and then Pessoa, so a null at either step throws
		/// NullReferenceException.
		/// </summary>
		public override string DefaultText => Cliente.Pessoa.NomeRazao;

	}
}
