/*
 * Exposes Vendedor records as CSV. VendedoresCsv passes the query that VendedorCsvQueryTyple
 * builds over the VwVendedorPDV view to GetCsvResult, typed by Vendedor.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Vendedor;
using PelnoDex.PDV.Web.Repository.Extensions;
using System.Data.Common;


namespace PelnoDex.PDV.Web.Repository.Safe
{
    public class VendedorSafeRepository : SafeRepository, IVendedorRepository
    {
        public VendedorSafeRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
            // Empty.
        }

        public CsvResultDTO VendedoresCsv()
        {
            return GetCsvResult<Vendedor>(
                this.VendedorCsvQueryTyple(VW_VENDEDOR_PDV)
                );
        }
    }
}
