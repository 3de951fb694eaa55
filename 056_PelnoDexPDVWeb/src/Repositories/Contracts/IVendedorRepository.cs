/*
 * Extends IRepository with one CSV export of salespeople.
 */
using System;
using PelnoDex.PDV.Model.Results;
namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface IVendedorRepository : IRepository, IDisposable
    {
        CsvResult VendedoresCsv();
    }
}
