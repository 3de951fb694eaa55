/*
 * Creates gas invoice records and computes per-invoice totals from their product items. The first
 * IniciarNotaGas overload runs the second inside its own transaction. The second checks the dates,
 * rejects a duplicate key (company, person, model, series, number), fills the record from the
 * arguments, creates a new Operacao, and saves the operation and then the invoice. The ten
 * aggregate methods each open their own entity manager, so they don't join any transaction a
 * caller holds open. Each builds one SELECT over the product item table, filtered by the same five
 * key fields, and reads the single result as a scalar.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Gas;
using PelnoDex.Domain.Enums.NotaFiscal;
using System;
using System.Linq;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    /// <summary>
    /// Stateless helper: every method is static and receives what it needs through its parameters,
    /// so calls don't depend on each other's order.
    /// </summary>
    public static class NotaFiscalGasBusiness
    {
        #region Iniciar
        /// <summary>
        /// Convenience entry point for callers without an entity manager; it creates one, runs the
        /// work in a transaction and returns the saved invoice.
        /// </summary>
        public static NotaFiscalGasVO IniciarNotaGas(NotaFiscalGasArgs args)
        {
            NotaFiscalGasVO input;
            // The using block disposes the manager on both the success and the exception path,
            // after commit or rollback has run.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    // The duplicate lookup and both saves run in one transaction, so the operation
                    // and the invoice are committed together or not at all.
                    em.BeginTransaction();
                    input = IniciarNotaGas(em, args);
                    em.CommitTransaction();
                }
                catch
                {
                    // Any exception, including the validation and duplicate errors thrown by the
                    // inner overload, undoes the saves. The bare throw then rethrows the original
                    // exception to the caller.
                    em.RollbackTransaction();
                    throw;
                }
            }
            return input;
        }

        /// <summary>
        /// Works in the caller's manager and transaction and doesn't commit. args.Empresa,
        /// args.Pessoa and args.Modelo must be non-null, because their Id is read in the lookup.
        /// args.Pessoa is also dereferenced for the emitter fields.
        /// </summary>
        public static NotaFiscalGasVO IniciarNotaGas(IEntityManager em, NotaFiscalGasArgs args)
        {
            // Only the two dates are checked up front; any other missing argument fails later with
            // whatever error the lookup or save raises.
            if (args.DataEmissao == null)
            {
                throw new Exception("A data de emissão não pode ser vazia.");
            }

            if (args.DataLancamento == null)
            {
                throw new Exception("A data de lançamento não pode ser vazia.");
            }

            NotaFiscalGasVO notaFiscalGas = new NotaFiscalGasVO();
            // Looks for an existing invoice with the same company, person, model, series and
            // number. The code expects null when none matches, and any non-null result is treated
            // as a duplicate.
            notaFiscalGas = EntityUtils.GetEntityByCriteria(em, notaFiscalGas, ExpressionList.New(() => notaFiscalGas.Numero),
                EntityUtils.GetCriteria(
                    () => notaFiscalGas.Empresa.Id == args.Empresa.Id,
                    () => notaFiscalGas.Pessoa.Id == args.Pessoa.Id,
                    () => notaFiscalGas.Modelo.Id == args.Modelo.Id,
                    () => notaFiscalGas.Serie == args.Serie,
                    () => notaFiscalGas.Numero == args.Numero
                ));

            // A match means this five-field key is already taken, so creation stops here before
            // anything is saved.
            if (notaFiscalGas != null)
            {
                throw new Exception("Já existe uma Nota Fiscal de Gás com o mesmo Emitente, Modelo, Série e Número.");
            }

            // A new instance is needed because the variable held the lookup result, which is null
            // at this point.
            notaFiscalGas = new NotaFiscalGasVO();
            notaFiscalGas.Numero = args.Numero;
            notaFiscalGas.Pessoa = args.Pessoa;
            notaFiscalGas.Modelo = args.Modelo;
            notaFiscalGas.Serie = args.Serie;
            notaFiscalGas.Empresa = args.Empresa;
            // Each invoice gets its own freshly generated operation for the same company and user;
            // its description is set right after.
            notaFiscalGas.Operacao = OperacaoBusiness.GerarOperacao(args.Empresa, args.Usuario, true);
            notaFiscalGas.Operacao.Descricao = "Nota Fiscal Gás";
            notaFiscalGas.Observacoes = args.Observacoes;
            notaFiscalGas.NumeroCliente = args.NumeroCliente;
            notaFiscalGas.Cfop = args.Cfop;

            notaFiscalGas.CodigoConsumoGas = args.CodigoConsumoGas;

            // Both dates were confirmed non-null above, so the conversions here run only on
            // present values.
            notaFiscalGas.DataEmissao = args.DataEmissao.ToDateTime();
            notaFiscalGas.DataLancamento = args.DataLancamento.ToDateTime();

            // The emitter fields are filled from the chosen Pessoa at creation time, so the
            // invoice carries the name, trade name, CPF/CNPJ and RG/IE values the person had when
            // the note was started.
            notaFiscalGas.EmitentePessoa = notaFiscalGas.Pessoa;
            notaFiscalGas.EmitenteNomeRazao = notaFiscalGas.Pessoa.NomeRazao;
            notaFiscalGas.EmitenteApelidoFantasia = notaFiscalGas.Pessoa.ApelidoFantasia;
            notaFiscalGas.EmitenteCpfCnpj = notaFiscalGas.Pessoa.CpfCnpj;
            notaFiscalGas.EmitentePessoa = notaFiscalGas.Pessoa;
            notaFiscalGas.EmitenteApelidoFantasia = notaFiscalGas.EmitentePessoa.ApelidoFantasia;
            notaFiscalGas.EmitenteNomeRazao = notaFiscalGas.EmitentePessoa.NomeRazao;
            notaFiscalGas.EmitenteCpfCnpj = notaFiscalGas.EmitentePessoa.CpfCnpj;
            notaFiscalGas.EmitenteRgIe = notaFiscalGas.EmitentePessoa.RgIe;
            notaFiscalGas.EmitenteNomeRazao = notaFiscalGas.EmitentePessoa.NomeRazao;

            notaFiscalGas.Persisted = true;

            // New invoices start as Incompleta; items and totals are added afterwards.
            notaFiscalGas.Estado = NotaFiscalGasEstado.Incompleta;

            // The operation is saved before the invoice that references it, so the invoice row
            // points to an operation that already exists in the same transaction.
            em.Save(notaFiscalGas.Operacao);
            em.Save(notaFiscalGas);

            return notaFiscalGas;
        }

        #endregion

        #region Baseados no Calculo

        /// <summary>
        /// Sums BaseCalculoIcms over the invoice's product items. For example, items with bases
        /// 100.00 and 50.50 return 150.50. COALESCE(SUM, 0) makes an invoice with no items return 0
        /// instead of a database null.
        /// </summary>
        public static decimal GetTotalBaseIcms(NotaFiscalGasVO notaFiscalGas)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // This empty item is not saved; it only supplies the table name and the field
                // expressions for the query builder.
                NotaFiscalGasProdutoItemVO notaFiscalGasItem = new NotaFiscalGasProdutoItemVO();

                // Items are matched by the invoice's five key fields rather than by an id, so
                // notaFiscalGas.Modelo, Pessoa and Empresa must be non-null. Its Numero and Serie
                // must equal what was stored on the items.
                var select = DBQuery.Select()
                    .Field(DBFunction.Function(Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalGasItem.BaseCalculoIcms)), DBConst.Decimal(0)))
                    .From(notaFiscalGasItem)
                    .WhereField(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Numero, Compare.Equal, DBConst.Int32(notaFiscalGas.Numero))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Serie, Compare.Equal, DBConst.String(notaFiscalGas.Serie))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Modelo.Id))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Pessoa.Id))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Empresa.Id));

                // The query is turned into SQL text for this manager's database dialect before it
                // runs.
                var query = select.ToSQLString(em.DatabaseSqlBuilder(), false);

                // The result is read as a decimal; the COALESCE above means there is always a
                // numeric value to convert.
                return DataUtils.ExecuteScalar<decimal>(em, query);
            }
        }

        /// <summary>
        /// Sums IcmsValor over the invoice's items with the same five-field filter. An invoice with
        /// no items gives 0; items of 18.00 and 9.00 give 27.00.
        /// </summary>
        public static decimal GetTotalIcms(NotaFiscalGasVO notaFiscalGas)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // A template instance only, used for the table name and field paths.
                NotaFiscalGasProdutoItemVO notaFiscalGasItem = new NotaFiscalGasProdutoItemVO();

                var select = DBQuery.Select()
                    .Field(DBFunction.Function(Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalGasItem.IcmsValor)), DBConst.Decimal(0)))
                    .From(notaFiscalGasItem)
                    .WhereField(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Numero, Compare.Equal, DBConst.Int32(notaFiscalGas.Numero))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Serie, Compare.Equal, DBConst.String(notaFiscalGas.Serie))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Modelo.Id))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Pessoa.Id))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Empresa.Id));

                var query = select.ToSQLString(em.DatabaseSqlBuilder(), false);

                return DataUtils.ExecuteScalar<decimal>(em, query);
            }
        }

        /// <summary>
        /// Sums BaseCalculoPis over the invoice's items. It opens its own manager, so a total that
        /// includes items not yet committed by another manager may not reflect them, depending on
        /// the database's isolation.
        /// </summary>
        public static decimal GetTotalBasePis(NotaFiscalGasVO notaFiscalGas)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // A template instance only; the name differs from the other methods but it plays
                // the same role.
                NotaFiscalGasProdutoItemVO notaFiscalGasProdutoItem = new NotaFiscalGasProdutoItemVO();

                var select = DBQuery.Select()
                    .Field(DBFunction.Function(Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalGasProdutoItem.BaseCalculoPis)), DBConst.Decimal(0)))
                    .From(notaFiscalGasProdutoItem)
                    .WhereField(notaFiscalGasProdutoItem.TableAttribute.Name, () => notaFiscalGasProdutoItem.NotaFiscalGas.Numero, Compare.Equal, DBConst.Int32(notaFiscalGas.Numero))
                    .AndWhere(notaFiscalGasProdutoItem.TableAttribute.Name, () => notaFiscalGasProdutoItem.NotaFiscalGas.Serie, Compare.Equal, DBConst.String(notaFiscalGas.Serie))
                    .AndWhere(notaFiscalGasProdutoItem.TableAttribute.Name, () => notaFiscalGasProdutoItem.NotaFiscalGas.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Modelo.Id))
                    .AndWhere(notaFiscalGasProdutoItem.TableAttribute.Name, () => notaFiscalGasProdutoItem.NotaFiscalGas.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Pessoa.Id))
                    .AndWhere(notaFiscalGasProdutoItem.TableAttribute.Name, () => notaFiscalGasProdutoItem.NotaFiscalGas.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Empresa.Id));

                var query = select.ToSQLString(em.DatabaseSqlBuilder(), false);

                return DataUtils.ExecuteScalar<decimal>(em, query);
            }
        }

        /// <summary>
        /// Sums PisValor over the invoice's items. Like the other sums, it falls back to 0 when no
        /// item matches the five key fields.
        /// </summary>
        public static decimal GetTotalPis(NotaFiscalGasVO notaFiscalGas)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // A template instance only, used for the table and field names.
                NotaFiscalGasProdutoItemVO notaFiscalGasItem = new NotaFiscalGasProdutoItemVO();

                var select = DBQuery.Select()
                    .Field(DBFunction.Function(Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalGasItem.PisValor)), DBConst.Decimal(0)))
                    .From(notaFiscalGasItem)
                    .WhereField(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Numero, Compare.Equal, DBConst.Int32(notaFiscalGas.Numero))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Serie, Compare.Equal, DBConst.String(notaFiscalGas.Serie))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Modelo.Id))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Pessoa.Id))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Empresa.Id));

                var query = select.ToSQLString(em.DatabaseSqlBuilder(), false);

                return DataUtils.ExecuteScalar<decimal>(em, query);
            }
        }

        /// <summary>
        /// Sums BaseCalculoCofins over the invoice's items. For example, bases of 200.00 and 0.00
        /// give 200.00.
        /// </summary>
        public static decimal GetTotalBaseCofins(NotaFiscalGasVO notaFiscalGas)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // A template instance only, used for the table and field names.
                NotaFiscalGasProdutoItemVO notaFiscalGasProdutoItem = new NotaFiscalGasProdutoItemVO();

                var select = DBQuery.Select()
                    .Field(DBFunction.Function(Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalGasProdutoItem.BaseCalculoCofins)), DBConst.Decimal(0)))
                    .From(notaFiscalGasProdutoItem)
                    .WhereField(notaFiscalGasProdutoItem.TableAttribute.Name, () => notaFiscalGasProdutoItem.NotaFiscalGas.Numero, Compare.Equal, DBConst.Int32(notaFiscalGas.Numero))
                    .AndWhere(notaFiscalGasProdutoItem.TableAttribute.Name, () => notaFiscalGasProdutoItem.NotaFiscalGas.Serie, Compare.Equal, DBConst.String(notaFiscalGas.Serie))
                    .AndWhere(notaFiscalGasProdutoItem.TableAttribute.Name, () => notaFiscalGasProdutoItem.NotaFiscalGas.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Modelo.Id))
                    .AndWhere(notaFiscalGasProdutoItem.TableAttribute.Name, () => notaFiscalGasProdutoItem.NotaFiscalGas.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Pessoa.Id))
                    .AndWhere(notaFiscalGasProdutoItem.TableAttribute.Name, () => notaFiscalGasProdutoItem.NotaFiscalGas.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Empresa.Id));

                var query = select.ToSQLString(em.DatabaseSqlBuilder(), false);

                return DataUtils.ExecuteScalar<decimal>(em, query);
            }
        }

        /// <summary>
        /// Sums CofinsValor over the invoice's items, with COALESCE to 0 when the invoice has no
        /// items yet.
        /// </summary>
        public static decimal GetTotalCofins(NotaFiscalGasVO notaFiscalGas)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // A template instance only, used for the table and field names.
                NotaFiscalGasProdutoItemVO notaFiscalGasItem = new NotaFiscalGasProdutoItemVO();

                var select = DBQuery.Select()
                    .Field(DBFunction.Function(Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalGasItem.CofinsValor)), DBConst.Decimal(0)))
                    .From(notaFiscalGasItem)
                    .WhereField(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Numero, Compare.Equal, DBConst.Int32(notaFiscalGas.Numero))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Serie, Compare.Equal, DBConst.String(notaFiscalGas.Serie))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Modelo.Id))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Pessoa.Id))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Empresa.Id));

                var query = select.ToSQLString(em.DatabaseSqlBuilder(), false);

                return DataUtils.ExecuteScalar<decimal>(em, query);
            }
        }

        /// <summary>
        /// Sums ValorTotalBruto, the gross value of each item, across the invoice. For example,
        /// items of 30.00 and 70.00 give 100.00. No discount or other expense is subtracted or
        /// added here; those come from the two methods below.
        /// </summary>
        public static decimal GetTotalProdutos(NotaFiscalGasVO notaFiscalGas)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // A template instance only, used for the table and field names.
                NotaFiscalGasProdutoItemVO notaFiscalGasItem = new NotaFiscalGasProdutoItemVO();

                var select = DBQuery.Select()
                    .Field(DBFunction.Function(Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalGasItem.ValorTotalBruto)), DBConst.Decimal(0)))
                    .From(notaFiscalGasItem)
                    .WhereField(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Numero, Compare.Equal, DBConst.Int32(notaFiscalGas.Numero))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Serie, Compare.Equal, DBConst.String(notaFiscalGas.Serie))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Modelo.Id))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Pessoa.Id))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Empresa.Id));

                var query = select.ToSQLString(em.DatabaseSqlBuilder(), false);

                return DataUtils.ExecuteScalar<decimal>(em, query);
            }
        }

        /// <summary>
        /// Sums DescontoValor across the invoice's items; an invoice without items or without
        /// discounts gives 0.
        /// </summary>
        public static decimal GetTotalDesconto(NotaFiscalGasVO notaFiscalGas)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // A template instance only, used for the table and field names.
                NotaFiscalGasProdutoItemVO notaFiscalGasItem = new NotaFiscalGasProdutoItemVO();

                var select = DBQuery.Select()
                    .Field(DBFunction.Function(Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalGasItem.DescontoValor)), DBConst.Decimal(0)))
                    .From(notaFiscalGasItem)
                    .WhereField(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Numero, Compare.Equal, DBConst.Int32(notaFiscalGas.Numero))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Serie, Compare.Equal, DBConst.String(notaFiscalGas.Serie))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Modelo.Id))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Pessoa.Id))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Empresa.Id));

                var query = select.ToSQLString(em.DatabaseSqlBuilder(), false);

                return DataUtils.ExecuteScalar<decimal>(em, query);
            }
        }

        /// <summary>
        /// Sums OutrasDespesas across the invoice's items, with the same five-field filter and 0
        /// when nothing matches.
        /// </summary>
        public static decimal GetTotalOutrasDespesas(NotaFiscalGasVO notaFiscalGas)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // A template instance only, used for the table and field names.
                NotaFiscalGasProdutoItemVO notaFiscalGasItem = new NotaFiscalGasProdutoItemVO();

                var select = DBQuery.Select()
                    .Field(DBFunction.Function(Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalGasItem.OutrasDespesas)), DBConst.Decimal(0)))
                    .From(notaFiscalGasItem)
                    .WhereField(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Numero, Compare.Equal, DBConst.Int32(notaFiscalGas.Numero))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Serie, Compare.Equal, DBConst.String(notaFiscalGas.Serie))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Modelo.Id))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Pessoa.Id))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Empresa.Id));

                var query = select.ToSQLString(em.DatabaseSqlBuilder(), false);

                return DataUtils.ExecuteScalar<decimal>(em, query);
            }
        }

        /// <summary>
        /// Counts the invoice's product items by Id. No COALESCE is needed because COUNT returns 0
        /// for an empty match; for example, an invoice with three items returns 3.
        /// </summary>
        public static int GetProdutosCount(NotaFiscalGasVO notaFiscalGas)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // A template instance only, used for the table and field names.
                NotaFiscalGasProdutoItemVO notaFiscalGasItem = new NotaFiscalGasProdutoItemVO();

                var select = DBQuery.Select()
                    .Field(DBAggregate.Aggregate(AggregateFunction.Count, DBField.Field(() => notaFiscalGasItem.Id)))
                    .From(notaFiscalGasItem)
                    .WhereField(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Numero, Compare.Equal, DBConst.Int32(notaFiscalGas.Numero))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Serie, Compare.Equal, DBConst.String(notaFiscalGas.Serie))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Modelo.Id))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Pessoa.Id))
                    .AndWhere(notaFiscalGasItem.TableAttribute.Name, () => notaFiscalGasItem.NotaFiscalGas.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalGas.Empresa.Id));

                var query = select.ToSQLString(em.DatabaseSqlBuilder(), false);

                // The count is read as an int, unlike the sums above, which are read as decimal.
                return DataUtils.ExecuteScalar<int>(em, query);
            }
        }
        #endregion
    }
}
