/*
 * Represents a payment line within an operation: the payment form, the total applied to it and its
 * installment count. The typed payment classes point back to this record through
 * cOperacaoPagamento.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Pagamento
{
    [Table(Name = "TbOpr_Pagamento", Description = "Tabela de Pagamentos")]
    public class OperacaoPagamentoVO : PdvEntity
    {
        [IncrementalKey, Column(Name = "cOperacaoPagamento", Header = "Código")]
        public double? Id { get; protected set; }
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", IsNullable = false, Lazy = false)]
        public OperacaoVO Operacao { get; set; }
        /// <summary>
        /// Marked Lazy = true, unlike the Operacao link above, which is Lazy = false.
        /// </summary>
        [BelongsTo(Name = "cFormaPagamento", ForeignKey = "cFormaPagamento", IsNullable = false, Lazy = true)]
        public FinanceiroFormaPagamentoVO FormaPagamento { get; set; }
        [Column(Name = "Valor", Header = "Total", Description = "Valor Aplicado na Forma de Pagamento")]
        public decimal Valor { get; set; }
        [Column(Name = "QtdeParcelas", Header = "Parcelas", Description = "Quantidade de Parcelas da Forma de Pagamento Flexível")]
        public int QuantidadeParcelas { get; set; }
    }
}
