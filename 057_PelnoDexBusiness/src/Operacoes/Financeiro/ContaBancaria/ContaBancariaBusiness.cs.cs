/*
 * Computes balances for bank-account movements and writes movements, reconciliations and imported
 * OFX transactions. The three totals build an aggregate SELECT over
 * ContaBancariaMovimentacaoEspecieVW and append the caller's DetachedCriteria as raw SQL. They
 * return a single decimal that falls back to 0 when no rows match. Each writing method comes in a
 * pair. The overload without an IEntityManager opens its own manager and transaction, calls the
 * overload that takes one, commits, and on any exception rolls back and rethrows. Callers that
 * already hold a transaction use the IEntityManager overloads directly so their work joins that
 * transaction.
 */
using System;
using System.Linq;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;

using Veltatec.Base.Utils;
using Veltatec.Data;
using PelnoDex.Business.Extensions;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.SqlBuilder;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Core;
using Veltatec.Data.Utils;

namespace PelnoDex.Business.Operacoes.Financeiro.ContaBancaria
{
    public static class ContaBancariaBusiness
    {
        public static bool IsDebitoByEntity(object value)
        {
            // The hard cast throws InvalidCastException for anything that is not a
            // ContaBancariaMovimentacaoEspecieVO.
            ContaBancariaMovimentacaoEspecieVO movimentacao = (ContaBancariaMovimentacaoEspecieVO)value;
            return ContaBancariaBusiness.IsDebitoByEntity(movimentacao);
        }

        public static bool IsDebitoByEntity(ContaBancariaMovimentacaoEspecieVO movimentacao)
        {
            return ContaBancariaBusiness.IsDebito(movimentacao.Debito);
        }

        public static bool IsDebito(object value)
        {
            // This is an unbox, so the object must be a boxed decimal. A boxed int or double
            // throws InvalidCastException, and null throws NullReferenceException.
            return ContaBancariaBusiness.IsDebito((decimal)value);
        }

        public static bool IsDebito(decimal value)
        {
            // Only a strictly positive amount counts as a debit. Zero or a negative value returns
            // false.
            bool returnValue = (value > 0);
            return returnValue;
        }

        public static bool IsInclusaoManual(ContaBancariaMovimentacaoEspecieVO movimentacao)
        {
            // A movement counts as manual only when it is linked to neither a payment operation
            // nor a receipt operation.
            bool returnValue = movimentacao.OperacaoPagamento == null && movimentacao.OperacaoRecebimento == null;
            return returnValue;
        }

        public static decimal GetTotalCredito(DetachedCriteria criteria)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                ContaBancariaMovimentacaoEspecieVW movimentacao = new ContaBancariaMovimentacaoEspecieVW();
                // This runs on the same view instance that is later passed to From and to the join
                // resolver, before criteria.ToSqlString renders the filter.
                criteria.ResolveTableAlias(movimentacao);

                // COALESCE turns the NULL that SUM yields over zero rows into 0. The constant 1 =
                // 1 condition gives the rendered SQL a WHERE clause, so the " AND criteria" text
                // appended below is always valid.
                DBSelectQuery sqlSelectQuery = DBQuery
                    .Select()
                    .Field(DBFunction.COALESCE(DBAggregate.SUM(DBField.Field(() => movimentacao.Credito, movimentacao)), DBConst.Decimal(0)))
                    .From(movimentacao)
                    .Where(DBConst.Int32(1), Compare.Equal, DBConst.Int32(1));

                // The criteria and view are handed to DBInnerJoinResolver, which may rewrite the
                // query before it is rendered to SQL.
                sqlSelectQuery = DBInnerJoinResolver.Resolve(sqlSelectQuery, em.Configuration, criteria, movimentacao);

                string sql = sqlSelectQuery.ToSQLString(em.DatabaseSqlBuilder(), false);

                // The criteria is appended as SQL text after the query is rendered, not added
                // through the builder. Its SQL must therefore fit after an AND.
                string sql2 = sql + string.Format(" AND {0}", criteria.ToSqlString());
                decimal returnValue = DataUtils.ExecuteScalar<decimal>(em, sql2);

