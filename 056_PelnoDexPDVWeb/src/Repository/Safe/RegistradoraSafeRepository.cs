/*
 * Exposes Registradora records as CSV for the SAFE backend. RegistradorasCsv builds a query with
 * RegistradoraCsvQueryTuple over the VwRegistradoraPDV view and passes it to GetCsvResult, typed
 * by Registradora.
 */
using Dapper;
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repository.Extensions;
using System.Data.Common;


namespace PelnoDex.PDV.Web.Repository.Safe
{
    public class RegistradoraSafeRepository : SafeRepository, IRegistradoraRepository
    {
        public RegistradoraSafeRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
            // Empty.
        }

        public CsvResultDTO RegistradorasCsv()
        {
            return GetCsvResult<Registradora>(
                this.RegistradoraCsvQueryTuple(VW_REGISTRADORA_PDV)
                );
        }
    }
}
