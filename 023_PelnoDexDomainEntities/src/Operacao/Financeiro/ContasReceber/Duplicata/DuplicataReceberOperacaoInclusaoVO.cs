/*
 * Records which operation included duplicata receivables, in
 * TbOpr_FinanceiroDuplicataReceberOperacaoInclusao.
 */
namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata
{
	using System.ComponentModel;

	using Veltatec.Data.Framework.Attributes;
	using Veltatec.Data.Framework.SqlCommand;


	using PelnoDex.Domain.Contracts;
	using PelnoDex.Domain.Entities.Operacao.Generic;
	
	[Table(Name="TbOpr_FinanceiroDuplicataReceberOperacaoInclusao", Description="Tabela de Operações Inclusao de Duplicata")]
	public partial class DuplicataReceberOperacaoInclusaoVO : PelnoDexPersistableEntity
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
