/*
 * One billing record of an attendance, kept as a flat row. It holds the amount billed and paid,
 * the installment count, cheque details (bank, agency, account, issuer), card details (network,
 * flag, credit or TEF) and the operation it came from. References are numeric codes. The nullable
 * ones (payment method, bank, card network, cash register, cost centre, client) may be absent,
 * while the attendance, company and operation codes are 0 when not set.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Operacao.Atendimento
{
    [Table(Name = "TbOpr_AtendimentoFaturamento")]
    public class AtendimentoFaturamentoVO : SafeEntity
    {
        #region Propriedades

        /// <summary>
        /// Id can only be assigned within the class hierarchy and is declared with the Trigger
        /// generation method. It is a separate column from AtendimentoFaturamentoId.
        /// </summary>
        [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.Trigger)]
        [Column(Name = "Cod", Header = "Código")]
        public double? Id { get; protected set; }

        [Column(Name = "cAtendimentoFaturamento", Header = "Atendimento Faturamento")]
        public double AtendimentoFaturamentoId { get; set; }

        [Column(Name = "cAtendimento", Header = "Atendimento")]
        public double AtendimentoId { get; set; }

        [Column(Name = "cEmpresa", Header = "Empresa")]
        public double EmpresaId { get; set; }

        [Column(Name = "cFormaPagamento", Header = "Forma de Pagamento")]
        public double? FormaPagamentoId { get; set; }

        /// <summary>
        /// QtdParcelas is a plain count. The installment rows themselves are
        /// AtendimentoFaturamentoParcelaVO records, which carry the same cAtendimentoFaturamento
        /// column; there is no collection here.
        /// </summary>
        [Column(Name = "QtdParcelas", Header = "Quantidade de Parcelas")]
        public int QtdParcelas { get; set; }

        [Column(Name = "ValorFatura", Header = "Valor da Fatura")]
        public decimal ValorFatura { get; set; }

        /// <summary>
        /// ValorPago is independent of ValorFatura, and nothing here keeps the two in step. For
        /// example, a 100.00 bill can hold 40.00 paid.
        /// </summary>
        [Column(Name = "ValorPago", Header = "Valor da Pago")]
        public decimal ValorPago { get; set; }

        [Column(Name = "Tipo", Header = "Tipo")]
        public int Tipo { get; set; }

        [Column(Name = "cBanco", Header = "Banco")]
        public double? BancoId { get; set; }
        
        [Column(Name = "Agencia", Header = "Nr. Agencia", Length = 20)]
        public string Agencia { get; set; }
        
        [Column(Name = "NumeroConta", Header = "Nr. Conta", Length = 20)]
        public string NumeroConta { get; set; }

        [Column(Name = "Emitente", Header = "Nome Emitente", Length = 200)]
        public string Emitente { get; set; }

        [Column(Name = "CpfCnpjEmitente", Header = "CPF/CNPJ Emitente", Length = 20)]
        public string CpfCnpjEmitente { get; set; }

        [Column(Name = "Fone", Header = "Fone Emitente", Length = 20)]
        public string Fone { get; set; }

        [Column(Name = "NumeroAutorizacao", Header = "Nr. Autorizacao", Length = 60)]
        public string NumeroAutorizacao { get; set; }

        [Column(Name = "NumeroDoc", Header = "Nr. Doc", Length = 60)]
        public string NumeroDoc { get; set; }

        [Column(Name = "cRedeCartao", Header = "Rede de Cartão")]
        public double? RedeCartaoId { get; set; }

        /// <summary>
        /// Bandeira holds the numeric code from cBandeira, even though it lacks the Id suffix the
        /// other code properties use.
        /// </summary>
        [Column(Name = "cBandeira", Header = "Bandeira de Cartão")]
        public double? Bandeira { get; set; }

        [Column(Name = "IsCreditoCartao", Header = "É Cartão de Crédito?")]
        public bool IsCreditoCartao { get; set; }

        [Column(Name = "IsTEF", Header = "É TEF?")]
        public bool IsTEF { get; set; }

        [Column(Name = "IsConfirmado", Header = "Está Confirmado?")]
        public bool IsConfirmado { get; set; }

        [Column(Name = "cCaixa", Header = "Caixa")]
        public double? CaixaId { get; set; }

        [Column(Name = "cCentroCusto", Header = "Centro de Custo")]
        public double? CentroCustoId { get; set; }

        [Column(Name = "cCliente", Header = "Cliente")]
        public double? ClienteId { get; set; }

        [Column(Name = "OperacaoCod", Header = "Código da Operaçao")]
        public double OperacaoCodId { get; set; }

        /// <summary>
        /// OperacaoTipo is a double, not an enum, so any number can be assigned. Together with
        /// OperacaoCodId it identifies the originating record.
        /// </summary>
        [Column(Name = "OperacaoTipo", Header = "Tipo da Operaçao - 0: Venda; 1: OS")]
        public double OperacaoTipo { get; set; }

        [Column(Name = "Usuario", Header = "Usuário", Length = 150)]
        public string Usuario { get; set; }

        #endregion
    }
}
