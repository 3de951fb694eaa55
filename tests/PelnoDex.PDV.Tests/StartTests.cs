using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Helpers;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// The start of the terminal after the settings load: the operator login (FrmAutenticaPessoa,
    /// and FrmLoadConfig's silent login of the price-check mode), then the checks FrmLoadConfig
    /// runs before opening the main screen.
    /// </summary>
    [Collection("pdv")]
    public class StartTests
    {
        [Fact]
        public void WrongPasswordIsRefused()
        {
            Assert.Null(VendedorBusiness.GetOperadorAutenticado("9999"));
        }

        [Fact]
        public void OperatorPasswordLogsInWithItsSellerAndRegister()
        {
            var operador = VendedorBusiness.GetOperadorAutenticado("1234");

            Assert.Equal("Operador 1", operador.Nome);
            Assert.Equal("Vendedor Balcão", operador.Vendedor.Descricao);
            Assert.Equal("Caixa 1", operador.Registradora.Descricao);
        }

        [Fact]
        public void WithoutTheBackOfficeTheStoredLicenceKeepsTheTerminalBlocked()
        {
            var (liberado, bloqueado, mensagem, detalhamento) = SistemaHelper.ChecarLiberacao();

            Assert.False(liberado);
            Assert.True(bloqueado);
            Assert.Contains("licença de uso inválida", mensagem);
            Assert.False(string.IsNullOrEmpty(detalhamento));
        }

        [Fact]
        public void AnOpeningNotSentIsDataToSend()
        {
            // The till is open (here or by an earlier test) and nothing has gone to the back office.
            Terminal.Entrar();

            Assert.True(DataSyncHelper.ContemDadosParaEnviar(out var dataHora));
            Assert.NotNull(dataHora);
        }
    }
}
