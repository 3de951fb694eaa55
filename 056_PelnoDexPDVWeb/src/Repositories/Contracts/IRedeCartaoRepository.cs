/*
 * Extends IRepository with one CSV export of card networks.
 */
using PelnoDex.PDV.Model.Results;
using System;

namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface IRedeCartaoRepository : IRepository, IDisposable
    {
        CsvResult RedesCsv();
    }
}
