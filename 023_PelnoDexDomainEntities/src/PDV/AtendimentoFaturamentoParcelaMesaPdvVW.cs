/*
 * Maps rows of a view of payment installments onto properties, one per column. A row is identified
 * by four CompositeKeyPart columns together.
 */
namespace PelnoDex.Domain.Entities.PDV
{
    using System;
    using Veltatec.Data.Framework.Attributes;
    using PelnoDex.Domain.Contracts;

    [Table(Name = "VwOpr_AtendimentoFaturamentoParcelaMesaPDV", Description = "TbOpr_AtendimentoFatParcTemp", IsView = true)]
    public class AtendimentoFaturamentoParcelaMesaPdvVW : PelnoDexEntity
    {
        [Column(Name = "cAtendimentoFaturamentoParcela")]
        [CompositeKeyPart]
        public double Id { get; set; }

        [Column(Name = "cAtendimento")]
        [CompositeKeyPart]
        public double AtendimentoId { get; set; }

        [Column(Name = "Tipo", Header = "Tipo")]
        [CompositeKeyPart]
        public int Tipo { get; set; }

        /// <summary>
        /// The cAtendimentoFaturamento column is mapped as Id in the payment view, so together with
        /// AtendimentoId and Tipo it ties each installment row to a payment row.
        /// </summary>
        [Column(Name = "cAtendimentoFaturamento")]
        [CompositeKeyPart]
        public double AtendimentoFaturamentoId { get; set; }

        [Column(Name = "cEmpresa")]
        public double EmpresaId { get; set; }

        /// <summary>
        /// Emissao and Vencimento are non-nullable DateTime values, so every row must supply both
        /// dates.
        /// </summary>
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
