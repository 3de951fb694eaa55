/*
 * Checks two fiscal tables through the site in a logged-in session. Each test includes two records
 * and checks that both are listed, then deletes one and checks that the other remains. The class
 * fixture serves the site for the whole class, and PaginaCadastro's helpers do the form and list
 * round trips.
 */
using System.Collections.Generic;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The fiscal registers (EFD tables, the invoices' tables) through their pages as the site
    /// serves them, behind the login: included through the edit form, shown by the list and
    /// deleted through the list.
    /// </summary>
    public class CadastroAreasFiscaisTests : IClassFixture<CadastroSiteFixture>
    {
        private readonly Navegador navegador;

        public CadastroAreasFiscaisTests(CadastroSiteFixture site)
        {
            // Each test gets a fresh login, because xUnit builds one instance of the class per
            // test.
            navegador = PaginaCadastro.Entrar(site.Url);
        }

        [Fact]
        public void CstDePisIncluidaApareceNaListaEExcluidaSai()
        {
            const string lista = "/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_PIS.aspx";
            // IncluirEListar returns the list's rows after the inclusion. The first call's result
            // is not needed, since the second list holds both records, and the quoted values match
            // how the list renders text.
            PaginaCadastro.IncluirEListar(navegador, lista, new Dictionary<string, string> { ["txtCodigo"] = "96", ["txtDescricao"] = "CREDITO PRESUMIDO ALFA" });
            string linhas = PaginaCadastro.IncluirEListar(navegador, lista, new Dictionary<string, string> { ["txtCodigo"] = "97", ["txtDescricao"] = "CREDITO PRESUMIDO BETA" });
            Assert.Contains("'CREDITO PRESUMIDO ALFA'", linhas);
            Assert.Contains("'CREDITO PRESUMIDO BETA'", linhas);

            linhas = PaginaCadastro.ExcluirEListar(navegador, lista, "CREDITO PRESUMIDO BETA");
            // The bare BETA is checked, so no trace of the deleted record may remain, while ALFA
            // must still be listed.
            Assert.DoesNotContain("BETA", linhas);
            Assert.Contains("'CREDITO PRESUMIDO ALFA'", linhas);
        }

        [Fact]
        public void TipoDeFreteIncluidoApareceNaListaEExcluidoSai()
        {
            const string lista = "/Cadastros/NotaFiscal/Transporte/Tabelas/FrmCad_TransporteTipoFrete.aspx";
            PaginaCadastro.IncluirEListar(navegador, lista, new Dictionary<string, string> { ["txtDescricao"] = "POR CONTA DO REMETENTE" });
            string linhas = PaginaCadastro.IncluirEListar(navegador, lista, new Dictionary<string, string> { ["txtDescricao"] = "SEM FRETE" });
            Assert.Contains("'POR CONTA DO REMETENTE'", linhas);
            Assert.Contains("'SEM FRETE'", linhas);

            linhas = PaginaCadastro.ExcluirEListar(navegador, lista, "SEM FRETE");
            Assert.DoesNotContain("SEM FRETE", linhas);
            Assert.Contains("'POR CONTA DO REMETENTE'", linhas);
        }
    }
}