                return returnValue;
            }
        }

        public static decimal GetTotalDebito(DetachedCriteria criteria)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                ContaBancariaMovimentacaoEspecieVW movimentacao = new ContaBancariaMovimentacaoEspecieVW();
                criteria.ResolveTableAlias(movimentacao);

                // Same shape as GetTotalCredito but sums Debito. A caller can take GetTotalCredito
                // minus this for the same criteria to get the net figure GetSaldo computes.
                DBSelectQuery sqlSelectQuery = DBQuery
                    .Select()
                    .Field(DBFunction.COALESCE(DBAggregate.SUM(DBField.Field(() => movimentacao.Debito, movimentacao)), DBConst.Decimal(0)))
                    .From(movimentacao)
                    .Where(DBConst.Int32(1), Compare.Equal, DBConst.Int32(1));

                sqlSelectQuery = DBInnerJoinResolver.Resolve(sqlSelectQuery, em.Configuration, criteria, movimentacao);

                string sql = sqlSelectQuery.ToSQLString(em.DatabaseSqlBuilder(), false);

                string sql2 = sql + string.Format(" AND {0}", criteria.ToSqlString());
                decimal returnValue = DataUtils.ExecuteScalar<decimal>(em, sql2);

                return returnValue;
            }
        }

        public static decimal GetSaldo(DetachedCriteria criteria, EmpresaVO empresa, FinanceiroContaBancariaVO tesouraria = null, DateTime? data = null, DateTime? dataExtrato = null, bool? conciliado = null)
        {
            // When the caller gives no date at all, the balance is taken as of now.
            if (!data.HasValue && !dataExtrato.HasValue)
            {
                data = DateTime.Now;
            }

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                ContaBancariaMovimentacaoEspecieVW movimentacao = new ContaBancariaMovimentacaoEspecieVW();
                criteria.ResolveTableAlias(movimentacao);

                // The balance is SUM(Credito - Debito), or 0 if nothing matches. For example, rows
                // with credit 100/debit 0 and credit 0/debit 30 give 70.
                DBSelectQuery sqlSelectQuery = DBQuery
                    .Select()
                    .Field(DBFunction.COALESCE(DBAggregate.SUM(DBCalc.Minus(DBField.Field(() => movimentacao.Credito, movimentacao), DBField.Field(() => movimentacao.Debito, movimentacao))), DBConst.Decimal(0)))
                    .From(movimentacao)
                    .Where(DBConst.Int32(1), Compare.Equal, DBConst.Int32(1));

                // data wins when both dates are set, and dataExtrato is then ignored. The
                // statement date filter applies only when data is null and dataExtrato is given.
                if (data.HasValue)
                {
                    sqlSelectQuery = sqlSelectQuery.WhereField(() => movimentacao.Data, movimentacao, Compare.LesserEqual, DBConst.Date(data));
                }
                else
                {
                    sqlSelectQuery = sqlSelectQuery.WhereField(() => movimentacao.DataExtrato, movimentacao, Compare.LesserEqual, DBConst.Date(dataExtrato));
                }

                if (empresa != null)
                {
                    // The company, account and reconciliation filters are each added only when
                    // their argument is non-null. A null argument leaves that dimension
                    // unfiltered.
                    sqlSelectQuery = sqlSelectQuery
                        .AndWhere(DBField.Field(() => movimentacao.Empresa.Id, movimentacao.TableAttribute.Name), Compare.Equal, DBConst.Int32(empresa.Id.ToInteger()));
                }

                if (tesouraria != null)
                {
                    sqlSelectQuery = sqlSelectQuery
                        .AndWhere(DBField.Field(() => movimentacao.ContaBancaria.Id, movimentacao.TableAttribute.Name), Compare.Equal, DBConst.Int32(tesouraria.Id.ToInteger()));
                }

                if (conciliado.HasValue)
                {
                    sqlSelectQuery = sqlSelectQuery
                        .AndWhere(DBField.Field(() => movimentacao.IsConciliado, movimentacao.TableAttribute.Name), Compare.Equal, DBConst.Int32(conciliado.ToInteger()));
                }

                sqlSelectQuery = DBInnerJoinResolver.Resolve(sqlSelectQuery, em.Configuration, criteria, movimentacao);

                string sql = sqlSelectQuery.ToSQLString(em.DatabaseSqlBuilder(), false);

                string sql2 = sql + string.Format(" AND {0}", criteria.ToSqlString());
                decimal returnValue = DataUtils.ExecuteScalar<decimal>(em, sql2);

                return returnValue;
            }
        }

        public static FinanceiroContaBancariaVO GetContaBancariaPixPadrao()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                return GetContaBancariaPixPadrao(em);
            }
        }
        public static FinanceiroContaBancariaVO GetContaBancariaPixPadrao(IEntityManager em)
        {
            FinanceiroContaBancariaVO contaBancaria = new FinanceiroContaBancariaVO();
            // Only Descricao, ChavePix and ChavePixQrCode are requested, from accounts with a Pix
            // key. The rows are ordered by Id and capped at one, so the result is the first such
            // account in Id order.
            QueryCommand qc = QueryCommand
            .Of(em, contaBancaria)
            .Select(
            ExpressionList.New(
                () => contaBancaria.Descricao,
                () => contaBancaria.ChavePix,
                () => contaBancaria.ChavePixQrCode
            )
            )
            .Where(DetachedCriteria.New(
                () => contaBancaria.ChavePix != null
            ))
            .OrderBy(
             OrderBy.New(() => contaBancaria.Id)
            )
            .Max(1)
            ;
            contaBancaria = qc.ToArray<FinanceiroContaBancariaVO>().FirstOrDefault();
            // Having no account with a Pix key is an error here, not a null result.
            if (contaBancaria == null)
            {
                throw new InvalidOperationException("Não há conta bancária com Chave Pix para esta operação.");
            }
            return contaBancaria;
        }

        public static ContaBancariaMovimentacaoEspecieVO InserirMovimentacaoEspecie(EmpresaVO empresa, UsuarioVO usuario, OperacaoVO operacao, PessoaVO pessoa, FinanceiroContaBancariaVO contaBancaria, decimal valor, FinanceiroCentroCustoVO centroCusto, string observacao = null, string numeroDocumento = null, bool persisted = false, DateTime? data = null)
        {
            ContaBancariaMovimentacaoEspecieVO movimentacao;
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    movimentacao = InserirMovimentacaoEspecie(em, empresa, usuario, operacao, pessoa, contaBancaria, valor, centroCusto, observacao, numeroDocumento, persisted, data);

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

        public static ContaBancariaMovimentacaoEspecieVO InserirMovimentacaoEspecie(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, OperacaoVO operacao, PessoaVO pessoa, FinanceiroContaBancariaVO contaBancaria, decimal valor, FinanceiroCentroCustoVO centroCusto, string observacao = null, string numeroDocumento = null, bool persisted = false, DateTime? dataParam = null)
        {
            // A null dataParam defaults the movement date to now. Hora is taken from the current
            // clock even when a date is supplied.
            DateTime data = dataParam ?? DateTime.Now;

            // Without an operation, a new one is generated for the company and user, described as
            // a manual inclusion, and saved first. The lookup and movement below need its Id.
            if (operacao == null)
            {
                operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                operacao.Descricao = "Inclusão de Movimentação em Conta Bancária";
                em.Save(operacao);
            }

            //verificar se ja possui ContaBancariaOperacaoInclusaoVO
            ContaBancariaOperacaoInclusaoVO contaBancariaOperacaoInclusao = new ContaBancariaOperacaoInclusaoVO();
            // The lookup matches on both operation Id and the operation's company Id. An operation
            // that already has an inclusion record reuses it, so this path never creates a second
            // one.
            contaBancariaOperacaoInclusao = EntityUtils.GetEntityByCriteria<ContaBancariaOperacaoInclusaoVO>(em, contaBancariaOperacaoInclusao, DetachedCriteria.New(
                () => contaBancariaOperacaoInclusao.Operacao.Id == operacao.Id,
                () => contaBancariaOperacaoInclusao.Operacao.Empresa.Id == operacao.Empresa.Id
                ));

            if (contaBancariaOperacaoInclusao == null)
            {
                contaBancariaOperacaoInclusao = new ContaBancariaOperacaoInclusaoVO();
                contaBancariaOperacaoInclusao.Operacao = operacao;
                contaBancariaOperacaoInclusao.Persisted = true;
                em.Save(contaBancariaOperacaoInclusao);
            }


            ContaBancariaMovimentacaoEspecieVO movimentacao = new ContaBancariaMovimentacaoEspecieVO();
            movimentacao.ContaBancaria = contaBancaria;
            movimentacao.Pessoa = pessoa;
            movimentacao.Operacao = operacao;
            movimentacao.Data = data;
            movimentacao.Hora = DateTime.Now.TimeOfDay;
            movimentacao.CentroCusto = centroCusto;
            movimentacao.NumeroDocumento = numeroDocumento;
            movimentacao.Observacao = observacao;
            movimentacao.Persisted = persisted;

            // The sign of valor picks the column, and the other column is not set. For example,
            // 250 stores Credito 250, -80 stores Debito 80, and 0 stores Credito 0.
            if (valor >= 0)
            {
                movimentacao.Credito = valor;
            }
            else
            {
                movimentacao.Debito = valor * -1;
            }

            // This runs before em.Save, so whatever it assigns to the movement is persisted in the
            // same save.
            FinanceiroBusiness.AtribuirRegistroFinanceiro(em, empresa, movimentacao);

            em.Save(movimentacao);
            return movimentacao;
        }

        public static RelatorioVO GetMovimentacaoReciboReport()
        {
            // The constant is the key used to fetch the receipt report from
            // Repository.RelatoriosById.
            int RECIBO_PAGAMENTO = 197;
            RelatorioVO relatorio = Repository.RelatoriosById[RECIBO_PAGAMENTO];
            return relatorio;
        }

        public static void EfetuarConciliacao(ContaBancariaMovimentacaoEspecieVO movimentacao, DateTime? dataExtrato, DateTime? dataConciliado = null, string ofxReferenceNumber = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    // The public parameter ofxReferenceNumber feeds numeroReferenciaOfx in the
                    // inner overload.
                    EfetuarConciliacao(em, movimentacao, dataExtrato, dataConciliado, ofxReferenceNumber);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        public static void EfetuarConciliacao(IEntityManager em, ContaBancariaMovimentacaoEspecieVO movimentacao, DateTime? dataExtrato, DateTime? dataConciliado = null, string numeroReferenciaOfx = null)
        {
            if (movimentacao == null)
            {
                throw new ArgumentNullException("movimentacao", "Movimentação não pode ser nula.");
            }

            // DataConciliado is stamped with the current time unless the caller supplies one. It
            // is set even when the movement ends up unreconciled.
            dataConciliado = dataConciliado ?? DateTime.Now;

            movimentacao.DataExtrato = dataExtrato;
            movimentacao.DataConciliado = dataConciliado;
            // Reconciled status follows dataExtrato alone. Passing null un-reconciles the
            // movement, clears its statement date and stores the given reference, which may be
            // null.
            movimentacao.IsConciliado = dataExtrato.HasValue;
            movimentacao.NumeroReferenciaOfx = numeroReferenciaOfx;

            // Only these four columns are written, so the movement's other fields are not saved by
            // this call.
            em.Save(movimentacao,
                () => movimentacao.DataConciliado,
                () => movimentacao.DataExtrato,
                () => movimentacao.IsConciliado,
                () => movimentacao.NumeroReferenciaOfx
                );
        }

        /// <summary>
        /// Inclui uma transação OFX na contabancaria
        /// </summary>
        public static void IncluirTransacaoOfx(EmpresaVO empresa, FinanceiroContaBancariaVO contaBancaria, string numeroReferencia, DateTime data, decimal valor, string historico, DateTime dataHoraInclusao)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    IncluirTransacaoOfx(em, empresa, contaBancaria, numeroReferencia, data, valor, historico, dataHoraInclusao);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Inclui uma transação OFX na contabancaria
        /// </summary>
        public static void IncluirTransacaoOfx(IEntityManager em, EmpresaVO empresa, FinanceiroContaBancariaVO contaBancaria, string numeroReferencia, DateTime data, decimal valor, string historico, DateTime dataHoraInclusao)
        {
            // An existing row with the same company, account, reference number, date and value
            // makes the import a no-op. Re-importing the same OFX file therefore adds no
            // duplicates.
            ContaBancariaTransacaoOfxVO transacaoOfx = new ContaBancariaTransacaoOfxVO();

            transacaoOfx = EntityUtils.GetEntityByCriteria<ContaBancariaTransacaoOfxVO>(em, transacaoOfx, DetachedCriteria.New(
                () => transacaoOfx.Empresa.Id == empresa.Id,
                () => transacaoOfx.ContaBancaria.Id == contaBancaria.Id,
                () => transacaoOfx.NumeroReferencia == numeroReferencia,
                () => transacaoOfx.Data == data,
                () => transacaoOfx.Valor == valor
            ));
            if (transacaoOfx != null)
            {
                // Historico and dataHoraInclusao are not part of the match. A repeated transaction
                // keeps its first stored history and inclusion time.
                return;
            }

            transacaoOfx = new ContaBancariaTransacaoOfxVO
            {
                Empresa = empresa,
                ContaBancaria = contaBancaria,
                NumeroReferencia = numeroReferencia,
                Data = data,
                Valor = valor,
                Historico = StringUtils.RemoveInvalidChars(historico),
                DataHoraInclusao = dataHoraInclusao
            };

            em.Save(transacaoOfx);
        }
    }
}
