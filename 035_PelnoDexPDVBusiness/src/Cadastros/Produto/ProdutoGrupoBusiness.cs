/*
 * Reads product groups and their images from the PdvEntity store, and writes a group's image
 * together with its checksum. The lookups build a blank value object as a field prototype, pass
 * lambdas over it to name the columns to load and the filter to apply, and get back a filled
 * object. Methods without an IEntityManager parameter open their own manager and dispose it when
 * they return. AlterarImagem writes two records, the image row and the group's ImagemChecksum,
 * inside one transaction so they change together.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.PDV.Business.Cadastros.Produto
{
    public static class ProdutoGrupoBusiness
    {
        public static ProdutoGrupoVO GetGrupoById(IEntityManager em, double grupoId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            // Blank instance whose properties the lambdas below point at; it names columns and
            // filter fields and is not the returned object.
            var grupo = new ProdutoGrupoVO();

            // When the caller passes no field list, only Id and Descricao are loaded, so any other
            // property of the result is not read from the store.
            expressionsUsed = expressionsUsed ?? ExpressionList.New<ProdutoGrupoVO>(
                                                        () => grupo.Id,
                                                        () => grupo.Descricao);

            var getGrupo = em.GetAllArray(grupo,
                                        expressionsUsed,
                                        DetachedCriteria.New<ProdutoGrupoVO>(
                                            () => grupo.Id == grupoId));

            // Zero, one and many matches are handled apart: no row gives null, one row is
            // returned, and two rows sharing the same grupoId raise an exception that names that
            // id.
            if (getGrupo.Count() == 0)
                return null;

            if (getGrupo.Count() > 1)
                throw new Exception(string.Format("Grupo '{0}' com duplicidade.\nVerifique o cadastro no Sistema Gestor.", grupoId));

            return getGrupo.FirstOrDefault();
        }

        /// <summary>
        /// For callers with no open manager: opens a PdvEntity manager, runs the lookup above and
        /// disposes the manager once the group is returned.
        /// </summary>
        public static ProdutoGrupoVO GetGrupoById(double grupoId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
                return GetGrupoById(em, grupoId, expressionsUsed);
        }

        public static ProdutoGrupoImagemVO GetProdutoGrupoImagem(ProdutoGrupoVO grupo, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> fieldList = null)
        {
            // A null group returns null at once, before any manager is opened.
            if (grupo == null)
                return null;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var produtoGrupoImagem = new ProdutoGrupoImagemVO();

                // The prototype variable is overwritten with the lookup result; the default field
                // list loads GrupoId and Imagem, and filters on the group's Id.
                produtoGrupoImagem = em.GetEntityByCriteria(produtoGrupoImagem,
                                                        fieldList = fieldList ?? ExpressionList.New<ProdutoGrupoImagemVO>(
                                                                                    () => produtoGrupoImagem.GrupoId,
                                                                                    () => produtoGrupoImagem.Imagem),
                                                        DetachedCriteria.New<ProdutoGrupoImagemVO>(
                                                            () => produtoGrupoImagem.GrupoId == grupo.Id));

                return produtoGrupoImagem;
            }
        }

        public static byte[] GetImagem(ProdutoGrupoVO grupo)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var produtoGrupoImagem = new ProdutoGrupoImagemVO();

                // Only the Imagem column is requested, and the null-conditional on the return
                // yields null when the lookup gives back no object.
                produtoGrupoImagem = em.GetEntityByCriteria(produtoGrupoImagem,
                                                        ExpressionList.New<ProdutoGrupoImagemVO>(
                                                            () => produtoGrupoImagem.Imagem),
                                                        DetachedCriteria.New<ProdutoGrupoImagemVO>(
                                                            () => produtoGrupoImagem.GrupoId == grupo.Id));
                return produtoGrupoImagem?.Imagem;
            }
        }

        public static void AlterarImagem(ProdutoGrupoImagemVO produtoGrupoImagem, byte[] imagem, string checksum)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    // The image row is saved with just GrupoId and Imagem, so other fields of the
                    // passed object are not written.
                    produtoGrupoImagem.Imagem = imagem;
                    em.Save(produtoGrupoImagem, () => produtoGrupoImagem.GrupoId, () => produtoGrupoImagem.Imagem);

                    // A group object is built from the image's GrupoId and only its ImagemChecksum
                    // is saved, so the group's other columns are left as they are.
                    var grupo = EntityUtils.NewLoaded<ProdutoGrupoVO>(produtoGrupoImagem.GrupoId);
                    grupo.ImagemChecksum = checksum;
                    em.Save(grupo, () => grupo.ImagemChecksum);

                    em.CommitTransaction();
                }
                catch
                {
                    // Any failure rolls both saves back and is rethrown, so the caller learns
                    // that nothing was stored.
                    em.RollbackTransaction();
                    throw;
                }
            }
        }
    }
}
