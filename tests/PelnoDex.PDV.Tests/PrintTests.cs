/*
 * Prints through the PDV's own print calls and checks what the local print server received. Each
 * test opens an Impressora, triggers one print, and reads the jobs and the printed text it
 * captured. VendaPagaEmDinheiro builds the cash sales most tests print, and Texto flattens the
 * output so assertions ignore line wrapping. Reimprimir drives the reprints panel on the UI thread
 * with two timers: one presses the panel's button and the other answers its dialogs. Several steps
 * reach private members by reflection, so renaming those members breaks these tests only at run
 * time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using FastReport.WinForms.Forms;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Forms.Venda;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Panels.Menus;
using PelnoDex.PDV.Utils;
using Veltatec.Util.Lib.Windows.Controls;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// The PDV's prints through its own print calls, on the printer of the print server stand-in:
    /// the sale receipt and the NFC-e DANFE, the till's slips and report, a sale's reprint.
    /// </summary>
    [Collection("pdv")]
    public class PrintTests
    {
        /// <summary>
        /// The printed text with its lines joined and its runs of blanks made one, as the roll's
        /// wrapping and the report's columns leave it.
        /// </summary>
        private static string Texto(Impressora impressora)
            => Regex.Replace(impressora.Impresso.Replace(Environment.NewLine, string.Empty), " +", " ");

        /// <summary>
        /// Opens a sale, sells the quantity, subtotals it and pays all of it in cash on plan 1.
        /// Finalising is left to the caller, since one test finalises with an explicit state.
        /// </summary>
        private static VendaVO VendaPagaEmDinheiro(string codigoOuEan, decimal quantidade, decimal valor)
        {
            var venda = Terminal.IniciarVenda();
            Terminal.Vender(venda, codigoOuEan, quantidade);
            VendaBusiness.SubTotalizarVenda(venda);
            Terminal.Pagar(venda, 1, valor);
            return venda;
        }

        [Fact]
        public void ReceiptOfAFinishedSaleHoldsItsItemsAndTotal()
        {
            // Everything printed inside this block is captured in Servidor.Trabalhos and Impresso
            // until the printer is disposed.
            using (var impressora = new Impressora())
            {
                var venda = VendaPagaEmDinheiro("10", 2, 50m);
                VendaBusiness.FinalizarVenda(venda);

                // The payment panel's print once a non-fiscal sale is concluded.
                PrintEngineHelper.ImprimirCupomVenda(venda);

                // One receipt makes one job; after flattening, the item line reads 2 × 25.00 =
                // 50.00.
                Assert.Single(impressora.Servidor.Trabalhos);
                var texto = Texto(impressora);
                Assert.Contains($"CUPOM DE VENDA {venda.Id} - NAO FISCAL", texto);
                Assert.Contains("ARROZ 5KG 2.000 x 25.00 = 50.00", texto);
                Assert.Contains("TOTAL R$ 50.00", texto);
            }
        }

        [Fact]
        public void DanfeOfTheAuthorisedNfceHoldsItsItemsTotalAndAccessKey()
        {
            using (var impressora = new Impressora())
            {
                // Sold by EAN this time; three units at 25.00 make 75.00.
                var venda = VendaPagaEmDinheiro("7890000000017", 3, 75m);
                // Finalised with the explicit Finalizada state before the NFC-e is generated.
                VendaBusiness.FinalizarVenda(venda, VendaEstadoEnum.Finalizada);
                // The status is checked against the local SEFAZ server and stored in AppConfig for
                // the NFC-e step that follows.
                var (online, _, motivo) = WebServiceUtils.ChecarStatusServicoSefazAsync().Result;
                Assert.True(online, motivo);
                AppConfig.Nfce.IsOnlineServicoSefaz = online;

                // The payment panel's conclusion as NFC-e, the DANFE printed once authorised.
                var impressao = new TaskCompletionSource<string>();
                // The print callbacks may fire for several messages. Only a message ending in
                // "impressa" or a print failure completes the source, and TrySetResult ignores any
                // later one.
                NFeHelper.GerarAssinarValidarEnviarNFe(venda, NFeHelper.GetCertificadoDigital(), new GerarAssinarValidarEnviarNFeActtions
                {
                    OnImprimeNFe = msg => { if (msg.EndsWith("impressa")) impressao.TrySetResult(msg); },
                    OnFalhaImpressaoNFe = msg => impressao.TrySetResult(msg)
                }).Wait();

                // The DANFE may print after the send has returned, so the test waits up to 60
                // seconds for a callback before reading the printer.
                Assert.True(impressao.Task.Wait(TimeSpan.FromSeconds(60)));
                Assert.EndsWith("impressa", impressao.Task.Result);
                Assert.Single(impressora.Servidor.Trabalhos);
                var texto = Texto(impressora);
                Assert.Contains("3.00 UN x 25.00 = 75.00", texto);
                Assert.Contains("Valor total R$ 75.00", texto);
                // The access key of the stored note appears on the DANFE.
                Assert.Contains(NfeBusiness.GetNFe(venda).Chave, texto);
            }
        }

        [Fact]
        public void WithdrawalSlipHoldsTheAmountTheNoteAndWhoAuthorisedIt()
        {
            // Logs the operator in, so AppConfig.Ambiente holds the operator and register that the
            // slips print.
            Terminal.Entrar();
            using (var impressora = new Impressora())
            {
                // The administration menu's withdrawal, authorised by the supervisor.
                typeof(PanelMenuAdm).GetMethod("EfetuarSangria", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new EfetuaSangriaSuprimentoBusinessArgs
                {
                    // Cost centre 14 is the seeded cash withdrawal, a debit; the supervisor is
                    // found by the password 4321.
                    CentroCusto = FinanceiroCentroCustoBusiness.GetCentroCusto(14),
                    Valor = 15m,
                    Observacao = "Malote",
                    Supervisor = SupervisorBusiness.GetSupervisor("4321")
                } });

                Assert.Single(impressora.Servidor.Trabalhos);
                var texto = Texto(impressora);
                Assert.Contains("COMPROVANTE DE Sangria", texto);
                Assert.Contains("Registradora: 1 - Caixa 1", texto);
                Assert.Contains("Valor: 15", texto);
                Assert.Contains("Malote", texto);
                Assert.Contains("Autorizado por: Supervisor", texto);
            }
        }

        [Fact]
        public void ReceiptOfAReceivedTitleHoldsItsPaymentAndTotal()
        {
            Terminal.Entrar();
            PagamentoNaoFiscalBusinessArgs pagamento;
            // A cash payment of 103, on the default cash means, with the cash-receipts cost
            // centre. The entity manager is needed only to look up the default payment plan.
            using (var em = PdvFixture.NewEm())
                pagamento = new PagamentoNaoFiscalBusinessArgs(FinanceiroFormaPagamentoBusiness.GetFormaPagamentoDinheiroPadrao(em).MeioPagamento, FinanceiroCentroCustoBusiness.GetCentroCustoRecebimentoDinheiro(), 103m, true);

            using (var impressora = new Impressora())
            {
                // The receivables tab's print once the non-fiscal payment has received the title.
                PrintEngineHelper.ImprimirCupomRecebimentoTitulo(AppConfig.Ambiente.Operador, new List<PagamentoNaoFiscalBusinessArgs> { pagamento });

                Assert.Single(impressora.Servidor.Trabalhos);
                var texto = Texto(impressora);
                Assert.Contains("COMPROVANTE DE RECEBIMENTO", texto);
                Assert.Contains("Registradora: 1 - Caixa 1", texto);
                // The payment line prints the means' description followed by its amount.
                Assert.Contains($"{pagamento.MeioPagamento.Descricao}: 103", texto);
                Assert.Contains("TOTAL RECEBIDO R$ 103", texto);
            }
        }

        [Fact]
        public void TillClosingPrintsTheTillReportWithItsTotals()
        {
            Terminal.Entrar();
            var supervisor = SupervisorBusiness.GetSupervisor("4321");
            var operador = AppConfig.Ambiente.Operador;
            // What earlier tests left in the till is closed first.
            RegistradoraHelper.EfetuarEncerramento(new EfetuaEncerramentoRegistradoraBusinessArgs { Operador = operador, Supervisor = supervisor }, null, out _);
            // Worked example: opening with 100 shows in the report as a supply; with the 25 cash
            // sale that follows, entries and balance come to 100 + 25 = 125.
            RegistradoraHelper.EfetuarAbertura(new EfetuaAberturaRegistradoraBusinessArgs { Operador = operador, SaldoInicial = 100m, Supervisor = supervisor }, null, out _);
            // A cash sale of 1 × 25.00, finalised in the open till.
            VendaBusiness.FinalizarVenda(VendaPagaEmDinheiro("10", 1, 25m));

            using (var impressora = new Impressora())
            {
                // The closing returns the opening it closed, whose id is printed on the report's
                // opening line; the 125 counted matches the expected balance.
                var abertura = RegistradoraHelper.EfetuarEncerramento(new EfetuaEncerramentoRegistradoraBusinessArgs
                {
                    Operador = operador,
                    Supervisor = supervisor,
                    ValorInformadoDinheiro = 125m
                }, null, out var mensagem);

                // An empty message means the closing went through.
                Assert.True(string.IsNullOrEmpty(mensagem), mensagem);
                var texto = Texto(impressora);
                Assert.Contains("MOVIMENTACAO DA REGISTRADORA", texto);
                Assert.Matches($@"ABERTURA\.\.\.\.: \S+ \S+ - {abertura.Id} ENCERRAMENTO", texto);
                Assert.Contains("Suprimento 100.00 +", texto);
                Assert.Contains("Venda Dinheiro 25.00 +", texto);
                Assert.Contains("Dinheiro (1) 25.00 +", texto);
                Assert.Contains("TOTAL ENTRADAS 125.00", texto);
                Assert.Contains("SALDO 125.00", texto);
                // The cash counted at the closing gets its own slip.
                Assert.Contains("COMPROVANTE DE Conferência de Registradora", texto);
                // Two jobs are printed: the till report and the counted-cash slip.
                Assert.Equal(2, impressora.Servidor.Trabalhos.Count);
            }
        }

        [Fact]
        public void ReprintOfASaleOnA4HoldsItsItemsAndTotal()
        {
            // Three units paid in cash make 75.00.
            var venda = VendaPagaEmDinheiro("10", 3, 75m);
            VendaBusiness.FinalizarVenda(venda);

            using (var impressora = new Impressora())
            {
                // Reprints the sale as A4, using the VendaA4.frx template.
                Reimprimir(venda, FrmPainelImpressoesExtras.ImpressaoExtra.VendaA4, "VendaA4.frx");

                Assert.Single(impressora.Servidor.Trabalhos);
                var texto = Texto(impressora);
                Assert.Contains($"VENDA {venda.Id}", texto);
                Assert.Contains("ARROZ 5KG 3.000 x 25.00 = 75.00", texto);
                Assert.Contains("TOTAL R$ 75.00", texto);
            }
        }

        [Fact]
        public void WithNoPrinterInstalledTheReceiptIsNotPrinted()
        {
            // One unit at 25.00, finalised before the print server is stopped.
            var venda = VendaPagaEmDinheiro("10", 1, 25m);
            VendaBusiness.FinalizarVenda(venda);
            using (var impressora = new Impressora())
            {
                // The print server stopped: the system lists no printer.
                impressora.Servidor.Dispose();

                PrintEngineHelper.ImprimirCupomVenda(venda);

                // With no printer listed, nothing reaches the server and nothing is captured, and
                // ImprimirCupomVenda returns without throwing.
                Assert.Empty(impressora.Servidor.Trabalhos);
                Assert.Equal(string.Empty, impressora.Impresso);
            }
        }

        /// <summary>
        /// The administration menu's reprints of a sale found in the sales lookup, on the main
        /// form: the reprints panel, with the extra enabled as a shop enables it (its template in
        /// the RPT folder), its button pressed, and the print destination dialog confirmed with
        /// the printer it offers. A message the print shows instead is answered (OK).
        /// </summary>
        private static void Reimprimir(VendaVO venda, FrmPainelImpressoesExtras.ImpressaoExtra extra, string modeloArquivo)
        {
            // Copies the template embedded under PelnoDex.PDV.Core.RPT into the folder held by
            // PrintEngineHelper's PATH_RPT, which enables the extra; the finally block deletes it
            // again.
            var modelo = Path.Combine((string)typeof(PrintEngineHelper).GetField("PATH_RPT", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null), modeloArquivo);
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(modelo));
            using (var recurso = typeof(Resources.Main).Assembly.GetManifestResourceStream("PelnoDex.PDV.Core.RPT." + modeloArquivo))
            using (var arquivo = File.Create(modelo))
                recurso.CopyTo(arquivo);

            // Shows the main form that the reprints panel opens over.
            Tela.Principal();
            // The warnings' confirmation, if running, would cancel the dialogs: it waits meanwhile.
            var avisos = (Timer)typeof(Tela).GetField("confirmador", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Both timers are created inside NaTela, so they tick on the UI thread, as WinForms
            // timers do on the thread that creates them.
            Timer painel = null, dialogos = null;
            Tela.NaTela(() =>
            {
                avisos?.Stop();
                // The panel's button: its print runs in this timer's tick, so the dialogs it
                // shows are answered by the other timer.
                painel = new Timer { Interval = 50 };
                // Every 50 ms, looks for the visible reprints panel and, through its base type's
                // private buttons field, the button whose Tag is the requested extra. Until both
                // exist, the tick returns and tries again.
                painel.Tick += (s, e) =>
                {
                    var form = Application.OpenForms.OfType<FrmPainelImpressoesExtras>().FirstOrDefault(f => f.Visible);
                    var botoes = (IEnumerable<PButton>)form?.GetType().BaseType.GetField("buttons", Tela.Privado).GetValue(form);
                    var botao = botoes?.FirstOrDefault(b => Equals(b.Tag, extra));
                    if (botao == null)
                        return;
                    // The timer is stopped before the click, because the print shows its modal
                    // dialogs within this tick; left running, the timer would keep ticking and
                    // click again.
                    painel.Stop();
                    botao.PerformClick();
                };
                dialogos = new Timer { Interval = 50 };
                // Ticks during the dialogs' modal loops, handling at most one form per tick. It
                // confirms the destination dialog only once its printer list has items, and closes
                // any other modal form except the panel.
                dialogos.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        if (form is FrmSelecionaDestinoImpressao && form.Visible
                            && ((ComboBox)typeof(FrmSelecionaDestinoImpressao).GetField("cbxImpressoraNome", Tela.Privado).GetValue(form)).Items.Count > 0)
                        {
                            ((Button)typeof(FrmSelecionaDestinoImpressao).GetField("btnOk", Tela.Privado).GetValue(form)).PerformClick();
                            return;
                        }
                        if (form.Modal && !(form is FrmPainelImpressoesExtras) && !(form is FrmSelecionaDestinoImpressao))
                        {
                            form.Close();
                            return;
                        }
                    }
                };
                painel.Start();
                dialogos.Start();
            });
            try
            {
                // Shows the panel for the sale; the timers press its button and answer its dialogs
                // while it is open.
                Tela.NaTela(() => FrmPainelImpressoesExtras.MostrarImpresoes(venda.Id.Value));
            }
            finally
            {
                Tela.NaTela(() =>
                {
                    // Disposes the timers and restarts the warnings' confirmation even if the
                    // reprint throws, so later tests find it running again.
                    painel.Dispose();
                    dialogos.Dispose();
                    avisos?.Start();
                });
                // Deleting the copied template disables the extra again for later tests.
                File.Delete(modelo);
            }
        }
    }
}
