using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The started site: the login puts the user and the company in the session and opens the main
    /// page; the main page names them and builds its menu, which the company's contract gates: with no
    /// contract (no release was given) the menu holds nothing and the contract check sends the user
    /// back to the login; a wrong password is refused.
    /// </summary>
    public class LoginTests : IClassFixture<SiteFixture>
    {
        private const string LOGIN = "/Sistema/FrmLogin.aspx";

        private readonly SiteFixture site;

        public LoginTests(SiteFixture site)
        {
            this.site = site;
        }

        private Navegador Entrar(string senha)
        {
            var navegador = new Navegador(site.Url);
            navegador.Abrir(LOGIN);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            navegador.Clicar(LOGIN, "btnEntrar", new Dictionary<string, string> { ["txtLogin"] = SiteFixture.LOGIN, ["txtSenha"] = senha });
            return navegador;
        }

        [Fact]
        public void LoginAbreAPaginaPrincipalDaEmpresa()
        {
            var navegador = Entrar(SiteFixture.SENHA);

            Assert.Equal(HttpStatusCode.Found, navegador.Status);
            Assert.Matches(@"^/Sistema/FrmPrincipal\.aspx\?hb=[0-9A-F]+$", navegador.Location);
        }

        [Fact]
        public void PaginaPrincipalSemContratoNaoLiberaMenuEVoltaAoLogin()
        {
            var navegador = Entrar(SiteFixture.SENHA);
            string principal = navegador.Location;
            navegador.Abrir(principal);

            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            Assert.Contains("1 - " + SiteFixture.EMPRESA, navegador.Html);
            Assert.Contains(SiteFixture.USUARIO, navegador.Html);

            // The user may open every menu, but no module of the company unlocks any of them.
            var menu = Regex.Match(navegador.Html, @"<ul id=""[\w]*MenuPrincipal""[^>]*>(.*?)</ul>", RegexOptions.Singleline);
            Assert.True(menu.Success, "the main menu is rendered");
            Assert.Equal("", menu.Groups[1].Value.Trim());

            // The contract check refuses the company (its contract can't be read) and opens the login.
            Assert.Contains("window.open('/Sistema/FrmLogin.aspx','_top');", navegador.Scripts);

            // The session was ended: the main page opened again names no company and opens the login.
            navegador.Abrir(principal);
            Assert.DoesNotContain(SiteFixture.EMPRESA, navegador.Html);
            Assert.Contains("window.open('/Sistema/FrmLogin.aspx','_top');", navegador.Scripts);
        }

        [Fact]
        public void ContadoresDasNotificacoesDoUsuario()
        {
            // The main page's bubbles ask the notification handler for the user's unread counters:
            // notifications, chat messages, supervisor requests.
            var navegador = new Navegador(site.Url);
            navegador.Abrir("/Util/Notificacao/NotificacaoHandler.ashx?lib=not-msg-sup&us=1");

            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            Assert.Equal("3,0,0", navegador.Html);
        }

        [Fact]
        public void FuncaoAchaORelatorioDoUsuarioPeloTitulo()
        {
            // The main page's "funcao" box asks the handler for the user's menus and reports whose
            // code or title has the text typed; a report is found by R and its id.
            var navegador = new Navegador(site.Url);
            navegador.Abrir("/Util/Sistema/FuncaoHandler.ashx?empresaId=1&usuarioId=1&tbId=tabPanelPrincipal&menuFuncao=menuFuncao&value=Bairro");

            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            Assert.Contains("text: 'R1 - Bairro'", navegador.Html);
            Assert.Contains("menuFuncao.addAndDoLayout(", navegador.Html);
        }

        [Fact]
        public void SenhaErradaERecusada()
        {
            var navegador = Entrar("senha errada");

            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            Assert.Contains("window.alert('Usuário ou senha inválidos.');", navegador.Scripts);
        }
    }
}
