/*
 * Maps one payment-method line of a receipt operation. It has the same columns and settings as
 * OperacaoPagamentoVO but maps to its own table, so keeping the two mappings in step is a manual
 * task.
 */
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Enums.Financeiro;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System;

namespace PelnoDex.Domain.Entities.Operacao
{
    [Table(Name = "TbOpr_OperacaoRecebimento", Description = "Tabela de Operações de Recebimento")]
    public class OperacaoRecebimentoVO : PelnoDexPersistableEntity
    {
        [IncrementalKey]
        [Column(Name = "cOperacaoRecebimento", Header = "Código", Description = "Código da Operação de Recebimento")]
        public double? Id { get; protected set; }

        /// <summary>
        /// The parent operation is required here, while the payment method link below is marked
        /// lazy.
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false)]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "cFormaPagamento", ForeignKey = "cFormaPagamento", Description = "Código da Forma de Pagamento", Lazy = true)]
        public FinanceiroFormaPagamentoVO FormaPagamento { get; set; }

        /// <summary>
        /// Valor holds, as a decimal, the amount assigned to this payment method.
        /// </summary>
        [Column(Name = "Valor", Header = "Total", Description = "Valor Aplicado na Forma de Pagamento")]
        public decimal Valor { get; set; }

        /// <summary>
        /// For example, 4 installments every 15 days with no grace period are stored as 4, 15 and
        /// 0. The class applies no range check to these values.
        /// </summary>
        [Column(Name = "QuantidadeParcelas", Header = "Parcelas", Description = "Quantidade de Parcelas da Forma de Pagamento Flexível")]
        public int QuantidadeParcelas { get; set; }

        [Column(Name = "DiasEntreParcelas", Header = "Dias", Description = "Dias Entre Parcelas da Forma de Pagamento Flexível")]
        public int DiasEntreParcelas { get; set; }

        [Column(Name = "DiasCarencia", Header = "Carência", Description = "Dias de Carência da Forma de Pagamento Flexível")]
        public int DiasCarencia { get; set; }

        /// <summary>
        /// The origin and generated financial types each carry a declared default of -1.
        /// </summary>
        [Column(Name = "TipoOperacaoFinanceiraOrigem", Header = "Tipo Operação", Description = "Tipo da Operação Financeira de Origem", Default = -1)]
        public TipoOperacaoFinanceiraEnum TipoOperacaoFinanceiraOrigem { get; set; }

        [Column(Name = "TipoOperacaoFinanceiraGerada", Header = "Tipo Operação", Description = "Tipo da Operação Financeira Gerada", Default = -1)]
        public TipoOperacaoFinanceiraEnum TipoOperacaoFinanceiraGerada { get; set; }
    }
}
