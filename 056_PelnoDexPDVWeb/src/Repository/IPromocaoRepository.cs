/*
 * Disposable contract for CSV exports of promocoes, their produtos and planos, and of Scanntech
 * promocoes with their items and produtos.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using System;

namespace PelnoDex.PDV.Web.Repository
{
    public interface IPromocaoRepository : IDisposable
    {
        CsvResultDTO PromocoesCsv();

        CsvResultDTO PromocoesProdutosCsv();

        CsvResultDTO PromocoesPlanosCsv();

        CsvResultDTO PromocoesScanntechCsv();

        CsvResultDTO PromocoesScanntechItensCsv();

        CsvResultDTO PromocoesScanntechProdutosCsv();
    }
}
