/*
 * Returns cost centres as CSV by building a query over the VW_CENTRO_CUSTO_PDV view and passing it
 * to the inherited GetCsvResult.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class CentroCustoSafeRepository : SafeRepository, ICentroCustoRepository
    {
        public CsvResult CentrosCustosCsv()
        {
            var query = CentroCustoRepositoryExtensions.CentroCustoCsvQueryTuple(this, VW_CENTRO_CUSTO_PDV);
            return GetCsvResult<CentroCusto>(query);
        }
    }
}
