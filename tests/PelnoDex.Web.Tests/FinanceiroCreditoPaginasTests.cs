/*
 * Drives the customer-credit inclusion page through a logged-in session and checks the credit
 * movements it writes for person 46. The constructor seeds the person, its customer row and cost
 * centre 48. Incluir looks up the page's id, opens the page and posts the form with the given
 * amount. Each test counts the movements before the post and compares the count afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The customer credit's inclusion page (Credito/FrmInclusaoCredito) as the site serves it, as the
    /// credit movements page opens it for a credit: the customer, the cost centre and the amount
    /// typed, "Confirmar" records the customer's credit.
    /// </summary>
    [Collection("Operacoes")]
    public class FinanceiroCreditoPaginasTests
    {
        /// <summary>
        /// Movements of person 46. New rows are found by skipping the count taken before the post,
        /// and their columns are compared in this order.
        /// </summary>
        private const string MOVIMENTOS = "SELECT Credito, Debito, cCentroCusto, NumeroDocumento FROM TbOpr_FinanceiroCreditoMovimentacao WHERE cPessoa = 46";

        private readonly SiteFixture site;

        public FinanceiroCreditoPaginasTests(SiteFixture site)
        {
            this.site = site;
            OperacoesPaginasTests.Executar(
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa) VALUES (46, 'CARLOS CLIENTE', '86288366757', 'F')",
                "INSERT IGNORE INTO TbCad_PessoaFisica (cPessoa) VALUES (46)",
                "INSERT IGNORE INTO TbCad_Cliente (cCliente, cPessoa) VALUES (46, 46)",
                "INSERT IGNORE INTO TbCad_FinanceiroCentroCusto (cCentroCusto, Descricao) VALUES (48, 'CREDITOS')");
        }

        private Navegador Incluir(string valor)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            // The page's id comes from TbSys_Page, looked up by its URL, and goes into the
            // address. [0][0] takes the first column of the first row, so that row must exist.
            object pageId = OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '~/Operacoes/Financeiro/Credito/FrmInclusaoCredito.aspx'")[0][0];
            string pagina = "/Operacoes/Financeiro/Credito/FrmInclusaoCredito.aspx?IsDebito=False&PageId=" + pageId + "&TabId=tabPanelPrincipal&GridId=gridtabPanelPrincipal&PessoaId=";
            navegador.Abrir(pagina);
            // A null result from PaginaCadastro.Falha is how this checks that the page opened
            // without a failure.
            Assert.Null(PaginaCadastro.Falha(navegador));

            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmar", new Dictionary<string, string>
            {
                ["txtCliente"] = "46", ["txtCentroCusto"] = "48", ["txtValor"] = valor, ["txtData"] = "2026-11-10", ["txtNumeroDocumento"] = "DEV 77"
            });
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            return navegador;
        }

        [Fact]
        public void CreditoDoClienteIncluido()
        {
            int antes = OperacoesPaginasTests.Consultar(MOVIMENTOS).Count;

            var navegador = Incluir("120,00");

            Assert.Contains("Inclusão realizada com sucesso.", Regex.Unescape(navegador.Html));
            // Skip(antes) drops the rows that were present before the post, and Single requires
            // that the post added exactly one.
            var movimento = OperacoesPaginasTests.Consultar(MOVIMENTOS).Skip(antes).Single();
            // cCentroCusto is converted to Int32 so it compares equal to the literal 48 whatever
            // integer type the query returns. The amount is expected as 120m, from the 120,00 that
            // was typed.
            Assert.Equal(new object[] { 120m, 0m, 48, "DEV 77" }, new object[] { movimento[0], movimento[1], System.Convert.ToInt32(movimento[2]), movimento[3] });
        }

        [Fact]
        public void ValorZeroERecusado()
        {
            int antes = OperacoesPaginasTests.Consultar(MOVIMENTOS).Count;

            var navegador = Incluir("0");

            Assert.Contains("O valor não pode ser zero.", Regex.Unescape(navegador.Html));
            // An unchanged count shows that the zero amount wrote no movement.
            Assert.Equal(antes, OperacoesPaginasTests.Consultar(MOVIMENTOS).Count);
        }
    }
}
