/*
 * Disposable contract exposing a single CSV export, RegistradorasCsv, as a CsvResultDTO.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using System;

namespace PelnoDex.PDV.Web.Repository
{
    public interface IRegistradoraRepository : IDisposable
    {
        CsvResultDTO RegistradorasCsv();
    }
}
