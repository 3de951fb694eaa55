/*
 * Extends IRepository with CSV exports of payment means and of payment forms.
 */
using System;
using PelnoDex.PDV.Model.Results;
namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface IFormaPagamentoRepository : IRepository, IDisposable
    {
        CsvResult MeiosPagamentosCsv();
        CsvResult FormasPagamentosCsv();
    }
}
