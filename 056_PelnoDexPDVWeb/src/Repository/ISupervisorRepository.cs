/*
 * Disposable contract exposing a single CSV export, SupervisoresCsv, as a CsvResultDTO.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using System;

namespace PelnoDex.PDV.Web.Repository
{
    public interface ISupervisorRepository : IDisposable
    {
        CsvResultDTO SupervisoresCsv();
    }
}
