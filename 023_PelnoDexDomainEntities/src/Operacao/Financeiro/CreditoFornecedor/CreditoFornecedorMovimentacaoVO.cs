/*
 * Represents one supplier-credit movement row that also serves as an IRegistroFinanceiro, exposing
 * its balance as Valor and always reporting itself as rateavel. Saldo is derived in the database
 * from Credito minus Debito. PrimeiroAnexo and PossuiRateio are filled by correlated subqueries
 * from PrimeiroAnexoQuery and PossuiRateioQuery, which the column attributes name through
 * SubQueryFuncName. Each builder receives the enclosing query and the access path to this entity
 * inside it, and returns a subquery tied back to the current row.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Upload;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.CreditoFornecedor
{
    [Table(Name = "TbOpr_FinanceiroCreditoFornecedorMovimentacao", Description = "Tabela de Movimentação de Crédito Fornecedor")]
    public class CreditoFornecedorMovimentacaoVO : PelnoDexPersistableEntity, IRegistroFinanceiro
    {
        #region Propriedades

        [IncrementalKey]
        [Column(Name = "cCreditoMovimentacao", Header = "Código")]
        public double? Id { get; set; }

        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa")]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cRegistroFinanceiro", ForeignKey = "cRegistroFinanceiro", IsNullable = true)]
        public RegistroFinanceiroVO RegistroFinanceiro { get; set; }

        /// <summary>
        /// Second reference to the financial record table, kept in its own
        /// cRegistroFinanceiroOrigem column but resolved against the same cRegistroFinanceiro key.
        /// UsuarioAlteracao maps cUsuarioAlteracao onto cUsuario the same way.
        /// </summary>
        [BelongsTo(Name = "cRegistroFinanceiroOrigem", ForeignKey = "cRegistroFinanceiro", IsNullable = true)]
        public RegistroFinanceiroVO RegistroFinanceiroOrigem { get; set; }

        /// <summary>
        /// Constant, read-only answers: every instance reports itself as rateavel under the same
        /// title.
        /// </summary>
        public bool IsRateavel { get { return true; } }
        public string Titulo { get { return "Movimentação Crédito Fornecedor"; } }
        public string MensagemIsNotRateavel { get { return string.Empty; } }
        /// <summary>
        /// Valor forwards to Saldo. With Credito 150.00 and Debito 40.00 the computed Saldo is
        /// 110.00, and Valor returns that. It reads Saldo as held in the property, so changing
        /// Credito on an instance does not change Valor by itself.
        /// </summary>
        public decimal Valor { get { return Saldo; } }

        [Column(Name = "Data", Header = "Data", Description = "Data do Pagamento")]
        public DateTime Data { get; set; }

        [Column(Name = "Hora", Header = "Hora", Description = "Hora do Pagamento")]
        public TimeSpan Hora { get; set; }

        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa")]
        public PessoaVO Pessoa { get; set; }

        [Column(Name = "Credito", Header = "Crédito", Description = "Valor do Crédito", Precision = 15, Scale = 2)]
        public decimal Credito { get; set; }

        [Column(Name = "Debito", Header = "Débito", Description = "Valor do Débito", Precision = 15, Scale = 2)]
        public decimal Debito { get; set; }

        /// <summary>
        /// Defined by the database expression ([Credito] - [Debito]), not by any value assigned to
        /// the setter in code.
        /// </summary>
        [Column(Name = "Saldo", Header = "Saldo", Description = "Saldo", IsComputed = true, Computed = "([Credito] - [Debito])")]
        public decimal Saldo { get; set; }

        /// <summary>
        /// Flagged as computed but given no SQL expression, unlike Saldo, so its value has to be
        /// supplied by application code.
        /// </summary>
        [Column(Name = "SaldoAcumulado", Header = "Saldo", Description = "Saldo", IsComputed = true, IsAppComputed = true, Precision = 15, Scale = 2)]
        public decimal SaldoAcumulado { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação")]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "cCentroCusto", ForeignKey = "cCentroCusto", Description = "Código do Centro de Custo", IsNullable = false)]
        public FinanceiroCentroCustoVO CentroCusto { get; set; }

        [Column(Name = "NumeroDocumento", Header = "Nr. Documento", Description = "Numero do Documento", Length = 100, IsNullable = true)]
        public string NumeroDocumento { get; set; }

        [Column(Name = "Referencia", Header = "Referência", Description = "Referência", Length = 100, IsNullable = true)]
        public string Referencia { get; set; }

        [Column(Name = "Observacao", Header = "Observação", Description = "Observação", Length = 500, IsNullable = true)]
        public string Observacao { get; set; }

        [BelongsTo(Name = "cOperacaoRecebimento", ForeignKey = "cOperacaoRecebimento", Description = "Código da Operação de Recebimento", IsNullable = true)]
        public OperacaoRecebimentoVO OperacaoRecebimento { get; set; }

        [BelongsTo(Name = "cOperacaoPagamento", ForeignKey = "cOperacaoPagamento", Description = "Código da Operação de Pagamento", IsNullable = true)]
        public OperacaoPagamentoVO OperacaoPagamento { get; set; }

        [BelongsTo(Name = "cRegistradoraMovimentacaoDocumento", ForeignKey = "cRegistradoraMovimentacaoDocumento", IsNullable = true)]
        public RegistradoraMovimentacaoDocumentoVO RegistradoraMovimentacaoDocumento { get; set; }

        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
        public double? PrimeiroAnexo { get; set; }
        
        [BelongsTo(Name = "cUsuarioAlteracao", ForeignKey = "cUsuario", Header = "Usuário alteração", Description = "Usuário da última alteração", IsNullable = true)]
        public UsuarioVO UsuarioAlteracao { get; set; }

        /// <summary>
        /// IsOnlyDatePart = false asks for the time of day to be kept with the date in this single
        /// column. The movement's own moment is split across Data and Hora instead.
        /// </summary>
        [Column(Name = "DataHoraAlteracao", Header = "Data/Hora alteração", Description = "Data e Hora da última alteração", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraAlteracao { get; set; }

        [Column(Name = "PossuiRateio", Header = "Possui Rateio?", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PossuiRateioQuery")]
        public double? PossuiRateio { get; set; }

        /// <summary>
        /// Builds the subquery behind PossuiRateio. Over the cost-centre apportionment rows it
        /// selects Id through Max(1) and keeps only those whose RegistroFinanceiro.Id equals the
        /// enclosing row's RegistroFinanceiro.Id. The outer side is reached through fatherQuery and
        /// accessPathReference.
        /// </summary>
        public QueryCommand PossuiRateioQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            try
            {
                // These instances only name properties inside the expressions below; they are not
                // loaded data.
                var centroCustoRateio = new CentroCustoRateioVO();
                var creditoMovimentacaoVO = new CreditoFornecedorMovimentacaoVO();

                //o select max é utilizado para evitar executar uma verificação de exists individualmente
                var query = QueryCommand.OfSub(centroCustoRateio)
                .Select(() => centroCustoRateio.Id).Max(1);

                // The left side is the subquery's RegistroFinanceiro.Id, and the right side is the
                // same path on the outer movement row.
                query.Where(DetachedCriteria.New(() => RestrictionExtensions.EqProperty(
                        query,
                        centroCustoRateio.RegistroFinanceiro, centroCustoRateio.RegistroFinanceiro.Id,
                        fatherQuery,
                        accessPathReference,
                        creditoMovimentacaoVO.RegistroFinanceiro.Id)));


                return query;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the subquery behind PrimeiroAnexo over the operation file rows, selecting
        /// Operacao.Id through Max(1). The column therefore holds an operation id taken from
        /// matching file rows.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            try
            {
                var arquivoOperacao = new ArquivoOperacaoVO();
                var creditoMovimentacaoVO = new CreditoFornecedorMovimentacaoVO();

                var query = QueryCommand.OfSub(arquivoOperacao)
                        .Select(() => arquivoOperacao.Operacao.Id).Max(1);

                // Two restrictions relate the file's operation to the outer row, one on
                // Operacao.Empresa.Id and one on Operacao.Id. Each resolves its outer side through
                // fatherQuery and accessPathReference.
                query.Where(DetachedCriteria.New(
                        () => RestrictionExtensions.EqProperty(
                            query,
                            arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id,
                            fatherQuery,
                            accessPathReference,
                            creditoMovimentacaoVO.Operacao.Empresa.Id),

                        () => RestrictionExtensions.EqProperty(
                            query,
                            arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id,
                            fatherQuery,
                            accessPathReference,
                            creditoMovimentacaoVO.Operacao.Id)

                ));

                return query;
            }
            catch
            {
                throw;
            }
        }
        #endregion Propriedades       
    }
}
