/*
 * Creates transport invoice records and computes totals over their product items.
 * CompararChaveAcessoNFe checks an access key string against a note's emission year-month, issuer
 * CPF/CNPJ, model, series and number. IniciarNotaTransporte validates the arguments and rejects a
 * duplicate of the five-part key (company, issuer, model, series, number). It then fills a new
 * note from the arguments, generates an operation for it, copies the emitter, consignee and
 * redispatch party data onto it, and saves the operation and then the note. The totals and count
 * methods each build one SELECT over the product items that match the note's five-part key, run it
 * as a scalar query and return the value. All members are static and share no state.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using Veltatec.NFe.Util.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Transporte;
using PelnoDex.Domain.Enums.NotaFiscal;
using System;
using System.Linq.Expressions;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    /// <summary>
    /// The class declares only static methods and no fields. Each method either receives an entity
    /// manager or creates and disposes its own.
    /// </summary>
    public class NotaFiscalTransporteBusiness
    {
        #region Métodos Estáticos

        /// <summary>
        /// Checks in order that the key agrees with the note on emission year-month, issuer
        /// CPF/CNPJ, model id, series and number, and returns normally only when all five match.
        /// The note's DataEmissao, Pessoa and Modelo are read here, so all three must be set.
        /// </summary>
        public static void CompararChaveAcessoNFe(NotaFiscalTransporteVO notaFiscalFornecedor, string chave)
        {
            // The try wraps every check, so any failure goes through the catch below. That
            // includes a mismatch and any error raised while extracting parts of the key.
            try
            {
                // The emission date is formatted as a two-digit year followed by a two-digit month
                // and compared as a string with the year-month part taken from the key, so the day
                // and time do not matter.
                if (FormaterUtils.FormatDate(notaFiscalFornecedor.DataEmissao, "yyMM") != NFeUtils.GetAnoMesFromChave(chave))
                {
                    throw new Exception("A Data da Chave difere da nota.");
                }

                // This is an exact string comparison with the CpfCnpj stored on the issuer, so
                // both values must be written in the same form, for example both as digits only.
                if (notaFiscalFornecedor.Pessoa.CpfCnpj != NFeUtils.GetCnpjFromChave(chave))
                {
                    throw new Exception("O CNPJ da Chave difere da nota.");
                }

                // The note's model id must equal the model value read from the key.
                if (notaFiscalFornecedor.Modelo.Id != NFeUtils.GetModeloFromChave(chave))
                {
                    throw new Exception("O Modelo da Chave difere da nota.");
                }

                // Both sides go through ConvertibleUtils.ToInteger, so leading zeros do not
                // matter. A series of "1" on the note matches "001" in the key.
                if (ConvertibleUtils.ToInteger(notaFiscalFornecedor.Serie) != ConvertibleUtils.ToInteger((NFeUtils.GetSerieFromChave(chave))))
                {
                    throw new Exception("A Série da Chave difere da nota.");
                }

                // Numero is already an integer on the note, so only the key part is converted. For
                // example, "000000123" from the key becomes 123.
                if (notaFiscalFornecedor.Numero != ConvertibleUtils.ToInteger(NFeUtils.GetNumeroFromChave(chave)))
                {
                    throw new Exception("O Número da Chave difere da nota.");
                }
            }
            catch
            {
                // The caller receives only this message for any failure inside the try, including
                // the specific mismatch exceptions thrown above.
                throw new Exception("A chave da nota está incorreta ou possui uma formação errada.");
            }
        }

        /// <summary>
        /// Owns the unit of work: it opens a new entity manager, runs the creation overload inside
        /// a transaction and returns the saved note. Use the other overload when the caller already
        /// holds an entity manager and a transaction.
        /// </summary>
        public static NotaFiscalTransporteVO IniciarNotaTransporte(NotaFiscalTransporteArgs args)
        {
            NotaFiscalTransporteVO notaFiscalTransporte;

            // The using block disposes the entity manager on every path, after the commit or the
            // rollback.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    // The transaction starts before the duplicate lookup, so the lookup and both
                    // saves run inside it.
                    em.BeginTransaction();

                    notaFiscalTransporte = IniciarNotaTransporte(em, args);

                    // The commit happens only after both saves in the inner overload succeed, so
                    // the operation and the note are stored together.
                    em.CommitTransaction();
                }
                catch
                {
                    // On any failure, including the validation and duplicate exceptions thrown by
                    // the inner overload, the saves are rolled back and the exception is rethrown
                    // unchanged.
                    em.RollbackTransaction();

                    throw;
                }
            }

            return notaFiscalTransporte;
        }

        /// <summary>
        /// Validates the arguments, rejects a duplicate, and saves a new operation and note through
        /// the given entity manager. It neither begins nor commits a transaction, so whether the
        /// two saves are atomic depends on the caller. The returned note is always in state
        /// Incompleta.
        /// </summary>
        public static NotaFiscalTransporteVO IniciarNotaTransporte(IEntityManager em, NotaFiscalTransporteArgs args)
        {
            // Both dates are checked before any database access, so a missing date fails without
            // running a query.
            if (!args.DataEmissao.HasValue)
            {
                throw new Exception("A data de emissão não pode ser vazia.");
            }

            if (!args.DataLancamento.HasValue)
            {
                throw new Exception("A data de lançamento não pode ser vazia.");
            }

            // This instance is the query template whose properties the criteria expressions below
            // refer to.
            NotaFiscalTransporteVO notaFiscalTransporte = new NotaFiscalTransporteVO();

            // Looks for an existing note with the same company, issuer, model, series and number,
            // and loads only Numero. A non-null result means that five-part key is already taken.
            notaFiscalTransporte =
                EntityUtils.GetEntityByCriteria(em, notaFiscalTransporte,
                ExpressionList.New(() => notaFiscalTransporte.Numero),
                EntityUtils.GetCriteria(new Expression<Func<bool>>[] {
                () => notaFiscalTransporte.Empresa.Id == args.Empresa.Id,
                () => notaFiscalTransporte.Pessoa.Id == args.Pessoa.Id,
                () => notaFiscalTransporte.Modelo.Id == args.Modelo.Id,
                () => notaFiscalTransporte.Serie == args.Serie,
                () => notaFiscalTransporte.Numero == args.Numero
            }));

            // Company is part of the lookup even though the message does not mention it. A match
            // on all five parts is enough to reject the new note.
            if (notaFiscalTransporte != null)
            {
                throw new Exception("Já existe uma Nota Fiscal de Transporte com o mesmo Emitente, Modelo, Série e Número.");
            }

            // A fresh instance replaces the template. Its fields are copied directly from args,
            // with no further validation here.
            notaFiscalTransporte = new NotaFiscalTransporteVO();
            notaFiscalTransporte.Numero = args.Numero;
            notaFiscalTransporte.Pessoa = args.Pessoa;
            notaFiscalTransporte.Modelo = args.Modelo;
            notaFiscalTransporte.Serie = args.Serie;
            notaFiscalTransporte.Empresa = args.Empresa;
            notaFiscalTransporte.Chave = args.Chave;
            notaFiscalTransporte.PlacaVeiculo = args.PlacaVeiculo;
            notaFiscalTransporte.PlacaVeiculoUf = args.PlacaVeiculoUf;

            // Every note gets its own newly generated operation for the company and user in args.
            // That operation is saved before the note below.
            notaFiscalTransporte.Operacao = OperacaoBusiness.GerarOperacao(args.Empresa, args.Usuario, true);
            notaFiscalTransporte.Operacao.Descricao = "Nota Fiscal Transporte";

            notaFiscalTransporte.TipoFreteTransporte = args.TipoFreteTransporte;
            notaFiscalTransporte.TipoCteTransporte = args.TipoCteTransporte;
            notaFiscalTransporte.TipoRedespachoTransporte = args.TipoRedespacho;

            notaFiscalTransporte.MunicipioOrigem = args.MunicipioOrigem;
            notaFiscalTransporte.MunicipioDestino = args.MunicipioDestino;

            notaFiscalTransporte.Observacoes = args.Observacoes;

            notaFiscalTransporte.Cfop = args.Cfop;
            notaFiscalTransporte.ContaContabil = args.ContaContabil;

            // Thanks to the HasValue checks above, these conversions always receive a value.
            notaFiscalTransporte.DataEmissao = ConvertibleUtils.ToDateTime(args.DataEmissao);
            notaFiscalTransporte.DataLancamento = ConvertibleUtils.ToDateTime(args.DataLancamento);

            notaFiscalTransporte.DespachoValor = args.DespachoValor;
            notaFiscalTransporte.ColetaValor = args.ColetaValor;
            notaFiscalTransporte.PedagioValor = args.PedagioValor;
            notaFiscalTransporte.OutrasDespesasValor = args.OutrasDespesasValor;

            // The emitter is the same person as Pessoa. Its names and documents are copied onto
            // the note's own fields, so the note stores the values as they were when it was
            // created.
            notaFiscalTransporte.EmitentePessoa = notaFiscalTransporte.Pessoa;
            // Reading these properties requires Pessoa to be non-null. A missing issuer fails
            // here, before anything is saved.
            notaFiscalTransporte.EmitenteApelidoFantasia = notaFiscalTransporte.EmitentePessoa.ApelidoFantasia;
            notaFiscalTransporte.EmitenteNomeRazao = notaFiscalTransporte.EmitentePessoa.NomeRazao;
            notaFiscalTransporte.EmitenteCpfCnpj = notaFiscalTransporte.EmitentePessoa.CpfCnpj;
            notaFiscalTransporte.EmitenteRgIe = notaFiscalTransporte.EmitentePessoa.RgIe;

            // The consignee is optional. Without it, the consignee fields keep their defaults.
            // With it, the same copy pattern used for the emitter is applied.
            if (args.Consignatario != null)
            {
                notaFiscalTransporte.ConsignatarioPessoa = args.Consignatario;
                notaFiscalTransporte.ConsignatarioApelidoFantasia = notaFiscalTransporte.ConsignatarioPessoa.ApelidoFantasia;
                notaFiscalTransporte.ConsignatarioNomeRazao = notaFiscalTransporte.ConsignatarioPessoa.NomeRazao;
                notaFiscalTransporte.ConsignatarioCpfCnpj = notaFiscalTransporte.ConsignatarioPessoa.CpfCnpj;
                notaFiscalTransporte.ConsignatarioRgIe = notaFiscalTransporte.ConsignatarioPessoa.RgIe;
            }

            // A redispatch party is optional. When it is absent, all redispatch fields stay at
            // their defaults.
            if (args.Redespacho != null)
            {
                notaFiscalTransporte.RedespachoPessoa = args.Redespacho;
                notaFiscalTransporte.RedespachoApelidoFantasia = notaFiscalTransporte.RedespachoPessoa.ApelidoFantasia;
                notaFiscalTransporte.RedespachoNomeRazao = notaFiscalTransporte.RedespachoPessoa.NomeRazao;
                notaFiscalTransporte.RedespachoCpfCnpj = notaFiscalTransporte.RedespachoPessoa.CpfCnpj;
                notaFiscalTransporte.RedespachoRgIe = notaFiscalTransporte.RedespachoPessoa.RgIe;
            }
            notaFiscalTransporte.Persisted = true;
            // Every note created here starts as Incompleta. Nothing in this class moves a note to
            // another state.
            notaFiscalTransporte.Estado = NotaFiscalTransporteEstado.Incompleta;

            // The note references this operation, so the operation is saved first.
            em.Save(notaFiscalTransporte.Operacao);

            em.Save(notaFiscalTransporte);

            return notaFiscalTransporte;
        }


        #endregion

        /// <summary>
        /// Sums BaseCalculoIcms over the note's product items. Items are matched by the five-part
        /// key (number, series, model id, issuer id, company id) rather than by a single id, so all
        /// five must be set on the argument.
        /// </summary>
        public static decimal GetTotalBaseIcms(NotaFiscalTransporteVO notaFiscalTransporte)
        {
            // Each call opens and disposes its own entity manager instead of taking one, and it
            // starts no explicit transaction.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                // This instance is used only so the query builder can read column and table names
                // from its properties and its TableAttribute.
                NotaFiscalTransporteProdutoItemVO notaFiscalTransporteItem = new NotaFiscalTransporteProdutoItemVO();
                // COALESCE(SUM(column), 0) turns the NULL that SUM returns over zero rows into 0.
                // For example, items with bases 100.00 and 50.50 give 150.50, and a note with no
                // items gives 0. Serie is compared as a string constant; the other four key parts
                // are compared as Int32.
                string query = DBQuery.Select()
                    .Field(DBFunction.Function(Function.COALESCE, DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalTransporteItem.BaseCalculoIcms)), DBConst.Decimal(0)))
                    .From(notaFiscalTransporteItem)
                    .WhereField(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Numero, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Numero))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Serie, Compare.Equal, DBConst.String(notaFiscalTransporte.Serie))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Modelo.Id))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Pessoa.Id))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Empresa.Id))
                    .ToSQLString(em.DatabaseSqlBuilder(), false);

                // Runs the generated SQL text and reads the single resulting value as a decimal.
                return DataUtils.ExecuteScalar<decimal>(em, query);
            }
        }

        /// <summary>
        /// Uses the same query shape and five-part key as GetTotalBaseIcms but sums IcmsValor. For
        /// example, items with 12.00 and 6.06 give 18.06, and a note with no items gives 0.
        /// </summary>
        public static decimal GetTotalIcms(NotaFiscalTransporteVO notaFiscalTransporte)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                NotaFiscalTransporteProdutoItemVO notaFiscalTransporteItem = new NotaFiscalTransporteProdutoItemVO();
                string query = DBQuery.Select()
                    .Field(DBFunction.Function(Function.COALESCE, DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalTransporteItem.IcmsValor)), DBConst.Decimal(0)))
                    .From(notaFiscalTransporteItem)
                    .WhereField(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Numero, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Numero))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Serie, Compare.Equal, DBConst.String(notaFiscalTransporte.Serie))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Modelo.Id))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Pessoa.Id))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Empresa.Id))
                    .ToSQLString(em.DatabaseSqlBuilder(), false);

                return DataUtils.ExecuteScalar<decimal>(em, query);
            }
        }

        /// <summary>
        /// Uses the same query shape as the other totals but sums BaseCalculoPis over the items
        /// matching the note's five-part key. A note with no items gives 0.
        /// </summary>
        public static decimal GetTotalBasePis(NotaFiscalTransporteVO notaFiscalTransporte)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                NotaFiscalTransporteProdutoItemVO notaFiscalTransporteItem = new NotaFiscalTransporteProdutoItemVO();
                string query = DBQuery.Select()
                    .Field(DBFunction.Function(Function.COALESCE, DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalTransporteItem.BaseCalculoPis)), DBConst.Decimal(0)))
                    .From(notaFiscalTransporteItem)
                    .WhereField(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Numero, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Numero))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Serie, Compare.Equal, DBConst.String(notaFiscalTransporte.Serie))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Modelo.Id))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Pessoa.Id))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Empresa.Id))
                    .ToSQLString(em.DatabaseSqlBuilder(), false);

                return DataUtils.ExecuteScalar<decimal>(em, query);
            }
        }

        /// <summary>
        /// Uses the same query shape but sums PisValor. For example, items with 1.65 and 0.35 give
        /// 2.00, and a note with no items gives 0.
        /// </summary>
        public static decimal GetTotalPis(NotaFiscalTransporteVO notaFiscalTransporte)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                NotaFiscalTransporteProdutoItemVO notaFiscalTransporteItem = new NotaFiscalTransporteProdutoItemVO();
                string query = DBQuery.Select()
                    .Field(DBFunction.Function(Function.COALESCE, DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalTransporteItem.PisValor)), DBConst.Decimal(0)))
                    .From(notaFiscalTransporteItem)
                    .WhereField(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Numero, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Numero))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Serie, Compare.Equal, DBConst.String(notaFiscalTransporte.Serie))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Modelo.Id))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Pessoa.Id))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Empresa.Id))
                    .ToSQLString(em.DatabaseSqlBuilder(), false);

                return DataUtils.ExecuteScalar<decimal>(em, query);
            }
        }


        /// <summary>
        /// Uses the same query shape but sums BaseCalculoCofins over the items matching the note's
        /// five-part key. A note with no items gives 0.
        /// </summary>
        public static decimal GetTotalBaseCofins(NotaFiscalTransporteVO notaFiscalTransporte)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                NotaFiscalTransporteProdutoItemVO notaFiscalTransporteItem = new NotaFiscalTransporteProdutoItemVO();
                string query = DBQuery.Select()
                    .Field(DBFunction.Function(Function.COALESCE, DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalTransporteItem.BaseCalculoCofins)), DBConst.Decimal(0)))
                    .From(notaFiscalTransporteItem)
                    .WhereField(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Numero, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Numero))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Serie, Compare.Equal, DBConst.String(notaFiscalTransporte.Serie))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Modelo.Id))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Pessoa.Id))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Empresa.Id))
                    .ToSQLString(em.DatabaseSqlBuilder(), false);

                return DataUtils.ExecuteScalar<decimal>(em, query);
            }
        }

        /// <summary>
        /// Uses the same query shape but sums CofinsValor. For example, items with 7.60 and 3.04
        /// give 10.64, and a note with no items gives 0.
        /// </summary>
        public static decimal GetTotalCofins(NotaFiscalTransporteVO notaFiscalTransporte)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                NotaFiscalTransporteProdutoItemVO notaFiscalTransporteItem = new NotaFiscalTransporteProdutoItemVO();
                string query = DBQuery.Select()
                    .Field(DBFunction.Function(Function.COALESCE, DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalTransporteItem.CofinsValor)), DBConst.Decimal(0)))
                    .From(notaFiscalTransporteItem)
                    .WhereField(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Numero, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Numero))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Serie, Compare.Equal, DBConst.String(notaFiscalTransporte.Serie))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Modelo.Id))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Pessoa.Id))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Empresa.Id))
                    .ToSQLString(em.DatabaseSqlBuilder(), false);

                return DataUtils.ExecuteScalar<decimal>(em, query);
            }
        }

        /// <summary>
        /// Uses the same query shape but sums ValorTotalBruto. DescontoValor is not subtracted
        /// here; its sum comes separately from GetTotalDesconto.
        /// </summary>
        public static decimal GetTotalProdutos(NotaFiscalTransporteVO notaFiscalTransporte)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                NotaFiscalTransporteProdutoItemVO notaFiscalTransporteItem = new NotaFiscalTransporteProdutoItemVO();
                string query = DBQuery.Select()
                    .Field(DBFunction.Function(Function.COALESCE, DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalTransporteItem.ValorTotalBruto)), DBConst.Decimal(0)))
                    .From(notaFiscalTransporteItem)
                    .WhereField(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Numero, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Numero))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Serie, Compare.Equal, DBConst.String(notaFiscalTransporte.Serie))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Modelo.Id))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Pessoa.Id))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Empresa.Id))
                    .ToSQLString(em.DatabaseSqlBuilder(), false);

                return DataUtils.ExecuteScalar<decimal>(em, query);
            }
        }

        /// <summary>
        /// Uses the same query shape but sums DescontoValor over the items matching the note's
        /// five-part key. A note with no items gives 0.
        /// </summary>
        public static decimal GetTotalDesconto(NotaFiscalTransporteVO notaFiscalTransporte)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                NotaFiscalTransporteProdutoItemVO notaFiscalTransporteItem = new NotaFiscalTransporteProdutoItemVO();
                string query = DBQuery.Select()
                    .Field(DBFunction.Function(Function.COALESCE, DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalTransporteItem.DescontoValor)), DBConst.Decimal(0)))
                    .From(notaFiscalTransporteItem)
                    .WhereField(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Numero, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Numero))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Serie, Compare.Equal, DBConst.String(notaFiscalTransporte.Serie))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Modelo.Id))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Pessoa.Id))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Empresa.Id))
                    .ToSQLString(em.DatabaseSqlBuilder(), false);

                return DataUtils.ExecuteScalar<decimal>(em, query);
            }
        }

        /// <summary>
        /// Counts the product items that belong to the note, matched by the same five-part key as
        /// the totals methods.
        /// </summary>
        public static int GetProdutosCount(NotaFiscalTransporteVO notaFiscalTransporte)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                NotaFiscalTransporteProdutoItemVO notaFiscalTransporteItem = new NotaFiscalTransporteProdutoItemVO();
                // No COALESCE is needed here because COUNT over zero rows returns 0. COUNT(Id)
                // counts only rows whose Id is not NULL. For example, a note with three items
                // gives 3.
                string query = DBQuery.Select()
                    .Field(DBAggregate.Aggregate(AggregateFunction.COUNT, DBField.Field(() => notaFiscalTransporteItem.Id)))
                    .From(notaFiscalTransporteItem)
                    .WhereField(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Numero, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Numero))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Serie, Compare.Equal, DBConst.String(notaFiscalTransporte.Serie))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Modelo.Id))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Pessoa.Id))
                    .AndWhere(notaFiscalTransporteItem.TableAttribute.Name, () => notaFiscalTransporteItem.NotaFiscalTransporte.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalTransporte.Empresa.Id))
                    .ToSQLString(em.DatabaseSqlBuilder(), false);

                // The count is read as an int rather than a decimal, unlike the totals methods.
                return DataUtils.ExecuteScalar<int>(em, query);
            }
        }

    }
}
