using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The Sintegra page (Operacoes/EFD/FrmSintegraIcms) as the site serves it: "Gerar Sintegra"
    /// answers the period's file of the logged company, one record of its own invoice, as a download.
    /// </summary>
    [Collection("Operacoes")]
    public class SintegraPaginasTests
    {
        private const string PAGINA = "/Operacoes/EFD/FrmSintegraIcms.aspx?Q=1&TabId=tabPanelPrincipal";

        private readonly SiteFixture site;

        public SintegraPaginasTests(SiteFixture site)
        {
            this.site = site;
            SpedContribuicoesPaginasTests.Cadastrar();
        }

        [Fact]
        public void ArquivoDoPeriodoComANota()
        {
            SpedContribuicoesPaginasTests.InserirNota(7401, "2025-08-12", 5102);
            var navegador = OperacoesPaginasTests.Entrar(site);
            navegador.Abrir(PAGINA);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);

            var botao = Regex.Match(navegador.Html, "__doPostBack\\(&#39;([^&]*)&#39;[^>]*>Gerar Sintegra<");
            Assert.True(botao.Success, "Gerar Sintegra is on the page");
            OperacoesPaginasTests.Clicar(navegador, PAGINA, botao.Groups[1].Value,
                new Dictionary<string, string> { ["txtDataInicial"] = "2025-08-01", ["txtDataFinal"] = "2025-08-31" });

            // The company (10), its address (11), the invoice at 18% (50) and the totals (90)
            string[] linhas = navegador.Html.Split(new[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries).Take(4).ToArray();
            Assert.Equal(new[] { "10", "11", "50", "90" }, linhas.Select(l => l.Substring(0, 2)));
            Assert.StartsWith("10" + "11222333000181" + "              " + "Comercio Exemplo Ltda", linhas[0]);
            Assert.EndsWith("2025080120250831" + "331", linhas[0]);
            Assert.Contains("20250812" + "PR" + "55" + "1  " + "007401" + "5102" + "P" + "0000000010000" + "0000000010000" + "0000000001800", linhas[2]);
        }
    }
}
