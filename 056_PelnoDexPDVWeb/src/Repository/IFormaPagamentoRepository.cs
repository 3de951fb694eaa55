/*
 * Disposable contract exposing a single CSV export, FormasPagamentoCsv, as a CsvResultDTO.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using System;

namespace PelnoDex.PDV.Web.Repository
{
    public interface IFormaPagamentoRepository : IDisposable
    {
        CsvResultDTO FormasPagamentoCsv();
    }
}
