/*
 * Declares the table row for an inclusion operation of supplier credit. Its only own member is a
 * required Operacao reference marked as a composite key part, and the rest comes from
 * PelnoDexPersistableEntity.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Generic;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.CreditoFornecedor
{
    [Table(Name = "TbOpr_FinanceiroCreditoFornecedorOperacaoInclusao", Description = "Tabela de Operações Inclusao de Crédito Fornecedor")]
    public class CreditoFornecedorOperacaoInclusaoVO : PelnoDexPersistableEntity
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false)]
        public OperacaoVO Operacao { get; set; }
    }
}
