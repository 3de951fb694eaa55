/*
 * Maps a record in TbOpr_FinanceiroChequePagarOperacaoInclusao linking an OperacaoVO to payable
 * cheque inclusion. The operation link is the composite key, is non-nullable, and is not marked
 * Lazy.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Generic;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cheque
{
    [Table(Name = "TbOpr_FinanceiroChequePagarOperacaoInclusao", Description = "Tabela de Operações Inclusao de Cheque Receber")]
    public class ChequePagarOperacaoInclusaoVO : PelnoDexPersistableEntity
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false)]
        public OperacaoVO Operacao { get; set; }
    }
}
