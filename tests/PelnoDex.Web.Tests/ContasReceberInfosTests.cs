/*
 * Drives the receivables grid and its selection summary over HTTP. The constructor seeds one
 * contract with three instalments straight into the database. The test posts the grid request,
 * pulls the primary keys of the seeded rows out of the returned JSON and posts them back to the
 * summary route. The summary's totals are then checked against the seeded capital, open and
 * cancelled amounts.
 */
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The receivables' Web API as the grid calls it: the grid route returns the instalments, and the
    /// summary of the rows selected there gives their capital, what remains open of those not
    /// cancelled and their interest.
    /// </summary>
    [Collection("Operacoes")]
    public class ContasReceberInfosTests
    {
        /// <summary>
        /// Grid request for the instalment entity with only the document number and capital
        /// columns, and a first page of up to 50 rows. The seeded rows must fall within that page
        /// for the key extraction below to find all three.
        /// </summary>
        private const string GRADE = "{\"EntityTypeName\":\"PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO\"," +
            "\"AccessPaths\":[\"DocumentoParcelaReceberVO__NumeroDocumento\",\"DocumentoParcelaReceberVO__ValorCapitalTotal\"],\"HasPagination\":true,\"Filters\":{},\"OrderBy\":[]," +
            "\"ColumnMetaDataInfo\":{},\"ExtraParams\":{\"start\":\"0\",\"limit\":\"50\"}}";

        private readonly SiteFixture site;

        /// <summary>
        /// Runs before every test. INSERT IGNORE leaves rows already present from an earlier run
        /// untouched, and switching off foreign key checks lets the contract and instalments go in
        /// without their referenced rows.
        /// </summary>
        public ContasReceberInfosTests(SiteFixture site)
        {
            this.site = site;
            // One customer's contract (the company's own person as the customer) with an open
            // instalment due in a month, one partly received and one cancelled.
            OperacoesPaginasTests.Executar(
                "SET FOREIGN_KEY_CHECKS = 0",
                "INSERT IGNORE INTO TbCad_FinanceiroDocumentoSituacao (cDocumentoSituacao, Descricao, Liquidado) VALUES (1, 'ABERTO', 0), (6, 'LIQUIDADO PARCIALMENTE', 0), (7, 'CANCELADO', 0)",
                "INSERT IGNORE INTO TbCad_Cliente (cCliente, cPessoa) VALUES (4201, 1)",
                "INSERT IGNORE INTO TbFin_DocumentoContratoReceber (cDocumentoContratoReceber, cEmpresa, cCliente, QuantidadeParcelas, ValorTotal, ValorPorParcela, DataEmissao, DataVencimento, cDocumentoSituacao, Persisted) " +
                "VALUES (4201, 1, 4201, 3, 230, 76.67, CURDATE(), DATE_ADD(CURDATE(), INTERVAL 30 DAY), 1, 1)",
                "INSERT IGNORE INTO TbFin_DocumentoParcelaReceber (cDocumentoParcelaReceber, cEmpresa, cDocumentoContratoReceber, Parcela, ValorCapitalTotal, ValorLiquidado, ValorRestante, " +
                "DataEmissao, DataVencimento, cCentroCusto, cDocumentoSituacao, Tipo, NumeroDocumento, cOperacaoRecebimento, cOperacaoGeradora, Persisted) VALUES " +
                "(4211, 1, 4201, 1, 100, 0, 100, CURDATE(), DATE_ADD(CURDATE(), INTERVAL 30 DAY), 1, 1, 0, 'DUP-4201/1', 1, 1, 1), " +
                "(4212, 1, 4201, 2, 80, 50, 30, CURDATE(), DATE_ADD(CURDATE(), INTERVAL 60 DAY), 1, 6, 0, 'DUP-4201/2', 1, 1, 1), " +
                "(4213, 1, 4201, 3, 50, 0, 50, CURDATE(), DATE_ADD(CURDATE(), INTERVAL 90 DAY), 1, 7, 0, 'DUP-4201/3', 1, 1, 1)");
        }

        [Fact]
        public void ResumoDasParcelasSelecionadasNaGrade()
        {
            var sitio = new Sitio(site.Url).Entrar();

            string linhas = sitio.Post("/api/ContasReceber/GetGridData", "application/json", GRADE);
            Assert.True(sitio.Status == HttpStatusCode.OK, linhas);
            Assert.Contains("DUP-4201/3", linhas);
            // Each match is one grid row: an entity object without nested braces that mentions a
            // seeded document number, followed by its PrimaryKey string, which group 1 captures.
            // The keys are passed back exactly as the grid returned them.
            string[] selecionadas = Regex.Matches(linhas, "\\{\"entity\":\\{[^}]*DUP-4201[^}]*\\},\"PrimaryKey\":\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(3, selecionadas.Length);

            string resumo = sitio.Post("/api/ContasReceber/GetContasReceberInfos", "application/json",
                "{\"PrimaryKeys\":[" + string.Join(",", selecionadas.Select(k => "\"" + k + "\"")) + "]}");

            Assert.True(sitio.Status == HttpStatusCode.OK, resumo);
            // Capital of all three selected is 100 + 80 + 50 = 230.00. The open total skips the
            // cancelled instalment (situation 7), so it is 100 + 30 = 130.00. None is past due, so
            // there is no interest.
            Assert.Contains("\"TotalSelecionado\":230.00", resumo);
            Assert.Contains("\"TotalSelecionadoAberto\":130.00", resumo);
            Assert.Contains("\"TotalJurosSelecionado\":0", resumo);
        }
    }
}
