/*
 * Extends IRepository with six CSV exports: promotions, their products and plans, and three
 * further promotion exports with their items and products.
 */
using System;
using PelnoDex.PDV.Model.Results;
namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface IPromocaoRepository : IRepository, IDisposable
    {
        CsvResult PromocoesCsv();
        CsvResult PromocoesProdutosCsv();
        CsvResult PromocoesPlanosCsv();
        CsvResult PromocoesScanntechCsv();
        CsvResult PromocoesScanntechItensCsv();
        CsvResult PromocoesScanntechProdutosCsv();
    }
}
