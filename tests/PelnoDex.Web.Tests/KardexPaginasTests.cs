/*
 * Seeds one packaging with an initial stock of 10, an adjusting entry of 5 and an exit of 2, then
 * drives the stock card page through a logged-in Navegador. Abrir opens the page at the address
 * built from its TbSys_Page row, Produto fills the form with product and packaging 86, and Painel
 * reads a panel's text back from the returned HTML. One test posts the search, reads the four
 * panels, then raises the panel click for the exit kind and refreshes the grid's store to list
 * that kind; the other searches with no product.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The stock card (FrmKardex) as its menu entry opens it: its search sums a product's movements
    /// by kind and the stock they leave; a kind clicked lists its movements.
    /// </summary>
    [Collection("Operacoes")]
    public class KardexPaginasTests
    {
        /// <summary>
        /// Looked up verbatim in TbSys_Page.Url, so it must match the stored value, leading '~'
        /// included.
        /// </summary>
        private const string URL = "~/Operacoes/Estoque/FrmKardex.aspx";

        private readonly SiteFixture site;

        public KardexPaginasTests(SiteFixture site)
        {
            // xUnit builds a new instance for every test, so this seeding runs before each one:
            // the three DELETEs drop movements left by earlier runs so the card sums only the rows
            // inserted here, while INSERT IGNORE leaves existing product rows as they are.
            this.site = site;
            // packaging 86: 10 at the start, 5 adjusted in and 2 out
            OperacoesPaginasTests.Executar(
                "SET FOREIGN_KEY_CHECKS = 0",
                "INSERT IGNORE INTO TbCad_ProdutoUnidade (cProdutoUnidade, Descricao, Sigla) VALUES (86, 'UNIDADE', 'UN')",
                "INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao, DescricaoVenda, cNCM, Ativo, cProdutoEmbalagemTributavel) VALUES (86, 'LEITE INTEGRAL', 'LEITE INTEGRAL', '04012010', 1, 86)",
                "INSERT IGNORE INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, Descricao, Ean, cProdutoUnidade, QtdeEmbalagem, Fator, IsEstoqueFracionado) VALUES (86, 86, 'LEITE INTEGRAL', '7890000000864', 86, 1, 100, 0)",
                "DELETE FROM TbCad_ProdutoEstoqueInicial WHERE cProdutoEmbalagem = 86",
                "DELETE FROM TbOpr_EntradaEstoque WHERE cProdutoEmbalagem = 86",
                "DELETE FROM TbOpr_SaidaEstoque WHERE cProdutoEmbalagem = 86",
                "INSERT INTO TbCad_ProdutoEstoqueInicial (cProdutoEmbalagem, cEmpresa, DataHora, EstoqueInicial) VALUES (86, 1, NOW(), 10)",
                "INSERT INTO TbOpr_EntradaEstoque (cEntradaEstoque, cEmpresa, cOperacao, cProdutoEmbalagem, DataHora, Quantidade) VALUES (860, 1, 1, 86, NOW(), 5)",
                "INSERT INTO TbOpr_SaidaEstoque (cSaidaEstoque, cEmpresa, cOperacao, cProdutoEmbalagem, DataHora, Quantidade) VALUES (861, 1, 1, 86, NOW(), 2)",
                "SET FOREIGN_KEY_CHECKS = 1");
        }

        private string Abrir(out Navegador navegador)
        {
            navegador = OperacoesPaginasTests.Entrar(site);
            // The page's cPage, the first column of the first row found for URL, goes with URL
            // into Endereco to form the address that is opened and later posted to.
            string pagina = OperacoesPaginasTests.Endereco(URL, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + URL + "'")[0][0]);
            navegador.Abrir(pagina);
            Assert.Null(PaginaCadastro.Falha(navegador));
            return pagina;
        }

        /// <summary>The page's fields with the product and its packaging chosen.</summary>
        private static Dictionary<string, string> Produto(Navegador navegador)
        {
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtProduto")] = "86";
            campos[PaginaCadastro.Controle(navegador, "cmbEmbalagens")] = "86";
            return campos;
        }

        /// <summary>The text a kind's panel shows.</summary>
        private static string Painel(Navegador navegador, string painel)
        {
            // Finds the element whose id ends with the panel's name, skips one optional inner div
            // and captures the first text up to the next tag, trimmed; for
            // id="…pnlEstoqueTotal"><div>13,00 < it yields "13,00", and with no match
            // Groups[1].Value is an empty string.
            return Regex.Match(navegador.Html, "id=\"[^\"]*" + painel + "\"[^>]*>\\s*(?:<div[^>]*>)?\\s*([^<\\s][^<]*?)\\s*<").Groups[1].Value;
        }

        [Fact]
        public void CartaoSomaAsMovimentacoesDoProdutoEListaAsDeUmTipo()
        {
            string pagina = Abrir(out var navegador);
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "btnPesquisar"), Produto(navegador));
            Assert.Null(PaginaCadastro.Falha(navegador));

            // 10 at the start + 5 in - 2 out
            Assert.Equal("10,00|5,00|2,00|13,00", string.Join("|", new[] { "pnlEstoqueInicial", "pnlAjusteEntradaEstoque", "pnlAjusteSaidaEstoque", "pnlEstoqueTotal" }.Select(x => Painel(navegador, x))));

            // the exits' panel clicked keeps its kind in the page; the grid's refresh lists its movements
            var campos = Produto(navegador);
            campos["codigoTipo"] = "pnlAjusteSaidaEstoque";
            // The resource manager's client name is the ctl00…$contentResourceManager$ prefix read
            // from the HTML plus resourceManagerGenericoBase; PanelClick is called on it with
            // codigoTipo naming the panel.
            navegador.Chamar(pagina, Regex.Match(navegador.Html, @"ctl00[\w$]*\$contentResourceManager\$").Value + "resourceManagerGenericoBase", "PanelClick", campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            // The grid's store name is derived from its row selection model's name, so
            // …$rowSelectionModelGridPanel_gridInfo becomes …$storeGridPanel_gridInfo.
            string store = PaginaCadastro.Controle(navegador, "rowSelectionModelGridPanel_gridInfo").Replace("rowSelectionModelGridPanel", "storeGridPanel");
            navegador.Postar(pagina, store, "Refresh:0:100", Produto(navegador));
            Assert.Null(PaginaCadastro.Falha(navegador));
            // The first table of the answer, matched across lines, holds the listed rows: exit 861
            // must be there and the entry kind absent, so the list is limited to the clicked kind.
            string linhas = Regex.Match(navegador.Html, @"<table>.*?</table>", RegexOptions.Singleline).Value;
            Assert.Contains("Ajuste Saida Estoque", linhas);
            Assert.Contains("861", linhas);
            Assert.DoesNotContain("Ajuste Entrada Estoque", linhas);
        }

        [Fact]
        public void PesquisaSemProdutoERecusada()
        {
            string pagina = Abrir(out var navegador);

            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "btnPesquisar"), PaginaCadastro.Campos(navegador));

            // Regex.Unescape turns escape sequences in the answer's script text back into
            // characters before the message is searched.
            Assert.Contains("Selecione um Produto.", Regex.Unescape(navegador.Html));
        }
    }
}
