/*
 * Exports payment means as a CSV result, built from the payment means view. Unlike the other
 * lookups, only the view name goes to the query builder, with no company id.
 */
namespace PelnoDex.PDV.Web.Repository.PelnoDex
{
    using System.Data.Common;

    public class MeioPagamentoPelnoDexRepository : PelnoDexRepository, IMeioPagamentoRepository
    {
        public MeioPagamentoPelnoDexRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
        }

        public CsvResultDTO MeiosPagamentoCsv()
        {
            var query = this.MeioPagamentoCsvQueryTyple(VW_CAD_FINANCEIRO_MEIO_PAGAMENTO_PDV);

            return GetCsvResult<MeioPagamento>(query);
        }
    }
}
