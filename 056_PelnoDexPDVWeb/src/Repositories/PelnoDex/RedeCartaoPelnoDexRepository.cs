/*
 * Exports card networks as CSV from a single view; unlike the company-scoped exports, no EmpresaId
 * argument is passed to the query builder.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Repositories.Extensions;
using System.Web;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    public class RedeCartaoPelnoDexRepository : PelnoDexRepository, Contracts.IRedeCartaoRepository
    {
        public CsvResult RedesCsv()
        {
            return GetCsvResult<RedeCartao>(this.RedeCartaoCsvQueryTyple<RedeCartaoPelnoDexRepository>(VW_CAD_FINANCEIRO_REDE_CARTAO_PDV));
        }
    }
}
