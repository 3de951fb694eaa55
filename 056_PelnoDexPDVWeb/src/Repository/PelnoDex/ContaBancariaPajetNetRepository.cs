/*
 * Exports the bank accounts as a CSV result. It builds a query over the bank account view,
 * restricted to this repository's EmpresaId, and passes it to GetCsvResult typed by ContaBancaria.
 */
namespace PelnoDex.PDV.Web.Repository.PelnoDex
{
    using System.Data.Common;

    public class ContaBancariaPajetNetRepository : PelnoDexRepository, IContaBancariaRepository
    {
        public ContaBancariaPajetNetRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
        }

        public CsvResultDTO ContasBancariaCsv()
        {
            var query = this.ContaBancariaCsvQueryTuple(VW_CAD_FINANCEIRO_CONTA_BANCARIA_PDV, EmpresaId);

            return GetCsvResult<ContaBancaria>(query);
        }
    }
}
