/*
 * Disposable contract exposing a single CSV export, BiometriasCsv, as a CsvResultDTO.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using System;

namespace PelnoDex.PDV.Web.Repository
{
    public interface IBiometriaRepository : IDisposable
    {
        CsvResultDTO BiometriasCsv();
    }
}
