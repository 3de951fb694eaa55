/*
 * Exposes Tesouraria records as a CSV result. TesourariasCsv passes the query that
 * TesourariaCsvQueryTuple builds over the VwTesourariaPDV view to GetCsvResult, typed by
 * Tesouraria.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Web.Repository.Extensions;
using System.Data.Common;


namespace PelnoDex.PDV.Web.Repository.Safe
{
    public class TesourariaSafeRepository : SafeRepository, ITesourariaRepository
    {
        public TesourariaSafeRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
            // Empty.
        }

        public CsvResultDTO TesourariasCsv()
        {
            return GetCsvResult<Tesouraria>(
                this.TesourariaCsvQueryTuple(VW_TESOURARIA_PDV)
                );
        }
    }
}
