/*
 * Drives the receivables cheque-entry page through a logged-in Navegador and checks the rows that
 * a confirmation leaves in the database. The constructor seeds customer 43 with an open situation,
 * a release operation and a credit-limit operation, a single-instalment cheque payment term, a
 * bank and a cost centre. It uses INSERT IGNORE, so every test instance finds the same rows.
 * Lancar opens the page, posts the header and clicks the launch button, and hands the header back
 * so each test resends it with its own later clicks. CHEQUES then joins cheque to instalment to
 * contract to read what was stored.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The receivables' cheque page (ContasReceber/Cheque/FrmInserirCheques, the cheques list's
    /// "Incluir") as the site serves it: a customer's cheque of a bank entered in one instalment,
    /// its number typed on the instalments' window, "Confirmar" records the title and its cheque.
    /// </summary>
    [Collection("Operacoes")]
    public class FinanceiroChequePaginasTests
    {
        /// <summary>
        /// Every post in this class goes back to this same address, from the launch through to the
        /// confirmation.
        /// </summary>
        private const string PAGINA = "/Operacoes/Financeiro/ContasReceber/Cheque/FrmInserirCheques.aspx?TabId=tabPanelPrincipal&GridId=grid";

        /// <summary>
        /// Reads each cheque of customer 43 along with its instalment's total and situation, and
        /// its bank, branch and issuer. The test compares the rows in this column order, so
        /// reordering the SELECT changes the expected string.
        /// </summary>
        private const string CHEQUES = "SELECT P.ValorCapitalTotal, P.cDocumentoSituacao, C.NumeroCheque, C.cBanco, C.Agencia, C.Emitente FROM TbFin_ChequeParcelaReceber C " +
            "INNER JOIN TbFin_DocumentoParcelaReceber P ON P.cDocumentoParcelaReceber = C.cDocumentoParcelaReceber " +
            "INNER JOIN TbFin_DocumentoContratoReceber T ON T.cDocumentoContratoReceber = P.cDocumentoContratoReceber WHERE T.cCliente = 43";

        private readonly SiteFixture site;

        public FinanceiroChequePaginasTests(SiteFixture site)
        {
            // The seed runs for every test instance. INSERT IGNORE leaves keys that already exist
            // untouched. The batch first relaxes sql_mode and foreign-key checks, then runs the
            // inserts that follow them.
            this.site = site;
            // The customer 43 released with a credit limit, the cheque payment term, the bank and the cost centre
            OperacoesPaginasTests.Executar("SET SESSION sql_mode = ''", "SET SESSION foreign_key_checks = 0",
                "INSERT IGNORE INTO TbCad_FinanceiroDocumentoSituacao (cDocumentoSituacao, Descricao, Liquidado) VALUES (1, 'ABERTO', 0)",
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa) VALUES (43, 'PEDRO CLIENTE', '12345678909', 'F')",
                "INSERT IGNORE INTO TbCad_PessoaFisica (cPessoa) VALUES (43)",
                "INSERT IGNORE INTO TbCad_Cliente (cCliente, cPessoa) VALUES (43, 43)",
                "INSERT IGNORE INTO TbOpr_Operacao (cOperacao, cEmpresa, cUsuario, Descricao, Data, Hora) VALUES (9044, 1, 1, 'LIBERACAO DE CLIENTE', NOW(), CURTIME()), (9045, 1, 1, 'LIMITE DE CLIENTE', NOW(), CURTIME())",
                "INSERT IGNORE INTO TbOpr_ClienteBloqueioLiberacao (cOperacao, cEmpresa, cCliente, Bloqueado) VALUES (9044, 1, 43, 0)",
                "INSERT IGNORE INTO TbOpr_ClienteLimite (cOperacao, cEmpresa, cCliente, ValorLimite) VALUES (9045, 1, 43, 1000)",
                "INSERT IGNORE INTO TbCad_FinanceiroMeioPagamento (cMeioPagamento, Descricao, Dinheiro, Prazo) VALUES (6, 'CHEQUE', 0, 1)",
                "INSERT IGNORE INTO TbCad_FinanceiroFormaPagamento (cFormaPagamento, cMeioPagamento, Descricao, QtdeParcelas, DiasEntreParcelas, UsaMaxParcelas, Venda) VALUES (43, 6, 'CHEQUE 30 DIAS', 1, 30, 0, 1)",
                "INSERT IGNORE INTO TbCad_FinanceiroBanco (cBanco, Descricao) VALUES (1, 'BANCO DO BRASIL')",
                "INSERT IGNORE INTO TbCad_FinanceiroCentroCusto (cCentroCusto, Descricao) VALUES (41, 'MERCADORIAS')");
        }

        /// <summary>The cheque of 200,00 launched on the page: the header, the bank and the issuer typed, "Lançar" opens the instalments' window.</summary>
        private Navegador Lancar(out Dictionary<string, string> cabecalho)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            navegador.Abrir(PAGINA);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            // The header is returned through cabecalho so a test can resend the same fields with
            // its later clicks. Amounts are typed with a decimal comma, as the page shows them.
            cabecalho = new Dictionary<string, string>
            {
                ["txtCliente"] = "43", ["txtCentroCusto"] = "41", ["TxtFormaPagamento"] = "43", ["txtParcelas"] = "1", ["txtValor"] = "200,00",
                ["txtDataEmissao"] = "2026-11-10", ["txtDataPrimeiroVencimento"] = "2026-12-10",
                ["txtBanco"] = "1", ["txtAgencia"] = "0123", ["txtConta"] = "45678-9", ["txtEmitente"] = "PEDRO CLIENTE"
            };
            // The launch control's id is BtnLancar, with a capital B, which is not the same id as
            // the btnLancar used on the payables page.
            OperacoesPaginasTests.Clicar(navegador, PAGINA, "BtnLancar", cabecalho);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            return navegador;
        }

        [Fact]
        public void ChequeDoClienteLancadoComSeuNumero()
        {
            var navegador = Lancar(out var cabecalho);
            // the number typed for every instalment ("Alterar Todos"), then confirmed
            OperacoesPaginasTests.Clicar(navegador, PAGINA, "btnAlterarTodos", new Dictionary<string, string>(cabecalho) { ["txtNumeroCheque"] = "850001", ["txtDataVencimento"] = "2026-12-10" });
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            OperacoesPaginasTests.Clicar(navegador, PAGINA, "btnConfirmar", cabecalho);

            // Regex.Unescape turns escaped characters in the response back into plain text, so the
            // message can be found as written.
            Assert.Contains("Cheque(s) incluido(s) com sucesso!", Regex.Unescape(navegador.Html));
            // Each row is joined with '|' in the invariant culture, so the total prints as 200.00
            // with a dot although it was typed as 200,00. The single expected string requires
            // exactly one cheque row for customer 43 when this runs.
            Assert.Equal(new[] { "200.00|1|850001|1|0123|PEDRO CLIENTE" }, OperacoesPaginasTests.Consultar(CHEQUES)
                .Select(l => string.Join("|", l.Select(c => System.Convert.ToString(c, System.Globalization.CultureInfo.InvariantCulture)))));
        }

        [Fact]
        public void ChequeSemNumeroERecusado()
        {
            // The count is taken before the launch, so the check below compares against whatever
            // rows were already present.
            int antes = OperacoesPaginasTests.Consultar(CHEQUES).Count;
            var navegador = Lancar(out var cabecalho);

            // Confirms straight after the launch, with no cheque number typed on any instalment.
            OperacoesPaginasTests.Clicar(navegador, PAGINA, "btnConfirmar", cabecalho);

            Assert.Contains("O campo 'Numero do Cheque' da parcela Nº 1, é obrigatório!", Regex.Unescape(navegador.Html));
            // An unchanged count shows that the refused confirmation stored no cheque.
            Assert.Equal(antes, OperacoesPaginasTests.Consultar(CHEQUES).Count);
        }
    }
}
