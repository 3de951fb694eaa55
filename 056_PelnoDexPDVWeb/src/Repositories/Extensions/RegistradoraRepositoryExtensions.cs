/*
 * Builds a query over a caller-named table that returns Registradora Id and Descricao ordered by
 * Id, optionally limited to one EmpresaId. The query comes back with two callbacks: one passes the
 * whole fetched set to EntitiesCountValidator, and the other runs on each entity.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repositories.Extensions
{
    internal static class RegistradoraRepositoryExtensions
    {
        private static Query<T> RegistradoraCsvQuery<T>(this T model, string tableName, int? empresaId) where T : Registradora
        {
            var query = model.Of(tableName)
                .Select(
                    m => m.Id,
                    m => m.Descricao)
                .OrderBy(m => m.Id);

            // A null empresaId adds no filter, so every row of the table is selected. For example,
            // empresaId 3 adds EmpresaId = 3 through WhereAnd.
            if (empresaId.HasValue)
                query.WhereAnd(m => m.EmpresaId, empresaId);

            return query;
        }

        public static (Query<Registradora> query, Action<IEnumerable<Registradora>> validateCount, Action<Registradora> validate) RegistradoraCsvQueryTuple<TRep>(this TRep repository, string tableName, int? empresaId = null)
            where TRep : IRepository, IRegistradoraRepository
        {
            var model = new Registradora();
            var query = RegistradoraCsvQuery(model, tableName, empresaId);
            return
                (query,
                entities => repository.EntitiesCountValidator(entities, "registradora(s) de PDV cadastrada(s)"),
                entity =>
                {
                    entity.RemoveInvalidChars(() => entity.Descricao);
                });
        }
    }
}
