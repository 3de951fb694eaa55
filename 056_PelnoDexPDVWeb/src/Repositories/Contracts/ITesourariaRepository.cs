/*
 * Extends IRepository with one CSV export of treasuries.
 */
using PelnoDex.PDV.Model.Results;
using System;

namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface ITesourariaRepository : IRepository, IDisposable
    {
        CsvResult TesourariasCsv();
    }
}
