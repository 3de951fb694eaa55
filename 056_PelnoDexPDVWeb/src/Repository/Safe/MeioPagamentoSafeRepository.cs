/*
 * Exports payment means as CSV. The payment-means view goes through the MeioPagamentoCsvQueryTyple
 * extension, and the inherited GetCsvResult runs it with the base connection and company id and
 * maps the rows to MeioPagamento.
 */
using System.Data.Common;
using PelnoDex.PDV.Web.Repository.Extensions;
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Model.DTOs.Csv;
namespace PelnoDex.PDV.Web.Repository.Safe
{
    public class MeioPagamentoSafeRepository : SafeRepository, IMeioPagamentoRepository
    {
        public MeioPagamentoSafeRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
        }

        public CsvResultDTO MeiosPagamentoCsv()
        {
            return GetCsvResult<MeioPagamento>(this.MeioPagamentoCsvQueryTyple(VW_MEIOS_PAGAMENTO_PDV));
        }
    }
}
