/*
 * Builds the biometric CSV query and the clean-up applied to its rows. A private builder selects
 * five columns from the given view, with Id, PessoaTipo and PessoaId cast to int, and orders by
 * Id. The public method pairs that query with an action that strips invalid characters from
 * Descricao.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Pessoa;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;
using System;
using System.Linq;

namespace PelnoDex.PDV.Web.Repository.Extensions
{
    internal static class BiometriaRepositoryExtensions
    {
        private static Query<T> BiometriaCsvtQuery<T>(this T model, string tableName)
            where T : Biometria
        {
            // The Id casts appear both in Select and in OrderBy, so the exported value and the
            // sort key are the same int.
            var query = model.Of(tableName)
                .Select(
                    m => (int)m.Id,
                    m => m.Descricao,
                    m => m.Finger,
                    m => (int)m.PessoaTipo,
                    m => (int)m.PessoaId
                )
                .OrderBy(m => (int)m.Id);

            return query;
        }

        /// <summary>
        /// A new Biometria is created on each call to act as the query's model. The returned action
        /// runs RemoveInvalidChars on Descricao and is passed to GetCsvResult together with the
        /// query.
        /// </summary>
        public static (Query<Biometria> query, Action<Biometria> action) BiometriaCsvQueryTuple<TRep>(this TRep repository, string tableName)
            where TRep : IBiometriaRepository
        {
            var model = new Biometria();
            var query = BiometriaCsvtQuery(model, tableName);
            return (query, m => m.RemoveInvalidChars(p => p.Descricao));
        }
    }
}
