/*
 * Maps one payment-method line of an operation: the required parent OperacaoVO, a payment method
 * marked lazy, the amount, the installment terms, and the financial operation types of the origin
 * and of what was generated.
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
    [Table(Name = "TbOpr_OperacaoPagamento", Description = "Tabela de Operações de Pagamento")]
    public class OperacaoPagamentoVO : PelnoDexPersistableEntity
    {
        [IncrementalKey]
        [Column(Name = "cOperacaoPagamento", Header = "Código", Description = "Código da Operação de Pagamento")]
        public double? Id { get; protected set; }

        /// <summary>
        /// IsNullable = false makes the parent operation mandatory, unlike the optional link in
        /// OperacaoCadastroVO.
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false)]
        public OperacaoVO Operacao { get; set; }

        /// <summary>
        /// Only this link is marked Lazy = true; the Operacao link above is not.
        /// </summary>
        [BelongsTo(Name = "cFormaPagamento", ForeignKey = "cFormaPagamento", Description = "Código da Forma de Pagamento", Lazy = true)]
        public FinanceiroFormaPagamentoVO FormaPagamento { get; set; }

        [Column(Name = "Valor", Header = "Total", Description = "Valor Aplicado na Forma de Pagamento")]
        public decimal Valor { get; set; }

        /// <summary>
        /// The three installment fields describe a flexible payment method. For example, 3
        /// installments, 30 days apart, after 10 days of grace are stored as 3, 30 and 10. Nothing
        /// in this class checks that the values are positive.
        /// </summary>
        [Column(Name = "QuantidadeParcelas", Header = "Parcelas", Description = "Quantidade de Parcelas da Forma de Pagamento Flexível")]
        public int QuantidadeParcelas { get; set; }

        [Column(Name = "DiasEntreParcelas", Header = "Dias", Description = "Dias Entre Parcelas da Forma de Pagamento Flexível")]
        public int DiasEntreParcelas { get; set; }

        [Column(Name = "DiasCarencia", Header = "Carência", Description = "Dias de Carência da Forma de Pagamento Flexível")]
        public int DiasCarencia { get; set; }

        /// <summary>
        /// Both financial type columns declare a default of -1 and share the same header text, so
        /// only their column names tell them apart.
        /// </summary>
        [Column(Name = "TipoOperacaoFinanceiraOrigem", Header = "Tipo Operação", Description = "Tipo da Operação Financeira de Origem", Default = -1)]
        public TipoOperacaoFinanceiraEnum TipoOperacaoFinanceiraOrigem { get; set; }

        [Column(Name = "TipoOperacaoFinanceiraGerada", Header = "Tipo Operação", Description = "Tipo da Operação Financeira Gerada", Default = -1)]
        public TipoOperacaoFinanceiraEnum TipoOperacaoFinanceiraGerada { get; set; }
    }
}
