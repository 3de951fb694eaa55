/*
 * Exports payment plans as CSV. The plans view goes through the FormaPagamentoCsvQueryTuple
 * extension, and the inherited GetCsvResult runs it with the base connection and company id and
 * maps the rows to FormaPagamento.
 */
using System.Data.Common;
using PelnoDex.PDV.Web.Repository.Extensions;
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Model.DTOs.Csv;
namespace PelnoDex.PDV.Web.Repository.Safe
{
    public class FormaPagamentoSafeRepository : SafeRepository, IFormaPagamentoRepository
    {
        public FormaPagamentoSafeRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
        }

        public CsvResultDTO FormasPagamentoCsv()
        {
            return GetCsvResult<FormaPagamento>(this.FormaPagamentoCsvQueryTuple(VW_PLANOS_PDV));
        }
    }
}
