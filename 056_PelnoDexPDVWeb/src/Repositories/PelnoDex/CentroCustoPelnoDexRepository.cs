/*
 * Cost centres for this backend come from the query-less GetCsvResult overload, so no view name or
 * query is given.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    public class CentroCustoPelnoDexRepository : PelnoDexRepository, ICentroCustoRepository
    {
        public Model.Results.CsvResult CentrosCustosCsv()
        {
            return GetCsvResult<CentroCusto>();
        }
    }
}
