/*
 * Maps the VwContasReceberPDV view onto flat receivable rows with plain ids, amounts and rates,
 * and gives each row a readable text form through ToString.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;
using System;

namespace Safe.Domain.Entities.Operacao.ContasReceber
{
    [Table(Name = "VwContasReceberPDV", Description = "TbOpr_FinanceiroContasReceber")]
    public class PdvContasReceberVW : SafeEntity
    {
        /// <summary>
        /// Id is marked as a composite key part and, unlike the other entities here, has a public
        /// setter.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cContasReceber")]
        public double Id { get; set; }

        [Column(Name = "cCliente")]
        public double ClienteId { get; set; }

        /// <summary>
        /// Número do Documento
        /// </summary>
        [Column(Name = "NumeroDocumento")]
        public string NumeroDocumento { get; set; }

        /// <summary>
        /// Data emissão do Documento
        /// </summary>
        [Column(Name = "Emissao")]
        public DateTime Emissao { get; set; }

        /// <summary>
        /// Vencimento do documento
        /// </summary>
        [Column(Name = "Vencimento")]
        public DateTime Vencimento { get; set; }

        /// <summary>
        /// Valor do documento
        /// </summary>
        [Column(Name = "Valor")]
        public decimal Valor { get; set; }

        [Column(Name = "TaxaJuros")]
        public decimal TaxaJuros { get; set; }

        [Column(Name = "TaxaMulta")]
        public decimal TaxaMulta { get; set; }

        public override string ToString()
        {
            // A null or empty NumeroDocumento falls back to the base class's text. Otherwise, for
            // ClienteId 15 and NumeroDocumento "A-7", the result is "15 - A-7 (" followed by the
            // due date in the current culture's default format and ")".
            if (string.IsNullOrEmpty(this.NumeroDocumento))
            {
                return base.ToString();
            }
            return $"{ClienteId} - {NumeroDocumento} ({Vencimento})";
        }
    }
}
