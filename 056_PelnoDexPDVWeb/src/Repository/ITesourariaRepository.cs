/*
 * Disposable contract exposing a single CSV export, TesourariasCsv, as a CsvResultDTO.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using System;

namespace PelnoDex.PDV.Web.Repository
{
    public interface ITesourariaRepository : IDisposable
    {
        CsvResultDTO TesourariasCsv();
    }
}
