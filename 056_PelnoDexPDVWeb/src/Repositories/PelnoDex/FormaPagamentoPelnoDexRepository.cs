/*
 * Exports payment reference data as CSV: payment means and payment forms. Each method builds its
 * query with an extension helper and passes it to GetCsvResult. Only the forms query receives
 * EmpresaId; the means query takes the view name alone.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    public class FormaPagamentoPelnoDexRepository : PelnoDexRepository, IFormaPagamentoRepository
    {
        #region Csv
        public CsvResult MeiosPagamentosCsv()
        {
            var tuple = this.MeioPagamentoCsvQueryTyple(VW_CAD_FINANCEIRO_MEIO_PAGAMENTO_PDV);

            return GetCsvResult<MeioPagamento>(tuple);
        }

        public CsvResult FormasPagamentosCsv()
        {
            var tuple = this.FormaPagamentoCsvQueryTuple(VW_CAD_FINANCEIRO_FORMA_PAGAMENTO_PDV, EmpresaId);

            return GetCsvResult<FormaPagamento>(tuple);
        }

        #endregion
    }
}
