/*
 * Maps VwPreVendaFaturamentoParcelaPDV rows, the installments of a pre-sale payment, each with an
 * issue date, due date, amount and cheque number.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VwPreVendaFaturamentoParcelaPDV", Description = "TbOpr_AtendimentoFatParcTemp")]
    public class PdvPreVendaFaturamentoParcelaVW : SafeEntity
    {
        /// <summary>
        /// The three CompositeKeyPart columns together identify one installment; the last two are
        /// the same pair that keys PdvPreVendaFaturamentoVW.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cAtendimentoFaturamentoParcela")]
        public double Id { get; set; }

        [CompositeKeyPart]
        [Column(Name = "cAtendimento")]
        public double AtendimentoId { get; set; }

        [CompositeKeyPart]
        [Column(Name = "cAtendimentoFaturamento")]
        public double AtendimentoFaturamentoId { get; set; }

        [Column(Name = "Emissao")]
        public DateTime Emissao { get; set; }

        [Column(Name = "Vencimento")]
        public DateTime Vencimento { get; set; }

        [Column(Name = "Valor")]
        public decimal Valor { get; set; }

        [Column(Name = "NumeroCheque")]
        public string NumeroCheque { get; set; }
    }
}
