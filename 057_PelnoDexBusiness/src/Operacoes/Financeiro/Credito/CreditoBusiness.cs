/*
 * Keeps a ledger of credit movements per person, where each row stores a Credito or a Debito
 * amount and may be linked to a ValeCreditoVO. Balances are computed as the sum of Credito minus
 * Debito, split between rows with no vale (the person's balance) and rows with a vale (the vale's
 * balance). Read methods build SQL with the DBQuery builder, may join a caller's DetachedCriteria
 * and append its SQL text, then run the query as a scalar. Most writers come in pairs: a wrapper
 * opens its own entity manager and transaction, and an overload taking an IEntityManager does the
 * work inside the caller's transaction. Vale cancellation and cash payout combine a new operation,
 * a register movement and a credit movement, so that the vale's balance drops by the amount moved.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using Veltatec.Base.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Utils;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Vale;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Domain.Entities.Operacao.Generic;

namespace PelnoDex.Business.Operacoes.Financeiro.Credito
{
    public static class CreditoBusiness
    {
        /// <summary>
        /// Accepts an untyped value, for callers that only hold an object, and casts it to
        /// CreditoMovimentacaoVO. Any other runtime type throws InvalidCastException.
        /// </summary>
        public static bool IsDebitoByEntity(Object value)
        {
            CreditoMovimentacaoVO movimentacao = (CreditoMovimentacaoVO)value;
            return CreditoBusiness.IsDebitoByEntity(movimentacao);
        }

        /// <summary>
        /// A movement counts as a debit when its Debito amount is positive. A row that only carries
        /// Credito therefore reports false.
        /// </summary>
        public static bool IsDebitoByEntity(CreditoMovimentacaoVO movimentacao)
        {
            return CreditoBusiness.IsDebito(movimentacao.Debito);
        }

        /// <summary>
        /// Unboxes the value as decimal. A boxed int or double throws InvalidCastException instead
        /// of being converted, so callers must pass a decimal.
        /// </summary>
        public static bool IsDebito(Object value)
        {
            return CreditoBusiness.IsDebito((decimal)value);
        }

        /// <summary>
        /// Strictly greater than zero: 0 and negative amounts both return false, so a movement
        /// inserted with value 0 (Debito = 0) is not treated as a debit.
        /// </summary>
        public static bool IsDebito(decimal value)
        {
            if (value > 0m)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sums Credito over movements that have no vale and that also match the caller's criteria.
        /// The criteria is required here, because it is used without a null check, unlike GetSaldo
        /// where it is optional. When nothing matches, IfNull turns the NULL sum into 0.
        /// </summary>
        public static decimal GetTotalCredito(DetachedCriteria criteria)
        {
            using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                CreditoMovimentacaoVW movimentacao = new CreditoMovimentacaoVW();
                // Aliases the criteria to this view instance so that its generated SQL refers to
                // the same table alias as the query built below.
                criteria.ResolveTableAlias(movimentacao);

                DBSelectQuery query = DBQuery.Select()
                    .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IfNull, 
                        DBAggregate.Sum(() => movimentacao.Credito), DBConst.Decimal(0m)));
                // The constant 1 = 1 condition guarantees a WHERE clause exists. The criteria text
                // appended below with " AND ..." can then always be concatenated, which also
                // requires the built query to end with its WHERE clause.
                query = query.From(movimentacao)
                    .Where(DBConst.Int32(1), Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(1))
                    .AndWhere(() => movimentacao.ValeCredito, Veltatec.Data.SqlBuilder.Compare.Is, DBConst.Null());
                // Adds the inner joins the criteria needs, for example when it filters on fields
                // of related entities, before the SQL text is produced.
                query = query.ResolveInnerJoin(manager.Configuration, criteria, movimentacao);
                // The criteria is appended as raw SQL after the generated text rather than passed
                // to the builder, so it extends the WHERE clause directly.
                String sql = query.ToSQLString(manager.DatabaseSqlBuilder(), false) +
                        String.Format(" AND {0}", criteria.ToSqlString());
                return DataUtils.ExecuteScalar<decimal>(manager, sql);
            }
        }

        /// <summary>
        /// Same query shape as GetTotalCredito, but it sums Debito over movements that are not
        /// linked to a vale.
        /// </summary>
        public static decimal GetTotalDebito(DetachedCriteria criteria)
        {
            using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                CreditoMovimentacaoVW movimentacao = new CreditoMovimentacaoVW();
                criteria.ResolveTableAlias(movimentacao);

                DBSelectQuery query = DBQuery.Select()
                    .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IfNull,
                        DBAggregate.Sum(() => movimentacao.Debito), DBConst.Decimal(0m)));
                query = query.From(movimentacao)
                    .Where(DBConst.Int32(1), Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(1))
                    .AndWhere(() => movimentacao.ValeCredito, Veltatec.Data.SqlBuilder.Compare.Is, DBConst.Null());
                query = query.ResolveInnerJoin(manager.Configuration, criteria, movimentacao);
                String sql = query.ToSQLString(manager.DatabaseSqlBuilder(), false) +
                        String.Format(" AND {0}", criteria.ToSqlString());
                return DataUtils.ExecuteScalar<decimal>(manager, sql);
            }
        }

        /// <summary>
        /// Same as GetTotalCredito, but restricted to movements that are linked to a vale
        /// (ValeCredito compared with Not null). It gives the total credited across the vales
        /// matched by the criteria.
        /// </summary>
        public static decimal GetTotalValeCredito(DetachedCriteria criteria)
        {
            using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                CreditoMovimentacaoVW movimentacao = new CreditoMovimentacaoVW();
                criteria.ResolveTableAlias(movimentacao);

                DBSelectQuery query = DBQuery.Select()
                    .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IfNull,
                        DBAggregate.Sum(() => movimentacao.Credito), DBConst.Decimal(0m)));
                query = query.From(movimentacao)
                    .Where(DBConst.Int32(1), Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(1))
                    .AndWhere(() => movimentacao.ValeCredito, Veltatec.Data.SqlBuilder.Compare.Not, DBConst.Null());
                query = query.ResolveInnerJoin(manager.Configuration, criteria, movimentacao);
                String sql = query.ToSQLString(manager.DatabaseSqlBuilder(), false) +
                        String.Format(" AND {0}", criteria.ToSqlString());
                return DataUtils.ExecuteScalar<decimal>(manager, sql);
            }
        }

        /// <summary>
        /// Sums Debito over movements that are linked to a vale and match the criteria. Together
        /// with GetTotalValeCredito it splits the vale activity into money in and money out.
        /// </summary>
        public static decimal GetTotalValeDebito(DetachedCriteria criteria)
        {
            using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                CreditoMovimentacaoVW movimentacao = new CreditoMovimentacaoVW();
                criteria.ResolveTableAlias(movimentacao);

                DBSelectQuery query = DBQuery.Select()
                    .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IfNull,
                        DBAggregate.Sum(() => movimentacao.Debito), DBConst.Decimal(0m)));
                query = query.From(movimentacao)
                    .Where(DBConst.Int32(1), Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(1))
                    .AndWhere(() => movimentacao.ValeCredito, Veltatec.Data.SqlBuilder.Compare.Not, DBConst.Null());
                query = query.ResolveInnerJoin(manager.Configuration, criteria, movimentacao);
                String sql = query.ToSQLString(manager.DatabaseSqlBuilder(), false) +
                        String.Format(" AND {0}", criteria.ToSqlString());
                return DataUtils.ExecuteScalar<decimal>(manager, sql);
            }
        }

        /// <summary>
        /// Gives the client's balance available for this atendimento. It takes the client's
        /// non-vale ledger balance up to now and subtracts the credit already entered on the
        /// atendimento's billing. Example: a ledger balance of 100 with 30 already entered gives
        /// 70.
        /// </summary>
        public static decimal GetSaldo(AtendimentoVO atendimento)
        {
            decimal totalPago = AtendimentoFaturamentoBusiness.GetTotalLancadoCredito(atendimento);
            // Passes a null criteria, so only the person filter and the date filter apply.
            decimal saldo = GetSaldo(null, atendimento.Cliente.Pessoa);
            saldo = saldo - totalPago;
            return saldo;
        }

        /// <summary>
        /// Wrapper that owns a short-lived entity manager. Use the overload taking an
        /// IEntityManager to read inside an open transaction.
        /// </summary>
        public static decimal GetSaldo(DetachedCriteria criteria, PessoaVO pessoa = null, DateTime? data = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetSaldo(em, criteria, pessoa, data);
            }
        }

        /// <summary>
        /// Returns the sum of Credito minus Debito over non-vale movements dated on or before the
        /// given date, optionally for one person and further narrowed by a criteria. Both the
        /// person and the criteria are optional. With neither, the result is the balance of every
        /// person combined.
        /// </summary>
        public static decimal GetSaldo(IEntityManager entityManager, DetachedCriteria criteria, PessoaVO pessoa = null,
            DateTime? data = null)
        {
            if (!data.HasValue)
            {
                // A missing date means "up to now", so future-dated movements are still excluded.
                data = DateTime.Now;
            }

            CreditoMovimentacaoVW movimentacao = new CreditoMovimentacaoVW();

            DBSelectQuery query = DBQuery.Select()
                .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IfNull, 
                    DBAggregate.Sum(DBCalc.Minus(DBField.Field(() => movimentacao.Credito, movimentacao),
                        DBField.Field(() => movimentacao.Debito, movimentacao))), DBConst.Decimal(0m)));
            query = query.From(movimentacao)
                .WhereField(() => movimentacao.Data, movimentacao, Veltatec.Data.SqlBuilder.Compare.LessEqual, DBConst.Date(data))
                .AndWhere(() => movimentacao.ValeCredito, Veltatec.Data.SqlBuilder.Compare.Is, DBConst.Null());

            if (pessoa != null)
            {
                // The field is qualified with the table name so the comparison stays unambiguous
                // once the criteria adds joins.
                query = query.AndWhere(DBField.Field(() => movimentacao.Pessoa.Id, movimentacao.TableAttribute.Name),
                    Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(pessoa.Id.ToInteger()));
            }

            if (criteria != null)
            {
                criteria.ResolveTableAlias(movimentacao);
                query = query.ResolveInnerJoin(entityManager.Configuration, criteria, movimentacao);
            }

            String sql = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false);
            // The criteria text is appended only when a criteria exists. The date condition
            // already opens the WHERE clause, so no 1 = 1 placeholder is needed here.
            if (criteria != null)
            {
                sql = sql +
                        String.Format(" AND {0}", criteria.ToSqlString());
            }

            return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
        }

        /// <summary>
        /// Wrapper over the IEntityManager overload below, using its own entity manager.
        /// </summary>
        public static decimal GetSaldoVale(DetachedCriteria criteria, PessoaVO pessoa = null, DateTime? data = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetSaldoVale(em, criteria, pessoa, data);
            }
        }

        /// <summary>
        /// Mirror of GetSaldo, restricted to movements linked to some vale. It answers how much
        /// vale credit a person (or the criteria's subset) still holds as of the date.
        /// </summary>
        public static decimal GetSaldoVale(IEntityManager entityManager, DetachedCriteria criteria, PessoaVO pessoa = null,
            DateTime? data = null)
        {
            if (!data.HasValue)
            {
                data = DateTime.Now;
            }

            CreditoMovimentacaoVW movimentacao = new CreditoMovimentacaoVW();

            DBSelectQuery query = DBQuery.Select()
                .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IfNull,
                    DBAggregate.Sum(DBCalc.Minus(DBField.Field(() => movimentacao.Credito, movimentacao),
                        DBField.Field(() => movimentacao.Debito, movimentacao))), DBConst.Decimal(0m)));
            query = query.From(movimentacao)
                .WhereField(() => movimentacao.Data, movimentacao, 
                    Veltatec.Data.SqlBuilder.Compare.LessEqual, DBConst.Date(data))
                .AndWhere(() => movimentacao.ValeCredito, Veltatec.Data.SqlBuilder.Compare.Not, DBConst.Null());

            if (pessoa != null)
            {
                query = query.AndWhere(DBField.Field(() => movimentacao.Pessoa.Id, movimentacao.TableAttribute.Name),
                    Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(pessoa.Id.ToInteger()));
            }

            if (criteria != null)
            {
                criteria.ResolveTableAlias(movimentacao);
                query = query.ResolveInnerJoin(entityManager.Configuration, criteria, movimentacao);
            }

            String sql = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false);
            if (criteria != null)
            {
                sql = sql +
                        String.Format(" AND {0}", criteria.ToSqlString());
            }
            return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
        }

        #region [ Relatorio ]

        /// <summary>
        /// Each report is fetched from the repository's report dictionary by a fixed id. A missing
        /// id raises the dictionary's KeyNotFoundException.
        /// </summary>
        public static RelatorioVO GetRelatorioValeComprovante()
        {
            RelatorioVO relatorio = Repository.RelatoriosById[234];
            return relatorio;
        }

        public static RelatorioVO GetRelatorioValeComprovanteCancelamento()
        {
            RelatorioVO relatorio = Repository.RelatoriosById[255];
            return relatorio;
        }

        public static RelatorioVO GetRelatorioVale()
        {
            RelatorioVO relatorio = Repository.RelatoriosById[244];
            return relatorio;
        }
        #endregion [ Relatorio ]

        /// <summary>
        /// Runs the IEntityManager overload inside its own transaction. On any failure it rolls
        /// back, including an operation record the overload may have saved, and rethrows.
        /// </summary>
        public static CreditoMovimentacaoVO InserirMovimentacao(EmpresaVO empresa, UsuarioVO usuario,
            OperacaoVO operacao, PessoaVO pessoa, decimal valor, FinanceiroCentroCustoVO centroCusto,
            String observacao = null, String numeroDocumento = null, bool persisted = false, DateTime? data = null,
            ValeCreditoVO vale = null)
        {
            CreditoMovimentacaoVO creditoMovimentacao = null;
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    creditoMovimentacao = InserirMovimentacao(em, empresa, usuario, operacao, pessoa, valor,
                        centroCusto, observacao, numeroDocumento, persisted, data, vale);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
            return creditoMovimentacao;
        }

        /// <summary>
        /// Entry point for adding credit: it negates the amount because InserirMovimentacao treats
        /// negative values as credit. Example: valor 30 becomes -30, which is stored as Credito =
        /// 30. A negative argument flips the meaning and is stored as a debit.
        /// </summary>
        public static CreditoMovimentacaoVO InserirCredito(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario,
            OperacaoVO operacao, PessoaVO pessoa, decimal valor, FinanceiroCentroCustoVO centroCusto, 
            String observacao = null, String numeroDocumento = null, bool persisted = false, DateTime? dataParam = null,
            ValeCreditoVO vale = null)
        {
            return CreditoBusiness.InserirMovimentacao(em, empresa, usuario, operacao, pessoa, ((-1) * valor),
                centroCusto, observacao, numeroDocumento, persisted, dataParam, vale);
        }

        /// <summary>
        /// Passes the amount through unchanged, so a positive valor is stored as Debito. Example:
        /// valor 30 gives Debito = 30.
        /// </summary>
        public static CreditoMovimentacaoVO InserirDebito(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario,
            OperacaoVO operacao, PessoaVO pessoa, decimal valor, FinanceiroCentroCustoVO centroCusto, 
            String observacao = null, String numeroDocumento = null, bool persisted = false, DateTime? dataParam = null,
            ValeCreditoVO vale = null)
        {
            return CreditoBusiness.InserirMovimentacao(em, empresa, usuario, operacao, pessoa, valor,
                centroCusto, observacao, numeroDocumento, persisted, dataParam, vale);
        }

        /// <summary>
        /// Creates and saves one credit movement inside the caller's transaction. The sign of valor
        /// selects the column: valor &lt; 0 stores its absolute value in Credito, and valor &gt;= 0
        /// stores it in Debito. A value of 0 therefore yields Debito = 0. When no operation is
        /// given, a new one is generated and saved first so that the movement can reference it.
        /// </summary>
        public static CreditoMovimentacaoVO InserirMovimentacao(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario,
            OperacaoVO operacao, PessoaVO pessoa, decimal valor, FinanceiroCentroCustoVO centroCusto, 
            String observacao = null, String numeroDocumento = null, bool persisted = false, DateTime? dataParam = null,
            ValeCreditoVO vale = null)
        {
            if (operacao == null)
            {
                operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                operacao.Descricao = "Inclusão de Movimentação em Crédito";
                em.Save(operacao);
            }

            // Date and time-of-day come from the same instant, so Data and Hora stay consistent
            // with each other.
            DateTime data = dataParam ?? DateTime.Now;
            CreditoMovimentacaoVO movimentacao = new CreditoMovimentacaoVO();
            movimentacao.Pessoa = pessoa;
            movimentacao.Operacao = operacao;
            movimentacao.Data = data;
            movimentacao.Hora = data.TimeOfDay;
            movimentacao.CentroCusto = centroCusto;
            movimentacao.NumeroDocumento = numeroDocumento;
            movimentacao.Observacao = observacao;
            movimentacao.ValeCredito = vale;
            movimentacao.Persisted = persisted;

            if(valor < 0)
            {
                movimentacao.Credito = valor * -1;
            }
            else
            {
                movimentacao.Debito = valor;
            }

            // Called before Save so that whatever it assigns to the movement is persisted in the
            // same row.
            FinanceiroBusiness.AtribuirRegistroFinanceiro(em, empresa, movimentacao);
            em.Save(movimentacao);

            return movimentacao;
        }

        /// <summary>
        /// Creates and saves only the vale header, not any money movement. Since a vale's balance
        /// is computed from the credit movements linked to it, a new vale reads 0 until a movement
        /// with vale set is inserted.
        /// </summary>
        public static ValeCreditoVO GerarValeCredito(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario,
            OperacaoVO operacao, PessoaVO pessoaOrigem, PessoaVO pessoaDestino, decimal valor, String controleId,
            TipoOperacaoFinanceiraEnum? operacaoOrigemTipo = null, decimal valorOrigem = 0.0M, bool isPdv = false, 
            bool persisted = false, DateTime? dataParam = null, bool isManual = false)
        {
            DateTime data = dataParam ?? DateTime.Now;
            ValeCreditoVO vale = new ValeCreditoVO();
            vale.Empresa = empresa;
            vale.Usuario = usuario;
            vale.Data = data;
            vale.Hora = data.TimeOfDay;
            vale.OperacaoOrigem = operacao;
            vale.OperacaoOrigemTipo = operacaoOrigemTipo;
            // With no origin person given, the destination person is recorded as the origin too.
            vale.PessoaOrigem = pessoaOrigem ?? pessoaDestino;
            vale.PessoaDestino = pessoaDestino;
            vale.ValorVale = valor;
            vale.ValorOrigem = valorOrigem;
            vale.IdControle = controleId;
            vale.IsPDV = isPdv;
            vale.IsManual = isManual;
            vale.Persisted = persisted;
            em.Save(vale);

            return vale;
        }

        /// <summary>
        /// Loads the vale with the given IdControle within the given company. By default only Id
        /// and IdControle are read, and callers needing other fields pass their own list of
        /// expressions.
        /// </summary>
        public static ValeCreditoVW GetValeCredito(EmpresaVO empresa,
            String idControle, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            ValeCreditoVW entity = new ValeCreditoVW();
            if (expressions == null)
            {
                var expressionsList = ExpressionList.New(() => entity.Id, () => entity.IdControle);
                expressions = expressionsList;
            }

            entity = EntityUtils.GetEntityByCriteria<ValeCreditoVW>(entity,
                expressions,
                DetachedCriteria.New(() => entity.Empresa.Id == empresa.Id,
                () => entity.IdControle == idControle));

            return entity;
        }

        /// <summary>
        /// Uses the vale's own Empresa and IdControle. Both must be loaded on the view instance
        /// passed in.
        /// </summary>
        public static decimal GetValeCreditoSaldo(ValeCreditoVW valeCredito)
        {
            return GetValeCreditoSaldo(valeCredito.Empresa, valeCredito.IdControle);
        }

        /// <summary>
        /// Wrapper over the IEntityManager overload below, using its own entity manager.
        /// </summary>
        public static decimal GetValeCreditoSaldo(EmpresaVO empresa, String idControle)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetValeCreditoSaldo(em, empresa, idControle);
            }
        }

        /// <summary>
        /// The vale balance is the sum of Credito minus Debito over every movement whose vale has
        /// this IdControle and belongs to this company. Movements on the vale are never
        /// date-filtered here.
        /// </summary>
        public static decimal GetValeCreditoSaldo(IEntityManager em, EmpresaVO empresa, String idControle)
        {
            CreditoMovimentacaoVW movimentacao = new CreditoMovimentacaoVW();
            DBSelectQuery query = DBQuery.Select()
                .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IfNull,
                    DBAggregate.Sum(DBCalc.Minus(DBField.Field(() => movimentacao.Credito, movimentacao),
                        DBField.Field(() => movimentacao.Debito, movimentacao))), DBConst.Decimal(0m)))
                .From(movimentacao)
                .WhereField(() => movimentacao.ValeCredito.IdControle, movimentacao, Veltatec.Data.SqlBuilder.Compare.Equal, 
                DBConst.String(idControle))
                .AndWhere(DBField.Field(() => movimentacao.ValeCredito.Empresa.Id,
                    movimentacao.TableAttribute.Name), Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(empresa.Id.ToInteger()));
            String sql = query.ToSQLString(em.DatabaseSqlBuilder(), false);

            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        public static decimal GetValeCreditoUsadoAtendimento(AtendimentoVO atendimento,
            String idControle)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetValeCreditoUsadoAtendimento(em, atendimento, idControle);
            }
        }

        /// <summary>
        /// Totals ValorPago of this atendimento's billing rows that reference the vale by its
        /// IdControle, checking both the atendimento id and its company. This is the amount of the
        /// vale already committed in the current atendimento.
        /// </summary>
        public static decimal GetValeCreditoUsadoAtendimento(IEntityManager em, AtendimentoVO atendimento,
            String idControle)
        {
            AtendimentoFaturamentoVO atendimentoFaturamento = new AtendimentoFaturamentoVO();

            DBSelectQuery query = DBQuery.Select()
                .Field(
                    DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IfNull,
                        DBAggregate.Sum(() => atendimentoFaturamento.ValorPago), DBConst.Decimal(0m)))
                .From(atendimentoFaturamento)                
                .WhereField(() => atendimentoFaturamento.ValeControle, atendimentoFaturamento, 
                Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.String(idControle))
                .AndWhere(DBField.Field(() => atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.TableAttribute.Name),
                    Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(atendimento.Id.ToInteger()))
                .AndWhere(DBField.Field(() => atendimentoFaturamento.Atendimento.Empresa.Id, 
                atendimentoFaturamento.TableAttribute.Name),
                    Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(atendimento.Empresa.Id.ToInteger()));

            String sql = query.ToSQLString(em.DatabaseSqlBuilder(), false);

            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// Wrapper over the IEntityManager overload below, using its own entity manager.
        /// </summary>
        public static decimal GetValueCreditoSaltoDisponivel(AtendimentoVO atendimento,
            String idControle)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetValueCreditoSaltoDisponivel(em, atendimento, idControle);
            }
        }

        /// <summary>
        /// Available amount equals the vale balance minus what this atendimento has already
        /// allocated from the vale. Example: a balance of 80 with 25 used gives 55. Both reads
        /// share the same entity manager, so they see the caller's uncommitted changes alike.
        /// </summary>
        public static decimal GetValueCreditoSaltoDisponivel(IEntityManager em, AtendimentoVO atendimento,
            String idControle)
        {
            decimal usado = GetValeCreditoUsadoAtendimento(em, atendimento, idControle);
            decimal saldo =  GetValeCreditoSaldo(em, atendimento.Empresa, idControle);
            return saldo - usado;
        }

        /// <summary>
        /// Takes the cost center of the first movement of the vale, ordered by Data and limited to
        /// one row. Only the cost center Id is loaded. It returns null when the vale has no
        /// movements or the first one has no cost center. The match is by IdControle alone, without
        /// a company filter.
        /// </summary>
        public static FinanceiroCentroCustoVO GetValeCreditoCentroCusto(IEntityManager em, ValeCreditoVO valeCredito)
        {
            CreditoMovimentacaoVO movimentacao = new CreditoMovimentacaoVO();
            CreditoMovimentacaoVO creditoMovimentacao = em.GetAllList<CreditoMovimentacaoVO>(movimentacao,
                Veltatec.Data.Framework.SqlCommand.OrderBy.New(() => movimentacao.Data),
                ExpressionList.New(() => movimentacao.CentroCusto.Id),
                DetachedCriteria.New(() => movimentacao.ValeCredito.IdControle == valeCredito.IdControle), 1).FirstOrDefault();

            if(creditoMovimentacao != null && creditoMovimentacao.CentroCusto != null)
            {
                return creditoMovimentacao.CentroCusto;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Looks up the receipt document by its primary key, then the vale whose origin operation
        /// is that document's operation in the same company. When such a vale exists, it writes a
        /// Recebimento log entry for it. Any failure rolls the transaction back and is not
        /// propagated to the caller.
        /// </summary>
        public static void GravarValeRecebimentoLog(EmpresaVO empresa, UsuarioVO usuario, string recebimentoPrimaryKey)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    DocumentoRecebimentoVO documentoRecebimento = new DocumentoRecebimentoVO();
                    documentoRecebimento = EntityUtils.GetEntityByCriteria<DocumentoRecebimentoVO>(documentoRecebimento,
                       ExpressionList.New(() => documentoRecebimento.Operacao.Id,
                       () => documentoRecebimento.Operacao.Empresa.Id),
                       DetachedCriteria.NewFromKeys<DocumentoRecebimentoVO>(documentoRecebimento, recebimentoPrimaryKey));

                    ValeCreditoVO valeCredito = new ValeCreditoVO();
                    valeCredito = EntityUtils.GetEntityByCriteria<ValeCreditoVO>(valeCredito,
                        ExpressionList.New(() => valeCredito.Id,
                        () => valeCredito.IdControle),
                        DetachedCriteria.New(() => valeCredito.OperacaoOrigem.Id == documentoRecebimento.Operacao.Id,
                        () => valeCredito.OperacaoOrigem.Empresa.Id == documentoRecebimento.Operacao.Empresa.Id));

                    if (valeCredito != null)
                    {
                        GravarValeLog(em, empresa, usuario, valeCredito, TipoOperacaoFinanceiraEnum.Recebimento);
                    }
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                }
            }
        }

        /// <summary>
        /// Loads the sale by its primary key, then every billing row of its atendimento that is of
        /// type Vale with the requested IsTroco flag. It writes one log per row, for the vale
        /// referenced by that row's ValeControle, all in one transaction. When no row matches,
        /// nothing is logged and the empty transaction commits. Failures are rolled back and not
        /// propagated.
        /// </summary>
        public static void GravarValeVendaLog(EmpresaVO empresa, UsuarioVO usuario, String vendaPrimaryKey,
            bool isTroco = false)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    VendaVO venda = new VendaVO();
                    venda = EntityUtils.GetEntityByCriteria<VendaVO>(em, venda,
                       ExpressionList.New(() => venda.Atendimento.Id,
                       () => venda.Atendimento.Empresa.Id),
                       DetachedCriteria.NewFromKeys<VendaVO>(venda, vendaPrimaryKey));

                    AtendimentoFaturamentoVO atendimentoFaturamentoVO = new AtendimentoFaturamentoVO();
                    IList<IManagedEntity> atendimentosFaturamento = em.GetAll(atendimentoFaturamentoVO,
                        ExpressionList.New(() => atendimentoFaturamentoVO.ValeControle),
                        DetachedCriteria.New(() => atendimentoFaturamentoVO.Atendimento.Id == venda.Atendimento.Id,
                        () => atendimentoFaturamentoVO.Atendimento.Empresa.Id == venda.Atendimento.Empresa.Id,
                        () => atendimentoFaturamentoVO.Tipo == FaturamentoTipoEnum.Vale,
                        () => atendimentoFaturamentoVO.IsTroco == isTroco));
                    foreach (AtendimentoFaturamentoVO atendimentoFaturamento in atendimentosFaturamento)
                    {
                        ValeCreditoVO valeCredito = new ValeCreditoVO();
                        ValeCreditoVO valeCreditoVO = EntityUtils.GetEntityByCriteria<ValeCreditoVO>(em, valeCredito,
                        ExpressionList.New(() => valeCredito.Id,
                        () => valeCredito.IdControle),
                        DetachedCriteria.New(() => valeCredito.IdControle == atendimentoFaturamento.ValeControle));
                        // The IsTroco flag picks both which billing rows were selected and the log
                        // type, VendaTroco or Venda, so the two stay aligned.
                        TipoOperacaoFinanceiraEnum tipoOperacaoFinanceiraEnum = isTroco ?
                            TipoOperacaoFinanceiraEnum.VendaTroco : TipoOperacaoFinanceiraEnum.Venda;
                        GravarValeLog(em, empresa, usuario, valeCreditoVO, tipoOperacaoFinanceiraEnum);
                    }

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                }
            }
        }

        /// <summary>
        /// Same flow as GravarValeRecebimentoLog, but it locates the vale through the origin
        /// operation of the sale reversal identified by the key. It logs the entry with type
        /// Recebimento. Failures are rolled back and not propagated.
        /// </summary>
        public static void GravarValeVendaEstornoLog(EmpresaVO empresa, UsuarioVO usuario, String vendaEstornoPrimaryKey)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    VendaEstornoVO vendaEstorno = new VendaEstornoVO();
                    vendaEstorno = EntityUtils.GetEntityByCriteria<VendaEstornoVO>(vendaEstorno,
                       ExpressionList.New(() => vendaEstorno.Operacao.Id,
                       () => vendaEstorno.Operacao.Empresa.Id),
                       DetachedCriteria.NewFromKeys<VendaEstornoVO>(vendaEstorno, vendaEstornoPrimaryKey));

                    ValeCreditoVO valeCredito = new ValeCreditoVO();
                    valeCredito = EntityUtils.GetEntityByCriteria<ValeCreditoVO>(valeCredito,
                        ExpressionList.New(() => valeCredito.Id,
                        () => valeCredito.IdControle),
                        DetachedCriteria.New(() => valeCredito.OperacaoOrigem.Id == vendaEstorno.Operacao.Id,
                        () => valeCredito.OperacaoOrigem.Empresa.Id == vendaEstorno.Operacao.Empresa.Id));

                    if (valeCredito != null)
                    {
                        GravarValeLog(em, empresa, usuario, valeCredito,
                            TipoOperacaoFinanceiraEnum.Recebimento);
                    }
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                }
            }
        }

        /// <summary>
        /// Writes one log entry in its own transaction. Errors are rolled back and not propagated.
        /// </summary>
        public static void GravarValeLog(EmpresaVO empresa, UsuarioVO usuario, ValeCreditoVO valeCredito,
            TipoOperacaoFinanceiraEnum tipoOperacaoFinanceiraEnum)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    GravarValeLog(em, empresa, usuario, valeCredito, tipoOperacaoFinanceiraEnum);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                }
            }
        }

        /// <summary>
        /// Builds and saves a log row inside the caller's transaction. It copies IdControle from
        /// the vale, so the vale must not be null, and it stamps the current time.
        /// </summary>
        public static void GravarValeLog(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, ValeCreditoVO valeCredito,
            TipoOperacaoFinanceiraEnum tipoOperacaoFinanceiraEnum)
        {
            ValeCreditoLogVO valeCreditoLogVO = new ValeCreditoLogVO();
            valeCreditoLogVO.Empresa = empresa;
            valeCreditoLogVO.ValeCredito = valeCredito;
            valeCreditoLogVO.IdControle = valeCredito.IdControle;
            valeCreditoLogVO.OperacaoOrigemTipo = tipoOperacaoFinanceiraEnum;
            valeCreditoLogVO.Usuario = usuario;
            valeCreditoLogVO.DataHora = DateTime.Now;
            valeCreditoLogVO.Hora = DateTime.Now.TimeOfDay;
            em.Save(valeCreditoLogVO);
        }

        /// <summary>
        /// Transactional wrapper for the manual cancellation. Unlike the log writers, it rethrows
        /// after rolling back, so the caller sees the failure.
        /// </summary>
        public static void CancelarValeManual(EmpresaVO empresa, UsuarioVO usuario, ValeCreditoVO valeCredito)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    CancelarValeManual(em, empresa, usuario, valeCredito);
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
        /// Manually cancels a vale by moving its whole remaining balance out. First it requires
        /// that the user has a default register and that the register is open, otherwise it throws.
        /// Then it records a register document for the balance, inserts a credit movement that
        /// debits the vale by that balance, and marks the vale with the cancellation operation.
        /// </summary>
        public static void CancelarValeManual(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, ValeCreditoVO valeCredito)
        {
            FinanceiroCentroCustoVO centroCusto = CreditoBusiness.GetValeCreditoCentroCusto(em, valeCredito);

            // The balance is read through the overload that opens its own entity manager, not
            // through em.
            decimal saldo = CreditoBusiness.GetValeCreditoSaldo(empresa, valeCredito.IdControle);

            FinanceiroRegistradoraVO registradora =
                            RegistradoraBusiness.GetRegistradoraPadrao(em, empresa, usuario);

            if (registradora == null)
            {
                throw new Exception("Este usuário não possui registradora.");
            }

            RegistradoraAberturaVO registradoraAbertura =
                RegistradoraBusiness.GetRegistradoraAbertura(em, registradora);

            if (registradoraAbertura == null)
            {
                throw new Exception("Não há registradora aberta para realizar essa operação.");
            }

            OperacaoVO operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
            operacao.Descricao = "Cancelamento Manual de Vale";
            em.Save(operacao);

            String observacao = String.Format("Cancelamento Manual de Vale [{0}] no valor de R${1:0.00}",
                valeCredito.IdControle, saldo);
            // The new operation's id, formatted as an integer, doubles as the document number of
            // the register entry.
            String documento = operacao.Id.FormatInteger();
            RegistradoraMovimentacaoDocumentoVO registradoraMovimentacaoDocumento =
                RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(registradoraAbertura, null, operacao,
                usuario, saldo, FaturamentoTipoEnum.Vale, documento, observacao);
            registradoraMovimentacaoDocumento.CentroCusto = centroCusto;
            em.Save(registradoraMovimentacaoDocumento);

            // Passing saldo * -1 into InserirCredito negates it twice, so the balance is stored as
            // Debito. Example: a balance of 50 gives Debito = 50, and the vale balance then sums
            // to 50 - 50 = 0.
            CreditoMovimentacaoVO movimentacao = InserirCredito(em, empresa, usuario,
                operacao, valeCredito.PessoaDestino, saldo * -1,
                centroCusto, observacao, persisted: true, vale: valeCredito);
            movimentacao.RegistradoraMovimentacaoDocumento = registradoraMovimentacaoDocumento;
            // After the register document exists, the movement is linked to it and saved again,
            // with the save limited to that property.
            em.Save(movimentacao, () => movimentacao.RegistradoraMovimentacaoDocumento);

            valeCredito.OperacaoCancelamento = operacao;
            // Only OperacaoCancelamento is written back on the vale. The vale's other fields are
            // left as they are in the database.
            em.Save(valeCredito, () => valeCredito.OperacaoCancelamento);
        }

        /// <summary>
        /// Pays part or all of a vale out of the register as cash inside the caller's transaction,
        /// and begins no transaction itself. It creates one operation and records a negative cash
        /// movement in the open register. It then records a debit on the vale for the same amount,
        /// links the two rows, and logs the payout.
        /// </summary>
        public static RegistradoraMovimentacaoEspecieVO PagarValeEmDinheiroNaRegistradora(IEntityManager em,
            PagarValeDinheiroRegistradoraArgs args)
        {
            String observacaoPadrao =
                        String.Format("Pagamento de Vale[{0:0}] em Dinheiro (Débito) - R${1:0.00}",
                        args.ValeCredito.Id, args.Valor);
            OperacaoVO operacao = OperacaoBusiness.GerarOperacao(args.Empresa, args.Usuario, true);
            operacao.Descricao = observacaoPadrao;
            em.Save(operacao);

            // The caller's observation is appended to the standard text through the " - {0}"
            // format; the shown call passes the standard text plus that format.
            String observacao = StringUtils.ConcatNotEmpty(observacaoPadrao, args.Observacao, " - {0}");

            // The same amount is used with opposite signs. Example: Valor 20 gives -20 on the
            // register cash movement, while +20 reaches InserirMovimentacao and is stored as
            // Debito 20, lowering the vale balance by 20.
            Decimal valorRepasse = args.Valor * -1;
            Decimal valorMovimentarCaixa = args.Valor;

            // The company's default cost center for vale sales is read up front. It is used below
            // only when the arguments carry no cost center.
            FinanceiroCentroCustoVO centroCustoVenda =
                PreferenciaEmpresaAtendimentoBusiness.GetCentroCustoVendaVale(em, args.Empresa);

            RegistradoraMovimentacaoEspecieVO rregistradoraMovimentacaoEspecie =
                RegistradoraBusiness.InserirMovimentacaoEspecie(em, args.Empresa, args.Usuario, operacao,
                args.ValeCredito.PessoaDestino, args.RegistradoraAbertura, valorRepasse, 0.0M,
                args.CentroCusto ?? centroCustoVenda, observacao, operacao.Id.FormatInteger(), persisted: true);
            rregistradoraMovimentacaoEspecie.ValeCredito = args.ValeCredito;
            // The cash movement is created first and then tied to the vale through a save limited
            // to the ValeCredito property.
            em.Save(rregistradoraMovimentacaoEspecie, () => rregistradoraMovimentacaoEspecie.ValeCredito);

            CreditoMovimentacaoVO movimentacao = InserirMovimentacao(em, args.Empresa, args.Usuario,
                operacao, args.ValeCredito.PessoaDestino, valorMovimentarCaixa,
                args.CentroCusto ?? centroCustoVenda, observacao, operacao.Id.FormatInteger(), persisted: true,
                vale: args.ValeCredito);
            // The credit movement is linked back to the cash movement, so the two halves of the
            // payout reference each other.
            movimentacao.RegistradoraMovimentacaoEspecie = rregistradoraMovimentacaoEspecie;
            em.Save(movimentacao, () => movimentacao.RegistradoraMovimentacaoEspecie);

            GravarValeLog(em, args.Empresa, args.Usuario, args.ValeCredito, TipoOperacaoFinanceiraEnum.PagamentoValeEmDinheiro);            

            return rregistradoraMovimentacaoEspecie;
        }
    }
}
