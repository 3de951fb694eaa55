/*
 * Computes totals and balances of supplier-credit movements and records new movements. The sum
 * queries build a SELECT over the movement view and let DBInnerJoinResolver add the joins that the
 * caller's criteria need. The criteria's SQL text is then appended to the generated statement as a
 * raw " AND ..." string, and the statement is run as a scalar. All insert paths end in the
 * signed-value overload that takes an IEntityManager, and the sign of the value decides whether it
 * is stored as Credito or Debito.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Financeiro.CreditoFornecedor;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using Veltatec.Data.Utils;

namespace PelnoDex.Business.Operacoes.Financeiro.CreditoFornecedor
{
    public static class CreditoFornecedorBusiness
    {
        /// <summary>
        /// Casts, so a value of another type throws InvalidCastException, and a null value fails
        /// when Debito is read.
        /// </summary>
        public static bool IsDebitoByEntity(object value)
        {
            var movimentacao = (CreditoFornecedorMovimentacaoVO)value;
            return IsDebitoByEntity(movimentacao);
        }

        public static bool IsDebitoByEntity(CreditoFornecedorMovimentacaoVO movimentacao)
        {
            return IsDebito(movimentacao.Debito);
        }

        /// <summary>
        /// This is an unboxing cast, so the value must be a boxed decimal; a boxed int or double
        /// throws InvalidCastException.
        /// </summary>
        public static bool IsDebito(object value)
        {
            return IsDebito((decimal) value);
        }

        public static bool IsDebito(decimal value)
        {
            // Only a strictly positive amount is a debit: 0.01 gives true, while 0 and negative
            // values give false.
            if (value > Decimal.Zero)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sums Credito over the rows matching criteria, and ISNULL turns the NULL that SUM returns
        /// for no rows into 0. Criteria is required here because it is dereferenced without a null
        /// check.
        /// </summary>
        public static decimal GetTotalCredito(DetachedCriteria criteria)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                var movimentacao = new CreditoFornecedorMovimentacaoVW();

                // Binds the criteria to this view instance so the SQL text it produces uses the
                // same table alias as the generated query.
                criteria.ResolveTableAlias(movimentacao);

                // The constant 1 = 1 condition guarantees a WHERE clause, so the criteria text
                // appended later after " AND " forms valid SQL.
                var sql = DBQuery.Select()
                    .Field(
                            DBFunction.Function(Function.ISNULL,
                                                DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => movimentacao.Credito, movimentacao)),
                                                DBConst.Decimal(Decimal.Zero)
                                                )
                    )
                    .From(movimentacao)
                    .Where(DBConst.Int32(1), Compare.Equal, DBConst.Int32(1))
                    ;

                // Adds inner joins for any related tables the criteria refer to, which must happen
                // before the statement is rendered.
                sql = DBInnerJoinResolver.Resolve(sql, em.Configuration, criteria, movimentacao);

                // The criteria text is concatenated after rendering, so it always ends up as the
                // last condition of the WHERE clause.
                string sqlString = sql.ToSQLString(em.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

                return em.ExecuteScalar<decimal>(sqlString);
            }
        }

        /// <summary>
        /// Mirrors GetTotalCredito but sums Debito, with the same 1 = 1 trick and the same
        /// requirement for non-null criteria.
        /// </summary>
        public static decimal GetTotalDebito(DetachedCriteria criteria)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                var movimentacao = new CreditoFornecedorMovimentacaoVW();

                criteria.ResolveTableAlias(movimentacao);

                var sql = DBQuery.Select()
                    .Field(
                            DBFunction.Function(Function.ISNULL,
                                                DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => movimentacao.Debito, movimentacao)),
                                                DBConst.Decimal(Decimal.Zero)
                                                )
                    )
                    .From(movimentacao)
                    .Where(DBConst.Int32(1), Compare.Equal, DBConst.Int32(1))
                    ;

                sql = DBInnerJoinResolver.Resolve(sql, em.Configuration, criteria, movimentacao);

                string sqlString = sql.ToSQLString(em.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

                return em.ExecuteScalar<decimal>(sqlString);
            }
        }

        /// <summary>
        /// Returns SUM(Credito - Debito) for movements dated up to and including data. For example,
        /// rows (credit 100, debit 0) and (credit 0, debit 30) give 70, and no rows give 0. Unlike
        /// the totals, both pessoa and criteria are optional here.
        /// </summary>
        public static decimal GetSaldo(DetachedCriteria criteria, PessoaVO pessoa = null, DateTime? data = null)
        {
            // A missing date means the balance as of the current moment.
            if (!data.HasValue)
            {
                data = DateTime.Now;
            }

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                var movimentacao = new CreditoFornecedorMovimentacaoVW();

                var sql = DBQuery.Select()
                    .Field(
                            DBFunction.Function(Function.ISNULL,
                                                DBAggregate.Aggregate(AggregateFunction.SUM, 
                                                DBCalc.Minus(DBField.Field(() => movimentacao.Credito, movimentacao),
                                                             DBField.Field(() => movimentacao.Debito, movimentacao))),
                                                DBConst.Decimal(Decimal.Zero)
                                                )
                    )
                    .From(movimentacao)
                    .WhereField(() => movimentacao.Data, movimentacao, Compare.LessOrEqual, DBConst.Date(data))
                    ;

                // Restricts to one person by comparing the person id column, qualified with the
                // view's table name, against the id converted to an integer.
                if (pessoa != null)
                {
                    sql = sql.AndWhere(DBField.Field(() => movimentacao.Pessoa.Id, movimentacao.TableAttribute.Name), Compare.Equal, DBConst.Int32(pessoa.Id.ToInteger()));
                }

                // No 1 = 1 condition is needed here because the date filter already opens the
                // WHERE clause that the criteria text extends.
                if (criteria != null)
                {
                    criteria.ResolveTableAlias(movimentacao);
                    sql = DBInnerJoinResolver.Resolve(sql, em.Configuration, criteria, movimentacao);
                }

                string sqlString = sql.ToSQLString(em.DatabaseSqlBuilder());

                if (criteria != null)
                {
                    sqlString = sqlString + string.Format(" AND {0}", criteria.ToSqlString());
                }

                return em.ExecuteScalar<decimal>(sqlString);
            }
        }

        /// <summary>
        /// Opens its own entity manager and transaction around the shared insert, committing on
        /// success. On any exception it rolls back, so a generated operation, inclusion record or
        /// movement is not left half-saved, and then it rethrows.
        /// </summary>
        public static CreditoFornecedorMovimentacaoVO InserirMovimentacaoEspecie(EmpresaVO empresa, UsuarioVO usuario, OperacaoVO operacao,
            PessoaVO pessoa, decimal valor, FinanceiroCentroCustoVO centroCusto, string observacao = null, string numeroDocumento = null, bool persisted = false,
            DateTime? data = null)
        {
            CreditoFornecedorMovimentacaoVO movimentacao;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    movimentacao = InserirMovimentacaoEspecie(em, empresa, usuario, operacao, pessoa, valor, centroCusto,
                        observacao, numeroDocumento, persisted, data);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return movimentacao;
        }

        /// <summary>
        /// Passes valor unchanged, so a positive amount is stored as Credito; a negative one would
        /// still be stored as a debit by the shared method.
        /// </summary>
        public static CreditoFornecedorMovimentacaoVO InserirCredito(IEntityManager em, EmpresaVO empresa,
            UsuarioVO usuario, OperacaoVO operacao, PessoaVO pessoa, decimal valor, FinanceiroCentroCustoVO centroCusto,
            string observacao = null, string numeroDocumento = null, bool persisted = false, DateTime? dataParam = null)
        {
            return
                InserirMovimentacaoEspecie(em, empresa, usuario, operacao, pessoa, valor, centroCusto, observacao,
                    numeroDocumento, persisted, dataParam);
        }

        public static CreditoFornecedorMovimentacaoVO InserirDebito(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario,
            OperacaoVO operacao, PessoaVO pessoa, decimal valor, FinanceiroCentroCustoVO centroCusto, string observacao = null,
            string numeroDocumento = null, bool persisted = false, DateTime? dataParam = null)
        {
            // Negates the amount so the shared method stores it as Debito: valor 50 becomes -50,
            // which is saved as Debito 50.
            return
                InserirMovimentacaoEspecie(em, empresa, usuario, operacao, pessoa, Decimal.MinusOne * valor, centroCusto,
                    observacao, numeroDocumento, persisted, dataParam);
        }

        /// <summary>
        /// Runs on the caller's entity manager and within the caller's transaction, saving the
        /// operation, the inclusion record and the movement through it.
        /// </summary>
        public static CreditoFornecedorMovimentacaoVO InserirMovimentacaoEspecie(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, OperacaoVO operacao,
            PessoaVO pessoa, decimal valor, FinanceiroCentroCustoVO centroCusto, string observacao = null, string numeroDocumento = null, bool persisted = false,
            DateTime? dataParam = null)
        {
            try
            {
                // With no operation given, one is generated for the company and user, described
                // and saved, so the later lookups have an id to use.
                if (operacao == null)
                {
                    operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                    operacao.Descricao = "Inclusão de Movimentação em Crédito Fornecedor";

                    em.Save(operacao);
                }
                // Data falls back to now, but Hora below always takes the current time of day,
                // even when a date is passed.
                var data = dataParam ?? DateTime.Now;

                var tesourariaOperacaoInclusao = new CreditoFornecedorOperacaoInclusaoVO();
                // Reuses the inclusion record already linked to this operation and company. A new
                // record is created only when none exists, so repeated calls for one operation
                // share one record.
                tesourariaOperacaoInclusao = em.GetEntityByCriteria(tesourariaOperacaoInclusao, () => tesourariaOperacaoInclusao.Operacao.Id == operacao.Id, () => tesourariaOperacaoInclusao.Operacao.Empresa.Id == operacao.Empresa.Id);

                if (tesourariaOperacaoInclusao == null)
                {
                    tesourariaOperacaoInclusao = new CreditoFornecedorOperacaoInclusaoVO();
                    tesourariaOperacaoInclusao.Operacao = operacao;
                    tesourariaOperacaoInclusao.Persisted = true;
                    em.Save(tesourariaOperacaoInclusao);
                }

                var movimentacao = new CreditoFornecedorMovimentacaoVO();
                movimentacao.Pessoa = pessoa;
                movimentacao.Operacao = operacao;
                movimentacao.Data = data;
                movimentacao.Hora = DateTime.Now.TimeOfDay;
                movimentacao.CentroCusto = centroCusto;
                movimentacao.NumeroDocumento = numeroDocumento;
                movimentacao.Observacao = observacao;
                movimentacao.Persisted = persisted;

                // Zero is stored as a Credito of 0. A negative value such as -20 becomes Debito
                // 20, and the other column is left unset.
                if (valor >= Decimal.Zero)
                {
                    movimentacao.Credito = valor;
                }
                else
                {
                    movimentacao.Debito = valor * Decimal.MinusOne;
                }

                // Assigns the financial registration before the movement is saved.
                FinanceiroBusiness.AtribuirRegistroFinanceiro(em, empresa, movimentacao);

                em.Save(movimentacao);

                return movimentacao;
            }
            catch
            {
                throw;
            }
        }
    }
}
