/*
 * Checks the stock adjustment page for packaging 90, which holds 10 in stock. A corrected stock
 * above the current one is recorded as an entry for the difference and the stock is recalculated,
 * while a value equal to the current stock is refused and nothing is recorded. The constructor
 * reseeds the product and resets its stock before every test. Abrir logs in and opens the page
 * with the packaging's encrypted key, and the tests post the corrected value through
 * OperacoesPaginasTests.Clicar.
 */
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Veltatec.Base.Utils;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The stock adjustment page as the site serves it: the list page's "Ajustar Estoque" opens it
    /// with the packaging's key; the correct stock typed is confirmed and the difference is recorded
    /// as a stock entry, the stock recalculated.
    /// </summary>
    [Collection("Operacoes")]
    public class EstoquePaginasTests
    {
        /// <summary>
        /// The page as the list page's menu opens it for the packaging 90.
        /// </summary>
        private static readonly string PAGINA = "/Operacoes/Estoque/FrmAjustarEstoqueOperacao.aspx?TabId=tabPanelPrincipal&PrimaryKey=" + WebUtility.UrlEncode(EncryptUtils.Encrypt("90"));

        private readonly SiteFixture site;

        public EstoquePaginasTests(SiteFixture site)
        {
            this.site = site;
            // Clears packaging 90's entries and resets its stock row to 10, so every difference is
            // measured from 10 and the entry counts start at zero.
            OperacoesPaginasTests.Executar(
                "SET FOREIGN_KEY_CHECKS = 0",
                "INSERT IGNORE INTO TbCad_ProdutoUnidade (cProdutoUnidade, Descricao, Sigla) VALUES (90, 'UNIDADE', 'UN')",
                "INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao, DescricaoVenda, cNCM, Ativo, cProdutoEmbalagemTributavel) VALUES (90, 'ARROZ TIPO 1', 'ARROZ TIPO 1', '10063021', 1, 90)",
                "INSERT IGNORE INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, Ean, cProdutoUnidade, QtdeEmbalagem, Fator, IsEstoqueFracionado) VALUES (90, 90, '7891234567895', 90, 1, 100, 0)",
                "DELETE FROM TbOpr_EntradaEstoque WHERE cProdutoEmbalagem = 90",
                "DELETE FROM TbCad_ProdutoEstoque WHERE cProdutoEmbalagem = 90",
                "INSERT INTO TbCad_ProdutoEstoque (cProdutoEmbalagem, cEmpresa, EstoqueInicial, EstoqueAtual) VALUES (90, 1, 10, 10)",
                "SET FOREIGN_KEY_CHECKS = 1");
        }

        /// <summary>
        /// Checks only that the page answers 200 OK; each test then inspects the page's content
        /// itself.
        /// </summary>
        private Navegador Abrir()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            navegador.Abrir(PAGINA);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            return navegador;
        }

        [Fact]
        public void EstoqueCorretoAcimaDoAtualEntraADiferenca()
        {
            var navegador = Abrir();
            // The page shows the packaging's product by code and description, which confirms that
            // the key was decoded to 90.
            Assert.Contains("90 - ARROZ TIPO 1", navegador.Html);

            // 14 is posted against the current 10.
            OperacoesPaginasTests.Clicar(navegador, PAGINA, "btnConfirmar", new Dictionary<string, string> { ["txtEstoqueCorreto"] = "14" });

            Assert.Contains("Estoque ajustado com sucesso.", Regex.Unescape(navegador.Html));
            var entrada = OperacoesPaginasTests.Consultar("SELECT Quantidade, Observacao FROM TbOpr_EntradaEstoque WHERE cProdutoEmbalagem = 90");
            Assert.Single(entrada);
            // A single entry of 14 − 10 = 4 is recorded.
            Assert.Equal(4m, (decimal)entrada[0][0]);
            // The recalculated stock equals the corrected value typed, 14.
            Assert.Equal(14m, (decimal)OperacoesPaginasTests.Consultar("SELECT EstoqueAtual FROM TbCad_ProdutoEstoque WHERE cProdutoEmbalagem = 90 AND cEmpresa = 1")[0][0]);
        }

        [Fact]
        public void EstoqueIgualAoAtualERecusado()
        {
            var navegador = Abrir();

            // The same value as the current stock leaves no difference to record.
            OperacoesPaginasTests.Clicar(navegador, PAGINA, "btnConfirmar", new Dictionary<string, string> { ["txtEstoqueCorreto"] = "10" });

            Assert.Contains("O estoque deste produto já se encontra neste mesmo valor.", Regex.Unescape(navegador.Html));
            // The refusal records no entry.
            Assert.Empty(OperacoesPaginasTests.Consultar("SELECT cEntradaEstoque FROM TbOpr_EntradaEstoque WHERE cProdutoEmbalagem = 90"));
        }
    }
}
