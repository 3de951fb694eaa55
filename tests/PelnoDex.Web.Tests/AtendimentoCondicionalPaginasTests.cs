/*
 * Exercises conditional sales and sales documents over HTTP against a running site. A Navegador
 * logs in, starts a counter sale for a seller, adds three coffees by firing the page's grid and
 * button events, and finishes the sale through the page's direct methods. Each test then follows
 * the opened tabs to the conditional or DAV pages. Database rows are seeded and checked over
 * direct MySQL connections, with each result row returned as columns joined by '|'. The seeding
 * runs for every test instance, but the site is restarted only once, after the first seeding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using MySql.Data.MySqlClient;
using Tests.Shared;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The conditional sale through the started site: a counter sale finished as a conditional
    /// (FrmAtendimentoBalcao) is confirmed with its return date (FrmCondicionalConfirmacao), the goods
    /// going out of the stock; on the conditionals' list (FrmCondicional) it is concluded
    /// (FrmCondicionalOperacao): part returned, the rest confirmed as a new sale. A conditional for the
    /// general consumer is refused. A counter sale finished as a DAV (sales document) is listed on the
    /// DAVs' page (FrmDAV), where it is concluded as a pre-sale, once only.
    /// </summary>
    public class AtendimentoCondicionalPaginasTests : IClassFixture<SiteFixture>
    {
        private const string LOGIN = "/Sistema/FrmLogin.aspx";

        private const string NOVO = "/Operacoes/Atendimento/FrmNovoAtendimento.aspx?TabId=tabPanelPrincipal";

        /// <summary>
        /// Name prefix of the controls nested in the new-service page's content placeholders.
        /// PAGINA is the shorter prefix used on the counter sale page.
        /// </summary>
        private const string CAMPO = "ctl00$ctl00$ctl00$contentGenerico$contentGenerico$contentPrincipal$";

        private const string PAGINA = "ctl00$ctl00$contentGenerico$contentGenerico$";

        private readonly SiteFixture site;

        /// <summary>
        /// Static, so it is shared by every instance of this class; Reiniciar therefore runs at
        /// most once per test run, after the first instance has seeded the data.
        /// </summary>
        private static bool reiniciado;

        public AtendimentoCondicionalPaginasTests(SiteFixture site)
        {
            this.site = site;
            // As AtendimentoBalcaoPaginaTests: the sellers (password 4321; one a test, as a seller's open sale is taken up again), the general consumer, a
            // product with its price and stock, the company's preferences; and a customer of its own.
            string senha = Veltatec.Base.Utils.EncryptUtils.Encrypt("4321");
            // Rows are inserted with INSERT IGNORE as in the other seeds. Only the two company
            // parameters are deleted and reinserted: ClienteConsumidorGeral becomes '2' (customer
            // 2), and the other key, TabelaPrecoPadrao, becomes '1'.
            Executar(
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa) VALUES (2, 'CONSUMIDOR', '', 'F'), (6, 'ANA VENDEDORA', '11144477735', 'F'), (7, 'RUI VENDEDOR', '39053344705', 'F'), (9, 'EVA VENDEDORA', '15350946056', 'F'), (8, 'BEATRIZ CLIENTE', '52998224725', 'F')",
                "INSERT IGNORE INTO TbCad_PessoaFisica (cPessoa) VALUES (2), (6), (7), (8), (9)",
                "INSERT IGNORE INTO TbCad_Cliente (cCliente, cPessoa) VALUES (2, 2), (8, 8)",
                $"INSERT IGNORE INTO TbCad_Vendedor (cVendedor, cEmpresa, cPessoa, cUsuario, Senha) VALUES (6, 1, 6, 1, '{senha}'), (7, 1, 7, 1, '{senha}'), (9, 1, 9, 1, '{senha}')",
                "INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao, Ativo) VALUES (20, 'CAFE 500G', 1)",
                "INSERT IGNORE INTO TbCad_ProdutoUnidade (cProdutoUnidade, Descricao, Sigla) VALUES (90, 'UNIDADE', 'UN')",
                "INSERT IGNORE INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, cProdutoUnidade, Descricao, Ean, QtdeEmbalagem, Fator) VALUES (200, 20, 90, 'CAFE 500G', '7890000000200', 1, 100)",
                "INSERT IGNORE INTO TbCad_ProdutoEstoque (cProdutoEmbalagem, cEmpresa, EstoqueInicial, EstoqueAtual) VALUES (200, 1, 10, 10)",
                "INSERT IGNORE INTO TbCad_TabelaPreco (cTabelaPreco, Descricao) VALUES (1, 'VAREJO')",
                "INSERT IGNORE INTO TbCad_FormacaoPreco (cTabelaPreco, cProdutoEmbalagem, PrecoVenda) VALUES (1, 200, 12.50)",
                "DELETE C FROM TbCad_EmpresaParametroConfig C INNER JOIN TbSys_EmpresaParametro P ON P.cEmpresaParametro = C.cEmpresaParametro WHERE C.cEmpresa = 1 AND P.`Key` IN ('ClienteConsumidorGeral', 'TabelaPrecoPadrao')",
                "INSERT INTO TbCad_EmpresaParametroConfig (cEmpresaParametro, cEmpresa, Value) SELECT cEmpresaParametro, 1, CASE `Key` WHEN 'ClienteConsumidorGeral' THEN '2' ELSE '1' END " +
                "FROM TbSys_EmpresaParametro WHERE `Key` IN ('ClienteConsumidorGeral', 'TabelaPrecoPadrao')");
            // The flag is set after the first call, so later instances reseed the data but skip
            // the restart.
            if (!reiniciado)
                site.Reiniciar();
            reiniciado = true;
        }

        /// <summary>
        /// Each call opens one connection and first empties sql_mode and turns off foreign key
        /// checks for that session. This lets seed rows refer to rows not yet inserted, and
        /// non-strict values are accepted.
        /// </summary>
        private static void Executar(params string[] statements)
        {
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Database={SiteFixture.DATABASE};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            {
                connection.Open();
                foreach (var sql in new[] { "SET SESSION sql_mode = ''", "SET SESSION foreign_key_checks = 0" }.Concat(statements))
                    using (var command = new MySqlCommand(sql, connection))
                        command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Each row becomes its columns joined by '|' and formatted with the invariant culture, so
        /// decimals use a dot, as in "200|3.0000". An empty result gives an empty array.
        /// </summary>
        private static string[] Consultar(string sql)
        {
            var linhas = new List<string>();
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Database={SiteFixture.DATABASE};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            {
                connection.Open();
                using (var command = new MySqlCommand(sql, connection))
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        linhas.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture))));
            }
            return linhas.ToArray();
        }

        /// <summary>
        /// Collects the page's text inputs by name, with HTML-decoded values, to post back as form
        /// fields. When a name repeats, the first value is kept. Only inputs whose attributes
        /// appear in the order id, type, name, value are matched.
        /// </summary>
        private static Dictionary<string, string> Campos(string html)
        {
            return Regex.Matches(html, "<input id=\"[^\"]*\" type=\"text\" name=\"([^\"]+)\" value=\"([^\"]*)\"")
                .Cast<Match>().GroupBy(m => m.Groups[1].Value)
                .ToDictionary(g => g.Key, g => WebUtility.HtmlDecode(g.First().Groups[2].Value));
        }

        /// <summary>
        /// Builds the resource manager's control name from the first prefix ending in
        /// "contentResourceManager$"; direct methods are posted to it. If no prefix matches, only
        /// the suffix is returned.
        /// </summary>
        private static string Gerenciador(Navegador navegador)
        {
            return Regex.Match(navegador.Html, @"ctl00[\w$]*\$contentResourceManager\$").Value + "resourceManagerGenericoBase";
        }

        /// <summary>The page a tab opened by the answer shows (its path on the site).</summary>
        private static string Aba(Navegador navegador, string pagina)
        {
            // Takes the first absolute URL that contains the page path and keeps its path and
            // query. If the answer opened no such tab, the test fails, showing the scripts and any
            // page failure.
            var aba = Regex.Match(navegador.Html, "https?://[^/'\"]*(" + Regex.Escape(pagina) + "[^'\"]*)");
            Assert.True(aba.Success, pagina + " is opened: " + navegador.Scripts + PaginaCadastro.Falha(navegador));
            return WebUtility.HtmlDecode(aba.Groups[1].Value);
        }

        /// <summary>
        /// A counter sale started for the seller (behind the login) with three coffees added, for the
        /// given customer: its counter sale page opened.
        /// </summary>
        private Navegador VendaNoBalcao(int vendedor, int cliente, out string balcao, out string atendimento)
        {
            var navegador = new Navegador(site.Url);
            navegador.Abrir(LOGIN);
            navegador.Clicar(LOGIN, "btnEntrar", new Dictionary<string, string> { ["txtLogin"] = SiteFixture.LOGIN, ["txtSenha"] = SiteFixture.SENHA });
            // A 302 redirect after the login post shows that the login was accepted.
            Assert.Equal(HttpStatusCode.Found, navegador.Status);
            navegador.Abrir(NOVO);
            navegador.Clicar(NOVO, CAMPO + "btnConfirmarAcesso", new Dictionary<string, string> { [CAMPO + "txtVendedor"] = vendedor.ToString(), [CAMPO + "txtSenha"] = "4321" });
            // The seller's highest service number is taken as the one just started, which holds
            // only while no other test starts a service for the same seller.
            atendimento = Consultar("SELECT MAX(cAtendimento) FROM TbOpr_Atendimento WHERE cVendedor = " + vendedor)[0];
            // the customer chosen at the counter
            Executar($"UPDATE TbOpr_Atendimento SET cCliente = {cliente} WHERE cAtendimento = {atendimento}");
            // The keys name the service and company 1; the new sale's tab in the first test is
            // checked for the same key pattern.
            balcao = $"/Operacoes/Atendimento/FrmAtendimentoBalcao.aspx?AtendimentoKeys={atendimento}|1|&TabId=parent.tabPanelPrincipal&MenuId=";
            navegador.Abrir(balcao);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            var linha = Campos(navegador.Html);
            // Selects the grid row for packaging 200 and double-clicks it, loading the product
            // into the item fields read next.
            linha[PAGINA + "gridProdutos$rowSelectionModelGridPanel_gridPanelConsultaControl"] = "1|1|200";
            navegador.Disparar(balcao, PAGINA + "gridProdutos$gridPanelConsultaControl", "RowDblClick", linha);
            var item = Campos(navegador.Html);
            // Amounts are typed with a comma, as the page reads them; the net price posted is 3 ×
            // 12,50 = 37,50.
            item[PAGINA + "txtProdutoPrecoTabela"] = item[PAGINA + "txtProdutoPreco"] = "12,50";
            item[PAGINA + "txtProdutoQuantidade"] = "3";
            item[PAGINA + "txtProdutoPrecoLiquido"] = "37,50";
            navegador.Disparar(balcao, PAGINA + "btnConfirmarProduto", "Click", item);
            // The item must already be saved as three of packaging 200 before the page is
            // reopened, so the next post starts from the saved state.
            Assert.Equal(new[] { "200|3.0000" }, Consultar($"SELECT cProdutoEmbalagem, Quantidade FROM TbOpr_AtendimentoItem WHERE cAtendimento = {atendimento}"));
            navegador.Abrir(balcao);
            return navegador;
        }

        /// <summary>The counter sale's "Condicional" button, its confirmation answered yes.</summary>
        private static void FinalizarComoCondicional(Navegador navegador, string balcao)
        {
            var campos = Campos(navegador.Html);
            // "result" set to "true" answers the page's confirmation prompt with yes.
            campos["result"] = "true";
            navegador.Disparar(balcao, Gerenciador(navegador), "DirectMethod:btnCondicional_Click", campos);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
        }

        [Fact]
        public void CondicionalSaiDevolveParteEORestoViraVenda()
        {
            var navegador = VendaNoBalcao(6, 8, out string balcao, out string atendimento);
            FinalizarComoCondicional(navegador, balcao);

            // the confirmation: the return date typed, confirmed
            string confirmacao = Aba(navegador, "/Operacoes/Atendimento/FrmCondicionalConfirmacao.aspx");
            navegador.Abrir(confirmacao);
            Assert.Null(PaginaCadastro.Falha(navegador));
            var campos = PaginaCadastro.Campos(navegador);
            // The return date is a week ahead in dd/MM/yyyy, and "value" set to "true" confirms
            // the prompt.
            campos[PaginaCadastro.Controle(navegador, "txtDataRetorno")] = DateTime.Today.AddDays(7).ToString("dd/MM/yyyy");
            campos["value"] = "true";
            navegador.Disparar(confirmacao, Gerenciador(navegador), "DirectMethod:btnConfirmar_Click", campos);
            Assert.Contains("Condicional realizado com sucesso.", navegador.Scripts);
            var condicional = Consultar($"SELECT cCondicional, Estado FROM TbOpr_Condicional WHERE cAtendimento = {atendimento}");
            Assert.Single(condicional);
            // Exactly one conditional for the service, in state 0, and the service itself moves to
            // state 16.
            Assert.EndsWith("|0", condicional[0]);
            Assert.Equal(new[] { "16" }, Consultar($"SELECT Estado FROM TbOpr_Atendimento WHERE cAtendimento = {atendimento}"));
            // the three coffees out with the customer
            Assert.Equal("7.0000|3.0000|0.0000", string.Join(";", Consultar("SELECT EstoqueAtual, CondicionalSaida, CondicionalEntrada FROM TbCad_ProdutoEstoque WHERE cProdutoEmbalagem = 200 AND cEmpresa = 1")));

            // the list: the conditional selected, "Concluir" opens its operation
            var lista = OperacoesPaginasTests.Endereco("~/Operacoes/Atendimento/FrmCondicional.aspx", PaginaCadastro.Paginas("/Operacoes/Atendimento/FrmCondicional.aspx").First().Key);
            navegador.Abrir(lista);
            Assert.Null(PaginaCadastro.Falha(navegador));
            // The row is selected by the customer's name, and "btnConfirmarDevolucao" opens the
            // operation in a new tab.
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "btnConfirmarDevolucao"), PaginaCadastro.Selecionar(navegador, "BEATRIZ CLIENTE"));
            string operacao = Aba(navegador, "/Operacoes/Atendimento/FrmCondicionalOperacao.aspx");
            navegador.Abrir(operacao);
            Assert.Null(PaginaCadastro.Falha(navegador));

            // one coffee returned, two kept
            navegador.Clicar(operacao, PaginaCadastro.Controle(navegador, "btnConfirmarProduto"), PaginaCadastro.Campos(navegador));
            Assert.Null(PaginaCadastro.Falha(navegador));
            campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtProdutoEmbalagem")] = "200";
            campos[PaginaCadastro.Controle(navegador, "txtQuantidadeConfirmacao")] = "2";
            campos[PaginaCadastro.Controle(navegador, "txtQuantidadeDevolucao")] = "1";
            // 2 kept plus 1 returned accounts for all 3 taken; the item stays unconfirmed until
            // the operation itself is confirmed.
            navegador.Clicar(operacao, PaginaCadastro.Controle(navegador, "btnConfirmarConfirmacao"), campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            Assert.Equal(new[] { "2.0000|1.0000|False" }, Consultar("SELECT QuantidadeConfirmada, QuantidadeDevolvida, IsConfirmado FROM TbOpr_CondicionalItem"));

            // the operation confirmed: the kept coffees are a new sale, the conditional concluded
            campos = PaginaCadastro.Campos(navegador);
            campos["value"] = "true";
            // "value" set to "true" confirms the operation; the answer must open a counter sale
            // tab for the new sale.
            navegador.Disparar(operacao, Gerenciador(navegador), "DirectMethod:btnConfirmar_Click", campos);
            Assert.True(navegador.Scripts.Contains("Condicional realizado com sucesso."), navegador.Scripts);
            string venda = Aba(navegador, "/Operacoes/Atendimento/FrmAtendimentoBalcao.aspx");
            // The conditional is concluded, its state moving from 0 to 1.
            Assert.Equal(new[] { "1" }, Consultar($"SELECT Estado FROM TbOpr_Condicional WHERE cAtendimento = {atendimento}"));
            // Any service numbered above the original is the new sale built from the kept items;
            // exactly one row means one new service with one item.
            var novo = Consultar($"SELECT A.cAtendimento, A.cCliente, A.Estado, I.cProdutoEmbalagem, I.Quantidade, A.ValorTotalLiquido FROM TbOpr_Atendimento A INNER JOIN TbOpr_AtendimentoItem I ON I.cAtendimento = A.cAtendimento WHERE A.cAtendimento > {atendimento}");
            Assert.Single(novo);
            // Skipping the service number, the row holds customer 8, state 1, packaging 200,
            // quantity 2 and 2 × 12.50 = 25.00.
            Assert.Equal("8|1|200|2.0000|25.00", novo[0].Substring(novo[0].IndexOf('|') + 1));
            // The opened counter sale tab must point at the new service for company 1.
            Assert.Contains("AtendimentoKeys=" + novo[0].Split('|')[0] + "|1", venda);
            // the three back from the conditional (one returned, two kept): the kept ones leave again with the new sale
            Assert.Equal("10.0000|3.0000|3.0000", string.Join(";", Consultar("SELECT EstoqueAtual, CondicionalSaida, CondicionalEntrada FROM TbCad_ProdutoEstoque WHERE cProdutoEmbalagem = 200 AND cEmpresa = 1")));
        }

        [Fact]
        public void CondicionalParaOConsumidorGeralERecusado()
        {
            // Customer 2 is the general consumer set by the ClienteConsumidorGeral preference.
            var navegador = VendaNoBalcao(7, 2, out string balcao, out string atendimento);

            FinalizarComoCondicional(navegador, balcao);

            // The refusal comes back only as a script message: no conditional row is written, and
            // the service keeps state 1.
            Assert.Contains("Não é possível efetuar um condicional para um Cliente Consumidor Padrão.", navegador.Scripts);
            Assert.Empty(Consultar($"SELECT cCondicional FROM TbOpr_Condicional WHERE cAtendimento = {atendimento}"));
            Assert.Equal(new[] { "1" }, Consultar($"SELECT Estado FROM TbOpr_Atendimento WHERE cAtendimento = {atendimento}"));
        }

        [Fact]
        public void DavDoBalcaoViraPreVendaUmaVezSo()
        {
            var navegador = VendaNoBalcao(9, 8, out string balcao, out string atendimento);
            var campos = Campos(navegador.Html);
            campos["result"] = "true";
            // Finishes the sale as a DAV, with the prompt answered yes; the DAV starts in state 0
            // and the service moves to state 11.
            navegador.Disparar(balcao, Gerenciador(navegador), "DirectMethod:btnDAV_Click", campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            Assert.Equal(new[] { "0" }, Consultar($"SELECT Estado FROM TbOpr_Dav WHERE cAtendimento = {atendimento}"));
            Assert.Equal(new[] { "11" }, Consultar($"SELECT Estado FROM TbOpr_Atendimento WHERE cAtendimento = {atendimento}"));

            // the DAVs' list: the DAV selected, "Pré-Venda" confirmed
            var lista = OperacoesPaginasTests.Endereco("~/Operacoes/Atendimento/FrmDAV.aspx", PaginaCadastro.Paginas("/Operacoes/Atendimento/FrmDAV.aspx").First().Key);
            navegador.Abrir(lista);
            Assert.Null(PaginaCadastro.Falha(navegador));
            // The DAV is selected by the customer's name, and "result" set to "true" answers the
            // pre-sale prompt.
            campos = PaginaCadastro.Selecionar(navegador, "BEATRIZ CLIENTE");
            campos["result"] = "true";
            // Kept so that the repeated request below posts to the same manager with the same
            // fields.
            string gerenciador = Gerenciador(navegador);
            navegador.Disparar(lista, gerenciador, "DirectMethod:menuPreVenda_Click", campos);
            Assert.Contains("DAV concluído em pré-venda com sucesso.", navegador.Scripts);
            var preVenda = Consultar($"SELECT cPreVenda FROM TbOpr_PreVenda WHERE cAtendimento = {atendimento}");
            Assert.Single(preVenda);
            // The DAV records state 1 and the generated pre-sale's number, and the service moves
            // to state 10.
            Assert.Equal(new[] { "1|" + preVenda[0] }, Consultar($"SELECT Estado, cPreVendaGerada FROM TbOpr_Dav WHERE cAtendimento = {atendimento}"));
            Assert.Equal(new[] { "10" }, Consultar($"SELECT Estado FROM TbOpr_Atendimento WHERE cAtendimento = {atendimento}"));

            // the same DAV once more: refused
            navegador.Disparar(lista, gerenciador, "DirectMethod:menuPreVenda_Click", campos);
            Assert.Contains("DAV já foi concluído em Pré-Venda.", navegador.Scripts);
            Assert.Single(Consultar($"SELECT cPreVenda FROM TbOpr_PreVenda WHERE cAtendimento = {atendimento}"));
        }
    }
}
