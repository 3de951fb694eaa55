using System.Collections.Generic;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The registers of each area through their pages as the site serves them, behind the login:
    /// a record included through the edit form that the list page opens, then shown by the list.
    /// </summary>
    public class CadastroAreasTests : IClassFixture<CadastroSiteFixture>
    {
        private readonly CadastroSiteFixture site;

        public CadastroAreasTests(CadastroSiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void ProdutoGrupoIncluidoPeloFormularioApareceNaLista()
        {
            var navegador = PaginaCadastro.Entrar(site.Url);
            string lista = "/Cadastros/Produto/Tabelas/FrmCad_ProdutoGrupo.aspx?PageId=127";

            PaginaCadastro.Incluir(navegador, lista, new Dictionary<string, string> { ["txtDescricao"] = "BEBIDAS QUENTES", ["txtDataAlteracao"] = "2026-12-13" });

            // Saved, the form closes its tab; the list loads the new group.
            Assert.Null(PaginaCadastro.Falha(navegador));
            Assert.Contains("destroy();", navegador.Html);
            navegador.Abrir(lista);
            Assert.Matches(@"addBulkGrid\('[^']*', \[.*\{0:'\d+',1:'BEBIDAS QUENTES',", navegador.Html);
        }
    }
}
