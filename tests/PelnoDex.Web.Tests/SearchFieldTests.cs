using System.Net;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The search field's drop-down as its Kendo list asks the Web API: the records of the field's
    /// entity whose text holds what was typed; nothing typed, nothing searched.
    /// </summary>
    [Collection("Operacoes")]
    public class SearchFieldTests
    {
        private readonly SiteFixture site;

        public SearchFieldTests(SiteFixture site)
        {
            this.site = site;
            OperacoesPaginasTests.Executar("INSERT IGNORE INTO TbEgn_Projeto (cProjeto, Nome) VALUES (4301, 'INTRANET DE VENDAS'), (4302, 'INTRANET DE COMPRAS')");
        }

        private static string Buscar(Sitio sitio, string texto)
        {
            return sitio.Post("/api/SearchField/DropDownSearch", "application/json",
                "{\"Data\":{\"SearchValue\":\"" + texto + "\",\"EntityType\":\"PelnoDex.Domain.Entities.Cadastro.Projeto.ProjetoVO\",\"Operator\":\"LIKE_ANY\"}}");
        }

        [Fact]
        public void ListaOsRegistrosQueContemOTextoDigitado()
        {
            var sitio = new Sitio(site.Url).Entrar();

            string lista = Buscar(sitio, "VENDAS");

            Assert.True(sitio.Status == HttpStatusCode.OK, lista);
            Assert.Contains("INTRANET DE VENDAS", lista);
            Assert.DoesNotContain("INTRANET DE COMPRAS", lista);
            Assert.Contains("\\\"Total\\\":1", lista);

            // Without a login the route refuses the call
            var anonimo = new Sitio(site.Url);
            Buscar(anonimo, "VENDAS");
            Assert.Equal(HttpStatusCode.Unauthorized, anonimo.Status);
        }

        [Fact]
        public void SemTextoNaoBusca()
        {
            var sitio = new Sitio(site.Url).Entrar();

            string lista = Buscar(sitio, "");

            Assert.DoesNotContain("INTRANET", lista);
            Assert.Contains("\\\"Total\\\":0", lista);
        }
    }
}
