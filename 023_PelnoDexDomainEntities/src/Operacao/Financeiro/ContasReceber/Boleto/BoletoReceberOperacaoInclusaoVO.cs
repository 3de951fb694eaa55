/*
 * Maps TbOpr_FinanceiroBoletoReceberOperacaoInclusao, whose rows hold only a reference to an
 * OperacaoVO, in the same shape as ContaPagarCancelamentoVO.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Generic;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto {
    [Table( Name = "TbOpr_FinanceiroBoletoReceberOperacaoInclusao", Description = "Tabela de Operações Inclusao de Boleto" )]
    public class BoletoReceberOperacaoInclusaoVO : PelnoDexPersistableEntity {

        /// <summary>
        /// The operation reference is declared non-nullable and forms the composite key part.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo( Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false )]
        public OperacaoVO Operacao { get; set; }

        public BoletoReceberOperacaoInclusaoVO() { }
    }
}
