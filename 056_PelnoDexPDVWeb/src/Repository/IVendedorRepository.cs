/*
 * Disposable contract exposing a single CSV export, VendedoresCsv, as a CsvResultDTO.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using System;

namespace PelnoDex.PDV.Web.Repository
{
    public interface IVendedorRepository : IDisposable
    {
        CsvResultDTO VendedoresCsv();
    }
}
