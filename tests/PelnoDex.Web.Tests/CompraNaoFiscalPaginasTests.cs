/*
 * Drives the non-fiscal stock entry pages through a scripted browser against the site that
 * SiteFixture runs. The constructor reseeds supplier 63, its entry type, tax rule, unit, product
 * and packaging 63, and resets that packaging's stock to 5 after deleting earlier entries, so each
 * test starts from the same rows. Iniciar logs in, opens the list, follows the tab it opens and
 * starts an entry. ConfirmarItem then adds 4 units of packaging 63. Each test posts buttons or
 * direct event calls with the same header fields, then checks the messages in the returned HTML
 * and the rows the database holds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The non-fiscal purchase (stock entry) pages (Operacoes/Compra/FrmCompraNaoFiscal and its
    /// operation page) as the site serves them: the entry launched from the list for a supplier, an
    /// item confirmed and the entry concluded, then its stock confirmed from the list.
    /// </summary>
    [Collection("Operacoes")]
    public class CompraNaoFiscalPaginasTests
    {
        /// <summary>
        /// App-relative URL, matched literally against TbSys_Page.Url to find the page's cPage.
        /// </summary>
        private const string URL = "~/Operacoes/Compra/FrmCompraNaoFiscal.aspx";

        private readonly SiteFixture site;

        public CompraNaoFiscalPaginasTests(SiteFixture site)
        {
            // xUnit builds a new instance per test, so the seed runs before every test. Foreign
            // key checks are off during it so rows can be inserted and deleted in any order.
            // INSERT IGNORE keeps rows already present, while the entry, item and stock rows are
            // always replaced.
            this.site = site;
            // the supplier 63, an entry type needing no supervisor and the packaging 63 with 5 units in stock in company 1
            OperacoesPaginasTests.Executar(
                "SET FOREIGN_KEY_CHECKS = 0",
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, RgIe, TipoPessoa) VALUES (63, 'LATICINIOS SERRA LTDA', '44555666000181', '', 'J')",
                "INSERT IGNORE INTO TbCad_PessoaJuridica (cPessoa) VALUES (63)",
                "INSERT IGNORE INTO TbCad_Fornecedor (cFornecedor, cPessoa) VALUES (63, 63)",
                "INSERT IGNORE INTO TbOpr_TipoEntradaDiversaEstoque (cTipoEntradaDiversaEstoque, Descricao, IsSupervisor) VALUES (63, 'BONIFICACAO', 0)",
                "INSERT IGNORE INTO TbCad_RegraTributaria (cRegraTributaria, cEmpresa, Descricao) VALUES (63, 1, 'ISENTO')",
                "INSERT IGNORE INTO TbCad_ProdutoUnidade (cProdutoUnidade, Descricao, Sigla) VALUES (63, 'UNIDADE', 'UN')",
                "INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao, DescricaoVenda, cNCM, Ativo, cProdutoEmbalagemTributavel) VALUES (63, 'QUEIJO MINAS', 'QUEIJO MINAS', '04069090', 1, 63)",
                "INSERT IGNORE INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, Ean, cProdutoUnidade, QtdeEmbalagem, Fator, IsEstoqueFracionado, cRegraTributaria, Descricao) VALUES (63, 63, '7890000000635', 63, 1, 100, 0, 63, 'QUEIJO MINAS UN')",
                "DELETE I FROM TbOpr_CompraNaoFiscalItem I WHERE I.cProdutoEmbalagem = 63",
                "DELETE FROM TbOpr_CompraNaoFiscal WHERE cFornecedor = 63",
                "DELETE FROM TbCad_ProdutoEstoque WHERE cProdutoEmbalagem = 63",
                "INSERT INTO TbCad_ProdutoEstoque (cProdutoEmbalagem, cEmpresa, EstoqueInicial, EstoqueAtual) VALUES (63, 1, 5, 5)",
                "SET FOREIGN_KEY_CHECKS = 1");
        }

        /// <summary>
        /// The header fields are sent again with every post below, with today's date in ISO form.
        /// </summary>
        private static readonly Dictionary<string, string> Cabecalho = new Dictionary<string, string> { ["txtFornecedor"] = "63", ["txtTipoEntrada"] = "63", ["txtDataEmissao"] = System.DateTime.Today.ToString("yyyy-MM-dd") };

        /// <summary>
        /// The list page opened from its menu entry, its "Lançar Entrada de Estoque" clicked and the
        /// operation page it opens in a tab; the entry started there for the supplier 63.
        /// </summary>
        private Navegador Iniciar(out string lista, out string pagina)
        {
            // A logged-in browser from the shared helper.
            var navegador = OperacoesPaginasTests.Entrar(site);
            // The list address is built from the URL and the page's cPage read from TbSys_Page.
            lista = OperacoesPaginasTests.Endereco(URL, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + URL + "'")[0][0]);
            navegador.Abrir(lista);
            SemFalha(navegador);
            // The menu button is clicked with the page's current form fields.
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "menuLancarCompra"), PaginaCadastro.Campos(navegador));
            var aba = Regex.Match(navegador.Html, @"addTab\([^,]*, '[^']*', '[^']*', 'https?://[^/]*([^']*)'");
            Assert.True(aba.Success, "the list page opens the operation page");
            // Decoded because the URL sits inside markup, where & appears as &amp;.
            pagina = WebUtility.HtmlDecode(aba.Groups[1].Value);
            navegador.Abrir(pagina);
            SemFalha(navegador);
            // Starts the entry for supplier 63 with entry type 63, whose IsSupervisor is 0.
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnIniciarEntradaEstoque", Cabecalho);
            SemFalha(navegador);
            return navegador;
        }

        private static void SemFalha(Navegador navegador)
        {
            // Falha gives null when the page shows no failure; otherwise its text becomes the
            // assertion message.
            string falha = PaginaCadastro.Falha(navegador);
            Assert.True(falha == null, falha);
        }

        private static void ConfirmarItem(Navegador navegador, string pagina, string preco, string total)
        {
            // A copy of the header plus the item fields, leaving Cabecalho unchanged; the quantity
            // is always 4, and price and total come as comma-decimal text.
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmarProduto", new Dictionary<string, string>(Cabecalho)
            {
                ["txtProdutoEmbalagem"] = "63", ["txtProdutoQuantidade"] = "4", ["txtProdutoPreco"] = preco, ["txtProdutoPrecoLiquido"] = total
            });
            // Only the status is checked here; the tests look for the item in the database.
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
        }

        /// <summary>
        /// The row's CompraNaoFiscal and EstoqueAtual for packaging 63 in company 1, compared as
        /// decimals.
        /// </summary>
        private static object[] Estoque() =>
            OperacoesPaginasTests.Consultar("SELECT CompraNaoFiscal, EstoqueAtual FROM TbCad_ProdutoEstoque WHERE cProdutoEmbalagem = 63 AND cEmpresa = 1")[0];

        [Fact]
        public void EntradaDeEstoqueConcluidaEConfirmadaSobeOEstoque()
        {
            var navegador = Iniciar(out string lista, out string pagina);

            // 4 units at 12,50 confirmed in the item window
            ConfirmarItem(navegador, pagina, "12,50", "50,00");
            // Concludes the entry with the header fields.
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmar", Cabecalho);
            Assert.Contains("Entrada de estoque concluída com sucesso.", Regex.Unescape(navegador.Html));
            var entrada = OperacoesPaginasTests.Consultar("SELECT C.Estado, C.IsEstoqueConfirmado, C.ValorTotalLiquido, I.Quantidade FROM TbOpr_CompraNaoFiscal C " +
                "INNER JOIN TbOpr_CompraNaoFiscalItem I ON I.cCompraNaoFiscal = C.cCompraNaoFiscal AND I.cEmpresa = C.cEmpresa WHERE C.cFornecedor = 63").Single();
            // Estado 1 and stock not yet confirmed after concluding; net total 50 = 4 × 12,50;
            // quantity 4.
            Assert.Equal(new object[] { 1, false, 50m, 4m }, new[] { (object)System.Convert.ToInt32(entrada[0]), System.Convert.ToBoolean(entrada[1]), entrada[2], entrada[3] });
            // Concluding alone leaves the stock row untouched: 0 in CompraNaoFiscal and the seeded
            // 5 current.
            Assert.Equal(new object[] { 0m, 5m }, Estoque());

            // its stock confirmed from the list: the grid loaded by its store, the row selected (its
            // key as the store's records carry it: the entry's id and company) and the question answered yes
            navegador.Abrir(lista);
            var campos = PaginaCadastro.Campos(navegador);
            string selecao = PaginaCadastro.Controle(navegador, "rowSelectionModelGridPanel_gridPanelConsultaControl");
            // The grid's store id is the selection model's id with its prefix swapped; posting
            // Refresh:0:100 loads the first 100 rows, so the new entry is listed.
            navegador.Postar(lista, selecao.Replace("rowSelectionModelGridPanel", "storeGridPanel"), "Refresh:0:100", campos);
            Assert.Contains("<td>LATICINIOS SERRA LTDA</td>", navegador.Html);
            // Selection value in the form "entry id|company|", here "id|1|".
            campos[selecao] = System.Convert.ToInt32(OperacoesPaginasTests.Consultar("SELECT cCompraNaoFiscal FROM TbOpr_CompraNaoFiscal WHERE cFornecedor = 63").Single()[0]) + "|1|";
            campos["value"] = "true";
            // The resource manager's name prefix is taken from the page HTML, and the confirm
            // handler is called directly, with value "true" as the yes answer.
            navegador.Chamar(lista, Regex.Match(navegador.Html, @"ctl00[\w$]*\$contentResourceManager\$").Value + "resourceManagerGenericoBase", "menuConfirmarEstoque_Click", campos);
            Assert.Contains("Estoque confirmado com sucesso.", Regex.Unescape(navegador.Html));
            // After confirmation CompraNaoFiscal holds the 4 units and current stock rises 5 + 4 =
            // 9.
            Assert.Equal(new object[] { 4m, 9m }, Estoque());
        }

        [Fact]
        public void EntradaDeEstoqueSemValorNaoEConcluida()
        {
            var navegador = Iniciar(out _, out string pagina);

            // 4 units given at no price
            ConfirmarItem(navegador, pagina, "0", "0");
            // Concludes with a total of 0.
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmar", Cabecalho);

            Assert.Contains("Não é possível concluir uma entrada de estoque com valor total menor ou igual à R$0,00.", Regex.Unescape(navegador.Html));
            // Estado stays 0, so the entry was never concluded.
            Assert.Equal(0, System.Convert.ToInt32(OperacoesPaginasTests.Consultar("SELECT Estado FROM TbOpr_CompraNaoFiscal WHERE cFornecedor = 63").Single()[0]));
        }

        [Fact]
        public void ProdutoExcluidoTiraSeuValorDoTotalGravado()
        {
            var navegador = Iniciar(out _, out string pagina);

            // 4 units at 12,50 confirmed, then that line deleted: its grid row selected and the question answered yes
            ConfirmarItem(navegador, pagina, "12,50", "50,00");
            var item = OperacoesPaginasTests.Consultar("SELECT cCompraNaoFiscalItem, cCompraNaoFiscal FROM TbOpr_CompraNaoFiscalItem WHERE cProdutoEmbalagem = 63").Single();
            var campos = PaginaCadastro.Campos(navegador);
            // Item grid row key in the form "item id|entry id|company|".
            campos[PaginaCadastro.Controle(navegador, "rowSelectionModelGridPanel_gridProdutos")] = System.Convert.ToInt32(item[0]) + "|" + System.Convert.ToInt32(item[1]) + "|1|";
            campos["value"] = "true";
            navegador.Chamar(pagina, Regex.Match(navegador.Html, @"ctl00[\w$]*\$contentResourceManager\$").Value + "resourceManagerGenericoBase", "btnExcluirProduto_Click", campos);

            Assert.Contains("Item excluido com sucesso.", Regex.Unescape(navegador.Html));
            // With its only item removed, both stored totals fall from 50 to 0.
            Assert.Equal(new object[] { 0m, 0m }, OperacoesPaginasTests.Consultar("SELECT ValorTotalBruto, ValorTotalLiquido FROM TbOpr_CompraNaoFiscal WHERE cFornecedor = 63").Single());
        }
    }
}
