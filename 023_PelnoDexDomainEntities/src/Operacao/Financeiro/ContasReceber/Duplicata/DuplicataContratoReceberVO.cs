/*
 * Maps a duplicata record in TbFin_DuplicataContratoReceber that belongs to a receivable contract
 * document. This part of the class adds no columns.
 */
namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata
{
	using System;
	using System.ComponentModel;	

	using Veltatec.Data.Framework.Attributes;
	using Veltatec.Data.Framework.SqlCommand;


	using PelnoDex.Domain.Contracts;
	using PelnoDex.Domain.Entities.Cadastro.Financeiro;
	using PelnoDex.Domain.Entities.Cadastro.Tabelas;
	using PelnoDex.Domain.Entities.Cadastro.CRM;
	
	[Table(Name="TbFin_DuplicataContratoReceber", Description="Tabela de Documentos Financeiros")]
	public partial class DuplicataContratoReceberVO : PelnoDexPersistableEntity
	{	
		#region Relacionamentos
		/// <summary>
		/// Key part: each duplicata row is identified by the contract document it belongs to.
		/// </summary>
		[CompositeKeyPart]
		[BelongsTo(Name="cDocumentoContratoReceber", ForeignKey="cDocumentoContratoReceber", Description="Código da Duplicata", Lazy=true)]
		public DocumentoContratoReceberVO DocumentoContratoReceber { get; set; }

		#endregion
		
	}
	
}
