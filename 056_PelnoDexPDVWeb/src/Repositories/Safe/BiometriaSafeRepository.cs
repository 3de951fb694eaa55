/*
 * Returns biometric records as CSV. The query and its row clean-up action come from
 * BiometriaRepositoryExtensions in the Repository.Extensions namespace, and both go to the
 * inherited GetCsvResult.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Pessoa;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;
using PelnoDex.PDV.Web.Repository.Extensions;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class BiometriaSafeRepository : SafeRepository, IBiometriaRepository
    {
        public CsvResult BiometriasCsv()
        {
            // The call names the namespace in full so that it reaches the BiometriaCsvQueryTuple
            // defined under Repository.Extensions.
            var query = Repository.Extensions.BiometriaRepositoryExtensions.BiometriaCsvQueryTuple(this, VW_BIOMETRIA_PDV);
            return GetCsvResult<Biometria>(query);
        }
    }
}
