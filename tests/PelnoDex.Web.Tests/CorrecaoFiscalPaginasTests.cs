using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The fiscal correction page (Operacoes/EFD/FrmCorrecaoFiscal) as the site serves it: the own
    /// invoices of the period with the origin CFOP get the destination CFOP, on the invoice and on
    /// its items.
    /// </summary>
    [Collection("Operacoes")]
    public class CorrecaoFiscalPaginasTests
    {
        private const string PAGINA = "/Operacoes/EFD/FrmCorrecaoFiscal.aspx?Q=1&TabId=tabPanelPrincipal";

        private readonly SiteFixture site;

        public CorrecaoFiscalPaginasTests(SiteFixture site)
        {
            this.site = site;
            // The invoices' model, tax codes and CFOPs (the sale and the sale of goods charged before)
            SpedContribuicoesPaginasTests.Cadastrar();
            OperacoesPaginasTests.Executar("INSERT IGNORE INTO TbCad_EFD_CFOP (cCfop, Descricao, IsEntrada) VALUES (5405, 'VENDA DE MERCADORIA COM ST', 0)");
        }

        private static string Cfops(int numero) => string.Join(";", OperacoesPaginasTests.Consultar(
            "SELECT n.cCfop, i.cCfop FROM TbOpr_NotaFiscalPropria n JOIN TbOpr_NotaFiscalPropriaItem i ON i.Numero = n.Numero AND i.cEmpresa = n.cEmpresa WHERE n.Numero = " + numero)[0]);

        /// <summary>Runs the correction of the own invoices from CFOP 5102 to 5405 between the dates.</summary>
        private Navegador Executar(string dataInicial, string dataFinal)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            navegador.Abrir(PAGINA);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);

            var botao = Regex.Match(navegador.Html, "__doPostBack\\(&#39;([^&]*)&#39;[^>]*>Executar<");
            Assert.True(botao.Success, "Executar is on the page");
            OperacoesPaginasTests.Clicar(navegador, PAGINA, botao.Groups[1].Value, new Dictionary<string, string>
            {
                ["txtDataInicial"] = dataInicial, ["txtDataFinal"] = dataFinal, ["chkNotasProprias"] = "on", ["txtCfopOrigem"] = "5102", ["txtCfopDestino"] = "5405"
            });
            return navegador;
        }

        [Fact]
        public void CfopDasNotasDoPeriodoCorrigido()
        {
            // 7301 in May, 7302 on the 1st of June
            SpedContribuicoesPaginasTests.InserirNota(7301, "2025-05-20", 5102);
            SpedContribuicoesPaginasTests.InserirNota(7302, "2025-06-01", 5102);

            var navegador = Executar("2025-05-01", "2025-05-31");

            Assert.Contains("Corre\\u00E7\\u00E3o fiscal aplicada com sucesso.", navegador.Html);
            Assert.Equal("5405;5405", Cfops(7301));
            Assert.Equal("5102;5102", Cfops(7302));
        }

        [Fact]
        public void SemDataInicialERecusada()
        {
            SpedContribuicoesPaginasTests.InserirNota(7303, "2025-07-10", 5102);

            var navegador = Executar("", "2025-07-31");

            Assert.Contains("A data inicial n\\u00E3o pode ser vazia.", navegador.Html);
            Assert.Equal("5102;5102", Cfops(7303));
        }
    }
}
