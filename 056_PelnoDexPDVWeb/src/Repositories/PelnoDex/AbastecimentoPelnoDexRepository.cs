/*
 * Serves fuel-station data to the point of sale: pump nozzle records, and refuelings either as CSV
 * or as DTO lists. Every query is scoped to the current company through EmpresaId. Each method
 * builds its query with an extension helper over a fixed view, and the inherited base methods
 * execute it.
 */
using PelnoDex.PDV.Model.Models.Cadastros.PostoCombustivel;
using PelnoDex.PDV.Model.Models.Operacoes.Abastecimento;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    public class AbastecimentoPelnoDexRepository : PelnoDexRepository, IAbastecimentoRepository
    {
        #region Csv

        public CsvResult BicosCsv()
        {
            var tuple = this.AbastecimentoBicoCsvQueryTuple(VW_CAD_POSTO_COMBUSTIVEL_BOMBA_BICO_PDV, EmpresaId);

            return GetCsvResult<AbastecimentoBico>(tuple);
        }
        #endregion

        #region Host
        #region Csv

        public CsvResult AbastecimentosCsv(IList<Double> abastecimentoIds)
        {
            // Checks the company's release for the named module before any query is built.
            // AbastecimentosDtos makes the same check.
            ValidarLiberacao("PostoCombustivel");

            var tuple = this.AbastecimentoCsvQquery(VW_OPR_ABASTECIMENTO_PDV, abastecimentoIds, EmpresaId);

            return GetCsvResult<Abastecimento>(tuple);
        }
        #endregion

        public IList<AbastecimentoDto> AbastecimentosDtos()
        {
            ValidarLiberacao("PostoCombustivel");

            return this.GetAbastecimentosDto(VW_OPR_ABASTECIMENTO_PDV, EmpresaId);
        }

        /// <summary>
        /// This read makes no module release check, unlike the two reads above, even though it uses
        /// the same refueling view.
        /// </summary>
        public Boolean ChecarSeContemAbastecimentoPendente()
        {
            return this.ContemAbastecimentoPendente(VW_OPR_ABASTECIMENTO_PDV, EmpresaId);
        }
        #endregion
    }
}
