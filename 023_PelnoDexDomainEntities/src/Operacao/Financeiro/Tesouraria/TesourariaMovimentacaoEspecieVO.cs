/*
 * Stores one cash movement of a treasury. Each row holds a credit and a debit, and the database
 * computes the balance from them. The row links to a company, an operation, a treasury and a cost
 * center, plus optional source, register, bank and payment records. The IRegistroFinanceiro
 * members present the row as a financial record that cannot be apportioned. Two methods build
 * correlated subqueries, and the columns PrimeiroAnexo and PossuiRateio name them through
 * SubQueryFuncName.
 */
using System;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria
{
    /// <summary>
    /// Entidade de persistência para o objeto de valor TesourariaMovimentacaoEspecieVO
    /// </summary>
    [Table(Name = "TbOpr_FinanceiroTesourariaMovimentacaoEspecie", Description = "Tabela de Movimentação em Espécie das Tesourarias")]
    public class TesourariaMovimentacaoEspecieVO : PelnoDexPersistableEntity, IRegistroFinanceiro
    {
        /// <summary>
        /// Propriedade que retorna o identificador da Movimentação da Tesourarias.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cTesourariaMovimentacaoEspecie", Header = "Código", Description = "Código da Movimentação da Tesouraria")]
        public double? Id { get; set; }

        /// <summary>
        /// Propriedade que retorna a Empresa a que o Lançamento está vinculado
        /// </summary>
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa")]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Optional link to the financial record of this movement. PossuiRateioQuery compares its
        /// Id with apportionment rows, so a movement without it never reports an apportionment.
        /// </summary>
        [BelongsTo(Name = "cRegistroFinanceiro", ForeignKey = "cRegistroFinanceiro", IsNullable = true)]
        public RegistroFinanceiroVO RegistroFinanceiro { get; set; }

        /// <summary>
        /// The column is named cRegistroFinanceiroOrigem, but ForeignKey names cRegistroFinanceiro,
        /// the same key as RegistroFinanceiro. Both properties therefore point at the same kind of
        /// record, following the same pattern as Tesouraria and TesourariaOrigem.
        /// </summary>
        [BelongsTo(Name = "cRegistroFinanceiroOrigem", ForeignKey = "cRegistroFinanceiro", IsNullable = true)]
        public RegistroFinanceiroVO RegistroFinanceiroOrigem { get; set; }


        #region IRegistroFinanceiro

        /// <summary>
        /// Always false, so callers treat treasury movements as not apportionable and can show
        /// MensagemIsNotRateavel instead.
        /// </summary>
        public bool IsRateavel { get { return false; } }

        public string Titulo { get { return "Movimentação Tesouraria."; } }

        public string MensagemIsNotRateavel { get { return "Não é possível realizar o rateio de movimentações da Tesouraria."; } }

        /// <summary>
        /// Returns Saldo, which is Credito minus Debito: a credit of 100.00 and a debit of 30.00
        /// give 70.00. Saldo is a plain property filled from the computed column, so changing
        /// Credito or Debito in memory leaves Valor unchanged until the row is read again.
        /// </summary>
        public decimal Valor { get { return this.Saldo; } }

        #endregion

        /// <summary>
        /// Propriedade que retorna a data do Pagamento
        /// </summary>
        [Index]
        [Column(Name = "Data", Header = "Data", Description = "Data do Pagamento")]
        public DateTime Data { get; set; }

        /// <summary>
        /// Propriedade que retorna a Hora do Pagamento
        /// </summary>
        [Column(Name = "Hora", Header = "Hora", Description = "Hora do Pagamento")]
        public TimeSpan Hora { get; set; }

        /// <summary>
        /// Pessoa da Movimentação
        /// </summary>
        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa", IsNullable = true)]
        public PessoaVO Pessoa { get; set; }

        /// <summary>
        /// Propriedade que retorna o valor do crédito
        /// </summary>
        [Index]
        [Column(Name = "Credito", Header = "Crédito", Description = "Valor do Crédito", Precision = 15, Scale = 2)]
        public decimal Credito { get; set; }

        /// <summary>
        /// Propriedade que retorna o valor do débito
        /// </summary>
        [Index]
        [Column(Name = "Debito", Header = "Débito", Description = "Valor do Débito", Precision = 15, Scale = 2)]
        public decimal Debito { get; set; }

        /// <summary>
        /// Propriedade que retorna o valor do saldo
        /// </summary>
        [Index]
        [Column(Name = "Saldo", Header = "Saldo", Description = "Saldo", IsComputed = true, Computed = "([Credito] - [Debito])")]
        public decimal Saldo { get; set; }

        /// <summary>
        /// Propriedade que armazena o valor do Saldo Acumulado
        /// </summary>
        [Column(Name = "SaldoAcumulado", Header = "Saldo", Description = "Saldo", IsComputed = true, IsAppComputed = true, Precision = 15, Scale = 2)]
        public decimal SaldoAcumulado { get; set; }

        /// <summary>
        /// Operação que originou a movimentação
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação")]
        public OperacaoVO Operacao { get; set; }

        /// <summary>
        /// Abertura da Registradora
        /// </summary>
        [BelongsTo(Name = "cRegistradoraAbertura", ForeignKey = "cRegistradoraAbertura", Description = "Código da Abertura da Registradora", IsNullable = true)]
        public RegistradoraAberturaVO RegistradoraAbertura { get; set; }

        /// <summary>
        /// Tesouraria da Movimentação
        /// </summary>
        [BelongsTo(Name = "cTesouraria", ForeignKey = "cTesouraria", Description = "Código da Tesouraria", IsNullable = false)]
        public FinanceiroTesourariaVO Tesouraria { get; set; }

        /// <summary>
        /// TesourariaOrigem da Movimentação
        /// </summary>
        [BelongsTo(Name = "cTesourariaOrigem", ForeignKey = "cTesouraria", Description = "Código da Tesouraria de Origem", IsNullable = true)]
        public FinanceiroTesourariaVO TesourariaOrigem { get; set; }

        /// <summary>
        /// Contra Partida da Movimentação
        /// </summary>
        [BelongsTo(Name = "cContaBancaria", ForeignKey = "cContaBancaria", Description = "Código da ContaBancaria", IsNullable = true)]
        public FinanceiroContaBancariaVO ContaBancaria { get; set; }

        /// <summary>
        /// Centro de Custo da Movimentação
        /// </summary>
        [BelongsTo(Name = "cCentroCusto", ForeignKey = "cCentroCusto", Description = "Código do Centro de Custo", IsNullable = false)]
        public FinanceiroCentroCustoVO CentroCusto { get; set; }

        /// <summary>
        /// Número do Documento da Movimentação
        /// </summary>
        [Column(Name = "NumeroDocumento", Header = "Nr. Documento", Description = "Numero do Documento", Length = 100, IsNullable = true)]
        public string NumeroDocumento { get; set; }

        /// <summary>
        /// Referencia da Movimentação
        /// </summary>
        [Column(Name = "Referencia", Header = "Referência", Description = "Referência", Length = 100, IsNullable = true)]
        public string Referencia { get; set; }

        /// <summary>
        /// Observação da Movimentação
        /// </summary>
        [Column(Name = "Observacao", Header = "Observação", Description = "Observação", Length = 500, IsNullable = true)]
        public string Observacao { get; set; }

        /// <summary>
        /// Operação de recebimento
        /// </summary>
        [BelongsTo(Name = "cOperacaoRecebimento", ForeignKey = "cOperacaoRecebimento", Description = "Código da Operação de Recebimento", IsNullable = true)]
        public OperacaoRecebimentoVO OperacaoRecebimento { get; set; }

        /// <summary>
        /// Operação de Pagamento
        /// </summary>
        [BelongsTo(Name = "cOperacaoPagamento", ForeignKey = "cOperacaoPagamento", Description = "Código da Operação de Pagamento", IsNullable = true)]
        public OperacaoPagamentoVO OperacaoPagamento { get; set; }

        /// <summary>
        /// Not stored in the table; the value comes from PrimeiroAnexoQuery, which selects the
        /// operation Id of an attachment tied to this movement's operation. A null value means no
        /// attachment row matched.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
        public double? PrimeiroAnexo { get; set; }

        /// <summary>
        /// Usuário que realizou a ultima alteração.
        /// </summary>      
        [BelongsTo(Name = "cUsuarioAlteracao", ForeignKey = "cUsuario", Header = "Usuário alteração", Description = "Usuário da última alteração", IsNullable = true)]
        public Cadastro.Seguranca.UsuarioVO UsuarioAlteracao { get; set; }

        /// <summary>
        /// Data da última alteração.
        /// </summary>
        [Column(Name = "DataHoraAlteracao", Header = "Data/Hora alteração", Description = "Data e Hora da última alteração", IsOnlyDatePart = false, IsNullable = true)]
        public System.DateTime DataHoraAlteracao { get; set; }


        /// <summary>
        /// Not stored in the table; the value comes from PossuiRateioQuery, which selects an
        /// apportionment Id for this movement's financial record. It works as a flag: non-null when
        /// an apportionment exists, null when none does.
        /// </summary>
        [Column(Name = "PossuiRateio", Header = "Possui Rateio?", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PossuiRateioQuery")]
        public double? PossuiRateio { get; set; }
        /// <summary>
        /// Builds the subquery for PossuiRateio. fatherQuery and accessPathReference identify the
        /// outer query and the path to this entity in it, so the condition refers to the outer row
        /// instead of a fixed value.
        /// </summary>
        public QueryCommand PossuiRateioQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            try
            {
                // These fresh instances only supply property paths inside the lambdas below; no
                // data is read from them.
                var centroCustoRateio = new CentroCustoRateioVO();
                var tesourariaMovimentacaoEspecieVO = new TesourariaMovimentacaoEspecieVO();

                // Subquery over the apportionment table that selects the apportionment Id, with
                // Max(1) applied to the selection.
                var query = QueryCommand.OfSub(centroCustoRateio).Select(() => centroCustoRateio.Id).Max(1);

                // Correlates the apportionment's RegistroFinanceiro.Id with the outer row's
                // RegistroFinanceiro.Id. When the outer row has no financial record, SQL equality
                // with NULL is never true, so no row matches and PossuiRateio stays null.
                var result = query.Where(DetachedCriteria.New(
                     () => RestrictionExtensions.EqProperty(query, centroCustoRateio.RegistroFinanceiro, centroCustoRateio.RegistroFinanceiro.Id, fatherQuery, accessPathReference, tesourariaMovimentacaoEspecieVO.RegistroFinanceiro.Id)));

                return result;
            }
            catch (Exception)
            {
                // A failure while building the subquery reaches the caller unchanged, with its
                // original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Builds the subquery for PrimeiroAnexo in the same way as PossuiRateioQuery, but matches
        /// attachments through the operation instead of the financial record.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            try
            {
                // These instances only name the attachment paths and the outer-row paths used in
                // the criteria; their values are not used.
                var arquivoOperacao = new ArquivoOperacaoVO();
                var tesourariaMovimentacaoEspecieVO = new TesourariaMovimentacaoEspecieVO();

                // Selects the Id of the attachment's operation, so a matching row yields the same
                // Id as the outer row's Operacao.
                var query = QueryCommand.OfSub(arquivoOperacao).Select(() => arquivoOperacao.Operacao.Id).Max(1);

                // Both criteria compare the attachment's operation with the outer row's Operacao,
                // one by company Id and one by operation Id. An attachment is counted only when it
                // belongs to the same company and the same operation.
                var result = query.Where(DetachedCriteria.New(
                     () => RestrictionExtensions.EqProperty(query, arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, tesourariaMovimentacaoEspecieVO.Operacao.Empresa.Id),
                     () => RestrictionExtensions.EqProperty(query, arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, tesourariaMovimentacaoEspecieVO.Operacao.Id)));

                return result;
            }
            catch (Exception)
            {
                // Rethrows without wrapping, so callers see the original exception.
                throw;
            }
        }

    }
}
