/*
 * Exports treasury records as CSV, building the query from the treasury view and the current
 * EmpresaId before handing it to GetCsvResult.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Repositories.Extensions;
using System.Web;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    public class TesourariaPelnoDexRepository : PelnoDexRepository, Contracts.ITesourariaRepository
    {

        public CsvResult TesourariasCsv()
        {
            return GetCsvResult<Tesouraria>(this.TesourariaCsvQueryTuple<TesourariaPelnoDexRepository>(VW_CAD_FINANCEIRO_TESOURARIA_PDV, EmpresaId));
        }
    }
}
