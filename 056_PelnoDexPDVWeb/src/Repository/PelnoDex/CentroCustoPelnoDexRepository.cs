/*
 * Exposes CentroCusto records as CSV through the parameterless GetCsvResult overload typed by
 * CentroCusto, so no query text or view name is supplied here.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using System.Data.Common;


namespace PelnoDex.PDV.Web.Repository.PelnoDex
{
    public class CentroCustoPelnoDexRepository : PelnoDexRepository, ICentroCustoRepository
    {
        public CentroCustoPelnoDexRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
            // Empty.
        }

        public CsvResultDTO CentrosCustoCsv()
        {
            return GetCsvResult<CentroCusto>();
        }
    }
}
