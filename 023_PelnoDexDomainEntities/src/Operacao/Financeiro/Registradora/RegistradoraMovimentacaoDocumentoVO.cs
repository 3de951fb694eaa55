/*
 * Maps one document movement of a register opening: a credit, a debit, an installment count and a
 * billing type. It links to an operation, a user, an optional receipt or payment operation, the
 * opening, a cost centre and an optional person. Saldo is defined as a column expression over
 * Credito and Debito. SaldoAcumulado is flagged as computed by the application. Audit fields and
 * an indexed PDV origin id are also kept. The view class in this namespace inherits all of these
 * mappings and points them at a database view instead of this table.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora
{
    [Table(Name = "TbOpr_FinanceiroRegistradoraMovimentacaoDocumento", Description = "Tabela de Movimentação de Documentos das Registradoras")]
    public class RegistradoraMovimentacaoDocumentoVO : PelnoDexPersistableEntity
    {
        #region Properties
        /// <summary>
        /// Unlike the opening's key, this Id has a public setter.
        /// </summary>
        [IncrementalKey()]
        [Column(Name = "cRegistradoraMovimentacaoDocumento", Header = "Código")]
        public double? Id { get; set; }
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao")]
        public OperacaoVO Operacao { get; set; }
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }
        /// <summary>
        /// IsOnlyDatePart = false keeps the time in DataHora, while Data and Hora hold the date and
        /// time again in separate columns. Nothing here keeps the three in agreement.
        /// </summary>
        [Column(Name = "DataHora", Header = "Data/Hora", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }
        [Column(Name = "Data", Header = "Data")]
        public DateTime Data { get; set; }
        [Column(Name = "Hora", Header = "Hora")]
        public TimeSpan Hora { get; set; }
        /// <summary>
        /// This holds the number of installments the document covers, as a plain integer with no
        /// range rule in this class.
        /// </summary>
        [Column(Name = "QtdParcelas", Header = "Parcelas")]
        public int QtdParcelas { get; set; }
        [Column(Name = "Credito", Header = "Crédito")]
        public decimal Credito { get; set; }
        [Column(Name = "Debito", Header = "Débito")]
        public decimal Debito { get; set; }
        /// <summary>
        /// This column is derived from the expression rather than written, so Credito 150.00 and
        /// Debito 40.00 give Saldo 110.00.
        /// </summary>
        [Column(Name = "Saldo", Header = "Saldo", Description="Saldo", IsComputed=true, Computed="([Credito] - [Debito])")]
        public decimal Saldo { get; set; }
        /// <summary>
        /// This is flagged as computed by the application rather than by a column expression. No
        /// code in this class fills it, so its value depends on whatever loads the rows.
        /// </summary>
        [Column(Name = "SaldoAcumulado", Header = "Saldo", Description="Saldo", IsComputed = true, IsAppComputed = true, Precision = 15, Scale = 2)]
        public decimal SaldoAcumulado { get; set; }
        [Column(Name = "Tipo", Header = "Tipo")]
        public FaturamentoTipoEnum Tipo { get; set; }
        /// <summary>
        /// Both the receipt and payment operation links are nullable, so a movement can carry
        /// either one or neither.
        /// </summary>
        [BelongsTo(Name = "cOperacaoRecebimento", ForeignKey = "cOperacaoRecebimento", IsNullable = true)]
        public OperacaoRecebimentoVO OperacaoRecebimento { get; set; }
        /// <summary>
        /// Código da Operação de Pagamento
        /// </summary>
        [BelongsTo(Name = "cOperacaoPagamento", ForeignKey = "cOperacaoPagamento", Description = "Código da Operação de Pagamento", IsNullable = true)]
        public OperacaoPagamentoVO OperacaoPagamento { get; set; }
        /// <summary>
        /// Código da Abertura da Registradora
        /// </summary>
        [BelongsTo(Name = "cRegistradoraAbertura", ForeignKey = "cRegistradoraAbertura", Description = "Código da Abertura da Registradora")]
        public RegistradoraAberturaVO RegistradoraAbertura { get; set; }
        /// <summary>
        /// Código do Centro de Custo
        /// </summary>
        [BelongsTo(Name = "cCentroCusto", ForeignKey = "cCentroCusto", Description = "Código do Centro de Custo")]
        public FinanceiroCentroCustoVO CentroCusto { get; set; }
        /// <summary>
        /// The person, the document number and the note are all optional. The number is limited to
        /// 100 characters and the note to 500.
        /// </summary>
        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa", IsNullable = true)]
        public PessoaVO Pessoa { get; set; }
        [Column(Name = "NumeroDocumento", Header = "Nr. Documento", Description = "Numero do Documento", Length = 100, IsNullable = true)]
        public string NumeroDocumento { get; set; }
        [Column(Name = "Observacao", Header = "Observação", Length = 500, IsNullable = true)]
        public string Observacao { get; set; }
        /// <summary>
        /// Código da Venda
        /// </summary>
        [Column(Name = "cVenda", Header = "Venda", IsNullable = true)]
        public double? Venda { get; set; }
        /// <summary>
        /// Identifica se a movimentação de documentos é do encerramento da registradora.
        /// </summary>
        [Column(Name = "IsEncerramentoRegistradora", Header = "É encerramento da Registradora?", Default = false)]
        public bool IsEncerramentoRegistradora { get; set; }
        /// <summary>
        /// The last-change user and timestamp are both nullable, so a row can exist without either
        /// of them.
        /// </summary>
        [BelongsTo(Name = "cUsuarioAlteracao", ForeignKey = "cUsuario", Header = "Usuário alteração", Description = "Usuário da última alteração", IsNullable = true)]
        public UsuarioVO UsuarioAlteracao { get; set; }
        [Column(Name = "DataHoraAlteracao", Header = "Data/Hora alteração", Description = "Data e Hora da última alteração", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraAlteracao { get; set; }
        /// <summary>
        /// The indexed origin id, up to 100 characters, supports lookups by the id the row carried
        /// at its PDV source.
        /// </summary>
        [Index()]
        [Column(Name = "IdOrigemPdv", Header = "Código Origem", IsNullable = true, Length = 100)]
        public string IdOrigemPdv { get; set; }
        #endregion
    }
}
