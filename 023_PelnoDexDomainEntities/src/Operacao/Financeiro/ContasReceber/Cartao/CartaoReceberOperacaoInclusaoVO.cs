/*
 * Records which operation included card receivables, in
 * TbOpr_FinanceiroCartaoReceberOperacaoInclusao.
 */
namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao
{
	using System.ComponentModel;	

	using Veltatec.Data.Framework.Attributes;
	using Veltatec.Data.Framework.SqlCommand;


	using PelnoDex.Domain.Contracts;
	using PelnoDex.Domain.Entities.Operacao.Generic;
	
	[Table(Name="TbOpr_FinanceiroCartaoReceberOperacaoInclusao", Description="Tabela de Operações Inclusao de Cartao")]
	public partial class CartaoReceberOperacaoInclusaoVO : PelnoDexPersistableEntity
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
