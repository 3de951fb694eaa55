using System.Linq;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Util.Chat;
using Xunit;
using static PelnoDex.Web.Tests.ContaBancariaTests;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// A conversation between two users as the chat pages (Operacoes/Chat) send and page it.
    /// </summary>
    [Collection("Cadastro")]
    public class ChatTests
    {
        private readonly CadastroFixture fixture;

        public ChatTests(CadastroFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ConversaVemDaMensagemMaisNovaEmPaginas()
        {
            fixture.Executar("INSERT IGNORE INTO TbCad_Usuario (cUsuario, Nome, Login, Senha, Ativo) VALUES (21, 'Ana', 'ana', '', 1), (22, 'Beto', 'beto', '', 1)");
            var ana = ComId(new UsuarioVO(), 21);
            var beto = ComId(new UsuarioVO(), 22);

            ChatSendMessageUtils.SaveMessage("oi", ana, beto, null, "0");
            ChatSendMessageUtils.SaveMessage("olá", beto, ana, null, "0");
            ChatSendMessageUtils.SaveMessage("tudo bem?", ana, beto, null, "0");

            // Both directions, newest first; the second page holds the oldest message.
            Assert.Equal(new[] { "tudo bem?", "olá" }, ChatGetMessageUtils.GetMessagesUsuarios(beto, ana, 2, 0).Select(m => m.Mensagem));
            Assert.Equal(new[] { "oi" }, ChatGetMessageUtils.GetMessagesUsuarios(beto, ana, 2, 2).Select(m => m.Mensagem));
            // Beto has two unread messages in his chat counter.
            Assert.Equal(2L, System.Convert.ToInt64(fixture.Valor("SELECT Contador FROM TbOpr_NotificacaoChatUsuario WHERE cUsuario = 22")));
        }
    }
}
