/*
 * Maps a cheque record in TbFin_ChequeContratoReceber that belongs to a receivable contract
 * document. This part of the class adds no columns.
 */
namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque
{
	using System;
	using System.ComponentModel;	

	using Veltatec.Data.Framework.Attributes;
	using Veltatec.Data.Framework.SqlCommand;


	using PelnoDex.Domain.Contracts;
	using PelnoDex.Domain.Entities.Cadastro.Financeiro;
	using PelnoDex.Domain.Entities.Cadastro.Tabelas;
	using PelnoDex.Domain.Entities.Cadastro.CRM;
	
	[Table(Name="TbFin_ChequeContratoReceber", Description="Tabela de Cheques Financeiros")]
	public partial class ChequeContratoReceberVO : PelnoDexPersistableEntity
	{	
		#region Relacionamentos
		/// <summary>
		/// Key part: each cheque row is identified by its cDocumentoContratoReceber.
		/// </summary>
		[CompositeKeyPart]
		[BelongsTo(Name="cDocumentoContratoReceber", ForeignKey="cDocumentoContratoReceber", Description="Código do Cheque", Lazy=true)]
        public DocumentoContratoReceberVO DocumentoContratoReceber { get; set; }

		#endregion
		
	}
	
}
