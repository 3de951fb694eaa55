/*
 * Persisted row of the treasury inclusion operations table, whose key is built from the referenced
 * operation; the class adds only that link to its base entity.
 */
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Operacao.Generic;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria
{
    /// <summary>
    /// Entidade de persistência para o objeto de valor TesourariaOperacaoInclusaoVO
    /// </summary>
    [Table(Name = "TbOpr_FinanceiroTesourariaOperacaoInclusao", Description = "Tabela de Operações Inclusao de Tesouraria")]
    public class TesourariaOperacaoInclusaoVO : PelnoDexPersistableEntity
    {
        /// <summary>
        /// Operacao is required and marked as part of the row's composite key, so it must be set
        /// before the row is saved.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false)]
        public OperacaoVO Operacao { get; set; }
    }

}
