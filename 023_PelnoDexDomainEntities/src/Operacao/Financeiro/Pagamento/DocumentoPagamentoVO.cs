using System;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts.Persistence;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Generic;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento
{
    /// <summary>
    /// Pagamentos efetuados por diversas origens no sistema.
    /// </summary>
    [Table(
        Name = "TbOpr_FinanceiroDocumentoPagamento",
        Description = "Tabela de Pagamento de Documentos"
    )]
    public class DocumentoPagamentoVO : PelnoDexPersistableEntity
    {
        /// <summary>
        /// Operação geradora do pagamento.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cDocumentoPagamento", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false)]
        public OperacaoVO Operacao { get; set; }

        /// <summary>
        /// Pessoa da movimentação financeira.
        /// </summary>
        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa", IsNullable = true)]
        public PessoaVO Pessoa { get; set; }

        /// <summary>
        /// Data do Pagamento.
        /// </summary>
        [Column(Name = "Data", Header = "Data", Description = "Data do Pagamento", DbType = System.Data.DbType.Date)]
        public DateTime DataPagamento { get; set; }

        /// <summary>
        /// Hora do Pagamento.
        /// </summary>
        [Column(Name = "Hora", Header = "Hora", Description = "Hora do Pagamento", DbType = System.Data.DbType.Time)]
        public TimeSpan HoraPagamento { get; set; }

        /// <summary>
        /// Operação de Cancelamento de Pagamento.
        /// </summary>
        [BelongsTo(Name = "cDocumentoCancelamentoPagamento", ForeignKey = "cOperacao", Description = "Código da Operação de Cancelamento de Pagamento", IsNullable = true)]
        public DocumentoCancelamentoPagamentoVO OperacaoCancelamentoPagamento { get; set; }

        /// <summary>
        /// Data do cancelamento da operação.
        /// </summary>
        [Column(Name = "DataCancelamento", Header = "Data Cancelamento", Description = "Data do Cancelamento da Parcela do Documento", IsNullable = true)]
        public DateTime? DataCancelamento { get; set; }

        /// <summary>
        /// Hora da cancelamento da operação.
        /// </summary>
        [Column(Name = "HoraCancelamento", Header = "Hora Cancelamento", Description = "Hora do Cancelamento da Parcela do Documento", IsNullable = true)]
        public TimeSpan? HoraCancelamento { get; set; }

        /// <summary>
        /// Usuário que realizou o cancelamento.
        /// </summary>
        [BelongsTo(Name = "cUsuarioCancelamento", ForeignKey = "cUsuario", Description = "Código do Usuário", IsNullable = true)]
        public UsuarioVO UsuarioCancelamento { get; set; }
        
        /// <summary>
        /// Valor Capital do Pagamento.
        /// </summary>
        [Column(Name = "ValorCapital", Header = "ValorCapital", Description = "Valor Capital do Pagamento")]
        public decimal ValorCapital { get; set; }

        /// <summary>
        /// Valor Desconto do Pagamento.
        /// </summary>
        [Column(Name = "ValorDesconto", Header = "ValorDesconto", Description = "Valor do Desconto do Pagamento")]
        public decimal ValorDesconto { get; set; }

        /// <summary>
        /// Percentual Desconto do Pagamento.
        /// </summary>
        [Column(Name = "PercentualDesconto", Header = "PercentualDesconto", Description = "Percentual do Desconto do Pagamento")]
        public decimal PercentualDesconto { get; set; }

        /// <summary>
        /// Valor Juros do Pagamento.
        /// </summary>
        [Column(Name = "ValorJuros", Header = "ValorJuros", Description = "Valor do Juros do Pagamento")]
        public decimal ValorJuros { get; set; }

        /// <summary>
        /// Percentual Juros do Pagamento.
        /// </summary>
        [Column(Name = "PercentualJuros", Header = "PercentualJuros", Description = "Percentual do Juros do Pagamento")]
        public decimal PercentualJuros { get; set; }

        /// <summary>
        /// Valor Total do Pagamento.
        /// </summary>
        [Column(Name = "ValorTotal", Header = "ValorTotal", Description = "Valor Total do Pagamento")]
        public decimal ValorTotal { get; set; }

        /// <summary>
        /// Valor Total Pago no Pagamento.
        /// </summary>
        [Column(Name = "ValorTotalPago", Header = "ValorTotalPago", Description = "Valor Total Pago no Pagamento")]
        public decimal ValorTotalPago { get; set; }

        /// <summary>
        /// Flag indica se o registro é do modo de renegociação.
        /// </summary>
        [Column(Name = "IsRenegociacao",
            Header = "Renegociação?",
            Default = false)]
        public bool IsRenegociacao { get; set; }
    }

    /// <summary>
    /// Pagamentos efetuados por diversas origens no sistema.
    /// </summary>
    [Table(
        Name = "VwOpr_FinanceiroDocumentoPagamento",
        Description = "View de Pagamento de Documentos",
        IsView = true,
        Resource = "View.VwOpr_FinanceiroDocumentoPagamento.sql")]
    public class DocumentoPagamentoVW : DocumentoPagamentoVO, IPersisted, IManagedEntity
    {
    }
}
