using System;
using System.IO;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.BusinessResult;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Forms.TEF;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Sistema;
using TefDial;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// A card paid by TEF (TEF Dial) as FrmPagamentoTef runs it once its checks have passed: the
    /// transaction on the TEF screen (FrmTef) against the standard manager stand-in, the payment
    /// recorded from its answer and the transaction confirmed.
    /// </summary>
    [Collection("pdv")]
    public class TefTests
    {
        private const string Cartao = "4111111111111111";

        /// <summary>
        /// The terminal set to TEF Dial on the manager's exchange folder, TEF activated as after the
        /// login, and a sale of two items (50.00) at the payment.
        /// </summary>
        private static void Pagar(decimal limite, Action<GerenciadorPadrao, VendaVO, bool, RespostaTefCrtResult> verificar)
        {
            var diretorio = Path.Combine(Path.GetTempPath(), "tef-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("OpenAC.Net.TEF.Diretorio", diretorio);
            var preferencias = PreferencesHelper.GetGlobalPreferences();
            using (var gp = new GerenciadorPadrao(diretorio, Cartao, limite))
            {
                gp.Iniciar();
                try
                {
                    preferencias.TefTipo = "TEFDial";
                    preferencias.SavePreferences();
                    PdvFixture.Run("INSERT IGNORE INTO TbCad_FinanceiroBandeiraCartao (cBandeiraCartao, Descricao, Bandeira, IsCredito) VALUES (1, 'VISA', 'VISA', 1)",
                        "INSERT IGNORE INTO TbCad_FinanceiroFormaPagamento (cFormaPagamento, Descricao, cMeioPagamento, QtdeParcelas, CartaoDebito) VALUES (5, 'Cartão Débito', 2, 1, 1)");

                    var venda = Terminal.IniciarVenda();
                    Terminal.Vender(venda, "10", 2);
                    VendaBusiness.SubTotalizarVenda(venda);
                    Global.Venda = venda;
                    Global.EstadoVenda = OpenAC.Net.TEF.EstadoVenda.Pagamento;
                    // FrmLoadConfig's start (a task off the screen's thread) activates the TEF.
                    AcbrTefHelper.InitializarAtivar(Tela.Principal(), _ => { }, _ => { });

                    RespostaTefCrtResult crt = null;
                    var aprovado = false;
                    Tela.NaTela(() => aprovado = FrmTef.Crt(Global.FrmMain, 50m, Convert.ToString(venda.Id), 0, 0.5, out crt));
                    verificar(gp, venda, aprovado, crt);
                }
                finally
                {
                    preferencias.TefTipo = "TEFNenhum";
                    preferencias.SavePreferences();
                    Global.EstadoVenda = OpenAC.Net.TEF.EstadoVenda.Livre;
                }
            }
        }

        [Fact]
        public void AnApprovedTefCardIsConfirmedAndGoesIntoTheNfce()
        {
            Pagar(100m, (gp, venda, aprovado, crt) =>
            {
                Assert.True(aprovado);
                Assert.Empty(crt.Erros.ToString());
                Assert.Equal(50m, gp.Disponivel);

                // FrmPagamentoTef's payment, recorded by the payment panel.
                Terminal.Pagar(venda, crt.FormaPagamento.Id.Value, 50m, new PagamentoCartaoBusinessArgs
                {
                    RedeCartao = crt.RedeCartao, BandeiraCartao = crt.BandeiraCartao, QuantidadeParcelas = crt.QuantidadeParcelas,
                    NrAutorizacao = crt.NrAutorizacao, NrNsu = crt.NrNsu, NrCartao = crt.NrCartao, Rede = crt.Rede, Administradora = crt.Administradora,
                    ImagemComprovante1aVia = crt.ImagemComprovante1aVia, ImagemComprovante2aVia = crt.ImagemComprovante2aVia,
                    ImagemArquivo = crt.ImagemArquivo, IsTef = true
                });
                // The receipts handed to the printer, the transaction is confirmed to the manager.
                AcbrTefHelper.EnviarComandoImprimirTransacoesPendentes(null);
                Assert.False(AcbrTefHelper.ContemTransacoesPendentes(Global.OpenTef));

                Terminal.ConcluirNfce(venda);
                var xml = NfeBusiness.GetNFe(venda).XmlProcessoNFe;
                Assert.Contains("<tPag>03</tPag><vPag>50.00</vPag>", xml);
                Assert.Contains($"<tpIntegra>1</tpIntegra><CNPJ>01425787000104</CNPJ><cAut>{crt.NrAutorizacao}</cAut>", xml);
            });
        }

        [Fact]
        public void ACardBeyondItsLimitIsDeclined()
        {
            Pagar(30m, (gp, venda, aprovado, crt) =>
            {
                Assert.False(aprovado);
                Assert.Null(crt);
                Assert.False(AcbrTefHelper.ContemTransacoesPendentes(Global.OpenTef));
                Assert.Equal(30m, gp.Disponivel);
            });
        }
    }
}
