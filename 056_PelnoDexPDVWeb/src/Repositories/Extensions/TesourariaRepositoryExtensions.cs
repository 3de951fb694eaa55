using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repositories.Extensions
{
    /// <summary>
    /// Auxilia as operações de consulta da tabela "tesouraria".
    /// </summary>
    internal static class TesourariaRepositoryExtensions
    {
        /// <summary>
        /// Retorna a consulta do cadastro de tesouraria para gerar o arquivo CSV.
        /// </summary>
        private static Query<T> TesourariaCsvQuery<T>(this T model, string tableName, int? empresaId)
            where T : Tesouraria
        {
            // Selects only Id and Descricao, in this order; the order fixes the CSV column order.
            var query = model.Of(tableName)
                .Select(m => (object)m.Id,
                        m => (object)m.Descricao);

            // Ordering by Id keeps the exported rows in a stable order between runs.
            query.OrderBy(m => (object)m.Id);

            if (empresaId.HasValue)
            {
                // With no empresaId the query is not filtered and every store's rows are exported.
                query.WhereAnd(m => m.EmpresaId, empresaId);
            }

            return query;
        }

        /// <summary>
        /// Retorna a consulta do cadastro de tesouraria de acordo com as validações desta classe.
        /// </summary>
        public static (Query<Tesouraria>, Action<IEnumerable<Tesouraria>>, Action<Tesouraria>) TesourariaCsvQueryTuple<TRep>(
            this TRep repository, string tableName, int? empresaId = default)
            where TRep : IRepository, ITesourariaRepository
        {
            var tableModel = new Tesouraria();
            var query = tableModel.TesourariaCsvQuery(tableName, empresaId);

            // The count check runs once over the whole list before writing; the cleanup runs on
            // each row just before its values are read.
            return (query, entities => repository.EntitiesCountValidator(entities, "tesouraria(s) de PDV cadastrada(s)"),
                entity => entity.RemoveInvalidChars(() => entity.Descricao));
        }
    }
}
