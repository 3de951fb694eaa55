/*
 * Maps the view VwCad_FinanceiroMeioPagamentoPDV to one read-only row per payment means, keyed by
 * cMeioPagamento, with one boolean column for each kind of payment.
 */
namespace PelnoDex.Domain.Entities.PDV
{
    using Veltatec.Data.Framework.Attributes;
    using PelnoDex.Domain.Contracts;

    /// <summary>
    /// The payment means the PDV receives, with the kinds of payment each one is.
    /// </summary>
    [Table(Name = "VwCad_FinanceiroMeioPagamentoPDV", Description = "TbCad_FinanceiroMeioPagamento", IsView = true)]
    public class FinanceiroMeioPagamentoPdvVW : PelnoDexEntity
    {
        /// <summary>
        /// The only key part, so rows are told apart by cMeioPagamento alone; the column is read
        /// into a double.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cMeioPagamento")]
        public double Id { get; set; }

        [Column(Name = "Descricao")]
        public string Descricao { get; set; }

        /// <summary>
        /// The kind flags are separate columns, so one means may have several set at once, for
        /// example both Cartao and TEF.
        /// </summary>
        [Column(Name = "Dinheiro")]
        public bool Dinheiro { get; set; }

        [Column(Name = "Prazo")]
        public bool Prazo { get; set; }

        [Column(Name = "Cartao")]
        public bool Cartao { get; set; }

        [Column(Name = "TEF")]
        public bool TEF { get; set; }

        [Column(Name = "Cheque")]
        public bool Cheque { get; set; }

        [Column(Name = "Vale")]
        public bool Vale { get; set; }

        [Column(Name = "Credito")]
        public bool Credito { get; set; }

        [Column(Name = "Boleto")]
        public bool Boleto { get; set; }

        [Column(Name = "Pix")]
        public bool Pix { get; set; }

        [Column(Name = "Deposito")]
        public bool Deposito { get; set; }

        [Column(Name = "Troca")]
        public bool Troca { get; set; }
    }
}
