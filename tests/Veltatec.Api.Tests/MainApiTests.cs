/*
 * Calls ClientHelper against the fixture's main API server. The posted company is read back from
 * the server's Empresas by its CNPJ digits. The registration and overdue checks are read for the
 * fixture's CNPJ, and fixture.ServerDown runs a check while the server does not answer.
 */
using System.Threading.Tasks;
using Veltatec.Api.Client.Dtos.Empresa;
using Veltatec.Api.Client.Helpers;
using Xunit;

namespace Veltatec.Api.Tests
{
    [Collection("ApiServers")]
    public class MainApiTests
    {
        private readonly ApiServersFixture fixture;

        public MainApiTests(ApiServersFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task ConfigEmpresaPostsTheCompany()
        {
            await ClientHelper.ConfigEmpresa(new EmpresaDto { CpfCnpj = "11222333000181", NomeRazao = "COMERCIO EXEMPLO LTDA", Uf = "SP", VersaoVeltatec = "1.0.0" });

            var empresa = fixture.Server.MainApi.Empresas["11222333000181"];
            Assert.Equal(("COMERCIO EXEMPLO LTDA", "SP", "1.0.0"), ((string)empresa["NomeRazao"], (string)empresa["Uf"], (string)empresa["VersaoVeltatec"]));
        }

        [Fact]
        public async Task RegistrationAndOverdueChecksAreRefused()
        {
            // The registration check succeeds yet returns no customers, while the financial check
            // fails and there is no pending information.
            var (cadastroOk, clientes) = await ClientHelper.ChecarCadastroCliente(ApiServersFixture.Cnpj);
            var (financeiroOk, boletos) = await ClientHelper.ChecarFinenceiroCliente(1, ApiServersFixture.Cnpj);

            Assert.True(cadastroOk);
            Assert.Null(clientes);
            Assert.False(financeiroOk);
            Assert.Null(await ClientHelper.GetFinenceiroPendenteClienteInfo(1, ApiServersFixture.Cnpj));
        }

        [Fact]
        public async Task ServerDownGivesNoCustomer()
        {
            await fixture.ServerDown(async () =>
            {
                // With the server down, the check answers false and null instead of throwing.
                var (isSuccessful, clientes) = await ClientHelper.ChecarCadastroCliente(ApiServersFixture.Cnpj);
                Assert.False(isSuccessful);
                Assert.Null(clientes);
            });
        }
    }
}
