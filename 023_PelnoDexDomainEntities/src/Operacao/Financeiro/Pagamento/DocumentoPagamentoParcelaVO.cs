using System;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts.Persistence;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento
{
    /// <summary>
    /// Parcela de um pagamento de documento.
    /// </summary>
    [Table(
        Name = "TbOpr_FinanceiroDocumentoPagamentoParcela",
        Description = "Tabela de Pagamentos de Parcela de Documento Financeiro"
    )]
    public class DocumentoPagamentoParcelaVO : PelnoDexPersistableEntity
    {
        /// <summary>
        /// Documento de pagamento de parcela de documento.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cDocumentoPagamento", ForeignKey = "cDocumentoPagamento", Description = "Código da Operação", IsNullable = false)]
        public DocumentoPagamentoVO DocumentoPagamento { get; set; }

        /// <summary>
        /// Parcela de documento de pagamento de parcela de documento.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cDocumentoParcelaPagar", ForeignKey = "cDocumentoParcelaPagar", Description = "Código da Parcela do Documento", Lazy = true)]
        public DocumentoParcelaPagarVO DocumentoParcelaPagar { get; set; }

        /// <summary>
        /// Valor Base da Parcela do Documento.
        /// </summary>
        [Column(Name = "ValorCapitalPagar", Header = "Capital Pagar (R$)", Description = "Valor Capital Pagar da Parcela do Documento")]
        public decimal ValorCapitalPagar { get; set; }

        /// <summary>
        /// Valor Pagar da Parcela do Documento.
        /// </summary>
        [Column(Name = "ValorTotalPagar", Header = "Pago (R$)", Description = "Valor Pagar da Parcela do Documento")]
        public decimal ValorTotalPagar { get; set; }

        /// <summary>
        /// Valor Desconto da Parcela do Documento.
        /// </summary>
        [Column(Name = "ValorDescontoPagar", Header = "Desconto (R$)", Description = "Valor Desconto da Parcela do Documento")]
        public decimal ValorDescontoPagar { get; set; }

        /// <summary>
        /// Percentual Desconto da Parcela do Documento.
        /// </summary>
        [Column(Name = "PercentualDescontoPagar", Header = "Desconto (%)", Description = "Percentual Desconto da Parcela do Documento")]
        public decimal PercentualDescontoPagar { get; set; }

        /// <summary>
        /// Valor Juros da Parcela do Documento.
        /// </summary>
        [Column(Name = "ValorJurosPagar", Header = "Juros (R$)", Description = "Valor Juros da Parcela do Documento")]
        public decimal ValorJurosPagar { get; set; }

        /// <summary>
        /// Valor Juros da Parcela do Documento.
        /// </summary>
        [Column(Name = "PercentualJurosPagar", Header = "Juros (%)", Description = "Valor Juros da Parcela do Documento")]
        public decimal PercentualJurosPagar { get; set; }

        /// <summary>
        /// Valor Capital Pago da Parcela do Documento.
        /// </summary>
        [Column(Name = "ValorCapitalPago", Header = "Capital Pago (R$)", Description = "Valor Capital Pago da Parcela do Documento")]
        public decimal ValorCapitalPago { get; set; }

        /// <summary>
        /// Valor Pago da Parcela do Documento.
        /// </summary>
        [Column(Name = "ValorTotalPago", Header = "Pago (R$)", Description = "Valor Pago da Parcela do Documento")]
        public decimal ValorTotalPago { get; set; }

        /// <summary>
        /// Valor Desconto da Parcela do Documento.
        /// </summary>
        [Column(Name = "ValorDescontoPago", Header = "Desconto (R$)", Description = "Valor Desconto da Parcela do Documento")]
        public decimal ValorDescontoPago { get; set; }

        /// <summary>
        /// Percentual Desconto da Parcela do Documento.
        /// </summary>
        [Column(Name = "PercentualDescontoPago", Header = "Desconto (%)", Description = "Percentual Desconto da Parcela do Documento")]
        public decimal PercentualDescontoPago { get; set; }

        /// <summary>
        /// Valor Juros da Parcela do Documento.
        /// </summary>
        [Column(Name = "ValorJurosPago", Header = "Juros (R$)", Description = "Valor Juros da Parcela do Documento")]
        public decimal ValorJurosPago { get; set; }

        /// <summary>
        /// Valor Juros da Parcela do Documento.
        /// </summary>
        [Column(Name = "PercentualJurosPago", Header = "Juros (%)", Description = "Valor Juros da Parcela do Documento")]
        public decimal PercentualJurosPago { get; set; }

        /// <summary>
        /// Data do Pagamento da Parcela do Documento.
        /// </summary>
        [Column(Name = "DataPagamento", Header = "Data Pagamento", Description = "Data do Pagamento da Parcela do Documento")]
        public DateTime DataPagamento { get; set; }

        /// <summary>
        /// Hora do Pagamento da Parcela do Documento.
        /// </summary>
        [Column(Name = "HoraPagamento", Header = "Hora Pagamento", Description = "Hora do Pagamento da Parcela do Documento")]
        public TimeSpan HoraPagamento { get; set; }

        /// <summary>
        /// Data do Vencimento Anterior da Parcela do Documento.
        /// </summary>
        [Column(Name = "DataVencimentoAnterior", Header = "Data Vencimento Anterior", Description = "Data do Vencimento Anterior da Parcela do Documento")]
        public DateTime DataVencimentoAnterior { get; set; }

        /// <summary>
        /// Hora do Vencimento Anterior da Parcela do Documento.
        /// </summary>
        [Column(Name = "HoraVencimentoAnterior", Header = "Hora Vencimento Anterior", Description = "Hora do Vencimento Anterior da Parcela do Documento")]
        public TimeSpan HoraVencimentoAnterior { get; set; }
    }

    /// <summary>
    /// Parcela de um pagamento de documento.
    /// </summary>
    [Table(
        Name = "VwOpr_FinanceiroDocumentoPagamentoParcela",
        Description = "View de Pagamentos de Parcela de Documento Financeiro",
        IsView = true,
        Resource = "View.VwOpr_FinanceiroDocumentoPagamentoParcela.sql"
    )]
    public class DocumentoPagamentoParcelaVW : DocumentoPagamentoParcelaVO, IPersisted, IManagedEntity
    {
    }
}
