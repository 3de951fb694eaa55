/*
 * Drives the purchase order page over HTTP against the running site and checks the outcome
 * directly in the order tables. The constructor seeds supplier 90, a product, its packaging and
 * its stock. Each test opens the page through Abrir and posts the page's buttons with the form
 * fields. It then compares the rows of supplier 90 that Pedidos reads before and after the posts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The purchase order page (Operacoes/Compra/FrmPedidoCompraOperacao) as the site serves it:
    /// the order started for the supplier, an item confirmed in its item window and the order
    /// concluded to wait for the goods, through the page's own buttons.
    /// </summary>
    [Collection("Operacoes")]
    public class CompraPaginasTests
    {
        /// <summary>
        /// Application-relative path that Abrir looks up verbatim in TbSys_Page to get the page id
        /// for the address, so it must match the stored Url exactly.
        /// </summary>
        private const string URL = "~/Operacoes/Compra/FrmPedidoCompraOperacao.aspx";

        private readonly SiteFixture site;

        public CompraPaginasTests(SiteFixture site)
        {
            this.site = site;
            // Runs for every test because xUnit builds a new instance per test, and INSERT IGNORE
            // leaves rows from earlier runs untouched. Foreign key checks are off around the
            // product rows because the product's cProdutoEmbalagemTributavel points at packaging
            // 90, which is inserted after it. The checks must be switched back on at the end.
            OperacoesPaginasTests.Executar(
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, RgIe, TipoPessoa) VALUES (90, 'ATACADO NORTE LTDA', '33444555000172', '', 'J')",
                "INSERT IGNORE INTO TbCad_PessoaJuridica (cPessoa) VALUES (90)",
                "INSERT IGNORE INTO TbCad_Fornecedor (cFornecedor, cPessoa) VALUES (90, 90)",
                "SET FOREIGN_KEY_CHECKS = 0",
                "INSERT IGNORE INTO TbCad_ProdutoUnidade (cProdutoUnidade, Descricao, Sigla) VALUES (90, 'UNIDADE', 'UN')",
                "INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao, DescricaoVenda, cNCM, Ativo, cProdutoEmbalagemTributavel) VALUES (90, 'ARROZ TIPO 1', 'ARROZ TIPO 1', '10063021', 1, 90)",
                "INSERT IGNORE INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, Ean, cProdutoUnidade, QtdeEmbalagem, Fator, IsEstoqueFracionado) VALUES (90, 90, '7891234567895', 90, 1, 100, 0)",
                "INSERT IGNORE INTO TbCad_ProdutoEstoque (cProdutoEmbalagem, cEmpresa, EstoqueInicial, EstoqueAtual) VALUES (90, 1, 10, 10)",
                "SET FOREIGN_KEY_CHECKS = 1");
        }

        /// <summary>The page as the menu's tab opens it, for a new order.</summary>
        private Navegador Abrir(out string pagina)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            // The first column of the first row is the page id; if the page isn't registered,
            // indexing the empty list throws before anything is opened.
            pagina = OperacoesPaginasTests.Endereco(URL, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + URL + "'")[0][0]);
            navegador.Abrir(pagina);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            return navegador;
        }

        /// <summary>
        /// Orders of supplier 90 in id order, so Last() is the newest; the columns are id, state,
        /// gross total and net total.
        /// </summary>
        private static List<object[]> Pedidos() =>
            OperacoesPaginasTests.Consultar("SELECT cPedidoCompra, Estado, ValorTotalBruto, ValorTotalLiquido FROM TbOpr_PedidoCompra WHERE cFornecedor = 90 ORDER BY cPedidoCompra");

        [Fact]
        public void PedidoDeCompraIniciadoComItemEConcluido()
        {
            var navegador = Abrir(out string pagina);
            // Counted before starting, so the check is relative and holds however many orders of
            // supplier 90 earlier runs left behind.
            int antes = Pedidos().Count;
            var cabecalho = new Dictionary<string, string> { ["txtFornecedor"] = "90", ["txtDataEmissao"] = "2026-12-01", ["txtDataPrevisao"] = "2026-12-15" };
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnIniciarPedidoCompra", cabecalho);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            Assert.Equal(antes + 1, Pedidos().Count);

            // 10 units at 25,90 confirmed in the item window
            var item = new Dictionary<string, string>(cabecalho)
            {
                ["txtProdutoEstoque"] = "90", ["txtProdutoUnidade"] = "90", ["txtProdutoQuantidade"] = "10", ["txtProdutoPreco"] = "25,90", ["txtProdutoPrecoLiquido"] = "259,00"
            };
            // The item fields are posted together with a copy of the header fields so the page
            // still gets supplier and dates; 10 × 25,90 = 259,00, written with a comma decimal as
            // the fields take it.
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmarProduto", item);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);

            // Concluding posts only the header fields again.
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmar", cabecalho);
            // Unescape turns escape sequences in the answer's script back into characters so the
            // accented message can be matched.
            Assert.Contains("Pedido de compra concluído com sucesso.", Regex.Unescape(navegador.Html));
            var pedido = Pedidos().Last();
            // State is converted to int so the comparison doesn't depend on the column's integer
            // type; with one undiscounted item, gross and net are both 259,00, and state 1 is what
            // concluding leaves.
            Assert.Equal(new object[] { 1, 259.00m, 259.00m }, new[] { (object)System.Convert.ToInt32(pedido[1]), pedido[2], pedido[3] });
            // Single fails unless the order has exactly one item: packaging 90, quantity 10, net
            // 259,00; only the first column is converted.
            Assert.Equal(new object[] { 90, 10m, 259.00m }, OperacoesPaginasTests.Consultar("SELECT cProdutoEmbalagem, Quantidade, ValorTotalLiquido FROM TbOpr_PedidoCompraItem WHERE cPedidoCompra = " + pedido[0])
                .Single().Select((x, i) => i == 0 ? System.Convert.ToInt32(x) : x));
        }

        [Fact]
        public void PedidoDeCompraSemFornecedorNaoEIniciado()
        {
            var navegador = Abrir(out string pagina);
            int antes = Pedidos().Count;

            // The same dates, but no txtFornecedor.
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnIniciarPedidoCompra", new Dictionary<string, string> { ["txtDataEmissao"] = "2026-12-01", ["txtDataPrevisao"] = "2026-12-15" });

            Assert.Contains("Selecione uma fornecedor para o pedido de compra.", Regex.Unescape(navegador.Html));
            // A refused start must write no order row.
            Assert.Equal(antes, Pedidos().Count);
        }
    }
}
