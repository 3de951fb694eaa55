using System;
using System.Linq;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The stock pages' reads: the stock row of the packaging in the logged company
    /// (FrmAjustarEstoqueOperacao; the adjustment itself through the page: EstoquePaginasTests) and
    /// the stock count on a date (FrmEstoqueBalancoItem).
    /// </summary>
    [Collection("NotaFiscal")]
    public class EstoqueTests
    {
        private readonly NotaFiscalFixture fixture;

        public EstoqueTests(NotaFiscalFixture fixture)
        {
            this.fixture = fixture;
            CompraEstoqueFaturamento.Semear(fixture);
            fixture.Executar(
                "DELETE FROM TbOpr_EntradaEstoque WHERE cProdutoEmbalagem = 90", "DELETE FROM TbOpr_SaidaEstoque WHERE cProdutoEmbalagem = 90",
                "DELETE FROM TbCad_ProdutoEstoque WHERE cProdutoEmbalagem = 90", "DELETE FROM TbCad_ProdutoEstoqueInicial WHERE cProdutoEmbalagem = 90",
                // 10 units of the packaging as the initial stock of company 1
                "INSERT INTO TbCad_ProdutoEstoque (cProdutoEmbalagem, cEmpresa, EstoqueInicial, EstoqueAtual) VALUES (90, 1, 10, 10)");
        }

        /// <summary>
        /// As the page's GetProdutoEstoque: the stock view row of the packaging in the company.
        /// </summary>
        private static ProdutoEstoqueVW GetProdutoEstoque(double embalagem, double empresa)
        {
            var produtoEstoque = new ProdutoEstoqueVW();
            return EntityUtils.GetEntityByCriteria<ProdutoEstoqueVW>(produtoEstoque, ExpressionList.New(() => produtoEstoque.ProdutoEmbalagem.Id,
                    () => produtoEstoque.ProdutoEmbalagem.Produto.Id, () => produtoEstoque.ProdutoEmbalagem.Produto.Descricao,
                    () => produtoEstoque.ProdutoEmbalagem.ProdutoUnidade.Sigla, () => produtoEstoque.EstoqueAtual,
                    () => produtoEstoque.ProdutoEmbalagem.IsEstoqueFracionado),
                DetachedCriteria.New(() => produtoEstoque.ProdutoEmbalagem.Id == embalagem, () => produtoEstoque.Empresa.Id == empresa));
        }

        [Fact]
        public void StockCountTakesEachProductsStockOnTheCountDate()
        {
            fixture.Executar(
                "INSERT INTO TbCad_ProdutoEstoqueInicial (cProdutoEmbalagem, cEmpresa, EstoqueInicial) VALUES (90, 1, 7)",
                "INSERT INTO TbOpr_EntradaEstoque (cEntradaEstoque, cEmpresa, cOperacao, cProdutoEmbalagem, DataHora, Quantidade) VALUES " +
                "(900, 1, 1, 90, '2026-11-01 10:00:00', 5), (901, 1, 1, 90, '2026-12-20 10:00:00', 100)");

            // As FrmEstoqueBalancoItem: the count of 2026-12-01 for the product, in company 1
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                var linha = em.GetDataTable(string.Format(EstoqueBusiness.QueryEstoque, new DateTime(2026, 12, 1).ToString("yyyy.MM.dd"), " AND P.cProduto = 90") +
                    string.Format(" AND QF.cEmpresa = {0:0}", 1)).Rows.Cast<System.Data.DataRow>().Single();

                // The entry after the date is left out; the fiscal stock is the initial stock alone
                Assert.Equal(90d, Convert.ToDouble(linha["cProdutoEmbalagem"]));
                Assert.Equal(12m, Convert.ToDecimal(linha["EstoqueAtual"]));
                Assert.Equal(7m, Convert.ToDecimal(linha["EstoqueFiscalAtual"]));
            }
        }

        [Fact]
        public void PackagingWithoutStockInTheLoggedCompanyIsNotFound()
        {
            // The page refuses the adjustment when the packaging has no stock row in the company
            Assert.NotNull(GetProdutoEstoque(90, 1));
            Assert.Null(GetProdutoEstoque(90, 2));
        }
    }
}
