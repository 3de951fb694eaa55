/*
 * Pairs a query on the named table, built from a fresh BandeiraCartao, with a per-entity action
 * that calls RemoveInvalidChars on Descricao and Bandeira. The private builder fixes the selected
 * columns and sorts by Id, and the public method returns both together.
 */
using System;
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;

namespace PelnoDex.PDV.Web.Repositories.Extensions;

internal static class BandeiraCartaoRepositoryExtensions
{
    private static Query<T> BandeiraCsvQuery<T>(this T model, string tableName)
        where T : BandeiraCartao
    {
        return model
            .Of(tableName)
            .Select(m => (object)m.Id, m => m.Descricao, m => m.Bandeira, m => (object)m.IsDebito, m => (object)m.IsCredito, m => (object)m.RedeCartaoId)
            .OrderBy(m => m.Id);
    }

    public static (Query<BandeiraCartao> query, Action<BandeiraCartao> action) BandeiraCsvQueryTyple<TRep>(this TRep repository, string tableName)
        where TRep : IRepository, IBandeiraCartaoRepository
    {
        var model = new BandeiraCartao();

        var query = model.BandeiraCsvQuery(tableName);

        return (query, action: entity =>
        {
            entity.RemoveInvalidChars(m => m.Descricao);
            entity.RemoveInvalidChars(m => m.Bandeira);
        });
    }
}
