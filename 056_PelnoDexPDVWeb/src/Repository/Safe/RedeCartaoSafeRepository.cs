/*
 * Exposes RedeCartao records as a CSV result. It passes the query that RedeCartaoCsvQueryTyple
 * builds over the VwRedeCartaoPDV view to GetCsvResult.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Web.Repository.Extensions;
using System.Data.Common;


namespace PelnoDex.PDV.Web.Repository.Safe
{
	public class RedeCartaoSafeRepository : SafeRepository, IRedeCartaoRepository
	{
		public RedeCartaoSafeRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
		{
			// Empty.
		}

		public CsvResultDTO RedesCartaoCsv()
		{
			return GetCsvResult<RedeCartao>(
                this.RedeCartaoCsvQueryTyple(VW_REDE_CARTAO_PDV)
				);
		}
	}
}
