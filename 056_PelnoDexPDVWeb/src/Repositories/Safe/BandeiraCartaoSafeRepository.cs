/*
 * Returns card brands as CSV by building a query over the VW_BANDEIRA_CARTAO_PDV view and handing
 * it to the inherited GetCsvResult.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Config;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;
using PelnoDex.PDV.Web.Results;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class BandeiraCartaoSafeRepository : SafeRepository, IBandeiraCartaoRepository
    {
        public CsvResult BandeirasCsv()
        {
            var query = BandeiraCartaoRepositoryExtensions.BandeiraCsvQueryTyple(this, VW_BANDEIRA_CARTAO_PDV);
            return GetCsvResult<BandeiraCartao>(query);
        }
    }
}
