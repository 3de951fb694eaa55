/*
 * Links a client to a convênio in TbCad_ConvenioCliente, keyed by the pair Convenio plus Cliente.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;

namespace PelnoDex.Domain.Entities.Cadastro.CRM
{
	[Table(Name = "TbCad_ConvenioCliente", Description = "Tabela de Clientes Vinculados a Convênios")]
	public class ConvenioClienteVO : PelnoDexEntity
	{
		[CompositeKeyPart]
		[BelongsTo(Name = "cConvenio", ForeignKey = "cConvenio", Description = "Código do Convenio")]
		public ConvenioVO Convenio { get; set; }

		/// <summary>
		/// Cliente is also declared unique, so a client can appear in only one row and thus belong
		/// to at most one convênio, even though the key has two parts.
		/// </summary>
		[CompositeKeyPart]
		[BelongsTo(Name = "cCliente", ForeignKey = "cCliente", Description = "Código do Cliente", IsUnique = true)]
		public ClienteVO Cliente { get; set; }

		/// <summary>
		/// Throws NullReferenceException if Cliente or its Pessoa is null.
		/// </summary>
		public override string DefaultText => Cliente.Pessoa.NomeRazao;

	}
}
