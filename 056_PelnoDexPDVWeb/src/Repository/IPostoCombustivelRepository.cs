/*
 * Disposable contract for fuel-station data: a Bicos CSV, an Abastecimentos CSV for given ids,
 * abastecimento DTOs, and a flag for whether any abastecimento is pending.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Operacoes.Abastecimento;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repository
{
    public interface IPostoCombustivelRepository : IDisposable
    {
        CsvResultDTO BicosCsv();

        CsvResultDTO AbastecimentosCsv(IList<double> abastecimentoIds);

        IList<AbastecimentoDTO> AbastecimentosDto();

        bool ContemAbastecimentoPendente();
    }
}
