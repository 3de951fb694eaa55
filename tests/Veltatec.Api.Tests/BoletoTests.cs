using System;
using System.Threading.Tasks;
using Veltatec.Api.Boleto.Client.Arguments;
using Veltatec.Api.Boleto.Client.Helpers;
using Veltatec.Api.Shared.Extensions;
using Xunit;

namespace Veltatec.Api.Tests
{
    [Collection("ApiServers")]
    public class BoletoTests
    {
        /// <summary>
        /// The fixture is taken only so the collection's server is started and the host setting is
        /// pointed at it before the tests run.
        /// </summary>
        public BoletoTests(ApiServersFixture fixture)
        {
        }

        [Fact]
        public async Task BoletoIsRegisteredInANewWallet()
        {
            var ideClient = await BoletoHelper.CriarClient(new CriaClientArgs(ApiServersFixture.Cnpj));
            var ideCarteira = await BoletoHelper.CriarCarteira(new CriaCarteiraArgs(ApiServersFixture.Cnpj)
            {
                IdeClient = ideClient, BancoId = "1", Descricao = "Cobrança", Agencia = "1234", Conta = "56789", ContaDv = "0", Carteira = "17"
            });

            var boleto = await BoletoHelper.RegistrarBoleto(new RegistraBoletoArs(ApiServersFixture.Cnpj)
            {
                IdeClient = ideClient, IdeCarteira = ideCarteira, Valor = 150.75m, DataVencimento = "10/03/2030",
                CpfCnpj = "123.456.789-09", Nome = "MARIA EXEMPLO DA SILVA", NumeroDocumento = "1001"
            });

            Assert.Equal((ideCarteira, "1"), (boleto.IdeCarteira, boleto.NossoNumero));
            Assert.Equal(44, boleto.CodigoBarras.Length);
            // Under the bank barcode standard, "001" is bank 1 padded to three digits and "9" is
            // the currency code.
            Assert.StartsWith("0019", boleto.CodigoBarras);
            // Digits 10 to 19 of the barcode hold the amount in cents, so 150.75 becomes
            // 0000015075.
            Assert.EndsWith("0000015075", boleto.CodigoBarras.Substring(0, 19));
            Assert.Equal(47, boleto.LinhaDigitavel.Length);
        }

        [Fact]
        public async Task InvalidCnpjIsRefused()
        {
            // The CNPJ's check digits "00" are wrong, so the client is refused before it is
            // created.
            var ex = await Assert.ThrowsAsync<InvalidOperationException>(() => BoletoHelper.CriarClient(new CriaClientArgs("11.222.333/0001-00")));
            Assert.Contains("CPF/CNPJ inválido", ex.Message);
        }

        [Fact]
        public void AnAmountTextKeepsItsFractionAndSign()
        {
            Assert.Equal(-12.34m, "-12.34".Format<decimal>());
            Assert.Equal(-12.34d, "-12.34".Format<double>());
        }
    }
}
