/*
 * Extends IRepository with CSV exports of sale points, sales channels, comandas, their locations
 * and delivery people. Only ComandasCsv filters by ids.
 */
using PelnoDex.PDV.Model.Results;
using System;

namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface IAtendimentoRepository : IRepository, IDisposable
    {
        CsvResult PontosDeVendasCsv();
        CsvResult CanaisDeVendasCsv();
        CsvResult ComandasCsv(System.Collections.Generic.IList<double> comandaIds);
        CsvResult LocalizacoesDeComandasCsv();
        CsvResult EntregadoresCsv();
    }
}
