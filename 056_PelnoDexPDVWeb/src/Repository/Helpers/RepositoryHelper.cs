/*
 * Shared guard that rejects an empty query result by throwing a plain Exception that names the
 * repository.
 */
using PelnoDex.PDV.Model.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.PDV.Web.Repository.Helpers
{
    internal static class RepositoryHelper
    {
        #region Métodos Públicos

        public static void ChecarExistenciaDeEntidades<TRep, TEntity>(this TRep repository, IEnumerable<TEntity> entities, string mensagem)
                where TRep : IRepository
                where TEntity : IEntity
        {
            // Count() enumerates the whole sequence. The message is the caller's text followed by
            // the repository's ToString() value.
            if (entities.Count() == 0)
            {
                throw new Exception($"{mensagem} no Sistema Gestor ({repository}).");
            }
        }

        #endregion Métodos Públicos
    }
}
