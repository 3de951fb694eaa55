/*
 * Exports promotion data for the SAFE backend as CSV: Promocao, PromocaoProduto and PromocaoPlano,
 * plus the Scanntech promotions with their items and products. Each of the six methods pairs a
 * model type with a query that an extension method builds over the matching SafeRepository view
 * constant, then hands it to GetCsvResult. None of them takes arguments or passes EmpresaId, so
 * these queries receive only a view name.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Promocao;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repository.Extensions;
using System.Data.Common;


namespace PelnoDex.PDV.Web.Repository.Safe
{

    public class PromocaoSafeRepository : SafeRepository, IPromocaoRepository
    {

        public PromocaoSafeRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
            // Empty.
        }

        public CsvResultDTO PromocoesCsv()
        {
            return GetCsvResult<Promocao>(
                this.PromocaoCsvQuery(VW_PROMOCAO_PDV)
                );
        }

        public CsvResultDTO PromocoesProdutosCsv()
        {
            return GetCsvResult<PromocaoProduto>(
                this.PromocaoProdutoCsvQuery(VW_PROMOCAO_PRODUTO_PDV)
                );
        }

        public CsvResultDTO PromocoesPlanosCsv()
        {
            return GetCsvResult<PromocaoPlano>(
                this.PromocaoPlanoCsvQuery(VW_PROMOCAO_PLANO_PDV)
                );
        }

        public CsvResultDTO PromocoesScanntechCsv()
        {
            return GetCsvResult<PromocaoScanntech>(
                this.PromocaoScanntechCsvQueryTuple(VW_PROMOCAO_SCANNTECH_PDV)
                );
        }

        public CsvResultDTO PromocoesScanntechItensCsv()
        {
            return GetCsvResult<PromocaoScanntechItem>(
                this.PromocaoScanntechItemCsvQuery(VW_PROMOCAO_SCANNTECH_ITEM_PDV)
                );
        }

        public CsvResultDTO PromocoesScanntechProdutosCsv()
        {
            return GetCsvResult<PromocaoScanntechProduto>(
                this.PromocaoScanntechProdutoCsvQuery(VW_PROMOCAO_SCANNTECH_PRODUTO_PDV)
                );
        }

    }
}
