/*
 * Exports the current company's bank accounts as CSV. An extension helper builds a query over the
 * bank-account view filtered by EmpresaId, and GetCsvResult runs it into ContaBancaria rows.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    public class ContaBancariaPajetNetRepository : PelnoDexRepository, IContaBancariaRepository
    {
        #region Csv
        public CsvResult ContasBancariasCsv()
        {
            var tuple = this.ContaBancariaCsvQueryTuple(VW_CAD_FINANCEIRO_CONTA_BANCARIA_PDV, EmpresaId);

            return GetCsvResult<ContaBancaria>(tuple);
        }
        #endregion
    }
}
