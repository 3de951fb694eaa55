/*
 * Builds an id-ordered query over PdvParametro rows in a caller-chosen table, selecting id,
 * description, IP and JSON parameters, with optional id and company filters.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Empresa;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;

namespace PelnoDex.PDV.Web.Repositories.Extensions
{
    internal static class PdvParametroRepositoryExtensions
    {
        public static Query<PdvParametro> PdvParametroQuery<TRep>(this TRep repository, string tableName, double? id, int? empresaId = null)
            where TRep : IRepository, IParametroRepository
        {
            var model = new PdvParametro();

            var query = model.Of(tableName)
                .Select(m => m.Id, m => m.Descricao, m => m.Ip, m => m.ParametrosJson)
                .OrderBy(m => m.Id);

            // Each non-null filter adds an AND condition; when both are null the query covers
            // every row of the table.
            if (id != null)
                query.WhereAnd(m => m.Id, id);

            if (empresaId != null)
                query.WhereAnd(m => m.EmpresaId, empresaId);

            return query;
        }
    }
}
