/*
 * Exports supervisors as CSV by passing the Safe supervisor view name to its query builder and the
 * query to GetCsvResult.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Supervisor;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class SupervisorSafeRepository : SafeRepository, ISupervisorRepository
    {
        public Model.Results.CsvResult SupervisoresCsv()
        {
            return GetCsvResult<Supervisor>(this.SupervisorCsvQueryTyple(VW_SUPERVISOR_PDV));
        }
    }
}
