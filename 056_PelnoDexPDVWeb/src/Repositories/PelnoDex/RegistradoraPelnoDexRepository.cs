/*
 * Exports cash registers as CSV, building the query from the registers view and the current
 * EmpresaId and handing it to GetCsvResult.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Repositories.Extensions;
using System.Web;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    public class RegistradoraPelnoDexRepository : PelnoDexRepository, Contracts.IRegistradoraRepository
    {
        public CsvResult RegistradorasCsv()
        {
            return GetCsvResult<Registradora>(this.RegistradoraCsvQueryTuple<RegistradoraPelnoDexRepository>(VW_CAD_FINANCEIRO_REGISTRADORA_PDV, EmpresaId));
        }
    }
}
