/*
 * Drives payables and receivables end to end through the site. A supplier's duplicates are
 * entered, and the payment page is opened for their instalments with the keys passed encrypted.
 * The amounts are confirmed, cash from treasury 1 is given on a second session, and the final
 * confirmation settles the instalments. The constructor seeds situations, people, cost centres,
 * payment means and terms, the customer's release and limit, and the user and company preferences.
 * It then restarts the site once per run. Campos scrapes the text inputs so each postback resends
 * what the page shows, and Nome turns a control id into the name Campos keys it under.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Veltatec.Base.Utils;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// Payables and receivables through the site's pages, behind the contract check: a supplier's
    /// duplicates entered on ContasPagar/Duplicata/FrmInserirDuplicatas and paid on
    /// FrmContasPagarPagamento with cash from the treasury (FrmPagamentoDinheiro), as the payables
    /// list opens the payment for its selected rows.
    /// </summary>
    [Collection("Operacoes")]
    public class FinanceiroTitulosPaginasTests
    {
        private readonly SiteFixture site;

        public FinanceiroTitulosPaginasTests(SiteFixture site)
        {
            this.site = site;
            // Order matters in this batch. Foreign-key checks are switched off before the
            // operation rows are inserted. Each preference is deleted before it is inserted, so
            // TesourariaPadrao holds exactly one value (treasury 1) and
            // CentroCustoRecebimentoDocumento exactly one (cost centre 42). The UPDATE sets Venda
            // on form 41 even when INSERT IGNORE found that form already present.
            OperacoesPaginasTests.Executar(
                "INSERT IGNORE INTO TbCad_FinanceiroDocumentoSituacao (cDocumentoSituacao, Descricao, Liquidado) VALUES (1, 'ABERTO', 0), (2, 'LIQUIDADO', 1), (6, 'LIQUIDADO PARCIALMENTE', 0), (7, 'CANCELADO', 0)",
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa) VALUES (41, 'DISTRIBUIDORA EXEMPLO LTDA', '11444777000161', 'J')",
                "INSERT IGNORE INTO TbCad_PessoaJuridica (cPessoa) VALUES (41)",
                "INSERT IGNORE INTO TbCad_FinanceiroCentroCusto (cCentroCusto, Descricao) VALUES (41, 'MERCADORIAS'), (42, 'PAGAMENTOS')",
                "INSERT IGNORE INTO TbCad_FinanceiroMeioPagamento (cMeioPagamento, Descricao, Dinheiro, Prazo) VALUES (1, 'DINHEIRO', 1, 0), (4, 'DUPLICATA', 0, 1)",
                "INSERT IGNORE INTO TbCad_FinanceiroFormaPagamento (cFormaPagamento, cMeioPagamento, Descricao, QtdeParcelas, DiasEntreParcelas, UsaMaxParcelas, Compra) VALUES (1, 1, 'A VISTA', 1, 0, 0, 1), (41, 4, '2X 30 DIAS', 2, 30, 1, 1)",
                "UPDATE TbCad_FinanceiroFormaPagamento SET Venda = 1 WHERE cFormaPagamento = 41",
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa) VALUES (42, 'MARIA CLIENTE', '52998224725', 'F')",
                "INSERT IGNORE INTO TbCad_PessoaFisica (cPessoa) VALUES (42)",
                "INSERT IGNORE INTO TbCad_Cliente (cCliente, cPessoa) VALUES (42, 42)",
                // the customer released (not blocked) with a credit limit, as the client operations record them
                "SET SESSION foreign_key_checks = 0",
                "INSERT IGNORE INTO TbOpr_Operacao (cOperacao, cEmpresa, cUsuario, Descricao, Data, Hora) VALUES (9042, 1, 1, 'LIBERACAO DE CLIENTE', NOW(), CURTIME()), (9043, 1, 1, 'LIMITE DE CLIENTE', NOW(), CURTIME())",
                "INSERT IGNORE INTO TbOpr_ClienteBloqueioLiberacao (cOperacao, cEmpresa, cCliente, Bloqueado) VALUES (9042, 1, 42, 0)",
                "INSERT IGNORE INTO TbOpr_ClienteLimite (cOperacao, cEmpresa, cCliente, ValorLimite) VALUES (9043, 1, 42, 1000)",
                // the user's treasury, the cost centre of cash receipts (preferences, read when the site starts)
                "DELETE C FROM TbCad_UsuarioParametroConfig C INNER JOIN TbSys_UsuarioParametro P ON P.cUsuarioParametro = C.cUsuarioParametro WHERE C.cUsuario = 1 AND P.`Key` = 'TesourariaPadrao'",
                "INSERT INTO TbCad_UsuarioParametroConfig (cUsuarioParametro, cUsuario, cEmpresa, Value) SELECT cUsuarioParametro, 1, 1, '1' FROM TbSys_UsuarioParametro WHERE `Key` = 'TesourariaPadrao'",
                "DELETE C FROM TbCad_EmpresaParametroConfig C INNER JOIN TbSys_EmpresaParametro P ON P.cEmpresaParametro = C.cEmpresaParametro WHERE C.cEmpresa = 1 AND P.`Key` = 'CentroCustoRecebimentoDocumento'",
                "INSERT INTO TbCad_EmpresaParametroConfig (cEmpresaParametro, cEmpresa, Value) SELECT cEmpresaParametro, 1, '42' FROM TbSys_EmpresaParametro WHERE `Key` = 'CentroCustoRecebimentoDocumento'",
                "INSERT IGNORE INTO TbCad_FinanceiroTesouraria (cTesouraria, cEmpresa, Descricao, Ativo) VALUES (1, 1, 'COFRE', 1)");
            // Only the first instance in the run restarts the site, and later instances skip the
            // restart. The flag has to be static because xUnit builds a new class instance for
            // every test.
            if (!reiniciado)
                site.Reiniciar();
            reiniciado = true;
        }

        /// <summary>
        /// Shared by all instances of the class for the whole test run, and set once the first
        /// restart is done.
        /// </summary>
        private static bool reiniciado;

        /// <summary>The text fields of the page as it shows them (what the browser posts back with them).</summary>
        private static Dictionary<string, string> Campos(string html)
        {
            // Matches only the text inputs rendered with id, type, name and value in that order.
            // Matches are grouped by name and the first one kept, so a repeated name does not make
            // ToDictionary throw. Values are HTML-decoded, so text such as 300,00 posts back as
            // the browser would send it.
            return Regex.Matches(html, "<input id=\"[^\"]*\" type=\"text\" name=\"([^\"]+)\" value=\"([^\"]*)\"").Cast<Match>()
                .GroupBy(m => m.Groups[1].Value).ToDictionary(g => g.Key, g => WebUtility.HtmlDecode(g.First().Groups[2].Value));
        }

        /// <summary>Posts the open page with its text fields as shown and the click of a control (by id).</summary>
        private static void Postar(Navegador navegador, string pagina, string controle, Dictionary<string, string> campos)
        {
            // Unlike OperacoesPaginasTests.Clicar, which takes the fields by id, the fields here
            // are already keyed by their posted names. Only the clicked control is resolved
            // through Nome.
            navegador.Clicar(pagina, OperacoesPaginasTests.Nome(navegador, controle), campos);
        }

        /// <summary>The supplier's 300,00 in two duplicates, entered on the page: the instalments launched, then confirmed.</summary>
        private object LancarDuplicatas(Navegador navegador)
        {
            const string PAGINA = "/Operacoes/Financeiro/ContasPagar/Duplicata/FrmInserirDuplicatas.aspx?TabId=tabPanelPrincipal&GridId=grid";
            navegador.Abrir(PAGINA);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            // Payment form 41 is seeded with 2 instalments 30 days apart, so 300,00 splits into
            // two instalments of 150.00, which the test then checks.
            var cabecalho = new Dictionary<string, string>
            {
                ["txtPessoa"] = "41", ["txtCentroCusto"] = "41", ["TxtFormaPagamento"] = "41", ["txtParcelas"] = "2", ["txtValor"] = "300,00",
                ["txtDataEmissao"] = "2026-11-10", ["txtDataPrimeiroVencimento"] = "2026-12-10", ["txtReferencia"] = "NF 555"
            };
            OperacoesPaginasTests.Clicar(navegador, PAGINA, "btnLancar", cabecalho);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            // The confirmation resends the same header that was posted with the launch.
            OperacoesPaginasTests.Clicar(navegador, PAGINA, "btnConfirmar", cabecalho);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            // Newest contract of supplier 41 first, so [0][0] is the one just confirmed even when
            // earlier tests left others.
            var contrato = OperacoesPaginasTests.Consultar("SELECT cDocumentoContratoPagar FROM TbFin_DocumentoContratoPagar WHERE cPessoa = 41 ORDER BY cDocumentoContratoPagar DESC");
            Assert.NotEmpty(contrato);
            return contrato[0][0];
        }

        private static string[] Parcelas(object contrato)
        {
            // Returns one string per instalment in Parcela order, as situation|paid|remaining in
            // the invariant culture. An untouched 150,00 instalment reads 1|0.00|150.00 (situation
            // 1 is ABERTO), and a settled one reads 2|150.00|0.00.
            return OperacoesPaginasTests.Consultar("SELECT cDocumentoSituacao, ValorLiquidado, ValorRestante FROM TbFin_DocumentoParcelaPagar WHERE cDocumentoContratoPagar = " + contrato + " ORDER BY Parcela")
                .Select(l => string.Join("|", l.Select(c => System.Convert.ToString(c, System.Globalization.CultureInfo.InvariantCulture)))).ToArray();
        }

        /// <summary>The payment page as the list's "Pagar" opens it for the contract's instalments.</summary>
        private string AbrirPagamento(Navegador navegador, object contrato)
        {
            // Every instalment key of the contract, joined with ';' into one string before it is
            // encrypted.
            string chaves = string.Join(";", OperacoesPaginasTests.Consultar("SELECT cDocumentoParcelaPagar FROM TbFin_DocumentoParcelaPagar WHERE cDocumentoContratoPagar = " + contrato).Select(l => l[0]));
            object pageId = OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '~/Operacoes/Financeiro/ContasPagar/FrmContasPagarPagamento.aspx'")[0][0];
            // The encrypted keys are URL-encoded so whatever characters Encrypt returns pass
            // through the query string intact.
            string pagina = "/Operacoes/Financeiro/ContasPagar/FrmContasPagarPagamento.aspx?PageId=" + pageId + "&TabId=tabPanelPrincipal&GridId=grid&PrimaryKeys=" +
                WebUtility.UrlEncode(EncryptUtils.Encrypt(chaves)) + "&DocTipo=1";
            navegador.Abrir(pagina);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            return pagina;
        }

        [Fact]
        public void DuplicatasLancadasEPagasComDinheiroDaTesouraria()
        {
            // One session enters the duplicates and then pays them. The cash panel alone gets a
            // second session.
            var navegador = OperacoesPaginasTests.Entrar(site);
            object contrato = LancarDuplicatas(navegador);
            // Before the payment starts, both instalments are open with nothing paid.
            Assert.Equal(new[] { "1|0.00|150.00", "1|0.00|150.00" }, Parcelas(contrato));

            string pagina = AbrirPagamento(navegador, contrato);
            // The total shown on the payment page is the sum of both instalments, 150,00 + 150,00
            // = 300,00.
            Assert.Equal("300,00", Campos(navegador.Html)[OperacoesPaginasTests.Nome(navegador, "txtValorTotal")]);
            // The values are confirmed before a payment means is chosen.
            // PagamentoSemValoresDefinidosERecusado shows that confirming the payment without this
            // step is refused.
            Postar(navegador, pagina, "btnConfirmarValores", Campos(navegador.Html));
            Assert.Equal(HttpStatusCode.OK, navegador.Status);

            // the cash button loads the cash page into the payment panel (its own tab: another browser of the same user)
            Postar(navegador, pagina, "btnDinheiro", Campos(navegador.Html));
            // The cash page's address is taken from the .load({"url":...}) script in the response.
            // The lazy [^\"]*? skips any prefix before the path, so only the site-relative address
            // is captured. Regex.Unescape below undoes the script's escaping.
            string dinheiro = Regex.Match(navegador.Html, "\\.load\\(\\{\"url\":\"[^\"]*?(/Operacoes/Financeiro/ContasPagar/FrmPagamentoDinheiro\\.aspx[^\"]*)\"").Groups[1].Value;
            Assert.NotEmpty(dinheiro);
            // painel posts the cash details while navegador keeps the payment page open, and the
            // payment's own confirmation below then completes with that cash.
            var painel = OperacoesPaginasTests.Entrar(site);
            painel.Abrir(Regex.Unescape(dinheiro));
            Assert.Equal(HttpStatusCode.OK, painel.Status);
            var valor = Campos(painel.Html);
            // The cash page proposes the whole 300,00 still due.
            Assert.Equal("300,00", valor[OperacoesPaginasTests.Nome(painel, "txtValor")]);
            // Treasury 1 and cost centre 42 match the preferences that the constructor seeded.
            valor[OperacoesPaginasTests.Nome(painel, "txtTesouraria")] = "1";
            valor[OperacoesPaginasTests.Nome(painel, "txtCentroCusto")] = "42";
            painel.Clicar(Regex.Unescape(dinheiro), OperacoesPaginasTests.Nome(painel, "btnConfirmar"), valor);
            Assert.Equal(HttpStatusCode.OK, painel.Status);

            // The final confirmation runs on the original session, with the fields scraped again
            // from its current page.
            Postar(navegador, pagina, "btnConfirmar", Campos(navegador.Html));
            Assert.Contains("Pagamento concluído com sucesso!", Regex.Unescape(navegador.Html));
            // Each instalment is now situation 2 (LIQUIDADO), with 150.00 paid and nothing left.
            Assert.Equal(new[] { "2|150.00|0.00", "2|150.00|0.00" }, Parcelas(contrato));
            // The cash left treasury 1 as debits under cost centre 42, summing to the 300 paid.
            Assert.Equal(300m, (decimal)OperacoesPaginasTests.Consultar("SELECT SUM(Debito) FROM TbOpr_FinanceiroTesourariaMovimentacaoEspecie WHERE cTesouraria = 1 AND cCentroCusto = 42")[0][0]);
        }

        [Fact]
        public void PagamentoSemValoresDefinidosERecusado()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            object contrato = LancarDuplicatas(navegador);
            string pagina = AbrirPagamento(navegador, contrato);

            // Confirms without btnConfirmarValores and without any payment means.
            Postar(navegador, pagina, "btnConfirmar", Campos(navegador.Html));

            Assert.Contains("É necessário definir os valores antes da conclusão.", Regex.Unescape(navegador.Html));
            // After the refusal, both instalments are still open and untouched.
            Assert.Equal(new[] { "1|0.00|150.00", "1|0.00|150.00" }, Parcelas(contrato));
        }
    
        /// <summary>The customer's receivable entered on ContasReceber/Duplicata/FrmInserirDuplicatas, in the given instalments.</summary>
        private Navegador LancarReceber(string parcelas)
        {
            const string PAGINA = "/Operacoes/Financeiro/ContasReceber/Duplicata/FrmInserirDuplicatas.aspx?TabId=tabPanelPrincipal&GridId=grid";
            var navegador = OperacoesPaginasTests.Entrar(site);
            navegador.Abrir(PAGINA);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            // Uses the same form 41 as the payables, which the constructor also marked for sales.
            // The parcelas value is what the tests vary. This method only launches, and each
            // caller decides whether to confirm.
            var cabecalho = new Dictionary<string, string>
            {
                ["txtCliente"] = "42", ["txtCentroCusto"] = "41", ["TxtFormaPagamento"] = "41", ["txtParcelas"] = parcelas, ["txtValor"] = "200,00",
                ["txtDataEmissao"] = "2026-11-10", ["txtDataPrimeiroVencimento"] = "2026-12-10"
            };
            OperacoesPaginasTests.Clicar(navegador, PAGINA, "BtnLancar", cabecalho);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            return navegador;
        }

        /// <summary>
        /// 200,00 due in one duplicate, 80,00 of it received in cash into the treasury on
        /// FrmContasReceberRecebimento (its cash page FrmRecebimentoDinheiro): the title stays open with the rest.
        /// </summary>
        [Fact]
        public void DuplicataRecebidaEmParteFicaAbertaComORestante()
        {
            // One instalment of 200,00 under form 41.
            var navegador = LancarReceber("1");
            // Confirms with the same fields that LancarReceber posted for a single instalment.
            OperacoesPaginasTests.Clicar(navegador, "/Operacoes/Financeiro/ContasReceber/Duplicata/FrmInserirDuplicatas.aspx?TabId=tabPanelPrincipal&GridId=grid", "btnConfirmar",
                new Dictionary<string, string> { ["txtCliente"] = "42", ["txtCentroCusto"] = "41", ["TxtFormaPagamento"] = "41", ["txtParcelas"] = "1", ["txtValor"] = "200,00", ["txtDataEmissao"] = "2026-11-10", ["txtDataPrimeiroVencimento"] = "2026-12-10" });
            // The newest instalment of customer 42, taken to be the one just confirmed.
            var parcela = OperacoesPaginasTests.Consultar("SELECT P.cDocumentoParcelaReceber FROM TbFin_DocumentoParcelaReceber P INNER JOIN TbFin_DocumentoContratoReceber C ON C.cDocumentoContratoReceber = P.cDocumentoContratoReceber " +
                "WHERE C.cCliente = 42 ORDER BY P.cDocumentoParcelaReceber DESC");
            Assert.NotEmpty(parcela);

            object pageId = OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '~/Operacoes/Financeiro/ContasReceber/FrmContasReceberRecebimento.aspx'")[0][0];
            // A single key needs no ';' joining. It is encrypted and URL-encoded into PrimaryKeys
            // in the same way as for the payables.
            string pagina = "/Operacoes/Financeiro/ContasReceber/FrmContasReceberRecebimento.aspx?PageId=" + pageId + "&TabId=tabPanelPrincipal&GridId=grid&PrimaryKeys=" +
                WebUtility.UrlEncode(EncryptUtils.Encrypt(System.Convert.ToString(parcela[0][0]))) + "&DocTipo=1";
            navegador.Abrir(pagina);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            Assert.Equal("200,00", Campos(navegador.Html)[OperacoesPaginasTests.Nome(navegador, "txtValorTotal")]);
            // The values are confirmed before cash is chosen, as in the payment flow.
            Postar(navegador, pagina, "btnConfirmarValores", Campos(navegador.Html));
            Postar(navegador, pagina, "btnDinheiro", Campos(navegador.Html));
            string dinheiro = Regex.Match(navegador.Html, "\\.load\\(\\{\"url\":\"[^\"]*?(/Operacoes/Financeiro/ContasReceber/FrmRecebimentoDinheiro\\.aspx[^\"]*)\"").Groups[1].Value;
            Assert.NotEmpty(dinheiro);
            dinheiro = Regex.Unescape(dinheiro);

            var painel = OperacoesPaginasTests.Entrar(site);
            // A second session opens the cash panel, as in the payment test.
            painel.Abrir(dinheiro);
            var valor = Campos(painel.Html);
            Assert.Equal("200,00", valor[OperacoesPaginasTests.Nome(painel, "txtValor")]);
            // Only 80,00 of the 200,00 is received, which leaves 120,00 due.
            valor[OperacoesPaginasTests.Nome(painel, "txtValor")] = "80,00";
            valor[OperacoesPaginasTests.Nome(painel, "txtTesouraria")] = "1";
            valor[OperacoesPaginasTests.Nome(painel, "txtCentroCusto")] = "42";
            painel.Clicar(dinheiro, OperacoesPaginasTests.Nome(painel, "btnConfirmar"), valor);
            Assert.Equal(HttpStatusCode.OK, painel.Status);

            // The confirmation resends the page's fields, and the receipt completes with the cash
            // that was recorded on the panel.
            Postar(navegador, pagina, "btnConfirmar", Campos(navegador.Html));
            Assert.Contains("Recebimento concluído com sucesso.", Regex.Unescape(navegador.Html));
            // the instalment is settled in part and the rest stays open in the contract, in the instalment that re-bills it
            Assert.Equal(new[] { "6|80.00|0.00|0", "1|0.00|120.00|1" }, OperacoesPaginasTests.Consultar("SELECT cDocumentoSituacao, ValorLiquidado, ValorRestante, Refaturada FROM TbFin_DocumentoParcelaReceber " +
                    "WHERE cDocumentoContratoReceber = (SELECT cDocumentoContratoReceber FROM TbFin_DocumentoParcelaReceber WHERE cDocumentoParcelaReceber = " + parcela[0][0] + ") ORDER BY cDocumentoParcelaReceber")
                .Select(l => string.Join("|", l.Select(c => System.Convert.ToString(c, System.Globalization.CultureInfo.InvariantCulture)))));
            // 80 was credited to treasury 1 under cost centre 42. In the row check above,
            // situation 6 is LIQUIDADO PARCIALMENTE: the original instalment closes with 80.00
            // paid, and a second instalment flagged Refaturada carries 200 − 80 = 120.00 open.
            Assert.Equal(80m, (decimal)OperacoesPaginasTests.Consultar("SELECT SUM(Credito) FROM TbOpr_FinanceiroTesourariaMovimentacaoEspecie WHERE cTesouraria = 1 AND cCentroCusto = 42")[0][0]);
        }

        [Fact]
        public void MaisParcelasQueAFormaPermiteSaoRecusadas()
        {
            // The contracts of customer 42 are counted before and after, to show that the refused
            // launch created none.
            const string CONTRATOS = "SELECT cDocumentoContratoReceber FROM TbFin_DocumentoContratoReceber WHERE cCliente = 42";
            int antes = OperacoesPaginasTests.Consultar(CONTRATOS).Count;

            // Asks for 3 instalments under form 41, which was seeded with 2.
            var navegador = LancarReceber("3");

            Assert.Contains("Você não pode adicionar mais que 2 parcelas!", Regex.Unescape(navegador.Html));
            Assert.Equal(antes, OperacoesPaginasTests.Consultar(CONTRATOS).Count);
        }
    }
}
