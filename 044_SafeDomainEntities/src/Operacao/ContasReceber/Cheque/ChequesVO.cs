/*
 * Maps the Cheques table onto a SafeEntity subclass, one cheque per row, with its amounts, dates,
 * bank details, issuer data and status text. The customer is reached through a lazy, nullable
 * BelongsTo relation on the Cliente foreign key. The class therefore exposes the linked
 * ClienteSafeVO but has no separate numeric customer id, which ContasReceberVO does have. Status
 * is kept as free text in Situacao and Compensados, and nothing in this class limits their values.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;
using Safe.Domain.Entities.Cadastro.Cliente;

namespace Safe.Domain.Entities.Operacao.ContasReceber.Cheque
{
    [Table(Name = "Cheques", Description = "Tabela de cheques a receber")]
    public class ChequesVO : SafeEntity
    {
        /// <summary>
        /// IncrementalKey has no GenerationMethod, as in CartaoVO. Id has a protected setter, so
        /// only the class hierarchy assigns it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Cod", Description = "Código do Cheque")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Emissao and the other DateTime columns are non-nullable, so a new object carries
        /// DateTime.MinValue in them until they are set.
        /// </summary>
        [Column(Header = "Emissão", Name = "DataEmissao", Description = "Data emissão do cheque")]
        public DateTime Emissao { get; set; }

        /// <summary>
        /// Length 30 is the declared size of the cheque number column. The other text columns here,
        /// such as Agencia, Conta, CpfEmitente, Banco and Fone, carry no Length setting.
        /// </summary>
        [Column(Header = "Número do Cheque", Name = "NumeroDocumento", Length = 30, Default = "", Description = "Numero do cheque")]
        public string NumeroDocumento { get; set; }

        /// <summary>
        /// The relation is IsNullable, so a cheque row may exist without a customer, and code
        /// reading ClienteSafe must allow for null.
        /// </summary>
        [BelongsTo(Name = "Cliente", ForeignKey = "Cliente", Description = "Código do Cliente", IsNullable = true, Lazy = true)]
        public ClienteSafeVO ClienteSafe { get; set; }

        /// <summary>
        /// Valor do cheque
        /// </summary>
        [Column(Name = "Valor", Header = "Valor", Description = "Valor do cheque")]
        public decimal Valor { get; set; }

        /// <summary>
        /// Vencimento do cheque
        /// </summary>
        [Column(Name = "DataVencimento", Header = "Vencimento", Length = 80, Description = "Vencimento do cheque")]
        public DateTime Vencimento { get; set; }

        /// <summary>
        /// Valor do cheque
        /// </summary>
        [Column(Name = "ValorPag", Header = "Valor Pago", Description = "Valor Pago do cheque")]
        public decimal ValorPago { get; set; }

        /// <summary>
        /// Situação do cheque
        /// </summary>
        [Column(Name = "Situacao", Header = "Situação", Description = "Situação do cheque")]
        public string Situacao { get; set; }

        /// <summary>
        /// Situação do cheque
        /// </summary>
        [Column(Name = "Compensados", Header = "Compensados", Description = "Situação do cheque")]
        public string Compensados { get; set; }

        /// <summary>
        /// Numero da Agencia
        /// </summary>
        [Column(Name = "Agencia", Header = "Agência", Description = "Numero da Agencia")]
        public string Agencia { get; set; }

        /// <summary>
        /// Numero da Conta
        /// </summary>
        [Column(Name = "Conta", Header = "Nº Conta", Description = "Numero da Conta")]
        public string Conta { get; set; }

        /// <summary>
        /// Observação documento
        /// </summary>
        [Column(Name = "Obs", Header = "Observação do Cheque", Description = "Observação documento")]
        public string Observacao { get; set; }

        /// <summary>
        /// Emitente
        /// </summary>
        [Column(Name = "Emitente", Header = "Emitente", Description = "Emitente")]
        public string Emitente { get; set; }

        /// <summary>
        /// Cpf Emitente
        /// </summary>
        [Column(Name = "CpfEmitente", Header = "Cpf Emitente", Description = "Cpf Emitente")]
        public string CpfCnpjEmitente { get; set; }

        /// <summary>
        /// Data do Pagamento do documento
        /// </summary>
        [Column(Name = "DataPag", Header = "Data do pagamento do cheque", Description = "Data do Pagamento do documento")]
        public DateTime DataPagamento { get; set; }

        /// <summary>
        /// Centro de Custo do cheque
        /// </summary>
        [Column(Name = "CentroCusto", Header = "Centro de Custo", Description = "Centro de Custo do cheque")]
        public double? CentroCusto { get; set; }

        /// <summary>
        /// Banco da Conta Bancária do cheque
        /// </summary>
        [Column(Name = "Banco", Header = "Banco", Description = "Banco da Conta Bancária do cheque")]
        public string Banco { get; set; }

        /// <summary>
        /// Fone
        /// </summary>
        [Column(Name = "Fone", Header = "Fone", Description = "Fone")]
        public string Fone { get; set; }
    }
}
