/*
 * Disposable contract exposing a single CSV export, ContasBancariaCsv, as a CsvResultDTO.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using System;

namespace PelnoDex.PDV.Web.Repository
{
    public interface IContaBancariaRepository : IDisposable
    {
        CsvResultDTO ContasBancariaCsv();
    }
}
