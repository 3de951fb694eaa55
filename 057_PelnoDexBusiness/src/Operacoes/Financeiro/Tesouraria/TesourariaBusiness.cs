/*
 * Computes treasury cash totals and balances, and records cash movements. GetTotalCredito,
 * GetTotalDebito and GetSaldo each build a SQL SUM over the movement view. Each adds inner joins
 * for whatever the caller's DetachedCriteria references, then appends the criteria's SQL text as a
 * final AND condition, so criteria must not be null. InserirMovimentacaoEspecie can open its own
 * entity manager and transaction, or run inside one the caller supplies. Either way it makes sure
 * an operation and its inclusion record exist before saving the movement. A zero or positive value
 * is stored as Credito, and a negative one as Debito holding its absolute value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using Veltatec.Base.Utils;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Sistema.Relatorio;

namespace PelnoDex.Business.Operacoes.Financeiro.Tesouraria
{
    public static class TesourariaBusiness
    {
        /// <summary>
        /// Casts to TesourariaMovimentacaoEspecieVO, so any other type throws InvalidCastException;
        /// a null passes the cast but fails in the next overload when Debito is read.
        /// </summary>
        public static Boolean IsDebitoByEntity(Object value)
        {
            return IsDebitoByEntity((TesourariaMovimentacaoEspecieVO)value);
        }

        public static Boolean IsDebitoByEntity(TesourariaMovimentacaoEspecieVO movimentacao)
        {
            return IsDebito(movimentacao.Debito);
        }

        /// <summary>
        /// Unboxes straight to Decimal, so a boxed int or double throws InvalidCastException and
        /// null throws NullReferenceException.
        /// </summary>
        public static Boolean IsDebito(Object value)
        {
            return IsDebito((Decimal)value);
        }

        public static Boolean IsDebito(Decimal value)
        {
            // Zero is not a debit, so a credit-only row with Debito 0 returns false.
            return value > Decimal.Zero;
        }

        /// <summary>
        /// Sums Credito over the rows matching criteria; COALESCE turns the NULL sum of an empty
        /// match into 0.
        /// </summary>
        public static Decimal GetTotalCredito(DetachedCriteria criteria)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                TesourariaMovimentacaoEspecieVW movimentacao = new TesourariaMovimentacaoEspecieVW();

                // Points the criteria's field references at the view's table alias so they match
                // the FROM clause.
                criteria.ResolveTableAlias(movimentacao);

                DBSelectQuery query = DBQuery.Select()
                    .Field(DBFunction.Coalease(DBAggregate.Sum(DBField.Field(() => movimentacao.Credito, movimentacao)), DBConst.Decimal(0)))
                    .From(movimentacao)
                    .Where(DBConst.Int32(1), Compare.Equal, DBConst.Int32(1));

                // Adds the inner joins needed by any related-entity fields the criteria refers to.
                query = Veltatec.Data.SqlBuilder.Query.DBInnerJoinResolver.Resolve(query, em.Configuration, criteria, movimentacao);

                // The criteria is appended as raw SQL text after the builder renders the query,
                // rather than going through the builder itself.
                String sql = query.ToSQLString(em.DatabaseSqlBuilder()) + String.Format(" AND {0}", criteria.ToSqlString());

                return DataUtils.ExecuteScalar<Decimal>(em, sql);
            }
        }

        /// <summary>
        /// Same steps as GetTotalCredito, summing Debito instead.
        /// </summary>
        public static Decimal GetTotalDebito(DetachedCriteria criteria)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                TesourariaMovimentacaoEspecieVW movimentacao = new TesourariaMovimentacaoEspecieVW();

                criteria.ResolveTableAlias(movimentacao);

                DBSelectQuery query = DBQuery.Select()
                   .Field(DBFunction.Coalease(DBAggregate.Sum(DBField.Field(() => movimentacao.Debito, movimentacao)), DBConst.Decimal(0)))
                   .From(movimentacao)
                   .Where(DBConst.Int32(1), Compare.Equal, DBConst.Int32(1));

                query = Veltatec.Data.SqlBuilder.Query.DBInnerJoinResolver.Resolve(query, em.Configuration, criteria, movimentacao);


                String sql = query.ToSQLString(em.DatabaseSqlBuilder()) + String.Format(" AND {0}", criteria.ToSqlString());

                return DataUtils.ExecuteScalar<Decimal>(em, sql);
            }
        }

        /// <summary>
        /// Opens its own entity manager, which is disposed once the balance has been read.
        /// </summary>
        public static Decimal GetSaldo(DetachedCriteria criteria, EmpresaVO empresa, FinanceiroTesourariaVO tesouraria = null, DateTime? data = null)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetSaldo(em, criteria, empresa, tesouraria, data);
            }
        }

        /// <summary>
        /// Balance is SUM(Credito - Debito) over rows dated up to data; e.g. credits of 500 and a
        /// debit of 120 give 380, and no rows give 0.
        /// </summary>
        public static Decimal GetSaldo(IEntityManager em, DetachedCriteria criteria, EmpresaVO empresa, FinanceiroTesourariaVO tesouraria = null, DateTime? data = null)
        {
            if (!data.HasValue)
            {
                // With no date, the cut-off is the current moment, so everything dated today is
                // included.
                data = DateTime.Now;
            }

            TesourariaMovimentacaoEspecieVW movimentacao = new TesourariaMovimentacaoEspecieVW();

            criteria.ResolveTableAlias(movimentacao);

            DBSelectQuery query = DBQuery.Select()
                .Field(DBFunction.Coalease(DBAggregate.Sum(DBCalc.Minus(DBField.Field(() => movimentacao.Credito, movimentacao), DBField.Field(() => movimentacao.Debito, movimentacao))), DBConst.Decimal(0)))
                .From(movimentacao)
                .WhereField(() => movimentacao.Data, movimentacao, Compare.LessOrEqual, DBConst.Date(data));

            // A null empresa or tesouraria adds no filter, so the sum then spans all companies or
            // all treasuries.
            if (empresa != null)
            {
                query = query.AndWhere(DBField.Field(() => movimentacao.Empresa.Id, movimentacao.TableAttribute.Name), Compare.Equal, DBConst.Int32(empresa.Id.ToInteger()));
            }

            if (tesouraria != null)
            {
                query = query.AndWhere(DBField.Field(() => movimentacao.Tesouraria.Id, movimentacao.TableAttribute.Name), Compare.Equal, DBConst.Int32(tesouraria.Id.ToInteger()));
            }

            query = Veltatec.Data.SqlBuilder.Query.DBInnerJoinResolver.Resolve(query, em.Configuration, criteria, movimentacao);

            // The criteria is still required here, even when empresa and tesouraria already narrow
            // the rows.
            String sql = query.ToSQLString(em.DatabaseSqlBuilder()) + String.Format(" AND {0}", criteria.ToSqlString());

            return DataUtils.ExecuteScalar<Decimal>(em, sql);
        }

        /// <summary>
        /// Runs the em overload in one transaction; any exception rolls back and rethrows, so the
        /// operation, inclusion record and movement are saved together or not at all.
        /// </summary>
        public static TesourariaMovimentacaoEspecieVO InserirMovimentacaoEspecie(EmpresaVO empresa, UsuarioVO usuario, OperacaoVO operacao, PessoaVO pessoa, FinanceiroTesourariaVO tesouraria, Decimal valor, FinanceiroCentroCustoVO centroCusto, String observacao = null, String numeroDocumento = null, Boolean persisted = false, DateTime? data = null)
        {
            TesourariaMovimentacaoEspecieVO result;
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    result = InserirMovimentacaoEspecie(em, empresa, usuario, operacao, pessoa, tesouraria, valor, centroCusto, observacao, numeroDocumento, persisted, data);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
            return result;
        }

        /// <summary>
        /// Saves through the caller's em without beginning or committing a transaction, so the
        /// caller owns transaction handling.
        /// </summary>
        public static TesourariaMovimentacaoEspecieVO InserirMovimentacaoEspecie(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, OperacaoVO operacao, PessoaVO pessoa, FinanceiroTesourariaVO tesouraria, Decimal valor, FinanceiroCentroCustoVO centroCusto, String observacao = null, String numeroDocumento = null, Boolean persisted = false, DateTime? dataParam = null)
        {
            try
            {
                if (operacao == null)
                {
                    // The generated operation is saved at once because the inclusion lookup below
                    // filters on its Id.
                    operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                    operacao.Descricao = "Inclusão de Movimentação em Tesouraria";
                    em.Save(operacao);
                }
                // A null dataParam falls back to the current moment.
                DateTime data = dataParam != null ? dataParam.GetValueOrDefault() : DateTime.Now;

                TesourariaOperacaoInclusaoVO tesourariaOperacaoInclusao = new TesourariaOperacaoInclusaoVO();
                DetachedCriteria criteria = DetachedCriteria.New(() => tesourariaOperacaoInclusao.Operacao.Id == operacao.Id,
                                                                 () => tesourariaOperacaoInclusao.Operacao.Empresa.Id == operacao.Empresa.Id);
                // A null result means no inclusion record exists yet for this operation and
                // company. One is created only then, so repeated calls with the same operation
                // reuse a single record.
                tesourariaOperacaoInclusao = EntityUtils.GetEntityByCriteria(em, tesourariaOperacaoInclusao, criteria);
                if (tesourariaOperacaoInclusao == null)
                {
                    tesourariaOperacaoInclusao = new TesourariaOperacaoInclusaoVO();
                    tesourariaOperacaoInclusao.Operacao = operacao;
                    tesourariaOperacaoInclusao.Persisted = true;
                    em.Save(tesourariaOperacaoInclusao);
                }

                TesourariaMovimentacaoEspecieVO movimentacao = new TesourariaMovimentacaoEspecieVO();
                movimentacao.Tesouraria = tesouraria;
                movimentacao.Pessoa = pessoa;
                movimentacao.Operacao = operacao;
                // Date and time are stored separately: Data keeps only the day and Hora keeps the
                // time of day.
                movimentacao.Data = data.Date;
                movimentacao.Hora = data.TimeOfDay;
                movimentacao.CentroCusto = centroCusto;
                movimentacao.NumeroDocumento = numeroDocumento;
                movimentacao.Observacao = observacao;
                movimentacao.Persisted = persisted;

                EntityUtils.FormatValues(movimentacao, x => x.Observacao);
                // Only one column is set per movement; e.g. valor -75 sets Debito to 75, and valor
                // 0 sets Credito to 0.
                if (valor >= Decimal.Zero)
                {
                    movimentacao.Credito = valor;
                }
                else
                {
                    movimentacao.Debito = valor * -1;
                }

                // Called before saving, so whatever it assigns to the movement for this company is
                // persisted with it.
                FinanceiroBusiness.AtribuirRegistroFinanceiro(em, empresa, movimentacao);
                em.Save(movimentacao);

                return movimentacao;
            }
            catch
            {
                throw;
            }
        }

        public static RelatorioVO GetMovimentacaoReciboReport()
        {
            // Reads the report from the Repository.RelatoriosById lookup, without opening an
            // entity manager.
            RelatorioVO report = Repository.RelatoriosById[196d];

            return report;
        }
    }
}
