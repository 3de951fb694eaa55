/*
 * Exports salesperson and operator biometrics as CSV on the Safe connection, through the base
 * class's query-tuple export.
 */
using Dapper;
using PelnoDex.PDV.Model.Contracts.Repository;
using PelnoDex.PDV.Model.Database.Safe.Pessoa;
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models;
using PelnoDex.PDV.Model.Models.Cadastros;
using PelnoDex.PDV.Model.Models.Cadastros.Caixa;
using PelnoDex.PDV.Model.Models.Cadastros.Estoque;
using PelnoDex.PDV.Model.Models.Cadastros.Pessoa;
using PelnoDex.PDV.Model.Models.Consultas.Operadores;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repository.Extensions;

namespace PelnoDex.PDV.Web.Repository.Safe
{
    public class BiometriaSafeRepository : SafeRepository, IBiometriaRepository
    {
        public BiometriaSafeRepository(System.Data.Common.DbConnection connection, int empresaId) : base(connection, empresaId)
        {
        }

        #region Biometria Vendedor/Operador

        public CsvResultDTO BiometriasCsv()
        {
            // The tuple over VW_BIOMETRIA_PDV carries the query and any callbacks. Its shape picks
            // the GetCsvResult overload, and the result takes its name from the entity type.
            CsvResultDTO csvResult = GetCsvResult( this.BiometriaCsvQueryTuple( VW_BIOMETRIA_PDV ) );

            return csvResult;
        }

        #endregion
    }
}
