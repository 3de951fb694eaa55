/*
 * Extends IRepository with one CSV export of cash registers.
 */
using PelnoDex.PDV.Model.Results;
using System;

namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface IRegistradoraRepository : IRepository, IDisposable
    {
        CsvResult RegistradorasCsv();
    }
}
