/*
 * Maps a single credit or debit on a bank account to
 * TbOpr_FinanceiroContaBancariaMovimentacaoEspecie and exposes it as an IRegistroFinanceiro.
 * Amounts are entered as Credito and Debito, the database derives Saldo from them, and Valor hands
 * Saldo to IRegistroFinanceiro consumers. PossuiRateio and PrimeiroAnexo are subquery columns
 * without a stored value. Their values come from PossuiRateioQuery and PrimeiroAnexoQuery, linked
 * by SubQueryFuncName, which tie a subquery to the outer query through the fatherQuery and
 * accessPathReference arguments.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts.Persistence;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using System;
using System.Linq;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria
{
    [Table(Name = "TbOpr_FinanceiroContaBancariaMovimentacaoEspecie", Description = "Tabela de Movimentação em Espécie das ContaBancarias")]
    public class ContaBancariaMovimentacaoEspecieVO : PelnoDexPersistableEntity, IRegistroFinanceiro
    {
        #region Columns
        [IncrementalKey]
        [Column(Name = "cContaBancariaMovimentacaoEspecie", Header = "Código", Description = "Código da Movimentação da ContaBancaria")]
        public double? Id { get; set; }



        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa")]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cRegistroFinanceiro", ForeignKey = "cRegistroFinanceiro", IsNullable = true)]
        public RegistroFinanceiroVO RegistroFinanceiro { get; set; }


        /// <summary>
        /// Uses its own column cRegistroFinanceiroOrigem but points at the same cRegistroFinanceiro
        /// key as RegistroFinanceiro, so one row can reference two financial records.
        /// ContaBancariaOrigem pairs with ContaBancaria in the same way.
        /// </summary>
        [BelongsTo(Name = "cRegistroFinanceiroOrigem", ForeignKey = "cRegistroFinanceiro", IsNullable = true)]
        public RegistroFinanceiroVO RegistroFinanceiroOrigem { get; set; }



        /// <summary>
        /// Fixed at false, so this movement type reports itself as not eligible for apportionment,
        /// and MensagemIsNotRateavel supplies the text for that case.
        /// </summary>
        public bool IsRateavel
        {
            get
            {
                return false;
            }
        }

        public string Titulo
        {
            get
            {
                return "Movimentação Conta Bancária";
            }
        }

        public string MensagemIsNotRateavel
        {
            get
            {
                return "Não é possível realizar o rateio de movimentações da Conta Bancária.";
            }
        }

        /// <summary>
        /// Amount reported through IRegistroFinanceiro, equal to the net Saldo. Credito 100 and
        /// Debito 30 give 70, while a pure debit of 30 gives -30.
        /// </summary>
        public decimal Valor
        {
            get
            {
                return this.Saldo;
            }
        }

        [Index]
        [Column(Name = "Data", Header = "Data", Description = "Data do Pagamento")]
        public DateTime Data { get; set; }

        [Index]
        [Column(Name = "Hora", Header = "Hora", Description = "Hora do Pagamento")]
        public TimeSpan Hora { get; set; }

        [Index]
        [Column(Name = "Credito", Header = "Crédito", Description = "Valor do Crédito", Precision = 15, Scale = 2)]
        public decimal Credito { get; set; }

        [Index]
        [Column(Name = "Debito", Header = "Débito", Description = "Valor do Débito", Precision = 15, Scale = 2)]
        public decimal Debito { get; set; }

        /// <summary>
        /// Declared as a computed column with the expression Credito minus Debito, so its value is
        /// produced by the database from the two amounts rather than set directly.
        /// </summary>
        [Index]
        [Column(Name = "Saldo", Header = "Saldo", Description = "Saldo", IsComputed = true, Computed = "([Credito] - [Debito])")]
        public decimal Saldo { get; set; }

        /// <summary>
        /// Flagged both as computed and as app-computed without any expression, unlike Saldo, so
        /// its value does not come from the table definition.
        /// </summary>
        [Column(Name = "SaldoAcumulado", Header = "Saldo", Description = "Saldo", IsComputed = true, IsAppComputed = true, Precision = 15, Scale = 2)]
        public decimal SaldoAcumulado { get; set; }

        [Index]
        [Column(Name = "IsConciliado", Header = "Conciliado?", Description = "Valor está conciliado?", Default = false)]
        public bool IsConciliado { get; set; }

        [Index]
        [Column(Name = "DataConciliado", Header = "Data Conciliado", Description = "Data que foi conciliado no sistema", IsNullable = true)]
        public DateTime? DataConciliado { get; set; }

        [Index]
        [Column(Name = "DataExtrato", Header = "Data Extrato", Description = "Data que foi conciliado na conta", IsNullable = true)]
        public DateTime? DataExtrato { get; set; }

        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa", IsNullable = true)]
        public PessoaVO Pessoa { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação")]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "cContaBancaria", ForeignKey = "cContaBancaria", Description = "Código da ContaBancaria", IsNullable = false)]
        public FinanceiroContaBancariaVO ContaBancaria { get; set; }

        [BelongsTo(Name = "cContaBancariaOrigem", ForeignKey = "cContaBancaria", Description = "Código da Conta Bancaria de Origem", IsNullable = true)]
        public FinanceiroContaBancariaVO ContaBancariaOrigem { get; set; }

        [BelongsTo(Name = "cTesouraria", ForeignKey = "cTesouraria", Description = "Código da Tesouraria", IsNullable = true)]
        public FinanceiroTesourariaVO Tesouraria { get; set; }

        [BelongsTo(Name = "cCentroCusto", ForeignKey = "cCentroCusto", Description = "Código do Centro de Custo", IsNullable = false)]
        public FinanceiroCentroCustoVO CentroCusto { get; set; }

        [Column(Name = "NumeroDocumento", Header = "Nr. Documento", Description = "Numero do Documento", Length = 100, IsNullable = true)]
        public string NumeroDocumento { get; set; }

        [Column(Name = "Observacao", Header = "Observação", Description = "Observação", Length = 500, IsNullable = true)]
        public string Observacao { get; set; }

        [BelongsTo(Name = "cOperacaoRecebimento", ForeignKey = "cOperacaoRecebimento", Description = "Código da Operação de Recebimento", IsNullable = true)]
        public OperacaoRecebimentoVO OperacaoRecebimento { get; set; }

        [BelongsTo(Name = "cOperacaoPagamento", ForeignKey = "cOperacaoPagamento", Description = "Código da Operação de Pagamento", IsNullable = true)]
        public OperacaoPagamentoVO OperacaoPagamento { get; set; }

        /// <summary>
        /// Filled from PrimeiroAnexoQuery. Because nameof is used, the attribute stays tied to the
        /// method if the method is renamed.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = nameof(PrimeiroAnexoQuery))]
        public double? PrimeiroAnexo { get; set; }

        /// <summary>
        /// The column cUsuarioAlteracao references the cUsuario key of the user table.
        /// </summary>
        [BelongsTo(Name = "cUsuarioAlteracao", ForeignKey = "cUsuario", Header = "Usuário alteração", Description = "Usuário da última alteração", IsNullable = true)]
        public UsuarioVO UsuarioAlteracao { get; set; }
        [Column(Name = "DataHoraAlteracao", Header = "Data/Hora alteração", Description = "Data e Hora da última alteração", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime DataHoraAlteracao { get; set; }

        /// <summary>
        /// Filled from PossuiRateioQuery through SubQueryFuncName, so the value is the query's
        /// result rather than a stored column.
        /// </summary>
        [Column(Name = "PossuiRateio", Header = "Possui Rateio?", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = nameof(PossuiRateioQuery))]
        public double? PossuiRateio { get; set; }

        /// <summary>
        /// Length 40 matches NumeroReferencia in ContaBancariaTransacaoOfxVO, which holds the
        /// reference number of an OFX transaction.
        /// </summary>
        [Column(Name = "NumeroReferenciaOfx", Header = "Nr. Ref. OFX", Description = "Número da Referência OFX", Length = 40, IsNullable = true)]
        public string NumeroReferenciaOfx { get; set; }

        #endregion

        #region Query

        /// <summary>
        /// Builds a subquery over CentroCustoRateioVO that selects the apportionment Id. EqProperty
        /// restricts it to rows whose RegistroFinanceiro.Id equals this movement's
        /// RegistroFinanceiro.Id, as reached from fatherQuery through accessPathReference. The
        /// result therefore depends on the financial record linked to the movement, not on the
        /// movement itself, so movements sharing one RegistroFinanceiro get the same value.
        /// </summary>
        public QueryCommand PossuiRateioQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            CentroCustoRateioVO centroCustoRateio = new CentroCustoRateioVO();
            var query = QueryCommand.OfSub(centroCustoRateio).Select(() => centroCustoRateio.Id).Max(1);

            return query.Where(
                DetachedCriteria.New(
                    () => query.EqProperty(centroCustoRateio.RegistroFinanceiro, centroCustoRateio.RegistroFinanceiro.Id, fatherQuery, accessPathReference, this.RegistroFinanceiro.Id)
                )
            );
        }

        /// <summary>
        /// Builds a subquery over ArquivoOperacaoVO that matches file rows against the outer row on
        /// two conditions: the operation's Empresa.Id and the operation's Id. It selects the
        /// operation Id rather than a file Id, so PrimeiroAnexo carries the linked operation's
        /// identifier when a matching file row is found.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            ArquivoOperacaoVO arquivoOperacao = new ArquivoOperacaoVO();
            var query = QueryCommand.OfSub(arquivoOperacao).Select(() => arquivoOperacao.Operacao.Id).Max(1);

            return query.Where(
                DetachedCriteria.New(
                    () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, this.Operacao.Empresa.Id),
                    () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, this.Operacao.Id)
                )
            );
        }
        #endregion


    }
}
