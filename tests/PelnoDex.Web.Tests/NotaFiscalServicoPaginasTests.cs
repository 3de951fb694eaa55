/*
 * Drives both service invoice pages over HTTP. The supplier's page and the company's own page
 * share one Iniciar, which starts an invoice from a header dictionary that later posts reuse,
 * while Item builds the supplier service's item window. The tests confirm a service with its
 * ISSQN, refuse a taxed service with a zero rate, keep the item discount, save a CFOP changed in
 * the header before concluding, and refuse to start an own invoice whose key already exists.
 * Results are read from the tables with SQL, and every numeric column is converted to decimal
 * before comparing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The service invoice pages (Operacoes/NotaFiscal/Servico) as the site serves them: the
    /// supplier's service invoice started from its header, a service confirmed in its item window
    /// with its ISSQN, and the invoice concluded, through the page's own buttons; the company's own
    /// service invoice to its customer in the same way.
    /// </summary>
    [Collection("Operacoes")]
    public class NotaFiscalServicoPaginasTests
    {
        /// <summary>
        /// The supplier's service invoice page, registered under this path in TbSys_Page.
        /// </summary>
        private const string FORNECEDOR = "~/Operacoes/NotaFiscal/Servico/FrmNotaFiscalServicoFornecedorOperacao.aspx";

        /// <summary>
        /// The company's own service invoice page to its customer.
        /// </summary>
        private const string PROPRIA = "~/Operacoes/NotaFiscal/Servico/FrmNotaFiscalServicoPropriaOperacao.aspx";

        private readonly SiteFixture site;

        public NotaFiscalServicoPaginasTests(SiteFixture site)
        {
            // There is no guard here, so the seeding runs before every test, and INSERT IGNORE
            // keeps the repeats harmless. Supplier service 60 carries ISSQN at 5% and own service
            // 61 at 3%, both under CST ISSQN 60, which is marked taxed.
            this.site = site;
            OperacoesPaginasTests.Executar(
                "SET FOREIGN_KEY_CHECKS = 0",
                // the service provider, the invoice model, the service CFOP, a taxed ISSQN code and the PIS/COFINS codes
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, RgIe, TipoPessoa) VALUES (60, 'SERVICOS TECNICOS LTDA', '33444555000181', 'ISENTO', 'J')",
                "INSERT IGNORE INTO TbCad_PessoaJuridica (cPessoa) VALUES (60)",
                // the customer taking the company's own service, its CFOP and the service provided
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, RgIe, TipoPessoa) VALUES (61, 'CONDOMINIO JARDIM LTDA', '44555666000181', 'ISENTO', 'J')",
                "INSERT IGNORE INTO TbCad_PessoaJuridica (cPessoa) VALUES (61)",
                "INSERT IGNORE INTO TbCad_EFD_CFOP (cCfop, Descricao, IsEntrada) VALUES (5933, 'PRESTACAO DE SERVICO TRIBUTADO PELO ISSQN', 0)",
                "INSERT IGNORE INTO TbCad_Servico (cServico, Descricao, ValorUnitario, cCfop, cCstIssqn, AliquotaIssqn, cCstPis, cCstCofins) VALUES (61, 'INSTALACAO ELETRICA', 200, 5933, 60, 3, '50', '50')",
                "INSERT IGNORE INTO TbCad_NotaFiscalModelo (cNotaFiscalModelo, Descricao) VALUES ('01', 'NOTA FISCAL')",
                "INSERT IGNORE INTO TbCad_EFD_CFOP (cCfop, Descricao, IsEntrada) VALUES (1933, 'AQUISICAO DE SERVICO TRIBUTADO PELO ISSQN', 1)",
                "INSERT IGNORE INTO TbCad_EFD_CST_ISSQN (cCstIssqn, Descricao, IsTributada, Data) VALUES (60, 'TRIBUTADO NO MUNICIPIO', 1, '2026-01-01')",
                "INSERT IGNORE INTO TbCad_EFD_CST_PIS (cCstPis, Data) VALUES ('50', '2026-01-01')",
                "INSERT IGNORE INTO TbCad_EFD_CST_COFINS (cCstCofins, Data) VALUES ('50', '2026-01-01')",
                "INSERT IGNORE INTO TbCad_Servico (cServico, Descricao, ValorUnitario, cCfop, cCstIssqn, AliquotaIssqn, cCstPis, cCstCofins) VALUES (60, 'MANUTENCAO PREVENTIVA', 150, 1933, 60, 5, '50', '50')",
                "SET FOREIGN_KEY_CHECKS = 1");
        }

        /// <summary>The page as the menu's tab opens it, the invoice 'numero' of 'pessoa' started from its header.</summary>
        private Navegador Iniciar(string url, string pessoa, string cfop, int numero, out string pagina, out Dictionary<string, string> cabecalho)
        {
            // Logs in and opens the page using the page id read from TbSys_Page for this URL.
            var navegador = OperacoesPaginasTests.Entrar(site);
            pagina = OperacoesPaginasTests.Endereco(url, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + url + "'")[0][0]);
            navegador.Abrir(pagina);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            // Only the header fields these pages need; the same dictionary is posted again with
            // the item and with the conclusion.
            cabecalho = new Dictionary<string, string>
            {
                ["txtPessoa"] = pessoa, ["txtModelo"] = "01", ["txtSerie"] = "1", ["txtNumero"] = numero.ToString(), ["txtCfop"] = cfop,
                ["txtDataEmissao"] = "2026-11-10", ["txtDataLancamento"] = "2026-11-11"
            };
            // Starting saves the header, and a repeated header makes the page answer with the
            // duplicate message instead.
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnIniciarNota", cabecalho);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            return navegador;
        }

        /// <summary>The service's item window: 2 x 150,00 with ISSQN at the given rate.</summary>
        private static Dictionary<string, string> Item(Dictionary<string, string> cabecalho, string issqnPercentual) => new Dictionary<string, string>(cabecalho)
        {
            ["txtProdutoServicoFornecedor"] = "60", ["txtProdutoCfop"] = "1933", ["txtProdutoQuantidade"] = "2", ["txtProdutoPreco"] = "150,00",
            ["txtProdutoIssqn"] = "60", ["txtProdutoIssqnPercentual"] = issqnPercentual, ["txtProdutoPis"] = "50", ["txtProdutoCofins"] = "50"
        };

        [Fact]
        public void NotaDeServicoDeFornecedorLancadaComServicoEConcluida()
        {
            // The supplier's page, supplier 60, entry CFOP 1933, invoice 801.
            var navegador = Iniciar(FORNECEDOR, "60", "1933", 801, out string pagina, out var cabecalho);

            // 2 × 150,00 = 300,00, and ISSQN at 5% of 300 is 15.
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmarProduto", Item(cabecalho, "5,00"));
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            // Quantity 2, net total and ISSQN base 300, and ISSQN 15, all compared as decimals.
            Assert.Equal(new object[] { 2m, 300m, 300m, 15m }, OperacoesPaginasTests.Consultar("SELECT Quantidade, ValorTotalLiquido, BaseCalculoIssqn, IssqnValor " +
                "FROM TbOpr_NotaFiscalServicoFornecedorItem WHERE cPessoa = 60 AND Numero = 801").Single().Select(System.Convert.ToDecimal).Cast<object>());

            // Concluding posts the header again.
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmar", cabecalho);
            Assert.Contains("Nota de Serviço Fornecedor concluída com sucesso.", Regex.Unescape(navegador.Html));
            // Concluding sets state 1, brings the item's totals and ISSQN up to the invoice, and
            // links an operation, which the cOperacao IS NOT NULL condition requires.
            Assert.Equal(new object[] { 1m, 300m, 15m, 300m }, OperacoesPaginasTests.Consultar("SELECT Estado, TotalProdutosValor, IssqnValor, TotalNotaValor " +
                "FROM TbOpr_NotaFiscalServicoFornecedor WHERE cPessoa = 60 AND Numero = 801 AND cOperacao IS NOT NULL").Single().Select(System.Convert.ToDecimal).Cast<object>());
        }

        [Fact]
        public void ServicoComIssqnTributadoSemAliquotaNaoEIncluido()
        {
            var navegador = Iniciar(FORNECEDOR, "60", "1933", 802, out string pagina, out var cabecalho);

            // A rate of 0 under CST 60, which is marked taxed, is refused by the item window.
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmarProduto", Item(cabecalho, "0"));

            Assert.Contains("O CST ISSQN é tributado, a alíquota do ISSQN não pode ser 0.", Regex.Unescape(navegador.Html));
            // No item row is written for invoice 802.
            Assert.Empty(OperacoesPaginasTests.Consultar("SELECT 1 FROM TbOpr_NotaFiscalServicoFornecedorItem WHERE cPessoa = 60 AND Numero = 802"));
        }

        [Fact]
        public void ServicoDoFornecedorGuardaOPercentualDeDesconto()
        {
            // A separate number, 803, keeps this item apart from the other tests.
            var navegador = Iniciar(FORNECEDOR, "60", "1933", 803, out string pagina, out var cabecalho);

            // 2 x 150,00 with 10% off
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmarProduto", new Dictionary<string, string>(Item(cabecalho, "5,00"))
            {
                ["txtProdutoDescontoPercentual"] = "10,00", ["txtProdutoDescontoValor"] = "30,00"
            });

            // 10% of 300 is 30; both the percentage and the value are stored on the item.
            Assert.Equal(new object[] { 10m, 30m }, OperacoesPaginasTests.Consultar("SELECT DescontoPercentual, DescontoValor " +
                "FROM TbOpr_NotaFiscalServicoFornecedorItem WHERE cPessoa = 60 AND Numero = 803").Single().Select(System.Convert.ToDecimal).Cast<object>());
        }

        [Fact]
        public void NotaDeServicoDeFornecedorConcluidaComOCfopEscolhidoNoCabecalho()
        {
            // CFOP 2933 is inserted only for this test; IGNORE lets the test run again.
            OperacoesPaginasTests.Executar("INSERT IGNORE INTO TbCad_EFD_CFOP (cCfop, Descricao, IsEntrada) VALUES (2933, 'AQUISICAO DE SERVICO TRIBUTADO PELO ISSQN', 1)");
            // The invoice is started with CFOP 1933.
            var navegador = Iniciar(FORNECEDOR, "60", "1933", 804, out string pagina, out var cabecalho);
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmarProduto", Item(cabecalho, "5,00"));

            // The header's CFOP, still open after the start, changed before the invoice is concluded
            cabecalho["txtCfop"] = "2933";
            // The conclusion posts the changed header.
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmar", cabecalho);

            Assert.Contains("Nota de Serviço Fornecedor concluída com sucesso.", Regex.Unescape(navegador.Html));
            // The saved invoice carries 2933, not the 1933 it was started with.
            Assert.Equal(2933m, System.Convert.ToDecimal(OperacoesPaginasTests.Consultar("SELECT cCfop FROM TbOpr_NotaFiscalServicoFornecedor WHERE cPessoa = 60 AND Numero = 804").Single()[0]));
        }

        [Fact]
        public void NotaDeServicoPropriaLancadaComServicoEConcluida()
        {
            // The company's own page, customer 61, exit CFOP 5933, invoice 811.
            var navegador = Iniciar(PROPRIA, "61", "5933", 811, out string pagina, out var cabecalho);

            // 1 x 200,00 with ISSQN at 3%
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmarProduto", new Dictionary<string, string>(cabecalho)
            {
                ["txtProdutoServicoPropria"] = "61", ["txtProdutoCfop"] = "5933", ["txtProdutoQuantidade"] = "1", ["txtProdutoPreco"] = "200,00",
                ["txtProdutoIssqn"] = "60", ["txtProdutoIssqnPercentual"] = "3,00", ["txtProdutoPis"] = "50", ["txtProdutoCofins"] = "50"
            });
            Assert.Equal(HttpStatusCode.OK, navegador.Status);

            // Concluding posts the header again.
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmar", cabecalho);
            Assert.Contains("Nota de Serviço Propria concluída com sucesso.", Regex.Unescape(navegador.Html));
            // 1 × 200 = 200, and 3% of 200 is 6.
            Assert.Equal(new object[] { 1m, 200m, 6m, 200m }, OperacoesPaginasTests.Consultar("SELECT Estado, TotalProdutosValor, IssqnValor, TotalNotaValor " +
                "FROM TbOpr_NotaFiscalServicoPropria WHERE cPessoa = 61 AND Numero = 811 AND cOperacao IS NOT NULL").Single().Select(System.Convert.ToDecimal).Cast<object>());

            // The customer's invoice of the same model, series and number is not started again
            navegador = Iniciar(PROPRIA, "61", "5933", 811, out pagina, out cabecalho);
            Assert.Contains("Já existe uma Nota Fiscal de Serviço Propria com o mesmo Emitente, Modelo, Série e Número.", Regex.Unescape(navegador.Html));
            // The refused start leaves a single row for invoice 811.
            Assert.Single(OperacoesPaginasTests.Consultar("SELECT 1 FROM TbOpr_NotaFiscalServicoPropria WHERE cPessoa = 61 AND Numero = 811"));
        }
    }
}
