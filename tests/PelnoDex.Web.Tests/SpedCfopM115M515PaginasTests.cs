/*
 * Drives the page that keeps the CFOPs detailed in M115/M515 through the running site. The
 * constructor seeds the two CFOPs the tests use. Incluir logs in, finds the page's address, opens
 * the inclusion window and confirms a CFOP for the company the window shows. Linhas then counts
 * what was stored for company 1. Each test reads that count after the confirmation, so a stored
 * CFOP shows as exactly one row.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The page of the CFOPs whose operations the SPED Contribuições details in M115/M515, as the
    /// site serves it: "Incluir" opens the window with the logged company, "Confirmar" keeps the
    /// company's CFOP once.
    /// </summary>
    [Collection("Operacoes")]
    public class SpedCfopM115M515PaginasTests
    {
        private const string URL = "~/Operacoes/EFD/FrmSPEDContribuicoesCFOPM115M515.aspx";

        private readonly SiteFixture site;

        public SpedCfopM115M515PaginasTests(SiteFixture site)
        {
            this.site = site;
            // INSERT IGNORE lets every new test instance seed again without failing on rows that
            // already exist.
            OperacoesPaginasTests.Executar(
                "INSERT IGNORE INTO TbCad_EFD_CFOP (cCfop, Descricao, IsEntrada) VALUES (1102, 'COMPRA PARA COMERCIALIZACAO', 1), (1556, 'COMPRA DE MATERIAL PARA USO OU CONSUMO', 1)");
        }

        /// <summary>
        /// Only company 1 is counted, since the window is expected to show that company.
        /// </summary>
        private static int Linhas(int cfop) =>
            OperacoesPaginasTests.Consultar("SELECT 1 FROM TbOpr_SPEDContribuicoesCFOPM115M515 WHERE cEmpresa = 1 AND cCfop = " + cfop).Count;

        /// <summary>The window opened by "Incluir" and confirmed with the CFOP for the company it shows.</summary>
        private Navegador Incluir(int cfop)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            // The address is built from the cPage that TbSys_Page holds for URL, and [0][0]
            // assumes the page is registered there.
            string pagina = OperacoesPaginasTests.Endereco(URL, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + URL + "'")[0][0]);
            navegador.Abrir(pagina);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);

            OperacoesPaginasTests.Clicar(navegador, pagina, "menuIncluir", new Dictionary<string, string>());
            // This captures the value of the input whose name ends in $txtEmpresa, and gives an
            // empty string when nothing matches.
            string empresa = Regex.Match(navegador.Html, "name=\"[^\"]*\\$txtEmpresa\"[^>]*value=\"([^\"]*)\"").Groups[1].Value;
            Assert.Equal("1", empresa);
            // The company posted is the one read from the window, so the confirmation uses what
            // the page itself filled in.
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmarCfop", new Dictionary<string, string> { ["txtEmpresa"] = empresa, ["txtCfop"] = cfop.ToString() });
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            return navegador;
        }

        [Fact]
        public void CfopDaEmpresaIncluido()
        {
            Incluir(1556);

            Assert.Equal(1, Linhas(1556));
        }

        [Fact]
        public void CfopJaInseridoERecusado()
        {
            // With 1102 already stored for company 1, the confirmation becomes a duplicate and
            // must leave the count at 1.
            OperacoesPaginasTests.Executar("INSERT IGNORE INTO TbOpr_SPEDContribuicoesCFOPM115M515 (cCfop, cEmpresa) VALUES (1102, 1)");

            var navegador = Incluir(1102);

            // Regex.Unescape turns escape sequences in the response back into characters before
            // the message is searched.
            Assert.Contains("CFOP Já Inserido.", Regex.Unescape(navegador.Html));
            Assert.Equal(1, Linhas(1102));
        }
    }
}
