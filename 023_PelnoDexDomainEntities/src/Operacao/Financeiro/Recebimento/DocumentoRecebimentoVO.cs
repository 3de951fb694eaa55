/*
 * Maps a receipt header: the operation it belongs to, an optional client, date and time, and
 * totals for capital, discount, interest, fine, total and amount paid. Cancellation is recorded
 * through a nullable group of fields (cancellation operation, date, time and user), all empty
 * while the receipt stands. Installment rows in DocumentoRecebimentoParcelaVO point back here
 * through cDocumentoRecebimento. DocumentoRecebimentoVW reuses this whole mapping over a view.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;
using Veltatec.Util;
using Veltatec.Domain.Contracts.Contracts.Persistence;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento
{
    [IndexAllPrimitive]
    [Table(Name = "TbOpr_FinanceiroDocumentoRecebimento", Description = "Tabela de Recebimento de Documentos")]
    public class DocumentoRecebimentoVO : PelnoDexPersistableEntity
    {
        #region [[ prop ]]

        /// <summary>
        /// The operation link is the key and is stored under the column name cDocumentoRecebimento
        /// while its foreign key names cOperacao; installment rows join on that column name.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cDocumentoRecebimento", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false)]
        public OperacaoVO Operacao { get; set; }

        /// <summary>
        /// The client is optional, so a receipt may be saved with no cCliente.
        /// </summary>
        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", Description = "Código da Cliente", IsNullable = true)]
        public ClienteVO Cliente { get; set; }

        /// <summary>
        /// Column names Data and Hora differ from the property names; queries written against the
        /// database use the column names.
        /// </summary>
        [Column(Name = "Data", Header = "Data", Description = "Data do Recebimento")]
        public DateTime DataRecebimento { get; set; }

        [Column(Name = "Hora", Header = "Hora", Description = "Hora do Recebimento")]
        public TimeSpan HoraRecebimento { get; set; }

        /// <summary>
        /// Links to DocumentoCancelamentoRecebimentoVO by its cOperacao; null while the receipt is
        /// not cancelled.
        /// </summary>
        [BelongsTo(Name = "cDocumentoCancelamentoRecebimento", ForeignKey = "cOperacao", Description = "Código da Operação de Cancelamento de Recebimento", IsNullable = true)]
        public DocumentoCancelamentoRecebimentoVO OperacaoCancelamentoRecebimento { get; set; }

        /// <summary>
        /// Cancellation date and time are nullable and sit beside the cancellation link and user,
        /// so the four fields are expected to be filled together.
        /// </summary>
        [Column(Name = "DataCancelamento", Header = "Data Cancelamento", Description = "Data do Cancelamento da Parcela do Documento", IsNullable = true)]
        public DateTime? DataCancelamento { get; set; }

        [Column(Name = "HoraCancelamento", Header = "Hora Cancelamento", Description = "Hora do Cancelamento da Parcela do Documento", IsNullable = true)]
        public TimeSpan? HoraCancelamento { get; set; }

        /// <summary>
        /// Stored as cUsuarioCancelamento but joined on cUsuario of UsuarioVO; nullable like the
        /// other cancellation fields.
        /// </summary>
        [BelongsTo(Name = "cUsuarioCancelamento", ForeignKey = "cUsuario", Description = "Código do Usuário", IsNullable = true)]
        public UsuarioVO UsuarioCancelamento { get; set; }

        /// <summary>
        /// Totals mirror the per-installment amounts, as value and percentage pairs for discount,
        /// interest and fine; this class does not derive them from the installments.
        /// </summary>
        [Column(Name = "ValorCapital", Header = "ValorCapital", Description = "Valor Capital do Recebimento")]
        public decimal ValorCapital { get; set; }

        [Column(Name = "ValorDesconto", Header = "ValorDesconto", Description = "Valor do Desconto do Recebimento")]
        public decimal ValorDesconto { get; set; }

        [Column(Name = "PercentualDesconto", Header = "PercentualDesconto", Description = "Percentual do Desconto do Recebimento")]
        public decimal PercentualDesconto { get; set; }

        [Column(Name = "ValorJuros", Header = "ValorJuros", Description = "Valor do Juros do Recebimento")]
        public decimal ValorJuros { get; set; }

        [Column(Name = "PercentualJuros", Header = "PercentualJuros", Description = "Percentual do Juros do Recebimento")]
        public decimal PercentualJuros { get; set; }

        /// <summary>
        /// Only fine value and percentage declare Default = 0 among the totals.
        /// </summary>
        [Column(Name = "ValorMulta", Header = "ValorMulta", Description = "Valor da Multa do Recebimento", Default = 0)]
        public decimal ValorMulta { get; set; }

        [Column(Name = "PercentualMulta", Header = "PercentualMulta", Description = "Percentual da Multa do Recebimento", Default = 0)]
        public decimal PercentualMulta { get; set; }

        [Column(Name = "ValorTotal", Header = "ValorTotal", Description = "Valor Total do Recebimento")]
        public decimal ValorTotal { get; set; }

        /// <summary>
        /// ValorTotalPago is kept separately from ValorTotal, so a receipt can record an amount
        /// paid that differs from its computed total.
        /// </summary>
        [Column(Name = "ValorTotalPago", Header = "ValorTotalPago", Description = "Valor Total Pago no Recebimento")]
        public decimal ValorTotalPago { get; set; }

        /// <summary>
        /// Renegotiation flag, defaulting to false.
        /// </summary>
        [Column(Name = "IsRenegociacao", Header = "Renegociação?", Default = false)]
        public bool IsRenegociacao { get; set; }

        #endregion
    }
}
