using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The chat groups (Cadastros/Chat) through their pages as the site serves them, behind the login:
    /// a group included through its edit form with a user checked in its tree of members, shown by the
    /// list; its members taken out by the form again (nothing checked), the group deleted through the list;
    /// a user taken out of a group gets no more of its messages in its open conversation.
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

        [Fact]
        public void UsuarioTiradoDoGrupoNaoRecebeMaisAsMensagensDele()
        {
            // A group of the site's user (code 1) and of Carla, with a message of Carla's.
            OperacoesPaginasTests.Executar("INSERT INTO TbCad_Usuario (cUsuario, Nome, Login, Senha, Ativo) VALUES (31, 'Carla', 'carla', '', 1)",
                "INSERT INTO TbCad_ChatGrupo (cChatGrupo, Descricao) VALUES (31, 'GRUPO COMPRAS')",
                "INSERT INTO TbCad_ChatGrupoUsuario (cChatGrupo, cUsuario) VALUES (31, 1), (31, 31)",
                "INSERT INTO TbCad_ChatMensagem (cMensagem, cUsuarioRemetente, cChatGrupo, Mensagem, DataEnvio, HoraEnvio) VALUES (9301, 31, 31, 'PEDIDO DE PAPEL', CURDATE(), '09:00:00')");
            try
            {
                const string conversa = "/Operacoes/Chat/FrmChatMessageBox.aspx?destinatarioId=1@31";
                navegador.Abrir(conversa);
                Assert.Null(PaginaCadastro.Falha(navegador));
                Assert.Contains("PEDIDO DE PAPEL", navegador.Html);

                // Taken out of the group while its conversation is open: the box's refresh brings no new message of it.
                OperacoesPaginasTests.Executar("DELETE FROM TbCad_ChatGrupoUsuario WHERE cUsuario = 1",
                    "INSERT INTO TbCad_ChatMensagem (cMensagem, cUsuarioRemetente, cChatGrupo, Mensagem, DataEnvio, HoraEnvio) VALUES (9302, 31, 31, 'REUNIAO AS DEZ', CURDATE(), '10:00:00')");
                navegador.Clicar(conversa, PaginaCadastro.Controle(navegador, "btnAtualizar"), new Dictionary<string, string>());
                Assert.Null(PaginaCadastro.Falha(navegador));
                Assert.DoesNotContain("REUNIAO AS DEZ", navegador.Html);
            }
            finally
            {
                OperacoesPaginasTests.Executar("DELETE FROM TbCad_ChatMensagem WHERE cChatGrupo = 31", "DELETE FROM TbCad_ChatGrupoUsuario WHERE cChatGrupo = 31",
                    "DELETE FROM TbCad_ChatGrupo WHERE cChatGrupo = 31", "DELETE FROM TbCad_Usuario WHERE cUsuario = 31");
            }
        }
    }
}
