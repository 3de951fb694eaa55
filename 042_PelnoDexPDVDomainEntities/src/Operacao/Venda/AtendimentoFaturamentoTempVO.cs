/*
 * Records one payment entry of a temporary service sale: the amount, installment count, and
 * confirmation and credit flags. It also holds the details a payment may need: card network and
 * brand, authorization and document numbers, bank account, and the account holder's document, name
 * and phone. Its own number and its parent service together identify it. Installment rows point
 * back to it as their parent. DefaultText shows the payment form's text when one is linked.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using System;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "TbOpr_AtendimentoFaturamTemp", Description = "Tabela de Faturamento de Atendimento")]
    public class AtendimentoFaturamentoTempVO : PdvEntity
    {
        /// <summary>
        /// Id alone is only half of the key; with Atendimento it forms the key, so a lookup by Id
        /// must also supply the parent.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cAtendimentoFaturamento", Header = "Parcela")]
        public double? Id { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cAtendimento", ForeignKey = "cAtendimento", IsNullable = false, Lazy = false)]
        public AtendimentoTempVO Atendimento { get; set; }

        /// <summary>
        /// Payment form, card network, card brand and bank are nullable links, so a payment with no
        /// card or bank can leave them empty.
        /// </summary>
        [BelongsTo(Name = "cFormaPagamento", ForeignKey = "cFormaPagamento", IsNullable = true, Lazy = false)]
        public FinanceiroFormaPagamentoVO FormaPagamento { get; set; }

        [Column(Name = "Valor", Header = "Valor")]
        public decimal Valor { get; set; }

        [Column(Name = "QtdeParcelas", Header = "Parcelas")]
        public int QuantidadeParcelas { get; set; }

        [Column(Name = "IsConfirmado", Header = "Está confirmado?")]
        public bool IsConfirmado { get; set; }

        [BelongsTo(Name = "cRedeCartao", ForeignKey = "cRedeCartao", IsNullable = true, Lazy = false)]
        public FinanceiroRedeCartaoVO RedeCartao { get; set; }

        [BelongsTo(Name = "cBandeiraCartao", ForeignKey = "cBandeiraCartao", IsNullable = true, Lazy = false)]
        public FinanceiroBandeiraCartaoVO BandeiraCartao { get; set; }

        [Column(Name = "NrAutorizacao", Header = "Nr. Autorização", Length = 15)]
        public string NrAutorizacao { get; set; }

        [Column(Name = "NrDoc", Header = "Nr. Doc.", Length = 15)]
        public string NrDoc { get; set; }

        [Column(Name = "Fone", Header = "Fone", Length = 15)]
        public string Fone { get; set; }

        [Column(Name = "IsCredito", Header = "É crédito?")]
        public bool IsCredito { get; set; }

        [BelongsTo(Name = "cBanco", ForeignKey = "cBanco", IsNullable = true, Lazy = false)]
        public FinanceiroBancoVO Banco { get; set; }

        [Column(Name = "Agencia", Header = "Nr. Agência", Length = 20)]
        public string Agencia { get; set; }

        [Column(Name = "NumeroConta", Header = "Nr. Conta", Length = 20)]
        public string NumeroConta { get; set; }

        /// <summary>
        /// The 14-character limit fits an unformatted CNPJ (14 digits) or CPF (11 digits); a masked
        /// CNPJ such as 00.000.000/0000-00 is 18 characters and does not fit.
        /// </summary>
        [Column(Name = "TitularCpfCnpj", Header = "CPF/Cnpj do Titular", Length = 14)]
        public string TitularCpfCnpj { get; set; }

        [Column(Name = "TitularNome", Header = "Nome/Razão do Titular", Length = 60)]
        public string TitularNome { get; set; }

        [Column(Name = "TitularFone", Header = "Fone do Titular", Length = 15)]
        public string TitularFone { get; set; }

        [Column(Name = "ValeControle", Header = "Controle do Vale", Length = 50)]
        public string ValeControle { get; set; }

        /// <summary>
        /// Falls back to the base text when FormaPagamento is null or when its own DefaultText is
        /// null.
        /// </summary>
        public override string DefaultText => FormaPagamento?.DefaultText ?? base.DefaultText;
    }
}
