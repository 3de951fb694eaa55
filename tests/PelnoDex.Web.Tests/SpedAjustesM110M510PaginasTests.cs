/*
 * Drives the PIS/COFINS adjustment page through posted clicks. Each test logs in and opens the
 * page through Abrir, posts a button name with its form fields through
 * OperacoesPaginasTests.Clicar, then checks the answered HTML and reads the saved rows with
 * Consultar. The constructor seeds CST code 50 for PIS and COFINS, which the detail line uses.
 * Being in the "Operacoes" collection, the class shares SiteFixture with the other page tests, and
 * xUnit does not run it in parallel with them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The PIS/COFINS credit adjustments page (M110/M510, with their M115/M515 details) as the site
    /// serves it: the adjustment started, a detail line entered in its window, the adjustment
    /// confirmed.
    /// </summary>
    [Collection("Operacoes")]
    public class SpedAjustesM110M510PaginasTests
    {
        private const string PAGINA = "/Operacoes/EFD/FrmSPEDAjustesM110M510Operacao.aspx?Q=1&TabId=tabPanelPrincipal";

        private readonly SiteFixture site;

        /// <summary>
        /// xUnit builds a new instance for each test, so the seed runs before every test; INSERT
        /// IGNORE keeps the repeated runs from failing on keys already there.
        /// </summary>
        public SpedAjustesM110M510PaginasTests(SiteFixture site)
        {
            this.site = site;
            // The CST codes of the detail lines
            OperacoesPaginasTests.Executar(
                "INSERT IGNORE INTO TbCad_EFD_CST_PIS (cCstPis, Data) VALUES ('50', '2026-01-01')",
                "INSERT IGNORE INTO TbCad_EFD_CST_COFINS (cCstCofins, Data) VALUES ('50', '2026-01-01')");
        }

        /// <summary>
        /// Checking for status OK here stops a test at a page that failed to load, rather than
        /// later at a button that cannot be found.
        /// </summary>
        private Navegador Abrir()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            navegador.Abrir(PAGINA);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            return navegador;
        }

        /// <summary>An increase adjustment of the document's number, as typed in the page's head.</summary>
        private static Dictionary<string, string> Cabecalho(string numeroDocumento, string codigoAjuste) => new Dictionary<string, string>
        {
            ["rdAcrescimo"] = "on", ["txtCodigoAjuste"] = codigoAjuste, ["txtNumeroDocumento"] = numeroDocumento,
            ["txtDescricaoAjuste"] = "CREDITO EXTEMPORANEO", ["txtData"] = "2025-03-15"
        };

        [Fact]
        public void AjusteIniciadoComLinhaEConfirmado()
        {
            var navegador = Abrir();

            // The order matters: the head starts the adjustment, the detail window is opened with
            // no fields, the line is confirmed in it, and only then is the whole adjustment
            // confirmed with the same head.
            OperacoesPaginasTests.Clicar(navegador, PAGINA, "btnIniciarM115M515", Cabecalho("NF 8101", "06"));
            OperacoesPaginasTests.Clicar(navegador, PAGINA, "btnIncluirM115M515", new Dictionary<string, string>());
            // Values are typed with decimal commas, as on the page, and agree with each other:
            // 1000,00 × 1,65% = 16,50 for PIS and 1000,00 × 7,60% = 76,00 for COFINS.
            OperacoesPaginasTests.Clicar(navegador, PAGINA, "btnConfirmarM115M515", new Dictionary<string, string>
            {
                ["txtBaseCalculo"] = "1000,00", ["txtDescricaoOperacao"] = "COMPRA DE INSUMOS", ["txtInformacaoComplementar"] = "NF 8101",
                ["txtPorcentagemPis"] = "1,65", ["txtCstPis"] = "50", ["txtValorPis"] = "16,50",
                ["txtPorcentagemCofins"] = "7,60", ["txtCstCofins"] = "50", ["txtValorCofins"] = "76,00"
            });
            OperacoesPaginasTests.Clicar(navegador, PAGINA, "btnConfirmar", Cabecalho("NF 8101", "06"));

            // The adjustment of the company, an increase, with its detail line
            Assert.Contains("M110/M510 conclu\\u00EDda com sucesso.", navegador.Html);
            // Single fails unless the join finds exactly one detail line, so a missing or doubled
            // line fails the test.
            var ajuste = OperacoesPaginasTests.Consultar("SELECT a.cEmpresa, a.TipoAjuste, a.CodigoAjuste, a.DescricaoAjuste, DATE_FORMAT(a.DataAjuste, '%Y-%m-%d'), l.BaseCalculo, l.cCstPis, l.ValorPis, " +
                "l.cCstCofins, l.ValorCofins, l.DescricaoOperacao FROM TbOpr_AjusteFiscalM110M510 a JOIN TbOpr_AjusteFiscalM115M515 l " +
                "ON l.cAjusteFiscalM110M510 = a.cAjusteFiscalM110M510 WHERE a.NumeroDocumento = 'NF 8101'").Single();
            // Values come back with decimal points, so 1000,00 as typed is stored as 1000.00; the
            // leading 1;1 are cEmpresa and TipoAjuste.
            Assert.Equal("1;1;06;CREDITO EXTEMPORANEO;2025-03-15;1000.00;50;16.50;50;76.00;COMPRA DE INSUMOS", string.Join(";", ajuste));
        }

        [Fact]
        public void AjusteSemCodigoNaoEIniciado()
        {
            var navegador = Abrir();

            OperacoesPaginasTests.Clicar(navegador, PAGINA, "btnIniciarM115M515", Cabecalho("NF 8102", ""));

            Assert.Contains("C\\u00F3digo de Ajuste Inv\\u00E1lido", navegador.Html);
            // An empty adjustment code stops the start before any adjustment row is written.
            Assert.Empty(OperacoesPaginasTests.Consultar("SELECT 1 FROM TbOpr_AjusteFiscalM110M510 WHERE NumeroDocumento = 'NF 8102'"));
        }
    }
}
