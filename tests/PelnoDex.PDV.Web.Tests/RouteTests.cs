/*
 * Calls the PDV sync routes of the started site, one route group per test, after seeding the rows
 * each route reads. The site and its database come from the shared SiteFixture of the "Site"
 * collection, so rows persist between tests and each test inserts ids of its own. Get yields the
 * status, the reply data and a message. Send yields the status and the raw body, and takes
 * explicit headers where a test must change the Authorization or Empresa header.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PelnoDex.PDV.Web.Tests
{
    /// <summary>
    /// The Web API routes the PDV syncs with, one group at a time, through the started site.
    /// </summary>
    [Collection("Site")]
    public class RouteTests
    {
        private readonly SiteFixture site;

        public RouteTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// The table replies are JSON objects with Name, Csv and Count. CSV rows are separated by
        /// CRLF, so a leading \r\n in an expected row means that row is not the reply's first line.
        /// </summary>
        private static JObject Csv(string data) => JObject.Parse(data);

        [Fact]
        public void Catalogue_SendsTheProductGroupsAsCsv()
        {
            site.Execute("INSERT INTO TbCad_ProdutoGrupo (cProdutoGrupo, Descricao, IsGourmet, Comissao) VALUES (3, 'Bebidas; frias', 1, 0)");

            var (status, data, _) = site.Get("api/produto/grupos");

            Assert.Equal(HttpStatusCode.OK, status);
            var csv = Csv(data);
            Assert.Equal("ProdutoGrupo", (string)csv["Name"]);
            // The stored description holds a semicolon, the CSV field separator, and comes back
            // with it removed.
            Assert.Contains("\r\n3;Bebidas frias;1;", (string)csv["Csv"]);
        }

        [Fact]
        public void Customer_SentWithTheErpPersonsNameAndDocument()
        {
            site.Execute("INSERT INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa, DataInclusao) VALUES (5, 'Maria Souza', '12345678909', 'F', '2026-01-01')",
                "INSERT INTO TbCad_Cliente (cCliente, cPessoa) VALUES (5, 5)");

            // Send keeps the raw body because this reply is wrapped: Data holds base64 of a gzip
            // stream whose text is the JSON with the Csv field.
            var (status, body) = site.Send(HttpMethod.Get, "api/cliente/clientePorId/5");

            Assert.Equal(HttpStatusCode.OK, status);
            var reply = JObject.Parse(body);
            Assert.True((bool)reply["IsCompressed"]);
            using (var gzip = new GZipStream(new MemoryStream(System.Convert.FromBase64String((string)reply["Data"])), CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip))
                Assert.Contains("\r\n5;Maria Souza;;12345678909;", (string)JObject.Parse(reader.ReadToEnd())["Csv"]);
        }

        [Fact]
        public void Voucher_FoundByItsNumericControlId()
        {
            site.Execute("INSERT INTO TbOpr_FinanceiroValeCredito (cValeCredito, cEmpresa, Data, Hora, cPessoaOrigem, cPessoaDestino, ValorVale, IdControle) " +
                $"VALUES (1, {SiteFixture.EmpresaId}, '2026-01-02', '10:00', 1, 1, 50, '0012')");

            // The route asks for 12 while the stored control id is '0012', so the lookup matches
            // the number, and the reply keeps the stored text.
            var (status, data, _) = site.Get("api/vale/checarValidade/12");

            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal("0012", (string)JObject.Parse(data)["ControleId"]);
        }

        [Fact]
        public void PaymentRegisters_SendThePaymentMeansAsCsv()
        {
            site.Execute("INSERT INTO TbCad_FinanceiroMeioPagamento (cMeioPagamento, Descricao, Dinheiro, Prazo, Cartao, Cheque, Vale) VALUES " +
                "(1, 'Dinheiro', 1, 0, 0, 0, 0), (4, 'Cartão', 0, 0, 1, 0, 0)");

            var (status, data, _) = site.Get("api/formaPagamento/meiosPagamentos");

            Assert.Equal(HttpStatusCode.OK, status);
            var csv = (string)Csv(data)["Csv"];
            Assert.Contains("\r\n1;Dinheiro;1;0;0;", csv);
            Assert.Contains("\r\n4;Cartão;0;0;1;", csv);
        }

        [Fact]
        public void People_SendTheCompanysSellers()
        {
            site.Execute($"INSERT INTO TbCad_Vendedor (cVendedor, cEmpresa, cPessoa, Senha) VALUES (2, {SiteFixture.EmpresaId}, 21, '1234'), (3, 2, 22, '9999')");

            var (status, data, _) = site.Get("api/vendedor/vendedores");

            Assert.Equal(HttpStatusCode.OK, status);
            var csv = Csv(data);
            // Two sellers are seeded, one of them for another company, so a Count of 1 shows the
            // list is limited to the fixture's company.
            Assert.Equal(1, (int)csv["Count"]);
            Assert.Contains("\r\n2;;1234;", (string)csv["Csv"]);
        }

        [Fact]
        public void SalesChannels_NotSentWithoutTheCrmModule()
        {
            site.Execute("INSERT INTO TbCad_CanalVenda (cCanalVenda, Descricao) VALUES (1, 'Balcão')");

            var (status, data, _) = site.Get("api/atendimento/canaisDeVenda");

            Assert.Equal(HttpStatusCode.OK, status);
            // The row exists, yet the reply is OK with no rows rather than an error.
            Assert.Equal(0, (int)Csv(data)["Count"]);
        }

        [Fact]
        public void PreSales_RefusedBehindTheLicence()
        {
            // Send is used here so the refusal's JSON body can be read; its Message names the
            // contract.
            var (status, body) = site.Send(HttpMethod.Post, "api/preVenda/preVendasDtos", "{}",
                new Dictionary<string, string> { { "Authorization", site.Authorization }, { "Empresa", SiteFixture.EmpresaId.ToString() } });

            Assert.Equal(HttpStatusCode.Unauthorized, status);
            Assert.Contains("Contrato", (string)JObject.Parse(body)["Message"]);
        }

        [Fact]
        public void Fuel_RefusedBehindTheLicence()
        {
            var (status, _, message) = site.Get("api/abastecimento/abastecimentosDtos");

            Assert.Equal(HttpStatusCode.Unauthorized, status);
            Assert.NotEmpty(message);
        }

        [Fact]
        public void FiscalNumbering_LastNumberOfTheModelAndSeries()
        {
            site.Execute("INSERT INTO TbOpr_NotaFiscalPropria (cEmpresa, cNotaFiscalModelo, Serie, Numero) VALUES " +
                $"({SiteFixture.EmpresaId}, '65', '1', 40), ({SiteFixture.EmpresaId}, '65', '1', 41), ({SiteFixture.EmpresaId}, '65', '2', 90), ({SiteFixture.EmpresaId}, '55', '1', 95)");

            var (status, data, _) = site.Get("api/notaFiscalPropria/ultimoNumero/65/1");

            Assert.Equal(HttpStatusCode.OK, status);
            // Numbers 90 (series 2) and 95 (model 55) are higher but excluded, so 41 is the
            // highest within the requested model and series. The body is the bare number.
            Assert.Equal("41", data);
        }

        [Fact]
        public void Licence_RefusedWithoutAContract()
        {
            var (status, data, _) = site.Get("api/liberacaoSistema/checarLiberacao");

            Assert.Equal(HttpStatusCode.OK, status);
            // Without a contract row this route still answers OK, with IsLiberado false, unlike
            // the routes that refuse with 401.
            Assert.False((bool)JObject.Parse(data)["IsLiberado"]);
        }

        [Fact]
        public void ServerStatus_AnswersWithTheServerTime()
        {
            var (status, data, _) = site.Get("api/servidor/status");

            Assert.Equal(HttpStatusCode.OK, status);
            Assert.True(System.DateTimeOffset.TryParse(data, out _));
        }

        [Fact]
        public void Auth_RefusesWithoutThePdvCredential()
        {
            // An empty header set sends no Authorization at all. The second request sends Basic
            // credentials of another user, and both must be refused.
            var semCredencial = site.Send(HttpMethod.Get, "api/servidor/status", headers: new Dictionary<string, string>());
            var outraSenha = site.Send(HttpMethod.Get, "api/servidor/status", headers: new Dictionary<string, string>
            {
                { "Authorization", "Basic " + System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("veltatec:senha")) }
            });

            Assert.Equal(HttpStatusCode.Unauthorized, semCredencial.Status);
            Assert.Equal(HttpStatusCode.Unauthorized, outraSenha.Status);
        }

        [Fact]
        public void Auth_CompanyHeaderNamesACompanyTheErpHasNot()
        {
            var (status, body) = site.Send(HttpMethod.Get, "api/liberacaoSistema/checarLiberacao",
                headers: new Dictionary<string, string> { { "Authorization", site.Authorization }, { "Empresa", "9" } });

            // Company 9 has no row, and the failure comes back as a 500 whose message quotes the
            // id.
            Assert.Equal(HttpStatusCode.InternalServerError, status);
            Assert.Contains("'9'", (string)JObject.Parse(body)["Message"]);
        }
    }
}
