/*
 * Exports supervisors for the repository's company as a CSV result from the supervisor view.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Supervisor;
using PelnoDex.PDV.Web.Repository.Extensions;
using System.Data.Common;

namespace PelnoDex.PDV.Web.Repository.PelnoDex
{
    public class SupervisorPelnoDexRepository : PelnoDexRepository, ISupervisorRepository
    {
        #region Construtores

        /// <summary>
        /// The base class stores the connection and company id, and SupervisoresCsv reads EmpresaId
        /// from there.
        /// </summary>
        public SupervisorPelnoDexRepository(DbConnection connection, int empresaId)
                : base(connection, empresaId)
        {
        }

        #endregion Construtores

        #region ISupervisorRepository Membros

        #region Métodos Públicos

        public CsvResultDTO SupervisoresCsv()
        {
            // The company id is passed alongside the view name, so the export is per company.
            return GetCsvResult<Supervisor>(this.SupervisorCsvQueryTyple(VW_CAD_SUPERVISOR_PDV, EmpresaId));
        }

        #endregion Métodos Públicos

        #endregion ISupervisorRepository Membros
    }
}
