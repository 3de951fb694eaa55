using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Veltatec.Base.Utils;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The dashboard widgets through the started site after the login, on their views over the seeded
    /// data: a home widget's route, a customer's and a packaging's widget pages as the widget page opens
    /// them (the customer's or packaging's key in the query string).
    /// </summary>
    public class WidgetTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture site;

        private static SiteFixture semeado;

        public WidgetTests(SiteFixture site)
        {
            this.site = site;
            if (semeado == site)
                return;
            // Customer 9001 registered today, two sales of this month to it (3 x 10,00 and 2 x 8,00 of packaging 9001, one item cancelled) and a
            // cancelled sale; receivable installments: a duplicata overdue, one due today and one later, one paid, one cancelled,
            // and a boleto due later; the overdue duplicata is the customer's.
            OperacoesPaginasTests.Executar("SET SESSION sql_mode = ''", "SET SESSION foreign_key_checks = 0",
                "INSERT INTO TbCad_Pessoa (cPessoa, NomeRazao, ApelidoFantasia, CpfCnpj, TipoPessoa, DataInclusao) VALUES (9001, 'CLIENTE WIDGET', 'CLIENTE WIDGET', '39053344705', 'F', CURDATE())",
                "INSERT INTO TbCad_Cliente (cCliente, cPessoa) VALUES (9001, 9001)",
                "INSERT INTO TbCad_Produto (cProduto, Descricao) VALUES (9001, 'SUCO')",
                "INSERT INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, Descricao, QtdeEmbalagem, Fator) VALUES (9001, 9001, 'SUCO LATA', 1, 100)",
                "INSERT INTO TbOpr_Atendimento (cAtendimento, cEmpresa, cCliente, ValorTotalLiquido, Estado) VALUES (9001, 1, 9001, 30, 15), (9002, 1, 9001, 40, 15), (9003, 1, 9001, 16, 15)",
                "INSERT INTO TbOpr_AtendimentoItem (cAtendimentoItem, cAtendimento, cEmpresa, cProdutoEmbalagem, Quantidade, ValorTotalLiquido, Estado) VALUES " +
                "(9001, 9001, 1, 9001, 3, 30, 0), (9002, 9001, 1, 9001, 7, 70, 1), (9003, 9002, 1, 9001, 4, 40, 0), (9004, 9003, 1, 9001, 2, 16, 0)",
                "INSERT INTO TbOpr_Venda (cVenda, cEmpresa, cAtendimento, Data, Estado) VALUES (9001, 1, 9001, CURDATE(), 0), (9002, 1, 9002, CURDATE(), 10), (9003, 1, 9003, CURDATE(), 0)",
                "INSERT IGNORE INTO TbCad_FinanceiroDocumentoSituacao (cDocumentoSituacao, Descricao) VALUES (1, 'ABERTO')",
                "INSERT INTO TbFin_DocumentoContratoReceber (cDocumentoContratoReceber, cEmpresa, cCliente) VALUES (9001, 1, 9001)",
                "INSERT INTO TbFin_DuplicataParcelaReceber (cDocumentoParcelaReceber, cDocumentoContratoReceber, cEmpresa) VALUES (9001, 9001, 1)",
                "INSERT INTO TbFin_DocumentoParcelaReceber (cDocumentoParcelaReceber, cEmpresa, Tipo, cDocumentoSituacao, ValorRestante, DataVencimento, cDocumentoContratoReceber, ValorCapitalTotal, Persisted) VALUES " +
                "(9001, 1, 1, 1, 100, DATE_SUB(CURDATE(), INTERVAL 5 DAY), 9001, 100, 1), (9002, 1, 1, 6, 50, CURDATE(), NULL, 50, 1), " +
                "(9003, 1, 1, 1, 25, DATE_ADD(CURDATE(), INTERVAL 5 DAY), NULL, 25, 1), (9004, 1, 1, 2, 0, CURDATE(), NULL, 70, 1), (9005, 1, 1, 7, 80, CURDATE(), NULL, 80, 1), " +
                "(9006, 1, 2, 1, 40, DATE_ADD(CURDATE(), INTERVAL 9 DAY), NULL, 40, 1)");
            semeado = site;
        }

        private static string Chave(string id) => WebUtility.UrlEncode(EncryptUtils.Encrypt(id));

        [Fact]
        public void ResumoDeContasAReceberSomaOQueFaltaPorVencimento()
        {
            var sitio = new Sitio(site.Url).Entrar();

            var linhas = JArray.Parse(sitio.Post("/api/WidgetHome/GetContasReceberResumo", "application/json", "{\"Page\":1,\"PageSize\":10}"));

            Assert.Equal(HttpStatusCode.OK, sitio.Status);
            object[] Linha(string tipo) => linhas.Where(x => (string)x["Tipo"] == tipo).Select(x => new object[] { (decimal)x["Vencidas"], (decimal)x["VenceHoje"], (decimal)x["Avencer"], (decimal)x["Total"] }).Single();
            Assert.Equal(new object[] { 100m, 50m, 25m, 175m }, Linha("Duplicata"));
            Assert.Equal(new object[] { 0m, 0m, 40m, 40m }, Linha("Boleto"));
            Assert.Equal(new object[] { 100m, 50m, 65m, 215m }, Linha("Total"));
        }

        [Fact]
        public void ResumoDiarioContaOsClientesCadastradosHoje()
        {
            var sitio = new Sitio(site.Url).Entrar();

            var linhas = JArray.Parse(sitio.Post("/api/WidgetHome/GetClienteResumoDiario", "application/json", "{\"Page\":1,\"PageSize\":10}"));

            Assert.Equal(HttpStatusCode.OK, sitio.Status);
            Assert.Equal("1", (string)linhas.Single()["Cliente"]);
        }

        [Fact]
        public void QuantidadesCompradasPeloClienteNoMes()
        {
            var sitio = new Sitio(site.Url).Entrar();

            string html = sitio.Get("/Widget/Cliente/Widget_ClienteUltimasVendasQuantidade.aspx?PrimaryKey=" + Chave("9001"));

            Assert.Equal(HttpStatusCode.OK, sitio.Status);
            // The last of the twelve months is this one: the valid items of the sales not cancelled.
            var pontos = Regex.Matches(Regex.Match(html, @"var dataPoints = \[(.*?)\];").Groups[1].Value, @"\{y: (\d+),");
            Assert.Equal(12, pontos.Count);
            Assert.Equal("5", pontos[11].Groups[1].Value);
            Assert.Contains("<div class=\"css-widget-total\">5</div>", html);
        }

        [Fact]
        public void ContasAReceberDoClienteMostraSuaDuplicataVencida()
        {
            var sitio = new Sitio(site.Url).Entrar();

            // Its totals by type filter the installments by the contract's customer (a table the query reaches through the contract).
            string html = sitio.Get("/Widget/Cliente/Widget_ClienteContasReceber.aspx?PrimaryKey=" + Chave("9001"));

            Assert.Equal(HttpStatusCode.OK, sitio.Status);
            string linhas = Regex.Replace(Regex.Match(html, @"addBulkGrid\('[^']*', \[(.*?)\]", RegexOptions.Singleline).Groups[1].Value, @"<span[^>]*>|<\\?/span>", "");
            Assert.Matches(@"\{0:'Duplicata',1:'100.00',", linhas);
        }

        [Fact]
        public void HistoricoMensalDeVendasDaEmbalagem()
        {
            var sitio = new Sitio(site.Url).Entrar();

            string html = sitio.Get("/Widget/Produto/Widget_ProdutoHistoricoVendasMensal.aspx?PrimaryKey=" + Chave("9001"));

            Assert.Equal(HttpStatusCode.OK, sitio.Status);
            string linhas = Regex.Match(html, @"addBulkGrid\('[^']*', \[(.*?)\]", RegexOptions.Singleline).Groups[1].Value;
            // This month: year, month, average unit value, quantity and net total of the valid items of the sales not cancelled.
            Assert.Contains($"{{0:'{DateTime.Today.Year}',1:'{DateTime.Today.Month}',2:'9,20',3:'5',4:'46,00'", linhas);
        }
    }
}
