/*
 * Checks two Web API routes together. The grid data route lists own invoices with their primary
 * keys, and those keys are posted to the summary route, whose totals are checked against the
 * seeded values. Only two of the three seeded invoices are chosen, so the third must not affect
 * the sums.
 */
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The own invoices' Web API as their grid calls it: the grid route returns the invoices, and the
    /// summary of those selected there adds up their totals and counts their items.
    /// </summary>
    [Collection("Operacoes")]
    public class NotaFiscalPropriaInfosTests
    {
        private readonly SiteFixture site;

        public NotaFiscalPropriaInfosTests(SiteFixture site)
        {
            // There is no guard here, so the seeding runs before every test; INSERT IGNORE keeps a
            // repeated run from failing on existing keys. Key checks are off because the
            // operation, CFOP and CST ids 1 are not inserted here.
            this.site = site;
            // Three invoices of series 7 (the third left unselected), the first with two items, the second with one.
            OperacoesPaginasTests.Executar(
                "SET FOREIGN_KEY_CHECKS = 0",
                "INSERT IGNORE INTO TbCad_NotaFiscalModelo (cNotaFiscalModelo, Descricao, IsPropria) VALUES ('55', 'NOTA FISCAL ELETRONICA', 1)",
                "INSERT IGNORE INTO TbOpr_NotaFiscalPropria (Numero, cEmpresa, cNotaFiscalModelo, Serie, cOperacao, cCfop, DataLancamento, " +
                "TotalProdutosValor, FreteValor, BaseCalculoIcmsValor, IcmsValor, DescontoValor, TotalNotaValor) VALUES " +
                "(4401, 1, '55', '7', 1, 1, CURDATE(), 100, 10, 100, 18, 0, 110), (4402, 1, '55', '7', 1, 1, CURDATE(), 50, 0, 50, 9, 5, 45), " +
                "(4403, 1, '55', '7', 1, 1, CURDATE(), 999, 0, 0, 0, 0, 999)",
                "INSERT IGNORE INTO TbOpr_NotaFiscalPropriaItem (cNotaFiscalPropriaItem, Numero, cEmpresa, cNotaFiscalModelo, Serie, cProdutoEmbalagem, Ncm, cCfop, cCstIcms, cCstPis, cCstCofins, cCstIpi) VALUES " +
                "(1, 4401, 1, '55', '7', 1, '22030000', 1, 1, 1, 1, 1), (2, 4401, 1, '55', '7', 1, '22030000', 1, 1, 1, 1, 1), " +
                "(1, 4402, 1, '55', '7', 1, '22030000', 1, 1, 1, 1, 1), (1, 4403, 1, '55', '7', 1, '22030000', 1, 1, 1, 1, 1)");
        }

        [Fact]
        public void ResumoDasNotasSelecionadasNaGrade()
        {
            // Logs in once; the same session posts both requests.
            var sitio = new Sitio(site.Url).Entrar();

            // Asks only for the Numero column, on the first page of up to 50 rows, as the grid
            // does.
            string linhas = sitio.Post("/api/NotaFiscalPropria/GetGridData", "application/json",
                "{\"EntityTypeName\":\"PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria.NotaFiscalPropriaVO\",\"AccessPaths\":[\"NotaFiscalPropriaVO__Numero\"]," +
                "\"HasPagination\":true,\"Filters\":{},\"OrderBy\":[],\"ColumnMetaDataInfo\":{},\"ExtraParams\":{\"start\":\"0\",\"limit\":\"50\"}}");
            // The response body is the failure message, so a server error shows its text.
            Assert.True(sitio.Status == HttpStatusCode.OK, linhas);
            // Takes the primary keys of invoices 4401 and 4402 only; the optional .0 matches a
            // number serialized as a double. Invoice 4403 is left out, so its 999 must not reach
            // any sum.
            string[] selecionadas = Regex.Matches(linhas, "\\{\"entity\":\\{\"NotaFiscalPropriaVO__Numero\":440[12](?:\\.0)?\\},\"PrimaryKey\":\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            Assert.True(selecionadas.Length == 2, linhas);

            // The selected keys are sent back as a JSON array of strings.
            string resumo = sitio.Post("/api/NotaFiscalPropria/GetNotaFiscalPropriaInfos", "application/json",
                "{\"PrimaryKeys\":[" + string.Join(",", selecionadas.Select(k => "\"" + k + "\"")) + "]}");

            Assert.True(sitio.Status == HttpStatusCode.OK, resumo);
            // Products: 100 + 50 = 150.
            Assert.Contains("\"TotalProdutosValor\":150.00", resumo);
            // ICMS: 18 + 9 = 27. Freight is 10 + 0, discount 0 + 5, and the total 110 + 45 = 155.
            Assert.Contains("\"ValorIcms\":27.00", resumo);
            Assert.Contains("\"ValorFrete\":10.00", resumo);
            Assert.Contains("\"ValorDesconto\":5.00", resumo);
            Assert.Contains("\"ValorTotal\":155.00", resumo);
            // Items: two of invoice 4401 plus one of 4402 make 3.
            Assert.Contains("\"QtdItens\":3", resumo);
        }
    }
}
