/*
 * Exports receivables data for the point-of-sale as CSV. Each method passes a view constant to an
 * extension query builder, and the inherited GetCsvResult runs that query and maps the rows to
 * either the Portador or the ContasReceber model.
 */
using System.Data.Common;
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Operacoes.Financeiro;
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Web.Repository.Extensions;

namespace PelnoDex.PDV.Web.Repository.Safe
{
    public class ContasReceberSafeRepository : SafeRepository, IContasReceberRepository
    {
        public ContasReceberSafeRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
        }

        /// <summary>
        /// metodo responsavel por importar os dados
        /// referente aos portadores
        /// </summary>
        /// <returns></returns>
        public CsvResultDTO PortadoresCsv()
        {
            return GetCsvResult<Portador>(this.GetQueryTuplePortador(VW_PORTADOR_PDV));
        }

        /// <summary>
        /// A null clienteId goes to GetQuery unchanged, and GetQuery decides which rows that
        /// selects.
        /// </summary>
        public CsvResultDTO ContasReceber(double? clienteId)
        {
            return GetCsvResult<ContasReceber>(this.GetQuery(VW_CONTAS_RECEBER_PDV, clienteId));
        }
    }
}
