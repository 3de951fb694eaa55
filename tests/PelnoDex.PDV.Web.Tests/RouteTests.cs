using System.Collections.Generic;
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

        private static JObject Csv(string data) => JObject.Parse(data);

        [Fact]
        public void Catalogue_SendsTheProductGroupsAsCsv()
        {
            site.Execute("INSERT INTO TbCad_ProdutoGrupo (cProdutoGrupo, Descricao, IsGourmet, Comissao) VALUES (3, 'Bebidas; frias', 1, 0)");

            var (status, data, _) = site.Get("api/produto/grupos");

            Assert.Equal(HttpStatusCode.OK, status);
            var csv = Csv(data);
            Assert.Equal("ProdutoGrupo", (string)csv["Name"]);
            Assert.Contains("\r\n3;Bebidas frias;1;", (string)csv["Csv"]);
        }

        [Fact]
        public void Voucher_FoundByItsNumericControlId()
        {
            site.Execute("INSERT INTO TbOpr_FinanceiroValeCredito (cValeCredito, cEmpresa, Data, Hora, cPessoaOrigem, cPessoaDestino, ValorVale, IdControle) " +
                $"VALUES (1, {SiteFixture.EmpresaId}, '2026-01-02', '10:00', 1, 1, 50, '0012')");

            var (status, data, _) = site.Get("api/vale/checarValidade/12");

            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal("0012", (string)JObject.Parse(data)["ControleId"]);
        }

        [Fact]
        public void SalesChannels_NotSentWithoutTheCrmModule()
        {
            site.Execute("INSERT INTO TbCad_CanalVenda (cCanalVenda, Descricao) VALUES (1, 'Balcão')");

            var (status, data, _) = site.Get("api/atendimento/canaisDeVenda");

            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal(0, (int)Csv(data)["Count"]);
        }

        [Fact]
        public void PreSales_RefusedBehindTheLicence()
        {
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
            Assert.Equal("41", data);
        }

        [Fact]
        public void Licence_RefusedWithoutAContract()
        {
            var (status, data, _) = site.Get("api/liberacaoSistema/checarLiberacao");

            Assert.Equal(HttpStatusCode.OK, status);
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

            Assert.Equal(HttpStatusCode.InternalServerError, status);
            Assert.Contains("'9'", (string)JObject.Parse(body)["Message"]);
        }
    }
}
