/*
 * Extends IRepository with one CSV export of bank accounts.
 */
using System;
using PelnoDex.PDV.Model.Results;
namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface IContaBancariaRepository : IRepository, IDisposable
    {
        CsvResult ContasBancariasCsv();
    }
}
