/*
 * Maps one installment's share of a receipt, keyed by the pair of receipt and receivable
 * installment. The amount columns come in two parallel sets, one suffixed "Receber" and one
 * suffixed "Recebido". Each set holds capital, total, discount, interest and fine, with discount,
 * interest and fine stored both as a value and a percentage. Date and time of the receipt are kept
 * in separate columns, and the installment's earlier due date can be recorded alongside.
 * DocumentoRecebimentoParcelaVW extends this class to read the same columns from a database view.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento
{
    /// <summary>
    /// Inherits from PelnoDexPersistableEntity; the view class DocumentoRecebimentoParcelaVW reuses
    /// every property below, so renaming one affects both mappings.
    /// </summary>
    [Table(Name = "TbOpr_FinanceiroDocumentoRecebimentoParcela", Description = "Tabela de Recebimentos de Parcela de Documento Financeiro")]
    public class DocumentoRecebimentoParcelaVO : PelnoDexPersistableEntity
    {
        #region [[ prop ]]

        /// <summary>
        /// First half of the composite key, joined through cDocumentoRecebimento, which
        /// DocumentoRecebimentoVO stores its operation link under; it is declared non-nullable.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cDocumentoRecebimento", ForeignKey = "cDocumentoRecebimento", Description = "Código da Operação", IsNullable = false)]
        public DocumentoRecebimentoVO DocumentoRecebimento { get; set; }

        /// <summary>
        /// Second key part, loaded lazily and, unlike the receipt link, not marked IsNullable =
        /// false; the type is written fully qualified although ContasReceber is not imported here.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cDocumentoParcelaReceber", ForeignKey = "cDocumentoParcelaReceber", Description = "Código da Parcela do Documento", Lazy = true)]
        public PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO DocumentoParcelaReceber { get; set; }

        /// <summary>
        /// The "Receber" columns below form the first amount set; each has a "Recebido" counterpart
        /// further down with the same shape.
        /// </summary>
        [Column(Name = "ValorCapitalReceber", Header = "Capital Receber (R$)", Description = "Valor Capital Receber da Parcela do Documento")]
        public decimal ValorCapitalReceber { get; set; }

        [Column(Name = "ValorTotalReceber", Header = "Recebido (R$)", Description = "Valor Receber da Parcela do Documento")]
        public decimal ValorTotalReceber { get; set; }

        /// <summary>
        /// Discount is stored twice, as an amount and as a percentage; nothing in this class keeps
        /// the two consistent, so callers must set both.
        /// </summary>
        [Column(Name = "ValorDescontoReceber", Header = "Desconto (R$)", Description = "Valor Desconto da Parcela do Documento")]
        public decimal ValorDescontoReceber { get; set; }

        [Column(Name = "PercentualDescontoReceber", Header = "Desconto (%)", Description = "Percentual Desconto da Parcela do Documento")]
        public decimal PercentualDescontoReceber { get; set; }

        [Column(Name = "ValorJurosReceber", Header = "Juros (R$)", Description = "Valor Juros da Parcela do Documento")]
        public decimal ValorJurosReceber { get; set; }

        [Column(Name = "PercentualJurosReceber", Header = "Juros (%)", Description = "Valor Juros da Parcela do Documento")]
        public decimal PercentualJurosReceber { get; set; }

        /// <summary>
        /// Only the fine columns of each set declare Default = 0; the other amount columns declare
        /// no default.
        /// </summary>
        [Column(Name = "ValorMultaReceber", Header = "Multa (R$)", Description = "Valor Multa da Parcela do Documento", Default = 0)]
        public decimal ValorMultaReceber { get; set; }

        [Column(Name = "PercentualMultaReceber", Header = "Multa (%)", Description = "Valor Multa da Parcela do Documento", Default = 0)]
        public decimal PercentualMultaReceber { get; set; }

        /// <summary>
        /// Start of the "Recebido" set, which repeats the capital, total, discount, interest and
        /// fine layout of the "Receber" set.
        /// </summary>
        [Column(Name = "ValorCapitalRecebido", Header = "Capital Recebido (R$)", Description = "Valor Capital Recebido da Parcela do Documento")]
        public decimal ValorCapitalRecebido { get; set; }

        [Column(Name = "ValorTotalRecebido", Header = "Recebido (R$)", Description = "Valor Recebido da Parcela do Documento")]
        public decimal ValorTotalRecebido { get; set; }

        [Column(Name = "ValorDescontoRecebido", Header = "Desconto (R$)", Description = "Valor Desconto da Parcela do Documento")]
        public decimal ValorDescontoRecebido { get; set; }

        [Column(Name = "PercentualDescontoRecebido", Header = "Desconto (%)", Description = "Percentual Desconto da Parcela do Documento")]
        public decimal PercentualDescontoRecebido { get; set; }

        [Column(Name = "ValorJurosRecebido", Header = "Juros (R$)", Description = "Valor Juros da Parcela do Documento")]
        public decimal ValorJurosRecebido { get; set; }

        [Column(Name = "PercentualJurosRecebido", Header = "Juros (%)", Description = "Valor Juros da Parcela do Documento")]
        public decimal PercentualJurosRecebido { get; set; }

        /// <summary>
        /// As in the first set, the fine value and percentage here declare a default of 0.
        /// </summary>
        [Column(Name = "ValorMultaRecebido", Header = "Multa (R$)", Description = "Valor Multa da Parcela do Documento", Default = 0)]
        public decimal ValorMultaRecebido { get; set; }

        [Column(Name = "PercentualMultaRecebido", Header = "Multa (%)", Description = "Valor Multa da Parcela do Documento", Default = 0)]
        public decimal PercentualMultaRecebido { get; set; }

        /// <summary>
        /// Date and time are split into a DateTime and a TimeSpan column; both are non-nullable
        /// value types, so an unset value persists as their defaults.
        /// </summary>
        [Column(Name = "DataRecebimento", Header = "Data Recebimento", Description = "Data do Recebimento da Parcela do Documento")]
        public DateTime DataRecebimento { get; set; }

        [Column(Name = "HoraRecebimento", Header = "Hora Recebimento", Description = "Hora do Recebimento da Parcela do Documento")]
        public TimeSpan HoraRecebimento { get; set; }

        /// <summary>
        /// The earlier due date and time are nullable, so installments whose due date was never
        /// changed can leave them empty.
        /// </summary>
        [Column(Name = "DataVencimentoAnterior", Header = "Data Vencimento Anterior", Description = "Data do Vencimento Anterior da Parcela do Documento", IsNullable = true)]
        public DateTime? DataVencimentoAnterior { get; set; }

        [Column(Name = "HoraVencimentoAnterior", Header = "Hora Vencimento Anterior", Description = "Hora do Vencimento Anterior da Parcela do Documento", IsNullable = true)]
        public TimeSpan? HoraVencimentoAnterior { get; set; }

        /// <summary>
        /// Card fee amount, declaring a default of 0 like the fine columns.
        /// </summary>
        [Column(Name = "CartaoTaxaValor", Header = "Cartão Taxa Valor", Description = "Valor da taxa do Cartão", Default = 0)]
        public decimal CartaoTaxaValor { get; set; }

        #endregion
    }
}
