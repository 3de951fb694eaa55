/*
 * Returns receivables data as CSV. The list of portadores comes from its view, and only the view
 * name is passed, with no company id. Receivable installments are filtered by an optional client
 * and the company.
 */
namespace PelnoDex.PDV.Web.Repository.PelnoDex
{
    using System.Data.Common;

    public class ContasReceberPelnoDexRepository : PelnoDexRepository, IContasReceberRepository
    {
        public ContasReceberPelnoDexRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
        }

        public CsvResultDTO PortadoresCsv()
        {
            var query = this.GetQueryTuplePortador(VW_CAD_FINANCEIRO_PORTADOR_PDV);

            return GetCsvResult<Portador>(query);
        }

        public CsvResultDTO ContasReceber(double? clienteId)
        {
            // A null clienteId is passed to GetQuery unchanged; GetQuery decides how the filter
            // handles it.
            var query = this.GetQuery(VW_OPR_FINANCEIRO_PARCELA_RECEBER_PDV, clienteId, this.EmpresaId);
            return GetCsvResult<ContasReceber>(query);
        }
    }
}
