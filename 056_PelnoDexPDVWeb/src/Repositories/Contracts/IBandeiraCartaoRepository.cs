/*
 * Extends IRepository with one CSV export of card brands.
 */
using PelnoDex.PDV.Model.Results;
using System;

namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface IBandeiraCartaoRepository : IRepository, IDisposable
    {
        CsvResult BandeirasCsv();
    }
}
