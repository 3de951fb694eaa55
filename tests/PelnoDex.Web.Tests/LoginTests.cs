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
    /// back to the login; a wrong password is refused. The company's preferences page (Sistema) saves
    /// what is confirmed on it.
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
        public void PreferenciaDaEmpresaMarcadaEConfirmadaFicaGravada()
        {
            // The page opened for the menu of one preference (the sale's), its box checked and the
            // confirmation answered yes: saved for the logged-in company.
            var preferencia = OperacoesPaginasTests.Consultar("SELECT cEmpresaParametro, cMenu, (SELECT cPage FROM TbSys_Page WHERE Url = '~/Sistema/FrmPreferencias.aspx') FROM TbSys_EmpresaParametro WHERE `Key` = 'IsRealizarAtendimentoSemEstoque'")[0];
            var navegador = Entrar(SiteFixture.SENHA);
            string pagina = OperacoesPaginasTests.Endereco("~/Sistema/FrmPreferencias.aspx", preferencia[2]) + "&MenuId=" + preferencia[1];
            navegador.Abrir(pagina);
            Assert.True(PaginaCadastro.Falha(navegador) == null, PaginaCadastro.Falha(navegador));
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "ucPreferencias$" + preferencia[0])] = "on";
            campos["value"] = "true";
            navegador.Chamar(pagina, Regex.Match(navegador.Html, @"ctl00[\w$]*\$contentResourceManager\$").Value + "resourceManagerGenericoBase", "btnConfirmar_Click", campos);

            Assert.Contains("Preferências editadas com sucesso!", navegador.Html);
            Assert.Equal("true", OperacoesPaginasTests.Consultar("SELECT Value FROM TbCad_EmpresaParametroConfig WHERE cEmpresa = 1 AND cEmpresaParametro = " + preferencia[0])[0][0]);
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
