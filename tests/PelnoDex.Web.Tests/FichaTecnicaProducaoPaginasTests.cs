/*
 * Launches a production lot of packaging 81 through the web pages and then checks the database.
 * The constructor runs before each test and puts the rows back in place: it deletes earlier
 * production operations of packaging 81 with their out and in items, and it resets the stock to 0
 * cakes, 10 flour packs and 30 eggs. Lancar logs in, opens the list page and follows the tab it
 * opens. It then fills the packaging and quantity and calls btnLancar_Click with the confirmation
 * answered. The tests read the results back with Estoques and with queries on the production
 * tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The production by technical sheet as its menu entry opens it: the list page's "Incluir"
    /// opens the operation page in a tab, where a lot of a packaging is launched (confirmed in its
    /// message box): the sheet's components go out of the stock and the product comes in.
    /// </summary>
    [Collection("Operacoes")]
    public class FichaTecnicaProducaoPaginasTests
    {
        /// <summary>
        /// The "~" address is also the key looked up in TbSys_Page to get the list's page id.
        /// </summary>
        private const string LISTA = "~/Operacoes/Estoque/FrmFichaTecnicaProducaoOperacao.aspx";

        private readonly SiteFixture site;

        /// <summary>
        /// Foreign key checks are off while the inserts and deletes run, so their order does not
        /// matter. The checks are switched back on at the end.
        /// </summary>
        public FichaTecnicaProducaoPaginasTests(SiteFixture site)
        {
            this.site = site;
            // The cake (packaging 81) is made by lot from its sheet: half a flour pack (82) and 3 eggs (83) a unit;
            // 10 flour packs and 30 eggs in stock, no cake.
            OperacoesPaginasTests.Executar(
                "SET FOREIGN_KEY_CHECKS = 0",
                "INSERT IGNORE INTO TbCad_ProdutoUnidade (cProdutoUnidade, Descricao, Sigla) VALUES (81, 'UNIDADE', 'UN')",
                "INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao, DescricaoVenda, cNCM, Ativo, cProdutoEmbalagemTributavel, cFichaTecnicaProducao) VALUES " +
                "(81, 'BOLO DE FUBA', 'BOLO DE FUBA', '19059090', 1, 81, 81), (82, 'FUBA', 'FUBA', '11022000', 1, 82, NULL), (83, 'OVO', 'OVO', '04072100', 1, 83, NULL)",
                "INSERT IGNORE INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, Descricao, Ean, cProdutoUnidade, QtdeEmbalagem, Fator, IsEstoqueFracionado) VALUES " +
                "(81, 81, 'BOLO DE FUBA', '7890000000819', 81, 1, 100, 0), (82, 82, 'FUBA', '7890000000826', 81, 1, 100, 1), (83, 83, 'OVO', '7890000000833', 81, 1, 100, 0)",
                "INSERT IGNORE INTO TbCad_FichaTecnicaProducao (cFichaTecnicaProducao, cProduto, IsProducaoLote) VALUES (81, 81, 1)",
                "INSERT IGNORE INTO TbCad_FichaTecnicaProducaoEmbalagem (cFichaTecnicaProducaoEmbalagem, cFichaTecnicaProducao, cProdutoEmbalagem, Quantidade) VALUES (81, 81, 82, 0.5), (82, 81, 83, 3)",
                "DELETE I FROM TbOpr_FichaTecnicaProducaoOperacaoSaidaItem I INNER JOIN TbOpr_FichaTecnicaProducaoOperacao O ON O.cFichaTecnicaProducaoOperacao = I.cFichaTecnicaProducaoOperacao AND O.cEmpresa = I.cEmpresa WHERE O.cProdutoEmbalagem = 81",
                "DELETE I FROM TbOpr_FichaTecnicaProducaoOperacaoEntradaItem I INNER JOIN TbOpr_FichaTecnicaProducaoOperacao O ON O.cFichaTecnicaProducaoOperacao = I.cFichaTecnicaProducaoOperacao AND O.cEmpresa = I.cEmpresa WHERE O.cProdutoEmbalagem = 81",
                "DELETE FROM TbOpr_FichaTecnicaProducaoOperacao WHERE cProdutoEmbalagem = 81",
                "DELETE FROM TbCad_ProdutoEstoque WHERE cProdutoEmbalagem IN (81, 82, 83)",
                "INSERT INTO TbCad_ProdutoEstoque (cProdutoEmbalagem, cEmpresa, EstoqueInicial, EstoqueAtual) VALUES (81, 1, 0, 0), (82, 1, 10, 10), (83, 1, 30, 30)",
                "SET FOREIGN_KEY_CHECKS = 1");
        }

        /// <summary>
        /// The list page opened from its menu entry, its "Incluir" clicked and the operation page it
        /// opens in a tab; the packaging and the quantity typed there and the launch confirmed.
        /// </summary>
        private Navegador Lancar(string quantidade)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            // Endereco joins the list's cPage into its address. The [0][0] index needs the page
            // row to exist.
            string lista = OperacoesPaginasTests.Endereco(LISTA, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + LISTA + "'")[0][0]);
            navegador.Abrir(lista);
            SemFalha(navegador);
            // The list's menuRetirar control is clicked with no extra fields; its answer holds the
            // addTab script that names the operation page.
            OperacoesPaginasTests.Clicar(navegador, lista, "menuRetirar", new Dictionary<string, string>());
            // The capture is the path after the host in addTab's fourth argument. It is
            // HTML-decoded because the script sits inside the page's markup.
            var aba = Regex.Match(navegador.Html, @"addTab\([^,]*, '[^']*', '[^']*', 'https?://[^/]*([^']*)'");
            Assert.True(aba.Success, "the list page opens the operation page");
            string pagina = WebUtility.HtmlDecode(aba.Groups[1].Value);
            navegador.Abrir(pagina);
            SemFalha(navegador);

            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtProdutoEmbalagem")] = "81";
            campos[PaginaCadastro.Controle(navegador, "txtQuantidade")] = quantidade;
            // "result" set to "true" is the answer to the launch's confirmation message box.
            campos["result"] = "true";
            // The resource manager's control name is its prefix as found in the HTML plus
            // "resourceManagerGenericoBase". btnLancar_Click is called through that manager rather
            // than by a postback of the button.
            string gerenciador = Regex.Match(navegador.Html, @"ctl00[\w$]*\$contentResourceManager\$").Value + "resourceManagerGenericoBase";
            navegador.Chamar(pagina, gerenciador, "btnLancar_Click", campos);
            return navegador;
        }

        private static void SemFalha(Navegador navegador)
        {
            // Falha is null when the page shows no failure. Passing it as the assertion's message
            // shows the page's error when the test fails.
            string falha = PaginaCadastro.Falha(navegador);
            Assert.True(falha == null, falha);
        }

        private static string Estoques()
        {
            // Ordering by packaging gives cake|flour|eggs. The "0.##" format drops trailing zeros,
            // so a stock of 9.000 reads "9".
            return string.Join("|", OperacoesPaginasTests.Consultar("SELECT EstoqueAtual FROM TbCad_ProdutoEstoque WHERE cEmpresa = 1 AND cProdutoEmbalagem IN (81, 82, 83) ORDER BY cProdutoEmbalagem")
                .Select(x => Convert.ToDecimal(x[0]).ToString("0.##")));
        }

        [Fact]
        public void LoteProduzidoBaixaOsComponentesEEntraOProduto()
        {
            var navegador = Lancar("2");

            Assert.Contains("PCP Lançado com sucesso.", Regex.Unescape(navegador.Html));
            // Single needs exactly one operation of packaging 81, which the constructor's deletes
            // make possible.
            var producao = OperacoesPaginasTests.Consultar("SELECT cFichaTecnicaProducaoOperacao, QuantidadeSolicitada, Estado FROM TbOpr_FichaTecnicaProducaoOperacao WHERE cProdutoEmbalagem = 81").Single();
            Assert.Equal(2m, (decimal)producao[1]);
            // processed by the stock's calculation: valid
            Assert.Equal(1, Convert.ToInt32(producao[2]));
            // Each cake takes 0.5 flour packs and 3 eggs, so 2 cakes give flour 2 × 0.5 = 1 and
            // eggs 2 × 3 = 6.
            Assert.Equal("82:1|83:6", string.Join("|", OperacoesPaginasTests.Consultar("SELECT cProdutoEmbalagem, QuantidadeTotal FROM TbOpr_FichaTecnicaProducaoOperacaoSaidaItem WHERE cFichaTecnicaProducaoOperacao = " + producao[0] + " ORDER BY cProdutoEmbalagem")
                .Select(x => Convert.ToDecimal(x[0]) + ":" + Convert.ToDecimal(x[1]).ToString("0.##"))));
            // 2 cakes in, 1 flour pack and 6 eggs out
            Assert.Equal("2|9|24", Estoques());
        }

        [Fact]
        public void QuantidadeFracionadaDeEmbalagemInteiraERecusada()
        {
            // The comma is the decimal separator the page reads. Packaging 81 has
            // IsEstoqueFracionado 0, so 1,5 is refused, no operation is written and the stock
            // stays 0|10|30.
            var navegador = Lancar("1,5");

            Assert.Contains("Embalagem não permite quantidade fracionada.", Regex.Unescape(navegador.Html));
            Assert.Empty(OperacoesPaginasTests.Consultar("SELECT cFichaTecnicaProducaoOperacao FROM TbOpr_FichaTecnicaProducaoOperacao WHERE cProdutoEmbalagem = 81"));
            Assert.Equal("0|10|30", Estoques());
        }
    }
}
