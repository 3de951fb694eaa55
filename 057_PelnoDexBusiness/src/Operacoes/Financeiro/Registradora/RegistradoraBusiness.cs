/*
 * Static helpers for register movements tied to a RegistradoraAbertura: they classify entries as
 * debit or credit, insert cash movements, build document movements from billing arguments, sum
 * balances with SQL, and find open openings. Many public methods come in pairs, where the overload
 * without an IEntityManager opens and disposes its own and then delegates to the overload that
 * takes one. Every amount follows one sign rule: a signed value goes into Credito when it is zero
 * or positive, or into Debito as its absolute value when negative. The insert path saves through
 * the caller's entity manager, while the document builders only fill objects in memory and leave
 * saving to the caller. The summing queries all render ISNULL(SUM(column), 0), so a filter that
 * matches no rows gives 0 rather than a database null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Domain.Enums.Financeiro;

namespace PelnoDex.Business.Operacoes.Financeiro.Registradora
{
    /// <summary>
    /// Holds no fields or shared state, so every call depends only on its arguments and the
    /// database. Methods that take an IEntityManager run inside whatever session or transaction the
    /// caller has open on it.
    /// </summary>
    public static class RegistradoraBusiness
    {
        /// <summary>
        /// Accepts an untyped row and casts it to RegistradoraMovimentacaoVW before delegating. Any
        /// other runtime type throws InvalidCastException, and a null value fails once its Debito
        /// is read.
        /// </summary>
        public static bool IsDebitoByEntity(object value)
        {
            var movimentacao = (RegistradoraMovimentacaoVW) value;
            return IsDebitoByEntity(movimentacao);
        }

        /// <summary>
        /// A movement counts as a debit only when its Debito column is above zero, whatever its
        /// Credito holds.
        /// </summary>
        public static bool IsDebitoByEntity(RegistradoraMovimentacaoVW movimentacao)
        {
            return IsDebito(movimentacao.Debito);
        }

        /// <summary>
        /// Unboxes straight to decimal, so the boxed value must be a decimal. A boxed int or double
        /// throws InvalidCastException even when its number would convert, and null throws as well.
        /// </summary>
        public static bool IsDebito(object value)
        {
            return IsDebito((decimal) value);
        }

        /// <summary>
        /// Strictly greater than zero: 0.01 gives true, while 0 and -5 both give false.
        /// </summary>
        public static bool IsDebito(decimal value)
        {
            if (value > 0m)
                return true;
            return false;
        }

        /// <summary>
        /// Transactional wrapper around the insert overload below. It opens its own entity manager,
        /// runs the whole insert inside one transaction and commits. On any exception it rolls back
        /// and rethrows. It never passes isEncerramento or vendaId, so movements inserted this way
        /// keep the defaults false and null.
        /// </summary>
        public static RegistradoraMovimentacaoEspecieVO InserirMovimentacaoEspecie(EmpresaVO empresa,
            UsuarioVO usuario, OperacaoVO operacao, PelnoDex.Domain.Entities.Cadastro.Pessoa.PessoaVO pessoa,
            RegistradoraAberturaVO registradoraAbertura, decimal valor, decimal troco, FinanceiroCentroCustoVO centroCusto,
            string observacao = null, string numeroDocumento = null, bool persisted = false, DateTime? dataParam = null)
        {
            RegistradoraMovimentacaoEspecieVO movimentacaoEspecie;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    // The transaction starts before the helper runs, so a generated OperacaoVO, a
                    // new inclusion record and the movement are all saved together or not at all.
                    em.BeginTransaction();
                    movimentacaoEspecie = InserirMovimentacaoEspecie(em, empresa, usuario, operacao, pessoa,
                        registradoraAbertura, valor, troco, centroCusto, observacao, numeroDocumento, persisted,
                        dataParam);
                    // Commit happens only after the helper has returned the saved movement, so a
                    // failure in FinanceiroBusiness.AtribuirRegistroFinanceiro or in any Save
                    // undoes the earlier saves too.
                    em.CommitTransaction();
                }
                catch (Exception e)
                {
                    // The rollback runs before the bare throw, so the caller receives the original
                    // exception with its stack trace, and nothing from this call stays in the
                    // database.
                    em.RollbackTransaction();
                    throw;
                }
            }

            return movimentacaoEspecie;
        }

        /// <summary>
        /// Core insert that uses the caller's entity manager and leaves transaction control to the
        /// caller. The steps run in a fixed order: make sure an operation exists, make sure exactly
        /// one RegistradoraOperacaoInclusaoVO links to it, fill the movement, split the value into
        /// credit or debit net of change, attach the financial record, and save. It returns the
        /// saved movement.
        /// </summary>
        public static RegistradoraMovimentacaoEspecieVO InserirMovimentacaoEspecie(IEntityManager em,
            EmpresaVO empresa,
            UsuarioVO usuario, OperacaoVO operacao, PelnoDex.Domain.Entities.Cadastro.Pessoa.PessoaVO pessoa,
            RegistradoraAberturaVO registradoraAbertura, decimal valor, decimal troco,
            FinanceiroCentroCustoVO centroCusto, string observacao = null, string numeroDocumento = null,
            bool persisted = false, DateTime? dataParam = null, bool isEncerramento = false,
            double? vendaId = null)
        {
            // When the caller passes no operation, one is generated for the company and user and
            // given a fixed description. It is saved here, before the lookup below filters on
            // operacao.Id and operacao.Empresa.Id.
            if (operacao == null)
            {
                operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                operacao.Descricao = "Inclusão de Movimentação em Registradora";
                em.Save(operacao);
            }

            // dataParam lets a caller set the movement time, and the current clock is used
            // otherwise. The value is split into Data, holding the date with midnight time, and
            // Hora, holding the time of day.
            var data = dataParam ?? DateTime.Now;

            var registradoraOperacaoInclusao = new RegistradoraOperacaoInclusaoVO();
            // Builds a lookup for an inclusion record that belongs to this operation within the
            // operation's company.
            var criteria = EntityUtils.GetCriteria(
                () => registradoraOperacaoInclusao.Operacao.Id == operacao.Id,
                () => registradoraOperacaoInclusao.Operacao.Empresa.Id == operacao.Empresa.Id);

            registradoraOperacaoInclusao =
                EntityUtils.GetEntityByCriteria<RegistradoraOperacaoInclusaoVO>(em, registradoraOperacaoInclusao,
                    criteria);
            // A new inclusion record is created only when the lookup finds none. Repeated inserts
            // under the same operation therefore share one inclusion record instead of creating
            // duplicates.
            if (registradoraOperacaoInclusao == null)
            {
                registradoraOperacaoInclusao = new RegistradoraOperacaoInclusaoVO();
                registradoraOperacaoInclusao.Operacao = operacao;
                // The new inclusion record is marked Persisted = true regardless of the persisted
                // argument, which applies only to the movement itself.
                registradoraOperacaoInclusao.Persisted = true;
                em.Save(registradoraOperacaoInclusao);
            }

            var movimentacaoEspecie = new RegistradoraMovimentacaoEspecieVO();
            movimentacaoEspecie.RegistradoraAbertura = registradoraAbertura;
            movimentacaoEspecie.Operacao = operacao;
            movimentacaoEspecie.Venda = vendaId;
            movimentacaoEspecie.Data = data.Date;
            movimentacaoEspecie.Hora = data.TimeOfDay;
            movimentacaoEspecie.Pessoa = pessoa;
            // A null centroCusto falls back to the company's register cost centre from the
            // financial preferences, read through the same entity manager.
            movimentacaoEspecie.CentroCusto =
                centroCusto ?? PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoRegistradora(em, empresa, false);
            movimentacaoEspecie.NumeroDocumento = numeroDocumento;
            movimentacaoEspecie.Observacao = observacao;
            movimentacaoEspecie.Persisted = persisted;
            movimentacaoEspecie.IsEncerramentoRegistradora = isEncerramento;

            // Only Observacao goes through EntityUtils.FormatValues; NumeroDocumento and the other
            // strings are stored exactly as passed.
            EntityUtils.FormatValues(movimentacaoEspecie,
                e => e.Observacao);

            // Sign rule with change subtracted. For valor 100 and troco 20, Credito is 80. For
            // valor -50 and troco 5, Debito is 50 - 5 = 45. Zero counts as a credit, so valor 0
            // with troco 0 gives Credito 0. Troco is stored as given in both branches, and only
            // one of Credito or Debito is assigned.
            if (valor >= 0)
            {
                movimentacaoEspecie.Troco = troco;
                movimentacaoEspecie.Credito = valor - movimentacaoEspecie.Troco;
            }
            else
            {
                movimentacaoEspecie.Troco = troco;
                movimentacaoEspecie.Debito = (valor*-1) - movimentacaoEspecie.Troco;
            }

            // Runs before Save, so anything it sets on the movement goes into the same save
            // through the same entity manager.
            FinanceiroBusiness.AtribuirRegistroFinanceiro(em, empresa, movimentacaoEspecie);

            em.Save(movimentacaoEspecie);

            return movimentacaoEspecie;
        }
        
        /// <summary>
        /// Payable variant that takes its amount from args.OperacaoFaturamentoPagar.ValorFatura.
        /// For example, 120 gives credit 120 and debit 0, -30 gives credit 0 and debit 30, and 0
        /// gives 0 on both sides.
        /// </summary>
        public static RegistradoraMovimentacaoDocumentoVO GerarRegistradoraMovimentacaoDocumentoPagar(
            OperacaoFaturamentoPagarArgs args, string numeroDocumento,
            string observacao, FaturamentoTipoEnum tipo)
        {
            decimal valorCredito;
            decimal valorDebito;

            if (args.OperacaoFaturamentoPagar.ValorFatura >= 0)
            {
                valorCredito = args.OperacaoFaturamentoPagar.ValorFatura;
                valorDebito = 0;
            }
            else
            {
                valorCredito = 0;
                valorDebito = args.OperacaoFaturamentoPagar.ValorFatura*-1;
            }
            
            return GerarRegistradoraMovimentacaoDocumentoPagar(args, valorCredito, valorDebito, numeroDocumento, observacao, tipo);
        }

        /// <summary>
        /// Builds a document movement in memory only: nothing is saved here, even though Persisted
        /// is set to true, so the caller must save it. QtdParcelas is fixed at 1. Venda becomes
        /// null when args.Venda is null, and Pessoa is copied straight from args.Pessoa.
        /// </summary>
        public static RegistradoraMovimentacaoDocumentoVO GerarRegistradoraMovimentacaoDocumentoPagar(
            OperacaoFaturamentoPagarArgs args, decimal credito, decimal debito, string numeroDocumento,
            string observacao, FaturamentoTipoEnum tipo)
        {
            var movimentacaoDocumentoRegistradora = new RegistradoraMovimentacaoDocumentoVO();
            movimentacaoDocumentoRegistradora.Operacao = args.Operacao;
            movimentacaoDocumentoRegistradora.Venda = args.Venda?.Id;
            movimentacaoDocumentoRegistradora.Usuario = args.Usuario;
            // DateTime.Now is read three separate times, so DataHora, Data and Hora can differ by
            // a few ticks. Unlike the cash insert, Data keeps the full timestamp here rather than
            // only the date.
            movimentacaoDocumentoRegistradora.DataHora = DateTime.Now;
            movimentacaoDocumentoRegistradora.Data = DateTime.Now;
            movimentacaoDocumentoRegistradora.Hora = DateTime.Now.TimeOfDay;
            movimentacaoDocumentoRegistradora.QtdParcelas = 1;
            movimentacaoDocumentoRegistradora.Credito = credito;
            movimentacaoDocumentoRegistradora.Debito = debito;
            movimentacaoDocumentoRegistradora.Tipo = tipo;
            movimentacaoDocumentoRegistradora.RegistradoraAbertura = args.RegistradoraAbertura;
            movimentacaoDocumentoRegistradora.CentroCusto = args.CentroCusto;
            movimentacaoDocumentoRegistradora.Pessoa = args.Pessoa;
            movimentacaoDocumentoRegistradora.NumeroDocumento = numeroDocumento;
            movimentacaoDocumentoRegistradora.Observacao = observacao;
            movimentacaoDocumentoRegistradora.Persisted = true;
            return movimentacaoDocumentoRegistradora;
        }
        
        /// <summary>
        /// Receivable variant that applies the same sign split to
        /// args.OperacaoFaturamentoReceber.ValorFatura, so -15 becomes debit 15 and credit 0.
        /// </summary>
        public static RegistradoraMovimentacaoDocumentoVO GerarRegistradoraMovimentacaoDocumentoReceber(
            OperacaoFaturamentoReceberArgs args, string numeroDocumento,
            string observacao, FaturamentoTipoEnum tipo)
        {
            decimal valorCredito;
            decimal valorDebito;

            if (args.OperacaoFaturamentoReceber.ValorFatura >= 0)
            {
                valorCredito = args.OperacaoFaturamentoReceber.ValorFatura;
                valorDebito = 0;
            }
            else
            {
                valorCredito = 0;
                valorDebito = args.OperacaoFaturamentoReceber.ValorFatura*-1;
            }
            
            return GerarRegistradoraMovimentacaoDocumentoReceber(args, valorCredito, valorDebito, numeroDocumento, observacao, tipo);
        }

        /// <summary>
        /// Same in-memory build as the payable builder, but the person comes from
        /// args.Cliente.Pessoa, and only when a Cliente is present. Without a Cliente, Pessoa stays
        /// at the new object's default. Nothing is saved here.
        /// </summary>
        public static RegistradoraMovimentacaoDocumentoVO GerarRegistradoraMovimentacaoDocumentoReceber(
            OperacaoFaturamentoReceberArgs args, decimal credito, decimal debito, string numeroDocumento,
            string observacao, FaturamentoTipoEnum tipo)
        {
            var movimentacaoDocumentoRegistradora = new RegistradoraMovimentacaoDocumentoVO();
            movimentacaoDocumentoRegistradora.Operacao = args.Operacao;
            movimentacaoDocumentoRegistradora.Usuario = args.Usuario;
            movimentacaoDocumentoRegistradora.DataHora = DateTime.Now;
            movimentacaoDocumentoRegistradora.Data = DateTime.Now;
            movimentacaoDocumentoRegistradora.Hora = DateTime.Now.TimeOfDay;
            movimentacaoDocumentoRegistradora.QtdParcelas = 1;
            movimentacaoDocumentoRegistradora.Credito = credito;
            movimentacaoDocumentoRegistradora.Debito = debito;
            movimentacaoDocumentoRegistradora.Tipo = tipo;
            movimentacaoDocumentoRegistradora.RegistradoraAbertura = args.RegistradoraAbertura;
            movimentacaoDocumentoRegistradora.CentroCusto = args.CentroCusto;
            if (args.Cliente != null)
            {
                movimentacaoDocumentoRegistradora.Pessoa = args.Cliente.Pessoa;
            }
            movimentacaoDocumentoRegistradora.NumeroDocumento = numeroDocumento;
            movimentacaoDocumentoRegistradora.Observacao = observacao;
            movimentacaoDocumentoRegistradora.Persisted = true;
            return movimentacaoDocumentoRegistradora;
        }

        /// <summary>
        /// Service-billing variant that applies the sign split to
        /// args.AtendimentoFaturamento.ValorPago. That object must be non-null, because its value
        /// is read before any other check.
        /// </summary>
        public static RegistradoraMovimentacaoDocumentoVO GerarRegistradoraMovimentacaoDocumento(
            AtendimentoFaturamentoArgs args, string numeroDocumento,
            string observacao, FaturamentoTipoEnum tipo)
        {
            decimal valorCredito;
            decimal valorDebito;

            if (args.AtendimentoFaturamento.ValorPago >= 0)
            {
                valorCredito = args.AtendimentoFaturamento.ValorPago;
                valorDebito = 0;
            }
            else
            {
                valorCredito = 0;
                valorDebito = args.AtendimentoFaturamento.ValorPago*-1;
            }
            return GerarRegistradoraMovimentacaoDocumento(args, valorCredito, valorDebito, numeroDocumento, observacao, tipo);
        }
        /// <summary>
        /// Builder for service billing. Unlike the payable and receivable builders, it also copies
        /// OperacaoRecebimento and takes QtdParcelas from args.AtendimentoFaturamento, which must
        /// therefore be non-null. Nothing is saved here.
        /// </summary>
        public static RegistradoraMovimentacaoDocumentoVO GerarRegistradoraMovimentacaoDocumento(
            AtendimentoFaturamentoArgs args, decimal credito,decimal debito, string numeroDocumento,
            string observacao, FaturamentoTipoEnum tipo)
        {
            var movimentacaoDocumentoRegistradora = new RegistradoraMovimentacaoDocumentoVO();
            movimentacaoDocumentoRegistradora.Operacao = args.Operacao;
            movimentacaoDocumentoRegistradora.OperacaoRecebimento = args.OperacaoRecebimento;
            movimentacaoDocumentoRegistradora.Venda = args.Venda?.Id;
            movimentacaoDocumentoRegistradora.Usuario = args.Usuario;
            movimentacaoDocumentoRegistradora.DataHora = DateTime.Now;
            movimentacaoDocumentoRegistradora.Data = DateTime.Now;
            movimentacaoDocumentoRegistradora.Hora = DateTime.Now.TimeOfDay;
            movimentacaoDocumentoRegistradora.QtdParcelas =args.AtendimentoFaturamento.QtdParcelas;
            movimentacaoDocumentoRegistradora.Credito = credito;
            movimentacaoDocumentoRegistradora.Debito = debito;
            movimentacaoDocumentoRegistradora.Tipo = tipo;
            movimentacaoDocumentoRegistradora.RegistradoraAbertura = args.RegistradoraAbertura;
            movimentacaoDocumentoRegistradora.CentroCusto = args.CentroCusto;
            if (args.Cliente != null)
            {
                movimentacaoDocumentoRegistradora.Pessoa = args.Cliente.Pessoa;
            }
            movimentacaoDocumentoRegistradora.NumeroDocumento = numeroDocumento;
            movimentacaoDocumentoRegistradora.Observacao = observacao;
            movimentacaoDocumentoRegistradora.Persisted = true;
            return movimentacaoDocumentoRegistradora;
        }


        /// <summary>
        /// Convenience entry that splits a signed valor (for example -12.5 becomes debit 12.5) and
        /// wraps the loose values in an AtendimentoFaturamentoArgs for the builder above.
        /// CentroCusto and Venda are not set on the args, so the built movement keeps their
        /// defaults.
        /// </summary>
        public static RegistradoraMovimentacaoDocumentoVO GerarRegistradoraMovimentacaoDocumento(
            RegistradoraAberturaVO abertura, PelnoDex.Domain.Entities.Operacao.OperacaoRecebimentoVO operacaoRecebimento, OperacaoVO operacao,
            UsuarioVO usuario, decimal valor, FaturamentoTipoEnum tipo, string numeroDocumento = null,
            string observacao = null, PelnoDex.Domain.Entities.Cadastro.Pessoa.PessoaVO pessoa = null, int qtdParcelas = 1)
        {
            decimal credito, debito;
            if (valor < 0)
            {
                debito = -1*valor;
                credito = 0;
            }
            else
            {
                debito = 0;
                credito = valor;
            }

            // The ClienteVW created here is always non-null, so the builder always assigns Pessoa,
            // even when pessoa is null. The AtendimentoFaturamentoVO carries only QtdParcelas: its
            // ValorPago is never read, because the explicit credit and debit overload is called.
            return GerarRegistradoraMovimentacaoDocumento(new AtendimentoFaturamentoArgs
            {
                RegistradoraAbertura = abertura,
                OperacaoRecebimento = operacaoRecebimento,
                Operacao = operacao,
                Usuario = usuario,
                Cliente = new PelnoDex.Domain.Entities.Cadastro.Cliente.Views.ClienteVW
                {
                    Pessoa = pessoa
                },
                AtendimentoFaturamento = new PelnoDex.Domain.Entities.Operacao.Atendimento.AtendimentoFaturamentoVO
                {
                    QtdParcelas = qtdParcelas
                }
            },
                credito,debito,numeroDocumento, observacao, tipo);
        }

        /// <summary>
        /// Opens and disposes its own entity manager for a single balance query.
        /// </summary>
        public static decimal GetSaldoAbertura(RegistradoraAberturaVO abertura, FaturamentoTipoEnum? tipo = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetSaldoAbertura(em, abertura, tipo);
            }
        }
        
        /// <summary>
        /// Sums Saldo over RegistradoraMovimentacaoVW rows joined to the abertura table and
        /// filtered to the given abertura's Id. The abertura argument supplies both the joined
        /// table name and the Id value. When tipo is null every payment type is summed, and
        /// otherwise only rows with that Tipo are counted.
        /// </summary>
        public static decimal GetSaldoAbertura(IEntityManager em, RegistradoraAberturaVO abertura, FaturamentoTipoEnum? tipo = null)
        {
            var movimentacao = new RegistradoraMovimentacaoVW();

            // ISNULL wraps the SUM, so an opening with no matching rows returns 0, which
            // ExecuteScalar<decimal> can read.
            var comm = DBQuery.Select()
                .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IsNull, 
                    DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(()=> movimentacao.Saldo, movimentacao.TableAttribute.Name)), 
                    DBConst.Decimal(0m)))
                .From(movimentacao)
                .InnerJoin(abertura.TableAttribute.Name, 
                    DBField.Field(()=>abertura.Id),
                    Compare.Equals,
                    DBField.Field(()=>movimentacao.RegistradoraAbertura.Id, movimentacao.TableAttribute.Name))
                .Where(DBField.Field(() => abertura.Id), Compare.Equals, 
                    DBConst.Int32(abertura.Id.ToInteger()));

            // The type filter is added with AndWhere only when requested, which narrows the
            // existing abertura condition.
            if (tipo != null)
            {
                comm.AndWhere(DBField.Field(()=>movimentacao.Tipo), 
                    Compare.Equals, DBConst.Int32(tipo.Value));
            }

            // The query is rendered for the dialect of this entity manager's database and then
            // executed as a single scalar.
            var strSqlExec = comm.ToSQLString(em.DatabaseSqlBuilder());
            
            return DataUtils.ExecuteScalar<decimal>(em, strSqlExec);
        }

        /// <summary>
        /// Produces the same SQL as GetSaldoAbertura(abertura, FaturamentoTipoEnum.Dinheiro), over
        /// RegistradoraMovimentacaoVW and with its own entity manager.
        /// </summary>
        public static decimal GetSaldoAberturaDinheiro(RegistradoraAberturaVO abertura)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                var movimentacao = new RegistradoraMovimentacaoVW();

                var comm = DBQuery.Select()
                    .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IsNull,
                        DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => movimentacao.Saldo, movimentacao.TableAttribute.Name)),
                        DBConst.Decimal(0m)))
                    .From(movimentacao)
                    .InnerJoin(abertura.TableAttribute.Name,
                        DBField.Field(() => abertura.Id),
                        Compare.Equals,
                        DBField.Field(() => movimentacao.RegistradoraAbertura.Id, movimentacao.TableAttribute.Name))
                    .Where(DBField.Field(() => abertura.Id), Compare.Equals,
                        DBConst.Int32(abertura.Id.ToInteger()))
                    .AndWhere(DBField.Field(() => movimentacao.Tipo),
                        Compare.Equals, DBConst.Int32(FaturamentoTipoEnum.Dinheiro));

                var strSqlExec = comm.ToSQLString(em.DatabaseSqlBuilder());

                return DataUtils.ExecuteScalar<decimal>(em, strSqlExec);
            }
        }
        
        /// <summary>
        /// Same query shape as GetSaldoAbertura, but it reads RegistradoraMovimentacaoDocumentoVW
        /// instead of RegistradoraMovimentacaoVW and always filters Tipo to Cartao. It returns 0
        /// when nothing matches.
        /// </summary>
        public static decimal GetValorCartao(RegistradoraAberturaVO abertura)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                var movimentacao = new RegistradoraMovimentacaoDocumentoVW();

                var comm = DBQuery.Select()
                    .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IsNull, 
                        DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(()=> movimentacao.Saldo, movimentacao.TableAttribute.Name)), 
                        DBConst.Decimal(0m)))
                    .From(movimentacao)
                    .InnerJoin(abertura.TableAttribute.Name, 
                        DBField.Field(()=>abertura.Id),
                        Compare.Equals,
                        DBField.Field(()=>movimentacao.RegistradoraAbertura.Id, movimentacao.TableAttribute.Name))
                    .Where(DBField.Field(() => abertura.Id), Compare.Equals, 
                        DBConst.Int32(abertura.Id.ToInteger()))
                    .AndWhere(DBField.Field(()=>movimentacao.Tipo), 
                        Compare.Equals, DBConst.Int32(FaturamentoTipoEnum.Cartao));
            
                var strSqlExec = comm.ToSQLString(em.DatabaseSqlBuilder());
            
                return DataUtils.ExecuteScalar<decimal>(em, strSqlExec);
            }
        }

        /// <summary>
        /// Same document-view query as GetValorCartao, with Tipo fixed to Duplicata.
        /// </summary>
        public static decimal GetValorDuplicata(RegistradoraAberturaVO abertura)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                var movimentacao = new RegistradoraMovimentacaoDocumentoVW();

                var comm = DBQuery.Select()
                    .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IsNull, 
                        DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(()=> movimentacao.Saldo, movimentacao.TableAttribute.Name)), 
                        DBConst.Decimal(0m)))
                    .From(movimentacao)
                    .InnerJoin(abertura.TableAttribute.Name, 
                        DBField.Field(()=>abertura.Id),
                        Compare.Equals,
                        DBField.Field(()=>movimentacao.RegistradoraAbertura.Id, movimentacao.TableAttribute.Name))
                    .Where(DBField.Field(() => abertura.Id), Compare.Equals, 
                        DBConst.Int32(abertura.Id.ToInteger()))
                    .AndWhere(DBField.Field(()=>movimentacao.Tipo), 
                        Compare.Equals, DBConst.Int32(FaturamentoTipoEnum.Duplicata));
            
                var strSqlExec = comm.ToSQLString(em.DatabaseSqlBuilder());
            
                return DataUtils.ExecuteScalar<decimal>(em, strSqlExec);
            }
        }

        /// <summary>
        /// Same document-view query as GetValorCartao, with Tipo fixed to Cheque.
        /// </summary>
        public static decimal GetValorCheque(RegistradoraAberturaVO abertura)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                var movimentacao = new RegistradoraMovimentacaoDocumentoVW();

                var comm = DBQuery.Select()
                    .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IsNull, 
                        DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(()=> movimentacao.Saldo, movimentacao.TableAttribute.Name)), 
                        DBConst.Decimal(0m)))
                    .From(movimentacao)
                    .InnerJoin(abertura.TableAttribute.Name, 
                        DBField.Field(()=>abertura.Id),
                        Compare.Equals,
                        DBField.Field(()=>movimentacao.RegistradoraAbertura.Id, movimentacao.TableAttribute.Name))
                    .Where(DBField.Field(() => abertura.Id), Compare.Equals, 
                        DBConst.Int32(abertura.Id.ToInteger()))
                    .AndWhere(DBField.Field(()=>movimentacao.Tipo), 
                        Compare.Equals, DBConst.Int32(FaturamentoTipoEnum.Cheque));
            
                var strSqlExec = comm.ToSQLString(em.DatabaseSqlBuilder());
            
                return DataUtils.ExecuteScalar<decimal>(em, strSqlExec);
            }
        }
        
        /// <summary>
        /// Same document-view query as GetValorCartao, with Tipo fixed to Boleto.
        /// </summary>
        public static decimal GetValorBoleto(RegistradoraAberturaVO abertura)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                var movimentacao = new RegistradoraMovimentacaoDocumentoVW();

                var comm = DBQuery.Select()
                    .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IsNull, 
                        DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(()=> movimentacao.Saldo, movimentacao.TableAttribute.Name)), 
                        DBConst.Decimal(0m)))
                    .From(movimentacao)
                    .InnerJoin(abertura.TableAttribute.Name, 
                        DBField.Field(()=>abertura.Id),
                        Compare.Equals,
                        DBField.Field(()=>movimentacao.RegistradoraAbertura.Id, movimentacao.TableAttribute.Name))
                    .Where(DBField.Field(() => abertura.Id), Compare.Equals, 
                        DBConst.Int32(abertura.Id.ToInteger()))
                    .AndWhere(DBField.Field(()=>movimentacao.Tipo), 
                        Compare.Equals, DBConst.Int32(FaturamentoTipoEnum.Boleto));
            
                var strSqlExec = comm.ToSQLString(em.DatabaseSqlBuilder());
            
                return DataUtils.ExecuteScalar<decimal>(em, strSqlExec);
            }
        }
        
        /// <summary>
        /// Same document-view query as GetValorCartao, with Tipo fixed to Credito. This filters by
        /// payment type and does not sum the Credito column.
        /// </summary>
        public static decimal GetValorCredito(RegistradoraAberturaVO abertura)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                var movimentacao = new RegistradoraMovimentacaoDocumentoVW();

                var comm = DBQuery.Select()
                    .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IsNull, 
                        DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(()=> movimentacao.Saldo, movimentacao.TableAttribute.Name)), 
                        DBConst.Decimal(0m)))
                    .From(movimentacao)
                    .InnerJoin(abertura.TableAttribute.Name, 
                        DBField.Field(()=>abertura.Id),
                        Compare.Equals,
                        DBField.Field(()=>movimentacao.RegistradoraAbertura.Id, movimentacao.TableAttribute.Name))
                    .Where(DBField.Field(() => abertura.Id), Compare.Equals, 
                        DBConst.Int32(abertura.Id.ToInteger()))
                    .AndWhere(DBField.Field(()=>movimentacao.Tipo), 
                        Compare.Equals, DBConst.Int32(FaturamentoTipoEnum.Credito));
            
                var strSqlExec = comm.ToSQLString(em.DatabaseSqlBuilder());
            
                return DataUtils.ExecuteScalar<decimal>(em, strSqlExec);
            }
        }

        /// <summary>
        /// Same document-view query as GetValorCartao, with Tipo fixed to Vale.
        /// </summary>
        public static decimal GetValorVale(RegistradoraAberturaVO abertura)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                var movimentacao = new RegistradoraMovimentacaoDocumentoVW();

                var comm = DBQuery.Select()
                    .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IsNull, 
                        DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(()=> movimentacao.Saldo, movimentacao.TableAttribute.Name)), 
                        DBConst.Decimal(0m)))
                    .From(movimentacao)
                    .InnerJoin(abertura.TableAttribute.Name, 
                        DBField.Field(()=>abertura.Id),
                        Compare.Equals,
                        DBField.Field(()=>movimentacao.RegistradoraAbertura.Id, movimentacao.TableAttribute.Name))
                    .Where(DBField.Field(() => abertura.Id), Compare.Equals, 
                        DBConst.Int32(abertura.Id.ToInteger()))
                    .AndWhere(DBField.Field(()=>movimentacao.Tipo), 
                        Compare.Equals, DBConst.Int32(FaturamentoTipoEnum.Vale));
            
                var strSqlExec = comm.ToSQLString(em.DatabaseSqlBuilder());
            
                return DataUtils.ExecuteScalar<decimal>(em, strSqlExec);
            }
        }
        
        /// <summary>
        /// Same document-view query as GetValorCartao, with Tipo fixed to Pix.
        /// </summary>
        public static decimal GetValorPix(RegistradoraAberturaVO abertura)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                var movimentacao = new RegistradoraMovimentacaoDocumentoVW();

                var comm = DBQuery.Select()
                    .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IsNull, 
                        DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(()=> movimentacao.Saldo, movimentacao.TableAttribute.Name)), 
                        DBConst.Decimal(0m)))
                    .From(movimentacao)
                    .InnerJoin(abertura.TableAttribute.Name, 
                        DBField.Field(()=>abertura.Id),
                        Compare.Equals,
                        DBField.Field(()=>movimentacao.RegistradoraAbertura.Id, movimentacao.TableAttribute.Name))
                    .Where(DBField.Field(() => abertura.Id), Compare.Equals, 
                        DBConst.Int32(abertura.Id.ToInteger()))
                    .AndWhere(DBField.Field(()=>movimentacao.Tipo), 
                        Compare.Equals, DBConst.Int32(FaturamentoTipoEnum.Pix));
            
                var strSqlExec = comm.ToSQLString(em.DatabaseSqlBuilder());
            
                return DataUtils.ExecuteScalar<decimal>(em, strSqlExec);
            }
        }

        /// <summary>
        /// Passes straight through to the user's financial preferences, which decide the default
        /// register for this company and user.
        /// </summary>
        public static FinanceiroRegistradoraVO GetRegistradoraPadrao(EmpresaVO empresa, UsuarioVO usuario)
        {
            return PreferenciaUsuarioFinanceiroBusiness.GetRegistradoraPadrao(empresa, usuario);
        }

        /// <summary>
        /// Same pass-through as above, but it reads through the caller's entity manager.
        /// </summary>
        public static FinanceiroRegistradoraVO GetRegistradoraPadrao(IEntityManager em, EmpresaVO empresa,
            UsuarioVO usuario)
        {
            return PreferenciaUsuarioFinanceiroBusiness.GetRegistradoraPadrao(em, empresa, usuario);
        }

        /// <summary>
        /// Opens and disposes its own entity manager, so the returned abertura is no longer
        /// attached to any session.
        /// </summary>
        public static RegistradoraAberturaVO GetRegistradoraAbertura(FinanceiroRegistradoraVO registradora,
            IEnumerable<Expression<Func<object>>> expressions = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetRegistradoraAbertura(em, registradora, expressions);
            }
        }

        /// <summary>
        /// Finds the single open opening of a register, whether or not it is a PDV one. A null
        /// register returns null without querying. When the caller gives no expressions, the
        /// default projection lists only the abertura Id, the Registradora Id and the
        /// Registradora's Empresa Id.
        /// </summary>
        public static RegistradoraAberturaVO GetRegistradoraAbertura(IEntityManager em, FinanceiroRegistradoraVO registradora,
            IEnumerable<Expression<Func<object>>> expressions = null)
        {
            if (registradora == null)
                return null;
            
            var registradoraUltimaAbertura = new RegistradoraAberturaVO();
            expressions = expressions ?? ExpressionList.New(
                    () => registradoraUltimaAbertura.Id,
                    () => registradoraUltimaAbertura.Registradora.Id,
                    () => registradoraUltimaAbertura.Registradora.Empresa.Id);

            // An opening counts as open only when both conditions hold: DataEncerramento is null
            // and IsEncerrada is false. A row with just one of these set is not returned.
            var criteria = DetachedCriteria.New(
                () => registradoraUltimaAbertura.DataEncerramento == null,
                () => registradoraUltimaAbertura.IsEncerrada == false,
                () => registradoraUltimaAbertura.Registradora.Id == registradora.Id
                );

            var aberturas = em.GetAllList<RegistradoraAberturaVO>(registradoraUltimaAbertura, expressions, criteria);
            // Two or more open openings for one register raise an exception naming the register
            // Id. No match at all returns null through FirstOrDefault.
            if (aberturas.Count > 1)
            {
                throw new Exception("Registradora {0} com duplicidade de abertura".FormatString(registradora.Id));
            }

            return aberturas.FirstOrDefault();
        }

        /// <summary>
        /// Shared core for the PDV lookups. It throws when the register is null or is not marked
        /// IsPDV, runs the criteria the caller built, throws when more than one opening matches,
        /// and returns null when none does.
        /// </summary>
        private static RegistradoraAberturaVO GetRegistradoraAberturaPdv(IEntityManager em, 
            FinanceiroRegistradoraVO registradora, DetachedCriteria criteria,
            IEnumerable<Expression<Func<object>>> expressions = null)
        {
            if (registradora == null)
            {
                throw new Exception("Registradora inválida no Sistema Gestor");
            }

            if (registradora.IsPDV == false)
            {
                throw new Exception($"Registradora '{registradora.Id}' não é de PDV no Sistema Gestor.");
            }

            var registradoraUltimaAbertura = new RegistradoraAberturaVO();
            // The default projection asks for the whole abertura entity plus the register's
            // Descricao, unlike the narrower default of GetRegistradoraAbertura.
            expressions = expressions ?? ExpressionList.New(
                    () => registradoraUltimaAbertura,
                    () => registradoraUltimaAbertura.Registradora.Descricao);

            var aberturas = em.GetAllArray(registradoraUltimaAbertura, expressions, criteria);
            if (aberturas.Length > 1)
            {
                throw new Exception($"Registradora '{registradora.Id}' com duplicidade de abertura.");
            }

            return aberturas.FirstOrDefault();
        }

        /// <summary>
        /// With an id, the criteria hold only that abertura Id; the register, date and open-state
        /// filters are skipped, although the register still has to pass the PDV checks in the core.
        /// Without an id, it looks for an open PDV opening of this register whose DataAbertura is
        /// on or before the movement day.
        /// </summary>
        public static RegistradoraAberturaVO GetRegistradoraAberturaPdv(IEntityManager em,
            FinanceiroRegistradoraVO registradora, DateTime dataMovimento, double? id,
            IEnumerable<Expression<Func<object>>> expressions = null)
        {
            var registradoraUltimaAbertura = new RegistradoraAberturaVO();
            DetachedCriteria criteria = DetachedCriteria.New();

            if (id.HasValue)
            {
                criteria.Add(() => registradoraUltimaAbertura.Id == id);
            }
            else
            {
                criteria.Add(() => registradoraUltimaAbertura.IsPdv == true);
                criteria.Add(() => registradoraUltimaAbertura.Registradora.Id == registradora.Id);
                // dataMovimento.Date drops the time of day, so the comparison is against midnight
                // at the start of the movement's day.
                criteria.Add(() => registradoraUltimaAbertura.DataAbertura <= dataMovimento.Date);
                criteria.Add(() => registradoraUltimaAbertura.DataEncerramento == null);
                criteria.Add(() => registradoraUltimaAbertura.IsEncerrada == false);
            }

            return GetRegistradoraAberturaPdv(em, registradora, criteria, expressions);
        }
        
        /// <summary>
        /// Finds the open PDV opening of a register without any date condition. Like the other PDV
        /// lookups, it throws when more than one matches.
        /// </summary>
        public static RegistradoraAberturaVO GetRegistradoraAberturaPdvNaoEncerradaPorRegistradora(IEntityManager em,
            FinanceiroRegistradoraVO registradora,
            IEnumerable<Expression<Func<object>>> expressions = null)
        {
            var registradoraUltimaAbertura = new RegistradoraAberturaVO();
            DetachedCriteria criteria = DetachedCriteria.New(
                () => registradoraUltimaAbertura.Registradora.Id == registradora.Id,
                () => registradoraUltimaAbertura.DataEncerramento == null,
                () => registradoraUltimaAbertura.IsEncerrada == false,
                () => registradoraUltimaAbertura.IsPdv == true
                );

            return GetRegistradoraAberturaPdv(em, registradora, criteria, expressions);
        }

        /// <summary>
        /// Finds an opening so that its closing can be read or recorded. The default projection
        /// covers only IsEncerrada, DataEncerramento and HoraEncerramento. Every query is
        /// restricted to the given register.
        /// </summary>
        public static RegistradoraAberturaVO GetRegistradoraAberturaEncerramentoPdv(IEntityManager em,
            FinanceiroRegistradoraVO registradora, DateTime dataAbertura, decimal saldoInicial, double? aberturaId,
            IEnumerable<Expression<Func<object>>> expressions = null)
        {
            var registradoraUltimaAbertura = new RegistradoraAberturaVO();
            expressions = expressions ?? ExpressionList.New(
                    () => registradoraUltimaAbertura.IsEncerrada,
                    () => registradoraUltimaAbertura.DataEncerramento,
                    () => registradoraUltimaAbertura.HoraEncerramento);

            DetachedCriteria criteria = DetachedCriteria.New(
                () => registradoraUltimaAbertura.Registradora.Id == registradora.Id);

            // An explicit aberturaId, added to the register filter, is enough to pick the row.
            // Without one, the row must still be open and must match both the opening day and the
            // starting balance exactly.
            if (aberturaId.HasValue)
            {
                criteria.Add(() => registradoraUltimaAbertura.Id == aberturaId);
            }
            else
            {
                criteria.Add(() => registradoraUltimaAbertura.DataAbertura == dataAbertura.Date);
                criteria.Add(() => registradoraUltimaAbertura.DataEncerramento == null);
                criteria.Add(() => registradoraUltimaAbertura.IsEncerrada == false);
                // Decimal equality is exact, so a saldoInicial of 100.00 will not match a stored
                // 100.01, and the lookup then returns null.
                criteria.Add(() => registradoraUltimaAbertura.SaldoInicial == saldoInicial);
            }

            return GetRegistradoraAberturaPdv(em, registradora, criteria, expressions);
        }

        /// <summary>
        /// Fetches a report definition by a fixed key in Repository.RelatoriosById, with no
        /// fallback when the key is absent.
        /// </summary>
        public static RelatorioVO GetMovimentacaoReciboReport()
        {
            RelatorioVO relatorio = Repository.RelatoriosById[195];
            return relatorio;
        }
        
        /// <summary>
        /// Same lookup as GetMovimentacaoReciboReport, using a different fixed key.
        /// </summary>
        public static RelatorioVO GetMovimentacaoComprovanteReport()
        {
            RelatorioVO relatorio = Repository.RelatoriosById[237];
            return relatorio;
        }

        /// <summary>
        /// Sums Credito over RegistradoraMovimentacaoVW joined to the abertura table, limited by a
        /// caller-supplied criteria. The result is 0 when no rows match.
        /// </summary>
        public static decimal GetTotalCredito(IEntityManager em, DetachedCriteria criteria)
        {
            var movimentacao = new RegistradoraMovimentacaoVW();
            var abertura = new RegistradoraAberturaVO();

            var comm = DBQuery.Select()
                .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IsNull,
                    DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => movimentacao.Credito, movimentacao.TableAttribute.Name)),
                    DBConst.Decimal(0m)))
                .From(movimentacao)
                .InnerJoin(abertura.TableAttribute.Name,
                    DBField.Field(() => abertura.Id),
                    Compare.Equals,
                    DBField.Field(() => movimentacao.RegistradoraAbertura.Id, movimentacao.TableAttribute.Name))
                .Where(DBConst.Int32(1), Compare.Equals, DBConst.Int32(1));
            // Resolve runs before rendering so that any joins needed by the criteria's property
            // paths are part of the generated FROM clause.
            comm = DBInnerJoinResolver.Resolve(comm, em.Configuration, criteria, movimentacao);
            // The criteria SQL is appended after rendering, and it lands inside the WHERE clause
            // because this query has no GROUP BY or ORDER BY after it.
            var strSqlExec = comm.ToSQLString(em.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

            return DataUtils.ExecuteScalar<decimal>(em, strSqlExec);
        }
        
        /// <summary>
        /// Mirror of GetTotalCredito that sums Debito instead. Comparing the two totals for the
        /// same criteria shows what went in and what went out.
        /// </summary>
        public static decimal GetTotalDebito(IEntityManager em, DetachedCriteria criteria)
        {
            var movimentacao = new RegistradoraMovimentacaoVW();
            var abertura = new RegistradoraAberturaVO();
            var comm = DBQuery.Select()
                .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IsNull,
                    DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => movimentacao.Debito, movimentacao.TableAttribute.Name)),
                    DBConst.Decimal(0m)))
                .From(movimentacao)
                .InnerJoin(abertura.TableAttribute.Name,
                    DBField.Field(() => abertura.Id),
                    Compare.Equals,
                    DBField.Field(() => movimentacao.RegistradoraAbertura.Id, movimentacao.TableAttribute.Name))
                .Where(DBConst.Int32(1), Compare.Equals, DBConst.Int32(1));
            comm = DBInnerJoinResolver.Resolve(comm, em.Configuration, criteria, movimentacao);
            var strSqlExec = comm.ToSQLString(em.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

            return DataUtils.ExecuteScalar<decimal>(em, strSqlExec);
        }

        /// <summary>
        /// Sums Saldo of RegistradoraMovimentacaoVW rows of type Cartao that match the caller's
        /// criteria. Here the Tipo filter is the WHERE clause, so the appended AND attaches to it.
        /// There is no fixed abertura join, so any other tables come only from Resolve.
        /// </summary>
        public static decimal GetSaldoTipoCartao(IEntityManager em, DetachedCriteria criteria)
        {
            var movimentacao = new RegistradoraMovimentacaoVW();
            var comm = DBQuery.Select()
                .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IsNull,
                    DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => movimentacao.Saldo, movimentacao.TableAttribute.Name)),
                    DBConst.Decimal(0m)))
                .From(movimentacao)
                .Where(DBField.Field(() => movimentacao.Tipo), Compare.Equals,
                    DBConst.Int32(FaturamentoTipoEnum.Cartao));
            comm = DBInnerJoinResolver.Resolve(comm, em.Configuration, criteria, movimentacao);
            var strSqlExec = comm.ToSQLString(em.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

            return DataUtils.ExecuteScalar<decimal>(em, strSqlExec);
        }

        /// <summary>
        /// Same criteria-driven query as GetSaldoTipoCartao, with Tipo fixed to Vale.
        /// </summary>
        public static decimal GetSaldoTipoVale(IEntityManager em, DetachedCriteria criteria)
        {
            var movimentacao = new RegistradoraMovimentacaoVW();
            var comm = DBQuery.Select()
                .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IsNull,
                    DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => movimentacao.Saldo, movimentacao.TableAttribute.Name)),
                    DBConst.Decimal(0m)))
                .From(movimentacao)
                .Where(DBField.Field(() => movimentacao.Tipo), Compare.Equals,
                    DBConst.Int32(FaturamentoTipoEnum.Vale));
            comm = DBInnerJoinResolver.Resolve(comm, em.Configuration, criteria, movimentacao);
            var strSqlExec = comm.ToSQLString(em.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

            return DataUtils.ExecuteScalar<decimal>(em, strSqlExec);
        }
        
        /// <summary>
        /// Same criteria-driven query as GetSaldoTipoCartao, with Tipo fixed to Credito. It sums
        /// Saldo and does not sum the Credito column.
        /// </summary>
        public static decimal GetSaldoTipoCredito(IEntityManager em, DetachedCriteria criteria)
        {
            var movimentacao = new RegistradoraMovimentacaoVW();
            var comm = DBQuery.Select()
                .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IsNull,
                    DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => movimentacao.Saldo, movimentacao.TableAttribute.Name)),
                    DBConst.Decimal(0m)))
                .From(movimentacao)
                .Where(DBField.Field(() => movimentacao.Tipo), Compare.Equals,
                    DBConst.Int32(FaturamentoTipoEnum.Credito));
            comm = DBInnerJoinResolver.Resolve(comm, em.Configuration, criteria, movimentacao);
            var strSqlExec = comm.ToSQLString(em.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

            return DataUtils.ExecuteScalar<decimal>(em, strSqlExec);
        }

        /// <summary>
        /// Same criteria-driven query as GetSaldoTipoCartao, with Tipo fixed to Cheque.
        /// </summary>
        public static decimal GetSaldoTipoCheque(IEntityManager em, DetachedCriteria criteria)
        {
            var movimentacao = new RegistradoraMovimentacaoVW();
            var comm = DBQuery.Select()
                .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IsNull,
                    DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => movimentacao.Saldo, movimentacao.TableAttribute.Name)),
                    DBConst.Decimal(0m)))
                .From(movimentacao)
                .Where(DBField.Field(() => movimentacao.Tipo), Compare.Equals,
                    DBConst.Int32(FaturamentoTipoEnum.Cheque));
            comm = DBInnerJoinResolver.Resolve(comm, em.Configuration, criteria, movimentacao);
            var strSqlExec = comm.ToSQLString(em.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

            return DataUtils.ExecuteScalar<decimal>(em, strSqlExec);
        }

        /// <summary>
        /// Same criteria-driven query as GetSaldoTipoCartao, with Tipo fixed to Boleto.
        /// </summary>
        public static decimal GetSaldoTipoBoleto(IEntityManager em, DetachedCriteria criteria)
        {
            var movimentacao = new RegistradoraMovimentacaoVW();
            var comm = DBQuery.Select()
                .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IsNull,
                    DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => movimentacao.Saldo, movimentacao.TableAttribute.Name)),
                    DBConst.Decimal(0m)))
                .From(movimentacao)
                .Where(DBField.Field(() => movimentacao.Tipo), Compare.Equals,
                    DBConst.Int32(FaturamentoTipoEnum.Boleto));
            comm = DBInnerJoinResolver.Resolve(comm, em.Configuration, criteria, movimentacao);
            var strSqlExec = comm.ToSQLString(em.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

            return DataUtils.ExecuteScalar<decimal>(em, strSqlExec);
        }

        /// <summary>
        /// Same criteria-driven query as GetSaldoTipoCartao, with Tipo fixed to Dinheiro. Unlike
        /// GetSaldoAberturaDinheiro, it has no abertura filter of its own and relies on the
        /// criteria for scope.
        /// </summary>
        public static decimal GetSaldoTipoDinheiro(IEntityManager em, DetachedCriteria criteria)
        {
            var movimentacao = new RegistradoraMovimentacaoVW();
            var comm = DBQuery.Select()
                .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IsNull,
                    DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => movimentacao.Saldo, movimentacao.TableAttribute.Name)),
                    DBConst.Decimal(0m)))
                .From(movimentacao)
                .Where(DBField.Field(() => movimentacao.Tipo), Compare.Equals,
                    DBConst.Int32(FaturamentoTipoEnum.Dinheiro));
            comm = DBInnerJoinResolver.Resolve(comm, em.Configuration, criteria, movimentacao);
            var strSqlExec = comm.ToSQLString(em.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

            return DataUtils.ExecuteScalar<decimal>(em, strSqlExec);
        }

        /// <summary>
        /// Same criteria-driven query as GetSaldoTipoCartao, with Tipo fixed to Duplicata.
        /// </summary>
        public static decimal GetSaldoTipoDuplicata(IEntityManager em, DetachedCriteria criteria)
        {
            var movimentacao = new RegistradoraMovimentacaoVW();
            var comm = DBQuery.Select()
                .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IsNull,
                    DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => movimentacao.Saldo, movimentacao.TableAttribute.Name)),
                    DBConst.Decimal(0m)))
                .From(movimentacao)
                .Where(DBField.Field(() => movimentacao.Tipo), Compare.Equals,
                    DBConst.Int32(FaturamentoTipoEnum.Duplicata));
            comm = DBInnerJoinResolver.Resolve(comm, em.Configuration, criteria, movimentacao);
            var strSqlExec = comm.ToSQLString(em.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

            return DataUtils.ExecuteScalar<decimal>(em, strSqlExec);
        }
        
        /// <summary>
        /// Same criteria-driven query as GetSaldoTipoCartao, with Tipo fixed to Pix.
        /// </summary>
        public static decimal GetSaldoTipoPix(IEntityManager em, DetachedCriteria criteria)
        {
            var movimentacao = new RegistradoraMovimentacaoVW();
            var comm = DBQuery.Select()
                .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.IsNull,
                    DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => movimentacao.Saldo, movimentacao.TableAttribute.Name)),
                    DBConst.Decimal(0m)))
                .From(movimentacao)
                .Where(DBField.Field(() => movimentacao.Tipo), Compare.Equals,
                    DBConst.Int32(FaturamentoTipoEnum.Pix));
            comm = DBInnerJoinResolver.Resolve(comm, em.Configuration, criteria, movimentacao);
            var strSqlExec = comm.ToSQLString(em.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

            return DataUtils.ExecuteScalar<decimal>(em, strSqlExec);
        }
    }
}
