/*
 * Exports cash registers as CSV by passing the Safe register view name to its query builder and
 * the query to GetCsvResult.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class RegistradoraSafeRepository : SafeRepository, IRegistradoraRepository
    {
        public Model.Results.CsvResult RegistradorasCsv()
        {
            return GetCsvResult<Registradora>(this.RegistradoraCsvQueryTuple(VW_REGISTRADORA_PDV));
        }
    }
}
