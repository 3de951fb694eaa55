/*
 * Exercises the stock inventory pages of the live site: launching an inventory for a date,
 * counting items into it, and refusing a second inventory on a date already taken, whether by
 * launching or by redating. The constructor reseeds product 84 and deletes every inventory and
 * inventory item before each test, so a test can rely on finding exactly the inventories it
 * created. AbrirLista opens the list at the address registered in TbSys_Page, Lancar posts the
 * new-inventory window and Redatar edits an existing row's date. Every test logs in, drives these
 * helpers and then reads TbOpr_EstoqueInventario and its items to check the outcome.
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
    /// The stock inventory through its pages: the inventory of a date launched on the list page
    /// (FrmEstoqueInventario, its catalogue address: no menu entry opens it), its items counted on
    /// FrmEstoqueInventarioItem (opened from the inventory's row by "Lançar Itens", its
    /// InventarioPrimaryKey in the tab's URL): each product with its quantity and price.
    /// </summary>
    [Collection("Operacoes")]
    public class EstoqueInventarioPaginasTests
    {
        /// <summary>
        /// App-relative list address, also the value matched in TbSys_Page.Url.
        /// </summary>
        private const string LISTA = "~/Operacoes/Estoque/FrmEstoqueInventario.aspx";

        private readonly SiteFixture site;

        public EstoqueInventarioPaginasTests(SiteFixture site)
        {
            // All inventories are deleted rather than only product 84's, because the
            // date-uniqueness checks count every inventory of company 1.
            this.site = site;
            // the product 84 and no inventory
            OperacoesPaginasTests.Executar(
                "SET FOREIGN_KEY_CHECKS = 0",
                "INSERT IGNORE INTO TbCad_ProdutoUnidade (cProdutoUnidade, Descricao, Sigla) VALUES (84, 'UNIDADE', 'UN')",
                "INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao, DescricaoVenda, cNCM, Ativo, cProdutoEmbalagemTributavel) VALUES (84, 'ACUCAR CRISTAL', 'ACUCAR CRISTAL', '17019900', 1, 84)",
                "INSERT IGNORE INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, Descricao, Ean, cProdutoUnidade, QtdeEmbalagem, Fator, IsEstoqueFracionado) VALUES (84, 84, 'ACUCAR CRISTAL', '7890000000840', 84, 1, 100, 0)",
                "DELETE FROM TbOpr_EstoqueInventarioItem",
                "DELETE FROM TbOpr_EstoqueInventario",
                "SET FOREIGN_KEY_CHECKS = 1");
        }

        /// <summary>The list of inventories at its catalogue address, logged in.</summary>
        private string AbrirLista(Navegador navegador)
        {
            // Reads the page id from TbSys_Page (first row, first column) and opens the list as
            // logged in; this throws if the page is missing from the catalogue.
            string pagina = OperacoesPaginasTests.Endereco(LISTA, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + LISTA + "'")[0][0]);
            navegador.Abrir(pagina);
            Assert.Null(PaginaCadastro.Falha(navegador));
            return pagina;
        }

        /// <summary>"Lançar Inventário": the window's date confirmed.</summary>
        private static void Lancar(Navegador navegador, string pagina, DateTime data)
        {
            // Fields read before the window opens are reused in the confirmation post.
            var campos = PaginaCadastro.Campos(navegador);
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "menuIncluirInventario"), campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            // The date is sent in yyyy-MM-dd form.
            campos[PaginaCadastro.Controle(navegador, "txtDataPrevisao")] = data.ToString("yyyy-MM-dd");
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "btnConfirmarInventario"), campos);
        }

        /// <summary>"Editar Inventário" on the row of the given date: the window's new date confirmed.</summary>
        private void Redatar(Navegador navegador, DateTime data, DateTime novaData)
        {
            // The list is reopened so that the grid and fields reflect every inventory launched so
            // far.
            string pagina = AbrirLista(navegador);
            // The row is chosen by the date as the grid displays it, in dd/MM/yyyy form.
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "menuEditarInventario"), PaginaCadastro.Selecionar(navegador, data.ToString("dd/MM/yyyy")));
            Assert.Null(PaginaCadastro.Falha(navegador));
            // the answer holds the count's key in the window's hidden field
            var campos = PaginaCadastro.Campos(navegador);
            // Only the date changes; the rest of the posted window comes from the edit answer.
            campos[PaginaCadastro.Controle(navegador, "txtDataPrevisao")] = novaData.ToString("yyyy-MM-dd");
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "btnConfirmarInventario"), campos);
        }

        [Fact]
        public void InventarioLancadoRecebeOsItensContados()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            string lista = AbrirLista(navegador);
            Lancar(navegador, lista, new DateTime(2026, 11, 30));
            Assert.Null(PaginaCadastro.Falha(navegador));
            // Single succeeds because the constructor removed every other inventory of company 1.
            var inventario = OperacoesPaginasTests.Consultar("SELECT cEstoqueInventario, Estado, Data FROM TbOpr_EstoqueInventario WHERE cEmpresa = 1").Single();
            // Unlike a stock count, a launched inventory is stored in state 1.
            Assert.Equal(1, Convert.ToInt32(inventario[1]));
            Assert.Equal(new DateTime(2026, 11, 30), (DateTime)inventario[2]);

            // "Lançar Itens" on the inventory's row opens the items page in a tab
            AbrirLista(navegador);
            // With a single inventory listed, its row is picked by the user's name shown on it.
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "menuLancarItens"), PaginaCadastro.Selecionar(navegador, SiteFixture.USUARIO));
            var aba = Regex.Match(navegador.Html, @"addTab\([^,]*, '[^']*', '[^']*', 'https?://[^/]*([^']*)'");
            Assert.True(aba.Success, "the list opens the items page");
            string itens = WebUtility.HtmlDecode(aba.Groups[1].Value);
            Assert.Contains("InventarioPrimaryKey=", itens);
            navegador.Abrir(itens);
            Assert.Null(PaginaCadastro.Falha(navegador));

            // 12 counted at 3,50
            var campos = PaginaCadastro.Campos(navegador);
            // Opens the item window; the fields read beforehand are filled and posted with its
            // confirmation.
            navegador.Clicar(itens, PaginaCadastro.Controle(navegador, "menuLancarInventarioItem"), campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            campos[PaginaCadastro.Controle(navegador, "txtProduto")] = "84";
            campos[PaginaCadastro.Controle(navegador, "txtEstoque")] = "12";
            // The price is typed with a comma as the decimal separator, as the page expects.
            campos[PaginaCadastro.Controle(navegador, "txtPreco")] = "3,50";
            navegador.Clicar(itens, PaginaCadastro.Controle(navegador, "btnConfirmarItem"), campos);
            Assert.Null(PaginaCadastro.Falha(navegador));

            // Invariant culture with 0.## turns the stored values into "84|12|3.5" on any machine:
            // 3.50 loses its trailing zero and the decimal point is a dot.
            Assert.Equal("84|12|3.5", string.Join("|", OperacoesPaginasTests.Consultar("SELECT cProduto, Estoque, Preco FROM TbOpr_EstoqueInventarioItem WHERE cEstoqueInventario = " + inventario[0])
                .Single().Select(c => Convert.ToDecimal(c).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture))));
        }

        [Fact]
        public void OutroInventarioNaMesmaDataERecusado()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            string lista = AbrirLista(navegador);
            Lancar(navegador, lista, new DateTime(2026, 10, 31));
            Assert.Null(PaginaCadastro.Falha(navegador));

            // The same date again must be refused with a message.
            Lancar(navegador, lista, new DateTime(2026, 10, 31));

            Assert.Contains("Já existe um inventário com essa data.", Regex.Unescape(navegador.Html));
            // Still exactly one inventory for the company, so the refused launch stored nothing.
            Assert.Single(OperacoesPaginasTests.Consultar("SELECT cEstoqueInventario FROM TbOpr_EstoqueInventario WHERE cEmpresa = 1"));
        }

        [Fact]
        public void InventarioRedatadoParaADataDeOutroERecusado()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            string lista = AbrirLista(navegador);
            Lancar(navegador, lista, new DateTime(2026, 9, 30));
            // Two inventories on different dates, so that the first can be moved onto the second's
            // date.
            Lancar(navegador, lista, new DateTime(2026, 10, 31));
            Assert.Null(PaginaCadastro.Falha(navegador));

            // Redates the first inventory onto the date already held by the second.
            Redatar(navegador, new DateTime(2026, 9, 30), new DateTime(2026, 10, 31));

            Assert.Contains("Já existe um inventário com essa data.", Regex.Unescape(navegador.Html));
            // The first inventory still has its original date, so the refused edit was not saved.
            Assert.Single(OperacoesPaginasTests.Consultar("SELECT cEstoqueInventario FROM TbOpr_EstoqueInventario WHERE cEmpresa = 1 AND Data = '2026-09-30'"));
        }
    }
}
