using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The own NF-e operation page (Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaOperacao) as the
    /// own invoices' list opens it, behind the login: with the company's default price table (a preference,
    /// read when the site starts) it opens its form; the authorisation itself is
    /// NotaFiscalPaginasTests'.
    /// </summary>
    public class NotaFiscalPropriaOperacaoPaginasTests : IClassFixture<SiteFixture>
    {
        private const string LISTA = "~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropria.aspx";

        private readonly SiteFixture site;

        public NotaFiscalPropriaOperacaoPaginasTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>The page as the own invoices' list opens it in a tab by its "Lançar Nota" action, logged in.</summary>
        public static Navegador Abrir(SiteFixture site) => Abrir(site, out _);

        public static Navegador Abrir(SiteFixture site, out string pagina)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            string lista = OperacoesPaginasTests.Endereco(LISTA, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + LISTA + "'")[0][0]);
            navegador.Abrir(lista);
            Assert.Null(PaginaCadastro.Falha(navegador));
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "menuLancarNota"), PaginaCadastro.Campos(navegador));
            var aba = Regex.Match(navegador.Html, @"addTab\([^,]*, '[^']*', '[^']*', 'https?://[^/]*([^']*)'");
            Assert.True(aba.Success, "the list opens the operation page");
            pagina = WebUtility.HtmlDecode(aba.Groups[1].Value);
            navegador.Abrir(pagina);
            return navegador;
        }

        private void TabelaDePrecoPadrao()
        {
            OperacoesPaginasTests.Executar("INSERT IGNORE INTO TbCad_TabelaPreco (cTabelaPreco, Descricao) VALUES (1, 'VAREJO')",
                "DELETE C FROM TbCad_EmpresaParametroConfig C INNER JOIN TbSys_EmpresaParametro P ON P.cEmpresaParametro = C.cEmpresaParametro WHERE C.cEmpresa = 1 AND P.`Key` = 'TabelaPrecoPadrao'",
                "INSERT INTO TbCad_EmpresaParametroConfig (cEmpresaParametro, cEmpresa, Value) SELECT cEmpresaParametro, 1, '1' FROM TbSys_EmpresaParametro WHERE `Key` = 'TabelaPrecoPadrao'");
            site.Reiniciar();
        }

        [Fact]
        public void ComTabelaDePrecoPadraoAPaginaAbreOFormulario()
        {
            TabelaDePrecoPadrao();

            var navegador = Abrir(site);

            Assert.Null(PaginaCadastro.Falha(navegador));
            Assert.Contains("btnIniciarNota", navegador.Html);
        }

        [Fact]
        public void UmaBaseDeStDigitadaDaOValorDoSt()
        {
            TabelaDePrecoPadrao();
            var navegador = Abrir(site, out string pagina);

            // A line of 100,00 with MVA 40% and ST 18%: its ST base typed as 200,00 and left, the
            // ST value is 18% of the typed base (the MVA base, 140,00, would give 25,20).
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtProdutoPrecoTotalLiquido")] = "100,00";
            campos[PaginaCadastro.Controle(navegador, "txtProdutoMvaPercentual")] = "40,00";
            campos[PaginaCadastro.Controle(navegador, "txtProdutoIcmsStPercentual")] = "18,00";
            campos[PaginaCadastro.Controle(navegador, "txtProdutoBaseCalculoIcmsSt")] = "200,00";
            navegador.Disparar(pagina, PaginaCadastro.Controle(navegador, "txtProdutoBaseCalculoIcmsSt"), "Blur", campos);

            Assert.Null(PaginaCadastro.Falha(navegador));
            Assert.Equal("36,00", PaginaCadastro.Campos(navegador)[PaginaCadastro.Controle(navegador, "txtProdutoIcmsStValor")]);
        }
    }

    /// <summary>
    /// The same page for a company with no default price table (a site of its own, as the operation
    /// pages' site gets one from other tests): the page's own refusal is shown.
    /// </summary>
    public class NotaFiscalPropriaOperacaoSemTabelaTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture site;

        public NotaFiscalPropriaOperacaoSemTabelaTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void SemTabelaDePrecoPadraoAPaginaERecusada()
        {
            var navegador = NotaFiscalPropriaOperacaoPaginasTests.Abrir(site);

            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            Assert.Contains("Configure uma tabela de preço padrão.", navegador.Scripts);
        }
    }
}
