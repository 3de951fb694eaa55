/*
 * Checks three registers of different areas through the site in a logged-in session, each with an
 * include-then-delete round trip done by PaginaCadastro's helpers. The constructor logs in once
 * per test. The tank test first inserts the product the tank must refer to, using session settings
 * that let a bare row go in.
 */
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
            // The list rows come back after the form's save; a quoted description means the record
            // is rendered in the list.
            string linhas = PaginaCadastro.IncluirEListar(navegador, "/Cadastros/Estoque/FrmCad_TipoSaidaDiversaEstoque.aspx", new Dictionary<string, string> { ["txtDescricao"] = "PERDA POR AVARIA" });
            Assert.Contains("'PERDA POR AVARIA'", linhas);

            linhas = PaginaCadastro.ExcluirEListar(navegador, "/Cadastros/Estoque/FrmCad_TipoSaidaDiversaEstoque.aspx", "PERDA POR AVARIA");
            // Deletion goes through the list by the record's description, and the rows returned
            // afterwards must no longer quote it.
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

        [Fact]
        public void PostoCombustivelTanqueIncluidoApareceNaListaEExcluidoSai()
        {
            // The tank holds a product (the form marks it as fuel).
            PaginaCadastro.Executar("SET SESSION sql_mode = ''; SET SESSION foreign_key_checks = 0; INSERT INTO TbCad_Produto (cProduto, Descricao) VALUES (30, 'GASOLINA COMUM')");
            // The tank refers to company 1 and to product 30, which was inserted just above with
            // strict mode and foreign key checks off for that session; its capacity is 15000.
            string linhas = PaginaCadastro.IncluirEListar(navegador, "/Cadastros/PostoCombustivel/FrmCad_PostoCombustivelTanque.aspx", new Dictionary<string, string> { ["txtEmpresa"] = "1", ["txtProduto"] = "30", ["txtDescricao"] = "TANQUE GASOLINA", ["txtCapacidade"] = "15000" });
            Assert.Contains("'TANQUE GASOLINA'", linhas);

            linhas = PaginaCadastro.ExcluirEListar(navegador, "/Cadastros/PostoCombustivel/FrmCad_PostoCombustivelTanque.aspx", "TANQUE GASOLINA");
            Assert.DoesNotContain("'TANQUE GASOLINA'", linhas);
        }
    }
}
