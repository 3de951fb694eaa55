/*
 * Records which operation included cheque receivables, in
 * TbOpr_FinanceiroChequeReceberOperacaoInclusao.
 */
namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque
{
	using System.ComponentModel;	

	using Veltatec.Data.Framework.Attributes;
	using Veltatec.Data.Framework.SqlCommand;


	using PelnoDex.Domain.Contracts;
	using PelnoDex.Domain.Entities.Operacao.Generic;
	
	[Table(Name="TbOpr_FinanceiroChequeReceberOperacaoInclusao", Description="Tabela de Operações Inclusao de Cheque")]
	public partial class ChequeReceberOperacaoInclusaoVO : PelnoDexPersistableEntity
	{	
		#region Relacionamentos
		
		/// <summary>
		/// The operation is mandatory and is a key part, so rows are identified by the operation
		/// that did the inclusion.
		/// </summary>
		[CompositeKeyPart]
		[BelongsTo(Name="cOperacao", ForeignKey="cOperacao", Description="Código da Operação", IsNullable=false)]
		public OperacaoVO Operacao { get; set; }
		#endregion
	}
}
