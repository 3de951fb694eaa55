/*
 * Drives a pre-sale end to end through the running site with plain HTTP posts. The constructor
 * seeds people, seller, product, price, stock, cash payment, register and parameters, and restarts
 * the site once so the company parameters are read again. PreVendaNoBalcao logs in, opens a
 * counter sale for seller 6, sets customer 10 in the database, adds two units of packaging 200 and
 * finishes it as a pre-sale. ConfirmarFaturamento selects that pre-sale on its list and asks for
 * invoicing. One test pays in cash and finalizes; the other finalizes unpaid and finds nothing
 * changed.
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
    /// The pre-sale through the started site: a counter sale (FrmAtendimentoBalcao) finished as a
    /// pre-sale is listed on the pre-sales' page (FrmPreVenda), whose "Confirmar Faturamento" opens
    /// its invoicing (FrmPreVendaConfirmarFaturamento): paid in cash (FrmAtendimentoFaturamentoDinheiro)
    /// and confirmed, it becomes a sale on the user's open register; confirmed unpaid, it is refused.
    /// </summary>
    public class PreVendaPaginasTests : IClassFixture<SiteFixture>
    {
        private const string LOGIN = "/Sistema/FrmLogin.aspx";

        private const string NOVO = "/Operacoes/Atendimento/FrmNovoAtendimento.aspx?TabId=tabPanelPrincipal";

        /// <summary>
        /// Posted-name prefix of the new-service page's controls (three master levels), put before
        /// their ids.
        /// </summary>
        private const string CAMPO = "ctl00$ctl00$ctl00$contentGenerico$contentGenerico$contentPrincipal$";

        /// <summary>
        /// Posted-name prefix of the counter page's controls (two master levels).
        /// </summary>
        private const string PAGINA = "ctl00$ctl00$contentGenerico$contentGenerico$";

        private readonly SiteFixture site;

        /// <summary>
        /// Static, so it outlives the per-test instances: the site is restarted only before the
        /// first test of the run.
        /// </summary>
        private static bool reiniciado;

        public PreVendaPaginasTests(SiteFixture site)
        {
            // Runs before every test. INSERT IGNORE keeps rows from earlier runs, while the
            // parameter rows are deleted and re-inserted so each key has exactly one value. The
            // CASE maps ClienteConsumidorGeral to '2' and TabelaPrecoPadrao to '1', and sends
            // CentroCustoVendaDinheiro through ELSE to '11'; RegistradoraPadrao points the user at
            // register 3. The seller's password is stored through EncryptUtils.Encrypt, not as
            // plain text.
            this.site = site;
            // As AtendimentoBalcaoPaginaTests: the seller (password 4321), the general consumer, a customer (released), a product with
            // its price and stock, the user's open register; the company's preferences, read when the site starts.
            Executar(
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa) VALUES (2, 'CONSUMIDOR', '', 'F'), (6, 'ANA VENDEDORA', '11144477735', 'F'), (10, 'CLARA CLIENTE', '71428793860', 'F')",
                "INSERT IGNORE INTO TbCad_PessoaFisica (cPessoa) VALUES (2), (6), (10)",
                "INSERT IGNORE INTO TbCad_Cliente (cCliente, cPessoa) VALUES (2, 2), (10, 10)",
                "INSERT IGNORE INTO TbOpr_Operacao (cOperacao, cEmpresa, cUsuario, Descricao, Data, Hora) VALUES (9170, 1, 1, 'Liberação de Cliente', CURDATE(), CURTIME())",
                "INSERT IGNORE INTO TbOpr_ClienteBloqueioLiberacao (cOperacao, cEmpresa, cCliente, Bloqueado) VALUES (9170, 1, 10, 0)",
                "INSERT IGNORE INTO TbCad_Vendedor (cVendedor, cEmpresa, cPessoa, cUsuario, Senha) VALUES (6, 1, 6, 1, '" + Veltatec.Base.Utils.EncryptUtils.Encrypt("4321") + "')",
                "INSERT IGNORE INTO TbCad_FinanceiroCentroCusto (cCentroCusto, Descricao) VALUES (11, 'RECEBIMENTOS')",
                "INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao, Ativo) VALUES (20, 'CAFE 500G', 1)",
                "INSERT IGNORE INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, Descricao, Ean, QtdeEmbalagem, Fator) VALUES (200, 20, 'CAFE 500G', '7890000000200', 1, 100)",
                "INSERT IGNORE INTO TbCad_ProdutoEstoque (cProdutoEmbalagem, cEmpresa, EstoqueInicial, EstoqueAtual) VALUES (200, 1, 10, 10)",
                "INSERT IGNORE INTO TbCad_TabelaPreco (cTabelaPreco, Descricao) VALUES (1, 'VAREJO')",
                "INSERT IGNORE INTO TbCad_FormacaoPreco (cTabelaPreco, cProdutoEmbalagem, PrecoVenda) VALUES (1, 200, 12.50)",
                "INSERT IGNORE INTO TbCad_FinanceiroMeioPagamento (cMeioPagamento, Descricao, Dinheiro, Prazo) VALUES (1, 'DINHEIRO', 1, 0)",
                "INSERT IGNORE INTO TbCad_FinanceiroFormaPagamento (cFormaPagamento, cMeioPagamento, Descricao, QtdeParcelas, DiasEntreParcelas, UsaMaxParcelas, Compra) VALUES (1, 1, 'A VISTA', 1, 0, 0, 1)",
                "INSERT IGNORE INTO TbCad_FinanceiroRegistradora (cRegistradora, cEmpresa, Descricao, IsPDV, Ativo) VALUES (3, 1, 'CAIXA BALCAO', 0, 1)",
                "INSERT IGNORE INTO TbOpr_FinanceiroRegistradoraAbertura (cRegistradoraAbertura, cRegistradora, SaldoInicial, cUsuarioAbertura, DataAbertura, HoraAbertura, IsEncerrada) VALUES (30, 3, 0, 1, CURDATE(), CURTIME(), 0)",
                "DELETE C FROM TbCad_UsuarioParametroConfig C INNER JOIN TbSys_UsuarioParametro P ON P.cUsuarioParametro = C.cUsuarioParametro WHERE C.cUsuario = 1 AND P.`Key` IN ('RegistradoraPadrao', 'AtendimentoVendedor')",
                "INSERT INTO TbCad_UsuarioParametroConfig (cUsuarioParametro, cUsuario, cEmpresa, Value) SELECT cUsuarioParametro, 1, 1, '3' FROM TbSys_UsuarioParametro WHERE `Key` = 'RegistradoraPadrao'",
                "DELETE C FROM TbCad_EmpresaParametroConfig C INNER JOIN TbSys_EmpresaParametro P ON P.cEmpresaParametro = C.cEmpresaParametro WHERE C.cEmpresa = 1 AND P.`Key` IN ('ClienteConsumidorGeral', 'TabelaPrecoPadrao', 'CentroCustoVendaDinheiro')",
                "INSERT INTO TbCad_EmpresaParametroConfig (cEmpresaParametro, cEmpresa, Value) SELECT cEmpresaParametro, 1, CASE `Key` WHEN 'ClienteConsumidorGeral' THEN '2' WHEN 'TabelaPrecoPadrao' THEN '1' ELSE '11' END " +
                "FROM TbSys_EmpresaParametro WHERE `Key` IN ('ClienteConsumidorGeral', 'TabelaPrecoPadrao', 'CentroCustoVendaDinheiro')");
            // The restart makes the site read the company parameters just written.
            if (!reiniciado)
                site.Reiniciar();
            reiniciado = true;
        }

        private static void Executar(params string[] statements)
        {
            // Both SET statements run first on the same connection, so they apply to every seed
            // statement and end with the connection. An empty sql_mode turns off strict mode,
            // letting inserts that omit columns take implicit defaults. foreign_key_checks = 0
            // lets rows refer to rows not yet present.
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Database={SiteFixture.DATABASE};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            {
                connection.Open();
                foreach (var sql in new[] { "SET SESSION sql_mode = ''", "SET SESSION foreign_key_checks = 0" }.Concat(statements))
                    using (var command = new MySqlCommand(sql, connection))
                        command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Each row becomes its column values joined by "|", formatted with the invariant culture.
        /// A quantity reads "2.0000", a boolean "True", and NULL an empty string.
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

        private static Dictionary<string, string> Campos(string html)
        {
            // Collects every text input's name and HTML-decoded value, so a postback carries the
            // page's current fields. The pattern needs the attributes in the order id, type, name,
            // value. Grouping by name keeps the first of any repeated name, which ToDictionary
            // would otherwise reject.
            return Regex.Matches(html, "<input id=\"[^\"]*\" type=\"text\" name=\"([^\"]+)\" value=\"([^\"]*)\"")
                .Cast<Match>().GroupBy(m => m.Groups[1].Value)
                .ToDictionary(g => g.Key, g => WebUtility.HtmlDecode(g.First().Groups[2].Value));
        }

        private static string Gerenciador(Navegador navegador)
        {
            // Direct methods are posted to the page's resource manager. Its prefix is the first
            // name ending in "$contentResourceManager$", and the control id is appended to it.
            // With no such name only the id remains.
            return Regex.Match(navegador.Html, @"ctl00[\w$]*\$contentResourceManager\$").Value + "resourceManagerGenericoBase";
        }

        /// <summary>The page answered without an error (its status or message otherwise, whole).</summary>
        private static void Aberta(Navegador navegador)
        {
            // PaginaCadastro.Falha gives null when the answer holds no error.
            string falha = PaginaCadastro.Falha(navegador);
            Assert.True(falha == null, falha);
        }

        /// <summary>The page a tab opened by the answer shows (its path on the site).</summary>
        private static string Aba(Navegador navegador, string pagina)
        {
            // Finds an absolute URL in the answer that contains the given path, and returns the
            // path and query after the host, HTML-decoded.
            var aba = Regex.Match(navegador.Html, "https?://[^/'\"]*(" + Regex.Escape(pagina) + "[^'\"]*)");
            Assert.True(aba.Success, pagina + " is opened: " + navegador.Scripts + PaginaCadastro.Falha(navegador));
            return WebUtility.HtmlDecode(aba.Groups[1].Value);
        }

        /// <summary>
        /// A counter sale of two coffees for the customer, started for the seller behind the login and
        /// finished as a pre-sale (its button's confirmation answered yes).
        /// </summary>
        private Navegador PreVendaNoBalcao(out string atendimento)
        {
            var navegador = new Navegador(site.Url);
            navegador.Abrir(LOGIN);
            navegador.Clicar(LOGIN, "btnEntrar", new Dictionary<string, string> { ["txtLogin"] = SiteFixture.LOGIN, ["txtSenha"] = SiteFixture.SENHA });
            Assert.Equal(HttpStatusCode.Found, navegador.Status);
            // The new-service page, confirmed for seller 6 with its password, starts the service.
            navegador.Abrir(NOVO);
            navegador.Clicar(NOVO, CAMPO + "btnConfirmarAcesso", new Dictionary<string, string> { [CAMPO + "txtVendedor"] = "6", [CAMPO + "txtSenha"] = "4321" });
            // The newest service of seller 6 is taken as the one just started, since earlier tests
            // leave older ones.
            atendimento = Consultar("SELECT MAX(cAtendimento) FROM TbOpr_Atendimento WHERE cVendedor = 6")[0];
            // the customer chosen at the counter
            Executar($"UPDATE TbOpr_Atendimento SET cCliente = 10 WHERE cAtendimento = {atendimento}");
            // The counter page's address, carrying the service's keys and the tab the start opens
            // it in.
            string balcao = $"/Operacoes/Atendimento/FrmAtendimentoBalcao.aspx?AtendimentoKeys={atendimento}|1|&TabId=parent.tabPanelPrincipal&MenuId=";
            navegador.Abrir(balcao);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            // The current fields go back with the grid's selected row.
            var linha = Campos(navegador.Html);
            linha[PAGINA + "gridProdutos$rowSelectionModelGridPanel_gridPanelConsultaControl"] = "1|1|200";
            // The double-click on the row fills the item fields posted next.
            navegador.Disparar(balcao, PAGINA + "gridProdutos$gridPanelConsultaControl", "RowDblClick", linha);
            var item = Campos(navegador.Html);
            // Prices use a decimal comma: 2 x 12,50 gives the net 25,00.
            item[PAGINA + "txtProdutoPrecoTabela"] = item[PAGINA + "txtProdutoPreco"] = "12,50";
            item[PAGINA + "txtProdutoQuantidade"] = "2";
            item[PAGINA + "txtProdutoPrecoLiquido"] = "25,00";
            navegador.Disparar(balcao, PAGINA + "btnConfirmarProduto", "Click", item);
            // One item row of packaging 200, its quantity stored with four decimals.
            Assert.Equal(new[] { "200|2.0000" }, Consultar($"SELECT cProdutoEmbalagem, Quantidade FROM TbOpr_AtendimentoItem WHERE cAtendimento = {atendimento}"));

            // Reopened so the pre-sale click posts the page as it stands after the item.
            navegador.Abrir(balcao);
            var campos = Campos(navegador.Html);
            // "result" = "true" answers the button's confirmation with yes before
            // btnPreVenda_Click runs.
            campos["result"] = "true";
            navegador.Disparar(balcao, Gerenciador(navegador), "DirectMethod:btnPreVenda_Click", campos);
            Assert.Contains("Pré-Venda gerada com sucesso.", navegador.Scripts);
            return navegador;
        }

        /// <summary>The pre-sales' list with the customer's pre-sale selected, "Confirmar Faturamento" clicked.</summary>
        private static void ConfirmarFaturamento(Navegador navegador)
        {
            // The list's address is built as its menu tab builds it, from its catalogue PageId.
            var lista = OperacoesPaginasTests.Endereco("~/Operacoes/Atendimento/FrmPreVenda.aspx", PaginaCadastro.Paginas("/Operacoes/Atendimento/FrmPreVenda.aspx").First().Key);
            navegador.Abrir(lista);
            Aberta(navegador);
            // The row is selected by the customer's name, and the menu item's click is posted with
            // it.
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "menuConfirmarFaturamento"), PaginaCadastro.Selecionar(navegador, "CLARA CLIENTE"));
        }

        [Fact]
        public void PreVendaDoBalcaoFaturadaEmDinheiroViraVenda()
        {
            var navegador = PreVendaNoBalcao(out string atendimento);
            // Exactly one pre-sale for the service, in state 0 (its row ends in "|0").
            var preVenda = Consultar($"SELECT cPreVenda, Estado FROM TbOpr_PreVenda WHERE cAtendimento = {atendimento}");
            Assert.Single(preVenda);
            Assert.EndsWith("|0", preVenda[0]);
            // Once finished as a pre-sale, the service is in state 10.
            Assert.Equal(new[] { "10" }, Consultar($"SELECT Estado FROM TbOpr_Atendimento WHERE cAtendimento = {atendimento}"));

            ConfirmarFaturamento(navegador);
            // The invoicing page is reached only through the tab the answer opens.
            string faturamento = Aba(navegador, "/Operacoes/Atendimento/Faturamento/FrmPreVendaConfirmarFaturamento.aspx");
            navegador.Abrir(faturamento);
            Aberta(navegador);

            // paid in cash: the payment's button loads the cash page into the payment panel, where the amount is confirmed
            navegador.Disparar(faturamento, PaginaCadastro.Controle(navegador, "btnDinheiro"), "Click", PaginaCadastro.Campos(navegador));
            Aberta(navegador);
            // The cash page's path is taken from the .load({"url":…}) call in the answer, from
            // FrmAtendimentoFaturamentoDinheiro.aspx on.
            string dinheiro = Regex.Match(navegador.Html, "\\.load\\(\\{\"url\":\"[^\"]*?(/Operacoes/Atendimento/Faturamento/FrmAtendimentoFaturamentoDinheiro\\.aspx[^\"]*)\"").Groups[1].Value;
            navegador.Abrir(dinheiro);
            Aberta(navegador);
            var valor = PaginaCadastro.Campos(navegador);
            // 25,00 matches the service's total of 2 x 12,50.
            valor[PaginaCadastro.Controle(navegador, "txtValor")] = "25,00";
            navegador.Disparar(dinheiro, PaginaCadastro.Controle(navegador, "btnConfirmar"), "Click", valor);
            Aberta(navegador);
            // One invoicing row of type 1, paid 25.00 against 25.00 due, and confirmed.
            Assert.Equal(new[] { "1|25.00|25.00|True" }, Consultar($"SELECT Tipo, ValorPago, ValorFatura, IsConfirmado FROM TbOpr_AtendimentoFaturamento WHERE cAtendimento = {atendimento}"));

            // the invoicing confirmed: its button's confirmation calls the finishing control's direct method
            navegador.Abrir(faturamento);
            var fim = PaginaCadastro.Campos(navegador);
            fim["value"] = "true";
            navegador.Disparar(faturamento, Gerenciador(navegador), "DirectMethod:FinalizarPedidoVenda", fim);
            Aberta(navegador);
            // The pre-sale key is the first field of the row read earlier.
            string cPreVenda = preVenda[0].Split('|')[0];
            // Exactly one sale for the service, in state 0, on register opening 30 (the user's
            // open register), recording the pre-sale as its origin.
            Assert.Single(Consultar($"SELECT cVenda FROM TbOpr_Venda WHERE cAtendimento = {atendimento} AND Estado = 0 AND cRegistradoraAbertura = 30 AND cPreVendaOrigem = {cPreVenda}"));
            Assert.Equal(new[] { "15" }, Consultar($"SELECT Estado FROM TbOpr_Atendimento WHERE cAtendimento = {atendimento}"));
            Assert.Equal(new[] { "3" }, Consultar($"SELECT Estado FROM TbOpr_PreVenda WHERE cPreVenda = {cPreVenda}"));
            Assert.Equal(new[] { "True" }, Consultar($"SELECT IsGerado FROM TbOpr_AtendimentoFaturamento WHERE cAtendimento = {atendimento}"));
            // Contains rather than Equal, because register opening 30 keeps movements from other
            // runs.
            Assert.Contains("25.00", Consultar("SELECT Credito FROM TbOpr_FinanceiroRegistradoraMovimentacaoEspecie WHERE cRegistradoraAbertura = 30"));
        }

        [Fact]
        public void PreVendaSemPagamentoNaoEFaturada()
        {
            var navegador = PreVendaNoBalcao(out string atendimento);
            ConfirmarFaturamento(navegador);
            string faturamento = Aba(navegador, "/Operacoes/Atendimento/Faturamento/FrmPreVendaConfirmarFaturamento.aspx");
            navegador.Abrir(faturamento);
            Aberta(navegador);

            var fim = PaginaCadastro.Campos(navegador);
            fim["value"] = "true";
            navegador.Disparar(faturamento, Gerenciador(navegador), "DirectMethod:FinalizarPedidoVenda", fim);

            // With nothing paid, the service's and the invoicing's totals differ, and the page
            // refuses with this message.
            Assert.Contains("Não é possível finalizar o atendimento com divergência nos valores do atendimento e do faturamento.", navegador.Scripts);
            // The refusal leaves no sale, the pre-sale in state 0 and the service in state 10.
            Assert.Empty(Consultar($"SELECT cVenda FROM TbOpr_Venda WHERE cAtendimento = {atendimento}"));
            Assert.Equal(new[] { "0" }, Consultar($"SELECT Estado FROM TbOpr_PreVenda WHERE cAtendimento = {atendimento}"));
            Assert.Equal(new[] { "10" }, Consultar($"SELECT Estado FROM TbOpr_Atendimento WHERE cAtendimento = {atendimento}"));
        }
    }
}
