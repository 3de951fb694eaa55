/*
 * Disposable contract exposing a single CSV export, BandeirasCartaoCsv, as a CsvResultDTO.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using System;

namespace PelnoDex.PDV.Web.Repository
{
    public interface IBandeiraCartaoRepository : IDisposable
    {
        CsvResultDTO BandeirasCartaoCsv();
    }
}
