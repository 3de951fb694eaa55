/*
 * Maps VwPreVendaFaturamentoPDV, one payment line of a pre-sale. It holds the payment form,
 * amount, installment count and confirmed flag. It also carries the card, authorization, document,
 * phone and bank-account details that apply to the form used.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VwPreVendaFaturamentoPDV", Description = "TbOpr_AtendimentoFaturamTemp")]
    public class PdvPreVendaFaturamentoVW : SafeEntity
    {
        /// <summary>
        /// A row is keyed by the payment line together with its pre-sale, and cAtendimento is the
        /// same column that keys PdvPreVendaVW.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cAtendimentoFaturamento")]
        public double Id { get; set; }

        [CompositeKeyPart]
        [Column(Name = "cAtendimento")]
        public double AtendimentoId { get; set; }

        [Column(Name = "cFormaPagamento")]
        public double FormaPagamentoId { get; set; }

        [Column(Name = "Valor")]
        public decimal Valor { get; set; }

        [Column(Name = "QtdeParcelas")]
        public int QuantidadeParcelas { get; set; }

        [Column(Name = "IsConfirmado")]
        public bool IsConfirmado { get; set; }

        /// <summary>
        /// Card network, card brand and bank ids are nullable, so they can be absent rather than
        /// set to a zero code.
        /// </summary>
        [Column(Name = "cRedeCartao")]
        public double? RedeCartaoId { get; set; }

        [Column(Name = "cBandeiraCartao")]
        public double? BandeiraCartaoId { get; set; }

        [Column(Name = "NrAutorizacao")]
        public string NrAutorizacao { get; set; }

        [Column(Name = "NrDoc")]
        public string NrDoc { get; set; }

        [Column(Name = "Fone")]
        public string Fone { get; set; }

        /// <summary>
        /// IsCredito is a plain bool and reads false when not set.
        /// </summary>
        [Column(Name = "IsCredito")]
        public bool IsCredito { get; set; }

        [Column(Name = "cBanco")]
        public double? BancoId { get; set; }

        [Column(Name = "Agencia")]
        public string Agencia { get; set; }

        [Column(Name = "NumeroConta")]
        public string NumeroConta { get; set; }

        [Column(Name = "TitularCpfCnpj")]
        public string TitularCpfCnpj { get; set; }

        [Column(Name = "TitularNome")]
        public string TitularNome { get; set; }

        [Column(Name = "TitularFone")]
        public string TitularFone { get; set; }
    }
}
