/*
 * Maps a bank-slip record in TbFin_BoletoContratoReceber that belongs to a receivable contract
 * document. This part of the class adds no columns of its own.
 */
namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto
{
	using System;
	using System.ComponentModel;	

	using Veltatec.Data.Framework.Attributes;
	using Veltatec.Data.Framework.SqlCommand;


	using PelnoDex.Domain.Contracts;
	using PelnoDex.Domain.Entities.Cadastro.Financeiro;
	using PelnoDex.Domain.Entities.Cadastro.Tabelas;
	using PelnoDex.Domain.Entities.Cadastro.CRM;
	
	[Table(Name="TbFin_BoletoContratoReceber", Description="Tabela de Boletos Financeiros")]
	public partial class BoletoContratoReceberVO : PelnoDexPersistableEntity
	{	
		#region Relacionamentos
		/// <summary>
		/// The contract document reference is also a key part, so a slip row is identified by its
		/// cDocumentoContratoReceber.
		/// </summary>
		[CompositeKeyPart]
		[BelongsTo(Name="cDocumentoContratoReceber", ForeignKey="cDocumentoContratoReceber", Description="Código do Boleto", Lazy=true)]
		public DocumentoContratoReceberVO DocumentoContratoReceber { get; set; }

		#endregion
		
	}
	
}
