/*
 * Extends IRepository with one CSV export of biometric records.
 */
using PelnoDex.PDV.Model.Results;
using System;

namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface IBiometriaRepository : IRepository, IDisposable
    {
        CsvResult BiometriasCsv();
    }
}
