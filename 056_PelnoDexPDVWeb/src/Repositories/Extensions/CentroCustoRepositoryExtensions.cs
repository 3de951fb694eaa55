/*
 * Builds the CentroCusto counterpart: a query on the given table selecting Id, Descricao,
 * IsCredito and IsDebito, ordered by Id, paired with an action that calls RemoveInvalidChars on
 * Descricao.
 */
using System;
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;

namespace PelnoDex.PDV.Web.Repositories.Extensions;

internal static class CentroCustoRepositoryExtensions
{
    private static Query<T> CentroCustoCsvQuery<T>(this T model, string tableName)
        where T : CentroCusto
    {
        return model
            .Of(tableName)
            .Select(m => (object)m.Id, m => m.Descricao, m => (object)m.IsCredito, m => (object)m.IsDebito)
            .OrderBy(m => m.Id);
    }

    public static (Query<CentroCusto> query, Action<CentroCusto> action) CentroCustoCsvQueryTuple<TRep>(this TRep repository, string tableName)
        where TRep : ICentroCustoRepository
    {
        var model = new CentroCusto();

        var query = model.CentroCustoCsvQuery(tableName);

        return (query, action: entity => entity.RemoveInvalidChars(m => m.Descricao));
    }
}
