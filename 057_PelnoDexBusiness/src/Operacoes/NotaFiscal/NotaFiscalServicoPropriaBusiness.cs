/*
 * Creates a service invoice record ("nota fiscal de serviço própria") and reads totals from its
 * items. IniciarNotaServicoPropria first checks both dates and rejects a second note with the same
 * company, person, model, series and number. It then builds the note, copying the person's data
 * into the emitter fields, and saves a freshly generated Operacao followed by the note. The
 * overload without a manager opens one and wraps that work in a transaction; the overload taking
 * an IEntityManager lets a caller join its own transaction. Each Get* method opens a separate
 * manager and runs one aggregate query over the item table, filtered by the note's five key
 * fields.
 */
using System;
using System.Data;
using Veltatec.Base;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Servico.Propria;
using PelnoDex.Domain.Enums.NotaFiscal;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;

// ReSharper disable once CheckNamespace
namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    /// <summary>
    /// Static helpers with no fields, so calls share no state apart from the database itself.
    /// </summary>
    public static class NotaFiscalServicoPropriaBusiness
    {
        /// <summary>
        /// Self-contained entry point: it owns the manager's lifetime and the transaction, so the
        /// Operacao save and the note save commit together or not at all.
        /// </summary>
        public static NotaFiscalServicoPropriaVO IniciarNotaServicoPropria(NotaFiscalServicoPropriaArgs args)
        {
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    // The transaction is opened before delegating, because the overload below
                    // never begins, commits or rolls back on its own.
                    manager.BeginTransaction();
                    NotaFiscalServicoPropriaVO notaFiscalServicoPropria = IniciarNotaServicoPropria(manager, args);
                    manager.CommitTransaction();
                    return notaFiscalServicoPropria;
                }
                catch
                {
                    // Any failure, including the validation exceptions raised by the overload,
                    // rolls back both saves; the bare throw rethrows the original exception with
                    // its stack trace intact.
                    manager.RollbackTransaction();
                    throw;
                }
            }
        }


        /// <summary>
        /// Caller-managed variant: it saves through em but leaves transaction control to the
        /// caller, so the two saves are only atomic if em already has a transaction open.
        /// args.Pessoa must not be null, because its NomeRazao is read further down; args.Empresa
        /// and args.Modelo supply the lookup and the stored links.
        /// </summary>
        public static NotaFiscalServicoPropriaVO IniciarNotaServicoPropria(IEntityManager em,
            NotaFiscalServicoPropriaArgs args)
        {
            // Both dates are required up front so that the ToDateTime conversions below always
            // receive a value, and nothing is written when either date is missing.
            if (!args.DataEmissao.HasValue)
                throw new Exception("A data de emissão não pode ser vazia.");
            if (!args.DataLancamento.HasValue)
                throw new Exception("A data de lançamento não pode ser vazia.");

            // The empty instance exists only as the object the criteria lambdas below point at;
            // the query result then replaces it.
            var notaFiscalServicoPropria = new NotaFiscalServicoPropriaVO();


            // Looks for an existing note whose Empresa, Pessoa, Modelo, Serie and Numero all equal
            // the arguments, loading only Numero. A null result means no match; an object means
            // the key is already taken.
            notaFiscalServicoPropria =
                   EntityUtils.GetEntityByCriteria<NotaFiscalServicoPropriaVO>(em, notaFiscalServicoPropria,
                                ExpressionList.New(() => notaFiscalServicoPropria.Numero),
                                EntityUtils.GetCriteria(() => notaFiscalServicoPropria.Empresa.Id == args.Empresa.Id,
                                                        () => notaFiscalServicoPropria.Pessoa.Id == args.Pessoa.Id,
                                                        () => notaFiscalServicoPropria.Modelo.Id == args.Modelo.Id,
                                                        () => notaFiscalServicoPropria.Serie == args.Serie,
                                                        () => notaFiscalServicoPropria.Numero == args.Numero));

            // Duplicate guard. The message names emitter, model, series and number, but the match
            // above also requires the same company. For example, number 15 in series "1" for the
            // same person and model is accepted when the company differs.
            if (notaFiscalServicoPropria != null)
                throw new Exception(
                    "Já existe uma Nota Fiscal de Serviço Propria com o mesmo Emitente, Modelo, Série e Número.");

            // A new instance is created here because the lookup variable is null at this point.
            notaFiscalServicoPropria = new NotaFiscalServicoPropriaVO();
            notaFiscalServicoPropria.Numero = args.Numero;
            notaFiscalServicoPropria.Pessoa = args.Pessoa;
            notaFiscalServicoPropria.Modelo = args.Modelo;
            notaFiscalServicoPropria.Serie = args.Serie;
            notaFiscalServicoPropria.Empresa = args.Empresa;
            // Every new note receives its own Operacao, generated from the company and user in
            // args. It is saved together with the note at the end of this method.
            notaFiscalServicoPropria.Operacao = OperacaoBusiness.GerarOperacao(args.Empresa, args.Usuario, true);

            // Fixed description for the generated operation, set after GerarOperacao returns, so
            // it is the value that gets saved.
            notaFiscalServicoPropria.Operacao.Descricao = "Nota Fiscal Serviço Propria";
            notaFiscalServicoPropria.Observacoes = args.Observacoes;

            notaFiscalServicoPropria.Cfop = args.Cfop;
            // Safe to convert because HasValue was checked for both dates at the top of the
            // method.
            notaFiscalServicoPropria.DataEmissao = args.DataEmissao.ToDateTime();
            notaFiscalServicoPropria.DataLancamento = args.DataLancamento.ToDateTime();

            // The emitter fields are copied from the Pessoa as it stands during this call, so the
            // note stores those values rather than only a reference. Some of the assignments below
            // repeat the same copies with identical results; RgIe is set only through
            // EmitentePessoa.
            notaFiscalServicoPropria.EmitentePessoa = notaFiscalServicoPropria.Pessoa;
            notaFiscalServicoPropria.EmitenteNomeRazao = notaFiscalServicoPropria.Pessoa.NomeRazao;
            notaFiscalServicoPropria.EmitenteApelidoFantasia = notaFiscalServicoPropria.Pessoa.ApelidoFantasia;
            notaFiscalServicoPropria.EmitenteCpfCnpj = notaFiscalServicoPropria.Pessoa.CpfCnpj;
            notaFiscalServicoPropria.EmitentePessoa = notaFiscalServicoPropria.Pessoa;
            notaFiscalServicoPropria.EmitenteApelidoFantasia = notaFiscalServicoPropria.EmitentePessoa.ApelidoFantasia;
            notaFiscalServicoPropria.EmitenteNomeRazao = notaFiscalServicoPropria.EmitentePessoa.NomeRazao;
            notaFiscalServicoPropria.EmitenteCpfCnpj = notaFiscalServicoPropria.EmitentePessoa.CpfCnpj;
            notaFiscalServicoPropria.EmitenteRgIe = notaFiscalServicoPropria.EmitentePessoa.RgIe;
            notaFiscalServicoPropria.EmitenteNomeRazao = notaFiscalServicoPropria.EmitentePessoa.NomeRazao;
            // Both flags are set before saving: Persisted = true, and the note starts in the
            // Gerada state.
            notaFiscalServicoPropria.Persisted = true;
            notaFiscalServicoPropria.Estado = NotaFiscalServicoPropriaEstado.Gerada;

            // The Operacao is saved first, ahead of the note that references it. The same manager
            // then saves the note, and the returned object is the one that was saved.
            em.Save(notaFiscalServicoPropria.Operacao);
            em.Save(notaFiscalServicoPropria);
            return notaFiscalServicoPropria;
        }

        /// <summary>
        /// Sums IssqnValor over every item whose parent note matches this note's Numero, Serie,
        /// Modelo.Id, Pessoa.Id and Empresa.Id. COALESCE turns the SQL NULL from an empty sum into
        /// 0. For example, items of 10.50 and 4.50 give 15.00, and a note with no items gives 0.00
        /// instead of failing the decimal read. Modelo, Pessoa and Empresa must be non-null, since
        /// their Id values are read while the query is built.
        /// </summary>
        public static decimal GetTotalIssqn(NotaFiscalServicoPropriaVO notaFiscalServicoPropria)
        {
            // The query runs on a manager opened and disposed inside this call, not on any manager
            // or transaction held by the caller.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof (PelnoDexEntity)))
            {
                // The blank item instance only serves the field lambdas and supplies the table
                // name used to qualify each column in the WHERE clause.
                var notaFiscalServicoPropriaItem = new NotaFiscalServicoPropriaItemVO();
                var select = DBQuery.Select()
                    .Field(DBFunction.Function(Function.COALESCE, DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalServicoPropriaItem.IssqnValor)), DBConst.Decimal(0.00m)))
                    .From(notaFiscalServicoPropriaItem)
                    .WhereField(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Numero, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Numero))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Serie, Compare.EqualTo, DBConst.String(notaFiscalServicoPropria.Serie))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Modelo.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Modelo.Id))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Pessoa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Pessoa.Id))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Empresa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Empresa.Id));
                // The builder is turned into SQL text for this manager's database dialect, then
                // run as a single-value query.
                string sql = select.ToSQLString(em.DatabaseSqlBuilder(), false);
                return DataUtils.ExecuteScalar<decimal>(em, sql);
            }
        }

        /// <summary>
        /// Same query shape as GetTotalIssqn, summing PisValor instead. The result is 0 when no
        /// item matches.
        /// </summary>
        public static decimal GetTotalPis(NotaFiscalServicoPropriaVO notaFiscalServicoPropria)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof (PelnoDexEntity)))
            {
                var notaFiscalServicoPropriaItem = new NotaFiscalServicoPropriaItemVO();
                var select = DBQuery.Select()
                    .Field(DBFunction.Function(Function.COALESCE, DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalServicoPropriaItem.PisValor)), DBConst.Decimal(0.00m)))
                    .From(notaFiscalServicoPropriaItem)
                    .WhereField(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Numero, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Numero))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Serie, Compare.EqualTo, DBConst.String(notaFiscalServicoPropria.Serie))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Modelo.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Modelo.Id))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Pessoa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Pessoa.Id))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Empresa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Empresa.Id));
                // Rendered and run the same way as the other totals, in its own short-lived
                // manager.
                string sql = select.ToSQLString(em.DatabaseSqlBuilder(), false);
                return DataUtils.ExecuteScalar<decimal>(em, sql);
            }
        }

        /// <summary>
        /// Same query shape as GetTotalIssqn, summing CofinsValor. COALESCE makes a note with no
        /// items return 0 rather than NULL.
        /// </summary>
        public static decimal GetTotalCofins(NotaFiscalServicoPropriaVO notaFiscalServicoPropria)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof (PelnoDexEntity)))
            {
                var notaFiscalServicoPropriaItem = new NotaFiscalServicoPropriaItemVO();
                var select = DBQuery.Select()
                    .Field(DBFunction.Function(Function.COALESCE, DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalServicoPropriaItem.CofinsValor)), DBConst.Decimal(0.00m)))
                    .From(notaFiscalServicoPropriaItem)
                    .WhereField(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Numero, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Numero))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Serie, Compare.EqualTo, DBConst.String(notaFiscalServicoPropria.Serie))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Modelo.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Modelo.Id))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Pessoa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Pessoa.Id))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Empresa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Empresa.Id));
                // Returns the single decimal cell produced by the query above.
                string sql = select.ToSQLString(em.DatabaseSqlBuilder(), false);
                return DataUtils.ExecuteScalar<decimal>(em, sql);
            }
        }

        /// <summary>
        /// Sums ValorTotalBruto, the gross value of each matching item, using the same five-field
        /// filter and zero default as the other totals. For example, items of 100.00 and 250.00
        /// give 350.00.
        /// </summary>
        public static decimal GetTotalProdutos(NotaFiscalServicoPropriaVO notaFiscalServicoPropria)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof (PelnoDexEntity)))
            {
                var notaFiscalServicoPropriaItem = new NotaFiscalServicoPropriaItemVO();
                var select = DBQuery.Select()
                    .Field(DBFunction.Function(Function.COALESCE, DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalServicoPropriaItem.ValorTotalBruto)), DBConst.Decimal(0.00m)))
                    .From(notaFiscalServicoPropriaItem)
                    .WhereField(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Numero, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Numero))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Serie, Compare.EqualTo, DBConst.String(notaFiscalServicoPropria.Serie))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Modelo.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Modelo.Id))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Pessoa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Pessoa.Id))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Empresa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Empresa.Id));
                // The SQL is built and executed separately from the other totals, so each Get*
                // call opens its own database round trip.
                string sql = select.ToSQLString(em.DatabaseSqlBuilder(), false);
                return DataUtils.ExecuteScalar<decimal>(em, sql);
            }
        }

        /// <summary>
        /// Same query shape, summing DescontoValor over the matching items. A note without items
        /// yields 0.
        /// </summary>
        public static decimal GetTotalDesconto(NotaFiscalServicoPropriaVO notaFiscalServicoPropria)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof (PelnoDexEntity)))
            {
                var notaFiscalServicoPropriaItem = new NotaFiscalServicoPropriaItemVO();
                var select = DBQuery.Select()
                    .Field(DBFunction.Function(Function.COALESCE, DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalServicoPropriaItem.DescontoValor)), DBConst.Decimal(0.00m)))
                    .From(notaFiscalServicoPropriaItem)
                    .WhereField(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Numero, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Numero))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Serie, Compare.EqualTo, DBConst.String(notaFiscalServicoPropria.Serie))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Modelo.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Modelo.Id))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Pessoa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Pessoa.Id))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Empresa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Empresa.Id));
                // Returned as a decimal, with no rounding applied in this method.
                string sql = select.ToSQLString(em.DatabaseSqlBuilder(), false);
                return DataUtils.ExecuteScalar<decimal>(em, sql);
            }
        }

        /// <summary>
        /// Same query shape, summing OutrasDespesas over the matching items, with 0 when there are
        /// none.
        /// </summary>
        public static decimal GetTotalOutrasDespesas(NotaFiscalServicoPropriaVO notaFiscalServicoPropria)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof (PelnoDexEntity)))
            {
                var notaFiscalServicoPropriaItem = new NotaFiscalServicoPropriaItemVO();
                var select = DBQuery.Select()
                    .Field(DBFunction.Function(Function.COALESCE, DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalServicoPropriaItem.OutrasDespesas)), DBConst.Decimal(0.00m)))
                    .From(notaFiscalServicoPropriaItem)
                    .WhereField(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Numero, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Numero))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Serie, Compare.EqualTo, DBConst.String(notaFiscalServicoPropria.Serie))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Modelo.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Modelo.Id))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Pessoa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Pessoa.Id))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Empresa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Empresa.Id));
                // Rendered and run like the other totals, each inside its own manager.
                string sql = select.ToSQLString(em.DatabaseSqlBuilder(), false);
                return DataUtils.ExecuteScalar<decimal>(em, sql);
            }
        }

        /// <summary>
        /// Counts matching items by their Id, using the same five-field filter. No COALESCE is
        /// needed here, because COUNT returns 0 rather than NULL when no rows match; for example, a
        /// note with three items returns 3.
        /// </summary>
        public static int GetProdutosCount(NotaFiscalServicoPropriaVO notaFiscalServicoPropria)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof (PelnoDexEntity)))
            {
                var notaFiscalServicoPropriaItem = new NotaFiscalServicoPropriaItemVO();
                var select = DBQuery.Select()
                    .Field(DBAggregate.Aggregate(AggregateFunction.COUNT, DBField.Field(() => notaFiscalServicoPropriaItem.Id)))
                    .From(notaFiscalServicoPropriaItem)
                    .WhereField(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Numero, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Numero))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Serie, Compare.EqualTo, DBConst.String(notaFiscalServicoPropria.Serie))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Modelo.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Modelo.Id))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Pessoa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Pessoa.Id))
                        .AndWhere(notaFiscalServicoPropriaItem.TableAttribute.Name, () => notaFiscalServicoPropriaItem.NotaFiscalServicoPropria.Empresa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoPropria.Empresa.Id));
                string sql = select.ToSQLString(em.DatabaseSqlBuilder(), false);
                // Read as an int, unlike the decimal totals above.
                return DataUtils.ExecuteScalar<int>(em, sql);
            }
        }
    }
}
