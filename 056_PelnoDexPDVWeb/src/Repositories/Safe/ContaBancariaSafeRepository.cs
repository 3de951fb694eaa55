/*
 * Returns bank accounts as CSV by building a query over the VW_CONTA_BANCARIA_PDV view and passing
 * it to the inherited GetCsvResult.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class ContaBancariaSafeRepository : SafeRepository, IContaBancariaRepository
    {
        public CsvResult ContasBancariasCsv()
        {
            var query = ContaBancariaRepositoryExtensions.ContaBancariaCsvQueryTuple(this, VW_CONTA_BANCARIA_PDV);
            return GetCsvResult<ContaBancaria>(query);
        }
    }
}
