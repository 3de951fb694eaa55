/*
 * Exports card brands as CSV on the Safe connection, through the base class's query-tuple export.
 */
using Dapper;
using PelnoDex.PDV.Model.Contracts.Repository;
using PelnoDex.PDV.Model.Database.Safe.Pessoa;
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models;
using PelnoDex.PDV.Model.Models.Cadastros;
using PelnoDex.PDV.Model.Models.Cadastros.Estoque;
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Model.Models.Cadastros.Pessoa;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repository.Extensions;

namespace PelnoDex.PDV.Web.Repository.Safe
{
    public class BandeiraCartaoSafeRepository : SafeRepository, IBandeiraCartaoRepository
    {
        public BandeiraCartaoSafeRepository(System.Data.Common.DbConnection connection, int empresaId) : base(connection, empresaId)
        {
        }

        #region Bandeira Cartão

        public CsvResultDTO BandeirasCartaoCsv()
        {
            // The extension builds the query tuple over VW_BANDEIRA_CARTAO_PDV. Its element types
            // pick the GetCsvResult overload, and the result takes its name from the entity type.
            CsvResultDTO csvResult = GetCsvResult( this.BandeiraCsvQueryTyple( VW_BANDEIRA_CARTAO_PDV ) );

            return csvResult;
        }

        #endregion
    }
}
