/*
 * Drives the receipt printing page. The receipt fields are posted with the confirm button, which
 * answers with a yes/no message box. The answer is then sent as a call to the page's resource
 * manager, with the fields under their posted names. The constructor empties
 * TbOpr_ReciboImpressao, so the tests can expect exactly one receipt or none. The success test
 * also opens the report address found in the response.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The receipt printing page as the site serves it: the receipt typed in its window and confirmed
    /// ("Deseja Realmente Emitir o Recibo?" answered yes) is saved with its operation and printed.
    /// </summary>
    [Collection("Operacoes")]
    public class ImpressoesPaginasTests
    {
        private const string PAGINA = "/Operacoes/Impressoes/ReciboImpressao/FrmReciboImpressao.aspx?Q=1&TabId=tabPanelPrincipal";

        /// <summary>The page's resource manager (in its root master), which runs the answer of a message box.</summary>
        private const string GERENCIADOR = "ctl00$ctl00$ctl00$contentResourceManager$resourceManagerGenericoBase";

        private readonly SiteFixture site;

        public ImpressoesPaginasTests(SiteFixture site)
        {
            this.site = site;
            // Emptied for every test instance, which the Single and Empty checks below depend on.
            OperacoesPaginasTests.Executar("DELETE FROM TbOpr_ReciboImpressao");
        }

        private Navegador Emitir(string valor)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            navegador.Abrir(PAGINA);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            var campos = new Dictionary<string, string>
            {
                ["txtValor"] = valor, ["txtDataRecibo"] = "2026-11-10", ["txtPessoaRecebiPago"] = "JOAO DA SILVA",
                ["txtReferente"] = "ALUGUEL DE NOVEMBRO", ["txtDocumento"] = "123", ["txtCidade"] = "CURITIBA"
            };
            // The fields are copied under the names the page posts them with, because Chamar is
            // given those names while OperacoesPaginasTests.Clicar takes the same fields by id.
            var nomes = campos.ToDictionary(x => OperacoesPaginasTests.Nome(navegador, x.Key), x => x.Value);

            OperacoesPaginasTests.Clicar(navegador, PAGINA, "btnConfirmar", campos);
            // The first click answers with the confirmation question.
            Assert.Contains("Deseja Realmente Emitir o Recibo?", navegador.Html);

            // result=true is the yes to that question, sent with the fields to the manager's
            // ConfirmarRecibo.
            nomes["result"] = "true";
            navegador.Chamar(PAGINA, GERENCIADOR, "ConfirmarRecibo", nomes);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            return navegador;
        }

        [Fact]
        public void ReciboConfirmadoESalvoComSuaOperacao()
        {
            var navegador = Emitir("150,00");

            // Joins each receipt to its operation on both cOperacao and cEmpresa, so the inner
            // join also requires that operation to exist.
            var recibo = OperacoesPaginasTests.Consultar("SELECT R.ValorRecibo, R.PessoaRecebidoPago, R.Cidade, R.TipoOperacao, O.Descricao FROM TbOpr_ReciboImpressao R " +
                "INNER JOIN TbOpr_Operacao O ON O.cOperacao = R.cOperacao AND O.cEmpresa = R.cEmpresa");
            Assert.Single(recibo);
            Assert.Equal(150m, (decimal)recibo[0][0]);
            Assert.Equal("JOAO DA SILVA", recibo[0][1]);
            // The operation's description starts with the receipt prefix and continues with
            // further text.
            Assert.StartsWith("Emissão de Recibo - ", (string)recibo[0][4]);

            // The window of the receipt's report opens, with the report
            var relatorio = Regex.Match(navegador.Html, "showWindowImpressao\\([^)]*'http://[^/]+(/Relatorios/FrmShellReport\\.aspx\\?ReportId=[^']+)'");
            // The report address comes from the showWindowImpressao call, with its scheme and host
            // stripped, so it is opened relative to the test site.
            Assert.True(relatorio.Success, "the receipt's report window opens");
            navegador.Abrir(relatorio.Groups[1].Value);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
        }

        [Fact]
        public void ReciboSemValorERecusado()
        {
            var navegador = Emitir("0");

            // Only the start of the message is checked, and with no accented character, since this
            // Html is not unescaped.
            Assert.Contains("Valor Inv", navegador.Html);
            // An empty table shows that the zero value saved no receipt.
            Assert.Empty(OperacoesPaginasTests.Consultar("SELECT cReciboImpressao FROM TbOpr_ReciboImpressao"));
        }
    }
}
