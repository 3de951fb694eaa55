/*
 * Builds what a caller needs to export Tesouraria records as CSV. It returns a query that selects
 * Id and Descricao, orders by Id and filters by EmpresaId. It also returns a validator that hands
 * the fetched entities to the repository's EntitiesCountValidator, and a formatter that strips
 * invalid characters from Descricao. The private query builder feeds the public tuple method,
 * which binds both delegates to the repository passed in.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Web.Data;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repository.Extensions
{
    internal static class TesourariaRepositoryExtensions
    {
        /// <summary>
        /// Id is cast to object so it can share one select list with the string Descricao and act
        /// as the sort key. empresaId reaches WhereAnd unchanged, so the default null is passed on
        /// as null.
        /// </summary>
        private static Query<T> TesourariaCsvQuery<T>(this T model, string tableName, int? empresaId) where T : Tesouraria => model.Of<T>(tableName)
                                                                                                                                 .Select(m => m.Id.Cast<object>()
                                                                                                                                             , m => m.Descricao
                                                                                                                                 )
                                                                                                                                 .OrderBy(m => m.Id.Cast<object>())
                                                                                                                                 .WhereAnd(m => m.EmpresaId
                                                                                                                                         , empresaId
                                                                                                                                 );

        public static (Query<Tesouraria> Query
                     , Action<IEnumerable<Tesouraria>> Validator
                     , Action<Tesouraria> FormatEntity
                     ) TesourariaCsvQueryTuple<TRep>(this TRep repository
                                                   , string tableName
                                                   , int? empresaId = default
                                                   ) where TRep : IRepository
                                                          , ITesourariaRepository
        {
            // A new, empty Tesouraria is used here only as the receiver of the extension call,
            // which fixes T as Tesouraria for the query.
            var model = new Tesouraria();

            var query = model.TesourariaCsvQuery(tableName
                                               , empresaId
                                               );

            // The validator lambda captures repository, so the returned tuple keeps that
            // repository referenced as long as the caller holds the delegate.
            return ( query, (e) => repository.EntitiesCountValidator(e, "tesouraria(s) de PDV cadastrada(s)"), FormatEntity );

            // A local function is in scope for the whole method, so the return statement above can
            // name it. The lambda only identifies Descricao as the member to clean.
            void FormatEntity(Tesouraria entity) => entity.RemoveInvalidChars(() => entity.Descricao);
        }
    }
}
