/*
 * Reads the VwVendaPagamentoPDV view, giving the amount paid in a sale together with the payment
 * form used.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VwVendaPagamentoPDV", Description = "View de Pagamentos de Venda", IsView = true)]
    public class PdvVendaPagamentoVW : SafeEntity
    {
        [CompositeKeyPart]
        [Column(Name = "Venda", Header = "Venda")]
        public double Venda { get; set; }

        /// <summary>
        /// The payment form is linked through cFormaPagamento against the form's Codigo and is
        /// marked Lazy; Venda above is the only key part.
        /// </summary>
        [BelongsTo(Name = "cFormaPagamento", ForeignKey = "Codigo", IsNullable = false, Lazy = true)]
        public Safe.Domain.Entities.Cadastro.Financeiro.PdvFinanceiroFormaPagamentoVW FormaPagamento { get; set; }

        [Column(Name = "Valor", Header = "Valor")]
        public decimal Valor { get; set; }
    }
}
