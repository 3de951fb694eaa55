using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using Tests.Shared;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The product packaging register (Produto/FrmCad_ProdutoEmbalagem, the products' list) as the
    /// site serves it, behind the login.
    /// </summary>
    public class CadastroProdutoEmbalagemTests : IClassFixture<CadastroSiteFixture>
    {
        private const string PAGINA = "/Cadastros/Produto/FrmCad_ProdutoEmbalagem.aspx";

        private readonly Navegador navegador;

        public CadastroProdutoEmbalagemTests(CadastroSiteFixture site)
        {
            navegador = PaginaCadastro.Entrar(site.Url);
        }

        [Fact]
        public void ListaAbertaPeloMenuSemTabelaDePrecoPadraoERecusada()
        {
            // Opened from its menu entry (the menu's id in the address), with no default price table set up.
            object menu;
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Database={SiteFixture.DATABASE};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            {
                connection.Open();
                var command = new MySqlCommand("SELECT m.cMenu FROM TbSys_MenuPrincipal m JOIN TbSys_Page p ON p.cPage = m.cPage WHERE p.Url = @url", connection);
                command.Parameters.AddWithValue("@url", "~" + PAGINA);
                menu = command.ExecuteScalar();
            }
            navegador.Abrir(PaginaCadastro.Lista(PAGINA) + "&MenuId=" + Convert.ToInt32(menu));

            Assert.Contains("window.alert('Tabela de preço padrão não configurada.');", navegador.Scripts);
        }
    }

    /// <summary>
    /// The products' edit form (Produto/FrmCad_ProdutoOperacao, where a product's packagings are
    /// entered), opened from the products' list, behind the login, with a default price table set up.
    /// </summary>
    public class CadastroProdutoFormularioTests : IClassFixture<ProdutoSiteFixture>
    {
        private readonly Navegador navegador;

        public CadastroProdutoFormularioTests(ProdutoSiteFixture site)
        {
            navegador = PaginaCadastro.Entrar(site.Url);
        }

        [Fact]
        public void ProdutoSemEmbalagemERecusadoPeloSeuFormulario()
        {
            // The product is confirmed on its edit form (opened by the products' list) with its description and NCM, and no packaging.
            PaginaCadastro.Incluir(navegador, PaginaCadastro.Lista("/Cadastros/Produto/FrmCad_Produto.aspx"), new Dictionary<string, string> { ["txtDescricao"] = "AGUA MINERAL 500ML", ["txtNCM"] = "22021000" });

            Assert.Contains("Cadastre pelo menos uma embalagem.", navegador.Html);
            Assert.DoesNotContain("destroy();", navegador.Html);
        }
    }

    /// <summary>
    /// The started site whose user may include registers (as CadastroSiteFixture) and whose company
    /// has a default price table, stored as its preferences page stores it; the site started again
    /// so that it loads them.
    /// </summary>
    public sealed class ProdutoSiteFixture : IDisposable
    {
        private readonly SiteFixture site = new SiteFixture();

        public ProdutoSiteFixture()
        {
            PaginaCadastro.Executar("INSERT INTO TbCad_UsuarioParametroConfig (cUsuarioParametro, cUsuario, cEmpresa, Value) VALUES (41, 1, 1, 'true'), (7, 1, 1, 'true'), (8, 1, 1, 'true'); " +
                "INSERT INTO TbCad_TabelaPreco (cTabelaPreco, Descricao) VALUES (1, 'VAREJO'); " +
                "INSERT INTO TbCad_EmpresaParametroConfig (cEmpresaParametro, cEmpresa, Value) SELECT cEmpresaParametro, 1, '1' FROM TbSys_EmpresaParametro WHERE `Key` = 'TabelaPrecoPadrao'");
            site.Reiniciar();
        }

        public string Url => site.Url;

        public void Dispose()
        {
            site.Dispose();
        }
    }
}
