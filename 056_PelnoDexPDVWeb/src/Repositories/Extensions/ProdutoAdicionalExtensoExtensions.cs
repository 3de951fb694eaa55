/*
 * Builds queries over additional-product categories and their items. The CSV path returns a query
 * selecting only category Id and Descricao together with a sanitizer the caller can apply to
 * loaded categories. The item query selects the pricing and behaviour flags of each item and
 * narrows them by category and/or modifier category when those ids are given.
 */
using System;
using PelnoDex.PDV.Model.Models.Cadastros.Produto;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;

namespace PelnoDex.PDV.Web.Repositories.Extensions
{
    static class ProdutoAdicionalExtensoExtensions
    {
        #region Métodos privados

        /// <summary>
        /// Generic over T so a subtype of ProdutoAdicionalCategoria keeps its own type in the
        /// returned Query&lt;T&gt;; only Id and Descricao are selected.
        /// </summary>
        private static Query<T> ProdutoAdicionalCategoriaCsvQuery<T>(this T model, string tableName) where T : ProdutoAdicionalCategoria
        {
            Query<T> q = model.Of(tableName)
                        .Select(m => m.Id
                            , m => m.Descricao)
                        .OrderBy(m => m.Id);

            return q;
        }

        #endregion

        /// <summary>
        /// The second tuple element is the method group SanitizeProdutoAdicionalCategoria bound to
        /// the caller's TRep, converted to Action&lt;ProdutoAdicionalCategoria&gt;; the repository
        /// argument is used only to infer TRep.
        /// </summary>
        public static (Query<ProdutoAdicionalCategoria> query, Action<ProdutoAdicionalCategoria> sanitizeAction) 
            ProdutoAdicionalCategoriaCsvQueryTuple<TRep>(this TRep repository, string tableName)
            where TRep : IRepository, IProdutoAdicionalRepository
        {
            // This fresh instance serves only as the source for Of and the column selectors; it
            // holds no data.
            ProdutoAdicionalCategoria pac = new ProdutoAdicionalCategoria();

            var q = pac.ProdutoAdicionalCategoriaCsvQuery(tableName);

            return (q, SanitizeProdutoAdicionalCategoria<TRep>);
        }

        /// <summary>
        /// Both filters default to null; passing both ANDs them, so only items matching the
        /// category and the modifier category are returned.
        /// </summary>
        public static Query<ProdutoAdicionalCategoriaItem> ProdutoAdicionalCategoriaItemQuery<TRep>(
           this TRep repository,
           string tableName,
           double? produtoAdicionalCategoriaId = null,
           double? produtoAdicionalCategoriaModificadorId = null)
           where TRep : IRepository, IProdutoAdicionalRepository
        {
            ProdutoAdicionalCategoriaItem model = new ProdutoAdicionalCategoriaItem();

            var q = model.Of(tableName)
                        .Select(m => m.Id
                                , m => m.ProdutoAdicionalId
                                , m => m.ProdutoAdicionalDescricao
                                , m => m.ProdutoAdicionalCategoriaId
                                , m => m.ProdutoEmbalagemBaseId
                                , m => m.QtdeEmbalagem
                                , m => m.IsAdicional
                                , m => m.PrecoAdicional
                                , m => m.IsAceitaMultiplosAdicionais
                                , m => m.IsRemovedor
                                , m => m.DescontoRemovedor
                                , m => m.IsAceitaMultiplosRemovedores
                                , m => m.IsModificador
                                , m => m.PrecoModificador
                                , m => m.ProdutoAdicionalCategoriaModificadorId
                                )
                        .OrderBy(m => m.ProdutoAdicionalId);

            if (produtoAdicionalCategoriaId.HasValue) q.WhereAnd(m => m.ProdutoAdicionalCategoriaId, produtoAdicionalCategoriaId);
            if (produtoAdicionalCategoriaModificadorId.HasValue) 
                q.WhereAnd(m => m.ProdutoAdicionalCategoriaModificadorId, produtoAdicionalCategoriaModificadorId);

            return q;
        }

        /// <summary>
        /// Mutates the entity in place, passing only Descricao to RemoveInvalidChars; Id is left
        /// unchanged.
        /// </summary>
        internal static void SanitizeProdutoAdicionalCategoria<TRep>(ProdutoAdicionalCategoria entity)
           where TRep : IRepository, IProdutoAdicionalRepository
        {
            entity.RemoveInvalidChars(() => entity.Descricao);
        }
    }
}
