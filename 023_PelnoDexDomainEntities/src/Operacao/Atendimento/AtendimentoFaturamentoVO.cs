using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Enums.Financeiro;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
    /// <summary>
    /// One payment of a sale (atendimento): the payment method and kind, the billed and paid
    /// amounts split into products and services, and the card, cheque, Pix or voucher data of
    /// that kind. IsGerado marks the payments already turned into financial documents.
    /// </summary>
    [Table(Name = "TbOpr_AtendimentoFaturamento", Description = "Tabela de Faturamento do Atendimento")]
    public class AtendimentoFaturamentoVO : PelnoDexEntity
    {
        /// <summary>
        /// Numbers the payments within their sale (composite key with Atendimento).
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cAtendimentoFaturamento", Header = "Código")]
        public double? Id { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cAtendimento", ForeignKey = "cAtendimento", Description = "Código do Atendimento", IsNullable = false, Lazy = true)]
        public AtendimentoVO Atendimento { get; set; }

        [BelongsTo(Name = "cFormaPagamento", ForeignKey = "cFormaPagamento", IsNullable = true, Lazy = false)]
        public FinanceiroFormaPagamentoVO FormaPagamento { get; set; }

        [Column(Name = "Tipo", Header = "Tipo"), Index()]
        public FaturamentoTipoEnum Tipo { get; set; }

        [Column(Name = "QtdParcelas", Header = "Parcelas", Default = 1)]
        public int QtdParcelas { get; set; }

        [Column(Name = "ValorFatura", Header = "Valor Fatura", Default = 0)]
        public decimal ValorFatura { get; set; }

        [Column(Name = "ValorPago", Header = "Valor Pago", Default = 0)]
        public decimal ValorPago { get; set; }

        [Column(Name = "ValorPagoProduto", Header = "Valor Pago Produtos", Default = 0)]
        public decimal ValorPagoProduto { get; set; }

        [Column(Name = "ValorPagoServico", Header = "Valor Pago Serviços", Default = 0)]
        public decimal ValorPagoServico { get; set; }

        [Column(Name = "AcrescimoPercentual", Header = "Acréscimo (%)", Default = 0)]
        public decimal AcrescimoPercentual { get; set; }

        [Column(Name = "AcrescimoValor", Header = "Acréscimo (R$)", Default = 0)]
        public decimal AcrescimoValor { get; set; }

        [Column(Name = "DescontoPercentual", Header = "Desconto (%)", Default = 0)]
        public decimal DescontoPercentual { get; set; }

        [Column(Name = "DescontoValor", Header = "Desconto (R$)", Default = 0)]
        public decimal DescontoValor { get; set; }

        /// <summary>
        /// A change (troco) entry: ValorTroco is what the paid amount exceeds the billed one.
        /// </summary>
        [Column(Name = "IsTroco", Header = "Troco?", Default = false), Index()]
        public bool IsTroco { get; set; }

        [Column(Name = "ValorTroco", Header = "Valor Troco", Default = 0)]
        public decimal ValorTroco { get; set; }

        [Column(Name = "IsConfirmado", Header = "Confirmado?", Default = false), Index()]
        public bool IsConfirmado { get; set; }

        [Column(Name = "IsGerado", Header = "Gerado?", Default = false), Index()]
        public bool IsGerado { get; set; }

        [BelongsTo(Name = "cRedeCartao", ForeignKey = "cOperadoraCartao", IsNullable = true)]
        public FinanceiroRedeCartaoVO RedeCartao { get; set; }

        [BelongsTo(Name = "cBandeiraCartao", ForeignKey = "cBandeiraCartao", IsNullable = true)]
        public FinanceiroBandeiraCartaoVO BandeiraCartao { get; set; }

        [Column(Name = "IsCredito", Header = "Crédito?", Default = false)]
        public bool IsCredito { get; set; }

        [Column(Name = "IsTEF", Header = "TEF?", Default = false)]
        public bool IsTEF { get; set; }

        [Column(Name = "NumeroAutorizacao", Header = "Autorização", IsNullable = true)]
        public string NumeroAutorizacao { get; set; }

        [Column(Name = "NumeroDoc", Header = "Numero Doc", IsNullable = true)]
        public string NumeroDoc { get; set; }

        /// <summary>
        /// Bank account that receives a deposit or Pix payment.
        /// </summary>
        [BelongsTo(Name = "cContaBancaria", ForeignKey = "cContaBancaria", IsNullable = true)]
        public FinanceiroContaBancariaVO ContaBancaria { get; set; }

        [Column(Name = "DescricaoPagador", Header = "Pagador", IsNullable = true)]
        public string DescricaoPagador { get; set; }

        [BelongsTo(Name = "cCedente", ForeignKey = "cCedente", IsNullable = true)]
        public FinanceiroCedenteVO Cedente { get; set; }

        [Column(Name = "ValeControle", Header = "Controle do Vale", Length = 50, IsNullable = true)]
        public string ValeControle { get; set; }

        /// <summary>
        /// Bank, agency, account, issuer and phone are only used when the payment is a cheque.
        /// </summary>
        [BelongsTo(Name = "cBanco", ForeignKey = "cBanco", Description = "Banco do Cheque", IsNullable = true, Lazy = true)]
        public FinanceiroBancoVO Banco { get; set; }

        [Column(Name = "Agencia", Header = "Agência", Length = 20, IsNullable = true)]
        public string Agencia { get; set; }

        [Column(Name = "NumeroConta", Header = "Número da Conta", Length = 20, IsNullable = true)]
        public string NumeroConta { get; set; }

        [Column(Name = "Emitente", Header = "Emitente", Description = "Emitente do Cheque", IsNullable = true)]
        public string Emitente { get; set; }

        [Column(Name = "CpfCnpjEmitente", Header = "CPF/CNPJ do Emitente", IsNullable = true)]
        public string CpfCnpjEmitente { get; set; }

        [Column(Name = "Fone", Header = "Fone", IsNullable = true)]
        public string Fone { get; set; }

        /// <summary>
        /// Id of the payment in the point of sale that sent it, so a re-sent sale is not billed twice.
        /// </summary>
        [Index, Column(Name = "IdOrigemPdv", Header = "Código Origem", IsNullable = true, Length = 100)]
        public string IdOrigemPdv { get; set; }

        public override string DefaultText => FormaPagamento?.DefaultText ?? base.DefaultText;
    }
}
