/*
 * Disposable contract exposing a single CSV export, MeiosPagamentoCsv, as a CsvResultDTO.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using System;

namespace PelnoDex.PDV.Web.Repository
{
    public interface IMeioPagamentoRepository : IDisposable
    {
        CsvResultDTO MeiosPagamentoCsv();
    }
}
