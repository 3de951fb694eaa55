/*
 * Exports treasuries as CSV by passing the Safe treasury view name to its query builder and the
 * query to GetCsvResult.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class TesourariaSafeRepository : SafeRepository, ITesourariaRepository
    {
        public Model.Results.CsvResult TesourariasCsv()
        {
            return GetCsvResult<Tesouraria>(this.TesourariaCsvQueryTuple(VW_TESOURARIA_PDV));
        }
    }
}
