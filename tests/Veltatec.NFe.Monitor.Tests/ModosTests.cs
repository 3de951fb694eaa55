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

                // An invoice released after the first was processed is taken by a later round
                var (chave2, numero2, xml2) = fixture.GerarNFe();
                fixture.InserirNota(numero2, Estados.Contingencia, chave2, xml2);
                Assert.True(MonitorFixture.Aguardar(() => fixture.Estado(numero2) == Estados.Autorizada, 120), monitor.Saida);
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
        public void ContingenciaExigeOBancoDeDados()
        {
            using (var monitor = fixture.Iniciar("-d", "Server=127.0.0.1", "-n", "\"Serie=1;Numero=5\""))
            {
                Assert.True(monitor.Aguardar(60), monitor.Saida);
                Assert.Equal(0, monitor.ExitCode);
                Assert.Contains("Parâmetro 'Database' não configurado.", monitor.Saida);
            }
        }

        [Fact]
        public void EmissaoAbreAJanela()
        {
            using (var monitor = fixture.Iniciar("-v", "1", "-h", "127.0.0.1", "-d", MonitorFixture.Database, "-m", "65", "-s", "1", "-n", "7"))
            {
                Assert.True(Janela("Veltatec NFe"), monitor.Saida);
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
