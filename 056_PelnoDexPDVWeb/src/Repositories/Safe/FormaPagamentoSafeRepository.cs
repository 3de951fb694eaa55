/*
 * Returns payment catalogs as CSV. Payment means come from the VW_MEIOS_PAGAMENTO_PDV view and
 * payment forms from the VW_PLANOS_PDV view. Each query is built through
 * FormaPagamentoRepositoryExtensions and passed to GetCsvResult.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class FormaPagamentoSafeRepository : SafeRepository, IFormaPagamentoRepository
    {
        public CsvResult MeiosPagamentosCsv()
        {
            var query = FormaPagamentoRepositoryExtensions.MeioPagamentoCsvQueryTyple(this, VW_MEIOS_PAGAMENTO_PDV);
            return GetCsvResult<MeioPagamento>(query);
        }

        public CsvResult FormasPagamentosCsv()
        {
            var query = FormaPagamentoRepositoryExtensions.FormaPagamentoCsvQueryTuple(this, VW_PLANOS_PDV);
            return GetCsvResult<FormaPagamento>(query);
        }
    }
}
