/*
 * Extends IRepository with CSV exports of Bicos and Abastecimentos (the latter limited to the
 * given ids), a DTO list and a check for pending entries.
 */
using PelnoDex.PDV.Model.Models.Operacoes.Abastecimento;
using PelnoDex.PDV.Model.Results;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface IAbastecimentoRepository : IRepository, IDisposable
    {
        CsvResult BicosCsv();
        CsvResult AbastecimentosCsv(IList<double> abastecimentoIds);
        IList<AbastecimentoDto> AbastecimentosDtos();
        bool ChecarSeContemAbastecimentoPendente();
    }
}
