/*
 * Copies, imports and creates additional-product categories and their items through an
 * IEntityManager. GetAllProdutoAdicionalItems reads a category's items, and the duplicate and
 * import methods pass each one to SaveDuplicarProdutoAdicionalCategoriaItem, which re-points it at
 * a target category. Copying works by changing the loaded object in place: clearing its Id and
 * saving it again. The overloads without an entity manager open their own manager and transaction,
 * commit on success and roll back and rethrow on any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Base;
using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Business.Cadastros.Produto
{
    public static class ProdutoAdicionalBusiness
    {
        /// <summary>
        /// Returns every item of the given category, active or inactive, since only the category Id
        /// is filtered.
        /// </summary>
        public static IList<ProdutoAdicionalCategoriaItemVO> GetAllProdutoAdicionalItems(IEntityManager em, ProdutoAdicionalCategoriaVO produtoAdicionalCategoria)
        {
            ProdutoAdicionalCategoriaItemVO filter = new ProdutoAdicionalCategoriaItemVO();

            // The expression list names Id, category Id, additional product Id and IsInativo as
            // the properties to read for each item.
            var outraLista = em.GetAllList(filter,
                ExpressionList.New(
                    () => filter.Id,
                    () => filter.ProdutoAdicionalCategoria.Id,
                    () => filter.ProdutoAdicional.Id,
                    () => filter.IsInativo
                ),
                DetachedCriteria.New(() => filter.ProdutoAdicionalCategoria.Id == produtoAdicionalCategoria.Id)
            );

            return outraLista;
        }

        public static void DuplicarProdutoAdicionalCategoria(IEntityManager em, ProdutoAdicionalCategoriaVO produtoAdicionalCategoria)
        {
            // Items must be read before the next line, because that call clears and reassigns the
            // Id of the same category object.
            IList<ProdutoAdicionalCategoriaItemVO> produtoAdicionalItemList = GetAllProdutoAdicionalItems(em, produtoAdicionalCategoria);

            // The += appends " - Duplicado" to the caller's object before the call, so the
            // description passed in and the one stored match. The caller's instance itself becomes
            // the new category.
            ProdutoAdicionalCategoriaVO novoProdutoAdicionalCategoria = SaveDuplicarProdutoAdicionalCategoria(em, produtoAdicionalCategoria, produtoAdicionalCategoria.Descricao += " - Duplicado");

            foreach (ProdutoAdicionalCategoriaItemVO produtoAdicionalCategoriaItem in produtoAdicionalItemList)
            {
                SaveDuplicarProdutoAdicionalCategoriaItem(em, produtoAdicionalCategoriaItem, novoProdutoAdicionalCategoria);
            }
        }

        public static void ImportarProdutoAdicionalCategoriaItem(ProdutoAdicionalCategoriaVO produtoAdicionalCategoriaOrigem, ProdutoAdicionalCategoriaVO produtoAdicionalCategoriaDestino)
        {
            // Runs the import below in its own transaction with the default of skipping repeated
            // items.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    ImportarProdutoAdicionalCategoriaItem(em, produtoAdicionalCategoriaOrigem, produtoAdicionalCategoriaDestino);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        public static void ImportarProdutoAdicionalCategoriaItem(IEntityManager em, ProdutoAdicionalCategoriaVO produtoAdicionalCategoriaOrigem, ProdutoAdicionalCategoriaVO produtoAdicionalCategoriaDestino, bool isImportarItensRepetidos = false)
        {
            IList<ProdutoAdicionalCategoriaItemVO> produtoAdicionalItemList = GetAllProdutoAdicionalItems(em, produtoAdicionalCategoriaOrigem);

            if (isImportarItensRepetidos == false)
            {
                IList<ProdutoAdicionalCategoriaItemVO> produtoAdicionalCategoriaDestinoItemList = GetAllProdutoAdicionalItems(em, produtoAdicionalCategoriaDestino);
                // Drops origin items whose additional product already exists in the destination;
                // e.g. origin 1,2,3 against destination 2 leaves 1 and 3.
                produtoAdicionalItemList = produtoAdicionalItemList.Where(x => !produtoAdicionalCategoriaDestinoItemList.Any(y => y.ProdutoAdicional.Id == x.ProdutoAdicional.Id)).ToList();

                // Also reached when the origin category has no items, so an empty origin throws
                // when repeats are skipped.
                if (produtoAdicionalItemList.Count == 0)
                {
                    throw new Exception("Todos os produtos importados já existem na categoria");
                }
            }

            foreach (ProdutoAdicionalCategoriaItemVO produtoAdicionalCategoriaItem in produtoAdicionalItemList)
            {
                // Items are added to the destination, not moved; the origin's stored rows keep
                // their own Ids.
                SaveDuplicarProdutoAdicionalCategoriaItem(em, produtoAdicionalCategoriaItem, produtoAdicionalCategoriaDestino);
            }
        }

        public static ProdutoAdicionalCategoriaVO SaveDuplicarProdutoAdicionalCategoria(IEntityManager em, ProdutoAdicionalCategoriaVO produtoAdicionalCategoria, string descricao)
        {
            // Marks the instance as unloaded, then clears Id, so the following Save stores it
            // without the old row's identity.
            produtoAdicionalCategoria.MakeUnloaded();

            produtoAdicionalCategoria.Id = null;
            produtoAdicionalCategoria.Descricao = descricao;
            em.Save(produtoAdicionalCategoria);

            return produtoAdicionalCategoria;
        }

        public static ProdutoAdicionalCategoriaItemVO SaveDuplicarProdutoAdicionalCategoriaItem(IEntityManager em, ProdutoAdicionalCategoriaItemVO produtoAdicionalCategoriaItem, ProdutoAdicionalCategoriaVO newProdutoAdicionalCategoria)
        {
            // Same in-place copy as the category version: the loaded item object is reused, not
            // cloned, and only its category link changes.
            produtoAdicionalCategoriaItem.MakeUnloaded();

            produtoAdicionalCategoriaItem.Id = null;
            produtoAdicionalCategoriaItem.ProdutoAdicionalCategoria = newProdutoAdicionalCategoria;
            em.Save(produtoAdicionalCategoriaItem);

            return produtoAdicionalCategoriaItem;
        }

        public static ProdutoAdicionalCategoriaVO CriarCategoriaParaEmbalagem(ProdutoEmbalagemVO produtoEmbalagem)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                // Commits before returning, so the caller gets a category that has already been
                // persisted.
                try
                {
                    em.BeginTransaction();

                    ProdutoAdicionalCategoriaVO produtoAdicionalCategoria = CriarCategoriaParaEmbalagem(em, produtoEmbalagem);

                    em.CommitTransaction();

                    return produtoAdicionalCategoria;
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        public static ProdutoAdicionalCategoriaVO CriarCategoriaParaEmbalagem(IEntityManager em, ProdutoEmbalagemVO produtoEmbalagem)
        {
            // Cria a nova categoria a partir da descrição da embalagem
            ProdutoAdicionalCategoriaVO novaCategoria = new ProdutoAdicionalCategoriaVO();
            novaCategoria.Descricao = produtoEmbalagem.Descricao;
            // Saved first so the category exists before the package references it.
            em.Save(novaCategoria);

            // Atualiza a embalagem com a categoria recém criada
            produtoEmbalagem.ProdutoAdicionalCategoria = novaCategoria;
            // Saves only the ProdutoAdicionalCategoria property of the package, leaving its other
            // fields as stored.
            em.Save(produtoEmbalagem, () => produtoEmbalagem.ProdutoAdicionalCategoria);

            return novaCategoria;
        }
    }
}
