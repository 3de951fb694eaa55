/*
 * Exports payment forms as a CSV result. It queries the payment form view restricted to EmpresaId
 * and returns the rows through GetCsvResult typed by FormaPagamento.
 */
namespace PelnoDex.PDV.Web.Repository.PelnoDex
{
    using System.Data.Common;

    public class FormaPagamentoPelnoDexRepository : PelnoDexRepository, IFormaPagamentoRepository
    {
        public FormaPagamentoPelnoDexRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
        }

        public CsvResultDTO FormasPagamentoCsv()
        {
            var query = this.FormaPagamentoCsvQueryTuple(VW_CAD_FINANCEIRO_FORMA_PAGAMENTO_PDV, EmpresaId);

            return GetCsvResult<FormaPagamento>(query);
        }
    }
}
