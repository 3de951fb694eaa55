using System.IO;
using PelnoDex.Core;
using Veltatec.Data;
using Veltatec.NFe.Monitor.Integrator;
using Xunit;

namespace Veltatec.NFe.Monitor.Tests
{
    /// <summary>
    /// The service's integrator for the ERP, started and stopped as the service starts and stops
    /// it, while the monitor's executable does not build (ServicoTests runs the same round through
    /// it).
    /// </summary>
    [Collection(MonitorCollection.Nome)]
    public class IntegradorTests
    {
        private readonly MonitorFixture fixture;

        public IntegradorTests(MonitorFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void RodadaAutorizaCancelaInutilizaERegistraRejeicao()
        {
            var rodada = new Rodada(fixture);
            var pasta = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(fixture.Pasta);
            // The monitor registers its own database configuration and reads the preferences from
            // the database, as in its process (the updater left its configuration and the
            // preference catalogue in this one).
            EntityManagerHelper.ClearAllConfigurations();
            Repository.EmpresaParametros = null;
            var integrator = new PelnoDexIntegrator();
            try
            {
                integrator.Iniciar();
                var falta = rodada.Aguardar();
                Assert.True(falta == null, falta);
            }
            finally
            {
                integrator.Parar();
                MonitorFixture.Aguardar(() => !integrator.IsRodando, 30);
                Directory.SetCurrentDirectory(pasta);
            }

            rodada.Conferir();
        }
    }
}
