using PelnoDex.PDV.Model.Models.Cadastros.Vendedor;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    /// <summary>
    /// Salesperson export from the PelnoDex view, narrowed to the requesting company as the older
    /// Repository.PelnoDex.VendedorPelnoDexRepository does.
    /// </summary>
    public class VendedorPelnoDexRepository : PelnoDexRepository, IVendedorRepository
    {
        public CsvResult VendedoresCsv()
        {
            return GetCsvResult<Vendedor>(this.VendedorCsvQueryTyple(VW_CAD_VENDEDOR_PDV, EmpresaId));
        }
    }
}
