/*
 * Exports salespeople as CSV by passing the Safe salesperson view name to its query builder and
 * the query to GetCsvResult.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Vendedor;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class VendedorSafeRepository : SafeRepository, IVendedorRepository
    {
        public Model.Results.CsvResult VendedoresCsv()
        {
            return GetCsvResult<Vendedor>(this.VendedorCsvQueryTyple(VW_VENDEDOR_PDV));
        }
    }
}
