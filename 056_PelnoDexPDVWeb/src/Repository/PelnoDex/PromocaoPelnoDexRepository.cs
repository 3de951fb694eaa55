/*
 * Exports promotion data for the point-of-sale as CSV results, one method per view: promotions
 * with their products and plans, and a second promotion family with its own headers, items and
 * products. Every method passes the repository's EmpresaId to its query builder, and the model
 * types are qualified by namespace to select the promotion classes.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Web.Repository.Extensions;
using System.Data.Common;

namespace PelnoDex.PDV.Web.Repository.PelnoDex
{
    public class PromocaoPelnoDexRepository : PelnoDexRepository, IPromocaoRepository
    {
        #region Construtores

        /// <summary>
        /// The base class keeps the connection and company id, and every export below reads them.
        /// </summary>
        public PromocaoPelnoDexRepository(DbConnection connection, int empresaId)
                : base(connection, empresaId)
        {
        }

        #endregion Construtores

        #region IPromocaoRepository Membros

        #region Métodos Públicos

        public CsvResultDTO PromocoesCsv()
        {
            return GetCsvResult<Model.Models.Cadastros.Promocao.Promocao>(this.PromocaoCsvQuery(VW_CAD_PROMOCAO_PDV, EmpresaId));
        }

        public CsvResultDTO PromocoesProdutosCsv()
        {
            return GetCsvResult<Model.Models.Cadastros.Promocao.PromocaoProduto>(this.PromocaoProdutoCsvQuery(VW_CAD_PROMOCAO_PRODUTO_PDV, EmpresaId));
        }

        public CsvResultDTO PromocoesPlanosCsv()
        {
            return GetCsvResult<Model.Models.Cadastros.Promocao.PromocaoPlano>(this.PromocaoPlanoCsvQuery(VW_CAD_PROMOCAO_PLANO_PDV, EmpresaId));
        }

        /// <summary>
        /// This family uses three views split into header, item and product, and each is exported
        /// separately.
        /// </summary>
        public CsvResultDTO PromocoesScanntechCsv()
        {
            return GetCsvResult<Model.Models.Cadastros.Promocao.PromocaoScanntech>(this.PromocaoScanntechCsvQueryTuple(VW_CAD_PROMOCAO_SCANNTECH_PDV, EmpresaId));
        }

        public CsvResultDTO PromocoesScanntechItensCsv()
        {
            return GetCsvResult<Model.Models.Cadastros.Promocao.PromocaoScanntechItem>(this.PromocaoScanntechItemCsvQuery(VW_CAD_PROMOCAO_SCANNTECH_ITEM_PDV, EmpresaId));
        }

        public CsvResultDTO PromocoesScanntechProdutosCsv()
        {
            return GetCsvResult<Model.Models.Cadastros.Promocao.PromocaoScanntechProduto>(this.PromocaoScanntechProdutoCsvQuery(VW_CAD_PROMOCAO_SCANNTECH_PRODUTO_PDV, EmpresaId));
        }

        #endregion Métodos Públicos

        #endregion IPromocaoRepository Membros
    }
}
