using Xunit;

namespace Veltatec.NFe.Monitor.Tests
{
    /// <summary>
    /// The monitor started with no arguments: the service host runs its round over the ERP
    /// database and the SEFAZ stand-in until it is stopped.
    /// </summary>
    [Collection(MonitorCollection.Nome)]
    public class ServicoTests
    {
        private readonly MonitorFixture fixture;

        public ServicoTests(MonitorFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ServicoAutorizaCancelaInutilizaERegistraRejeicao()
        {
            var rodada = new Rodada(fixture);

            using (var monitor = fixture.Iniciar())
            {
                var falta = rodada.Aguardar();
                Assert.True(falta == null, falta + "\n" + monitor.Saida);
                Assert.True(monitor.Parar(), monitor.Saida);
                Assert.Contains("Tarefa Autorização da NF-e parada", monitor.Saida);
            }

            rodada.Conferir();
        }
    }
}
