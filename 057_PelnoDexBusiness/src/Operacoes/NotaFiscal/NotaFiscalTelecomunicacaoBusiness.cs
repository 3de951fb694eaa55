/*
 * Creates telecommunication invoice records and computes totals over their product items. The
 * one-argument IniciarNotaTelecomunicacao opens an entity manager and a transaction, hands the
 * work to the overload that takes a manager, and then commits, or rolls back and rethrows. That
 * overload checks the dates and rejects a duplicate key. It builds the record with a new Operacao
 * and a copy of the issuer's data, then saves the Operacao and the invoice through the caller's
 * manager. Each total method opens its own manager and runs one scalar SQL query over the item
 * rows whose invoice matches the given invoice's five key fields. None of the methods keep any
 * state between calls.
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
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Telecomunicacao;
using PelnoDex.Domain.Enums.NotaFiscal;
using System;
using System.Linq;


namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    /// <summary>
    /// Holds only static methods and no fields. Each call gets its data through its arguments or
    /// from a manager it opens itself.
    /// </summary>
    public class NotaFiscalTelecomunicacaoBusiness 
    {
        /// <summary>
        /// Entry point for when no transaction is open yet. If any step fails, the transaction is
        /// rolled back and the same exception goes to the caller, so neither the Operacao nor the
        /// invoice stays saved. Callers that already hold a manager should use the overload that
        /// takes em, so its saves join their transaction.
        /// </summary>
        public static NotaFiscalTelecomunicacaoVO IniciarNotaTelecomunicacao(NotaFiscalTelecomunicacaoArgs args)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    // The transaction starts before the duplicate lookup, so the lookup and both
                    // saves in the inner overload run inside one transaction on this manager.
                    em.BeginTransaction();

                    NotaFiscalTelecomunicacaoVO notaFiscalTelecomunicacao = IniciarNotaTelecomunicacao(em, args);

                    // Commit happens only after the inner method has returned, which means both
                    // the Operacao and the invoice were passed to Save without an exception.
                    em.CommitTransaction();

                    return notaFiscalTelecomunicacao;
                }
                catch (Exception)
                {
                    // Rollback discards whatever the inner method saved before it threw, for
                    // example an Operacao saved just before the invoice save failed.
                    em.RollbackTransaction();
                    // A bare throw rethrows the caught exception with its original stack trace, so
                    // callers see the validation message or the database error unchanged.
                    throw;
                }

            }
        }

        /// <summary>
        /// Does not begin, commit or roll back anything; it relies on the caller's em and whatever
        /// transaction it holds. args.Pessoa must be non-null because its fields are read directly
        /// further down. A validation failure throws a plain Exception carrying a Portuguese
        /// message.
        /// </summary>
        public static NotaFiscalTelecomunicacaoVO IniciarNotaTelecomunicacao(IEntityManager em, NotaFiscalTelecomunicacaoArgs args)
        {
            // Both dates are checked before any query runs, so a missing date fails without
            // touching the database.
            if (!args.DataEmissao.HasValue)
                throw new Exception("A data de emissão não pode ser vazia.");

            if (!args.DataLancamento.HasValue)
                throw new Exception("A data de lançamento não pode ser vazia.");

            // This instance is only a template for the lookup: its properties appear in the
            // selected field list and in the criteria lambdas. The lookup result then replaces it,
            // null when no row matches. Only Numero is selected, because only whether a row exists
            // matters here.
            NotaFiscalTelecomunicacaoVO notaFiscalTelecomunicacao = new NotaFiscalTelecomunicacaoVO();
            // The match uses five fields: Empresa.Id, Pessoa.Id, Modelo.Id, Serie and Numero. For
            // example, company 1, person 7, model 3, series "1" and number 100 is rejected if that
            // exact combination is already stored, but number 101 passes. Every total method below
            // filters items on the same five fields.
            notaFiscalTelecomunicacao = EntityUtils.GetEntityByCriteria(em, notaFiscalTelecomunicacao, ExpressionList.New(() => notaFiscalTelecomunicacao.Numero), EntityUtils.GetCriteria(() => notaFiscalTelecomunicacao.Empresa.Id == args.Empresa.Id, () => notaFiscalTelecomunicacao.Pessoa.Id == args.Pessoa.Id, () => notaFiscalTelecomunicacao.Modelo.Id == args.Modelo.Id, () => notaFiscalTelecomunicacao.Serie == args.Serie, () => notaFiscalTelecomunicacao.Numero == args.Numero));

            // A non-null result means the key is taken. The message refers to the issuer, which is
            // the Pessoa, since that is what the issuer fields are copied from below.
            if (notaFiscalTelecomunicacao != null)
                throw new Exception("Já existe uma Nota Fiscal de Telecomunicação com o mesmo Emitente, Modelo, Série e Número.");

            // A fresh instance is needed because the variable is null at this point after a
            // successful check.
            notaFiscalTelecomunicacao = new NotaFiscalTelecomunicacaoVO();
            // The five key fields are copied from args as they are, so the saved record carries
            // exactly the values the duplicate check just tested.
            notaFiscalTelecomunicacao.Numero = args.Numero;
            notaFiscalTelecomunicacao.Pessoa = args.Pessoa;
            notaFiscalTelecomunicacao.Modelo = args.Modelo;
            notaFiscalTelecomunicacao.Serie = args.Serie;
            notaFiscalTelecomunicacao.Empresa = args.Empresa;

            // Every new invoice gets its own Operacao built from the company and user. It is saved
            // just before the invoice at the end of this method, through the same em.
            notaFiscalTelecomunicacao.Operacao = OperacaoBusiness.GerarOperacao(args.Empresa, args.Usuario, true);
            // Fixed description text for the Operacao created here.
            notaFiscalTelecomunicacao.Operacao.Descricao = "Nota Fiscal Telecomunicação";

            notaFiscalTelecomunicacao.TipoAssinanteTelecomunicacao = args.TipoAssinanteTelecomunicacao;
            notaFiscalTelecomunicacao.Observacoes = args.Observacoes;
            notaFiscalTelecomunicacao.NumeroCliente = args.NumeroCliente;
            notaFiscalTelecomunicacao.Cfop = args.Cfop;

            // Both nullable dates were checked for a value at the top, so the conversion receives
            // a value.
            notaFiscalTelecomunicacao.DataEmissao = args.DataEmissao.ToDateTime();
            notaFiscalTelecomunicacao.DataLancamento = args.DataLancamento.ToDateTime();

            // The issuer fields copy the Pessoa's name, trade name, CPF/CNPJ and RG/IE onto the
            // invoice as separate values. The invoice therefore holds the text that was current at
            // creation. Issuer RG/IE is set only in the second group of assignments.
            notaFiscalTelecomunicacao.EmitentePessoa = notaFiscalTelecomunicacao.Pessoa;
            notaFiscalTelecomunicacao.EmitenteNomeRazao = notaFiscalTelecomunicacao.Pessoa.NomeRazao;
            notaFiscalTelecomunicacao.EmitenteApelidoFantasia = notaFiscalTelecomunicacao.Pessoa.ApelidoFantasia;
            notaFiscalTelecomunicacao.EmitenteCpfCnpj = notaFiscalTelecomunicacao.Pessoa.CpfCnpj;

            notaFiscalTelecomunicacao.EmitentePessoa = notaFiscalTelecomunicacao.Pessoa;

            notaFiscalTelecomunicacao.EmitenteApelidoFantasia = notaFiscalTelecomunicacao.EmitentePessoa.ApelidoFantasia;
            notaFiscalTelecomunicacao.EmitenteNomeRazao = notaFiscalTelecomunicacao.EmitentePessoa.NomeRazao;
            notaFiscalTelecomunicacao.EmitenteCpfCnpj = notaFiscalTelecomunicacao.EmitentePessoa.CpfCnpj;
            notaFiscalTelecomunicacao.EmitenteRgIe = notaFiscalTelecomunicacao.EmitentePessoa.RgIe;
            notaFiscalTelecomunicacao.EmitenteNomeRazao = notaFiscalTelecomunicacao.EmitentePessoa.NomeRazao;

            // Persisted is set on the invoice before it is saved. The Operacao's flag is not set
            // in this method.
            notaFiscalTelecomunicacao.Persisted = true;
            // A new invoice always starts in the Incompleta state.
            notaFiscalTelecomunicacao.Estado = NotaFiscalTelecomunicacaoEstado.Incompleta;

            // The Operacao is saved before the invoice that refers to it. Both saves go through
            // em, so they commit or roll back with the caller's transaction.
            em.Save(notaFiscalTelecomunicacao.Operacao);
            em.Save(notaFiscalTelecomunicacao);

            // The caller receives the same instance that was passed to Save.
            return notaFiscalTelecomunicacao;
        }

        // TOTAIS /////////////////////////

        public static decimal GetTotalBaseIcms(NotaFiscalTelecomunicacaoVO notaFiscalTelecomunicacao)
        {
            // Each total method opens its own manager and begins no transaction. It does not share
            // the manager of an open IniciarNotaTelecomunicacao call.
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // This item instance is not a stored row. The query builder reads its table name
                // and the property paths in the lambdas to build the SQL.
                NotaFiscalTelecomunicacaoProdutoItemVO notaFiscalTelecomunicacaoItem = new NotaFiscalTelecomunicacaoProdutoItemVO();

                // Sums BaseCalculoIcms wrapped in COALESCE with 0, because SUM over no rows gives
                // NULL. Items with 100.00 and 50.50 give 150.50, and an invoice with no items
                // gives 0. Numero, Modelo.Id, Pessoa.Id and Empresa.Id are read straight from the
                // argument, so Modelo, Pessoa and Empresa must be non-null.
                DBSelectQuery select = DBQuery.Select().

                    Field(DBFunction.Function(Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalTelecomunicacaoItem.BaseCalculoIcms)), DBConst.Decimal(0M))).
                        From(notaFiscalTelecomunicacaoItem).WhereField(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Numero, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Numero)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Serie, Compare.Equal, DBConst.String(notaFiscalTelecomunicacao.Serie)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Modelo.Id)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Pessoa.Id)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Empresa.Id));

                // The query is rendered to SQL text with the manager's own database builder, so
                // the text follows that database's syntax.
                string sqlSelect = select.ToSQLString(manager.DatabaseSqlBuilder());

                // COALESCE guarantees one non-null value, so the result converts to decimal even
                // when the invoice has no items.
                return DataUtils.ExecuteScalar<decimal>(manager, sqlSelect);
            }
        }

        /// <summary>
        /// Same query shape and key filter as GetTotalBaseIcms, but sums IcmsValor, the per-item
        /// ICMS amount, instead of its base.
        /// </summary>
        public static decimal GetTotalIcms(NotaFiscalTelecomunicacaoVO notaFiscalTelecomunicacao)
        {
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                NotaFiscalTelecomunicacaoProdutoItemVO notaFiscalTelecomunicacaoItem = new NotaFiscalTelecomunicacaoProdutoItemVO();

                // For items with IcmsValor 18.00 and 9.00 the result is 27.00. With no items,
                // COALESCE yields 0.
                DBSelectQuery select = DBQuery.Select().
                    Field(DBFunction.Function(Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalTelecomunicacaoItem.IcmsValor)), DBConst.Decimal(0M))).
                        From(notaFiscalTelecomunicacaoItem).WhereField(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Numero, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Numero)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Serie, Compare.Equal, DBConst.String(notaFiscalTelecomunicacao.Serie)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Modelo.Id)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Pessoa.Id)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Empresa.Id));

                string sqlSelect = select.ToSQLString(manager.DatabaseSqlBuilder());

                return DataUtils.ExecuteScalar<decimal>(manager, sqlSelect);
            }
        }

        /// <summary>
        /// Sums BaseCalculoPis over the invoice's items, using the same five-field filter and its
        /// own manager.
        /// </summary>
        public static decimal GetTotalBasePis(NotaFiscalTelecomunicacaoVO notaFiscalTelecomunicacao)
        {
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                NotaFiscalTelecomunicacaoProdutoItemVO notaFiscalTelecomunicacaoItem = new NotaFiscalTelecomunicacaoProdutoItemVO();

                // COALESCE to 0 covers an invoice with no items, where SUM would give NULL.
                DBSelectQuery select = DBQuery.Select().

                    Field(DBFunction.Function(Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalTelecomunicacaoItem.BaseCalculoPis)), DBConst.Decimal(0M))).
                        From(notaFiscalTelecomunicacaoItem).WhereField(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Numero, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Numero)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Serie, Compare.Equal, DBConst.String(notaFiscalTelecomunicacao.Serie)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Modelo.Id)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Pessoa.Id)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Empresa.Id));

                string sqlSelect = select.ToSQLString(manager.DatabaseSqlBuilder());

                return DataUtils.ExecuteScalar<decimal>(manager, sqlSelect);
            }
        }

        /// <summary>
        /// Sums PisValor, the PIS amount per item, the same way the other totals do.
        /// </summary>
        public static decimal GetTotalPis(NotaFiscalTelecomunicacaoVO notaFiscalTelecomunicacao)
        {
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                NotaFiscalTelecomunicacaoProdutoItemVO notaFiscalTelecomunicacaoItem = new NotaFiscalTelecomunicacaoProdutoItemVO();

                // An invoice with items 1.65 and 0.35 gives 2.00. With no items, 0.
                DBSelectQuery select = DBQuery.Select().
                        Field(DBFunction.Function(Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalTelecomunicacaoItem.PisValor)), DBConst.Decimal(0M))).
                            From(notaFiscalTelecomunicacaoItem).WhereField(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Numero, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Numero)).
                            AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Serie, Compare.Equal, DBConst.String(notaFiscalTelecomunicacao.Serie)).
                            AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Modelo.Id)).
                            AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Pessoa.Id)).
                            AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Empresa.Id));

                string sqlSelect = select.ToSQLString(manager.DatabaseSqlBuilder());

                return DataUtils.ExecuteScalar<decimal>(manager, sqlSelect);
            }
        }

        /// <summary>
        /// Sums BaseCalculoCofins over the invoice's items with the same key filter.
        /// </summary>
        public static decimal GetTotalBaseCofins(NotaFiscalTelecomunicacaoVO notaFiscalTelecomunicacao)
        {
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                NotaFiscalTelecomunicacaoProdutoItemVO notaFiscalTelecomunicacaoItem = new NotaFiscalTelecomunicacaoProdutoItemVO();

                // Empty item sets return 0 through COALESCE rather than NULL.
                DBSelectQuery select = DBQuery.Select().

                    Field(DBFunction.Function(Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalTelecomunicacaoItem.BaseCalculoCofins)), DBConst.Decimal(0M))).
                        From(notaFiscalTelecomunicacaoItem).WhereField(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Numero, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Numero)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Serie, Compare.Equal, DBConst.String(notaFiscalTelecomunicacao.Serie)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Modelo.Id)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Pessoa.Id)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Empresa.Id));

                string sqlSelect = select.ToSQLString(manager.DatabaseSqlBuilder());

                return DataUtils.ExecuteScalar<decimal>(manager, sqlSelect);
            }
        }

        /// <summary>
        /// Sums CofinsValor, the COFINS amount per item.
        /// </summary>
        public static decimal GetTotalCofins(NotaFiscalTelecomunicacaoVO notaFiscalTelecomunicacao)
        {
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                NotaFiscalTelecomunicacaoProdutoItemVO notaFiscalTelecomunicacaoItem = new NotaFiscalTelecomunicacaoProdutoItemVO();

                // For items with 7.60 and 3.80 the result is 11.40. With no items, 0.
                DBSelectQuery select = DBQuery.Select().
                    Field(DBFunction.Function(Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalTelecomunicacaoItem.CofinsValor)), DBConst.Decimal(0M))).
                        From(notaFiscalTelecomunicacaoItem).WhereField(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Numero, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Numero)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Serie, Compare.Equal, DBConst.String(notaFiscalTelecomunicacao.Serie)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Modelo.Id)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Pessoa.Id)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Empresa.Id));

                string sqlSelect = select.ToSQLString(manager.DatabaseSqlBuilder());

                return DataUtils.ExecuteScalar<decimal>(manager, sqlSelect);
            }
        }

        /// <summary>
        /// Sums ValorTotalBruto of the items. Discounts and other expenses are not subtracted or
        /// added here; they come from GetTotalDesconto and GetTotalOutrasDespesas.
        /// </summary>
        public static decimal GetTotalProdutos(NotaFiscalTelecomunicacaoVO notaFiscalTelecomunicacao)
        {
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                NotaFiscalTelecomunicacaoProdutoItemVO notaFiscalTelecomunicacaoItem = new NotaFiscalTelecomunicacaoProdutoItemVO();

                // For items worth 200.00 and 50.00 gross, the result is 250.00 whatever their
                // discounts.
                DBSelectQuery select = DBQuery.Select().
                    Field(DBFunction.Function(Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalTelecomunicacaoItem.ValorTotalBruto)), DBConst.Decimal(0M))).
                        From(notaFiscalTelecomunicacaoItem).WhereField(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Numero, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Numero)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Serie, Compare.Equal, DBConst.String(notaFiscalTelecomunicacao.Serie)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Modelo.Id)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Pessoa.Id)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Empresa.Id));

                string sqlSelect = select.ToSQLString(manager.DatabaseSqlBuilder());

                return DataUtils.ExecuteScalar<decimal>(manager, sqlSelect);
            }
        }

        /// <summary>
        /// Sums DescontoValor over the invoice's items with the same five-field filter.
        /// </summary>
        public static decimal GetTotalDesconto(NotaFiscalTelecomunicacaoVO notaFiscalTelecomunicacao)
        {
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                NotaFiscalTelecomunicacaoProdutoItemVO notaFiscalTelecomunicacaoItem = new NotaFiscalTelecomunicacaoProdutoItemVO();

                // COALESCE returns 0 when there are no items, for example a newly started
                // Incompleta invoice.
                DBSelectQuery select = DBQuery.Select().
                    Field(DBFunction.Function(Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalTelecomunicacaoItem.DescontoValor)), DBConst.Decimal(0M))).
                        From(notaFiscalTelecomunicacaoItem).WhereField(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Numero, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Numero)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Serie, Compare.Equal, DBConst.String(notaFiscalTelecomunicacao.Serie)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Modelo.Id)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Pessoa.Id)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Empresa.Id));

                string sqlSelect = select.ToSQLString(manager.DatabaseSqlBuilder());

                return DataUtils.ExecuteScalar<decimal>(manager, sqlSelect);
            }
        }

        /// <summary>
        /// Sums OutrasDespesas over the items, the same way as the other totals.
        /// </summary>
        public static decimal GetTotalOutrasDespesas(NotaFiscalTelecomunicacaoVO notaFiscalTelecomunicacao)
        {
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                NotaFiscalTelecomunicacaoProdutoItemVO notaFiscalTelecomunicacaoItem = new NotaFiscalTelecomunicacaoProdutoItemVO();

                // Items with 5.00 and 2.50 give 7.50. With no items, COALESCE gives 0.
                DBSelectQuery select = DBQuery.Select().
                    Field(DBFunction.Function(Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalTelecomunicacaoItem.OutrasDespesas)), DBConst.Decimal(0M))).
                        From(notaFiscalTelecomunicacaoItem).WhereField(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Numero, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Numero)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Serie, Compare.Equal, DBConst.String(notaFiscalTelecomunicacao.Serie)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Modelo.Id)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Pessoa.Id)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Empresa.Id));

                string sqlSelect = select.ToSQLString(manager.DatabaseSqlBuilder());

                return DataUtils.ExecuteScalar<decimal>(manager, sqlSelect);
            }
        }

        /// <summary>
        /// Counts the invoice's item rows, using the same five-field filter as the totals.
        /// </summary>
        public static int GetProdutosCount(NotaFiscalTelecomunicacaoVO notaFiscalTelecomunicacao)
        {
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                NotaFiscalTelecomunicacaoProdutoItemVO notaFiscalTelecomunicacaoItem = new NotaFiscalTelecomunicacaoProdutoItemVO();

                // No COALESCE here, because COUNT over no rows already returns 0. Counting Id
                // counts rows where Id is non-null, for example 3 for three items.
                DBSelectQuery select = DBQuery.Select().
                    Field(DBAggregate.Aggregate(AggregateFunction.Count, DBField.Field(() => notaFiscalTelecomunicacaoItem.Id))).
                        From(notaFiscalTelecomunicacaoItem).WhereField(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Numero, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Numero)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Serie, Compare.Equal, DBConst.String(notaFiscalTelecomunicacao.Serie)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Modelo.Id)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Pessoa.Id)).
                        AndWhere(notaFiscalTelecomunicacaoItem.TableAttribute.Name, () => notaFiscalTelecomunicacaoItem.NotaFiscalTelecomunicacao.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalTelecomunicacao.Empresa.Id));

                string sqlSelect = select.ToSQLString(manager.DatabaseSqlBuilder());

                // The count is read as an int, unlike the totals, which are read as decimal.
                return DataUtils.ExecuteScalar<int>(manager, sqlSelect);
            }
        }
    }
}
