/*
 * Drives the stock count (balanço) end to end through the live site's pages and then checks the
 * database. The constructor seeds packaging 97 with 10 in stock, clears its movements, moves any
 * count out of state 0 and makes user 1 the count supervisor. It then restarts the site once,
 * because that preference is read only when the site starts. AbrirLista resolves the list's
 * address from TbSys_Page and Lancar posts the new-count window. The first test chains launch, the
 * items tab, counting and confirmation; the second launches twice and expects the second launch to
 * be refused.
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
    /// The stock count (balanço) through its pages, as its menu entry opens them: started on
    /// FrmEstoqueBalanco, its items counted on FrmEstoqueBalancoItem (opened from the count's row by
    /// "Lançar Itens", its BalancoPrimaryKey in the tab's URL) and confirmed by the count's
    /// supervisor: the difference to the stock on the count's date goes out (or in) as a stock
    /// movement and the product's stock is calculated again.
    /// </summary>
    [Collection("Operacoes")]
    public class EstoqueBalancoPaginasTests
    {
        /// <summary>
        /// App-relative address of the list page, and also the value looked up in TbSys_Page.Url to
        /// find the page's id.
        /// </summary>
        private const string LISTA = "~/Operacoes/Estoque/FrmEstoqueBalanco.aspx";

        private readonly SiteFixture site;

        /// <summary>
        /// xUnit builds a new instance for every test, so this reseeding runs before each test and
        /// each one starts from 10 in stock with no count in state 0. Foreign-key checks are off so
        /// the INSERT IGNORE rows can go in regardless of order, and they are turned back on
        /// afterwards. The supervisor preference is deleted and then inserted, so user 1 keeps
        /// exactly one such row.
        /// </summary>
        public EstoqueBalancoPaginasTests(SiteFixture site)
        {
            this.site = site;
            // packaging 97 of product 97, 10 in stock at the start; no count left open
            OperacoesPaginasTests.Executar(
                "SET FOREIGN_KEY_CHECKS = 0",
                "INSERT IGNORE INTO TbCad_ProdutoUnidade (cProdutoUnidade, Descricao, Sigla) VALUES (97, 'UNIDADE', 'UN')",
                "INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao, DescricaoVenda, cNCM, Ativo, cProdutoEmbalagemTributavel) VALUES (97, 'FEIJAO CARIOCA', 'FEIJAO CARIOCA', '07133399', 1, 97)",
                "INSERT IGNORE INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, Descricao, Ean, cProdutoUnidade, QtdeEmbalagem, Fator, IsEstoqueFracionado) VALUES (97, 97, 'FEIJAO CARIOCA', '7891234567970', 97, 1, 100, 0)",
                "DELETE FROM TbOpr_SaidaEstoque WHERE cProdutoEmbalagem = 97",
                "DELETE FROM TbOpr_EntradaEstoque WHERE cProdutoEmbalagem = 97",
                "DELETE FROM TbCad_ProdutoEstoqueInicial WHERE cProdutoEmbalagem = 97",
                "DELETE FROM TbCad_ProdutoEstoque WHERE cProdutoEmbalagem = 97",
                "INSERT INTO TbCad_ProdutoEstoqueInicial (cProdutoEmbalagem, cEmpresa, DataHora, EstoqueInicial) VALUES (97, 1, NOW(), 10)",
                "INSERT INTO TbCad_ProdutoEstoque (cProdutoEmbalagem, cEmpresa, EstoqueInicial, EstoqueAtual) VALUES (97, 1, 10, 10)",
                "UPDATE TbOpr_EstoqueBalanco SET Estado = 10 WHERE Estado = 0",
                "SET FOREIGN_KEY_CHECKS = 1",
                // the user supervises the counts (a preference, read when the site starts)
                "DELETE C FROM TbCad_UsuarioParametroConfig C INNER JOIN TbSys_UsuarioParametro P ON P.cUsuarioParametro = C.cUsuarioParametro WHERE C.cUsuario = 1 AND P.`Key` = 'SupervisorBalanco'",
                "INSERT INTO TbCad_UsuarioParametroConfig (cUsuarioParametro, cUsuario, cEmpresa, Value) SELECT cUsuarioParametro, 1, 1, 'true' FROM TbSys_UsuarioParametro WHERE `Key` = 'SupervisorBalanco'");
            // The site reads the supervisor preference only on start, so it must be restarted
            // after the seeding; doing it once keeps later tests from paying for a restart each
            // time.
            if (!reiniciado)
                site.Reiniciar();
            reiniciado = true;
        }

        /// <summary>
        /// Static, so the flag outlives the per-test instances and the restart happens once per
        /// test run of this class.
        /// </summary>
        private static bool reiniciado;

        private static string Gerenciador(Navegador navegador)
        {
            // Takes the naming-container prefix that ends in $contentResourceManager$ from the
            // page's HTML and appends resourceManagerGenericoBase, giving the control that
            // direct-method calls are posted to; if nothing matches, only the suffix is returned.
            return Regex.Match(navegador.Html, @"ctl00[\w$]*\$contentResourceManager\$").Value + "resourceManagerGenericoBase";
        }

        /// <summary>The list of counts as the menu opens it, logged in.</summary>
        private string AbrirLista(Navegador navegador)
        {
            // [0][0] is the first column of the first row, the cPage id, which Endereco combines
            // with the path into the address the menu would open; this throws if the page is not
            // registered.
            string pagina = OperacoesPaginasTests.Endereco(LISTA, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + LISTA + "'")[0][0]);
            navegador.Abrir(pagina);
            // Falha returns null when the page shows no error, so this asserts that the list
            // loaded cleanly.
            Assert.Null(PaginaCadastro.Falha(navegador));
            return pagina;
        }

        /// <summary>"Lançar Balanço": the window's date and note confirmed.</summary>
        private static void Lancar(Navegador navegador, string pagina, string observacao)
        {
            // The fields are read once before the window opens and reused for the confirmation, so
            // the second post carries the list's state plus the date and note.
            var campos = PaginaCadastro.Campos(navegador);
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "menuIncluirBalanco"), campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            campos[PaginaCadastro.Controle(navegador, "txtDataPrevisao")] = DateTime.Today.ToString("yyyy-MM-dd");
            campos[PaginaCadastro.Controle(navegador, "txtObservacao")] = observacao;
            // No assertion here: callers check either success or the refusal message in the
            // answer.
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "btnConfirmarBalanco"), campos);
        }

        [Fact]
        public void BalancoContadoEConfirmadoPoeOEstoqueNaQuantidadeContada()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            string lista = AbrirLista(navegador);
            Lancar(navegador, lista, "CONTAGEM DO DEPOSITO");
            Assert.Null(PaginaCadastro.Falha(navegador));
            var balanco = OperacoesPaginasTests.Consultar("SELECT cEstoqueBalanco, Estado FROM TbOpr_EstoqueBalanco WHERE Observacao = 'CONTAGEM DO DEPOSITO'").Single();
            // A freshly launched count is in state 0; the constructor made sure no other count
            // was.
            Assert.Equal(0, Convert.ToInt32(balanco[1]));

            // "Lançar Itens" on the count's row opens the items page in a tab
            AbrirLista(navegador);
            // Selecionar yields the posted fields with the grid row whose text contains the note
            // selected, so the menu acts on this count.
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "menuLancarItens"), PaginaCadastro.Selecionar(navegador, "CONTAGEM DO DEPOSITO"));
            // Captures the fourth addTab argument without scheme and host, so the path and query
            // can be opened against the test site; HtmlDecode restores entities such as &amp; in
            // the query.
            var aba = Regex.Match(navegador.Html, @"addTab\([^,]*, '[^']*', '[^']*', 'https?://[^/]*([^']*)'");
            Assert.True(aba.Success, "the list opens the items page");
            string itens = WebUtility.HtmlDecode(aba.Groups[1].Value);
            Assert.Contains("BalancoPrimaryKey=", itens);
            navegador.Abrir(itens);
            Assert.Null(PaginaCadastro.Falha(navegador));

            // 7 counted of the 10 in stock
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtProdutoEmbalagem")] = "97";
            campos[PaginaCadastro.Controle(navegador, "txtEstoqueContabilizado")] = "7";
            // Counts packaging 97 at 7 units on the items page.
            navegador.Clicar(itens, PaginaCadastro.Controle(navegador, "btnConfirmarItem"), campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            // The item keeps the stock at counting time (10) beside the counted 7; formatting with
            // 0.## drops the decimal zeros, so a stored 10.0000 compares as "10".
            Assert.Equal("10|7", string.Join("|", OperacoesPaginasTests.Consultar("SELECT EstoqueAtual, EstoqueContabilizado FROM TbOpr_EstoqueBalancoItem WHERE cEstoqueBalanco = " + balanco[0])
                .Single().Select(c => Convert.ToDecimal(c).ToString("0.##"))));

            // The items page is opened again so the fields posted with the direct call are the
            // page's current ones.
            navegador.Abrir(itens);
            campos = PaginaCadastro.Campos(navegador);
            campos["result"] = "true";
            // Calls the server method menuConfirmarBalanco_Click through the resource manager,
            // with result=true posted alongside, instead of clicking a control.
            navegador.Chamar(itens, Gerenciador(navegador), "menuConfirmarBalanco_Click", campos);

            // Regex.Unescape is needed because the message arrives inside script text with escaped
            // characters.
            Assert.Contains("Estoque ajustado com sucesso.", Regex.Unescape(navegador.Html));
            Assert.Equal(1, Convert.ToInt32(OperacoesPaginasTests.Consultar("SELECT Estado FROM TbOpr_EstoqueBalanco WHERE cEstoqueBalanco = " + balanco[0])[0][0]));
            // The difference 10 − 7 = 3 leaves as a single stock exit for the packaging.
            Assert.Equal(3m, (decimal)OperacoesPaginasTests.Consultar("SELECT Quantidade FROM TbOpr_SaidaEstoque WHERE cProdutoEmbalagem = 97").Single()[0]);
            // Recalculated stock is the initial 10 minus the exit of 3, which is 7.
            Assert.Equal(7m, (decimal)OperacoesPaginasTests.Consultar("SELECT EstoqueAtual FROM TbCad_ProdutoEstoque WHERE cProdutoEmbalagem = 97 AND cEmpresa = 1")[0][0]);
        }

        [Fact]
        public void OutroBalancoComUmAbertoERecusado()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            string lista = AbrirLista(navegador);
            Lancar(navegador, lista, "PRIMEIRA CONTAGEM");
            Assert.Null(PaginaCadastro.Falha(navegador));

            // The first count is still in state 0, so this second launch must be refused.
            Lancar(navegador, lista, "SEGUNDA CONTAGEM");

            Assert.Contains("Já existe um Balanço aberto.", Regex.Unescape(navegador.Html));
            // The refusal leaves no row behind with the second note.
            Assert.Empty(OperacoesPaginasTests.Consultar("SELECT cEstoqueBalanco FROM TbOpr_EstoqueBalanco WHERE Observacao = 'SEGUNDA CONTAGEM'"));
        }
    }
}
