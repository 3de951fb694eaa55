using System.Collections.Generic;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The tax rules (EFD/FrmCad_RegraTributaria) through their page as the site serves it, behind
    /// the login.
    /// </summary>
    public class CadastroRegraTributariaTests : IClassFixture<CadastroSiteFixture>
    {
        private readonly Navegador navegador;

        public CadastroRegraTributariaTests(CadastroSiteFixture site)
        {
            navegador = PaginaCadastro.Entrar(site.Url);
        }

        [Fact]
        public void RegraTributariaSemEmpresaERecusada()
        {
            // The rule is confirmed with its description and no company.
            PaginaCadastro.Incluir(navegador, PaginaCadastro.Lista("/Cadastros/EFD/FrmCad_RegraTributaria.aspx"), new Dictionary<string, string> { ["txtDescricao"] = "VENDA TRIBUTADA" });

            Assert.Contains("Selecione uma empresa.", navegador.Html);
            Assert.DoesNotContain("destroy();", navegador.Html);
        }
    }
}
