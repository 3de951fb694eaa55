/*
 * Enters a card sale on the receivables' card page and checks the card instalments it records. The
 * constructor seeds the customer with its release and limit, the card payment term, the network
 * and the cost centre. Lancar logs in, opens the page and posts the header with BtnLancar; each
 * test then either confirms the sale or inspects the refusal. CARTOES reads every card instalment
 * of customer 44, so the refusal test compares counts before and after instead of expecting none.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The receivables' card page (ContasReceber/Cartao/FrmInserirCartoes, the cards list's "Incluir")
    /// as the site serves it: a customer's card sale of a network entered in two instalments,
    /// "Confirmar" records the title and its card instalments.
    /// </summary>
    [Collection("Operacoes")]
    public class FinanceiroCartaoPaginasTests
    {
        private const string PAGINA = "/Operacoes/Financeiro/ContasReceber/Cartao/FrmInserirCartoes.aspx?TabId=tabPanelPrincipal&GridId=grid";

        /// <summary>
        /// Joins each card instalment to its receivable instalment and title, giving the
        /// instalment's capital total and its network, in instalment order.
        /// </summary>
        private const string CARTOES = "SELECT P.ValorCapitalTotal, C.cRedeCartao FROM TbFin_CartaoParcelaReceber C " +
            "INNER JOIN TbFin_DocumentoParcelaReceber P ON P.cDocumentoParcelaReceber = C.cDocumentoParcelaReceber " +
            "INNER JOIN TbFin_DocumentoContratoReceber T ON T.cDocumentoContratoReceber = P.cDocumentoContratoReceber WHERE T.cCliente = 44 ORDER BY P.Parcela";

        private readonly SiteFixture site;

        public FinanceiroCartaoPaginasTests(SiteFixture site)
        {
            this.site = site;
            // The customer 44 released with a credit limit, the card payment term in two instalments, the card network and the cost centre
            OperacoesPaginasTests.Executar("SET SESSION sql_mode = ''", "SET SESSION foreign_key_checks = 0",
                "INSERT IGNORE INTO TbCad_FinanceiroDocumentoSituacao (cDocumentoSituacao, Descricao, Liquidado) VALUES (1, 'ABERTO', 0)",
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa) VALUES (44, 'RITA CLIENTE', '98765432100', 'F')",
                "INSERT IGNORE INTO TbCad_PessoaFisica (cPessoa) VALUES (44)",
                "INSERT IGNORE INTO TbCad_Cliente (cCliente, cPessoa) VALUES (44, 44)",
                "INSERT IGNORE INTO TbOpr_Operacao (cOperacao, cEmpresa, cUsuario, Descricao, Data, Hora) VALUES (9048, 1, 1, 'LIBERACAO DE CLIENTE', NOW(), CURTIME()), (9049, 1, 1, 'LIMITE DE CLIENTE', NOW(), CURTIME())",
                "INSERT IGNORE INTO TbOpr_ClienteBloqueioLiberacao (cOperacao, cEmpresa, cCliente, Bloqueado) VALUES (9048, 1, 44, 0)",
                "INSERT IGNORE INTO TbOpr_ClienteLimite (cOperacao, cEmpresa, cCliente, ValorLimite) VALUES (9049, 1, 44, 1000)",
                "INSERT IGNORE INTO TbCad_FinanceiroMeioPagamento (cMeioPagamento, Descricao, Dinheiro, Prazo, Cartao) VALUES (9, 'CARTAO CREDITO', 0, 1, 1)",
                "INSERT IGNORE INTO TbCad_FinanceiroFormaPagamento (cFormaPagamento, cMeioPagamento, Descricao, QtdeParcelas, DiasEntreParcelas, UsaMaxParcelas, Venda) VALUES (44, 9, 'CARTAO 2X', 2, 30, 0, 1)",
                "INSERT IGNORE INTO TbCad_FinanceiroOperadoraCartao (cOperadoraCartao, Descricao, DiasCompensacao) VALUES (44, 'REDE EXEMPLO', 30)",
                "INSERT IGNORE INTO TbCad_FinanceiroCentroCusto (cCentroCusto, Descricao) VALUES (41, 'MERCADORIAS')");
        }

        /// <summary>The card sale of 300,00 on the page: the header and the network (if given) typed, "Lançar", then "Confirmar".</summary>
        private Navegador Lancar(string rede)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            navegador.Abrir(PAGINA);
            Assert.Null(PaginaCadastro.Falha(navegador));
            // Dates are typed as yyyy-MM-dd, while the value keeps the comma decimal. An empty
            // rede leaves the network out, which the refusal test relies on.
            var cabecalho = new Dictionary<string, string>
            {
                ["txtCliente"] = "44", ["txtCentroCusto"] = "41", ["TxtFormaPagamento"] = "44", ["txtParcelas"] = "2", ["txtValor"] = "300,00",
                ["txtDataEmissao"] = "2026-11-10", ["txtDataPrimeiroVencimento"] = "2026-12-10", ["txtRedeCartao"] = rede, ["txtAutorizacao"] = "A1B2C3"
            };
            // Only the header is posted here; the confirmation is a separate click made by the
            // caller.
            OperacoesPaginasTests.Clicar(navegador, PAGINA, "BtnLancar", cabecalho);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            return navegador;
        }

        [Fact]
        public void VendaNoCartaoLancadaEmDuasParcelas()
        {
            var navegador = Lancar("44");
            // The confirmation posts the header fields again, with network 44.
            OperacoesPaginasTests.Clicar(navegador, PAGINA, "btnConfirmar", new Dictionary<string, string>
            {
                ["txtCliente"] = "44", ["txtCentroCusto"] = "41", ["TxtFormaPagamento"] = "44", ["txtParcelas"] = "2", ["txtValor"] = "300,00", ["txtRedeCartao"] = "44", ["txtAutorizacao"] = "A1B2C3"
            });

            // The message sits in script text with backslash escapes, which Regex.Unescape turns
            // back into characters before the search.
            Assert.Contains("Cartão(es) incluida(s) com sucesso!", Regex.Unescape(navegador.Html));
            // 300,00 in two instalments gives 150.00 each, both on network 44. The invariant
            // culture prints the decimals with a point.
            Assert.Equal(new[] { "150.00|44", "150.00|44" }, OperacoesPaginasTests.Consultar(CARTOES)
                .Select(l => string.Join("|", l.Select(c => System.Convert.ToString(c, System.Globalization.CultureInfo.InvariantCulture)))));
        }

        [Fact]
        public void CartaoSemRedeERecusado()
        {
            // Rows already left for customer 44 by other tests are counted first.
            int antes = OperacoesPaginasTests.Consultar(CARTOES).Count;

            var navegador = Lancar("");

            Assert.Contains("É necessários selecionar a rede do cartão.", Regex.Unescape(navegador.Html));
            // The refused sale added no card instalment.
            Assert.Equal(antes, OperacoesPaginasTests.Consultar(CARTOES).Count);
        }
    }
}
