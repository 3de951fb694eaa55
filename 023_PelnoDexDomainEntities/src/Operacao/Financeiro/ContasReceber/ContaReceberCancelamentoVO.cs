/*
 * Declares the table row for a cancellation of receivables. Its only own member is a required
 * Operacao reference marked as a composite key part, and everything else comes from
 * PelnoDexPersistableEntity.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Generic;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber
{
    [Table(Name = "TbOpr_FinanceiroContaReceberCancelamento", Description = "Tabela de Operações de Cancelamento de Contas a Receber")]
    public class ContaReceberCancelamentoVO : PelnoDexPersistableEntity
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false)]
        public OperacaoVO Operacao { get; set; }
    }
}
