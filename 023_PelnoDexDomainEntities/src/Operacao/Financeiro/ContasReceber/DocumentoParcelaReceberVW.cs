/*
 * Maps receivable installment documents onto the view VwFin_DocumentoParcelaReceber, built from
 * its SQL resource. It adds agreement and custom-interest links and implements IPersisted and
 * IManagedEntity on top of DocumentoParcelaReceberVO.
 */
namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber
{
	using System.ComponentModel;	

	using Veltatec.Data.Framework.Attributes;
	using Veltatec.Data.Framework.SqlCommand;


	using PelnoDex.Domain.Contracts;
	using PelnoDex.Domain.Entities.Cadastro.CRM;

	using PelnoDex.Domain.Entities.Operacao.Cliente;
	using Veltatec.Data.Framework.Manager;

	[Table(Name = "VwFin_DocumentoParcelaReceber", Description = "View de Parcelas de Documento Financeiro à Receber", IsView = true, Resource = "View.VwFin_DocumentoParcelaReceber.sql")]
	public partial class DocumentoParcelaReceberVW : DocumentoParcelaReceberVO, Veltatec.Domain.Contracts.Contracts.Persistence.IPersisted, IManagedEntity
	{	
		#region Relacionamentos

		/// <summary>
		/// Optional agreement, null when the view row has no cConvenio.
		/// </summary>
		[BelongsTo(Name = "cConvenio", ForeignKey = "cConvenio", Description = "Código do Convenio", IsNullable = true)]
		public PelnoDex.Domain.Entities.Cadastro.CRM.ConvenioVO Convenio { get; set; }

		#endregion
        /// <summary>
        /// Optional custom-interest record joined on cOperacaoClienteJurosPersonalizado and typed
        /// as the ClienteJurosPersonalizadoVW view, so it can be absent.
        /// </summary>
        [BelongsTo(Name = "cOperacaoClienteJurosPersonalizado", ForeignKey = "cOperacaoClienteJurosPersonalizado", Description = "Código do Convenio", IsNullable = true)]
        public ClienteJurosPersonalizadoVW ClienteJurosPersonalizado { get; set; }
		

	}
}
