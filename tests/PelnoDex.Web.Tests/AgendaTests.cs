using System;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Util.Google;
using Xunit;
using static PelnoDex.Web.Tests.ContaBancariaTests;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The agenda (Operacoes/Agenda/FrmAgenda) reads the user's Google calendars only once the user
    /// has authorised the site at Google.
    /// </summary>
    [Collection("Cadastro")]
    public class AgendaTests
    {
        private readonly CadastroFixture fixture;

        public AgendaTests(CadastroFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void AgendaSemAutorizacaoDoGooglePedeOConsentimento()
        {
            fixture.Executar("INSERT IGNORE INTO TbCad_Usuario (cUsuario, Nome, Login, Senha, Ativo) VALUES (23, 'Carla', 'carla', '', 1)");
            var usuario = ComId(new UsuarioVO(), 23);
            usuario.ContaGoogle = "ana@example.com";
            var google = new GoogleCalendarIntegrator(usuario);

            Assert.False(google.AuthorizeService(usuario, "http://localhost:8080", null));

            Assert.Null(google.CalendarService);
            Assert.StartsWith("window.open('https://accounts.google.com/", google.AuthorizeScript);
            Assert.Contains(Uri.EscapeDataString("http://localhost:8080" + GoogleIntegrator.RETORNO_URL), google.AuthorizeScript);
            Assert.Contains("state=google_23_", google.AuthorizeScript);
            // The flow keeps the user's pending state (encrypted) for the return page.
            Assert.Equal(1L, Convert.ToInt64(fixture.Valor("SELECT COUNT(*) FROM TbInt_OAuthToken WHERE UserKey = 'oauth_ana@example.com' AND cUsuario = 23")));
        }
    }
}
