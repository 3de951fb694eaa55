using System.Collections.Generic;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// More areas' registers through their pages as the site serves them, behind the login:
    /// included through the edit form, shown by the list and deleted through the list.
    /// </summary>
    public class CadastroAreasMaisTests : IClassFixture<CadastroSiteFixture>
    {
        private readonly Navegador navegador;

        public CadastroAreasMaisTests(CadastroSiteFixture site)
        {
            navegador = PaginaCadastro.Entrar(site.Url);
        }

        [Fact]
        public void EstoqueTipoDeSaidaDiversaIncluidoApareceNaListaEExcluidoSai()
        {
            string linhas = PaginaCadastro.IncluirEListar(navegador, "/Cadastros/Estoque/FrmCad_TipoSaidaDiversaEstoque.aspx", new Dictionary<string, string> { ["txtDescricao"] = "PERDA POR AVARIA" });
            Assert.Contains("'PERDA POR AVARIA'", linhas);

            linhas = PaginaCadastro.ExcluirEListar(navegador, "/Cadastros/Estoque/FrmCad_TipoSaidaDiversaEstoque.aspx", "PERDA POR AVARIA");
            Assert.DoesNotContain("'PERDA POR AVARIA'", linhas);
        }

        [Fact]
        public void PessoaEstadoCivilIncluidoApareceNaListaEExcluidoSai()
        {
            string linhas = PaginaCadastro.IncluirEListar(navegador, "/Cadastros/Pessoa/Tabelas/FrmCad_PessoaFisicaEstadoCivil.aspx", new Dictionary<string, string> { ["txtDescricao"] = "UNIAO ESTAVEL" });
            Assert.Contains("'UNIAO ESTAVEL'", linhas);

            linhas = PaginaCadastro.ExcluirEListar(navegador, "/Cadastros/Pessoa/Tabelas/FrmCad_PessoaFisicaEstadoCivil.aspx", "UNIAO ESTAVEL");
            Assert.DoesNotContain("'UNIAO ESTAVEL'", linhas);
        }
    }
}
