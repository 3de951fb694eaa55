/*
 * Serves fuel-station data for the point of sale. The pump nozzles and the chosen fuelling records
 * are returned as CSV. It can also list fuellings as DTOs and check whether any fuelling is
 * pending. Each method hands a view name and the repository's EmpresaId to a helper that builds
 * and runs the query.
 */
namespace PelnoDex.PDV.Web.Repository.PelnoDex
{
    using System.Data.Common;
    using System.Collections.Generic;

    public class PostoCombustivelPelnoDexRepository : PelnoDexRepository, IPostoCombustivelRepository
    {
        public PostoCombustivelPelnoDexRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
        }

        public CsvResultDTO BicosCsv()
        {
            var query = this.AbastecimentoBicoCsvQueryTuple(VW_CAD_POSTO_COMBUSTIVEL_BOMBA_BICO_PDV, EmpresaId);

            return GetCsvResult<AbastecimentoBico>(query);
        }

        public IList<AbastecimentoDTO> AbastecimentosDto()
        {
            return this.GetAbastecimentosDto(VW_OPR_ABASTECIMENTO_PDV, EmpresaId);
        }

        public bool ContemAbastecimentoPendente()
        {
            // The helper called here takes two arguments, so it resolves to a different method
            // than this parameterless one and does not call itself.
            return this.ContemAbastecimentoPendente(VW_OPR_ABASTECIMENTO_PDV, EmpresaId);
        }

        public CsvResultDTO AbastecimentosCsv(IList<double> abastecimentoIds)
        {
            // Selection uses the given ids together with EmpresaId, so ids from another company
            // are filtered by the query as built.
            var query = this.AbastecimentoCsvQquery(VW_OPR_ABASTECIMENTO_PDV, abastecimentoIds, EmpresaId);

            return GetCsvResult<Model.Models.Operacoes.Abastecimento.Abastecimento>(query);
        }
    }
}
