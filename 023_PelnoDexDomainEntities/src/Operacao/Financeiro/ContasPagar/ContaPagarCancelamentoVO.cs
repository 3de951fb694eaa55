/*
 * Maps a row of TbOpr_FinanceiroContaPagarCancelamento that holds only its link to an OperacaoVO.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Generic;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar {
    [Table( Name = "TbOpr_FinanceiroContaPagarCancelamento", Description = "Tabela de Operações de Cancelamento de Contas a Pagar" )]
    public class ContaPagarCancelamentoVO : PelnoDexPersistableEntity {

        /// <summary>
        /// The operation reference is declared non-nullable and is the composite key part, so it
        /// identifies the row.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo( Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false )]
        public OperacaoVO Operacao { get; set; }

        public ContaPagarCancelamentoVO() { }
    }
}
