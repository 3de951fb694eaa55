/*
 * Exercises Pix charges through PixHelper. Conta creates a client and an account that holds the
 * key, and Cobranca generates a charge on them and builds the query arguments from its ids. Tests
 * pay a charge by posting its idePix to the fixture's pagarcob endpoint, then query it, refund it
 * or wait for the payment.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Veltatec.Api.Pix.Client.Arguments;
using Veltatec.Api.Pix.Client.Helpers;
using Veltatec.Api.Pix.Client.Results;
using Xunit;

namespace Veltatec.Api.Tests
{
    [Collection("ApiServers")]
    public class PixTests
    {
        /// <summary>
        /// The same key is registered on the account and named on every charge and query.
        /// </summary>
        private const string Chave = "contato@mercado.example";
        private readonly ApiServersFixture fixture;

        public PixTests(ApiServersFixture fixture) => this.fixture = fixture;

        private static async Task<(string ideClient, string ideAccount)> Conta()
        {
            var ideClient = await PixHelper.CriarClient(new CriaClientArgs(ApiServersFixture.Cnpj));
            var ideAccount = await PixHelper.CriarAccount(new CriaAccountArgs(ApiServersFixture.Cnpj) { IdeClient = ideClient, BancoId = "001", ChavePix = Chave });
            return (ideClient, ideAccount);
        }

        /// <summary>
        /// Every call makes a new client and account, so no two charges share one.
        /// </summary>
        private static async Task<(ConsultaCobrancaArgs consulta, GeraCobrancaResult cobranca)> Cobranca(decimal valor)
        {
            var (ideClient, ideAccount) = await Conta();
            var cobranca = await PixHelper.GerarCobranca(new GeraCobrancaArgs(ApiServersFixture.Cnpj) { IdeClient = ideClient, IdeAccount = ideAccount, PixKey = Chave, Valor = valor });
            var consulta = new ConsultaCobrancaArgs(ApiServersFixture.Cnpj) { IdeClient = ideClient, IdeAccount = ideAccount, PixKey = Chave, IdePix = cobranca.IdePix };
            return (consulta, cobranca);
        }

        /// <summary>
        /// Copies the charge's ids from the query arguments and sets the amount to be given back.
        /// </summary>
        private static EstornaCobrancaArgs Estorno(ConsultaCobrancaArgs c, decimal valor)
            => new EstornaCobrancaArgs(ApiServersFixture.Cnpj) { IdeClient = c.IdeClient, IdeAccount = c.IdeAccount, PixKey = c.PixKey, IdePix = c.IdePix, ValorDevolvido = valor };

        [Fact]
        public async Task PaidChargeIsSeenByTheStatusQuery()
        {
            var (consulta, cobranca) = await Cobranca(12.5m);
            // A Pix copy-and-paste code is an EMV payload, which opens with the format indicator
            // field 000201.
            Assert.StartsWith("000201", cobranca.QrCode);
            Assert.Equal(0m, (await PixHelper.ConsultarCobranca(consulta)).ValorPago);

            await fixture.Post("/pixapi/api/pagarcob", new { idePix = cobranca.IdePix });

            var pago = await PixHelper.ConsultarCobranca(consulta);
            Assert.Equal(12.5m, pago.ValorPago);
            // Payment also gives the charge an end-to-end id.
            Assert.NotNull(pago.EndToEndId);
        }

        [Fact]
        public async Task RefundMustMatchThePaidAmount()
        {
            var (consulta, cobranca) = await Cobranca(20m);
            await fixture.Post("/pixapi/api/pagarcob", new { idePix = cobranca.IdePix });

            // A refund of 5 on the 20 paid is refused with this message; the refund of 15 that
            // follows must return without throwing.
            var ex = await Assert.ThrowsAsync<InvalidOperationException>(() => PixHelper.EstornarCobranca(Estorno(consulta, 5m)));
            Assert.Contains("está diferente do valor pago", ex.Message);
            await PixHelper.EstornarCobranca(Estorno(consulta, 15m));
        }

        [Fact]
        public async Task WaitingEndsWhenTheChargeIsPaid()
        {
            var (consulta, cobranca) = await Cobranca(7m);
            var done = new TaskCompletionSource<(ConsultaCobrancaResult, Exception)>();

            // Waiting starts before the payment is posted and is not awaited. Its callback gets
            // either the result or the error, and TrySetResult keeps only the first call, so a
            // further call can't throw.
            PixHelper.AguardarPagamentoCobranca(consulta, (r, e) => done.TrySetResult((r, e)), CancellationToken.None);
            await fixture.Post("/pixapi/api/pagarcob", new { idePix = cobranca.IdePix });

            var (result, error) = await done.Task;
            Assert.Null(error);
            Assert.Equal(7m, result.ValorPago);
        }

        [Fact]
        public async Task UnknownTxidIsRefused()
        {
            var (consulta, _) = await Cobranca(1m);
            // An id that no charge was given, so the query is refused.
            consulta.IdePix = "0000000000000000000000000000000a";

            var ex = await Assert.ThrowsAsync<InvalidOperationException>(() => PixHelper.ConsultarCobranca(consulta));
            Assert.Contains("Cobrança não encontrada", ex.Message);
        }
    }
}
