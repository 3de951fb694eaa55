using System.Linq;
using Xunit;

namespace Veltatec.NFe.Monitor.Tests
{
    /// <summary>
    /// The desktop modes the monitor opens from its switches, on the X display of the tests.
    /// </summary>
    [Collection(MonitorCollection.Nome)]
    public class ModosTests
    {
        private readonly MonitorFixture fixture;

        public ModosTests(MonitorFixture fixture)
        {
            this.fixture = fixture;
        }

        private static bool Janela(string titulo) => MonitorFixture.Aguardar(() => Janelas.Titulos().Any(t => t.StartsWith(titulo)), 60);

        [Fact]
        public void MonitorRodaOServicoNaJanela()
        {
            var (chave, numero, xml) = fixture.GerarNFe();
            fixture.InserirNota(numero, Estados.Contingencia, chave, xml);

            using (var monitor = fixture.Iniciar("-m"))
            {
                Assert.True(Janela("Veltatec NF-e Monitor"), monitor.Saida);
                Assert.True(MonitorFixture.Aguardar(() => fixture.Estado(numero) == Estados.Autorizada, 120), monitor.Saida);
                Assert.Contains("Rodando", monitor.Saida);
            }
        }

        [Fact]
        public void ConfiguracaoAbreAJanela()
        {
            using (var monitor = fixture.Iniciar("-c"))
            {
                Assert.True(Janela("Configurações"), monitor.Saida);
                Assert.False(monitor.HasExited, monitor.Saida);
            }
        }

        [Fact]
        public void CorrecaoAbreAJanela()
        {
            using (var monitor = fixture.Iniciar("-p"))
            {
                Assert.True(Janela("Veltatec NFC-e Comparador"), monitor.Saida);
                Assert.False(monitor.HasExited, monitor.Saida);
            }
        }
    }
}
