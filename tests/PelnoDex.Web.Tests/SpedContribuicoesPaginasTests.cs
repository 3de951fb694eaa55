using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The SPED Contribuições (PIS/COFINS) page as the site serves it: the period and the regime
    /// chosen, "Gerar SPED Contribuições" answers the month's file of the logged company, with its
    /// own invoices of the month and the contributions they bear, as a download.
    /// </summary>
    [Collection("Operacoes")]
    public class SpedContribuicoesPaginasTests
    {
        private const string PAGINA = "/Operacoes/EFD/FrmSPEDContribuicoes.aspx?Q=1&TabId=tabPanelPrincipal";

        private readonly SiteFixture site;

        public SpedContribuicoesPaginasTests(SiteFixture site)
        {
            this.site = site;
            Cadastrar();
        }

        /// <summary>The company's address and the invoices' model, CFOP and tax codes.</summary>
        internal static void Cadastrar()
        {
            OperacoesPaginasTests.Executar(
                // The company's address in Curitiba, which the file's opening record carries
                "INSERT IGNORE INTO TbCad_Pais (cPais, Nome) VALUES (1058, 'BRASIL')",
                "INSERT IGNORE INTO TbCad_UF (cUF, Nome, UF, Sistema) VALUES (41, 'PARANA', 'PR', 1)",
                "INSERT IGNORE INTO TbCad_Municipio (cMunicipio, Nome, UF, cUF, cPais, Sistema) VALUES (4106902, 'CURITIBA', 'PR', 41, 1058, 1)",
                "INSERT IGNORE INTO TbCad_Bairro (cBairro, Nome) VALUES (1, 'CENTRO')",
                "INSERT IGNORE INTO TbCad_PessoaEndereco (cEndereco, cPessoa, CEP, Descricao, Numero, cMunicipio, cBairro, Padrao) VALUES (1, 1, '80020310', 'RUA XV DE NOVEMBRO', '100', 4106902, 1, 1)",
                // The model, the sale CFOP and the item's tax codes
                "INSERT IGNORE INTO TbCad_NotaFiscalModelo (cNotaFiscalModelo, Descricao) VALUES ('55', 'NOTA FISCAL ELETRONICA')",
                "INSERT IGNORE INTO TbCad_EFD_CFOP (cCfop, Descricao, IsEntrada) VALUES (5102, 'VENDA DE MERCADORIA', 0)",
                "INSERT IGNORE INTO TbCad_EFD_CST_ICMS (cCstIcms, Data, IsSimplesNacional) VALUES ('00', '2026-01-01', 0)",
                "INSERT IGNORE INTO TbCad_EFD_CST_IPI (cCstIpi, Data) VALUES ('50', '2026-01-01')",
                "INSERT IGNORE INTO TbCad_EFD_CST_PIS (cCstPis, Data) VALUES ('50', '2026-01-01')",
                "INSERT IGNORE INTO TbCad_EFD_CST_COFINS (cCstCofins, Data) VALUES ('50', '2026-01-01')");
        }

        /// <summary>
        /// An authorised sale invoice of the company issued on the day, of the CFOP, with one item
        /// of that CFOP bearing PIS 0,65 and COFINS 3,00.
        /// </summary>
        internal static void InserirNota(int numero, string data, int cfop)
        {
            OperacoesPaginasTests.Executar(
                "SET SESSION foreign_key_checks = 0",
                "INSERT IGNORE INTO TbOpr_NotaFiscalPropria (Numero, cEmpresa, cNotaFiscalModelo, Serie, Chave, cCfop, DataEmissao, DataSaida, DataAutorizacao, Estado, IsEntrada, " +
                "Motivo, TotalProdutosValor, TotalNotaValor) VALUES (" + numero + ", 1, '55', '1', '412503112223330001815500100000" + numero + "1000000010', " + cfop +
                ", '" + data + " 09:30:00', '" + data + " 09:30:00', '" + data + " 09:31:00', 3, 0, '', 100.00, 100.00)",
                "INSERT IGNORE INTO TbOpr_NotaFiscalPropriaItem (cNotaFiscalPropriaItem, Numero, cEmpresa, cNotaFiscalModelo, Serie, CodigoProduto, Descricao, Quantidade, " +
                "Unidade, ValorTotalLiquido, Origem, cCstIcms, cCfop, BaseCalculoIcms, IcmsPercentual, IcmsValor, BaseCalculoPis, PisPercentual, PisValor, BaseCalculoCofins, " +
                "CofinsPercentual, CofinsValor, cCstIpi, cCstPis, cCstCofins) VALUES (" + numero + ", " + numero + ", 1, '55', '1', 'P1', 'ARROZ 5KG', 2, 'UN', 100.00, 0, '00', " +
                cfop + ", 100.00, 18.00, 18.00, 100.00, 0.65, 0.65, 100.00, 3.00, 3.00, '50', '50', '50')");
        }

        private Navegador Gerar(string dataInicial, string dataFinal, params string[] opcoes)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            navegador.Abrir(PAGINA);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);

            var botao = Regex.Match(navegador.Html, "__doPostBack\\(&#39;([^&]*)&#39;[^>]*>Gerar SPED Contribui");
            Assert.True(botao.Success, "Gerar SPED Contribuições is on the page");
            // Layout 006 (as the page's client call selects it), non-cumulative, with the items (C170) of every invoice
            var campos = new Dictionary<string, string>
            {
                ["txtDataInicial"] = dataInicial, ["txtDataFinal"] = dataFinal, ["cmbVersaoLayout"] = "5", ["cmbCodIncidenciaTributaria"] = "1", ["chkIsPreencherC170ParaTodasNFs"] = "on"
            };
            foreach (string opcao in opcoes)
                campos[opcao] = "on";
            OperacoesPaginasTests.Clicar(navegador, PAGINA, botao.Groups[1].Value, campos);
            return navegador;
        }

        [Fact]
        public void ArquivoDoMesComAsNotasEAsContribuicoes()
        {
            InserirNota(7101, "2025-03-10", 5102);

            var navegador = Gerar("2025-03-01", "2025-03-31");

            string[] linhas = navegador.Html.Split(new[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries).TakeWhile(l => l.StartsWith("|")).ToArray();
            Assert.StartsWith("|0000|006|0|||01032025|31032025|Comercio Exemplo Ltda|11222333000181|PR|4106902|", linhas[0]);
            // The invoice with the PIS and COFINS of its item, and the item itself
            Assert.Contains(linhas, l => l.StartsWith("|C100|1|0||55|00|1|7101|") && l.EndsWith("|0,65|3,00|||"));
            Assert.Contains(linhas, l => l.StartsWith("|C170|1|P1|ARROZ 5KG|2,00000|UN|100,00|") && l.Contains("|5102|"));
            // The month's PIS due
            Assert.Contains(linhas, l => l.StartsWith("|M200|0,65|"));
            Assert.Equal("|9999|" + linhas.Length + "|", linhas.Last());
        }

        [Fact]
        public void PorDataDeAutorizacaoTrazANotaAutorizadaNoMes()
        {
            // Issued on the last day of September, authorised on the 1st of October
            InserirNota(7102, "2025-09-30", 5102);
            OperacoesPaginasTests.Executar("UPDATE TbOpr_NotaFiscalPropria SET DataAutorizacao = '2025-10-01 08:00:00' WHERE Numero = 7102 AND cEmpresa = 1");

            var navegador = Gerar("2025-10-01", "2025-10-31", "radioDataAutorizacao");

            Assert.Contains("|C100|1|0||55|00|1|7102|", navegador.Html);
        }
    }
}
