/*
 * Drives the e-Pharma authorisation of a sale against a local authoriser server started on a free
 * port. Iniciar registers the pharmacy there, along with a plan covering one product at 40% off
 * and a card of that plan. It then writes the matching company parameters and terminal
 * preferences, opens a two-box sale and initialises the e-Pharma helper. Each test asks for
 * authorisation or initialisation through EpharmaHelper and disposes the server it got back. All
 * tests share one database, so Iniciar's inserts must tolerate running again.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ApiServers;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Epharma.Helpers;
using PelnoDex.PDV.Helpers;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// The e-Pharma authorisation the sale screen asks for its items (FrmEpharmaSolicitaAutorizacao's
    /// steps, then PanelPdv applying the authorised prices), against the e-Pharma stand-in that the
    /// setting "EpharmaUrlHomologacao" points at.
    /// </summary>
    [Collection("pdv")]
    public class EpharmaTests
    {
        /// <summary>
        /// The product's EAN is used both to register the plan's coverage on the authoriser and to
        /// insert and sell the product locally, so the two must stay the same.
        /// </summary>
        private const string Ean = "7891234567895";
        private const string Cartao = "6000123412341234";

        /// <summary>
        /// The authoriser with the pharmacy, a plan covering the medicine at 40% off and a card of
        /// that plan; the terminal's e-Pharma settings pointing at it; a sale of two boxes.
        /// </summary>
        private static ApiServer Iniciar(out PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaVO venda)
        {
            // Port 0 makes the OS pick a free loopback port; the listener is stopped straight
            // away, having served only to learn that number for ApiServer.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var porta = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var api = new ApiServer(porta);
            api.Start();
            api.Epharma.CadastrarFarmacia("4321", "farmacia", "segredo");
            api.Epharma.CadastrarCobertura("1001", "CONVENIO SAUDE", Ean, 40m);
            api.Epharma.CadastrarCartao(Cartao, "1001", "ANA PEREIRA");

            // INSERT IGNORE keeps a later call, from the next test on the same database, from
            // failing on the existing product 30. The UPDATE stores the pharmacy code, login and
            // password the authoriser was just given.
            PdvFixture.Run("INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao, Ean, Unidade, PrecoVenda, NCM, Origem, Cfop, IcmsCst, PisCst, CofinsCst, IsEpharma) " +
                           $"VALUES (30, 'DIPIRONA 500MG', '{Ean}', 'UN', 12.50, '30049099', '0', '5102', '102', '07', '07', 1)",
                           "INSERT IGNORE INTO TbCad_ProdutoTabelaPreco (cTabelaPreco, cProduto, PrecoVenda) VALUES (1, 30, 12.50)",
                           "UPDATE TbSys_EmpresaParametro SET EpharmaCodigoFarmacia = '4321', EpharmaLogin = 'farmacia', EpharmaSenha = 'segredo', cEpharmaCliente = 2, cEpharmaPlano = 3");
            // The company parameters were changed directly in the database, so they are reloaded
            // before the preferences are read, changed and saved.
            PreferencesHelper.AtualizarEmpresaPreferences();
            var preferencias = PreferencesHelper.GetGlobalPreferences();
            preferencias.EpharmaAmbiente = SistemaEpharmaAmbiente.Homologacao;
            preferencias.EpharmaUrlHomologacao = $"http://127.0.0.1:{porta}/epharma/api/WsConcentrador";
            preferencias.SavePreferences();

            venda = Terminal.IniciarVenda();
            Terminal.Vender(venda, Ean, 2);
            // Precondition for the authorisation: every item of the sale is an e-Pharma product.
            Assert.True(VendaBusiness.ContemSomenteProdutoEpharmaItemVendido(venda));
            // Initialisation fills AppConfig.Epharma.Parametros, including the plans the tests
            // read; if it fails, its message is shown in the assertion.
            Assert.True(EpharmaHelper.Inicializar(out var msg), msg);
            // The caller owns the server and disposes it at the end of its using block.
            return api;
        }

        [Fact]
        public void TheAuthorisedPriceGoesIntoTheSale()
        {
            using (Iniciar(out var venda))
            {
                // Single() also checks that the authoriser returned exactly the one plan
                // registered in Iniciar.
                var convenio = AppConfig.Epharma.Parametros.Convenios.Single();
                Assert.True(EpharmaHelper.SolicitacaoAutorizacao(Cartao, convenio.CodigoConvenio, convenio.TipoTabelaPreco, DateTime.Today, "12345", "PR",
                    venda, null, out var retorno, out var msg), msg);
                // Two boxes were sold, so two are approved.
                Assert.Equal(2, retorno.InformacoesMedicamentos.Single().QuantidadeAprovada);
                Assert.Equal("ANA PEREIRA", retorno.DadosPacientes.Single().Nome.Trim());

                // Worked example: two boxes at 12.50 make 25.00; once the plan's 40% off price is
                // applied and the sale is subtotalled, 25.00 × 0.6 gives 15.00.
                EpharmaHelper.AplicarMedicamentoPrecoECF(venda, retorno.InformacoesMedicamentos);
                VendaBusiness.SubTotalizarVenda(venda);
                Assert.Equal(15.00m, venda.ValorTotal);
            }
        }

        [Fact]
        public void ACardOfAnotherPlanIsRefused()
        {
            using (Iniciar(out var venda))
            {
                // The card belongs to plan 1001, so asking under another plan code is refused; the
                // message begins with the authoriser's response code.
                Assert.False(EpharmaHelper.SolicitacaoAutorizacao(Cartao, "000000002002", 1, DateTime.Today, "12345", "PR",
                    venda, null, out _, out var msg));
                Assert.StartsWith("14 ", msg);
            }
        }

        [Fact]
        public void AnInitialisationTheAuthoriserRefusedIsTriedAgain()
        {
            using (var api = Iniciar(out _))
            {
                // The authoriser refuses the pharmacy's login once (its password changed there), then
                // accepts it again: the next initialisation asks it anew.
                AppConfig.Epharma.Parametros = null;
                // Parametros was cleared just before, so Inicializar cannot reuse what Iniciar
                // loaded and must ask the authoriser again; registering the pharmacy anew with
                // another password makes that request fail.
                api.Epharma.CadastrarFarmacia("4321", "farmacia", "outra");
                Assert.False(EpharmaHelper.Inicializar(out var msg));
                Assert.StartsWith("05 ", msg);

                api.Epharma.CadastrarFarmacia("4321", "farmacia", "segredo");
                Assert.True(EpharmaHelper.Inicializar(out msg), msg);
                // After the second, accepted initialisation, the parameters come back with the
                // success code and the single registered plan.
                Assert.Equal("00", AppConfig.Epharma.Parametros.CodigoResposta);
                Assert.Single(AppConfig.Epharma.Parametros.Convenios);
            }
        }
    }
}
