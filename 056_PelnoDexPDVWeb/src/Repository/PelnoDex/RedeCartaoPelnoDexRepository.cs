/*
 * Exports the card networks known to the point-of-sale as a CSV result built from the card network
 * view.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Web.Repository.Extensions;
using System.Data.Common;

namespace PelnoDex.PDV.Web.Repository.PelnoDex
{
    public class RedeCartaoPelnoDexRepository : PelnoDexRepository, IRedeCartaoRepository
    {
        #region Construtores

        public RedeCartaoPelnoDexRepository(DbConnection connection, int empresaId)
                : base(connection, empresaId)
        {
        }

        #endregion Construtores

        #region IRedeCartaoRepository Membros

        #region Métodos Públicos

        public CsvResultDTO RedesCartaoCsv()
        {
            // No company id is passed here, so the query builder receives only the view name.
            return GetCsvResult<RedeCartao>(this.RedeCartaoCsvQueryTyple(VW_CAD_FINANCEIRO_REDE_CARTAO_PDV));
        }

        #endregion Métodos Públicos

        #endregion IRedeCartaoRepository Membros
    }
}
