/*
 * Serves fuel-station data from two views. The nozzle list comes from the nozzle view, and pump
 * readings come from the reading view. The CSV methods go through GetCsvResult, while the DTO list
 * and the pending check are handed entirely to extension methods.
 */
using System.Collections.Generic;
using System.Data.Common;
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.PostoCombustivel;
using PelnoDex.PDV.Model.Models.Operacoes.Abastecimento;
using PelnoDex.PDV.Web.Repository.Extensions;

namespace PelnoDex.PDV.Web.Repository.Safe
{
    public class PostoCombustivelSafeRepository : SafeRepository, IPostoCombustivelRepository
    {
        public PostoCombustivelSafeRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
        }

        public CsvResultDTO BicosCsv()
        {
            return GetCsvResult<AbastecimentoBico>(this.AbastecimentoBicoCsvQueryTuple(VW_BICO_PDV));
        }

        public IList<AbastecimentoDTO> AbastecimentosDto()
        {
            return this.GetAbastecimentosDto(VW_LEITURA_BICO_PDV);
        }

        public bool ContemAbastecimentoPendente()
        {
            // This calls the extension overload that takes the view, not itself. The instance
            // method has no parameters, so a one-argument call cannot bind to it.
            return this.ContemAbastecimentoPendente(VW_LEITURA_BICO_PDV);
        }

        public CsvResultDTO AbastecimentosCsv(IList<double> abastecimentoIds)
        {
            // Builds the query for only the listed reading ids.
            return GetCsvResult<Model.Models.Operacoes.Abastecimento.Abastecimento>(this.AbastecimentoCsvQquery(VW_LEITURA_BICO_PDV, abastecimentoIds));
        }
    }
}
