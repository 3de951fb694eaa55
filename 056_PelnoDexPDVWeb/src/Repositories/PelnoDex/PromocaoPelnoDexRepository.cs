/*
 * Exports promotion data for the point of sale as CSV. Each of the six methods pairs an extension
 * query over a promotion view with GetCsvResult and passes the current EmpresaId. The first three
 * cover promotions, their products and their payment plans. The last three export a separate
 * header, item and product set of promotion data from their own views.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Promocao;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Repositories.Extensions;
using System.Web;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    public class PromocaoPelnoDexRepository : PelnoDexRepository, Contracts.IPromocaoRepository
    {

        public CsvResult PromocoesCsv()
        {
            return GetCsvResult<Promocao>(this.PromocaoCsvQuery<PromocaoPelnoDexRepository>(VW_CAD_PROMOCAO_PDV, EmpresaId));
        }

        public CsvResult PromocoesProdutosCsv()
        {
            return GetCsvResult<PromocaoProduto>(this.PromocaoProdutoCsvQuery<PromocaoPelnoDexRepository>(VW_CAD_PROMOCAO_PRODUTO_PDV, EmpresaId));
        }

        public CsvResult PromocoesPlanosCsv()
        {
            return GetCsvResult<PromocaoPlano>(this.PromocaoPlanoCsvQuery<PromocaoPelnoDexRepository>(VW_CAD_PROMOCAO_PLANO_PDV, EmpresaId));
        }

        /// <summary>
        /// This method and the next two read their own trio of views, separate from the promotion,
        /// product and plan views above.
        /// </summary>
        public CsvResult PromocoesScanntechCsv()
        {
            return GetCsvResult<PromocaoScanntech>(this.PromocaoScanntechCsvQueryTuple<PromocaoPelnoDexRepository>(VW_CAD_PROMOCAO_SCANNTECH_PDV, EmpresaId));
        }

        public CsvResult PromocoesScanntechItensCsv()
        {
            return GetCsvResult<PromocaoScanntechItem>(this.PromocaoScanntechItemCsvQuery<PromocaoPelnoDexRepository>(VW_CAD_PROMOCAO_SCANNTECH_ITEM_PDV, EmpresaId));
        }

        public CsvResult PromocoesScanntechProdutosCsv()
        {
            return GetCsvResult<PromocaoScanntechProduto>(this.PromocaoScanntechProdutoCsvQuery<PromocaoPelnoDexRepository>(VW_CAD_PROMOCAO_SCANNTECH_PRODUTO_PDV, EmpresaId));
        }
    }
}
