/*
 * Builds a query over a caller-named table that returns RedeCartao Id, Descricao, Rede and Cnpj
 * ordered by Id. The public method creates a blank model to start the query from and returns the
 * query together with a callback the caller runs on each fetched entity.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using System;

namespace PelnoDex.PDV.Web.Repositories.Extensions
{
    internal static class RedeCartaoRepositoryExtensions
    {
        private static Query<T> RedeCartaoCsvQuery<T>(this T model, string tableName) where T : RedeCartao
        {
            var query = model.Of(tableName)
                .Select(
                    m => m.Id,
                    m => m.Descricao,
                    m => m.Rede,
                    m => m.Cnpj)
                .OrderBy(m => m.Id);

            return query;
        }

        public static (Query<RedeCartao> query, Action<RedeCartao> validate) RedeCartaoCsvQueryTyple<TRep>(this TRep repository, string tableName)
            where TRep : IRepository, IRedeCartaoRepository
        {
            var model = new RedeCartao();
            var query = RedeCartaoCsvQuery(model, tableName);
            // The callback only calls RemoveInvalidChars on Descricao and Rede, so Id and Cnpj are
            // left as read.
            return (query, entity =>
            {
                entity.RemoveInvalidChars(m => m.Descricao);
                entity.RemoveInvalidChars(m => m.Rede);
            });
        }
    }
}
