/*
 * Exposes Supervisor records as a CSV result. It passes the query that SupervisorCsvQueryTyple
 * builds over the VwSupervisorPDV view to GetCsvResult, typed by Supervisor.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Supervisor;
using PelnoDex.PDV.Web.Repository.Extensions;
using System.Data.Common;


namespace PelnoDex.PDV.Web.Repository.Safe
{
    public class SupervisorSafeRepository : SafeRepository, ISupervisorRepository
    {
        public SupervisorSafeRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
            // Empty.
        }

        public CsvResultDTO SupervisoresCsv()
        {
            return GetCsvResult<Supervisor>(
                this.SupervisorCsvQueryTyple(VW_SUPERVISOR_PDV)
                );
        }
    }
}
