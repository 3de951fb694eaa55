/*
 * Exports the salespeople of the repository's company as a CSV result from the salesperson view.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Vendedor;
using PelnoDex.PDV.Web.Repository.Extensions;
using System.Data.Common;

namespace PelnoDex.PDV.Web.Repository.PelnoDex
{
    public class VendedorPelnoDexRepository : PelnoDexRepository, IVendedorRepository
    {
        #region Construtores

        /// <summary>
        /// The base class keeps the connection and company id read by the export.
        /// </summary>
        public VendedorPelnoDexRepository(DbConnection connection, int empresaId)
                : base(connection, empresaId)
        {
        }

        #endregion Construtores

        #region IVendedorRepository Membros

        #region Métodos Públicos

        public CsvResultDTO VendedoresCsv()
        {
            // EmpresaId goes with the view name, so each repository instance exports one company.
            return GetCsvResult<Vendedor>(this.VendedorCsvQueryTyple(VW_CAD_VENDEDOR_PDV, EmpresaId));
        }

        #endregion Métodos Públicos

        #endregion IVendedorRepository Membros
    }
}
