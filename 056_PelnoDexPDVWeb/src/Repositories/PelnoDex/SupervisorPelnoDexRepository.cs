/*
 * Exports supervisors as CSV, passing the supervisor view and the current EmpresaId to the query
 * extension and then to GetCsvResult.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Supervisor;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Repositories.Extensions;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    public class SupervisorPelnoDexRepository : PelnoDexRepository, Contracts.ISupervisorRepository
    {
        public CsvResult SupervisoresCsv()
        {
            return GetCsvResult<Supervisor>(this.SupervisorCsvQueryTyple<SupervisorPelnoDexRepository>(VW_CAD_SUPERVISOR_PDV, EmpresaId));
        }
    }
}
