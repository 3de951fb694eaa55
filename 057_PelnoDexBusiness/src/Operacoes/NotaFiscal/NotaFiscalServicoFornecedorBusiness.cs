/*
 * Creates supplier service invoice records and computes per-invoice totals from their items.
 * Creation goes through a wrapper that opens an entity manager and a transaction around the
 * overload that takes an IEntityManager. That overload checks both dates, rejects a duplicate on
 * the company, person, model, series and number key, generates an Operacao, fills the emitente
 * fields from the person, marks the note Incompleta, and saves the operation and then the note.
 * Each totals method opens its own entity manager, builds a SELECT over the item table filtered by
 * that same five-part key, renders it for the database dialect and reads one scalar value. The
 * methods share no state; the five-part key is what ties a note to its items.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using DBAggregateFunction = Veltatec.Data.SqlBuilder.AggregateFunction;
using DBCommonFunction = Veltatec.Data.SqlBuilder.Function;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Servico.Fornecedor;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.NotaFiscal;
using System;
using System.Data;
using System.Linq.Expressions;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    /// <summary>
    /// Holds only static methods and no fields, so every call gets its data from its arguments and
    /// from the database through a new or passed-in entity manager.
    /// </summary>
    public class NotaFiscalServicoFornecedorBusiness
    {
        /// <summary>
        /// Use this entry point when no transaction is already open. It creates an entity manager,
        /// runs the whole creation inside one transaction, and commits only if the inner overload
        /// returns normally. Any exception rolls everything back, including the generated Operacao,
        /// and then reaches the caller unchanged.
        /// </summary>
        public static NotaFiscalServicoFornecedorVO IniciarNotaServicoFornecedor(NotaFiscalServicoFornecedorArgs args)
        {
            var notaFiscalServicoFornecedor = new NotaFiscalServicoFornecedorVO();

            // The using block disposes the entity manager on every path, including after the
            // rollback and rethrow below.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    // The transaction has to begin before the inner call, so that the duplicate
                    // lookup and both saves run in the same unit of work and are committed or
                    // discarded together.
                    em.BeginTransaction();

                    // The inner overload does all the validation and saving. This wrapper adds
                    // only the transaction boundaries.
                    notaFiscalServicoFornecedor = IniciarNotaServicoFornecedor(em, args);

                    em.CommitTransaction();
                }
                catch
                {
                    // Rolling back here undoes a saved Operacao whose note failed to save, so no
                    // orphan operation is left behind. The bare throw rethrows the original
                    // exception with its stack trace.
                    em.RollbackTransaction();
                    throw;
                }
            }

            return notaFiscalServicoFornecedor;
        }

        /// <summary>
        /// Use this overload when the caller already owns a transaction on em. It neither begins,
        /// commits nor rolls back, so the caller decides whether the saves below are kept. The
        /// checks run in order: emission date, entry date, then the duplicate key. Each failure
        /// throws a plain Exception with a Portuguese message before anything is written.
        /// </summary>
        public static NotaFiscalServicoFornecedorVO IniciarNotaServicoFornecedor(IEntityManager em, NotaFiscalServicoFornecedorArgs args)
        {
            // DataEmissao and DataLancamento are nullable on the args. Both are checked here so
            // that the ToDateTime calls further down always receive a value.
            if (!args.DataEmissao.HasValue)
            {
                throw new Exception("A data de emissão não pode ser vazia.");
            }

            // The entry date gets the same check. If the emission date is already missing, that
            // error is raised first and this one is not reached.
            if (!args.DataLancamento.HasValue)
            {
                throw new Exception("A data de lançamento não pode ser vazia.");
            }

            var notaFiscalServicoFornecedor = new NotaFiscalServicoFornecedorVO();

            // Looks for an existing note with the same Empresa, Pessoa, Modelo, Serie and Numero,
            // loading only the Numero column. The local instance is just a template that the
            // lambdas use to name the table and fields; it is then replaced by the lookup result.
            // A non-null result means a matching row exists. For example, asking again for number
            // 150, series "1" of the same supplier, model and company finds that row and fails
            // below.
            notaFiscalServicoFornecedor = EntityUtils.GetEntityByCriteria(
                em,
                notaFiscalServicoFornecedor,
                ExpressionList.New(() => notaFiscalServicoFornecedor.Numero),
                EntityUtils.GetCriteria(() => notaFiscalServicoFornecedor.Empresa.Id == args.Empresa.Id, () => notaFiscalServicoFornecedor.Pessoa.Id == args.Pessoa.Id, () => notaFiscalServicoFornecedor.Modelo.Id == args.Modelo.Id, () => notaFiscalServicoFornecedor.Serie == args.Serie, () => notaFiscalServicoFornecedor.Numero == args.Numero));

            // The duplicate test uses the same five fields that the totals methods later filter
            // items by. Keeping this key unique per note keeps those sums from mixing the items of
            // two notes.
            if (notaFiscalServicoFornecedor != null)
            {
                throw new Exception("Já existe uma Nota Fiscal de Serviço Fornecedor com o mesmo Emitente, Modelo, Série e Número.");
            }

            // A fresh instance is built here because the lookup variable now holds null.
            notaFiscalServicoFornecedor = new NotaFiscalServicoFornecedorVO();

            // The identity fields are copied straight from the args and form the key checked
            // above. Numero is later sent to the totals queries as an Int32 and Serie as a string.
            notaFiscalServicoFornecedor.Numero = args.Numero;
            notaFiscalServicoFornecedor.Pessoa = args.Pessoa;
            notaFiscalServicoFornecedor.Modelo = args.Modelo;
            notaFiscalServicoFornecedor.Serie = args.Serie;
            notaFiscalServicoFornecedor.Empresa = args.Empresa;
            // Every new note gets its own Operacao, generated for the company and user in the
            // args. It is saved before the note further down.
            notaFiscalServicoFornecedor.Operacao = OperacaoBusiness.GerarOperacao(args.Empresa, args.Usuario, true);
            // The description is set after generation, which replaces whatever description
            // GerarOperacao may have produced.
            notaFiscalServicoFornecedor.Operacao.Descricao = "Nota Fiscal Serviço Fornecedor";
            notaFiscalServicoFornecedor.Observacoes = args.Observacoes;
            notaFiscalServicoFornecedor.Cfop = args.Cfop;
            // ToDateTime is applied to the nullable dates only after the HasValue checks have
            // passed.
            notaFiscalServicoFornecedor.DataEmissao = args.DataEmissao.ToDateTime();
            notaFiscalServicoFornecedor.DataLancamento = args.DataLancamento.ToDateTime();

            // The emitente fields are filled from the selected Pessoa: the person reference, name,
            // trade name, CPF/CNPJ and RG/IE. The note therefore carries these values in its own
            // fields. A null args.Pessoa fails here with a NullReferenceException.
            notaFiscalServicoFornecedor.EmitentePessoa = notaFiscalServicoFornecedor.Pessoa;
            notaFiscalServicoFornecedor.EmitenteNomeRazao = notaFiscalServicoFornecedor.Pessoa.NomeRazao;
            notaFiscalServicoFornecedor.EmitenteApelidoFantasia = notaFiscalServicoFornecedor.Pessoa.ApelidoFantasia;
            notaFiscalServicoFornecedor.EmitenteCpfCnpj = notaFiscalServicoFornecedor.Pessoa.CpfCnpj;
            // These assignments read the same Pessoa again through EmitentePessoa, so the final
            // values match the ones set just above. RgIe is set only in this group.
            notaFiscalServicoFornecedor.EmitentePessoa = notaFiscalServicoFornecedor.Pessoa;
            notaFiscalServicoFornecedor.EmitenteApelidoFantasia = notaFiscalServicoFornecedor.EmitentePessoa.ApelidoFantasia;
            notaFiscalServicoFornecedor.EmitenteNomeRazao = notaFiscalServicoFornecedor.EmitentePessoa.NomeRazao;
            notaFiscalServicoFornecedor.EmitenteCpfCnpj = notaFiscalServicoFornecedor.EmitentePessoa.CpfCnpj;
            notaFiscalServicoFornecedor.EmitenteRgIe = notaFiscalServicoFornecedor.EmitentePessoa.RgIe;
            notaFiscalServicoFornecedor.EmitenteNomeRazao = notaFiscalServicoFornecedor.EmitentePessoa.NomeRazao;

            // Persisted is set to true before the save, so the object returned to the caller
            // already carries this flag.
            notaFiscalServicoFornecedor.Persisted = true;

            // Every note created here starts in the Incompleta state, whatever the args contain.
            notaFiscalServicoFornecedor.Estado = NotaFiscalServicoFornecedorEstado.Incompleta;

            // The Operacao is saved first because the note holds a reference to it. Reversing the
            // two saves would store the note before the operation it points to.
            em.Save(notaFiscalServicoFornecedor.Operacao);
            // Saving through the caller's em means nothing is final until that caller's
            // transaction commits. The wrapper above commits only after this method returns.
            em.Save(notaFiscalServicoFornecedor);

            // The returned note is the instance that was just saved, so callers can use it right
            // away as the argument to the totals methods below.
            return notaFiscalServicoFornecedor;
        }

        /// <summary>
        /// Returns the sum of IssqnValor over the items of this note. The query is SELECT
        /// IFNULL(SUM(IssqnValor), 0) on the item table, filtered by the note's Numero, Serie,
        /// Modelo.Id, Pessoa.Id and Empresa.Id. Items of 10.50 and 4.50 give 15.00. A note with no
        /// items would make SUM return NULL, and IFNULL turns that into 0. Modelo, Pessoa and
        /// Empresa must be set on the note, because their Id values are read eagerly while the
        /// query is built.
        /// </summary>
        public static Decimal GetTotalIssqn(NotaFiscalServicoFornecedorVO notaFiscalServicoFornecedor)
        {
            // Each totals call opens and disposes its own entity manager without beginning a
            // transaction, so it never uses an em that a caller already holds.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // This item instance is never saved. It only lets the lambdas name the item table
                // and its columns in a type-checked way.
                var notaFiscalServicoFornecedorItem = new NotaFiscalServicoFornecedorItemVO();

                // The five filter conditions are joined with AND. If any one value differs, for
                // example the series, the item is left out of the sum.
                DBSelectQuery query = DBQuery.Select()
                    .Field(DBFunction.Function(DBCommonFunction.IfNull,
                        DBAggregate.Aggregate(DBAggregateFunction.Sum, DBField.Field(() => notaFiscalServicoFornecedorItem.IssqnValor)),
                        DBConst.Decimal(0)
                        ))
                                            .From(notaFiscalServicoFornecedorItem)
                                            .WhereField(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Numero, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Numero))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Serie, Compare.EqualTo, DBConst.String(notaFiscalServicoFornecedor.Serie))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Modelo.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Modelo.Id))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Pessoa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Pessoa.Id))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Empresa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Empresa.Id));

                // The query object is turned into SQL text using this entity manager's dialect
                // builder, so IFNULL and the other parts are written in that database's syntax.
                string sqlSomaProdutos = query.ToSQLString(em.DatabaseSqlBuilder());

                // The single value in the first row is read as a decimal. Because of IFNULL, that
                // value is 0 rather than NULL when the note has no items.
                return DataUtils.ExecuteScalar<decimal>(em, sqlSomaProdutos);
            }
        }

        /// <summary>
        /// Works the same way as the ISSQN total, but sums PisValor. An empty note gives 0, and a
        /// note with items of 1.65 and 0.35 gives 2.00.
        /// </summary>
        public static Decimal GetTotalPis(NotaFiscalServicoFornecedorVO notaFiscalServicoFornecedor)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                var notaFiscalServicoFornecedorItem = new NotaFiscalServicoFornecedorItemVO();

                DBSelectQuery query = DBQuery.Select()
                    .Field(DBFunction.Function(DBCommonFunction.IfNull,
                        DBAggregate.Aggregate(DBAggregateFunction.Sum, DBField.Field(() => notaFiscalServicoFornecedorItem.PisValor)),
                        DBConst.Decimal(0)
                        ))
                                            .From(notaFiscalServicoFornecedorItem)
                                            .WhereField(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Numero, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Numero))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Serie, Compare.EqualTo, DBConst.String(notaFiscalServicoFornecedor.Serie))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Modelo.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Modelo.Id))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Pessoa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Pessoa.Id))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Empresa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Empresa.Id));

                string sqlSomaProdutos = query.ToSQLString(em.DatabaseSqlBuilder());

                // The result is a decimal and never null. The sum is computed in the database, so
                // it includes every stored item that matches the key at the moment of the query.
                return DataUtils.ExecuteScalar<decimal>(em, sqlSomaProdutos);
            }
        }

        /// <summary>
        /// Works the same way, summing CofinsValor over the note's items with the same five-field
        /// filter and the same IFNULL fallback to 0.
        /// </summary>
        public static Decimal GetTotalCofins(NotaFiscalServicoFornecedorVO notaFiscalServicoFornecedor)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                var notaFiscalServicoFornecedorItem = new NotaFiscalServicoFornecedorItemVO();

                DBSelectQuery query = DBQuery.Select()
                    .Field(DBFunction.Function(DBCommonFunction.IfNull,
                        DBAggregate.Aggregate(DBAggregateFunction.Sum, DBField.Field(() => notaFiscalServicoFornecedorItem.CofinsValor)),
                        DBConst.Decimal(0)
                        ))
                                            .From(notaFiscalServicoFornecedorItem)
                                            .WhereField(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Numero, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Numero))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Serie, Compare.EqualTo, DBConst.String(notaFiscalServicoFornecedor.Serie))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Modelo.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Modelo.Id))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Pessoa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Pessoa.Id))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Empresa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Empresa.Id));

                string sqlSomaProdutos = query.ToSQLString(em.DatabaseSqlBuilder());

                return DataUtils.ExecuteScalar<decimal>(em, sqlSomaProdutos);
            }
        }

        /// <summary>
        /// Sums BaseCalculoIssqn, the ISSQN calculation base of each item, with the same key and
        /// fallback. This total is kept separate from GetTotalIssqn, which sums the ISSQN amount.
        /// </summary>
        public static Decimal GetTotalBaseCalculoIssqn(NotaFiscalServicoFornecedorVO notaFiscalServicoFornecedor)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                var notaFiscalServicoFornecedorItem = new NotaFiscalServicoFornecedorItemVO();

                DBSelectQuery query = DBQuery.Select()
                    .Field(DBFunction.Function(DBCommonFunction.IfNull,
                        DBAggregate.Aggregate(DBAggregateFunction.Sum, DBField.Field(() => notaFiscalServicoFornecedorItem.BaseCalculoIssqn)),
                        DBConst.Decimal(0)
                        ))
                                            .From(notaFiscalServicoFornecedorItem)
                                            .WhereField(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Numero, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Numero))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Serie, Compare.EqualTo, DBConst.String(notaFiscalServicoFornecedor.Serie))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Modelo.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Modelo.Id))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Pessoa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Pessoa.Id))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Empresa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Empresa.Id));

                string sqlSomaProdutos = query.ToSQLString(em.DatabaseSqlBuilder());

                return DataUtils.ExecuteScalar<decimal>(em, sqlSomaProdutos);
            }
        }

        /// <summary>
        /// Sums BaseCalculoPis over the note's items. The query, the key and the 0-on-empty rule
        /// match the other totals.
        /// </summary>
        public static Decimal GetTotalBaseCalculoPis(NotaFiscalServicoFornecedorVO notaFiscalServicoFornecedor)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                var notaFiscalServicoFornecedorItem = new NotaFiscalServicoFornecedorItemVO();

                DBSelectQuery query = DBQuery.Select()
                    .Field(DBFunction.Function(DBCommonFunction.IfNull,
                        DBAggregate.Aggregate(DBAggregateFunction.Sum, DBField.Field(() => notaFiscalServicoFornecedorItem.BaseCalculoPis)),
                        DBConst.Decimal(0)
                        ))
                                            .From(notaFiscalServicoFornecedorItem)
                                            .WhereField(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Numero, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Numero))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Serie, Compare.EqualTo, DBConst.String(notaFiscalServicoFornecedor.Serie))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Modelo.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Modelo.Id))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Pessoa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Pessoa.Id))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Empresa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Empresa.Id));

                string sqlSomaProdutos = query.ToSQLString(em.DatabaseSqlBuilder());

                return DataUtils.ExecuteScalar<decimal>(em, sqlSomaProdutos);
            }
        }

        /// <summary>
        /// Sums BaseCalculoCofins over the note's items. Like every other sum in this class, it
        /// returns 0 when no item matches the key.
        /// </summary>
        public static Decimal GetTotalBaseCalculoCofins(NotaFiscalServicoFornecedorVO notaFiscalServicoFornecedor)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                var notaFiscalServicoFornecedorItem = new NotaFiscalServicoFornecedorItemVO();

                DBSelectQuery query = DBQuery.Select()
                    .Field(DBFunction.Function(DBCommonFunction.IfNull,
                        DBAggregate.Aggregate(DBAggregateFunction.Sum, DBField.Field(() => notaFiscalServicoFornecedorItem.BaseCalculoCofins)),
                        DBConst.Decimal(0)
                        ))
                                            .From(notaFiscalServicoFornecedorItem)
                                            .WhereField(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Numero, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Numero))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Serie, Compare.EqualTo, DBConst.String(notaFiscalServicoFornecedor.Serie))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Modelo.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Modelo.Id))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Pessoa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Pessoa.Id))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Empresa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Empresa.Id));

                string sqlSomaProdutos = query.ToSQLString(em.DatabaseSqlBuilder());

                return DataUtils.ExecuteScalar<decimal>(em, sqlSomaProdutos);
            }
        }

        /// <summary>
        /// Sums ValorTotalBruto, the items' gross total. Discounts and other expenses are summed by
        /// their own methods below and are not subtracted or added here.
        /// </summary>
        public static Decimal GetTotalProdutos(NotaFiscalServicoFornecedorVO notaFiscalServicoFornecedor)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                var notaFiscalServicoFornecedorItem = new NotaFiscalServicoFornecedorItemVO();

                DBSelectQuery query = DBQuery.Select()
                    .Field(DBFunction.Function(DBCommonFunction.IfNull,
                        DBAggregate.Aggregate(DBAggregateFunction.Sum, DBField.Field(() => notaFiscalServicoFornecedorItem.ValorTotalBruto)),
                        DBConst.Decimal(0)
                        ))
                                            .From(notaFiscalServicoFornecedorItem)
                                            .WhereField(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Numero, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Numero))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Serie, Compare.EqualTo, DBConst.String(notaFiscalServicoFornecedor.Serie))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Modelo.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Modelo.Id))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Pessoa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Pessoa.Id))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Empresa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Empresa.Id));

                // The SQL is rendered and run in the same way as for the tax totals. Only the
                // summed column differs.
                string sqlSomaProdutos = query.ToSQLString(em.DatabaseSqlBuilder());

                return DataUtils.ExecuteScalar<decimal>(em, sqlSomaProdutos);
            }
        }

        /// <summary>
        /// Sums DescontoValor over the note's items, with the same key and 0 when there are no
        /// items.
        /// </summary>
        public static Decimal GetTotalDesconto(NotaFiscalServicoFornecedorVO notaFiscalServicoFornecedor)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                var notaFiscalServicoFornecedorItem = new NotaFiscalServicoFornecedorItemVO();

                DBSelectQuery query = DBQuery.Select()
                    .Field(DBFunction.Function(DBCommonFunction.IfNull,
                        DBAggregate.Aggregate(DBAggregateFunction.Sum, DBField.Field(() => notaFiscalServicoFornecedorItem.DescontoValor)),
                        DBConst.Decimal(0)
                        ))
                                            .From(notaFiscalServicoFornecedorItem)
                                            .WhereField(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Numero, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Numero))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Serie, Compare.EqualTo, DBConst.String(notaFiscalServicoFornecedor.Serie))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Modelo.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Modelo.Id))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Pessoa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Pessoa.Id))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Empresa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Empresa.Id));

                string sqlSomaProdutos = query.ToSQLString(em.DatabaseSqlBuilder());

                return DataUtils.ExecuteScalar<decimal>(em, sqlSomaProdutos);
            }
        }

        /// <summary>
        /// Sums OutrasDespesas over the note's items. The filter and the IFNULL fallback are the
        /// same as in the other sums.
        /// </summary>
        public static Decimal GetTotalOutrasDespesas(NotaFiscalServicoFornecedorVO notaFiscalServicoFornecedor)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                var notaFiscalServicoFornecedorItem = new NotaFiscalServicoFornecedorItemVO();

                DBSelectQuery query = DBQuery.Select()
                    .Field(DBFunction.Function(DBCommonFunction.IfNull,
                        DBAggregate.Aggregate(DBAggregateFunction.Sum, DBField.Field(() => notaFiscalServicoFornecedorItem.OutrasDespesas)),
                        DBConst.Decimal(0)
                        ))
                                            .From(notaFiscalServicoFornecedorItem)
                                            .WhereField(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Numero, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Numero))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Serie, Compare.EqualTo, DBConst.String(notaFiscalServicoFornecedor.Serie))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Modelo.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Modelo.Id))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Pessoa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Pessoa.Id))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Empresa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Empresa.Id));

                string sqlSomaProdutos = query.ToSQLString(em.DatabaseSqlBuilder());

                return DataUtils.ExecuteScalar<decimal>(em, sqlSomaProdutos);
            }
        }

        /// <summary>
        /// Counts the note's items, using the same five-field filter as the sums. Two items give 2,
        /// and no items give 0.
        /// </summary>
        public static int GetProdutosCount(NotaFiscalServicoFornecedorVO notaFiscalServicoFornecedor)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                var notaFiscalServicoFornecedorItem = new NotaFiscalServicoFornecedorItemVO();

                // No IFNULL wrapper is used here, because SQL COUNT returns 0 rather than NULL
                // when no rows match.
                DBSelectQuery query = DBQuery.Select()
                    .Field(DBAggregate.Aggregate(DBAggregateFunction.Count, DBField.Field(() => notaFiscalServicoFornecedorItem.Id)))
                                            .From(notaFiscalServicoFornecedorItem)
                                            .WhereField(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Numero, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Numero))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Serie, Compare.EqualTo, DBConst.String(notaFiscalServicoFornecedor.Serie))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Modelo.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Modelo.Id))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Pessoa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Pessoa.Id))
                                            .AndWhere(notaFiscalServicoFornecedorItem.TableAttribute.Name, () => notaFiscalServicoFornecedorItem.NotaFiscalServicoFornecedor.Empresa.Id, Compare.EqualTo, DBConst.Int32(notaFiscalServicoFornecedor.Empresa.Id));

                // The count query goes through the same dialect-specific rendering as the sums.
                string sqlProdutosCount = query.ToSQLString(em.DatabaseSqlBuilder());

                // Read as an int, unlike the decimal sums. The entity manager is disposed when the
                // using block ends.
                return DataUtils.ExecuteScalar<int>(em, sqlProdutosCount);
            }
        }
    }
}
