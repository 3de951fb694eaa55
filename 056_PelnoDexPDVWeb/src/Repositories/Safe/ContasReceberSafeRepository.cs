/*
 * Returns receivables data as CSV. PortadoresCsv returns the portador list. ContasReceber returns
 * open receivables, optionally for one customer, but it first calls ValidarLiberacao.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Model.Models.Operacoes.Financeiro;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class ContasReceberSafeRepository : SafeRepository, IContasReceberRepository
    {
        public CsvResult PortadoresCsv()
        {
            var query = ContasReceberRepositoryExtensions.GetQueryTuplePortador(this, VW_PORTADOR_PDV);
            return GetCsvResult<Portador>(query);
        }

        public CsvResult ContasReceber(double? clienteId)
        {
            // ValidarLiberacao runs before the query is built, so no receivables are read unless
            // that call returns normally.
            ValidarLiberacao();
            // clienteId is nullable and is passed to the query builder unchanged, null included.
            var query = ContasReceberRepositoryExtensions.GetQuery(this, VW_CONTAS_RECEBER_PDV, clienteId);
            return GetCsvResult<ContasReceber>(query);
        }
    }
}
