/*
 * Disposable contract exposing a single CSV export, RedesCartaoCsv, as a CsvResultDTO.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using System;

namespace PelnoDex.PDV.Web.Repository
{
    public interface IRedeCartaoRepository : IDisposable
    {
        CsvResultDTO RedesCartaoCsv();
    }
}
