/*
 * Exposes fuel-pump nozzle and fuel-dispensing data from the Safe data source, built on the query
 * extensions and the SafeRepository base. Nozzle data comes from the VW_BICO_PDV view and is
 * returned as CSV. Dispensing data comes from VW_LEITURA_BICO_PDV, as CSV filtered by ids, as a
 * DTO list, or as a pending check.
 */
using PelnoDex.PDV.Model.Models.Cadastros.PostoCombustivel;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class AbastecimentoSafeRepository : SafeRepository, IAbastecimentoRepository
    {

        public CsvResult BicosCsv()
        {
            return GetCsvResult<AbastecimentoBico>(this.AbastecimentoBicoCsvQueryTuple(VW_BICO_PDV));
        }

        public CsvResult AbastecimentosCsv(IList<double> abastecimentoIds)
        {
            // ValidarLiberacao("PostoCombustivel") runs before the query here and in
            // AbastecimentosDtos, but BicosCsv and ChecarSeContemAbastecimentoPendente query
            // without it.
            ValidarLiberacao("PostoCombustivel");
            return GetCsvResult<global::PelnoDex.PDV.Model.Models.Operacoes.Abastecimento.Abastecimento>(this.AbastecimentoCsvQquery(VW_LEITURA_BICO_PDV, abastecimentoIds));
        }

        public IList<global::PelnoDex.PDV.Model.Models.Operacoes.Abastecimento.AbastecimentoDto> AbastecimentosDtos()
        {
            ValidarLiberacao("PostoCombustivel");
            return this.GetAbastecimentosDto(VW_LEITURA_BICO_PDV);
        }

        public bool ChecarSeContemAbastecimentoPendente()
        {
            // Reads the same view as the two methods above, but with no ValidarLiberacao call
            // beforehand.
            return this.ContemAbastecimentoPendente(VW_LEITURA_BICO_PDV);
        }
    }
}
