/*
 * Calls the HubDev lookups and services through their helpers and checks both their answers and
 * what the fixture's server recorded. It covers the CEP, CPF and CNPJ lookups and a WhatsApp
 * instance that gives a QR code and sends text. It also covers an XML that is sent and then asked
 * for again by its id.
 */
using System;
using System.Threading.Tasks;
using Veltatec.Api.HubDev.Client.Helpers;
using Xunit;

namespace Veltatec.Api.Tests
{
    [Collection("ApiServers")]
    public class HubDevTests
    {
        private readonly ApiServersFixture fixture;

        public HubDevTests(ApiServersFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task CepCpfAndCnpjAreLookedUp()
        {
            var cep = await ConsultaHelper.ConsultarCep("01310-100");
            var cpf = await ConsultaHelper.ConsultarCpf("123.456.789-09", new DateTime(1990, 3, 5));
            var cnpj = await ConsultaHelper.ConsultarCnpj(ApiServersFixture.Cnpj);

            Assert.Equal(("Avenida Paulista", "São Paulo", "3550308"), (cep.Result.Logradouro, cep.Result.Localidade, cep.Result.Ibge));
            Assert.Equal(("MARIA EXEMPLO DA SILVA", "REGULAR"), (cpf.Result.Nome, cpf.Result.SituacaoCadastral));
            Assert.Equal("MERCADO EXEMPLO", cnpj.Result.Fantasia);
        }

        [Fact]
        public async Task InvalidCpfIsRefused()
        {
            // The message quotes the CPF as it was typed, punctuation included.
            var ex = await Assert.ThrowsAsync<InvalidOperationException>(() => ConsultaHelper.ConsultarCpf("123.456.789-00", new DateTime(1990, 3, 5)));
            Assert.Equal("CPF '123.456.789-00' inválido.", ex.Message);
        }

        [Fact]
        public async Task WhatsAppInstanceGivesQrCodeAndSendsText()
        {
            // The instance id returned here names the instance for the QR code and for the
            // sending, and it keys the server's record of that instance.
            var ide = await WhatsAppHelper.CreateInstance(ApiServersFixture.Cnpj, "Mercado Exemplo", null);
            var qrCode = await WhatsAppHelper.QrCodInstance(ApiServersFixture.Cnpj, ide);
            var enviado = await WhatsAppHelper.SendText(ApiServersFixture.Cnpj, ide, "(11) 98888-7777", "Sua parcela vence hoje.");

            Assert.StartsWith("data:image/png;base64,", qrCode);
            Assert.True(enviado);
            // The server records the phone with its punctuation stripped.
            Assert.Equal(("11988887777", "Sua parcela vence hoje."), fixture.Server.HubDev.Instancias[ide].Enviados[0]);
        }

        [Fact]
        public async Task SentXmlIsProcessedWhenAskedAgain()
        {
            var (idSend, processado) = await DominioHelper.SendXml(ApiServersFixture.Cnpj, "chave-1", "nota-NFe.XML", "<nfeProc><NFe/></nfeProc>", null, false);
            Assert.False(processado);

            // Asking again sends no XML, only the id from the first send; the same id comes back
            // as processed, and the server still holds the XML of the first send.
            var (idAgain, processadoAgora) = await DominioHelper.SendXml(ApiServersFixture.Cnpj, "chave-1", "nota-NFe.XML", null, idSend, false);
            Assert.Equal((idSend, true), (idAgain, processadoAgora));
            Assert.Equal("<nfeProc><NFe/></nfeProc>", fixture.Server.HubDev.Envios[idSend].Xml);
        }
    }
}
