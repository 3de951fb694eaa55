/*
 * Runs a Pix QR payment end to end against a local API server. It registers the company's Pix
 * client and account there, saves the matching bank account locally and generates a charge through
 * the PDV's Pix helper. It then has the server mark the charge paid, reads the payment back,
 * records it on the sale and checks the NFC-e. The PDV helper is reached by reflection. The API
 * host is set through an environment variable that the finally block clears again.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ApiServers;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Helpers;
using Veltatec.Api.Pix.Client.Arguments;
using Veltatec.Api.Pix.Client.Helpers;
using Veltatec.Api.Pix.Client.Results;
using Veltatec.Api.Shared.Utils;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// A Pix QR payment (FrmPagamentoPix with its QR screen) against the vendor's Pix API
    /// stand-in, where the customer's bank pays the charge.
    /// </summary>
    [Collection("pdv")]
    public class PixTests
    {
        /// <summary>
        /// The same key is given to the account on the API and to the local bank account.
        /// </summary>
        private const string Chave = "pix@empresa.example";

        /// <summary>
        /// Looks up the helper type by its full name in the assembly that holds VendaHelper, calls
        /// the named public static method with the given arguments and awaits the Task&lt;T&gt; it
        /// returns.
        /// </summary>
        private static async Task<T> PixHelperPdv<T>(string metodo, params object[] args)
        {
            var helper = typeof(VendaHelper).Assembly.GetType("PelnoDex.PDV.Helpers.VeltatecApiPixHelper");
            return await (Task<T>)helper.GetMethod(metodo).Invoke(null, args);
        }

        [Fact]
        public async Task ChargePaidThroughTheQrCodeGoesIntoTheNfce()
        {
            // Port 0 makes the OS pick a free loopback port; the listener only serves to learn
            // that number for ApiServer.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var porta = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (var api = new ApiServer(porta))
            {
                api.Start();
                var host = $"http://127.0.0.1:{porta}";
                // Points the Pix API calls at the local server for the rest of the test.
                Environment.SetEnvironmentVariable(ApiUrlUtils.HOST_SETTING, host);
                try
                {
                    // The company's Pix account as the back office registers it.
                    var ideClient = await PixHelper.CriarClient(new CriaClientArgs(PdvFixture.Cnpj));
                    // The ids the API returns for the client and the account are saved below on
                    // bank account 1, which is marked as the default Pix key and online-only.
                    var ideAccount = await PixHelper.CriarAccount(new CriaAccountArgs(PdvFixture.Cnpj) { IdeClient = ideClient, BancoId = "001", ChavePix = Chave });
                    using (var em = PdvFixture.NewEm())
                    {
                        em.BeginTransaction();
                        em.Save(new FinanceiroContaBancariaVO
                        {
                            Id = 1, Descricao = "Conta Pix", ChavePix = Chave, IsChavePixPadrao = true, IsApenasPixOnline = true,
                            ChavePixApi = Chave, IdeClientPixApi = ideClient, IdeAccountPixApi = ideAccount
                        });
                        em.CommitTransaction();
                    }

                    // Two units at 25.00 make 50.00, the amount to be charged.
                    var venda = Terminal.IniciarVenda();
                    Terminal.Vender(venda, "10", 2);
                    VendaBusiness.SubTotalizarVenda(venda);

                    // FrmPagamentoPix: the charge for the amount; FrmPagamentoPixExibeQrCode shows
                    // its QR code until the payment is seen.
                    var conta = FinanceiroContaBancariaBusiness.GetContaBancariaPixPadrao();
                    // The default Pix bank account saved above is charged 50 with the text
                    // "Venda"; the charge comes back with its QR code and its IdePix.
                    var cobranca = await PixHelperPdv<GeraCobrancaResult>("GerarCobranca", conta, 50m, "Venda", CancellationToken.None);
                    Assert.StartsWith("000201", cobranca.QrCode);
                    // Posting the charge's IdePix to pagarcob marks the charge paid on the server,
                    // as the customer's bank would.
                    using (var client = new HttpClient())
                        await client.PostAsync(host + "/pixapi/api/pagarcob", new StringContent($"{{\"idePix\":\"{cobranca.IdePix}\"}}", Encoding.UTF8, "application/json"));
                    // Querying the charge now returns the paid amount and the payment's end-to-end
                    // id.
                    var pago = await PixHelperPdv<ConsultaCobrancaResult>("ConsultarCobranca", conta, cobranca.IdePix, CancellationToken.None);
                    Assert.Equal(50m, pago.ValorPago);

                    // PanelMenuPagamento records it.
                    using (var em = PdvFixture.NewEm())
                    {
                        em.BeginTransaction();
                        // Records the Pix payment of the whole 50 in one instalment, keeping the
                        // charge id and the end-to-end id; the commit that follows stores it.
                        VendaBusiness.IncluirVendaPagamentoPix(new IncluiVendaPagamentoPixBusinessArgs
                        {
                            EntityManager = em, Venda = venda, ValorDocumento = pago.ValorPago, ValorPagamento = pago.ValorPago, QuantidadeParcelas = 1,
                            FormaPagamento = FinanceiroFormaPagamentoBusiness.GetFormaPagamentoPixPadrao(em), ContaBancaria = conta,
                            IdePix = cobranca.IdePix, EndToEndIdPix = pago.EndToEndId, PodeIdentificarConsumidor = true
                        });
                        em.CommitTransaction();
                    }

                    Terminal.ConcluirNfce(venda);
                    var xml = NfeBusiness.GetNFe(venda).XmlProcessoNFe;
                    // The end-to-end id becomes the authorisation code of the Pix payment in the
                    // NFC-e.
                    Assert.Contains("<tPag>17</tPag><vPag>50.00</vPag>", xml);
                    Assert.Contains($"<cAut>{pago.EndToEndId}</cAut>", xml);
                }
                finally
                {
                    // Cleared even when an assertion fails, so later tests do not inherit the
                    // host.
                    Environment.SetEnvironmentVariable(ApiUrlUtils.HOST_SETTING, null);
                }
            }
        }
    }
}
