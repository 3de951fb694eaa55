using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using MySql.Data.MySqlClient;
using Tests.Shared;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The counter sale through the started site: the seller's password opens a service for the seller
    /// with the company's general consumer as customer, and its tab on the counter sale page
    /// (FrmAtendimentoBalcao), where an item is added, paid in cash and the sale finished; a wrong
    /// password is refused.
    /// </summary>
    public class AtendimentoBalcaoPaginaTests : IClassFixture<SiteFixture>
    {
        private const string LOGIN = "/Sistema/FrmLogin.aspx";

        /// <summary>The page the counter sale's menu entry opens: it starts a service for the seller and opens its tab.</summary>
        private const string NOVO = "/Operacoes/Atendimento/FrmNovoAtendimento.aspx?TabId=tabPanelPrincipal";

        private const string CAMPO = "ctl00$ctl00$ctl00$contentGenerico$contentGenerico$contentPrincipal$";

        private readonly SiteFixture site;

        public AtendimentoBalcaoPaginaTests(SiteFixture site)
        {
            this.site = site;
            // The seller (password 4321), the general consumer, a product with its price and stock, the
            // user's open register; the company's preferences, read when the site starts.
            Executar(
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
                "DELETE C FROM TbCad_UsuarioParametroConfig C INNER JOIN TbSys_UsuarioParametro P ON P.cUsuarioParametro = C.cUsuarioParametro WHERE C.cUsuario = 1 AND P.`Key` IN ('RegistradoraPadrao', 'AtendimentoVendedor')",
                "INSERT INTO TbCad_UsuarioParametroConfig (cUsuarioParametro, cUsuario, cEmpresa, Value) SELECT cUsuarioParametro, 1, 1, '3' FROM TbSys_UsuarioParametro WHERE `Key` = 'RegistradoraPadrao'",
                                "DELETE C FROM TbCad_EmpresaParametroConfig C INNER JOIN TbSys_EmpresaParametro P ON P.cEmpresaParametro = C.cEmpresaParametro WHERE C.cEmpresa = 1 AND P.`Key` IN ('ClienteConsumidorGeral', 'TabelaPrecoPadrao', 'CentroCustoVendaDinheiro')",
                "INSERT INTO TbCad_EmpresaParametroConfig (cEmpresaParametro, cEmpresa, Value) SELECT cEmpresaParametro, 1, CASE `Key` WHEN 'ClienteConsumidorGeral' THEN '2' WHEN 'TabelaPrecoPadrao' THEN '1' ELSE '11' END " +
                "FROM TbSys_EmpresaParametro WHERE `Key` IN ('ClienteConsumidorGeral', 'TabelaPrecoPadrao', 'CentroCustoVendaDinheiro')");
            if (!reiniciado)
                site.Reiniciar();
            reiniciado = true;
        }

        private static bool reiniciado;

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

        /// <summary>The text fields of the page as it shows them (what the browser posts back with them).</summary>
        private static Dictionary<string, string> Campos(string html)
        {
            return System.Text.RegularExpressions.Regex.Matches(html, "<input id=\"[^\"]*\" type=\"text\" name=\"([^\"]+)\" value=\"([^\"]*)\"")
                .Cast<System.Text.RegularExpressions.Match>().GroupBy(m => m.Groups[1].Value)
                .ToDictionary(g => g.Key, g => WebUtility.HtmlDecode(g.First().Groups[2].Value));
        }

        /// <summary>
        /// Logs in (the session then holds the company and the user) and opens the new counter sale
        /// page, behind the main page's contract check; the seller chosen and the password typed in its
        /// window are confirmed.
        /// </summary>
        private static Navegador NovoAtendimento(string url, string senhaVendedor)
        {
            var navegador = new Navegador(url);
            navegador.Abrir(LOGIN);
            navegador.Clicar(LOGIN, "btnEntrar", new Dictionary<string, string> { ["txtLogin"] = SiteFixture.LOGIN, ["txtSenha"] = SiteFixture.SENHA });
            Assert.Equal(HttpStatusCode.Found, navegador.Status);
            navegador.Abrir(NOVO);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            navegador.Clicar(NOVO, CAMPO + "btnConfirmarAcesso", new Dictionary<string, string> { [CAMPO + "txtVendedor"] = "6", [CAMPO + "txtSenha"] = senhaVendedor });
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            return navegador;
        }

        [Fact]
        public void VendaNoBalcaoDoItemAoPagamentoEmDinheiro()
        {
            var navegador = NovoAtendimento(site.Url, "4321");

            var atendimento = Consultar("SELECT cAtendimento, cEmpresa, Estado, Tipo, cVendedor, cCliente FROM TbOpr_Atendimento WHERE cVendedor = 6").Last();
            var campos = atendimento.Split('|');
            Assert.Equal(new[] { "1", "1", "0", "6", "2" }, campos.Skip(1));
            Assert.Contains($"addTab(parent.tabPanelPrincipal, 'Atendimento{campos[0]}', 'Atendimento - {campos[0]}', " +
                $"'{site.Url}/Operacoes/Atendimento/FrmAtendimentoBalcao.aspx?AtendimentoKeys={campos[0]}|1|&TabId=parent.tabPanelPrincipal&MenuId=', true)", navegador.Html);

            string balcao = $"/Operacoes/Atendimento/FrmAtendimentoBalcao.aspx?AtendimentoKeys={campos[0]}|1|&TabId=parent.tabPanelPrincipal&MenuId=";
            navegador.Abrir(balcao);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);

            const string PAGINA = "ctl00$ctl00$contentGenerico$contentGenerico$";
            var linha = Campos(navegador.Html);
            linha[PAGINA + "gridProdutos$rowSelectionModelGridPanel_gridPanelConsultaControl"] = "1|1|200";
            navegador.Disparar(balcao, PAGINA + "gridProdutos$gridPanelConsultaControl", "RowDblClick", linha);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);

            // the item window shows the product; its search fills the prices (CarregarPreco), then it is confirmed
            var item = Campos(navegador.Html);
            Assert.Equal("200", item[PAGINA + "txtProdutoConsulta"]);
            item[PAGINA + "txtProdutoPrecoTabela"] = item[PAGINA + "txtProdutoPreco"] = "12,50";
            item[PAGINA + "txtProdutoQuantidade"] = "2";
            item[PAGINA + "txtProdutoPrecoLiquido"] = "25,00";
            navegador.Disparar(balcao, PAGINA + "btnConfirmarProduto", "Click", item);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            Assert.Equal(new[] { "200|2.0000|12.5000|25.00|6" },
                Consultar($"SELECT cProdutoEmbalagem, Quantidade, PrecoVenda, ValorTotalLiquido, cVendedor FROM TbOpr_AtendimentoItem WHERE cAtendimento = {campos[0]}"));

            // paid in cash: the payment's button loads the cash page into the payment panel, where the amount is confirmed
            navegador.Disparar(balcao, PAGINA + "ucAtendimentoFaturamento$btnDinheiro", "Click", Campos(navegador.Html));
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            string dinheiro = System.Text.RegularExpressions.Regex.Match(navegador.Html, "\\.load\\(\\{\"url\":\"[^\"]*?(/Operacoes/Atendimento/Faturamento/FrmAtendimentoFaturamentoDinheiro\\.aspx[^\"]*)\"").Groups[1].Value;
            navegador.Abrir(dinheiro);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            var valor = Campos(navegador.Html);
            valor[PAGINA + "txtValor"] = "25,00";
            navegador.Disparar(dinheiro, PAGINA + "btnConfirmar", "Click", valor);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            Assert.Equal(new[] { "1|25.00|25.00" }, Consultar($"SELECT Tipo, ValorPago, ValorFatura FROM TbOpr_AtendimentoFaturamento WHERE cAtendimento = {campos[0]}"));

            // finished as a sales order: its button's confirmation calls the finishing control's direct method
            navegador.Abrir(balcao);
            var fim = Campos(navegador.Html);
            fim["value"] = "true";
            navegador.Disparar(balcao, "ctl00$ctl00$contentResourceManager$resourceManagerGenericoBase", "DirectMethod:FinalizarPedidoVenda", fim);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            // the sale (concluded, on the open register), the service closed as a sale, the cash in the register, the stock sold
            Assert.Single(Consultar($"SELECT cVenda FROM TbOpr_Venda WHERE cAtendimento = {campos[0]} AND Estado = 0 AND cRegistradoraAbertura = 30"));
            Assert.Equal(new[] { "15" }, Consultar($"SELECT Estado FROM TbOpr_Atendimento WHERE cAtendimento = {campos[0]}"));
            Assert.Equal(new[] { "25.00" }, Consultar($"SELECT Credito FROM TbOpr_FinanceiroRegistradoraMovimentacaoEspecie WHERE cRegistradoraAbertura = 30"));
            Assert.Equal(new[] { "2.0000|8.0000" }, Consultar("SELECT Vendas, EstoqueAtual FROM TbCad_ProdutoEstoque WHERE cProdutoEmbalagem = 200 AND cEmpresa = 1"));
            Assert.Contains("/Operacoes/Impressoes/Atendimento/FrmVendaImpressoes.aspx?", navegador.Html);
        }

        [Fact]
        public void SenhaErradaDoVendedorERecusada()
        {
            int antes = Consultar("SELECT cAtendimento FROM TbOpr_Atendimento").Length;

            var navegador = NovoAtendimento(site.Url, "9999");

            Assert.Contains("window.alert('Vendedor não autenticado, senha incorreta.');", navegador.Scripts);
            Assert.Equal(antes, Consultar("SELECT cAtendimento FROM TbOpr_Atendimento").Length);
        }
    }
}
