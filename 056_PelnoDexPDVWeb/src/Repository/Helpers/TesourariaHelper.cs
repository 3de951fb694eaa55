/*
 * Treasury-specific wrappers over the shared repository helper: one fails on an empty treasury
 * list with a fixed message, and the other cleans the description before the entity is used.
 */
using Veltatec.Base.Utils;
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repository.Helpers
{
    internal static class TesourariaHelper
    {
        #region Métodos Públicos

        public static void ChecarExistenciaDeEntidades<TRep, TEntity>(this TRep repository, IEnumerable<TEntity> entities)
                where TRep : IRepository, ITesourariaRepository
                where TEntity : Tesouraria
        {
            RepositoryHelper.ChecarExistenciaDeEntidades(repository, entities, "Não há tesouraria(s) de PDV cadastrada(s)");
        }

        public static void ValidarEntidade<TRep, TEntity>(this TRep repository, TEntity entity)
                where TRep : IRepository, ITesourariaRepository
                where TEntity : Tesouraria
        {
            // Overwrites Descricao in place, so the caller's object changes; whatever StringUtils
            // treats as invalid characters is stripped.
            entity.Descricao = StringUtils.RemoveInvalidChars(entity.Descricao);
        }

        #endregion Métodos Públicos
    }
}
