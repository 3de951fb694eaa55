/*
 * Tests that drive the running site through a Navegador over HTTP, the way a browser posts forms
 * and DirectMethod calls, and then check the outcome straight in the MariaDB database. Each
 * instance's constructor first seeds the shared rows: a product, price, stock, register, tax rule,
 * sellers and customers. RetiradaDaVenda then carries a counter sale from login to an open
 * withdrawal window. It returns the Navegador and that window's address, which Retirar and the
 * later DirectMethod posts need, so it must run first. Executar and Consultar each open their own
 * connection, so nothing they do is held open between calls.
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
    /// The items a customer picks up later through the started site: a counter sale finished "À Retirar"
    /// (FrmAtendimentoBalcao) leaves its items to be withdrawn; on the list of customers with items to
    /// withdraw (FrmRetirarItem) the customer's "Retirar Itens" opens the withdrawal (FrmRetirarItemOperacao),
    /// where part of them is withdrawn and the withdrawal confirmed; the customer's detailed movements
    /// (FrmRetirarItemDetalhe) show the sale's entry and the withdrawal. More than remains is refused.
    /// </summary>
    public class RetirarItemPaginasTests : IClassFixture<SiteFixture>
    {
        private const string LOGIN = "/Sistema/FrmLogin.aspx";

        /// <summary>
        /// Confirming a seller's access on this page creates the service that RetiradaDaVenda then
        /// finds as that seller's highest cAtendimento.
        /// </summary>
        private const string NOVO = "/Operacoes/Atendimento/FrmNovoAtendimento.aspx?TabId=tabPanelPrincipal";

        /// <summary>
        /// Prefix prepended to control ids on the NOVO page, so that posted names match the names
        /// the server reads back.
        /// </summary>
        private const string CAMPO = "ctl00$ctl00$ctl00$contentGenerico$contentGenerico$contentPrincipal$";

        /// <summary>
        /// Prefix for controls on the counter sale page and its cash window; it is two naming
        /// levels shorter than CAMPO.
        /// </summary>
        private const string PAGINA = "ctl00$ctl00$contentGenerico$contentGenerico$";

        private readonly SiteFixture site;

        /// <summary>
        /// Static, so it outlives the per-test instance: only the first constructor in the process
        /// restarts the site, and later ones skip the restart.
        /// </summary>
        private static bool reiniciado;

        public RetirarItemPaginasTests(SiteFixture site)
        {
            this.site = site;
            // As AtendimentoBalcaoPaginaTests: the sellers (password 4321), the general consumer, a product (its unit, NCM and tax rule,
            // which the sale's items are read with, and without which its taxes are not calculated) with its price and stock, the user's open register, the company's preferences; and two customers of their own.
            string senha = Veltatec.Base.Utils.EncryptUtils.Encrypt("4321");
            // Every statement runs in order on one connection. INSERT IGNORE leaves rows from
            // earlier runs as they are, so reruns do not fail on keys, but they also do not update
            // changed values. The DELETE and INSERT pairs replace the user's and the company's
            // settings outright. The CASE maps ClienteConsumidorGeral to '2', TabelaPrecoPadrao to
            // '1', and the remaining key, CentroCustoVendaDinheiro, to '11'. AtendimentoVendedor
            // is only deleted, so user 1 is left with no setting for it.
            Executar(
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa) VALUES (2, 'CONSUMIDOR', '', 'F'), (11, 'LIA VENDEDORA', '11144477735', 'F'), (12, 'TEO VENDEDOR', '39053344705', 'F'), (13, 'CARLOS RETIRA', '52998224725', 'F'), (14, 'DORA RETIRA', '15350946056', 'F')",
                "INSERT IGNORE INTO TbCad_PessoaFisica (cPessoa) VALUES (2), (11), (12), (13), (14)",
                "INSERT IGNORE INTO TbCad_Cliente (cCliente, cPessoa) VALUES (2, 2), (13, 13), (14, 14)",
                $"INSERT IGNORE INTO TbCad_Vendedor (cVendedor, cEmpresa, cPessoa, cUsuario, Senha) VALUES (11, 1, 11, 1, '{senha}'), (12, 1, 12, 1, '{senha}')",
                "INSERT IGNORE INTO TbCad_FinanceiroCentroCusto (cCentroCusto, Descricao) VALUES (11, 'RECEBIMENTOS')",
                "INSERT IGNORE INTO TbCad_EFD_NCM (cNCM) VALUES (1)",
                "INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao, Ativo, cNCM) VALUES (20, 'CAFE 500G', 1, 1)",
                "INSERT IGNORE INTO TbCad_ProdutoUnidade (cProdutoUnidade, Descricao, Sigla) VALUES (90, 'UNIDADE', 'UN')",
                // the tax rule with the CFOPs and CSTs it is read with (TributacaoBusiness.RegraTributariaExpressionList) when the sale's taxes are calculated
                "INSERT IGNORE INTO TbCad_EFD_CFOP (cCfop, Descricao, IsEntrada, IsForaUF) VALUES (1102, 'COMPRA PARA COMERCIALIZACAO', 1, 0), (5102, 'VENDA DE MERCADORIA', 0, 0), (6102, 'VENDA DE MERCADORIA FORA DO ESTADO', 0, 1)",
                "INSERT IGNORE INTO TbCad_EFD_CST_ICMS (cCstIcms, Descricao, IsTributada, Data) VALUES ('00', 'TRIBUTADA INTEGRALMENTE', 1, NOW())",
                "INSERT IGNORE INTO TbCad_EFD_CST_PIS (cCstPis, Descricao, IsEntrada, IsTributada, Data) VALUES ('01', 'TRIBUTAVEL', 0, 1, NOW()), ('50', 'CREDITO', 1, 1, NOW())",
                "INSERT IGNORE INTO TbCad_EFD_CST_COFINS (cCstCofins, Descricao, IsEntrada, IsTributada, Data) VALUES ('01', 'TRIBUTAVEL', 0, 1, NOW()), ('50', 'CREDITO', 1, 1, NOW())",
                "INSERT IGNORE INTO TbCad_EFD_CST_IPI (cCstIpi, Descricao, IsEntrada, IsTributada, Data) VALUES ('49', 'OUTRAS ENTRADAS', 1, 0, NOW()), ('99', 'OUTRAS SAIDAS', 0, 0, NOW())",
                "INSERT IGNORE INTO TbCad_RegraTributaria (cRegraTributaria, cEmpresa, Descricao, DataUltimaAlteracao, cCfopEntrada, cCfopSaida, cCfopSaidaFora, cCstIcmsSaida, cCstIcmsSaidaFora, " +
                "cCstPisEntrada, cCstPisSaida, cCstPisSaidaFora, cCstCofinsEntrada, cCstCofinsSaida, cCstCofinsSaidaFora, cCstIpiEntrada, cCstIpiSaida, cCstIpiSaidaFora) " +
                "VALUES (50, 1, 'TRIBUTADO', NOW(), 1102, 5102, 6102, '00', '00', '50', '01', '01', '50', '01', '01', '49', '99', '99')",
                "INSERT IGNORE INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, cProdutoUnidade, cRegraTributaria, Descricao, Ean, QtdeEmbalagem, Fator) VALUES (200, 20, 90, 50, 'CAFE 500G', '7890000000200', 1, 100)",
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
            // The restart comes after the seeding, so it happens with the rows already in place;
            // the flag is set either way.
            if (!reiniciado)
                site.Reiniciar();
            reiniciado = true;
        }

        /// <summary>
        /// Runs without a transaction: a failing statement throws and leaves the earlier statements
        /// applied.
        /// </summary>
        private static void Executar(params string[] statements)
        {
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Database={SiteFixture.DATABASE};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            {
                connection.Open();
                // The two SET SESSION lines are prepended because they affect only this
                // connection. They let seed rows omit columns and point at rows that do not exist.
                foreach (var sql in new[] { "SET SESSION sql_mode = ''", "SET SESSION foreign_key_checks = 0" }.Concat(statements))
                    using (var command = new MySqlCommand(sql, connection))
                        command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns one string per row, with the columns joined by "|" and formatted in the
        /// invariant culture. Decimals therefore read "3.0000", booleans read "True" and NULL reads
        /// as empty, so Estado 1 with a null Numero gives "1|".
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
            // Matches only text inputs whose attributes appear in exactly this order: id, type,
            // name, value. Hidden inputs and checkboxes are not collected. When a name repeats,
            // its first value wins, and values are HTML-decoded.
            return Regex.Matches(html, "<input id=\"[^\"]*\" type=\"text\" name=\"([^\"]+)\" value=\"([^\"]*)\"")
                .Cast<Match>().GroupBy(m => m.Groups[1].Value)
                .ToDictionary(g => g.Key, g => WebUtility.HtmlDecode(g.First().Groups[2].Value));
        }

        private static string Gerenciador(Navegador navegador)
        {
            // Finds the naming prefix ending in "$contentResourceManager$" and appends the
            // manager's id to build the target of DirectMethod posts. With no match, only
            // "resourceManagerGenericoBase" is returned.
            return Regex.Match(navegador.Html, @"ctl00[\w$]*\$contentResourceManager\$").Value + "resourceManagerGenericoBase";
        }

        /// <summary>
        /// A counter sale of three coffees for the customer, "À Retirar", paid in cash and finished as a sales
        /// order (as AtendimentoBalcaoPaginaTests); then the customer's withdrawal opened from the list of
        /// customers with items to withdraw.
        /// </summary>
        private Navegador RetiradaDaVenda(int vendedor, int cliente, string nome, out string operacao)
        {
            var navegador = new Navegador(site.Url);
            navegador.Abrir(LOGIN);
            // A successful login answers with a redirect (302 Found), which is checked before
            // anything else.
            navegador.Clicar(LOGIN, "btnEntrar", new Dictionary<string, string> { ["txtLogin"] = SiteFixture.LOGIN, ["txtSenha"] = SiteFixture.SENHA });
            Assert.Equal(HttpStatusCode.Found, navegador.Status);
            navegador.Abrir(NOVO);
            // The seller number and password 4321 come from the constructor's seed.
            navegador.Clicar(NOVO, CAMPO + "btnConfirmarAcesso", new Dictionary<string, string> { [CAMPO + "txtVendedor"] = vendedor.ToString(), [CAMPO + "txtSenha"] = "4321" });
            // The newest service of this seller. The two sale tests use sellers 11 and 12, so each
            // finds its own service.
            string atendimento = Consultar("SELECT MAX(cAtendimento) FROM TbOpr_Atendimento WHERE cVendedor = " + vendedor)[0];
            string balcao = $"/Operacoes/Atendimento/FrmAtendimentoBalcao.aspx?AtendimentoKeys={atendimento}|1|&TabId=parent.tabPanelPrincipal&MenuId=";
            navegador.Abrir(balcao);
            var linha = Campos(navegador.Html);
            // The grid selection whose key ends in packaging 200; the double click fills the item
            // fields from it.
            linha[PAGINA + "gridProdutos$rowSelectionModelGridPanel_gridPanelConsultaControl"] = "1|1|200";
            navegador.Disparar(balcao, PAGINA + "gridProdutos$gridPanelConsultaControl", "RowDblClick", linha);
            var item = Campos(navegador.Html);
            // Amounts use a comma as the decimal separator, as the page shows them: 3 × 12,50 =
            // 37,50.
            item[PAGINA + "txtProdutoPrecoTabela"] = item[PAGINA + "txtProdutoPreco"] = "12,50";
            item[PAGINA + "txtProdutoQuantidade"] = "3";
            item[PAGINA + "txtProdutoPrecoLiquido"] = "37,50";
            navegador.Disparar(balcao, PAGINA + "btnConfirmarProduto", "Click", item);
            // Exactly one item row is expected: packaging 200, quantity 3.
            Assert.Equal(new[] { "200|3.0000" }, Consultar($"SELECT cProdutoEmbalagem, Quantidade FROM TbOpr_AtendimentoItem WHERE cAtendimento = {atendimento}"));
            // the customer chosen at the counter; "À Retirar" ticked there (the box posted with the page)
            Executar($"UPDATE TbOpr_Atendimento SET cCliente = {cliente} WHERE cAtendimento = {atendimento}");
            // Campos skips checkboxes, so the ticked box is added by hand as "on". It must be
            // posted again when the sale is finished, because each postback sends the form anew.
            string retirar = PaginaCadastro.Controle(navegador, "chkRetirarItem");
            var pagamento = Campos(navegador.Html);
            pagamento[retirar] = "on";
            navegador.Disparar(balcao, PAGINA + "ucAtendimentoFaturamento$btnDinheiro", "Click", pagamento);
            // Takes the cash window's relative path from the script that loads it; if nothing
            // matches, the path is empty.
            string dinheiro = Regex.Match(navegador.Html, "\\.load\\(\\{\"url\":\"[^\"]*?(/Operacoes/Atendimento/Faturamento/FrmAtendimentoFaturamentoDinheiro\\.aspx[^\"]*)\"").Groups[1].Value;
            navegador.Abrir(dinheiro);
            var valor = Campos(navegador.Html);
            // Pays exactly the sale's total.
            valor[PAGINA + "txtValor"] = "37,50";
            navegador.Disparar(dinheiro, PAGINA + "btnConfirmar", "Click", valor);
            // Reopened after payment so that the finishing post carries the page's current fields.
            navegador.Abrir(balcao);
            var fim = Campos(navegador.Html);
            fim["value"] = "true";
            fim[retirar] = "on";
            // The finish is a DirectMethod on the resource manager and not a button postback.
            navegador.Disparar(balcao, "ctl00$ctl00$contentResourceManager$resourceManagerGenericoBase", "DirectMethod:FinalizarPedidoVenda", fim);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            // Expects IsRetirarItem True and Estado 15. On failure, the message lists the page's
            // unescaped alert(...) calls.
            Assert.True(new[] { "True|15" }.SequenceEqual(Consultar($"SELECT IsRetirarItem, Estado FROM TbOpr_Atendimento WHERE cAtendimento = {atendimento}")), string.Join("\n", Regex.Matches(navegador.Html, @"alert\([^;]*\);").Cast<Match>().Select(x => Regex.Unescape(x.Value))));
            // the sale leaves its coffees to be withdrawn by the customer
            string venda = Consultar($"SELECT cVenda FROM TbOpr_Venda WHERE cAtendimento = {atendimento}").Single();
            // The sale leaves one row for the customer: packaging 200, quantity 3, Estado 0, with
            // IsCredito True marking the quantity the customer may withdraw.
            Assert.Equal(new[] { $"{cliente}|200|3.0000|0|True" }, Consultar($"SELECT cPessoa, cProdutoEmbalagem, Quantidade, Estado, IsCredito FROM TbOpr_RetirarOperacaoItem WHERE cVenda = {venda}"));

            // the list: the customer selected, "Retirar Itens" opens the withdrawal
            string lista = Lista();
            navegador.Abrir(lista);
            // Falha returns null when the page shows no failure.
            Assert.Null(PaginaCadastro.Falha(navegador));
            // Selecionar gives the fields with the customer's row selected by name, and the
            // "Retirar Itens" menu entry is clicked with them.
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "menuRetirar"), PaginaCadastro.Selecionar(navegador, nome));
            // The window's address appears as an absolute URL; the group keeps only the path and
            // query.
            var aba = Regex.Match(navegador.Html, "https?://[^/'\"]*(/Operacoes/RetirarItem/FrmRetirarItemOperacao\\.aspx[^'\"]*)");
            Assert.True(aba.Success, "the withdrawal is opened: " + navegador.Scripts + PaginaCadastro.Falha(navegador));
            // HtmlDecode turns &amp; back into & before the address is reused.
            operacao = WebUtility.HtmlDecode(aba.Groups[1].Value);
            navegador.Abrir(operacao);
            Assert.Null(PaginaCadastro.Falha(navegador));
            return navegador;
        }

        /// <summary>The list of customers with items to withdraw, as its menu entry opens it.</summary>
        private static string Lista()
        {
            // Combines the page's path with the key of the first entry PaginaCadastro.Paginas
            // lists for it.
            return OperacoesPaginasTests.Endereco("~/Operacoes/RetirarItem/FrmRetirarItem.aspx", PaginaCadastro.Paginas("/Operacoes/RetirarItem/FrmRetirarItem.aspx").First().Key);
        }

        /// <summary>The withdrawal window's product and quantity confirmed.</summary>
        private static void Retirar(Navegador navegador, string operacao, string quantidade)
        {
            // The fields are read from the current window, so this needs the page RetiradaDaVenda
            // or an earlier Retirar left open.
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtProdutoEmbalagem")] = "200";
            campos[PaginaCadastro.Controle(navegador, "txtQuantidadeRetirada")] = quantidade;
            navegador.Clicar(operacao, PaginaCadastro.Controle(navegador, "btnConfirmarRetirada"), campos);
        }

        [Fact]
        public void VendaARetirarTemParteRetiradaEConfirmada()
        {
            // Seller 11, customer 13: three coffees become available to withdraw.
            var navegador = RetiradaDaVenda(11, 13, "CARLOS RETIRA", out string operacao);

            // two of the three coffees withdrawn in the open withdrawal
            Retirar(navegador, operacao, "2");
            Assert.Null(PaginaCadastro.Falha(navegador));
            // Only the withdrawal's own row is expected. It holds quantity 2, Estado 1 and
            // IsCredito False, a debit, while its operation is still in Estado 0 and unconfirmed.
            Assert.Equal(new[] { "200|2.0000|1|False|0|False" }, Consultar("SELECT I.cProdutoEmbalagem, I.Quantidade, I.Estado, I.IsCredito, O.Estado, O.IsConfirmado FROM TbOpr_RetirarOperacaoItem I " +
                "INNER JOIN TbOpr_RetirarOperacao O ON O.cRetirarOperacao = I.cRetirarOperacao WHERE I.cPessoa = 13"));

            // the withdrawal confirmed: one coffee remains to be withdrawn
            var campos = PaginaCadastro.Campos(navegador);
            // "result" true answers the confirmation the DirectMethod is posted with.
            campos["result"] = "true";
            navegador.Disparar(operacao, Gerenciador(navegador), "DirectMethod:btnConfirmar_Click", campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            // Once confirmed, the operation reads Estado 1 and IsConfirmado True.
            Assert.Equal(new[] { "1|True" }, Consultar("SELECT Estado, IsConfirmado FROM TbOpr_RetirarOperacao WHERE cPessoa = 13"));
            // The view balances the entries against the withdrawals: 3 in − 2 out = 1 remaining,
            // so IsConcluido stays 0.
            Assert.Equal(new[] { "3.0000|2.0000|1.0000|0" }, Consultar("SELECT QuantidadeEntrada, QuantidadeSaida, QuantidadeRestante, IsConcluido FROM VwOpr_RetirarOperacaoItemControle WHERE cPessoa = 13"));

            // the customer's detailed movements (FrmRetirarItemDetalhe, from the list): the sale's entry and the withdrawal
            string lista = Lista();
            navegador.Abrir(lista);
            // "Detalhar Movimentação" is chosen from the list with the customer selected, as at
            // 229.
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "menuDetalharMovimentacao"), PaginaCadastro.Selecionar(navegador, "CARLOS RETIRA"));
            var detalhe = Regex.Match(navegador.Html, "(/Operacoes/RetirarItem/FrmRetirarItemDetalhe\\.aspx[^'\"]*)");
            Assert.True(detalhe.Success, navegador.Scripts + PaginaCadastro.Falha(navegador));
            navegador.Abrir(WebUtility.HtmlDecode(detalhe.Groups[1].Value));
            Assert.Null(PaginaCadastro.Falha(navegador));
            // The grid data sits in script text; Regex.Unescape undoes its escapes so that the
            // quoted markup can be matched.
            string linhas = Regex.Unescape(navegador.Html);
            // The sale's entry of 3,00 shows in blue, its seller as "VENDEDOR [11]". The
            // withdrawal of -2,00 shows in red, made by "USUÁRIO [1]".
            Assert.Contains("'color: blue; float: right; font-weight:bold;'>3,00</div></span>',5:", linhas);
            Assert.Contains("VENDEDOR [11]", linhas);
            Assert.Contains("'color: red; float: right; font-weight:bold;'>-2,00</div></span>',5:", linhas);
            Assert.Contains("USUÁRIO [1]", linhas);
        }

        [Fact]
        public void MovimentacaoDePessoaSemCadastroDeClienteMostraSoOsItensDela()
        {
            // EVA has items to withdraw but no customer register; IVO, another person, has his own
            // (each entered in a withdrawal operation of the user).
            Executar("INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa) VALUES (15, 'EVA SEM CADASTRO', '71428793860', 'F'), (16, 'IVO OUTRO', '86288366757', 'F')",
                "INSERT IGNORE INTO TbCad_PessoaFisica (cPessoa) VALUES (15), (16)",
                "DELETE FROM TbCad_Cliente WHERE cPessoa = 15",
                "DELETE FROM TbOpr_RetirarOperacaoItem WHERE cPessoa IN (15, 16)",
                "DELETE FROM TbOpr_RetirarOperacao WHERE cPessoa IN (15, 16)",
                "INSERT IGNORE INTO TbOpr_Operacao (cOperacao, cEmpresa, cUsuario, Descricao, Data, Hora) VALUES (9501, 1, 1, 'RETIRADA', NOW(), CURTIME())",
                "INSERT INTO TbOpr_RetirarOperacao (cRetirarOperacao, cEmpresa, cPessoa, cOperacao, Data, cUsuario, Estado, IsConfirmado) VALUES (9501, 1, 15, 9501, NOW(), 1, 0, 0), (9502, 1, 16, 9501, NOW(), 1, 0, 0)",
                "INSERT INTO TbOpr_RetirarOperacaoItem (cRetirarOperacaoItem, cEmpresa, cPessoa, cRetirarOperacao, cProdutoEmbalagem, Quantidade, Estado, IsCredito) VALUES (9501, 1, 15, 9501, 200, 4, 0, 1), (9502, 1, 16, 9502, 200, 7, 0, 1)");
            // The rows are written straight to the database, so this test needs only a logged-in
            // session and no sale.
            var navegador = OperacoesPaginasTests.Entrar(site);

            // EVA's detailed movements, from the list: her entry of four, not IVO's seven
            string lista = Lista();
            navegador.Abrir(lista);
            // Person 15 has no TbCad_Cliente row, yet is still chosen from the list by name.
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "menuDetalharMovimentacao"), PaginaCadastro.Selecionar(navegador, "EVA SEM CADASTRO"));
            var detalhe = Regex.Match(navegador.Html, "(/Operacoes/RetirarItem/FrmRetirarItemDetalhe\\.aspx[^'\"]*)");
            Assert.True(detalhe.Success, navegador.Scripts + PaginaCadastro.Falha(navegador));
            navegador.Abrir(WebUtility.HtmlDecode(detalhe.Groups[1].Value));
            Assert.Null(PaginaCadastro.Falha(navegador));
            string linhas = Regex.Unescape(navegador.Html);
            // Entries of 4 for person 15 and 7 for person 16 share packaging 200. Only 4,00 may
            // appear, so the detail does not mix in the other person's items.
            Assert.Contains("'color: blue; float: right; font-weight:bold;'>4,00</div></span>'", linhas);
            Assert.DoesNotContain("'color: blue; float: right; font-weight:bold;'>7,00</div></span>'", linhas);
        }

        [Fact]
        public void RetirarMaisQueORestanteERecusado()
        {
            // Seller 12, customer 14: three coffees are available, and four are asked for below.
            var navegador = RetiradaDaVenda(12, 14, "DORA RETIRA", out string operacao);

            Retirar(navegador, operacao, "4");

            // 4 > 3 remaining, so the page answers with the refusal message.
            Assert.Contains("Quantidade de retirada superior à quantidade restante", Regex.Unescape(navegador.Html));
            // No debit row (IsCredito 0) may exist for customer 14 after the refusal.
            Assert.Empty(Consultar("SELECT cRetirarOperacaoItem FROM TbOpr_RetirarOperacaoItem WHERE cPessoa = 14 AND IsCredito = 0"));
        }

        [Fact]
        public void OperacaoCanceladaPeloSupervisorNaoEmiteNotaPropria()
        {
            // GIL's confirmed withdrawal 9511, cancelled with the supervisor's approval: it keeps its state and links its cancellation 9512
            Executar("INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa) VALUES (17, 'GIL CANCELOU', '24843803480', 'F')",
                "INSERT IGNORE INTO TbCad_PessoaFisica (cPessoa) VALUES (17)",
                "INSERT IGNORE INTO TbCad_Cliente (cCliente, cPessoa) VALUES (17, 17)",
                "INSERT IGNORE INTO TbOpr_Operacao (cOperacao, cEmpresa, cUsuario, Descricao, Data, Hora) VALUES (9511, 1, 1, 'RETIRADA', NOW(), CURTIME())",
                "INSERT IGNORE INTO TbOpr_RetirarOperacao (cRetirarOperacao, cEmpresa, cPessoa, cOperacao, Data, cUsuario, Estado, IsConfirmado, cRetirarOperacaoCancelamento, DataCancelamento, cUsuarioCancelamento) " +
                "VALUES (9511, 1, 17, 9511, NOW(), 1, 1, 1, 9512, NOW(), 1), (9512, 1, 17, 9511, NOW(), 1, 10, 1, NULL, NULL, NULL)");
            // Operations 9511 (Estado 1, confirmed, linked to its cancellation 9512) and 9512
            // (Estado 10) are seeded above. INSERT IGNORE keeps them across reruns.
            var navegador = OperacoesPaginasTests.Entrar(site);
            // The window opens in its "Detalhar" mode. The encrypted value is URL-encoded because
            // it travels in the query string.
            string operacao = "/Operacoes/RetirarItem/FrmRetirarItemOperacao.aspx?OperacaoTipo=" + WebUtility.UrlEncode(Veltatec.Base.Utils.EncryptUtils.Encrypt("Detalhar")) + "&TabId=tabPanelPrincipal";
            navegador.Abrir(operacao);
            Assert.Null(PaginaCadastro.Falha(navegador));

            // the operation selected, "Emitir NF-e" answered yes
            var campos = PaginaCadastro.Campos(navegador);
            // Selects operation 9511 through the grid's selection field, the way the grid would
            // post it.
            campos[PaginaCadastro.Controle(navegador, "rowSelectionModelGridPanel_gridOperacaoRetirada")] = "9511|1|";
            campos["result"] = "true";
            // "result" true answers the page's question about issuing the NF-e.
            navegador.Disparar(operacao, Gerenciador(navegador), "DirectMethod:RetirarOperacaoNfe", campos);

            // The refusal for a cancelled operation is expected in the response.
            Assert.Contains("Não é possivel emitir Nota Fiscal Propria para uma Operacão Cancelada.", Regex.Unescape(navegador.Html));
            // "1|" means the operation keeps Estado 1 and has no Numero, so no invoice number was
            // assigned.
            Assert.Equal(new[] { "1|" }, Consultar("SELECT Estado, Numero FROM TbOpr_RetirarOperacao WHERE cRetirarOperacao = 9511"));
        }
    }
}
