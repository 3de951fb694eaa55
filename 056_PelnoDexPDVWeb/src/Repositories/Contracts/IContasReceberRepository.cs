/*
 * Extends IRepository with CSV of portadores and receivables; the receivables clienteId is
 * nullable.
 */
using System;
using PelnoDex.PDV.Model.Results;
namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface IContasReceberRepository : IRepository, IDisposable
    {
        CsvResult PortadoresCsv();
        CsvResult ContasReceber(double? clienteId);
    }
}
