/*
 * Computes credit figures for customers from the database: the limits granted, the amount of those
 * limits in use and what is left, plus customer block status and custom interest settings. Totals
 * are built as SQL with the query builder, run as one scalar against an entity manager opened for
 * the call, and then combined by subtraction in the "Restante" and "Disponivel" methods. The usage
 * queries all sum ValorCapitalTotal of open receivable installments of type Juros, Multa or ICMS,
 * joined to their contract on both contract id and company id. The monthly section adds two ways
 * to pick the window of installments counted: the calendar month, or a card invoice cycle found by
 * FaturaIntervaloFechamento.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Business.Cadastros.Cliente;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Entities.Operacao.Cliente;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.SqlBuilder;
using DBFunctionEnum = Veltatec.Data.SqlBuilder.Function;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Business.Preferencias.Empresa.Operacoes.CentralCredito;
using PelnoDex.Domain.Enums.Financeiro;
using Veltatec.Base.Utils;
using Veltatec.Data.SqlBuilder;

namespace PelnoDex.Business.Operacoes.Cliente
{
    public static class ClienteOperacaoBusiness
    {
        /// <summary>
        /// Unboxes the value into a nullable DateTime. A null or a boxed DateTime works, but any
        /// other runtime type throws InvalidCastException before the null check runs.
        /// </summary>
        public static bool IsEncerrado(object dataEncerramento)
        {
            return (IsEncerrado((Nullable<DateTime>)dataEncerramento));
        }
        /// <summary>
        /// A record counts as closed as soon as any closing date is set, whatever the date is,
        /// including one in the future.
        /// </summary>
        public static bool IsEncerrado(DateTime? dataEncerramento)
        {
            return (dataEncerramento != null);
        }

        /// <summary>
        /// Sums ValorLimite over every limit record that is still open, meaning DataEncerramento is
        /// null. The limit table is joined to the customer view and to the person table, so the
        /// caller's criteria can filter on columns from any of the three. The criteria SQL is added
        /// after " AND ", so it must produce a real condition. IsNull is applied to each row before
        /// summing, so a row with a null limit adds 0.
        /// </summary>
        public static Decimal GetTotalLimiteConcedido(DetachedCriteria criteria)
        {
            ClienteLimiteVO clienteLimite = new ClienteLimiteVO();
            ClienteVW cliente = new ClienteVW();
            PessoaVO pessoa = new PessoaVO();

            // Each join passes a null table for the joined key, which leaves that column
            // unqualified, and qualifies the other side with the already joined table name.
            DBSelectQuery select = DBQuery.Select().Sum(DBFunction.IsNull(() => clienteLimite.ValorLimite, DBConst.Double(0))).From(clienteLimite)
                .InnerJoin(cliente.TableAttribute.Name, DBField.Field(() => cliente.Id, null), Compare.Equal,
                            DBField.Field(() => clienteLimite.Cliente.Id, clienteLimite.TableAttribute.Name))
                .InnerJoin(pessoa.TableAttribute.Name, DBField.Field(() => pessoa.Id, null), Compare.Equal,
                            DBField.Field(() => cliente.Pessoa.Id, cliente.TableAttribute.Name))
                .WhereField(() => clienteLimite.DataEncerramento, Compare.Is, DBConst.Null());

            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                // The builder renders the fixed query first, and then the caller's condition is
                // added as raw text. The criteria has to render to SQL that the same database
                // accepts.
                string sql = select.ToSQLString(entityManager.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

                return (DataUtils.ExecuteScalar<Decimal>(entityManager, sql));
            }
        }

        /// <summary>
        /// Sums ValorCapitalTotal of installments that are in the open situation and whose type is
        /// Juros, Multa or ICMS. They are scoped by the caller's criteria, which may use the
        /// contract, customer view, person and situation tables joined here. Here IsNull wraps the
        /// whole SUM, so no matching row returns 0 and not NULL.
        /// </summary>
        public static Decimal GetTotalLimiteUsado(DetachedCriteria criteria)
        {
            ClienteLimiteVO clienteLimite = new ClienteLimiteVO();
            DocumentoContratoReceberVW documento = new DocumentoContratoReceberVW();
            DocumentoParcelaReceberVW documentoParcela = new DocumentoParcelaReceberVW();
            ClienteVW cliente = new ClienteVW();
            PessoaVO pessoa = new PessoaVO();

            DBSelectQuery select = DBQuery.Select()
                .Field(DBFunction.Function(DBFunctionEnum.IsNull,
                            DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => documentoParcela.ValorCapitalTotal)),
                            DBConst.Decimal(0)))
                .From(documentoParcela)
                .InnerJoin(documento.TableAttribute.Name)
                .On(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name), Compare.Equal,
                    DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name))
                .And(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name), Compare.Equal,
                                DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(cliente.TableAttribute.Name, DBField.Field(() => cliente.Id, null), Compare.Equal,
                                DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name))
                .InnerJoin(pessoa.TableAttribute.Name, DBField.Field(() => pessoa.Id, null), Compare.Equal,
                                DBField.Field(() => cliente.Pessoa.Id, cliente.TableAttribute.Name))
                .InnerJoin(new DocumentoSituacaoVO().TableAttribute.Name, DBField.Field(() => documentoParcela.Situacao.Id, null), Compare.Equal,
                                DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                .Where(DBComparison.All(
                                        DBComparison.Compare(DBField.Field(() => documentoParcela.Situacao.Id, null), Compare.Equal, DBConst.Int32(DocumentoSituacaoEnum.Aberto)),
                                        DBComparison.Any(
                                                            DBComparison.Compare(DBField.Field(() => documentoParcela.Tipo, null), Compare.Equal, DBConst.Int32(DocumentoTipoEnum.Juros)),
                                                            DBComparison.Compare(DBField.Field(() => documentoParcela.Tipo, null), Compare.Equal, DBConst.Int32(DocumentoTipoEnum.Multa)),
                                                            DBComparison.Compare(DBField.Field(() => documentoParcela.Tipo, null), Compare.Equal, DBConst.Int32(DocumentoTipoEnum.ICMS))
                                                        )
                                      )
                );

            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                // The criteria is added with AND after the generated WHERE, which already holds
                // the situation and type tests. It can only narrow the result, never widen it.
                string sql = select.ToSQLString(entityManager.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

                return (DataUtils.ExecuteScalar<Decimal>(entityManager, sql));
            }
        }

        /// <summary>
        /// Runs two separate queries, each with its own entity manager, and subtracts them. For
        /// example, 5000 granted minus 1200 used gives 3800. The result goes negative when usage is
        /// higher than the granted total.
        /// </summary>
        public static Decimal GetTotalLimiteRestante(DetachedCriteria criteria)
        {
            return (GetTotalLimiteConcedido(criteria) - GetTotalLimiteUsado(criteria));
        }


        /// <summary>
        /// Returns ValorLimite of the customer's open limit record, or 0 when no open record is
        /// found. With a 0 limit, GetLimiteDisponivel gives minus the amount in use.
        /// </summary>
        public static decimal GetLimiteTotal(ClienteVO cliente)
        {
            ClienteLimiteVO clienteBloqueioLiberacaoAnterior = new ClienteLimiteVO();

            // The lookup asks for the customer's record with no closing date. Closed records never
            // feed the limit.
            clienteBloqueioLiberacaoAnterior = EntityUtils.GetEntityByCriteria<ClienteLimiteVO>(clienteBloqueioLiberacaoAnterior,
                                                                    () => clienteBloqueioLiberacaoAnterior.Cliente.Id == cliente.Id,
                                                                    () => clienteBloqueioLiberacaoAnterior.DataEncerramento == null);
            if (clienteBloqueioLiberacaoAnterior != null)
            {
                return (clienteBloqueioLiberacaoAnterior.ValorLimite);
            }
            else
            {
                return (0);
            }
        }

        /// <summary>
        /// Same sum as GetTotalLimiteUsado, but for one customer given as an entity, and with no
        /// external criteria. It also counts only rows whose Persisted flag equals 1.
        /// </summary>
        public static decimal GetLimiteUsado(ClienteVO cliente)
        {
            DocumentoContratoReceberVO documento = new DocumentoContratoReceberVO();
            DocumentoParcelaReceberVO documentoParcela = new DocumentoParcelaReceberVO();

            DBSelectQuery select = DBQuery.Select()
                .Field(DBFunction.Function(DBFunctionEnum.IsNull,
                            DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => documentoParcela.ValorCapitalTotal)),
                            DBConst.Decimal(0)))
                .From(documentoParcela)
                .InnerJoin(documento.TableAttribute.Name)
                .On(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name), Compare.Equal,
                    DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name))
                .And(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name), Compare.Equal,
                                DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(cliente.TableAttribute.Name, DBField.Field(() => cliente.Id, null), Compare.Equal,
                                DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name))
                .InnerJoin(new DocumentoSituacaoVO().TableAttribute.Name, DBField.Field(() => documentoParcela.Situacao.Id, null), Compare.Equal,
                                DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                .Where(DBComparison.All(
                                        DBComparison.Compare(DBField.Field(() => documentoParcela.Situacao.Id, null), Compare.Equal, DBConst.Int32(DocumentoSituacaoEnum.Aberto)),
                                        DBComparison.Compare(DBField.Field(() => documento.Cliente.Id, cliente.TableAttribute.Name), Compare.Equal, DBConst.Double(ConvertibleUtils.ToDouble(cliente.Id))),
                                        DBComparison.Any(
                                                            DBComparison.Compare(DBField.Field(() => documentoParcela.Tipo), Compare.Equal, DBConst.Int32(DocumentoTipoEnum.Juros)),
                                                            DBComparison.Compare(DBField.Field(() => documentoParcela.Tipo), Compare.Equal, DBConst.Int32(DocumentoTipoEnum.Multa)),
                                                            DBComparison.Compare(DBField.Field(() => documentoParcela.Tipo), Compare.Equal, DBConst.Int32(DocumentoTipoEnum.ICMS))
                                                        )
                                       )
                )
                .AndWhere(() => documentoParcela.Persisted, Compare.Equal, DBConst.Int32(1));

            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                // The whole filter is built into the query here, so the SQL is run as generated.
                string sql = select.ToSQLString(entityManager.DatabaseSqlBuilder());

                return (DataUtils.ExecuteScalar<Decimal>(entityManager, sql));
            }
        }

        /// <summary>
        /// Available limit is the open granted limit minus the open Juros/Multa/ICMS capital in
        /// use. For example, 2000 minus 350 gives 1650.
        /// </summary>
        public static decimal GetLimiteDisponivel(ClienteVO cliente)
        {
            return (GetLimiteTotal(cliente) - GetLimiteUsado(cliente));
        }

        /// <summary>
        /// Opens a short-lived entity manager just for the lookup and disposes of it when done. Use
        /// the overload taking an IEntityManager to reuse an existing one.
        /// </summary>
        public static ClienteJurosPersonalizadoVO GetJurosPersonalizado(ClienteVO cliente)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                return (GetJurosPersonalizado(em, cliente));
            }
        }

        /// <summary>
        /// Returns null for a null customer, and also when no open custom interest record exists.
        /// Callers must handle both cases.
        /// </summary>
        public static ClienteJurosPersonalizadoVO GetJurosPersonalizado(IEntityManager em, ClienteVO cliente)
        {
            if (cliente == null) return (null);

            ClienteJurosPersonalizadoVO clienteJurosPersonalizadoAnterior = new ClienteJurosPersonalizadoVO();

            // Only Percentual and Bloqueado are listed as the expressions to load. Other members
            // of the returned object should not be relied on to be filled in.
            clienteJurosPersonalizadoAnterior = EntityUtils.GetEntityByCriteria<ClienteJurosPersonalizadoVO>(em, clienteJurosPersonalizadoAnterior,
                                                expressions: ExpressionList.New(() => clienteJurosPersonalizadoAnterior.Percentual,
                                                                    () => clienteJurosPersonalizadoAnterior.Bloqueado),
                                                criteria: DetachedCriteria.New(
                                                                    () => clienteJurosPersonalizadoAnterior.Cliente.Id == cliente.Id,
                                                                    () => clienteJurosPersonalizadoAnterior.DataEncerramento == null)
                                                );

            return (clienteJurosPersonalizadoAnterior);
        }

        /// <summary>
        /// Convenience overload that opens and disposes of its own entity manager around the view
        /// lookup.
        /// </summary>
        public static ClienteJurosPersonalizadoVW GetJurosPersonalizadoVW(ClienteVO cliente)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                return (GetJurosPersonalizadoVW(em, cliente));
            }
        }

        /// <summary>
        /// Unlike GetJurosPersonalizado, this reads the view and filters only by customer, with no
        /// DataEncerramento test. Which row comes back when several match depends on
        /// GetEntityByCriteria.
        /// </summary>
        public static ClienteJurosPersonalizadoVW GetJurosPersonalizadoVW(IEntityManager em, ClienteVO cliente)
        {
            if (cliente == null) return (null);

            ClienteJurosPersonalizadoVW clienteJurosPersonalizadoAnterior = new ClienteJurosPersonalizadoVW();

            clienteJurosPersonalizadoAnterior = EntityUtils.GetEntityByCriteria<ClienteJurosPersonalizadoVW>(em, clienteJurosPersonalizadoAnterior,
                                                expressions: ExpressionList.New(() => clienteJurosPersonalizadoAnterior.Percentual,
                                                                            () => clienteJurosPersonalizadoAnterior.Bloqueado),
                                                criteria: DetachedCriteria.New(
                                                                    () => clienteJurosPersonalizadoAnterior.Cliente.Id == cliente.Id)
                                                );

            return (clienteJurosPersonalizadoAnterior);
        }

        /// <summary>
        /// Opens its own entity manager and hands it to the overload that does the lookup.
        /// </summary>
        public static bool IsBloqueado(ClienteVO cliente)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                return (IsBloqueado(em, cliente));
            }
        }

        /// <summary>
        /// Looks up the customer's open block or release record and returns its Bloqueado flag. A
        /// customer with no open record is treated as blocked.
        /// </summary>
        public static bool IsBloqueado(IEntityManager em, ClienteVO cliente)
        {
            ClienteBloqueioLiberacaoVO clienteBloqueioLiberacaoAnterior = new ClienteBloqueioLiberacaoVO();

            // Loads the operation keys, customer id, flag and closing date only. The criteria
            // keeps just the record whose DataEncerramento is null.
            clienteBloqueioLiberacaoAnterior = EntityUtils.GetEntityByCriteria<ClienteBloqueioLiberacaoVO>(em, clienteBloqueioLiberacaoAnterior,
                                                expressions: ExpressionList.New(() => clienteBloqueioLiberacaoAnterior.Operacao.Id,
                                                                            () => clienteBloqueioLiberacaoAnterior.Operacao.Empresa.Id,
                                                                            () => clienteBloqueioLiberacaoAnterior.Cliente.Id,
                                                                            () => clienteBloqueioLiberacaoAnterior.Bloqueado,
                                                                            () => clienteBloqueioLiberacaoAnterior.DataEncerramento),
                                                criteria: DetachedCriteria.New(
                                                                    () => clienteBloqueioLiberacaoAnterior.Cliente.Id == cliente.Id,
                                                                    () => clienteBloqueioLiberacaoAnterior.DataEncerramento == null)
                                                );

            if (clienteBloqueioLiberacaoAnterior != null)
            {
                return (clienteBloqueioLiberacaoAnterior.Bloqueado);
            }
            else
            {
                // The default when no record exists is blocked, not released. A new customer must
                // get a release record before IsBloqueado returns false.
                return (true);
            }
        }

        /// <summary>
        /// True only when the debt balance from ClienteBusiness is strictly positive. A zero or
        /// negative balance counts as no arrears.
        /// </summary>
        public static bool HasAtraso(ClienteVO cliente)
        {
            decimal saldoDevedor = ClienteBusiness.GetSaldoDevedor(cliente);

            return (saldoDevedor > 0);
        }

        #region Limite Mensal

        /// <summary>
        /// Finds the invoice closing date of the cycle that contains today. It starts from the
        /// month offset by modificador from the current month and moves one month forward or back
        /// per recursive call until today falls inside the window.
        /// </summary>
        public static DateTime FaturaIntervaloFechamento(int diaVencimento, int diasAntesFechamento, int modificador = 0)
        {
            // Taking the first of the month before AddMonths keeps the month shift from being
            // clamped by a short month.
            var mes = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(modificador);
            // The due day is capped at the month's length. For example, day 31 in February of a
            // leap year becomes the 29th.
            var test6 = new DateTime(mes.Year, mes.Month, Math.Min(diaVencimento, DateTime.DaysInMonth(mes.Year, mes.Month)));

            // Closing happens diasAntesFechamento days before the due date. The window opens the
            // same number of days before the previous month's due date, and both ends are
            // inclusive.
            var diaFechamento = test6.AddDays(-diasAntesFechamento);
            var startDate = test6.AddMonths(-1).AddDays(-diasAntesFechamento);

            // Check if the current date falls within the interval
            if (DateTime.Now.Date >= startDate && DateTime.Now.Date <= diaFechamento)
            {
                return (diaFechamento);
            }
            else if (DateTime.Now.Date > diaFechamento)
            {
                // If the current date is after the fechamento date, move to the next month
                return (FaturaIntervaloFechamento(diaVencimento, diasAntesFechamento, ++modificador));
            }
            else
            {
                // If the current date is before the fechamento date, move to the previous month
                return (FaturaIntervaloFechamento(diaVencimento, diasAntesFechamento, --modificador));
            }
        }

        /// <summary>
        /// Finds the closing date of the current card cycle from the company's setting and the
        /// card's due day. It then sums the usage issued in the month before that closing.
        /// </summary>
        public static Decimal FaturaGetLimiteMensalUsado(EmpresaVO empresa, CartaoFidelidadeVO cartaoFidelidade)
        {
            int diasAntesFechamento = PreferenciaEmpresaCentralCreditoBusiness.GetDiasAntesVencimentoFechamentoFatura(empresa);
            int diaVencimento = cartaoFidelidade.DiaVencimento;
            DateTime fechamentoFatura = FaturaIntervaloFechamento(diaVencimento, diasAntesFechamento);
            // Despite the variable name, this is the start of the window, one month before
            // closing. With closing on 10 April the window runs from 10 March up to, but not
            // including, 10 April.
            var vencimentoFatura = fechamentoFatura.AddMonths(-1);
            decimal limiteUsado = FaturaGetLimiteUsadoIntervalo(cartaoFidelidade.Cliente, vencimentoFatura, fechamentoFatura);
            return (limiteUsado);
        }

        /// <summary>
        /// Uses the calendar month of date, by installment due date, rather than the card cycle.
        /// The company argument plays no part in the result.
        /// </summary>
        public static Decimal GetLimiteMensalUsado(EmpresaVO empresa, CartaoFidelidadeVO cartaoFidelidade, DateTime date)
        {
            // For example, a date of 17 Feb 2024 gives a start of 1 Feb 2024 and an end of 29 Feb
            // 2024.
            DateTime dataInicio = new DateTime(date.Year, date.Month, 1);
            DateTime dataFim;
            decimal limiteUsado;

            DateTime dataProx = new DateTime(date.Year, date.Month, 1);
            dataProx = dataProx.AddMonths(1);
            // Going to the first of the next month and subtracting a day gives the last day of the
            // month for any month length. The end is at midnight and is compared inclusively.
            dataFim = dataProx.AddDays(-1);

            limiteUsado = GetLimiteUsadoIntervalo(cartaoFidelidade.Cliente, dataInicio, dataFim);

            return (limiteUsado);
        }

        /// <summary>
        /// Sums the open Juros/Multa/ICMS capital of one customer whose DataVencimento lies between
        /// dataInicio and dataFim. Both bounds are inclusive.
        /// </summary>
        public static Decimal GetLimiteUsadoIntervalo(ClienteVO cliente, DateTime dataInicio, DateTime dataFim)
        {
            DocumentoContratoReceberVW documento = new DocumentoContratoReceberVW();
            DocumentoParcelaReceberVW documentoParcela = new DocumentoParcelaReceberVW();

            // The structure matches GetLimiteUsado without the Persisted filter, plus two due date
            // bounds inside the same All group.
            DBSelectQuery select = DBQuery.Select()
                .Field(DBFunction.Function(DBFunctionEnum.IsNull,
                            DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => documentoParcela.ValorCapitalTotal)),
                            DBConst.Decimal(0)))
                .From(documentoParcela)
                .InnerJoin(documento.TableAttribute.Name)
                .On(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name), Compare.Equal,
                    DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name))
                .And(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name), Compare.Equal,
                                DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(cliente.TableAttribute.Name, DBField.Field(() => cliente.Id, null), Compare.Equal,
                                DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name))
                .InnerJoin(new DocumentoSituacaoVO().TableAttribute.Name, DBField.Field(() => documentoParcela.Situacao.Id, null), Compare.Equal,
                                DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                .Where(DBComparison.All(
                                        DBComparison.Compare(DBField.Field(() => documentoParcela.Situacao.Id), Compare.Equal, DBConst.Int32(DocumentoSituacaoEnum.Aberto)),
                                        DBComparison.Compare(DBField.Field(() => documento.Cliente.Id, cliente.TableAttribute.Name), Compare.Equal, DBConst.Double(ConvertibleUtils.ToDouble(cliente.Id))),
                                        DBComparison.Compare(DBField.Field(() => documentoParcela.DataVencimento), Compare.GreaterEqual, DBConst.DateTime(dataInicio)),
                                        DBComparison.Compare(DBField.Field(() => documentoParcela.DataVencimento), Compare.LessEqual, DBConst.DateTime(dataFim)),
                                        DBComparison.Any(
                                                            DBComparison.Compare(DBField.Field(() => documentoParcela.Tipo), Compare.Equal, DBConst.Int32(DocumentoTipoEnum.Juros)),
                                                            DBComparison.Compare(DBField.Field(() => documentoParcela.Tipo), Compare.Equal, DBConst.Int32(DocumentoTipoEnum.Multa)),
                                                            DBComparison.Compare(DBField.Field(() => documentoParcela.Tipo), Compare.Equal, DBConst.Int32(DocumentoTipoEnum.ICMS))
                                                        )
                                       )
                );

            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                string sql = select.ToSQLString(entityManager.DatabaseSqlBuilder());

                return (DataUtils.ExecuteScalar<Decimal>(entityManager, sql));
            }
        }

        /// <summary>
        /// Same sum as GetLimiteUsadoIntervalo, but filtered by DataEmissao, from dataInicio
        /// inclusive up to dataFim exclusive. Back-to-back invoice windows therefore don't count an
        /// installment issued exactly on a closing date twice.
        /// </summary>
        public static Decimal FaturaGetLimiteUsadoIntervalo(ClienteVO cliente, DateTime dataInicio, DateTime dataFim)
        {
            DocumentoContratoReceberVW documento = new DocumentoContratoReceberVW();
            DocumentoParcelaReceberVW documentoParcela = new DocumentoParcelaReceberVW();

            DBSelectQuery select = DBQuery.Select()
                .Field(DBFunction.Function(DBFunctionEnum.IsNull,
                            DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => documentoParcela.ValorCapitalTotal)),
                            DBConst.Decimal(0)))
                .From(documentoParcela)
                .InnerJoin(documento.TableAttribute.Name)
                .On(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name), Compare.Equal,
                    DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name))
                .And(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name), Compare.Equal,
                                DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(cliente.TableAttribute.Name, DBField.Field(() => cliente.Id, null), Compare.Equal,
                                DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name))
                .InnerJoin(new DocumentoSituacaoVO().TableAttribute.Name, DBField.Field(() => documentoParcela.Situacao.Id, null), Compare.Equal,
                                DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                .Where(DBComparison.All(
                                        DBComparison.Compare(DBField.Field(() => documentoParcela.Situacao.Id), Compare.Equal, DBConst.Int32(DocumentoSituacaoEnum.Aberto)),
                                        DBComparison.Compare(DBField.Field(() => documento.Cliente.Id, cliente.TableAttribute.Name), Compare.Equal, DBConst.Double(ConvertibleUtils.ToDouble(cliente.Id))),
                                        DBComparison.Compare(DBField.Field(() => documentoParcela.DataEmissao), Compare.GreaterEqual, DBConst.DateTime(dataInicio)),
                                        DBComparison.Compare(DBField.Field(() => documentoParcela.DataEmissao), Compare.Less, DBConst.DateTime(dataFim)),
                                        DBComparison.Any(
                                                            DBComparison.Compare(DBField.Field(() => documentoParcela.Tipo), Compare.Equal, DBConst.Int32(DocumentoTipoEnum.Juros)),
                                                            DBComparison.Compare(DBField.Field(() => documentoParcela.Tipo), Compare.Equal, DBConst.Int32(DocumentoTipoEnum.Multa)),
                                                            DBComparison.Compare(DBField.Field(() => documentoParcela.Tipo), Compare.Equal, DBConst.Int32(DocumentoTipoEnum.ICMS))
                                                        )
                                       )
                );
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                string sql = select.ToSQLString(entityManager.DatabaseSqlBuilder());

                return (DataUtils.ExecuteScalar<Decimal>(entityManager, sql));
            }
        }

        /// <summary>
        /// Returns ValorLimiteMensal from the customer's open limit record, loading only that
        /// field, or 0 when there is no open record.
        /// </summary>
        public static decimal GetLimiteMensalTotal(ClienteVO cliente)
        {
            ClienteLimiteVO clienteBloqueioLiberacaoAnterior = new ClienteLimiteVO();

            clienteBloqueioLiberacaoAnterior = EntityUtils.GetEntityByCriteria<ClienteLimiteVO>(clienteBloqueioLiberacaoAnterior,
                                                expressions: ExpressionList.New(() => clienteBloqueioLiberacaoAnterior.ValorLimiteMensal),
                                                criteria: DetachedCriteria.New(
                                                                    () => clienteBloqueioLiberacaoAnterior.Cliente.Id == cliente.Id,
                                                                    () => clienteBloqueioLiberacaoAnterior.DataEncerramento == null)
                                                );

            if (clienteBloqueioLiberacaoAnterior != null)
            {
                return (clienteBloqueioLiberacaoAnterior.ValorLimiteMensal);
            }
            else
            {
                return (0);
            }
        }

        /// <summary>
        /// The monthly limit minus usage in the current invoice cycle. For example, a 1000 monthly
        /// limit minus 420 issued since the last closing leaves 580.
        /// </summary>
        public static decimal FaturaGetLimiteMensalDisponivel(EmpresaVO empresa, CartaoFidelidadeVO cartaoFidelidade)
        {
            return (GetLimiteMensalTotal(cartaoFidelidade.Cliente) - FaturaGetLimiteMensalUsado(empresa, cartaoFidelidade));
        }

        /// <summary>
        /// The monthly limit minus usage due in the calendar month of date. It can be negative when
        /// more is due than the monthly limit allows.
        /// </summary>
        public static decimal GetLimiteMensalDisponivel(EmpresaVO empresa, CartaoFidelidadeVO cartaoFidelidade, DateTime date)
        {
            return (GetLimiteMensalTotal(cartaoFidelidade.Cliente) - GetLimiteMensalUsado(empresa, cartaoFidelidade, date));
        }

        #endregion
    }
}
