/*
 * Creates energy invoice headers and computes totals, averages and a count over their product
 * items. The header is created by one IniciarNotaEnergia overload. It checks that both dates are
 * present and rejects a duplicate key (Empresa, Pessoa, Modelo, Serie, Numero). It then builds the
 * note with a new Operacao and a copy of the emitter's data, and saves both. The other overload
 * wraps that in its own entity manager and transaction. Each calculation method runs one scalar
 * SELECT over the item table, filtered by the same five key values, and COALESCE turns an empty
 * result into 0. GetProdutosCount opens its own entity manager instead of taking the caller's.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using ExpressionList = Veltatec.Data.Framework.Criteria.ExpressionList;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Energia;
using PelnoDex.Domain.Enums.NotaFiscal;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    /// <summary>
    /// Only static methods and no fields, so nothing is shared between calls except the database
    /// reached through the entity manager each method is given or creates.
    /// </summary>
    public class NotaFiscalEnergiaBusiness
    {
        /// <summary>
        /// Entry point that owns the whole unit of work: it creates an entity manager for
        /// PelnoDexEntity, opens a transaction, delegates to the overload below and commits. Any
        /// exception, including a validation or duplicate error, rolls back and is rethrown
        /// unchanged. The Operacao and the note are both saved inside this one transaction, so a
        /// failure on the second save leaves neither stored. The using block disposes the entity
        /// manager after commit or rollback.
        /// </summary>
        public static NotaFiscalEnergiaVO IniciarNotaEnergia(NotaFiscalEnergiaArgs args)
        {
            NotaFiscalEnergiaVO notaFiscalEnergia;
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    // Runs between BeginTransaction and CommitTransaction. The returned instance
                    // is the one just saved, and it is the value handed back to the caller after
                    // the using block closes.
                    notaFiscalEnergia = IniciarNotaEnergia(em, args);
                    em.CommitTransaction();
                }
                catch
                {
                    // Rollback comes before the rethrow so the transaction is closed before the
                    // using block disposes the entity manager. The bare throw keeps the original
                    // stack trace.
                    em.RollbackTransaction();
                    throw;
                }
            }

            return notaFiscalEnergia;
        }

        /// <summary>
        /// Overload for callers that already hold an entity manager. It neither begins nor commits
        /// a transaction, so the caller must do so around this call and the two saves it makes. It
        /// requires non-null args.Empresa, args.Pessoa and args.Modelo, because their Id values and
        /// the Pessoa's fields are read.
        /// </summary>
        public static NotaFiscalEnergiaVO IniciarNotaEnergia(IEntityManager em, NotaFiscalEnergiaArgs args)
        {
            // Both dates are checked before any database access, so a missing date fails fast with
            // no query and no Operacao generated. The later ToDateTime conversions rely on these
            // checks having passed.
            if (!args.DataEmissao.HasValue)
            {
                throw new System.Exception("A data de emissão não pode ser vazia.");
            }

            if (!args.DataLancamento.HasValue)
            {
                throw new System.Exception("A data de lançamento não pode ser vazia.");
            }

            NotaFiscalEnergiaVO notaFiscalEnergia = new NotaFiscalEnergiaVO();
            // Duplicate check on the five key values. The new instance serves only as the template
            // whose property paths the lambdas name, and only Numero is selected. A non-null
            // result means a matching note already exists. For example, a second call with the
            // same Empresa, Pessoa, Modelo, Serie and Numero throws below. A different Serie with
            // the same Numero passes.
            notaFiscalEnergia = EntityUtils.GetEntityByCriteria(em, notaFiscalEnergia,
                ExpressionList.New(() => notaFiscalEnergia.Numero),
                EntityUtils.GetCriteria(
                    () => notaFiscalEnergia.Empresa.Id == args.Empresa.Id,
                    () => notaFiscalEnergia.Pessoa.Id == args.Pessoa.Id,
                    () => notaFiscalEnergia.Modelo.Id == args.Modelo.Id,
                    () => notaFiscalEnergia.Serie == args.Serie,
                    () => notaFiscalEnergia.Numero == args.Numero
                ));

            // Duplicate detection happens here in code, before anything is saved, so the exception
            // leaves the database untouched by this method.
            if (notaFiscalEnergia != null)
            {
                throw new System.Exception("Já existe uma Nota Fiscal de Energia com o mesmo Emitente, Modelo, Série e Número.");
            }

            // A fresh instance replaces the null lookup result. From here on it is filled only
            // from args, the generated Operacao and the Pessoa.
            notaFiscalEnergia = new NotaFiscalEnergiaVO();
            notaFiscalEnergia.Numero = args.Numero;
            notaFiscalEnergia.Pessoa = args.Pessoa;
            notaFiscalEnergia.Modelo = args.Modelo;
            notaFiscalEnergia.Serie = args.Serie;
            notaFiscalEnergia.Empresa = args.Empresa;
            // A new Operacao is generated for the given Empresa and Usuario with the flag set to
            // true. Its Descricao is then overwritten with a fixed label so the operation can be
            // identified as coming from an energy note.
            notaFiscalEnergia.Operacao = OperacaoBusiness.GerarOperacao(args.Empresa, args.Usuario, true);
            notaFiscalEnergia.Operacao.Descricao = "Nota Fiscal Energia";
            notaFiscalEnergia.TipoLigacaoEnergia = args.TipoLigacaoEnergia;
            notaFiscalEnergia.GrupoTensaoEnergia = args.GrupoTensaoEnergia;
            notaFiscalEnergia.CodigoConsumoEnergia = args.CodigoConsumoEnergia;
            notaFiscalEnergia.UnidadeConsumidora = args.UnidadeConsumidora;
            notaFiscalEnergia.Observacoes = args.Observacoes;
            notaFiscalEnergia.Cfop = args.Cfop;
            // Both values are known to be present after the checks above, so the nullable dates
            // are converted into the non-null DateTime fields the entity stores.
            notaFiscalEnergia.DataEmissao = ConvertibleUtils.ToDateTime(args.DataEmissao);
            notaFiscalEnergia.DataLancamento = ConvertibleUtils.ToDateTime(args.DataLancamento);
            notaFiscalEnergia.ContaContabil = args.ContaContabil;
            // The emitter fields are a copy of the Pessoa's NomeRazao, ApelidoFantasia, CpfCnpj
            // and RgIe taken at creation. They are stored on the note itself, so later edits to
            // the Pessoa do not change them through this code. A null Pessoa would already have
            // failed at the duplicate query.
            notaFiscalEnergia.EmitentePessoa = notaFiscalEnergia.Pessoa;
            notaFiscalEnergia.EmitenteNomeRazao = notaFiscalEnergia.Pessoa.NomeRazao;
            notaFiscalEnergia.EmitenteApelidoFantasia = notaFiscalEnergia.Pessoa.ApelidoFantasia;
            notaFiscalEnergia.EmitenteCpfCnpj = notaFiscalEnergia.Pessoa.CpfCnpj;
            notaFiscalEnergia.EmitentePessoa = notaFiscalEnergia.Pessoa;
            notaFiscalEnergia.EmitenteApelidoFantasia = notaFiscalEnergia.EmitentePessoa.ApelidoFantasia;
            notaFiscalEnergia.EmitenteNomeRazao = notaFiscalEnergia.EmitentePessoa.NomeRazao;
            notaFiscalEnergia.EmitenteCpfCnpj = notaFiscalEnergia.EmitentePessoa.CpfCnpj;
            notaFiscalEnergia.EmitenteRgIe = notaFiscalEnergia.EmitentePessoa.RgIe;
            notaFiscalEnergia.EmitenteNomeRazao = notaFiscalEnergia.EmitentePessoa.NomeRazao;

            // The note is flagged Persisted and placed in the Incompleta state before its first
            // save. Incompleta is the only starting state this method assigns.
            notaFiscalEnergia.Persisted = true;
            notaFiscalEnergia.Estado = NotaFiscalEnergiaEstado.Incompleta;
            // The Operacao is saved ahead of the note that references it. Both saves use the
            // caller's entity manager and so share its transaction.
            em.Save(notaFiscalEnergia.Operacao);
            em.Save(notaFiscalEnergia);

            return notaFiscalEnergia;
        }


        #region Calculo de Tributos
        /// <summary>
        /// Sum of BaseCalculoIcms over the note's items. For example, items with bases 100.00 and
        /// 50.00 give 150.00. A note with no items makes SUM return NULL, which COALESCE turns into
        /// 0. The item instance is only a template for the table name and field paths, and the
        /// note's Modelo, Pessoa and Empresa must be non-null for their Id values to be read.
        /// </summary>
        public static decimal GetTotalBaseIcms(IEntityManager entityManager, NotaFiscalEnergiaVO notaFiscalEnergia)
        {
            var notaFiscalEnergiaItem = new NotaFiscalEnergiaProdutoItemVO();
            // The SELECT has a single column, COALESCE(SUM(item.BaseCalculoIcms), 0), so
            // ExecuteScalar reads exactly one value.
            var dbSelect = DBQuery.Select().Field(DBFunction.Function(Function.COALESCE,
                                                                      DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalEnergiaItem.BaseCalculoIcms)),
                                                                      DBConst.Decimal(0)))
                .From(notaFiscalEnergiaItem)
                .WhereField(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Numero, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Numero))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Serie, Compare.EQUALS, DBConst.String(notaFiscalEnergia.Serie))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Modelo.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Modelo.Id))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Pessoa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Pessoa.Id))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Empresa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Empresa.Id));

            // The query is rendered to SQL for the database behind this entity manager, then
            // executed on it as a scalar read into decimal.
            var sql = dbSelect.ToSQLString(entityManager.DatabaseSqlBuilder());
            return entityManager.ExecuteScalar<decimal>(sql);
        }

        /// <summary>
        /// Plain average of IcmsPercentual across items, not weighted by each item's base. Items at
        /// 18 and 12 give 15 even if their bases differ. Following SQL's AVG, rows with a NULL
        /// percentage are left out. With no items, COALESCE makes the result 0.
        /// </summary>
        public static decimal GetMediaIcmsPercentual(IEntityManager entityManager, NotaFiscalEnergiaVO notaFiscalEnergia)
        {
            var notaFiscalEnergiaItem = new NotaFiscalEnergiaProdutoItemVO();
            var dbSelect = DBQuery.Select().Field(DBFunction.Function(Function.COALESCE,
                                                                      DBAggregate.Aggregate(AggregateFunction.AVG, DBField.Field(() => notaFiscalEnergiaItem.IcmsPercentual)),
                                                                      DBConst.Decimal(0)))
                .From(notaFiscalEnergiaItem)
                .WhereField(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Numero, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Numero))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Serie, Compare.EQUALS, DBConst.String(notaFiscalEnergia.Serie))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Modelo.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Modelo.Id))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Pessoa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Pessoa.Id))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Empresa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Empresa.Id));

            var sql = dbSelect.ToSQLString(entityManager.DatabaseSqlBuilder());
            return entityManager.ExecuteScalar<decimal>(sql);
        }

        /// <summary>
        /// Sum of IcmsValor over the note's items. It uses the same filter and the same
        /// COALESCE-to-0 rule as the ICMS base total, so a note without items reports 0 tax rather
        /// than NULL.
        /// </summary>
        public static decimal GetTotalIcms(IEntityManager entityManager, NotaFiscalEnergiaVO notaFiscalEnergia)
        {
            var notaFiscalEnergiaItem = new NotaFiscalEnergiaProdutoItemVO();
            var dbSelect = DBQuery.Select().Field(DBFunction.Function(Function.COALESCE,
                                                                      DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalEnergiaItem.IcmsValor)),
                                                                      DBConst.Decimal(0)))
                .From(notaFiscalEnergiaItem)
                .WhereField(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Numero, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Numero))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Serie, Compare.EQUALS, DBConst.String(notaFiscalEnergia.Serie))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Modelo.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Modelo.Id))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Pessoa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Pessoa.Id))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Empresa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Empresa.Id));

            var sql = dbSelect.ToSQLString(entityManager.DatabaseSqlBuilder());
            return entityManager.ExecuteScalar<decimal>(sql);
        }

        /// <summary>
        /// Unweighted average of PisPercentual over the note's items. For example, 1.65 and 0.65
        /// give 1.15. With no items the result is 0, because COALESCE replaces the NULL average.
        /// </summary>
        public static decimal GetMediaPisPercentual(IEntityManager entityManager, NotaFiscalEnergiaVO notaFiscalEnergia)
        {
            var notaFiscalEnergiaItem = new NotaFiscalEnergiaProdutoItemVO();
            var dbSelect = DBQuery.Select().Field(DBFunction.Function(Function.COALESCE,
                                                                      DBAggregate.Aggregate(AggregateFunction.AVG, DBField.Field(() => notaFiscalEnergiaItem.PisPercentual)),
                                                                      DBConst.Decimal(0)))
                .From(notaFiscalEnergiaItem)
                .WhereField(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Numero, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Numero))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Serie, Compare.EQUALS, DBConst.String(notaFiscalEnergia.Serie))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Modelo.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Modelo.Id))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Pessoa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Pessoa.Id))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Empresa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Empresa.Id));

            var sql = dbSelect.ToSQLString(entityManager.DatabaseSqlBuilder());
            return entityManager.ExecuteScalar<decimal>(sql);
        }

        /// <summary>
        /// Sum of PisValor over the note's items, computed independently of the PIS base and rate
        /// queries. The stored item values are added as they are and are not recomputed here.
        /// </summary>
        public static decimal GetTotalPis(IEntityManager entityManager, NotaFiscalEnergiaVO notaFiscalEnergia)
        {
            var notaFiscalEnergiaItem = new NotaFiscalEnergiaProdutoItemVO();
            var dbSelect = DBQuery.Select().Field(DBFunction.Function(Function.COALESCE,
                                                                      DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalEnergiaItem.PisValor)),
                                                                      DBConst.Decimal(0)))
                .From(notaFiscalEnergiaItem)
                .WhereField(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Numero, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Numero))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Serie, Compare.EQUALS, DBConst.String(notaFiscalEnergia.Serie))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Modelo.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Modelo.Id))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Pessoa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Pessoa.Id))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Empresa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Empresa.Id));

            var sql = dbSelect.ToSQLString(entityManager.DatabaseSqlBuilder());
            return entityManager.ExecuteScalar<decimal>(sql);
        }

        /// <summary>
        /// Sum of BaseCalculoPis over the note's items, or 0 when the note has none.
        /// </summary>
        public static decimal GetTotalBasePis(IEntityManager entityManager, NotaFiscalEnergiaVO notaFiscalEnergia)
        {
            var notaFiscalEnergiaItem = new NotaFiscalEnergiaProdutoItemVO();
            var dbSelect = DBQuery.Select().Field(DBFunction.Function(Function.COALESCE,
                                                                      DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalEnergiaItem.BaseCalculoPis)),
                                                                      DBConst.Decimal(0)))
                .From(notaFiscalEnergiaItem)
                .WhereField(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Numero, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Numero))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Serie, Compare.EQUALS, DBConst.String(notaFiscalEnergia.Serie))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Modelo.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Modelo.Id))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Pessoa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Pessoa.Id))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Empresa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Empresa.Id));

            var sql = dbSelect.ToSQLString(entityManager.DatabaseSqlBuilder());
            return entityManager.ExecuteScalar<decimal>(sql);
        }

        /// <summary>
        /// Unweighted average of CofinsPercentual over the note's items, with the same NULL
        /// handling as the other averages. For example, 7.6 and 3.0 give 5.3.
        /// </summary>
        public static decimal GetMediaCofinsPercentual(IEntityManager entityManager, NotaFiscalEnergiaVO notaFiscalEnergia)
        {
            var notaFiscalEnergiaItem = new NotaFiscalEnergiaProdutoItemVO();
            var dbSelect = DBQuery.Select().Field(DBFunction.Function(Function.COALESCE,
                                                                      DBAggregate.Aggregate(AggregateFunction.AVG, DBField.Field(() => notaFiscalEnergiaItem.CofinsPercentual)),
                                                                      DBConst.Decimal(0)))
                .From(notaFiscalEnergiaItem)
                .WhereField(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Numero, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Numero))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Serie, Compare.EQUALS, DBConst.String(notaFiscalEnergia.Serie))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Modelo.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Modelo.Id))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Pessoa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Pessoa.Id))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Empresa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Empresa.Id));

            var sql = dbSelect.ToSQLString(entityManager.DatabaseSqlBuilder());
            return entityManager.ExecuteScalar<decimal>(sql);
        }

        /// <summary>
        /// Sum of CofinsValor over the note's items, or 0 when there are none. Like the other
        /// totals, it reads what is stored on the items.
        /// </summary>
        public static decimal GetTotalCofins(IEntityManager entityManager, NotaFiscalEnergiaVO notaFiscalEnergia)
        {
            var notaFiscalEnergiaItem = new NotaFiscalEnergiaProdutoItemVO();
            var dbSelect = DBQuery.Select().Field(DBFunction.Function(Function.COALESCE,
                                                                      DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalEnergiaItem.CofinsValor)),
                                                                      DBConst.Decimal(0)))
                .From(notaFiscalEnergiaItem)
                .WhereField(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Numero, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Numero))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Serie, Compare.EQUALS, DBConst.String(notaFiscalEnergia.Serie))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Modelo.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Modelo.Id))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Pessoa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Pessoa.Id))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Empresa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Empresa.Id));

            var sql = dbSelect.ToSQLString(entityManager.DatabaseSqlBuilder());
            return entityManager.ExecuteScalar<decimal>(sql);
        }

        /// <summary>
        /// Sum of BaseCalculoCofins over the note's items, or 0 when the note has no items.
        /// </summary>
        public static decimal GetTotalBaseCofins(IEntityManager entityManager, NotaFiscalEnergiaVO notaFiscalEnergia)
        {
            var notaFiscalEnergiaItem = new NotaFiscalEnergiaProdutoItemVO();
            var dbSelect = DBQuery.Select().Field(DBFunction.Function(Function.COALESCE,
                                                                      DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalEnergiaItem.BaseCalculoCofins)),
                                                                      DBConst.Decimal(0)))
                .From(notaFiscalEnergiaItem)
                .WhereField(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Numero, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Numero))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Serie, Compare.EQUALS, DBConst.String(notaFiscalEnergia.Serie))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Modelo.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Modelo.Id))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Pessoa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Pessoa.Id))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Empresa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Empresa.Id));

            var sql = dbSelect.ToSQLString(entityManager.DatabaseSqlBuilder());
            return entityManager.ExecuteScalar<decimal>(sql);
        }

        /// <summary>
        /// Net product total: for each item, ValorTotalLiquido minus DescontoValor, summed. For
        /// example, items (200, 20) and (100, 0) give 180 + 100 = 280. In SQL, an item where either
        /// column is NULL gives a NULL difference, which SUM leaves out. No items yields 0 through
        /// COALESCE.
        /// </summary>
        public static decimal GetTotalProdutos(IEntityManager entityManager, NotaFiscalEnergiaVO notaFiscalEnergia)
        {
            var notaFiscalEnergiaItem = new NotaFiscalEnergiaProdutoItemVO();
            var dbSelect = DBQuery.Select().Field(DBFunction.Function(Function.COALESCE,
                                                                      DBAggregate.Aggregate(AggregateFunction.SUM, DBCalc.Minus(DBField.Field(() => notaFiscalEnergiaItem.ValorTotalLiquido), DBField.Field(() => notaFiscalEnergiaItem.DescontoValor))),
                                                                      DBConst.Decimal(0)))
                .From(notaFiscalEnergiaItem)
                .WhereField(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Numero, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Numero))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Serie, Compare.EQUALS, DBConst.String(notaFiscalEnergia.Serie))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Modelo.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Modelo.Id))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Pessoa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Pessoa.Id))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Empresa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Empresa.Id));

            var sql = dbSelect.ToSQLString(entityManager.DatabaseSqlBuilder());
            return entityManager.ExecuteScalar<decimal>(sql);
        }
        /// <summary>
        /// Sum of DescontoValor alone over the note's items. GetTotalProdutos already subtracts
        /// these same discounts per item.
        /// </summary>
        public static decimal GetTotalDesconto(IEntityManager entityManager, NotaFiscalEnergiaVO notaFiscalEnergia)
        {
            var notaFiscalEnergiaItem = new NotaFiscalEnergiaProdutoItemVO();
            var dbSelect = DBQuery.Select().Field(DBFunction.Function(Function.COALESCE,
                                                                      DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalEnergiaItem.DescontoValor)),
                                                                      DBConst.Decimal(0)))
                .From(notaFiscalEnergiaItem)
                .WhereField(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Numero, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Numero))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Serie, Compare.EQUALS, DBConst.String(notaFiscalEnergia.Serie))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Modelo.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Modelo.Id))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Pessoa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Pessoa.Id))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Empresa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Empresa.Id));

            var sql = dbSelect.ToSQLString(entityManager.DatabaseSqlBuilder());
            return entityManager.ExecuteScalar<decimal>(sql);
        }
        /// <summary>
        /// Sum of OutrasDespesas over the note's items, or 0 when the note has none.
        /// </summary>
        public static decimal GetTotalOutrasDespesas(IEntityManager entityManager, NotaFiscalEnergiaVO notaFiscalEnergia)
        {
            var notaFiscalEnergiaItem = new NotaFiscalEnergiaProdutoItemVO();
            var dbSelect = DBQuery.Select().Field(DBFunction.Function(Function.COALESCE,
                                                                      DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalEnergiaItem.OutrasDespesas)),
                                                                      DBConst.Decimal(0)))
                .From(notaFiscalEnergiaItem)
                .WhereField(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Numero, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Numero))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Serie, Compare.EQUALS, DBConst.String(notaFiscalEnergia.Serie))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Modelo.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Modelo.Id))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Pessoa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Pessoa.Id))
                .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Empresa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Empresa.Id));

            var sql = dbSelect.ToSQLString(entityManager.DatabaseSqlBuilder());
            return entityManager.ExecuteScalar<decimal>(sql);
        }
        #endregion

        /// <summary>
        /// Number of items belonging to the note, matched on the same five key values. Unlike the
        /// other queries it takes no entity manager: it creates and disposes its own, with no
        /// transaction, so it runs apart from any transaction the caller holds.
        /// </summary>
        public static int GetProdutosCount(NotaFiscalEnergiaVO notaFiscalEnergia)
        {
            using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                var notaFiscalEnergiaItem = new NotaFiscalEnergiaProdutoItemVO();
                // COUNT already returns 0 for a note with no items, so unlike the sums and
                // averages this query needs no COALESCE.
                var dbSelect = DBQuery.Select().Field(DBAggregate.Aggregate(AggregateFunction.COUNT, DBField.Field(() => notaFiscalEnergiaItem.Id)))
                    .From(notaFiscalEnergiaItem)
                    .WhereField(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Numero, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Numero))
                    .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Serie, Compare.EQUALS, DBConst.String(notaFiscalEnergia.Serie))
                    .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Modelo.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Modelo.Id))
                    .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Pessoa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Pessoa.Id))
                    .AndWhere(notaFiscalEnergiaItem.TableAttribute.Name, () => notaFiscalEnergiaItem.NotaFiscalEnergia.Empresa.Id, Compare.EQUALS, DBConst.Int32(notaFiscalEnergia.Empresa.Id));

                var sql = dbSelect.ToSQLString(entityManager.DatabaseSqlBuilder());
                // The single COUNT value is read as int. The using block disposes the entity
                // manager after the return value is obtained.
                return entityManager.ExecuteScalar<int>(sql);
            }
        }
    }
}
