/*
 * Builds the bank-account query over a given table, selecting the account, bank and Pix columns
 * ordered by Id. When a company id is given, the query is filtered to that company.
 * ContaBancariaCsvQueryTuple pairs that query with a cleanup action for the caller to run on each
 * ContaBancaria it reads.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using System;
using System.Linq;

namespace PelnoDex.PDV.Web.Repositories.Extensions
{
    internal static class ContaBancariaRepositoryExtensions
    {
        private static Query<T> ContaBancariaCsvQuery<T>(this T model, string tableName, int? empresaId)
            where T : ContaBancaria
        {
            var q = model.Of(tableName)
            .Select(
                m => m.Id,
                m => m.Descricao,
                m => m.BancoId,
                m => m.Agencia,
                m => m.ChavePix,
                m => m.ChavePixQrCode,
                m => m.IsChavePixPadrao,
                m => m.IsGeraQrCodeEstaticoPix,
                m => m.IsApenasPixOnline,
                m => m.ChavePixApi,
                m => m.IdeClientPixApi,
                m => m.IdeAccountPixApi)
                .OrderBy(m => m.Id);

            // A null empresaId adds no company filter.
            if (empresaId.HasValue)
            {
                q.WhereAnd(m => m.EmpresaId, empresaId);
            }

            return q;
        }

        public static (Query<ContaBancaria> query, Action<ContaBancaria> action) ContaBancariaCsvQueryTuple<TRep>(this TRep repository, string tableName, int? empresaId = null)
            where TRep : IContaBancariaRepository
        {
            var model = new ContaBancaria();
            var q = ContaBancariaCsvQuery(model, tableName, empresaId);
            // The action passes Descricao through RemoveInvalidChars. It is not run here, so a row
            // is cleaned only when the caller invokes the action on it.
            return (q, (entity) => entity.RemoveInvalidChars(m => m.Descricao));
        }
    }
}
