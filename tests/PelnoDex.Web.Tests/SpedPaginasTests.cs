/*
 * Generates the SPED ICMS/IPI file through its page and reads the file out of the answer. The
 * constructor seeds the logged company's address chain in the order of its references: country,
 * state, municipality, district, then the address and the phone. It uses INSERT IGNORE so that
 * every test's run tolerates rows that are already there. Tests find the "Gerar SPED" postback
 * target with Botao, post it with the period, and split the answered text into the file's records.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The SPED ICMS/IPI page as the site serves it: the period typed, "Gerar SPED" answers the
    /// month's file of the logged company as a download.
    /// </summary>
    [Collection("Operacoes")]
    public class SpedPaginasTests
    {
        private const string PAGINA = "/Operacoes/EFD/FrmSPEDIcms.aspx?Q=1&TabId=tabPanelPrincipal";

        private readonly SiteFixture site;

        public SpedPaginasTests(SiteFixture site)
        {
            this.site = site;
            // The company's address in Curitiba and its phone, which the file's opening records carry
            OperacoesPaginasTests.Executar(
                "INSERT IGNORE INTO TbCad_Pais (cPais, Nome) VALUES (1058, 'BRASIL')",
                "INSERT IGNORE INTO TbCad_UF (cUF, Nome, UF, Sistema) VALUES (41, 'PARANA', 'PR', 1)",
                "INSERT IGNORE INTO TbCad_Municipio (cMunicipio, Nome, UF, cUF, cPais, Sistema) VALUES (4106902, 'CURITIBA', 'PR', 41, 1058, 1)",
                "INSERT IGNORE INTO TbCad_Bairro (cBairro, Nome) VALUES (1, 'CENTRO')",
                "INSERT IGNORE INTO TbCad_PessoaEndereco (cEndereco, cPessoa, CEP, Descricao, Numero, cMunicipio, cBairro, Padrao) VALUES (1, 1, '80020310', 'RUA XV DE NOVEMBRO', '100', 4106902, 1, 1)",
                "INSERT IGNORE INTO TbCad_PessoaFone (cFone, cPessoa, Fone, Padrao) VALUES (1, 1, '4133334444', 1)");
        }

        /// <summary>
        /// Finds the button's postback target in the rendered HTML, where quotes appear as
        /// &amp;#39;, by matching the __doPostBack call whose element text is exactly the given
        /// text; the text goes into the pattern as it stands, so it must hold no regex
        /// metacharacters.
        /// </summary>
        private string Botao(Navegador navegador, string texto)
        {
            var botao = Regex.Match(navegador.Html, "__doPostBack\\(&#39;([^&]*)&#39;[^>]*>" + texto + "<");
            Assert.True(botao.Success, texto + " is on the page");
            return botao.Groups[1].Value;
        }

        private Navegador Abrir()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            navegador.Abrir(PAGINA);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            return navegador;
        }

        [Fact]
        public void ArquivoDoMesDaEmpresa()
        {
            var navegador = Abrir();

            OperacoesPaginasTests.Clicar(navegador, PAGINA, Botao(navegador, "Gerar SPED"),
                new Dictionary<string, string> { ["txtDataInicial"] = "2026-11-01", ["txtDataFinal"] = "2026-11-30" });

            // The file's records, from the opening to the closing one
            string[] linhas = navegador.Html.Split(new[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries).TakeWhile(l => l.StartsWith("|")).ToArray();
            Assert.StartsWith("|0000|", linhas[0]);
            // Dates in the file are ddMMyyyy, so 2026-11-01 becomes 01112026; 4106902 is the
            // municipality seeded above.
            Assert.Contains("|01112026|30112026|Comercio Exemplo Ltda|11222333000181||PR||4106902|", linhas[0]);
            Assert.Contains("|E100|01112026|30112026|", linhas);
            // The closing record counts every record of the file, itself included: with 40 records
            // it reads |9999|40|. TakeWhile stops at the first line that doesn't start with |, so
            // the count covers only the file.
            Assert.Equal("|9999|" + linhas.Length + "|", linhas.Last());
        }

        [Fact]
        public void InventarioSemDataERecusado()
        {
            var navegador = Abrir();

            OperacoesPaginasTests.Clicar(navegador, PAGINA, Botao(navegador, "Gerar SPED"),
                new Dictionary<string, string> { ["txtDataInicial"] = "2026-11-01", ["txtDataFinal"] = "2026-11-30", ["chkInformarInventario"] = "on" });

            Assert.Contains("window.alert('A data do invent\\u00E1rio n\\u00E3o pode ser vazia.')", navegador.Html);
            // Ticking the inventory without giving its date stops generation, so no file is
            // answered.
            Assert.DoesNotContain("|0000|", navegador.Html);
        }
    }
}
