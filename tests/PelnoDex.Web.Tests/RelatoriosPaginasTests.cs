using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// A report as the menu's report entry opens it (FrmLoadReport with its id, the form built from the
    /// template's parameters), printed to PDF through FrmPrintReport and the site's export handler.
    /// </summary>
    [Collection("Operacoes")]
    public class RelatoriosPaginasTests
    {
        /// <summary>Report 1 of the catalogue: the neighbourhoods (Rpt/1.frx), filtered by a part of their name.</summary>
        private const string PAGINA = "/Relatorios/FrmLoadReport.aspx?ReportId=1&MenuId=R1&TabId=tabPanelPrincipal&PageId=0";

        private readonly SiteFixture site;

        public RelatoriosPaginasTests(SiteFixture site)
        {
            this.site = site;
            OperacoesPaginasTests.Executar("INSERT IGNORE INTO TbCad_Bairro (cBairro, Nome, NomeLivre) VALUES (4501, 'VILA DOS RELATORIOS', 0), (4502, 'JARDIM DOS RELATORIOS', 0)");
        }

        [Fact]
        public void RelatorioImpressoEmPdfComSeusDados()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            navegador.Abrir(PAGINA);
            Assert.True(navegador.Status == HttpStatusCode.OK, navegador.Html);

            // The master's first button, which the report page makes its Imprimir
            OperacoesPaginasTests.Clicar(navegador, PAGINA, "btnConfirmar", new Dictionary<string, string> { ["Nome"] = "VILA" });
            var preview = Regex.Match(navegador.Html, "\"url\":\"https?://[^/]+(/Relatorios/FrmPrintReport\\.aspx[^\"]+)\"");
            Assert.True(preview.Success, navegador.Html);

            // The preview frame's page prints the report and sends the browser to the PDF the export handler serves
            navegador.Abrir(Regex.Unescape(preview.Groups[1].Value));
            Assert.True(navegador.Status == HttpStatusCode.Found, navegador.Html);

            using (var cliente = new HttpClient())
            using (var resposta = cliente.GetAsync(site.Url + navegador.Location).Result)
            {
                string pdf = Encoding.GetEncoding("iso-8859-1").GetString(resposta.Content.ReadAsByteArrayAsync().Result);
                Assert.Equal("application/pdf", resposta.Content.Headers.ContentType.MediaType);
                Assert.StartsWith("%PDF", pdf);
                Assert.Contains("4501 - VILA DOS RELATORIOS", pdf);
                Assert.DoesNotContain("JARDIM DOS RELATORIOS", pdf);
            }
        }

        [Fact]
        public void RelatorioInexistenteERecusado()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            navegador.Abrir(PAGINA.Replace("ReportId=1", "ReportId=99999"));

            Assert.Contains("Relatório inexistente.", navegador.Scripts);
        }
    }
}
