/*
 * Maps one cash movement of a register opening and exposes it through IRegistroFinanceiro. It
 * returns a fixed title, reports that it is never apportionable along with a matching message, and
 * gives Saldo as its Valor. It stores credit, debit and change, and derives CreditoIntegral and
 * Saldo from column expressions. The opening and the cost centre are required. Optional links
 * cover two financial records, a treasury, a person, receipt or payment operations and a voucher
 * credit. The view class in this namespace reuses every mapping against a database view.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Vale;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;
using System;
using System.Data;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora
{
    [Table(Name = "TbOpr_FinanceiroRegistradoraMovimentacaoEspecie", Description = "Tabela de Movimentação em Espécie das Registradoras")]
    public class RegistradoraMovimentacaoEspecieVO : PelnoDexPersistableEntity, IRegistroFinanceiro
    {
        /// <summary>
        /// IncrementalKey marks this as the auto-numbered key. Unlike the opening's key, it has a
        /// public setter.
        /// </summary>
        [IncrementalKey()]
        [Column(Name = "cRegistradoraMovimentacaoEspecie", Header = "Código", Description = "Código da Movimentação da Registradora")]
        public double? Id { get; set; }

        /// <summary>
        /// The company link is declared without IsNullable, unlike the optional links that follow
        /// it.
        /// </summary>
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa")]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Two references target the same financial record key through different columns,
        /// cRegistroFinanceiro and cRegistroFinanceiroOrigem. Each can be set or null on its own.
        /// </summary>
        [BelongsTo(Name = "cRegistroFinanceiro", ForeignKey = "cRegistroFinanceiro", IsNullable = true)]
        public RegistroFinanceiroVO RegistroFinanceiro { get; set; }

        [BelongsTo(Name = "cRegistroFinanceiroOrigem", ForeignKey = "cRegistroFinanceiro", IsNullable = true)]
        public RegistroFinanceiroVO RegistroFinanceiroOrigem { get; set; }

        /// <summary>
        /// This always returns false, so no instance of this entity reports itself as
        /// apportionable. MensagemIsNotRateavel holds the matching message.
        /// </summary>
        public bool IsRateavel { get { return false; } }

        /// <summary>
        /// The title and the message are constant, unmapped strings that are the same for every
        /// instance.
        /// </summary>
        public string Titulo
        {
            get
            {
                return "Movimentação Registradora.";
            }
        }
        public string MensagemIsNotRateavel
        {
            get
            {
                return "Não é possível realizar o rateio de movimentações da Registradora.";
            }
        }
        /// <summary>
        /// Valor mirrors Saldo, so Credito 100 and Debito 30 give 70, and a pure debit of 30 gives
        /// -30. On an object not loaded from the database, it is whatever Saldo holds, which is 0
        /// by default.
        /// </summary>
        public decimal Valor { get { return this.Saldo; } }

        /// <summary>
        /// DbType.Date stores only the date part, so the time of the movement lives solely in Hora.
        /// </summary>
        [Index()]
        [Column(Name = "Data", Header = "Data", Description = "Data do Pagamento", DbType = DbType.Date)]
        public DateTime Data { get; set; }
        [Column(Name = "Hora", Header = "Hora", Description = "Hora do Pagamento")]
        public TimeSpan Hora { get; set; }
        /// <summary>
        /// CreditoIntegral is Credito plus Troco, so Credito 50 with Troco 10 gives 60. Saldo uses
        /// Credito alone, so that same row has a Saldo and Valor of 50.
        /// </summary>
        [Column(Name = "CreditoIntegral", Header = "Crédito Integral", Description = "Valor do Crédito Integral (Crédito + Troco)", IsComputed = true, Computed="[Credito] + [Troco]")]
        public decimal CreditoIntegral { get; set; } 
        /// <summary>
        /// Troco defaults to 0 and uses the same 15,2 precision as Credito and Debito, so a row
        /// with no change keeps CreditoIntegral equal to Credito.
        /// </summary>
        [Column(Name = "Troco", Header= "Troco", Description = "Troco", Precision = 15, Scale = 2, Default = 0)]
        public decimal Troco { get; set; }
        /// <summary>
        /// Credito, Debito and Saldo are each indexed, in addition to Data.
        /// </summary>
        [Index()]
        [Column(Name = "Credito", Header = "Crédito", Description = "Valor do Crédito", Precision = 15, Scale = 2)]
        public decimal Credito { get; set; }
        [Index()]
        [Column(Name = "Debito", Header = "Débito", Description = "Valor do Débito", Precision = 15, Scale = 2)]
        public decimal Debito { get; set; }
        [Index()]
        [Column(Name = "Saldo", Header = "Saldo", Description = "Saldo", IsComputed = true, Computed="([Credito] - [Debito])")]
        public decimal Saldo { get; set; }
        /// <summary>
        /// This is flagged as computed by the application, with no column expression. No code in
        /// this class assigns it.
        /// </summary>
        [Column(Name = "SaldoAcumulado", Header = "Saldo", Description = "Saldo", IsComputed = true, IsAppComputed = true, Precision = 15, Scale = 2)]
        public decimal SaldoAcumulado { get; set; }
        /// <summary>
        /// The operation link has no IsNullable flag, unlike the optional person link below it.
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação")]
        public OperacaoVO Operacao { get; set; }
        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa", IsNullable = true)]
        public PessoaVO Pessoa { get; set; }
        /// <summary>
        /// Código da Abertura da Registradora
        /// </summary>
        [BelongsTo(Name = "cRegistradoraAbertura", ForeignKey = "cRegistradoraAbertura", Description = "Código da Abertura da Registradora", IsNullable = false)]
        public RegistradoraAberturaVO RegistradoraAbertura { get; set; }
        /// <summary>
        /// Código da Tesouraria
        /// </summary>
        [BelongsTo(Name="cTesouraria", ForeignKey="cTesouraria", Description="Código da Tesouraria", IsNullable=true)]
        public FinanceiroTesourariaVO Tesouraria { get; set; }
        /// <summary>
        /// Código do Centro de Custo
        /// </summary>
        [BelongsTo(Name="cCentroCusto", ForeignKey="cCentroCusto", Description="Código do Centro de Custo", IsNullable=false)]
        public FinanceiroCentroCustoVO CentroCusto { get; set; }
        /// <summary>
        /// The document number is optional and limited to 100 characters. The note beside it is
        /// limited to 500.
        /// </summary>
        [Column(Name = "NumeroDocumento", Header = "Nr. Documento", Description = "Numero do Documento", Length = 100, IsNullable = true)]
        public string NumeroDocumento { get; set; }
        [Column(Name = "Observacao", Header = "Observação", Description = "Observação", Length = 500, IsNullable = true)]
        public string Observacao { get; set; }
        /// <summary>
        /// The receipt and payment operation links are both nullable, so a movement may carry
        /// either one or neither.
        /// </summary>
        [BelongsTo(Name = "cOperacaoRecebimento", ForeignKey = "cOperacaoRecebimento", Description = "Código da Operação de Recebimento", IsNullable = true)]
        public OperacaoRecebimentoVO OperacaoRecebimento { get; set; }
        /// <summary>
        /// Código da Operação de Pagamento
        /// </summary>
        [BelongsTo(Name = "cOperacaoPagamento", ForeignKey = "cOperacaoPagamento", Description = "Código da Operação de Pagamento", IsNullable = true)]
        public OperacaoPagamentoVO OperacaoPagamento { get; set; }
        /// <summary>
        /// Código da Venda
        /// </summary>
        [Column(Name = "cVenda", Header = "Venda", IsNullable = true)]
        public double? Venda { get; set; }
        /// <summary>
        /// Identifica se a movimentação é do encerramento da registradora.
        /// </summary>
        [Column(Name = "IsEncerramentoRegistradora", Header = "É encerramento da Registradora?", Default = false)]
        public bool IsEncerramentoRegistradora { get; set; }
        /// <summary>
        /// The last-change user and timestamp are nullable. The user maps to cUsuario through its
        /// own column.
        /// </summary>
        [BelongsTo(Name = "cUsuarioAlteracao", ForeignKey = "cUsuario", Header = "Usuário alteração", Description = "Usuário da última alteração", IsNullable = true)]
        public UsuarioVO UsuarioAlteracao { get; set; }
        [Column(Name = "DataHoraAlteracao", Header = "Data/Hora alteração", Description = "Data e Hora da última alteração", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraAlteracao { get; set; }
        /// <summary>
        /// The origin id is indexed and limited to 100 characters, so rows can be looked up by the
        /// id they carried at their PDV source.
        /// </summary>
        [Index()]
        [Column(Name = "IdOrigemPdv", Header = "Código Origem", IsNullable = true, Length = 100)]
        public string IdOrigemPdv { get; set; }
        /// <summary>
        /// The voucher credit link is optional. It is stored in its own cValeCredito column,
        /// separate from the financial record links.
        /// </summary>
        [BelongsTo(Name = "cValeCredito", ForeignKey="cValeCredito", IsNullable=true)]
        public ValeCreditoVO ValeCredito { get; set; }
    }
}
