/*
 * Maps the payment-cancellation table, whose only declared column is a required link to an
 * operation that also forms part of the composite key.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using Veltatec.Util;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento
{
    /// <summary>
    /// Inherits from PelnoDexPersistableEntity, so any further key or audit columns come from that
    /// base class.
    /// </summary>
    [Table(Name = "TbOpr_FinanceiroDocumentoPagamentoCancelamento", Description = "Tabela de Operações de Cancelamento de Pagamentos")]
    public class DocumentoCancelamentoPagamentoVO : PelnoDexPersistableEntity
    {
        #region [[ prop ]]

        /// <summary>
        /// The operation link is both a composite key part and non-nullable, so a row cannot exist
        /// without its cOperacao.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false)]
        public OperacaoVO Operacao { get; set; }

        #endregion
    }
}
