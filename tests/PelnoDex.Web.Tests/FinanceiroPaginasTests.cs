/*
 * Drives the treasury inclusion page to put a credit into treasury 1 and checks the cash movement
 * it writes. The constructor seeds cost centre 13 and treasury 1 and then empties the
 * cash-movement table, so each test starts from no movements and can assert an exact count.
 * Incluir opens the page by its id from TbSys_Page and posts the treasury, cost centre, amount and
 * note.
 */
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The treasury's inclusion page as the site serves it, as its movements page opens it for a
    /// credit: the treasury, the cost centre and the amount typed, "Confirmar" records the cash
    /// movement in the treasury.
    /// </summary>
    [Collection("Operacoes")]
    public class FinanceiroPaginasTests
    {
        private readonly SiteFixture site;

        public FinanceiroPaginasTests(SiteFixture site)
        {
            this.site = site;
            // The DELETE runs for every test instance. It is what lets CreditoEntraNaTesouraria
            // expect a single row and ValorZeroERecusado expect none. It also clears movements
            // that other classes sharing the collection wrote.
            OperacoesPaginasTests.Executar(
                "INSERT IGNORE INTO TbCad_FinanceiroCentroCusto (cCentroCusto, Descricao) VALUES (13, 'DESPESAS')",
                "INSERT IGNORE INTO TbCad_FinanceiroTesouraria (cTesouraria, cEmpresa, Descricao, Ativo) VALUES (1, 1, 'COFRE', 1)",
                "DELETE FROM TbOpr_FinanceiroTesourariaMovimentacaoEspecie");
        }

        private Navegador Incluir(string valor)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            object pageId = OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '~/Operacoes/Financeiro/Tesouraria/FrmInclusaoTesouraria.aspx'")[0][0];
            // IsDebito=false opens the page for a credit, which is why the success test reads the
            // Credito column.
            string pagina = "/Operacoes/Financeiro/Tesouraria/FrmInclusaoTesouraria.aspx?IsDebito=false&PageId=" + pageId + "&TabId=tabPanelPrincipal&GridId=grid";
            navegador.Abrir(pagina);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);

            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmar", new Dictionary<string, string>
            {
                ["txtTesouraria"] = "1", ["txtCentroCusto"] = "13", ["txtValor"] = valor, ["txtData"] = "2026-11-10", ["txtObservacao"] = "FUNDO DE TROCO"
            });
            return navegador;
        }

        [Fact]
        public void CreditoEntraNaTesouraria()
        {
            var navegador = Incluir("200,00");

            Assert.Contains("Inclusão realizada com sucesso.", Regex.Unescape(navegador.Html));
            // Reads only treasury 1's movements. Because the table was emptied, the one row must
            // come from this post.
            var movimento = OperacoesPaginasTests.Consultar("SELECT Credito, Debito, cCentroCusto, Observacao FROM TbOpr_FinanceiroTesourariaMovimentacaoEspecie WHERE cTesouraria = 1");
            Assert.Single(movimento);
            // Cast to decimal: the typed 200,00 is stored as 200.
            Assert.Equal(200m, (decimal)movimento[0][0]);
            Assert.Equal("FUNDO DE TROCO", movimento[0][3]);
        }

        [Fact]
        public void ValorZeroERecusado()
        {
            var navegador = Incluir("0");

            Assert.Contains("O valor não pode ser zero.", Regex.Unescape(navegador.Html));
            // Reads the whole table, which the constructor emptied, so any row at all would mean
            // the zero amount was recorded.
            Assert.Empty(OperacoesPaginasTests.Consultar("SELECT cTesourariaMovimentacaoEspecie FROM TbOpr_FinanceiroTesourariaMovimentacaoEspecie"));
        }
    }
}
