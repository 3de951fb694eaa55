/*
 * Biometric records for this backend come from the query-less GetCsvResult overload, so no view or
 * query is supplied.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Pessoa;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    public class BiometriaPelnoDexRepository : PelnoDexRepository, IBiometriaRepository
    {
        public Model.Results.CsvResult BiometriasCsv()
        {
            return GetCsvResult<Biometria>();
        }
    }
}
