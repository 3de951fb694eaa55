/*
 * Builds read queries over promotion-related tables. Each query selects a fixed set of columns,
 * orders by that table's key columns, and is filtered to one company only when empresaId has a
 * value. Every public method is an extension on a repository implementing both IRepository and
 * IPromocaoRepository, but none of them reads that repository. The Scanntech header query is built
 * by a private helper on the model and returned together with a cleanup action for each loaded
 * entity.
 */
using System;
using System.Linq.Expressions;
using PelnoDex.PDV.Model.Models.Cadastros.Promocao;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;

namespace PelnoDex.PDV.Web.Repositories.Extensions;

internal static class PromocaoRepositoryExtensions
{
    /// <summary>
    /// Picks Id and the date range, ordered by Id. When empresaId is null, no company condition is
    /// added, so rows of all companies in tableName are covered.
    /// </summary>
    public static Query<Promocao> PromocaoCsvQuery<TRep>(this TRep repository, string tableName, int? empresaId = null)
        where TRep : IRepository, IPromocaoRepository
    {
        var model = new Promocao();

        var query = model.Of(tableName).Select(
            m => m.Id,
            m => m.DataInicial,
            m => m.DataFinal
        ).OrderBy(m => m.Id);

        if (empresaId.HasValue)
            query.WhereAnd(m => m.EmpresaId, empresaId);

        return query;
    }

    /// <summary>
    /// Orders by PromocaoId, then ProdutoId, so each promotion's product rows come together, e.g.
    /// (1,5), (1,9), (2,3). Only the ids and the two prices are selected.
    /// </summary>
    public static Query<PromocaoProduto> PromocaoProdutoCsvQuery<TRep>(this TRep repository, string tableName, int? empresaId = null)
        where TRep : IRepository, IPromocaoRepository
    {
        var model = new PromocaoProduto();

        var query = model.Of(tableName).Select(
            m => m.PromocaoId,
            m => m.ProdutoId,
            m => m.PrecoVenda,
            m => m.PrecoPromocao
        ).OrderBy(m => m.PromocaoId, m => m.ProdutoId);

        if (empresaId.HasValue)
            query.WhereAnd(m => m.EmpresaId, empresaId);

        return query;
    }

    /// <summary>
    /// Same pattern for the promotion-to-plan links, ordered by both ids.
    /// </summary>
    public static Query<PromocaoPlano> PromocaoPlanoCsvQuery<TRep>(this TRep repository, string tableName, int? empresaId = null)
        where TRep : IRepository, IPromocaoRepository
    {
        var model = new PromocaoPlano();

        var query = model.Of(tableName).Select(
            m => m.PromocaoId,
            m => m.PlanoId
        ).OrderBy(m => m.PromocaoId, m => m.PlanoId);

        if (empresaId.HasValue)
            query.WhereAnd(m => m.EmpresaId, empresaId);

        return query;
    }

    /// <summary>
    /// Extends the model itself rather than the repository. The constraint on T is
    /// PromocaoScanntech, which lets the selectors reach its columns.
    /// </summary>
    private static Query<T> PromocaoScanntechCsvQuery<T>(this T model, string tableName, int? empresaId) where T : PromocaoScanntech
    {
        var query = model.Of(tableName).Select(
            m => m.Id,
            m => m.PromocaoId,
            m => m.Titulo,
            m => m.Descricao,
            m => m.Tipo,
            m => m.Autor,
            m => m.DataInicial,
            m => m.DataFinal,
            m => m.Preco,
            m => m.Desconto,
            m => m.Paga,
            m => m.LimitePorVenda
        ).OrderBy(m => m.Id);

        if (empresaId.HasValue)
            query.WhereAnd(m => m.EmpresaId, empresaId);

        return query;
    }

    /// <summary>
    /// The caller should run the returned action on each entity read through the query. It strips
    /// invalid characters from Titulo, Descricao and Autor in place, and leaves the other columns
    /// as read.
    /// </summary>
    public static (Query<PromocaoScanntech>, Action<PromocaoScanntech>) PromocaoScanntechCsvQueryTuple<TRep>(this TRep repository, string tableName, int? empresaId = null)
        where TRep : IRepository, IPromocaoRepository
    {
        var model = new PromocaoScanntech();
        var query = model.PromocaoScanntechCsvQuery(tableName, empresaId);
        return (
            query,
            (entity) =>
            {
                entity.RemoveInvalidChars(() => entity.Titulo);
                entity.RemoveInvalidChars(() => entity.Descricao);
                entity.RemoveInvalidChars(() => entity.Autor);
            }
        );
    }

    /// <summary>
    /// Items are ordered by promotion, then by item id within it.
    /// </summary>
    public static Query<PromocaoScanntechItem> PromocaoScanntechItemCsvQuery<TRep>(this TRep repository, string tableName, int? empresaId = null)
        where TRep : IRepository, IPromocaoRepository
    {
        var model = new PromocaoScanntechItem();

        var query = model.Of(tableName).Select(
            m => m.PromocaoId,
            m => m.PromocaoItemId,
            m => m.Tipo,
            m => m.Quantidade
        ).OrderBy(m => m.PromocaoId, m => m.PromocaoItemId);

        if (empresaId.HasValue)
            query.WhereAnd(m => m.EmpresaId, empresaId);

        return query;
    }

    /// <summary>
    /// Three-level ordering keeps each item's products contiguous under their promotion.
    /// </summary>
    public static Query<PromocaoScanntechProduto> PromocaoScanntechProdutoCsvQuery<TRep>(this TRep repository, string tableName, int? empresaId = null)
        where TRep : IRepository, IPromocaoRepository
    {
        var model = new PromocaoScanntechProduto();

        var query = model.Of(tableName).Select(
            m => m.PromocaoId,
            m => m.PromocaoItemId,
            m => m.ProdutoId
        ).OrderBy(m => m.PromocaoId, m => m.PromocaoItemId, m => m.ProdutoId);

        if (empresaId.HasValue)
            query.WhereAnd(m => m.EmpresaId, empresaId);

        return query;
    }
}
