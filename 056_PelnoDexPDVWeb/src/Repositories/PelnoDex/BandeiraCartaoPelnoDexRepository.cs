/*
 * Exports card brands as CSV: the financial card-brand view name goes to the BandeiraCsvQueryTyple
 * builder, and the resulting query goes to GetCsvResult.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    /// <summary>
    /// Card brand export from the PelnoDex financial view.
    /// </summary>
    public class BandeiraCartaoPelnoDexRepository : PelnoDexRepository, IBandeiraCartaoRepository
    {
        public Model.Results.CsvResult BandeirasCsv()
        {
            return GetCsvResult<BandeiraCartao>(this.BandeiraCsvQueryTyple(VW_CAD_FINANCEIRO_BANDEIRA_CARTAO_PDV));
        }
    }
}
