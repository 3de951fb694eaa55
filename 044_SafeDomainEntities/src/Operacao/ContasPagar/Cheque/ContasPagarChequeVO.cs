/*
 * A payable cheque. Bank, agency, account, issuer and issuer CPF are text; it also holds issue,
 * due and payment dates, the amount and the amount paid, an optional cost centre code and a lazily
 * related supplier. No property carries IncrementalKey, so no row identity is declared in this
 * class.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;
using Safe.Domain.Entities.Cadastro.Fornecedor;
using System;

namespace Safe.Domain.Entities.Operacao.ContasPagar.Cheque
{
    [Table(Name = "ChequesPagar", Description = "Tabela de contas a pagar cheque")]
    public class ContasPagarChequeVO : SafeEntity
    {
        /// <summary>
        /// Banco is free text of up to 20 characters here, whereas attendance billing stores the
        /// bank as a nullable numeric code.
        /// </summary>
        [Column(Name = "Banco", Description = "Banco do cheque", Header = "Banco", Length = 20)]
        public string Banco { get; set; }

        [Column(Name = "Agencia", Description = "Agencia do cheque", Header = "Agência", Length = 20)]
        public string Agencia { get; set; }

        [Column(Name = "NumeroDocumento", Description = "Número do Documento", Header = "Emissao", Length = 80)]
        public string NumeroDocumento { get; set; }

        [Column(Name = "Emitente", Description = "Emitente do cheque", Header = "Emitente", Length = 20)]
        public string Emitente { get; set; }

        [Column(Name = "DataVencimento", Description = "Vencimento do documento", Header = "Vencimento", Length = 80)]
        public DateTime DataVencimento { get; set; }

        /// <summary>
        /// DataPagamento and the other dates are non-nullable, so a cheque with no payment date
        /// assigned holds DateTime.MinValue.
        /// </summary>
        [Column(Name = "DataPag", Description = "Data do Pagamento do documento", Header = "Data do pagamento")]
        public DateTime DataPagamento { get; set; }

        [Column(Name = "CentroCusto", Header = "Centro de Custo", Description = "Centro de Custo do cheque")]
        public double? CentroCusto { get; set; }

        [Column(Name = "CpfEmitente", Description = "Emitente do cheque", Header = "Emitente", Length = 20)]
        public string CpfEmitente { get; set; }

        [Column(Name = "DataEmissao", Description = "Data emissão do Documento", Header = "Emissao")]
        public DateTime Emissao { get; set; }

        [Column(Name = "Fone", Description = "Fone do Documento", Header = "Fone")]
        public string Fone { get; set; }

        /// <summary>
        /// FornecedorSafe is a related supplier object, resolved through the Fornecedor column and
        /// marked Lazy. CentroCusto, by contrast, is only a nullable code.
        /// </summary>
        [BelongsTo(Name = "Fornecedor", ForeignKey = "Fornecedor", Description = "Código do Cliente", Lazy = true)]
        public FornecedorSafeVO FornecedorSafe { get; set; }

        [Column(Name = "Conta", Header = "Conta", Description = "Conta do cheque")]
        public string Conta { get; set; }

        [Column(Name = "Valor", Description = "Valor do documento", Header = "Valor")]
        public decimal Valor { get; set; }

        /// <summary>
        /// ValorPago is separate from Valor, so a payment is recorded as, for example, Valor 500.00
        /// with ValorPago 200.00.
        /// </summary>
        [Column(Name = "ValorPag", Description = "Valor Refaturado da Parcelas do documento", Header = "Valor Refaturado")]
        public decimal ValorPago { get; set; }

        [Column(Name = "Obs", Description = "Observação documento", Header = "Observação do Documento")]
        public string Observacao { get; set; }
    }
}
