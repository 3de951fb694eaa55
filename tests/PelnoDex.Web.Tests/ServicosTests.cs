using PelnoDex.Business.Preferencias;
using PelnoDex.Business.Utils;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The automatic services that the site starts (VeltatecServiceManager.InitServices), through the
    /// business calls of their rounds.
    /// </summary>
    [Collection("Cadastro")]
    public class ServicosTests
    {
        private readonly CadastroFixture fixture;

        public ServicosTests(CadastroFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void RalbetoAutomaticoSemPortaDoModemFicaComErro()
        {
            // The company is a legal person, as every company is.
            fixture.Executar(
                "INSERT IGNORE INTO TbCad_PessoaJuridica (cPessoa) VALUES (1)",
                "INSERT INTO TbOpr_Ralbeto (cRalbetoEnviado, cEmpresa, RalbetoTo, Mensagem, DataEnvio, Estado, IsAutomatico) VALUES (1, 1, '(11) 99999-0000', 'Caixa aberto', NOW(), 1, 1)");
            // The companies and their preferences, as the site loads them when it starts.
            PreferenciaBusiness.InitParametros();

            Assert.False(RalbetoUtils.SendBySevicoAutomatico());

            Assert.Equal(1L, System.Convert.ToInt64(fixture.Valor("SELECT IsErroEnvio FROM TbOpr_Ralbeto WHERE cRalbetoEnviado = 1")));
            Assert.Equal("Porta COM de RALBETO não configurada.", fixture.Valor("SELECT Erro FROM TbOpr_Ralbeto WHERE cRalbetoEnviado = 1"));
            // The failed message left the queue: the next round finds nothing.
            Assert.False(RalbetoUtils.SendBySevicoAutomatico());
        }
    }
}
