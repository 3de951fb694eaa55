/*
 * Exports the cash registers for the repository's company as a CSV result through the shared
 * GetCsvResult path.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Web.Repository.Extensions;
using System.Data.Common;

namespace PelnoDex.PDV.Web.Repository.PelnoDex
{
    public class RegistradoraPelnoDexRepository : PelnoDexRepository, IRegistradoraRepository
    {
        #region Construtores

        /// <summary>
        /// Both arguments go straight to the base class, and the EmpresaId read below is the value
        /// given here.
        /// </summary>
        public RegistradoraPelnoDexRepository(DbConnection connection, int empresaId)
                : base(connection, empresaId)
        {
        }

        #endregion Construtores

        #region IRegistradoraRepository Membros

        #region Métodos Públicos

        public CsvResultDTO RegistradorasCsv()
        {
            // The view name and company id together build the query.
            return GetCsvResult<Registradora>(this.RegistradoraCsvQueryTuple(VW_CAD_FINANCEIRO_REGISTRADORA_PDV, EmpresaId));
        }

        #endregion Métodos Públicos

        #endregion IRegistradoraRepository Membros
    }
}
