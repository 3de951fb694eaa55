/*
 * Exports the point-of-sale treasuries of the repository's company as a CSV result;
 * TesourariaHelper's checks target repositories of this interface.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Web.Repository.Extensions;
using System.Data.Common;

namespace PelnoDex.PDV.Web.Repository.PelnoDex
{
    public class TesourariaPelnoDexRepository : PelnoDexRepository, ITesourariaRepository
    {
        #region Construtores

        /// <summary>
        /// The base class holds the connection and company id used by the export.
        /// </summary>
        public TesourariaPelnoDexRepository(DbConnection connection, int empresaId)
                : base(connection, empresaId)
        {
        }

        #endregion Construtores

        #region ITesourariaRepository Membros

        #region Métodos Públicos

        public CsvResultDTO TesourariasCsv()
        {
            // The EmpresaId set at construction limits the export to one company.
            return GetCsvResult<Tesouraria>(this.TesourariaCsvQueryTuple(VW_CAD_FINANCEIRO_TESOURARIA_PDV, EmpresaId));
        }

        #endregion Métodos Públicos

        #endregion ITesourariaRepository Membros
    }
}
