/*
 * Disposable contract exposing a single CSV export, CentrosCustoCsv, as a CsvResultDTO.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using System;

namespace PelnoDex.PDV.Web.Repository
{
    public interface ICentroCustoRepository : IDisposable
    {
        CsvResultDTO CentrosCustoCsv();
    }
}
