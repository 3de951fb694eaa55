/*
 * Creates water fiscal notes and sums or counts the item rows stored under a note. IniciarNotaAgua
 * checks both dates and rejects a second note with the same company, person, model, series and
 * number. It then builds the note with a new operation and copied emitter fields and saves both;
 * the overload without a manager wraps this in its own transaction. Each Get method opens a
 * separate entity manager and builds one SELECT over NotaFiscalAguaProdutoItemVO, filtered by
 * those same five key values. It renders the query to SQL and reads back a single scalar; the
 * methods share no state between calls.
 */
using System;
using System.Linq;

using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Agua;

using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Base.Utils;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Extensions;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data;
using PelnoDex.Business;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    /// <summary>
    /// Static helper with no fields, so each call depends only on its arguments and on the entity
    /// managers it opens or receives.
    /// </summary>
    public class NotaFiscalAguaBusiness
    {
        /// <summary>
        /// Entry point for callers that have no entity manager of their own: it opens one, runs the
        /// manager-taking overload inside a transaction, and commits only if that overload returns
        /// without throwing.
        /// </summary>
        public static NotaFiscalAguaVO IniciarNotaAgua(NotaFiscalAguaArgs args)
        {
            // Declared outside the using block so the saved note can still be returned after the
            // manager has been disposed.
            NotaFiscalAguaVO notaFiscal;
            // The manager is created for the PelnoDexEntity contract type and disposed by the
            // using block on both the success path and the rethrow path.
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
            {

                try
                {
                    // The transaction covers the duplicate lookup and both saves in the overload,
                    // so the operation and the note are committed together or not at all.
                    em.BeginTransaction();

                    notaFiscal = IniciarNotaAgua(em, args);

                    // Reached only when the overload returned normally; an exception thrown by any
                    // of its validations skips this line.
                    em.CommitTransaction();
                }
                catch
                {
                    // Any failure undoes the operation save as well as the note save, so no orphan
                    // operation is left behind by a rejected note.
                    em.RollbackTransaction();
                    // Rethrows the original exception unchanged, so callers still see messages
                    // such as the duplicate-note error.
                    throw;
                }
            }

            return notaFiscal;
        }


        /// <summary>
        /// Does the actual work inside the caller's manager and transaction; it never commits or
        /// rolls back, so a caller using this overload directly must manage the transaction itself.
        /// </summary>
        public static NotaFiscalAguaVO IniciarNotaAgua(IEntityManager em, NotaFiscalAguaArgs args)
        {
            // Both date checks run before any database access, so a note with a missing date fails
            // without a query or a write.
            if (!args.DataEmissao.HasValue)
            {
                throw new Exception("A data de emissão não pode ser vazia.");
            }

            // The launch date is required on the same terms as the issue date; either one missing
            // stops the method with its own message.
            if (!args.DataLancamento.HasValue)
            {
                throw new Exception("A data de lançamento não pode ser vazia.");
            }

            // This empty instance only gives the criteria lambdas below a typed target; the
            // variable is overwritten with the lookup result on the next statement.
            NotaFiscalAguaVO notaFiscalAgua = new NotaFiscalAguaVO();

            // Searches for a stored note whose company, person, model, series and number all equal
            // the arguments. Only the Numero field is listed for the result, because existence is
            // all that is tested next.
            notaFiscalAgua = EntityUtils.GetEntityByCriteria<NotaFiscalAguaVO>(em, notaFiscalAgua, ExpressionList.New(() => notaFiscalAgua.Numero),
                EntityUtils.GetCriteria(() => notaFiscalAgua.Empresa.Id == args.Empresa.Id,
                                        () => notaFiscalAgua.Pessoa.Id == args.Pessoa.Id,
                                        () => notaFiscalAgua.Modelo.Id == args.Modelo.Id,
                                        () => notaFiscalAgua.Serie == args.Serie,
                                        () => notaFiscalAgua.Numero == args.Numero));

            // A non-null result means the five-value key is already taken, for example company 1,
            // person 7, model 3, series "1", number 150. The Get methods filter items by these
            // same five values, so this rule keeps their totals to a single note.
            if (notaFiscalAgua != null)
            {
                throw new Exception("Já existe uma Nota Fiscal de Água com o mesmo Emitente, Modelo, Série e Número.");
            }

            // A fresh instance replaces the null lookup result; the key fields are copied straight
            // from the arguments so the saved note matches what was just checked.
            notaFiscalAgua = new NotaFiscalAguaVO();
            notaFiscalAgua.Numero = args.Numero;
            notaFiscalAgua.Pessoa = args.Pessoa;
            notaFiscalAgua.Modelo = args.Modelo;
            notaFiscalAgua.Serie = args.Serie;
            notaFiscalAgua.Empresa = args.Empresa;

            //Iniciar Operação
            notaFiscalAgua.Operacao = OperacaoBusiness.GerarOperacao(args.Empresa, args.Usuario, true);
            // The description is set on the operation returned by GerarOperacao and is saved with
            // it below.
            notaFiscalAgua.Operacao.Descricao = "Nota Fiscal Água";
            notaFiscalAgua.Observacoes = args.Observacoes;
            notaFiscalAgua.NumeroCliente = args.NumeroCliente;
            notaFiscalAgua.Cfop = args.Cfop;
            notaFiscalAgua.CodigoConsumoAgua = args.CodigoConsumoAgua;

            // Both values are known to be present after the checks at the top, so the conversion
            // turns each nullable date into a plain DateTime.
            notaFiscalAgua.DataEmissao = ConvertibleUtils.ToDateTime(args.DataEmissao);
            notaFiscalAgua.DataLancamento = ConvertibleUtils.ToDateTime(args.DataLancamento);

            #region Preenchendo os dados do emitente
            // Emitente Pessoa
            notaFiscalAgua.EmitentePessoa = notaFiscalAgua.Pessoa;

            //Emitente Nome
            notaFiscalAgua.EmitenteNomeRazao = notaFiscalAgua.Pessoa.NomeRazao;

            //Emitente Apelido
            notaFiscalAgua.EmitenteApelidoFantasia = notaFiscalAgua.Pessoa.ApelidoFantasia;

            // Emitente CPF CNPJ
            notaFiscalAgua.EmitenteCpfCnpj = notaFiscalAgua.Pessoa.CpfCnpj;

            // emitente Pessoa
            notaFiscalAgua.EmitentePessoa = notaFiscalAgua.Pessoa;

            // Emitente Apelido
            notaFiscalAgua.EmitenteApelidoFantasia = notaFiscalAgua.EmitentePessoa.ApelidoFantasia;

            // Emitente Nome
            notaFiscalAgua.EmitenteNomeRazao = notaFiscalAgua.EmitentePessoa.NomeRazao;

            // Emitente CpfCnpj
            notaFiscalAgua.EmitenteCpfCnpj = notaFiscalAgua.EmitentePessoa.CpfCnpj;

            // Emitente Rg Ie
            notaFiscalAgua.EmitenteRgIe = notaFiscalAgua.EmitentePessoa.RgIe;

            //Emitente Nome Razão
            notaFiscalAgua.EmitenteNomeRazao = notaFiscalAgua.EmitentePessoa.NomeRazao;
            #endregion

            // Set on the entity before the save calls, so it is already in place when the note is
            // stored.
            notaFiscalAgua.Persisted = true;

            // Every new note starts in the Incompleta state; the items that the totals below are
            // computed from are stored separately from this method.
            notaFiscalAgua.Estado = PelnoDex.Domain.Enums.NotaFiscal.NotaFiscalAguaEstado.Incompleta;

            // The operation is saved first and the note after it, so the operation the note points
            // to is stored within the same transaction before the note that refers to it.
            em.Save(notaFiscalAgua.Operacao);
            em.Save(notaFiscalAgua);

            // Returns the instance that was just saved, carrying the emitter fields, the state and
            // the operation set above.
            return notaFiscalAgua;
        }

        /// <summary>
        /// Sums BaseCalculoIcms over every item row whose parent note has the same number, series,
        /// model, person and company as the argument. For example, items with bases 100.00 and
        /// 50.50 give 150.50.
        /// </summary>
        public static decimal GetTotalBaseIcms(NotaFiscalAguaVO notaFiscalAgua)
        {
            // Uses its own manager with no transaction, so the sum covers item rows the manager
            // can read when the query runs.
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
            {
                // The empty item instance is only a template: the field lambdas and
                // TableAttribute.Name read column and table names from it.
                NotaFiscalAguaProdutoItemVO notaFiscalAguaItem = new NotaFiscalAguaProdutoItemVO();
                // ISNULL wraps SUM because SUM over zero matching rows yields NULL; with the
                // wrapper, a note without items returns 0 instead of NULL.
                DBSelectQuery select = DBQuery
                    .Select()
                    .Field(DBFunction.Function
                    (
                            Function.ISNULL,
                            DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalAguaItem.BaseCalculoIcms, null)),
                            DBConst.Decimal(0.0m)
                        )
                    )
                    .From(notaFiscalAguaItem)
                    .WhereField(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Numero, Compare.Equal, DBConst.Int32(notaFiscalAgua.Numero))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Serie, Compare.Equal, DBConst.String(notaFiscalAgua.Serie))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Modelo.Id))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Pessoa.Id))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Empresa.Id));

                // Renders the query as SQL text for the manager's database dialect, with the
                // note's key values written in as the DBConst constants above.
                string sql = select.ToSQLString(em.DatabaseSqlBuilder(), false);

                // The query returns a single cell, which ExecuteScalar reads as a decimal.
                return DataUtils.ExecuteScalar<decimal>(em, sql);
            }
        }

        /// <summary>
        /// Sums IcmsValor over the note's item rows with the same five-value filter. For example,
        /// tax values 18.00 and 9.09 give 27.09, and a note with no items gives 0.
        /// </summary>
        public static decimal GetTotalIcms(NotaFiscalAguaVO notaFiscalAgua)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
            {
                NotaFiscalAguaProdutoItemVO notaFiscalAguaItem = new NotaFiscalAguaProdutoItemVO();
                DBSelectQuery select = DBQuery
                    .Select()
                    .Field(DBFunction.Function
                    (
                            Function.ISNULL,
                            DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalAguaItem.IcmsValor, null)),
                            DBConst.Decimal(0.0m)
                        )
                    )
                    .From(notaFiscalAguaItem)
                    .WhereField(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Numero, Compare.Equal, DBConst.Int32(notaFiscalAgua.Numero))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Serie, Compare.Equal, DBConst.String(notaFiscalAgua.Serie))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Modelo.Id))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Pessoa.Id))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Empresa.Id));

                // Same dialect-specific rendering as the other totals; only the summed column
                // differs from GetTotalBaseIcms.
                string sql = select.ToSQLString(em.DatabaseSqlBuilder(), false);

                return DataUtils.ExecuteScalar<decimal>(em, sql);
            }
        }

        /// <summary>
        /// Sums BaseCalculoPis over the note's item rows. For example, bases 200.00 and 0.00 give
        /// 200.00; the ISNULL wrapper turns an empty item set into 0.
        /// </summary>
        public static decimal GetTotalBasePis(NotaFiscalAguaVO notaFiscalAgua)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
            {
                NotaFiscalAguaProdutoItemVO notaFiscalAguaItem = new NotaFiscalAguaProdutoItemVO();
                DBSelectQuery select = DBQuery
                    .Select()
                    .Field(DBFunction.Function
                    (
                            Function.ISNULL,
                            DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalAguaItem.BaseCalculoPis, null)),
                            DBConst.Decimal(0.0m)
                        )
                    )
                    .From(notaFiscalAguaItem)
                    .WhereField(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Numero, Compare.Equal, DBConst.Int32(notaFiscalAgua.Numero))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Serie, Compare.Equal, DBConst.String(notaFiscalAgua.Serie))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Modelo.Id))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Pessoa.Id))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Empresa.Id));

                // The five filters match on the parent note's key fields, not on an id, so the
                // argument must carry number, series, model, person and company.
                string sql = select.ToSQLString(em.DatabaseSqlBuilder(), false);

                return DataUtils.ExecuteScalar<decimal>(em, sql);
            }
        }

        /// <summary>
        /// Sums PisValor over the note's item rows. For example, values 1.30 and 0.65 give 1.95,
        /// and the result is 0 when no rows match.
        /// </summary>
        public static decimal GetTotalPis(NotaFiscalAguaVO notaFiscalAgua)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
            {
                NotaFiscalAguaProdutoItemVO notaFiscalAguaItem = new NotaFiscalAguaProdutoItemVO();
                DBSelectQuery select = DBQuery
                    .Select()
                    .Field(DBFunction.Function
                    (
                            Function.ISNULL,
                            DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalAguaItem.PisValor, null)),
                            DBConst.Decimal(0.0m)
                        )
                    )
                    .From(notaFiscalAguaItem)
                    .WhereField(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Numero, Compare.Equal, DBConst.Int32(notaFiscalAgua.Numero))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Serie, Compare.Equal, DBConst.String(notaFiscalAgua.Serie))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Modelo.Id))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Pessoa.Id))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Empresa.Id));

                string sql = select.ToSQLString(em.DatabaseSqlBuilder(), false);

                return DataUtils.ExecuteScalar<decimal>(em, sql);
            }
        }

        /// <summary>
        /// Sums BaseCalculoCofins over the note's item rows. For example, bases 300.00 and 120.00
        /// give 420.00; empty input yields 0 through ISNULL.
        /// </summary>
        public static decimal GetTotalBaseCofins(NotaFiscalAguaVO notaFiscalAgua)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
            {
                NotaFiscalAguaProdutoItemVO notaFiscalAguaItem = new NotaFiscalAguaProdutoItemVO();
                DBSelectQuery select = DBQuery
                    .Select()
                    .Field(DBFunction.Function
                    (
                            Function.ISNULL,
                            DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalAguaItem.BaseCalculoCofins, null)),
                            DBConst.Decimal(0.0m)
                        )
                    )
                    .From(notaFiscalAguaItem)
                    .WhereField(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Numero, Compare.Equal, DBConst.Int32(notaFiscalAgua.Numero))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Serie, Compare.Equal, DBConst.String(notaFiscalAgua.Serie))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Modelo.Id))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Pessoa.Id))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Empresa.Id));

                string sql = select.ToSQLString(em.DatabaseSqlBuilder(), false);

                return DataUtils.ExecuteScalar<decimal>(em, sql);
            }
        }

        /// <summary>
        /// Sums CofinsValor over the note's item rows. For example, values 9.12 and 3.04 give
        /// 12.16.
        /// </summary>
        public static decimal GetTotalCofins(NotaFiscalAguaVO notaFiscalAgua)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
            {
                NotaFiscalAguaProdutoItemVO notaFiscalAguaItem = new NotaFiscalAguaProdutoItemVO();
                DBSelectQuery select = DBQuery
                    .Select()
                    .Field(DBFunction.Function
                    (
                            Function.ISNULL,
                            DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalAguaItem.CofinsValor, null)),
                            DBConst.Decimal(0.0m)
                        )
                    )
                    .From(notaFiscalAguaItem)
                    .WhereField(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Numero, Compare.Equal, DBConst.Int32(notaFiscalAgua.Numero))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Serie, Compare.Equal, DBConst.String(notaFiscalAgua.Serie))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Modelo.Id))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Pessoa.Id))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Empresa.Id));

                string sql = select.ToSQLString(em.DatabaseSqlBuilder(), false);

                return DataUtils.ExecuteScalar<decimal>(em, sql);
            }
        }

        /// <summary>
        /// Sums ValorTotalBruto, the gross amount of each item, over the note's item rows. For
        /// example, 80.00 plus 45.00 gives 125.00; discounts and other charges are summed
        /// separately by the methods below.
        /// </summary>
        public static decimal GetTotalProdutos(NotaFiscalAguaVO notaFiscalAgua)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
            {
                NotaFiscalAguaProdutoItemVO notaFiscalAguaItem = new NotaFiscalAguaProdutoItemVO();
                DBSelectQuery select = DBQuery
                    .Select()
                    .Field(DBFunction.Function
                    (
                            Function.ISNULL,
                            DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalAguaItem.ValorTotalBruto, null)),
                            DBConst.Decimal(0.0m)
                        )
                    )
                    .From(notaFiscalAguaItem)
                    .WhereField(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Numero, Compare.Equal, DBConst.Int32(notaFiscalAgua.Numero))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Serie, Compare.Equal, DBConst.String(notaFiscalAgua.Serie))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Modelo.Id))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Pessoa.Id))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Empresa.Id));

                string sql = select.ToSQLString(em.DatabaseSqlBuilder(), false);

                return DataUtils.ExecuteScalar<decimal>(em, sql);
            }
        }

        /// <summary>
        /// Sums DescontoValor over the note's item rows. For example, discounts 5.00 and 2.50 give
        /// 7.50, and 0 when the note has no items.
        /// </summary>
        public static decimal GetTotalDesconto(NotaFiscalAguaVO notaFiscalAgua)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
            {
                NotaFiscalAguaProdutoItemVO notaFiscalAguaItem = new NotaFiscalAguaProdutoItemVO();
                DBSelectQuery select = DBQuery
                    .Select()
                    .Field(DBFunction.Function
                    (
                            Function.ISNULL,
                            DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalAguaItem.DescontoValor, null)),
                            DBConst.Decimal(0.0m)
                        )
                    )
                    .From(notaFiscalAguaItem)
                    .WhereField(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Numero, Compare.Equal, DBConst.Int32(notaFiscalAgua.Numero))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Serie, Compare.Equal, DBConst.String(notaFiscalAgua.Serie))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Modelo.Id))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Pessoa.Id))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Empresa.Id));

                string sql = select.ToSQLString(em.DatabaseSqlBuilder(), false);

                return DataUtils.ExecuteScalar<decimal>(em, sql);
            }
        }

        /// <summary>
        /// Sums OutrasDespesas over the note's item rows. For example, 10.00 plus 0.00 gives 10.00;
        /// like the other totals, a note without items gives 0.
        /// </summary>
        public static decimal GetTotalOutrasDespesas(NotaFiscalAguaVO notaFiscalAgua)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
            {
                NotaFiscalAguaProdutoItemVO notaFiscalAguaItem = new NotaFiscalAguaProdutoItemVO();
                DBSelectQuery select = DBQuery
                    .Select()
                    .Field(DBFunction.Function
                    (
                            Function.ISNULL,
                            DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalAguaItem.OutrasDespesas, null)),
                            DBConst.Decimal(0.0m)
                        )
                    )
                    .From(notaFiscalAguaItem)
                    .WhereField(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Numero, Compare.Equal, DBConst.Int32(notaFiscalAgua.Numero))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Serie, Compare.Equal, DBConst.String(notaFiscalAgua.Serie))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Modelo.Id))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Pessoa.Id))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Empresa.Id));

                string sql = select.ToSQLString(em.DatabaseSqlBuilder(), false);

                return DataUtils.ExecuteScalar<decimal>(em, sql);
            }
        }

        /// <summary>
        /// Counts the note's item rows by Id using the same five-value filter as the totals. For
        /// example, three stored items give 3.
        /// </summary>
        public static int GetProdutosCount(NotaFiscalAguaVO notaFiscalAgua)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
            {
                NotaFiscalAguaProdutoItemVO notaFiscalAguaItem = new NotaFiscalAguaProdutoItemVO();
                // There is no ISNULL here, unlike the sums, because COUNT returns 0 rather than
                // NULL when no rows match.
                DBSelectQuery select = DBQuery
                    .Select()
                    .Field(DBAggregate.Aggregate(AggregateFunction.COUNT, DBField.Field(() => notaFiscalAguaItem.Id, null)))
                    .From(notaFiscalAguaItem)
                    .WhereField(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Numero, Compare.Equal, DBConst.Int32(notaFiscalAgua.Numero))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Serie, Compare.Equal, DBConst.String(notaFiscalAgua.Serie))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Modelo.Id))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Pessoa.Id))
                    .AndWhere(notaFiscalAguaItem.TableAttribute.Name, () => notaFiscalAguaItem.NotaFiscalAgua.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalAgua.Empresa.Id));

                string sql = select.ToSQLString(em.DatabaseSqlBuilder(), false);

                // The count is read back as an int, unlike the decimal totals above.
                return DataUtils.ExecuteScalar<int>(em, sql);
            }
        }
    }
}
