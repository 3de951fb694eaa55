/*
 * Data record of one instalment of a pre-sale payment. It links both to its payment
 * (cAtendimentoFaturamento) and directly to the pre-sale (cAtendimento), and holds the dates,
 * value, cheque and document numbers and an optional holder.
 */
using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;
using System;

namespace PelnoDex.PDV.Model.Models.Operacoes.PreVenda
{
    /// <summary>
    /// An instalment of a pre-sale payment.
    /// </summary>
    public class PreVendaFaturamentoParcela : Entity
    {
        [Column("cAtendimentoFaturamentoParcela")]
        public double Id { get; set; }
        [Column("cAtendimentoFaturamento")]
        public double AtendimentoFaturamentoId { get; set; }
        [Column("cAtendimento")]
        public double AtendimentoId { get; set; }
        public int Tipo { get; set; }
        public DateTime Emissao { get; set; }
        public DateTime Vencimento { get; set; }
        public decimal Valor { get; set; }
        public string NumeroCheque { get; set; }
        public string NumeroDocumento { get; set; }
        [Column("cPortador")]
        public double? PortadorId { get; set; }
    }
}
