/*
 * Exports promotion data for the Safe backend as CSV: promotions, their products and plans, and
 * three Scanntech sets (promotions, items and products). Each method passes one Safe view name to
 * its query builder from the extensions namespace and gives the query to GetCsvResult, typed with
 * the matching model. The methods share no state and can be called in any order.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Promocao;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class PromocaoSafeRepository : SafeRepository, IPromocaoRepository
    {
        public Model.Results.CsvResult PromocoesCsv()
        {
            return GetCsvResult<Promocao>(this.PromocaoCsvQuery(VW_PROMOCAO_PDV));
        }

        public Model.Results.CsvResult PromocoesProdutosCsv()
        {
            return GetCsvResult<PromocaoProduto>(this.PromocaoProdutoCsvQuery(VW_PROMOCAO_PRODUTO_PDV));
        }

        public Model.Results.CsvResult PromocoesPlanosCsv()
        {
            return GetCsvResult<PromocaoPlano>(this.PromocaoPlanoCsvQuery(VW_PROMOCAO_PLANO_PDV));
        }

        public Model.Results.CsvResult PromocoesScanntechCsv()
        {
            return GetCsvResult<PromocaoScanntech>(this.PromocaoScanntechCsvQueryTuple(VW_PROMOCAO_SCANNTECH_PDV));
        }

        public Model.Results.CsvResult PromocoesScanntechItensCsv()
        {
            return GetCsvResult<PromocaoScanntechItem>(this.PromocaoScanntechItemCsvQuery(VW_PROMOCAO_SCANNTECH_ITEM_PDV));
        }

        public Model.Results.CsvResult PromocoesScanntechProdutosCsv()
        {
            return GetCsvResult<PromocaoScanntechProduto>(this.PromocaoScanntechProdutoCsvQuery(VW_PROMOCAO_SCANNTECH_PRODUTO_PDV));
        }
    }
}
