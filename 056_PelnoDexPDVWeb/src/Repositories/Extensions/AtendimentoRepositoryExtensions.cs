/*
 * Builds, for five service entities (points of sale, sales channels, comandas, comanda locations
 * and delivery people), a query over a caller-named table that selects a few columns ordered by
 * Id. Each query is paired with a preprocessing action. Each public ...Typle method is an
 * extension on a repository that implements both IRepository and IAtendimentoRepository. It
 * creates a blank model, hands it to a private builder, and returns the query together with the
 * matching Preprocess method bound to the same repository type. Comanda and location queries can
 * be narrowed by company id, and comanda queries also by a list of ids.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Atendimento;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.PDV.Web.Repositories.Extensions
{
    internal static class AtendimentoRepositoryExtensions
    {
        /// <summary>
        /// Selects only Id and Descricao, ordered by Id, with no filters, so every row of the named
        /// table is covered.
        /// </summary>
        private static Query<T> PontoVendaCsvQuery<T>(this T model, string tableName)
            where T : PontoVenda =>
            model.Of(tableName)
                            .Select(
                                m => m.Id,
                                m => m.Descricao)
                            .OrderBy(
                                m => m.Id);

        /// <summary>
        /// A fresh PontoVenda is the receiver for the private builder, which infers T as PontoVenda
        /// from it.
        /// </summary>
        public static (Query<PontoVenda> Query, Action<PontoVenda> Preprocesser) PontoVendaCsvQueryTyple<TRep>(this TRep repository, string tableName)
            where TRep : IRepository, IAtendimentoRepository
        {
            PontoVenda model = new PontoVenda();

            Query<PontoVenda> query = model.PontoVendaCsvQuery(tableName);

            // The method group is closed over TRep, giving callers an Action<PontoVenda> to run on
            // each entity.
            return (query, PreprocessPontoVenda<TRep>);
        }

        private static Query<CanalVenda> CanalVendaCsvQuery(this CanalVenda model, string tableName) =>
            model.Of(tableName)
                            .Select(
                                m => m.Id,
                                m => m.Descricao)
                            .OrderBy(
                                m => m.Id);

        public static (Query<CanalVenda> Query, Action<CanalVenda> Preprocesser) CanalVendaCsvQueryTyple<TRep>(this TRep repository, string tableName)
            where TRep : IRepository, IAtendimentoRepository
        {
            Query<CanalVenda> query = new CanalVenda().CanalVendaCsvQuery(tableName);

            return (query, PreprocessCanalVenda<TRep>);
        }

        /// <summary>
        /// Selects Id, Descricao, Numero and the two flags, ordered by Id. The optional company
        /// condition is added before any id conditions.
        /// </summary>
        private static Query<T> ComandaCsvQuery<T>(this T model, string tableName, IList<double> comandaIds, int? empresaId)
            where T : Comanda
        {
            Query<T> query = model.Of(tableName)
                            .Select(
                                m => m.Id,
                                m => m.Descricao,
                                m => m.Numero,
                                m => m.IsBloqueada,
                                m => m.IsEntrega)
                            .OrderBy(m => m.Id);

            // The company condition is added only when a value is supplied, so null leaves the
            // query without a company restriction.
            if (empresaId.HasValue)
                query.WhereAnd(m => m.EmpresaId, empresaId);

            // A null comandaIds throws on Count. An empty list adds no id conditions. Each id,
            // duplicates included, adds its own WhereOr, so [3, 7] adds two conditions on Id.
            if (comandaIds.Count > 0)
                foreach (double id in comandaIds)
                    query.WhereOr(m => m.Id, id);

            return query;
        }

        /// <summary>
        /// empresaId defaults to null, giving no company restriction, but comandaIds must still be
        /// a non-null list.
        /// </summary>
        public static (Query<Comanda> Query, Action<Comanda> Preprocesser) ComandaCsvQueryTyple<TRep>(this TRep repository, string tableName, IList<double> comandaIds, int? empresaId = null)
            where TRep : IRepository, IAtendimentoRepository
        {
            Comanda model = new Comanda();

            Query<Comanda> query = model.ComandaCsvQuery(tableName, comandaIds, empresaId);

            return (query, PreprocessComanda<TRep>);
        }

        /// <summary>
        /// Like the comanda builder, but it selects only Id, Descricao and Numero and has no id
        /// list.
        /// </summary>
        private static Query<T> LocalizacaoComandaCsvQuery<T>(this T model, string tableName, int? empresaId)
            where T : LocalizacaoComanda
        {
            Query<T> query = model.Of(tableName)
                            .Select(
                                m => m.Id,
                                m => m.Descricao,
                                m => m.Numero)
                            .OrderBy(
                                m => m.Id);

            if (empresaId.HasValue)
                query.WhereAnd(m => m.EmpresaId, empresaId);

            return query;
        }

        public static (Query<LocalizacaoComanda> Query, Action<LocalizacaoComanda> Preprocesser) LocalizacaoComandaCsvQueryTyple<TRep>(this TRep repository, string tableName, int? empresaId = null)
            where TRep : IRepository, IAtendimentoRepository
        {
            LocalizacaoComanda model = new LocalizacaoComanda();

            Query<LocalizacaoComanda> query = model.LocalizacaoComandaCsvQuery(tableName, empresaId);

            return (query, PreprocessLocalizacaoComanda<TRep>);
        }

        /// <summary>
        /// Selects Id and Nome rather than Descricao, ordered by Id, with no company filter.
        /// </summary>
        private static Query<T> EntregadorCsvQuery<T>(this T model, string tableName)
            where T : Entregador =>
            model.Of(tableName)
                            .Select(
                                m => m.Id,
                                m => m.Nome)
                            .OrderBy(
                                m => m.Id);

        public static (Query<Entregador> Query, Action<Entregador> Preprocesser) EntregadorCsvQueryTyple<TRep>(this TRep repository, string tableName)
            where TRep : IRepository, IAtendimentoRepository
        {
            Entregador model = new Entregador();

            Query<Entregador> query = model.EntregadorCsvQuery(tableName);

            return (query, PreprocessEntregador<TRep>);
        }

        /// <summary>
        /// Each preprocessor passes only the entity's descriptive text field to RemoveInvalidChars.
        /// The other selected columns are not touched here.
        /// </summary>
        internal static void PreprocessPontoVenda<TRep>(PontoVenda entity)
            where TRep : IRepository, IAtendimentoRepository =>
            entity.RemoveInvalidChars(m => m.Descricao);

        internal static void PreprocessCanalVenda<TRep>(CanalVenda entity)
            where TRep : IRepository, IAtendimentoRepository =>
            entity.RemoveInvalidChars(m => m.Descricao);

        internal static void PreprocessComanda<TRep>(Comanda entity)
            where TRep : IRepository, IAtendimentoRepository =>
            entity.RemoveInvalidChars(m => m.Descricao);

        internal static void PreprocessLocalizacaoComanda<TRep>(LocalizacaoComanda entity)
            where TRep : IRepository, IAtendimentoRepository =>
            entity.RemoveInvalidChars(m => m.Descricao);

        /// <summary>
        /// Entregador uses Nome instead of Descricao, the same text column its query selects.
        /// </summary>
        internal static void PreprocessEntregador<TRep>(Entregador entity)
            where TRep : IRepository, IAtendimentoRepository =>
            entity.RemoveInvalidChars(m => m.Nome);
    }
}
