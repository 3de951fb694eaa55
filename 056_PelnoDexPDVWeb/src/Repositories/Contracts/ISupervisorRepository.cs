/*
 * Extends IRepository with one CSV export of supervisors.
 */
using PelnoDex.PDV.Model.Results;
using System;

namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface ISupervisorRepository : IRepository, IDisposable
    {
        CsvResult SupervisoresCsv();
    }
}
