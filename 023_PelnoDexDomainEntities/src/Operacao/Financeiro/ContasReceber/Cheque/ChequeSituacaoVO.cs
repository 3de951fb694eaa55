/*
 * Records situation events for a cheque installment in TbOpr_ChequeSituacao. Each event has an
 * incremental Id, a situation type, the operation that produced it, a date and an optional note.
 * PrimeiroAnexo is filled from the subquery that PrimeiroAnexoQuery builds, which matches
 * file-operation rows to this row's operation by company and operation id. DefaultTextExpressions
 * gives the Id and the situation type's description as the entity's text.
 */
namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque
{
	using System;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Collections.Generic;
	using System.ComponentModel;	

	using Veltatec.Data.Framework.Attributes;
	using Veltatec.Data.Framework.Criteria;
	using Veltatec.Data.Framework.SqlCommand;
	using Veltatec.Data.Framework.Manager;


	using PelnoDex.Domain.Contracts;
	using PelnoDex.Domain.Entities.Cadastro.Financeiro;
	using PelnoDex.Domain.Entities.Cadastro.Tabelas;
    using PelnoDex.Domain.Entities.Operacao.Generic;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
    using PelnoDex.Domain.Entities.Upload;

	[Table(Name="TbOpr_ChequeSituacao", Description="Tabela de Cadastro de situações de cheques")]
	public partial class ChequeSituacaoVO : PelnoDexEntity
	{	
		#region Relacionamentos

		/// <summary>
		/// The key is generated incrementally, and the nullable type lets a new instance exist
		/// before it has one.
		/// </summary>
		[IncrementalKey]
		[Column(Name="cChequeSituacao", Header="Código" , Description="Código da situação do Cheque" )]
		public double? Id { get; set; }

        [BelongsTo(Name = "cDocumentoParcelaReceber", ForeignKey = "cDocumentoParcelaReceber", Description = "Código do Cheque Parcela")]
        public ChequeParcelaReceberVO ChequeParcelaReceber { get; set; }

        [BelongsTo(Name = "cChequeTipoSituacao", ForeignKey = "cChequeTipoSituacao", Description = "Código do tipo da situação do Cheque")]
        public ChequeTipoSituacaoVO ChequeTipoSituacao { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao")]
        public OperacaoVO Operacao { get; set; }

        /// <summary>
        /// Mapped to the column Data, not to a column named DataDevolucao.
        /// </summary>
        [Column(Name = "Data", Description = "Data da Devolucao" )]
        public DateTime DataDevolucao { get; set; }

        [Column(Name = "Observacao", Header = "Observação", IsNullable = true)]
        public string Observacao { get; set; }

        /// <summary>
        /// Computed through a subquery. SubQueryFuncName must match the PrimeiroAnexoQuery method
        /// name, so renaming one means renaming the other.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
        public double? PrimeiroAnexo { get; set; }

        /// <summary>
        /// Builds a correlated subquery over ArquivoOperacaoVO that selects the operation Id, with
        /// Max(1) applied. It is tied to the outer row reached through fatherQuery and
        /// accessPathReference.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            ArquivoOperacaoVO arquivoOperacao = new ArquivoOperacaoVO();
            // Never populated. vendaEstorno only gives the lambdas a typed path to this entity's
            // Operacao fields on the outer side of the comparisons.
            ChequeSituacaoVO vendaEstorno = new ChequeSituacaoVO();

            var query = QueryCommand.OfSub(arquivoOperacao)
            .Select(() => arquivoOperacao.Operacao.Id)
            .Max(1);

            // Two conditions link the file's operation to the outer row's operation: the same
            // company Id and the same operation Id.
            var criteria = query.Where(Veltatec.Data.Framework.Criteria.DetachedCriteria.New(
                () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, vendaEstorno.Operacao.Empresa.Id),
                () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, vendaEstorno.Operacao.Id)
                ));
            return criteria;
        }

        /// <summary>
        /// The text expressions are the Id followed by the situation type's Descricao.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Captures this instance so the lambdas below describe its own property paths.
                ChequeSituacaoVO entityInstance = this;

                return Veltatec.Data.Framework.Criteria.ExpressionList.New<Expression<Func<object>>>(
                    () => entityInstance.Id,
                    () => entityInstance.ChequeTipoSituacao.Descricao
                );
            }
        }
        #endregion
	}
}
