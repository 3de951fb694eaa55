/*
 * Maps a record in TbOpr_FinanceiroDuplicataPagarOperacaoInclusao linking an OperacaoVO to payable
 * duplicata inclusion. The operation link is the composite key, is non-nullable, and is not marked
 * Lazy.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Generic;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Duplicata
{
    [Table(Name = "TbOpr_FinanceiroDuplicataPagarOperacaoInclusao", Description = "Tabela de Operações Inclusao de Duplicata Receber")]
    public class DuplicataPagarOperacaoInclusaoVO : PelnoDexPersistableEntity
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false)]
        public OperacaoVO Operacao { get; set; }
    }
}
