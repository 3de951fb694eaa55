/*
 * Exposes BandeiraCartao records as a CSV result. BandeirasCartaoCsv hands the query that
 * BandeiraCsvQueryTyple builds over the view constant to GetCsvResult, typed by BandeiraCartao.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Web.Repository.Extensions;
using System.Data.Common;


namespace PelnoDex.PDV.Web.Repository.PelnoDex
{
    public class BandeiraCartaoPelnoDexRepository : PelnoDexRepository, IBandeiraCartaoRepository
    {
        public BandeiraCartaoPelnoDexRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
            // Empty.
        }

        public CsvResultDTO BandeirasCartaoCsv()
        {
            return GetCsvResult<BandeiraCartao>(
                this.BandeiraCsvQueryTyple(VW_CAD_FINANCEIRO_BANDEIRA_CARTAO_PDV)
                );
        }
    }
}
