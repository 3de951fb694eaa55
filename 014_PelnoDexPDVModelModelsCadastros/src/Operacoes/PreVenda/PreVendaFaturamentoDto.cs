/*
 * Listing shape of a pre-sale payment. It has the fields of PreVendaFaturamento without Column
 * attributes, plus the payment form description and a set of flags for the kind of form. The flags
 * are independent bools, so nothing here keeps only one of them true.
 */
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.PreVenda
{
    /// <summary>
    /// A pre-sale payment as listed with its pre-sale, with flags for the kind of payment form.
    /// </summary>
    public class PreVendaFaturamentoDto : Entity
    {
        public double Id { get; set; }
        public double AtendimentoId { get; set; }
        public double? FormaPagamentoId { get; set; }
        public string FormaPagamentoDescricao { get; set; }
        public decimal Valor { get; set; }
        public int QuantidadeParcelas { get; set; }
        public bool IsConfirmado { get; set; }
        public bool IsDinheiro { get; set; }
        public bool IsPrazo { get; set; }
        public bool IsCartao { get; set; }
        public bool IsCheque { get; set; }
        public bool IsVale { get; set; }
        public bool IsTEF { get; set; }
        public bool IsBoleto { get; set; }
        /// <summary>
        /// This IsCredito is a payment-form flag, separate from IsCartaoCredito below; in
        /// PreVendaFaturamento, the IsCredito column is what IsCartaoCredito reads.
        /// </summary>
        public bool IsCredito { get; set; }
        public bool IsPix { get; set; }
        public bool IsTroca { get; set; }
        public double? RedeCartaoId { get; set; }
        public double? BandeiraCartaoId { get; set; }
        public string NrAutorizacao { get; set; }
        public string NrDoc { get; set; }
        public string Fone { get; set; }
        public bool IsCartaoCredito { get; set; }
        public double? BancoId { get; set; }
        public string Agencia { get; set; }
        public string NumeroConta { get; set; }
        public string TitularCpfCnpj { get; set; }
        public string TitularNome { get; set; }
        public string TitularFone { get; set; }
        public string ValeControle { get; set; }
        public int Tipo { get; set; }
    }
}
