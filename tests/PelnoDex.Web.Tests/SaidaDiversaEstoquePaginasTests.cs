/*
 * Drives the stock miscellaneous-exit pages through a logged-in browser session, against a
 * database that each constructor call reseeds. The constructor resets packaging 97 to 10 units in
 * company 1 and sets price table 1 as the company's default, then restarts the site. Iniciar opens
 * the list page, follows the tab address that "Incluir" writes into the page, and starts an exit
 * of type 97. Two tests go on from there to conclude the exit, with or without an item, and check
 * the stock rows. The third test inserts concluded exits directly and posts the list page's window
 * with both of them selected.
 */
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The stock "saída diversa" as the site serves it: the list page's "Incluir" opens the
    /// operation page in a tab, where the exit is started with its type, its item confirmed in the
    /// item window and the exit concluded: the stock of the packaging goes down by its quantity.
    /// </summary>
    [Collection("Operacoes")]
    public class SaidaDiversaEstoquePaginasTests
    {
        private const string URL = "~/Operacoes/Estoque/FrmSaidaDiversaEstoque.aspx";

        private readonly SiteFixture site;

        public SaidaDiversaEstoquePaginasTests(SiteFixture site)
        {
            this.site = site;
            // The packaging 97 with 10 units in stock in company 1 and its cost (10,00) in the company's
            // default price table (a preference, read when the site starts), and an exit type needing no supervisor.
            OperacoesPaginasTests.Executar(
                "SET FOREIGN_KEY_CHECKS = 0",
                "INSERT IGNORE INTO TbCad_ProdutoUnidade (cProdutoUnidade, Descricao, Sigla) VALUES (97, 'UNIDADE', 'UN')",
                "INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao, DescricaoVenda, cNCM, Ativo, cProdutoEmbalagemTributavel) VALUES (97, 'FEIJAO CARIOCA', 'FEIJAO CARIOCA', '07133399', 1, 97)",
                "INSERT IGNORE INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, Ean, cProdutoUnidade, QtdeEmbalagem, Fator, IsEstoqueFracionado) VALUES (97, 97, '7890000000970', 97, 1, 100, 0)",
                "INSERT IGNORE INTO TbOpr_TipoSaidaDiversaEstoque (cTipoSaidaDiversaEstoque, Descricao, IsSupervisor) VALUES (97, 'PERDA', 0)",
                "DELETE FROM TbOpr_SaidaDiversaEstoqueItem WHERE cProdutoEmbalagem = 97",
                "DELETE FROM TbCad_ProdutoEstoque WHERE cProdutoEmbalagem = 97",
                "INSERT INTO TbCad_ProdutoEstoque (cProdutoEmbalagem, cEmpresa, EstoqueInicial, EstoqueAtual) VALUES (97, 1, 10, 10)",
                "INSERT IGNORE INTO TbCad_TabelaPreco (cTabelaPreco, Descricao) VALUES (1, 'VAREJO')",
                "INSERT IGNORE INTO TbCad_FormacaoPreco (cTabelaPreco, cProdutoEmbalagem, PrecoCusto, PrecoVenda) VALUES (1, 97, 10, 15)",
                "DELETE C FROM TbCad_EmpresaParametroConfig C INNER JOIN TbSys_EmpresaParametro P ON P.cEmpresaParametro = C.cEmpresaParametro WHERE C.cEmpresa = 1 AND P.`Key` = 'TabelaPrecoPadrao'",
                "INSERT INTO TbCad_EmpresaParametroConfig (cEmpresaParametro, cEmpresa, Value) SELECT cEmpresaParametro, 1, '1' FROM TbSys_EmpresaParametro WHERE `Key` = 'TabelaPrecoPadrao'",
                "SET FOREIGN_KEY_CHECKS = 1");
            // The restart comes after the inserts so that the default price table, read when the
            // site starts, is already set to 1.
            if (!reiniciado)
                site.Reiniciar();
            reiniciado = true;
        }

        /// <summary>
        /// Static, so it is shared by every instance; xUnit builds a new instance for each test,
        /// and without this flag the site would restart before every test.
        /// </summary>
        private static bool reiniciado;

        /// <summary>
        /// The list page opened from its menu entry, its "Incluir" clicked and the operation page
        /// it opens in a tab; the exit started there with the type 97.
        /// </summary>
        private Navegador Iniciar(out string pagina)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            // The list page's address is built from URL and the cPage of its TbSys_Page row;
            // [0][0] fails if that row is missing.
            string lista = OperacoesPaginasTests.Endereco(URL, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + URL + "'")[0][0]);
            navegador.Abrir(lista);
            SemFalha(navegador);
            OperacoesPaginasTests.Clicar(navegador, lista, "menuIncluir", new Dictionary<string, string>());
            var aba = Regex.Match(navegador.Html, @"addTab\([^,]*, '[^']*', '[^']*', 'https?://[^/]*([^']*)'");
            Assert.True(aba.Success, "the list page opens the operation page");
            // Turns the captured '&amp;' back into '&' before the address is opened.
            pagina = WebUtility.HtmlDecode(aba.Groups[1].Value);
            navegador.Abrir(pagina);
            SemFalha(navegador);
            // The exit is started with type 97 and the notes "AVARIA", which the first test later
            // finds stored on the exit.
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnIniciarSaida", new Dictionary<string, string> { ["txtTipoSaida"] = "97", ["txtObservacoes"] = "AVARIA" });
            SemFalha(navegador);
            return navegador;
        }

        private static void SemFalha(Navegador navegador)
        {
            string falha = PaginaCadastro.Falha(navegador);
            Assert.True(falha == null, falha);
        }

        [Fact]
        public void SaidaDiversaConcluidaBaixaOEstoque()
        {
            var navegador = Iniciar(out string pagina);

            // Adds 3 units of packaging 97 as the exit's only item; the type is sent again with
            // the item fields.
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmarItem", new Dictionary<string, string> { ["txtTipoSaida"] = "97", ["txtProdutoEmbalagem"] = "97", ["txtItemQuantidade"] = "3" });
            SemFalha(navegador);
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmar", new Dictionary<string, string> { ["txtTipoSaida"] = "97", ["txtObservacoes"] = "AVARIA" });

            // Regex.Unescape undoes backslash escapes in the response, so the accented message
            // matches even when it is written inside a script string.
            Assert.Contains("Saida Diversa concluída com sucesso.", Regex.Unescape(navegador.Html));
            var saida = OperacoesPaginasTests.Consultar("SELECT S.Estado, S.Observacoes, I.Quantidade FROM TbOpr_SaidaDiversaEstoque S " +
                "INNER JOIN TbOpr_SaidaDiversaEstoqueItem I ON I.cSaidaDiversaEstoque = S.cSaidaDiversaEstoque AND I.cEmpresa = S.cEmpresa WHERE I.cProdutoEmbalagem = 97");
            // Only one exit item should exist for packaging 97, because the constructor deletes
            // earlier ones.
            Assert.Single(saida);
            // Estado 2 is the concluded state, which is also the value the third test inserts.
            // Convert.ToInt32 makes the check independent of the integer type the driver returns,
            // and the quantity comes back as decimal 3.
            Assert.Equal(new object[] { 2, "AVARIA", 3m }, new[] { (object)System.Convert.ToInt32(saida[0][0]), saida[0][1], saida[0][2] });
            var estoque = OperacoesPaginasTests.Consultar("SELECT SaidaDiversa, EstoqueAtual FROM TbCad_ProdutoEstoque WHERE cProdutoEmbalagem = 97 AND cEmpresa = 1")[0];
            // The SaidaDiversa column holds the 3 units, and EstoqueAtual goes from 10 to 7.
            Assert.Equal(new object[] { 3m, 7m }, estoque);
        }

        [Fact]
        public void SaidaSemItensNaoEConcluida()
        {
            var navegador = Iniciar(out string pagina);

            // Concludes at once, without confirming any item.
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmar", new Dictionary<string, string> { ["txtTipoSaida"] = "97" });

            Assert.Contains("Não é possível concluir uma saída sem Itens.", Regex.Unescape(navegador.Html));
            // The stock keeps the 10 units seeded by the constructor.
            Assert.Equal(10m, OperacoesPaginasTests.Consultar("SELECT EstoqueAtual FROM TbCad_ProdutoEstoque WHERE cProdutoEmbalagem = 97 AND cEmpresa = 1")[0][0]);
        }

        [Fact]
        public void NotaDeSaidasSemDestinatarioPassaAoModelo()
        {
            // two concluded exits of the type 97, the first to the person 97, the second to no one
            OperacoesPaginasTests.Executar("SET SESSION foreign_key_checks = 0",
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa) VALUES (97, 'JOAO DESTINATARIO', '52998224725', 'F')",
                "INSERT IGNORE INTO TbCad_EFD_CFOP (cCfop, Descricao, IsEntrada) VALUES (5949, 'OUTRA SAIDA', 0)",
                "DELETE FROM TbOpr_SaidaDiversaEstoque WHERE cSaidaDiversaEstoque IN (9701, 9702)",
                "INSERT INTO TbOpr_SaidaDiversaEstoque (cSaidaDiversaEstoque, cEmpresa, cTipoSaidaDiversaEstoque, cOperacao, Estado, cPessoa, DataConfirmacao) VALUES (9701, 1, 97, 9701, 2, 97, CURDATE()), (9702, 1, 97, 9702, 2, NULL, CURDATE())");
            var navegador = OperacoesPaginasTests.Entrar(site);
            string lista = OperacoesPaginasTests.Endereco(URL, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + URL + "'")[0][0]);
            navegador.Abrir(lista);
            SemFalha(navegador);
            var campos = PaginaCadastro.Campos(navegador);
            // Selects both inserted exits, 9701 and 9702 of company 1, in the list grid's
            // selection field.
            campos[PaginaCadastro.Controle(navegador, "rowSelectionModelGridPanel_gridPanelConsultaControl")] = "9701|1|,9702|1|";
            campos[PaginaCadastro.Controle(navegador, "txtCfop")] = "5949";
            // Posts every field of the page at once with the window's button, instead of going
            // through OperacoesPaginasTests.Clicar.
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "btnConfirmarWindow"), campos);

            // the exit without one passes the same-destinatário check (the invoice model is the next step)
            Assert.DoesNotContain("Object reference", Regex.Unescape(navegador.Html));
            // Exit 9701 has person 97 and exit 9702 has none; the null one must neither raise a
            // null reference nor be rejected as a different destinatário.
            Assert.DoesNotContain("Apenas Saidas de Estoque com o mesmo destinatário", Regex.Unescape(navegador.Html));
        }
    }
}
