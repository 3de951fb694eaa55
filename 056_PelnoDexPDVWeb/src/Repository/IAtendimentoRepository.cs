/*
 * Disposable contract for CSV exports named PontosVenda, CanaisVenda, Localizacoes and
 * Entregadores, plus Comandas limited to a list of ids.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repository
{
    public interface IAtendimentoRepository : IDisposable
    {
        CsvResultDTO PontosVendaCsv();

        CsvResultDTO CanaisVendaCsv();

        CsvResultDTO ComandasCsv(IList<double> comandaIds);

        CsvResultDTO LocalizacoesCsv();

        CsvResultDTO EntregadoresCsv();
    }
}
