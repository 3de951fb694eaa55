/*
 * Maps the receipt-cancellation table, mirroring the payment-cancellation entity: one required
 * operation link that is also a key part.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using Veltatec.Util;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento
{
    /// <summary>
    /// DocumentoRecebimentoVO references this entity through its nullable
    /// OperacaoCancelamentoRecebimento link.
    /// </summary>
    [Table(Name = "TbOpr_FinanceiroDocumentoRecebimentoCancelamento", Description = "Tabela de Operações de Cancelamento de Recebimentos")]
    public class DocumentoCancelamentoRecebimentoVO : PelnoDexPersistableEntity
    {
        #region [[ prop ]]

        /// <summary>
        /// Because this link is a composite key part and non-nullable, every cancellation row must
        /// carry a cOperacao.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false)]
        public OperacaoVO Operacao { get; set; }

        #endregion
    }
}
