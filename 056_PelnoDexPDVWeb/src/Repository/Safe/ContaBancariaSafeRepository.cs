/*
 * Exports bank accounts as CSV. The bank-account view goes through the ContaBancariaCsvQueryTuple
 * extension, and the inherited GetCsvResult runs it with the base connection and company id and
 * maps the rows to ContaBancaria.
 */
using System.Data.Common;
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Web.Repository.Extensions;
namespace PelnoDex.PDV.Web.Repository.Safe
{
    public class ContaBancariaSafeRepository : SafeRepository, IContaBancariaRepository
    {
        public ContaBancariaSafeRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
        }

        public CsvResultDTO ContasBancariaCsv()
        {
            return GetCsvResult<ContaBancaria>(this.ContaBancariaCsvQueryTuple(VW_CONTA_BANCARIA_PDV));
        }
    }
}
