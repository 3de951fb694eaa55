/*
 * Runs a sale reversal against the started site. Vender makes a cash counter sale of two units at
 * 12,50 and returns the sale's id. Estornar creates the reversal from the sales list, opens it
 * from the reversals list and returns the operation page's address. The tests then call a server
 * method on that page, either returning every item or confirming with none, and read
 * TbOpr_VendaEstorno and its items. The constructor seeds the seller, consumer, product, price,
 * payment, open register and the user's and company's preferences, and restarts the site once so
 * that it reads them. Textos, Aba and Gerenciador pull posted fields, tab addresses and the
 * direct-method target out of each answer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The sale reversal through the started site: a counter sale made as AtendimentoBalcaoPaginaTests
    /// makes it, its reversal opened from the sales list (FrmVenda, "Estornar"), then from the
    /// reversals list (FrmVendaEstorno, "Editar") its operation page (FrmVendaEstornoOperacao), where
    /// every item is returned; a reversal without items is refused.
    /// </summary>
    public class EstornoVendaPaginaTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// The page where a seller logs in to start a new service.
        /// </summary>
        private const string NOVO = "/Operacoes/Atendimento/FrmNovoAtendimento.aspx?TabId=tabPanelPrincipal";

        /// <summary>
        /// Naming-container prefix of the controls on the new-service page.
        /// </summary>
        private const string CAMPO = "ctl00$ctl00$ctl00$contentGenerico$contentGenerico$contentPrincipal$";

        /// <summary>
        /// Naming-container prefix of the controls on the counter page and on the cash payment
        /// page, one container shallower than CAMPO.
        /// </summary>
        private const string BALCAO = "ctl00$ctl00$contentGenerico$contentGenerico$";

        private readonly SiteFixture site;

        public EstornoVendaPaginaTests(SiteFixture site)
        {
            // Every statement is joined into one command after sql_mode and foreign_key_checks are
            // set, because session settings apply only to the connection that runs them. INSERT
            // IGNORE keeps rows left by earlier runs. The preference rows are deleted and inserted
            // again, so each key has one value: the user's default register is 3 (the one with
            // open session 30) and reversing sales is allowed, and the company's consumer is 2,
            // its price table 1 and its cash cost centre 11.
            this.site = site;
            // As AtendimentoBalcaoPaginaTests: the seller (password 4321), the general consumer, a
            // product with its price and stock, the user's open register, the company's preferences;
            // the user may reverse sales. What the site reads on start is read again.
            OperacoesPaginasTests.Executar("SET SESSION sql_mode = ''; SET SESSION foreign_key_checks = 0; " + string.Join("; ", new[] {
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa) VALUES (2, 'CONSUMIDOR', '', 'F'), (6, 'ANA VENDEDORA', '11144477735', 'F')",
                "INSERT IGNORE INTO TbCad_PessoaFisica (cPessoa) VALUES (2), (6)",
                "INSERT IGNORE INTO TbCad_Cliente (cCliente, cPessoa) VALUES (2, 2)",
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
                "DELETE C FROM TbCad_UsuarioParametroConfig C INNER JOIN TbSys_UsuarioParametro P ON P.cUsuarioParametro = C.cUsuarioParametro WHERE C.cUsuario = 1 AND P.`Key` IN ('RegistradoraPadrao', 'EstornarVenda')",
                "INSERT INTO TbCad_UsuarioParametroConfig (cUsuarioParametro, cUsuario, cEmpresa, Value) SELECT cUsuarioParametro, 1, 1, CASE `Key` WHEN 'RegistradoraPadrao' THEN '3' ELSE 'true' END " +
                "FROM TbSys_UsuarioParametro WHERE `Key` IN ('RegistradoraPadrao', 'EstornarVenda')",
                "DELETE C FROM TbCad_EmpresaParametroConfig C INNER JOIN TbSys_EmpresaParametro P ON P.cEmpresaParametro = C.cEmpresaParametro WHERE C.cEmpresa = 1 AND P.`Key` IN ('ClienteConsumidorGeral', 'TabelaPrecoPadrao', 'CentroCustoVendaDinheiro')",
                "INSERT INTO TbCad_EmpresaParametroConfig (cEmpresaParametro, cEmpresa, Value) SELECT cEmpresaParametro, 1, CASE `Key` WHEN 'ClienteConsumidorGeral' THEN '2' WHEN 'TabelaPrecoPadrao' THEN '1' ELSE '11' END " +
                "FROM TbSys_EmpresaParametro WHERE `Key` IN ('ClienteConsumidorGeral', 'TabelaPrecoPadrao', 'CentroCustoVendaDinheiro')" }));
            // The site reads the preferences only when it starts, so it is restarted once per test
            // run of this class, guarded by the static flag.
            if (!reiniciado)
                site.Reiniciar();
            reiniciado = true;
        }

        private static bool reiniciado;

        private static string[] Consultar(string sql)
        {
            // Flattens each row into one string joined by "|", with invariant culture so decimals
            // print with a dot, e.g. "2.0000|25.00".
            return OperacoesPaginasTests.Consultar(sql).Select(l => string.Join("|", l.Select(v => System.Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)))).ToArray();
        }

        private static string Gerenciador(Navegador navegador)
        {
            // Builds the resource manager control that direct methods are posted to from the
            // prefix found in the HTML; an empty match leaves only the suffix.
            return Regex.Match(navegador.Html, @"ctl00[\w$]*\$contentResourceManager\$").Value + "resourceManagerGenericoBase";
        }

        /// <summary>The tab a page's answer opens: its address on the site.</summary>
        private static string Aba(Navegador navegador)
        {
            // Finds the fourth addTab argument and keeps its path and query; the failure message
            // carries the answer's scripts and error to show why no tab opened.
            var aba = Regex.Match(navegador.Html, @"addTab\([^,]*, '[^']*', '[^']*', 'https?://[^/]*([^']*)'");
            Assert.True(aba.Success, "the page opens a tab: " + navegador.Scripts + PaginaCadastro.Falha(navegador));
            // The address sits inside a script string, so escapes are undone first and HTML
            // entities second.
            return WebUtility.HtmlDecode(Regex.Unescape(aba.Groups[1].Value));
        }

        /// <summary>The text fields of the page as it shows them (what the browser posts back with them).</summary>
        private static Dictionary<string, string> Textos(Navegador navegador)
        {
            // Relies on the attributes being rendered in id, type, name, value order; a name that
            // occurs twice keeps its first value, so the dictionary never throws on duplicates.
            return Regex.Matches(navegador.Html, "<input id=\"[^\"]*\" type=\"text\" name=\"([^\"]+)\" value=\"([^\"]*)\"")
                .Cast<Match>().GroupBy(m => m.Groups[1].Value).ToDictionary(g => g.Key, g => WebUtility.HtmlDecode(g.First().Groups[2].Value));
        }

        /// <summary>
        /// A counter sale of two coffees paid in cash, as AtendimentoBalcaoPaginaTests makes it: the
        /// seller's service, its item, its cash payment and its finishing; the sale's id.
        /// </summary>
        internal static string Vender(Navegador navegador)
        {
            navegador.Abrir(NOVO);
            // Seller 6 with password 4321 confirms access, which creates a new service.
            navegador.Clicar(NOVO, CAMPO + "btnConfirmarAcesso", new Dictionary<string, string> { [CAMPO + "txtVendedor"] = "6", [CAMPO + "txtSenha"] = "4321" });
            // The highest service id of seller 6 is taken to be the one just created.
            string atendimento = Consultar("SELECT MAX(cAtendimento) FROM TbOpr_Atendimento WHERE cVendedor = 6").Single();
            string balcao = $"/Operacoes/Atendimento/FrmAtendimentoBalcao.aspx?AtendimentoKeys={atendimento}|1|&TabId=parent.tabPanelPrincipal&MenuId=";
            navegador.Abrir(balcao);
            var linha = Textos(navegador);
            // Selects the grid row keyed "1|1|200", packaging 200, and double-clicking it loads
            // the product into the item fields.
            linha[BALCAO + "gridProdutos$rowSelectionModelGridPanel_gridPanelConsultaControl"] = "1|1|200";
            navegador.Disparar(balcao, BALCAO + "gridProdutos$gridPanelConsultaControl", "RowDblClick", linha);
            var item = Textos(navegador);
            // Price 12,50 times quantity 2 gives the net 25,00 set on the next line.
            item[BALCAO + "txtProdutoPrecoTabela"] = item[BALCAO + "txtProdutoPreco"] = "12,50";
            item[BALCAO + "txtProdutoQuantidade"] = "2";
            item[BALCAO + "txtProdutoPrecoLiquido"] = "25,00";
            navegador.Disparar(balcao, BALCAO + "btnConfirmarProduto", "Click", item);
            navegador.Disparar(balcao, BALCAO + "ucAtendimentoFaturamento$btnDinheiro", "Click", Textos(navegador));
            // The cash button answers with a script that loads the cash page; this captures that
            // page's path and query.
            string dinheiro = Regex.Match(navegador.Html, "\\.load\\(\\{\"url\":\"[^\"]*?(/Operacoes/Atendimento/Faturamento/FrmAtendimentoFaturamentoDinheiro\\.aspx[^\"]*)\"").Groups[1].Value;
            navegador.Abrir(dinheiro);
            var valor = Textos(navegador);
            // Pays exactly the total, 25,00.
            valor[BALCAO + "txtValor"] = "25,00";
            navegador.Disparar(dinheiro, BALCAO + "btnConfirmar", "Click", valor);
            // The counter page is reopened so the finishing call posts its current fields.
            navegador.Abrir(balcao);
            var fim = Textos(navegador);
            fim["value"] = "true";
            navegador.Disparar(balcao, "ctl00$ctl00$contentResourceManager$resourceManagerGenericoBase", "DirectMethod:FinalizarPedidoVenda", fim);
            // The finished sale is the single row for this service in state 0; the assertion's
            // message shows the scripts and error if it is missing.
            var venda = Consultar($"SELECT cVenda FROM TbOpr_Venda WHERE cAtendimento = {atendimento} AND Estado = 0");
            Assert.True(venda.Length == 1, "the sale: " + navegador.Scripts + PaginaCadastro.Falha(navegador));
            return venda[0];
        }

        /// <summary>
        /// The sale's reversal as the user opens it: "Estornar" on the sale's row of the sales list
        /// (the reversal made in the open state), then "Editar" on its row of the reversals list; the
        /// operation page opened, its address.
        /// </summary>
        internal static string Estornar(Navegador navegador, string venda)
        {
            var vendas = OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '~/Operacoes/Atendimento/FrmVenda.aspx'").Single();
            string lista = OperacoesPaginasTests.Endereco("~/Operacoes/Atendimento/FrmVenda.aspx", vendas[0]);
            navegador.Abrir(lista);
            Assert.Null(PaginaCadastro.Falha(navegador));
            var campos = PaginaCadastro.Campos(navegador);
            // The selection key is the sale id followed by "|1|", matching the key format the grid
            // posts.
            campos[PaginaCadastro.Controle(navegador, "rowSelectionModelGridPanel_gridPanelConsultaControl")] = venda + "|1|";
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "menuEstorno"), campos);
            // Only checks that a tab opened; the reversal itself is then found in the database.
            Aba(navegador);
            // The reversal is created in state 0 for the sale, and Single requires exactly one
            // such reversal.
            string estorno = Consultar($"SELECT cOperacao FROM TbOpr_VendaEstorno WHERE cVenda = {venda} AND Estado = 0").Single();

            var estornos = OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '~/Operacoes/Estorno/FrmVendaEstorno.aspx'").Single();
            lista = OperacoesPaginasTests.Endereco("~/Operacoes/Estorno/FrmVendaEstorno.aspx", estornos[0]);
            navegador.Abrir(lista);
            Assert.Null(PaginaCadastro.Falha(navegador));
            campos = PaginaCadastro.Campos(navegador);
            // The reversals grid is keyed the same way, by the operation id followed by "|1|".
            campos[PaginaCadastro.Controle(navegador, "rowSelectionModelGridPanel_gridPanelConsultaControl")] = estorno + "|1|";
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "btnEditar"), campos);
            string operacao = Aba(navegador);
            // The operation page is opened by its PrimaryKey, which only the tab's address
            // carries.
            Assert.Contains("/Operacoes/Estorno/FrmVendaEstornoOperacao.aspx?PrimaryKey=", operacao);
            navegador.Abrir(operacao);
            Assert.Null(PaginaCadastro.Falha(navegador));
            return operacao;
        }

        [Fact]
        public void VendaEstornadaDevolveTodosOsItens()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            string venda = Vender(navegador);
            string operacao = Estornar(navegador, venda);

            var campos = PaginaCadastro.Campos(navegador);
            campos["value"] = "true";
            // The direct method returns every item of the sale, with value=true posted alongside
            // the call.
            navegador.Chamar(operacao, Gerenciador(navegador), "menuEstornarTodos_Click", campos);
            Assert.Null(PaginaCadastro.Falha(navegador));

            // One returned item: 2 units worth 25.00, which is 2 × 12.50.
            Assert.Equal(new[] { "2.0000|25.00" }, Consultar($"SELECT I.Quantidade, I.ValorTotalLiquido FROM TbOpr_VendaEstornoItem I INNER JOIN TbOpr_VendaEstorno E ON E.cOperacao = I.cOperacao AND E.cEmpresa = I.cEmpresa WHERE E.cVenda = {venda}"));
            // The reversal stays in state 0 with the totals of the returned items, 2 units and
            // 25.00.
            Assert.Equal(new[] { "0|2.0000|25.00" }, Consultar($"SELECT Estado, QuantidadeTotalDevolvida, ValorTotalDevolvido FROM TbOpr_VendaEstorno WHERE cVenda = {venda}"));
        }

        [Fact]
        public void EstornoSemItensERecusado()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            string venda = Vender(navegador);
            string operacao = Estornar(navegador, venda);

            var campos = PaginaCadastro.Campos(navegador);
            campos["retorno"] = "true";
            // Confirms the reversal before any item has been returned, with retorno=true posted
            // alongside.
            navegador.Chamar(operacao, Gerenciador(navegador), "btnConfirmar_Click", campos);

            // The refusal arrives in the answer's scripts, not in the HTML.
            Assert.Contains("Não é possível confirmar um estorno sem produtos.", navegador.Scripts);
            // The reversal is still in state 0, so the refused confirmation changed nothing.
            Assert.Equal(new[] { "0" }, Consultar($"SELECT Estado FROM TbOpr_VendaEstorno WHERE cVenda = {venda}"));
        }
    }
}
