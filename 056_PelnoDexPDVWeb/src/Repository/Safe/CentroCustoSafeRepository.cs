/*
 * Exports cost centers as CSV on the Safe connection, through the base class's query-tuple export.
 */
using Dapper;
using PelnoDex.PDV.Model.Contracts.Repository;
using PelnoDex.PDV.Model.Database.Safe.Pessoa;
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models;
using PelnoDex.PDV.Model.Models.Cadastros;
using PelnoDex.PDV.Model.Models.Cadastros.Estoque;
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Model.Models.Cadastros.Pessoa;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repository.Extensions;

namespace PelnoDex.PDV.Web.Repository.Safe
{
    public class CentroCustoSafeRepository : SafeRepository, ICentroCustoRepository
    {
        public CentroCustoSafeRepository(System.Data.Common.DbConnection connection, int empresaId) : base(connection, empresaId)
        {
        }

        #region Centro Custo

        public CsvResultDTO CentrosCustoCsv()
        {
            // The tuple over VW_CENTRO_CUSTO_PDV picks the GetCsvResult overload by its element
            // types. The CSV header comes from the query's field names.
            CsvResultDTO csvResult = GetCsvResult( this.CentroCustoCsvQueryTuple( VW_CENTRO_CUSTO_PDV ) );

            return csvResult;
        }

        #endregion
    }
}
