/*
 * Holds the fields shared by the Cartao, Cheque, Credito, Dinheiro, Pix, Prazo and Vale payment
 * classes. These are links to the operation, the parent payment line, the payment form and the
 * cost centre, plus amounts, a completion flag and an emission time. It has no table attribute;
 * each subclass adds its own table and overrides Id to name its key column.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using System;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Pagamento
{
    public class OperacaoPagamentoGenericVO : PdvEntity
    {
        /// <summary>
        /// Virtual, with no column attribute here, so each subclass's override supplies the
        /// incremental key column for its own table.
        /// </summary>
        public virtual double? Id { get; protected set; }
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", IsNullable = false, Lazy = false)]
        public OperacaoVO Operacao { get; set; }
        /// <summary>
        /// Links each typed payment back to its OperacaoPagamentoVO line, which holds the total and
        /// installment count.
        /// </summary>
        [BelongsTo(Name = "cOperacaoPagamento", ForeignKey = "cOperacaoPagamento", IsNullable = false, Lazy = false)]
        public OperacaoPagamentoVO OperacaoPagamento { get; set; }
        [BelongsTo(Name = "cFormaPagamento", ForeignKey = "cFormaPagamento", IsNullable = false, Lazy = false)]
        public FinanceiroFormaPagamentoVO FormaPagamento { get; set; }
        [BelongsTo(Name = "cCentroCusto", ForeignKey = "cCentroCusto", IsNullable = false, Lazy = false)]
        public FinanceiroCentroCustoVO CentroCusto { get; set; }
        [Column(Name = "Valor")]
        public decimal Valor { get; set; }

        /// <summary>Valor da Fração recebida em uma forma flexível</summary>
        [Column(Name = "ValorPagamento")]
        public decimal ValorPagamento { get; set; }

        /// <summary>Verifica se o Pagamento foi concretizado.</summary>
        [Column(Name = "IsPagamentoConcretizado")]
        public bool IsPagamentoConcretizado { get; set; }

        [Column(Name = "Emissao")]
        public DateTime Emissao { get; set; }
    }
}
