/*
 * Exports card networks as CSV by passing the Safe card-network view name to its query builder and
 * the query to GetCsvResult.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class RedeCartaoSafeRepository : SafeRepository, IRedeCartaoRepository
    {
        public Model.Results.CsvResult RedesCsv()
        {
            return GetCsvResult<RedeCartao>(this.RedeCartaoCsvQueryTyple(VW_REDE_CARTAO_PDV));
        }
    }
}
