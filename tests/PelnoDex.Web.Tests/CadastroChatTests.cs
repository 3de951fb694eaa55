using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The chat groups (Cadastros/Chat) through their pages as the site serves them, behind the login:
    /// a group included through its edit form with a user checked in its tree of members, shown by the
    /// list; its members taken out by the form again (nothing checked), the group deleted through the list.
    /// </summary>
    public class CadastroChatTests : IClassFixture<CadastroSiteFixture>
    {
        private const string GRUPOS = "/Cadastros/Chat/FrmCad_ChatGrupo.aspx";

        private readonly Navegador navegador;

        public CadastroChatTests(CadastroSiteFixture site)
        {
            navegador = PaginaCadastro.Entrar(site.Url);
        }

        [Fact]
        public void GrupoComUmUsuarioIncluidoApareceNaListaEExcluidoSai()
        {
            // The site's user (code 1) checked in the form's tree of users.
            string linhas = PaginaCadastro.IncluirEListar(navegador, GRUPOS, new Dictionary<string, string> { ["txtDescricao"] = "GRUPO VENDAS", ["treeUsuarios"] = "1|" });
            Assert.Contains("'GRUPO VENDAS'", linhas);
            Assert.Equal(new object[] { 1m }, OperacoesPaginasTests.Consultar("SELECT u.cUsuario FROM TbCad_ChatGrupoUsuario u JOIN TbCad_ChatGrupo g ON g.cChatGrupo = u.cChatGrupo WHERE g.Descricao = 'GRUPO VENDAS'").Single());

            // Saved with no user checked, the form's save leaves the group without members.
            PaginaCadastro.Editar(navegador, GRUPOS, "GRUPO VENDAS", new Dictionary<string, string> { ["txtDescricao"] = "GRUPO VENDAS" });
            Assert.Null(PaginaCadastro.Falha(navegador));
            Assert.Empty(OperacoesPaginasTests.Consultar("SELECT cUsuario FROM TbCad_ChatGrupoUsuario"));

            linhas = PaginaCadastro.ExcluirEListar(navegador, GRUPOS, "GRUPO VENDAS");
            Assert.DoesNotContain("'GRUPO VENDAS'", linhas);
            Assert.Empty(OperacoesPaginasTests.Consultar("SELECT cChatGrupo FROM TbCad_ChatGrupo"));
        }
    }
}
