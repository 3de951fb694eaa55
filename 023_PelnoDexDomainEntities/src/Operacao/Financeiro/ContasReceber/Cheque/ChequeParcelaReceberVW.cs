/*
 * Maps cheque installments onto the view VwFin_ChequeParcelaReceber, built from its SQL resource.
 * It inherits every installment mapping and adds optional agreement and sale links.
 */
namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque
{
	using System.ComponentModel;	

	using Veltatec.Data.Framework.Attributes;
	using Veltatec.Data.Framework.SqlCommand;


	using PelnoDex.Domain.Contracts;
	using PelnoDex.Domain.Entities.Cadastro.CRM;
	using PelnoDex.Domain.Entities.Operacao.Atendimento;
	using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Contracts;
	using Veltatec.Data.Framework.Manager;

	[Table(Name="VwFin_ChequeParcelaReceber", Description="Tabela de Documentos Financeiros", IsView=true, Resource="View.VwFin_ChequeParcelaReceber.sql")]
	public partial class ChequeParcelaReceberVW : ChequeParcelaReceberVO
	{	
		#region Relacionamentos

        /// <summary>
        /// Optional agreement, null when the view row has no cConvenio.
        /// </summary>
        [BelongsTo(Name = "cConvenio", ForeignKey = "cConvenio", Description = "Código do Convenio", IsNullable = true)]
        public PelnoDex.Domain.Entities.Cadastro.CRM.ConvenioVO Convenio { get; set; }
		
		/// <summary>
		/// Optional sale, reached through cVenda.
		/// </summary>
		[BelongsTo(Name="cVenda", ForeignKey="cVenda", IsNullable=true)]
		public VendaVO Venda { get; set; }

		#endregion
		

	}
	
}
