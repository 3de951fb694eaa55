using System;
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
}
