/*
 * Exports receivables data as CSV: bearer (portador) records and receivable installments. Both
 * methods build their query with an extension helper over a fixed view and hand it to
 * GetCsvResult.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Model.Models.Operacoes.Financeiro;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;
using System;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    public class ContasReceberPelnoDexRepository : PelnoDexRepository, IContasReceberRepository
    {
        #region Csv

        public CsvResult PortadoresCsv()
        {
            var tuple = this.GetQueryTuplePortador(VW_CAD_FINANCEIRO_PORTADOR_PDV);

            return GetCsvResult<Portador>(tuple);
        }

        /// <summary>
        /// A null clienteId is passed to the helper unchanged. The release check runs first, with
        /// no module name.
        /// </summary>
        public CsvResult ContasReceber(Double? clienteId)
        {
            ValidarLiberacao();
            var tuple = this.GetQuery(VW_OPR_FINANCEIRO_PARCELA_RECEBER_PDV, clienteId, EmpresaId);

            return GetCsvResult<ContasReceber>(tuple);
        }
        #endregion
    }
}
