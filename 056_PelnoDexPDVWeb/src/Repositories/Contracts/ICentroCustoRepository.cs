/*
 * Extends IRepository with one CSV export of cost centers.
 */
using System;
using PelnoDex.PDV.Model.Results;
namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface ICentroCustoRepository : IRepository, IDisposable
    {
        CsvResult CentrosCustosCsv();
    }
}
