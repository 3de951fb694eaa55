/*
 * Data record of one planned payment of a pre-sale, linked through AtendimentoId to cAtendimento.
 * Card, cheque and voucher details sit on the same row. Their ids are nullable and the rest are
 * strings or flags, so a payment can leave the groups that do not apply empty.
 */
using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.PreVenda
{
    /// <summary>
    /// A payment planned for a pre-sale (TbOpr_AtendimentoFaturamTemp): the payment form, value
    /// and installments, and the card, cheque or voucher details.
    /// </summary>
    public class PreVendaFaturamento : Entity
    {
        [Column("cAtendimentoFaturamento")]
        public double Id { get; set; }
        [Column("cAtendimento")]
        public double AtendimentoId { get; set; }
        [Column("cFormaPagamento")]
        public double? FormaPagamentoId { get; set; }
        public decimal Valor { get; set; }
        /// <summary>
        /// Two properties read columns with other names: QuantidadeParcelas reads QtdeParcelas, and
        /// IsCartaoCredito below reads IsCredito.
        /// </summary>
        [Column("QtdeParcelas")]
        public int QuantidadeParcelas { get; set; }
        public bool IsConfirmado { get; set; }
        [Column("cRedeCartao")]
        public double? RedeCartaoId { get; set; }
        [Column("cBandeiraCartao")]
        public double? BandeiraCartaoId { get; set; }
        public string NrAutorizacao { get; set; }
        public string NrDoc { get; set; }
        public string Fone { get; set; }
        [Column("IsCredito")]
        public bool IsCartaoCredito { get; set; }
        [Column("cBanco")]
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
