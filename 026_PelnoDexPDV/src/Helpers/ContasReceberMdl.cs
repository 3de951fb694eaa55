/*
 * Data holder for an accounts-receivable title: document number, issue, due and payment dates,
 * amounts with interest, fine and total, days overdue, situation code and buyer. It has no logic,
 * so totals and days overdue are whatever the code filling it sets.
 */
using System;

namespace PelnoDex.PDV.Helpers
{
    public class ContasReceberMdl
    {
        public double Id { get; set; }

        public double EmpresaId { get; set; }

        public string NumeroDocumento { get; set; }

        public double? OperacaoId { get; set; }

        public DateTime Emissao { get; set; }

        public DateTime Vencimento { get; set; }

        /// <summary>
        /// Null when no payment date is set.
        /// </summary>
        public DateTime? Pagamento { get; set; }

        public decimal Valor { get; set; }

        public int DiasAtraso { get; set; }

        public decimal ValorJuros { get; set; }

        public decimal ValorMulta { get; set; }

        public decimal ValorTotal { get; set; }

        /// <summary>
        /// Kept apart from ValorTotal; no relation between them is computed here.
        /// </summary>
        public decimal ValorPagamentoCaixa { get; set; }

        public double? PortadorId { get; set; }

        public string Observacoes { get; set; }

        public int Situacao { get; set; }

        public string Comprador { get; set; }
    }
}
