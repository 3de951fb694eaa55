/*
 * Disposable contract for a Portadores CSV export and a ContasReceber export whose clienteId may
 * be null.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using System;

namespace PelnoDex.PDV.Web.Repository
{
    public interface IContasReceberRepository : IDisposable
    {
        CsvResultDTO PortadoresCsv();

        CsvResultDTO ContasReceber(double? clienteId);
    }
}
