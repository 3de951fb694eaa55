/*
 * Reads per-opening sales totals from a view, one row per opening, payment method and card
 * network. Each row carries flags for TEF, credit card, Pix and dynamic Pix QR, a count, and net
 * and gross values. DefaultText combines the opening id with the payment method id and
 * description.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora
{
    [Table(Name = "VwOpr_FinanceiroRegistVendaTtl", Description = "Totais de Vendas Registradora", IsView = true)]
    public class FinanceiroRegistradoraVendasTotaisVW : Contracts.PdvEntity
    {
        [Column(Name = "cRegistradoraAbertura", Header = "Abertura ID")]
        public double RegistradoraAberturaId { get; set; }

        [Column(Name = "cMeioPagamento", Header = "Meio Pagamento")]
        public double MeioPagamentoId { get; set; }

        [Column(Name = "MeioPagamentoDescricao", Header = "Descrição Meio Pagamento")]
        public string MeioPagamentoDescricao { get; set; }

        /// <summary>
        /// The RedeCartao columns map onto properties named OperadoraCartao, so the property names
        /// do not match the column names here.
        /// </summary>
        [Column(Name = "RedeCartaoDescricao", Header = "Descrição Rede Cartão")]
        public string OperadoraCartaoDescricao { get; set; }

        /// <summary>
        /// Nullable, so rows for payment methods without a card network carry no id.
        /// </summary>
        [Column(Name = "cRedeCartao", Header = "Rede Cartão")]
        public double? OperadoraCartaoId { get; set; }

        [Column(Name = "IsTef", Header = "É TEF?")]
        public bool IsTef { get; set; }

        [Column(Name = "IsCartaoCredito", Header = "É Cartão Crédito?")]
        public bool IsCartaoCredito { get; set; }

        [Column(Name = "IsPix", Header = "É Pix")]
        public bool IsPix { get; set; }

        [Column(Name = "IsPixDinamico", Header = "É QR Code Pix Dinâmico?")]
        public bool IsPixDinamico { get; set; }

        /// <summary>
        /// Count of records summed into this row.
        /// </summary>
        [Column(Name = "Contador", Header = "Contador", Description = "Contador")]
        public int Contador { get; set; }

        [Column(Name = "Valor", Header = "Valor", Description = "Valor")]
        public decimal Valor { get; set; }

        /// <summary>
        /// Shares the header "Valor" with the net value. Only Description tells them apart in a
        /// header-based display.
        /// </summary>
        [Column(Name = "ValorBruto", Header = "Valor", Description = "Valor Bruto")]
        public decimal ValorBruto { get; set; }

        /// <summary>
        /// Opening 12 with payment method 3 described as "Dinheiro" gives "12 - 3 (Dinheiro)".
        /// </summary>
        public override string DefaultText => $"{RegistradoraAberturaId} - {MeioPagamentoId} ({MeioPagamentoDescricao})";
    }
}
