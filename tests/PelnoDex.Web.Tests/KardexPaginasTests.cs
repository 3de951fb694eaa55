using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The stock card (FrmKardex) as its menu entry opens it: its search sums a product's movements
    /// by kind.
    /// </summary>
    [Collection("Operacoes")]
    public class KardexPaginasTests
    {
        private const string URL = "~/Operacoes/Estoque/FrmKardex.aspx";

        private readonly SiteFixture site;

        public KardexPaginasTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void PesquisaSemProdutoERecusada()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            string pagina = OperacoesPaginasTests.Endereco(URL, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + URL + "'")[0][0]);
            navegador.Abrir(pagina);
            Assert.Null(PaginaCadastro.Falha(navegador));

            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "btnPesquisar"), PaginaCadastro.Campos(navegador));

            Assert.Contains("Selecione um Produto.", Regex.Unescape(navegador.Html));
        }
    }
}
