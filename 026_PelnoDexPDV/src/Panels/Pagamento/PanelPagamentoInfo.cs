/*
 * Shows a sale's payment summary: totals per payment method, one line per payment, the sale total,
 * the amount paid, the amount remaining and the change. CarregarInformacoes resets the per-method
 * totals, sums the sale's payments into them and appends each payment to two parallel labels. It
 * then calls AtualizarRotulos, which derives the paid total and change from those totals and sets
 * label text and visibility. MostrarResumoUltimaVendaNoPnlCupom reuses the same control in a
 * compact, auto-sized form inside the PDV coupon area. Unless configuration says to keep the
 * change visible, it then runs a per-second countdown on the banner and afterwards reloads the
 * coupon grid.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.UserControls.Containers;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Panels.Venda;
using PelnoDex.PDV.Resources;
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PelnoDex.PDV.Panels.Pagamento
{
    public partial class PanelPagamentoInfo : PanelGenericoVenda
    {
        /// <summary>
        /// Banner text shown when the sale state is free; it is also the base text of the
        /// countdown.
        /// </summary>
        private const string MSG_VENDA_CONCLUIDA = "Venda concluída";
        /// <summary>
        /// Fallback header used when building the last-sale header throws.
        /// </summary>
        private const string MSG_INFORMACOES_ULTIMA_VENDA = "*** Informações da última venda ***";

        /// <summary>
        /// Point size for the three large totals and the banner in the full layout; compact mode
        /// sets its own banner size.
        /// </summary>
        private const float LABEL_FONT_SIZE = 30F;

        /// <summary>
        /// Amount the sale must reach; compared with ValorTotalPago to derive change and the
        /// remaining amount.
        /// </summary>
        private decimal SubTotal { get; set; }
        /// <summary>
        /// Per-method totals are filled by CarregarInformacoes and read by AtualizarRotulos; every
        /// load resets them to zero first.
        /// </summary>
        private decimal ValorPagoDinheiro { get; set; }
        private decimal ValorPagoCartao { get; set; }
        private decimal ValorPagoPrazo { get; set; }
        private decimal ValorPagoCheque { get; set; }
        private decimal ValorPagoVale { get; set; }
        private decimal ValorPagoBoleto { get; set; }
        private decimal ValorPagoCredito { get; set; }
        private decimal ValorPagoPix { get; set; }
        private decimal ValorPagoDeposito { get; set; }
        private decimal ValorPagoTroca { get; set; }
        /// <summary>
        /// Recomputed in AtualizarRotulos as the sum of the ten per-method totals.
        /// </summary>
        private decimal ValorTotalPago { get; set; }
        private decimal ValorTroco { get; set; }
        /// <summary>
        /// Read from FrmMain on every access rather than cached.
        /// </summary>
        private PanelPdv PanelPdv { get => FrmMain.PanelPdv; }
        /// <summary>
        /// When true, the last-sale banner uses the smaller font and no countdown or automatic grid
        /// reload is started.
        /// </summary>
        private bool IsMostrarTrocoUltimaVenda { get => AppConfig.Venda.IsMostrarTrocoUltimaVenda; }

        #region Construtores

        /// <summary>
        /// Inicia uma nova instância da classe <see cref="PanelPagamentoInfo"/>.
        /// </summary>
        public PanelPagamentoInfo()
        {
            // InitComponent restyles controls that InitializeComponent creates, so it must run
            // second.
            InitializeComponent();
            InitComponent();
        }
        #endregion Construtores

        #region Métodos e Procedimentos

        /// <summary>
        /// Applies bold fonts and theme colors, and blanks the payment-line labels so the
        /// designer's placeholder text is not shown before a load.
        /// </summary>
        private void InitComponent()
        {
            pnlDetalhes.Font = new Font(pnlDetalhes.Font, FontStyle.Bold);
            pnlPagamentos.Font = new Font(pnlPagamentos.Font, FontStyle.Bold);
            lblLancamentoDescricao.Text = string.Empty;
            lblLancamentoValor.Text = string.Empty;

            // Change caption and value use the large bold font and the theme's highlight color.
            lblValorTrocoInfo.SetLargeFontSize(FontStyle.Bold);
            lblValorTrocoInfo.ForeColor = Tema.FontFeaturedColor;
            lblValorTroco.SetLargeFontSize(FontStyle.Bold);
            lblValorTroco.ForeColor = Tema.FontFeaturedColor;
            lblValorTroco.SetLargeFontSize(FontStyle.Bold);
            lblValorTroco.ForeColor = Tema.FontFeaturedColor;

            lblTotalVendaFinalInfo.Font = new Font(lblTotalVendaFinalInfo.Font, FontStyle.Bold);
            lblTotalVendaFinalInfo.ForeColor = Tema.FontFeaturedColor;
            lblTotalVendaFinal.Font = new Font(lblTotalVendaFinal.Font, FontStyle.Bold);
            lblTotalVendaFinal.ForeColor = Tema.FontFeaturedColor;

            // Total and paid amounts use dark gray, while the remaining amount and the banner use
            // the theme color.
            Color lblColor = Color.FromArgb(55, 55, 55);
            lblTotalVenda.Font = new Font(lblTotalVenda.Font.Name, LABEL_FONT_SIZE, FontStyle.Bold);
            lblTotalVenda.ForeColor = lblColor;
            lblTotalPago.Font = new Font(lblTotalPago.Font.Name, LABEL_FONT_SIZE, FontStyle.Bold);
            lblTotalPago.ForeColor = lblColor;
            lblRestante.Font = new Font(lblRestante.Font.Name, LABEL_FONT_SIZE, FontStyle.Bold);
            lblRestante.ForeColor = Tema.FontFeaturedColor;
            lblVendaConcluida.Font = new Font(lblVendaConcluida.Font.Name, LABEL_FONT_SIZE, FontStyle.Bold);
            lblVendaConcluida.ForeColor = Tema.FontFeaturedColor;
            lblVendaConcluida.Text = MSG_VENDA_CONCLUIDA;

            pnlTotalVenda.HeaderLabel.Font = new Font(pnlTotalVenda.HeaderLabel.Font, FontStyle.Bold);
            pnlTotalPago.HeaderLabel.Font = new Font(pnlTotalPago.HeaderLabel.Font, FontStyle.Bold);
            pnlRestante.HeaderLabel.Font = new Font(pnlRestante.HeaderLabel.Font, FontStyle.Bold);
            pnlDetalhe.HeaderLabel.Font = new Font(pnlDetalhe.HeaderLabel.Font, FontStyle.Bold);
            pnlSoma.HeaderLabel.Font = new Font(pnlSoma.HeaderLabel.Font, FontStyle.Bold);
        }

        /// <summary>
        /// Carregar resumo da <see cref="VendaVO"/> e seus recebimentos (<see cref="VendaPagamentoVO"/>) na tela.
        /// </summary>
        /// <param name="venda"></param>
        /// <param name="valorTotalVenda"></param>
        /// <param name="contemPagamento"></param>
        public void CarregarInformacoes(VendaVO venda, decimal valorTotalVenda, bool contemPagamento)
        {
            // Compact mode may have shrunk the banner to 12 or 15.75 points, so the full-size font
            // is restored here.
            lblVendaConcluida.Font = new Font(lblVendaConcluida.Font.Name, LABEL_FONT_SIZE, FontStyle.Bold);

            // Undoes compact mode: fixed size again, with the totals row and the summary column
            // shown.
            SetAutoSize(false);
            pnlTotais.Visible = true;
            pnlSomaContent.Visible = true;
            // The detail header is titled as billings when a pre-sale was generated, otherwise as
            // payments.
            pnlDetalhe.HeaderLabel.Text = VendaBusiness.IsPreVendaGerada(venda)
                ? "Faturamento(s)" : "Pagamento(s)";

            ValorPagoDinheiro = 0.0M;
            ValorPagoCartao = 0.0M;
            ValorPagoPrazo = 0.0M;
            ValorPagoCheque = 0.0M;
            ValorPagoVale = 0.0M;
            ValorPagoBoleto = 0.0M;
            ValorPagoCredito = 0.0M;
            ValorPagoPix = 0.0M;
            ValorPagoDeposito = 0.0M;
            ValorPagoTroca = 0.0M;
            ValorTotalPago = 0.0M;
            SubTotal = 0.0M;
            SubTotal = valorTotalVenda;

            // With no payments, the lines are cleared and the labels are refreshed with every
            // method total at zero, so only the sale total carries a value.
            if (!contemPagamento)
            {
                LimparPagamentosEfetuados();
                AtualizarRotulos();
                return;
            }

            // This instance exists only so the expression list can name the fields to load:
            // sequence, full value and the payment-form fields read below.
            var vendaPagamento = new VendaPagamentoVO();
            var pagamentos = VendaBusiness.GetVendaPagamentoCollection(venda, ExpressionList.New(
                        () => vendaPagamento.Sequencia,
                        () => vendaPagamento.ValorIntegral,
                        () => vendaPagamento.FormaPagamento.Descricao,
                        () => vendaPagamento.FormaPagamento.DiasEntreParcelas,
                        () => vendaPagamento.FormaPagamento.Mensal,
                        () => vendaPagamento.FormaPagamento.MeioPagamento));

            // Each total sums ValorIntegral over matching payments; Sum over no matches yields 0.
            // A payment whose payment means has several flags set is counted in every matching
            // total.
            this.ValorPagoDinheiro = pagamentos
                 .Where(pagamento => pagamento.FormaPagamento.MeioPagamento.Dinheiro)
                 .Sum(pagamento => pagamento.ValorIntegral);

            // The card total includes payments flagged either Cartao or TEF.
            this.ValorPagoCartao = pagamentos
                .Where(pagamento => pagamento.FormaPagamento.MeioPagamento.Cartao
                || pagamento.FormaPagamento.MeioPagamento.TEF)
                .Sum(pagamento => pagamento.ValorIntegral);

            this.ValorPagoPrazo = pagamentos
                .Where(pagamento => pagamento.FormaPagamento.MeioPagamento.Prazo)
                .Sum(pagamento => pagamento.ValorIntegral);

            this.ValorPagoCheque = pagamentos
                .Where(pagamento => pagamento.FormaPagamento.MeioPagamento.Cheque)
                .Sum(pagamento => pagamento.ValorIntegral);

            this.ValorPagoVale = pagamentos
                .Where(pagamento => pagamento.FormaPagamento.MeioPagamento.Vale)
                .Sum(pagamento => pagamento.ValorIntegral);

            this.ValorPagoBoleto = pagamentos
                .Where(pagamento => pagamento.FormaPagamento.MeioPagamento.Boleto)
                .Sum(pagamento => pagamento.ValorIntegral);

            this.ValorPagoCredito = pagamentos
                .Where(pagamento => pagamento.FormaPagamento.MeioPagamento.Credito)
                .Sum(pagamento => pagamento.ValorIntegral);

            this.ValorPagoPix = pagamentos
                .Where(pagamento => pagamento.FormaPagamento.MeioPagamento.Pix)
                .Sum(pagamento => pagamento.ValorIntegral);

            this.ValorPagoDeposito = pagamentos
                .Where(pagamento => pagamento.FormaPagamento.MeioPagamento.Deposito)
                .Sum(pagamento => pagamento.ValorIntegral);

            this.ValorPagoTroca = pagamentos
                .Where(pagamento => pagamento.FormaPagamento.MeioPagamento.Troca)
                .Sum(pagamento => pagamento.ValorIntegral);

            // The lines are cleared first because ImprimirPagamentoEfetuado appends to the
            // existing text.
            this.LimparPagamentosEfetuados();
            // One line per payment in the order returned, so two cash payments show as two lines
            // but as a single summed cash total.
            foreach (var pagamento in pagamentos)
            {
                var meioPagamentoDescricao = pagamento.FormaPagamento.GetMeioPagamentoDescricao();
                var valorPagamento = pagamento.ValorIntegral;
                ImprimirPagamentoEfetuado(meioPagamentoDescricao, valorPagamento);
            }

            AtualizarRotulos();
        }

        /// <summary>
        /// Update forces an immediate repaint instead of waiting for the message loop.
        /// </summary>
        private void LimparPagamentosEfetuados()
        {
            lblLancamentoDescricao.Text = string.Empty;
            lblLancamentoDescricao.Update();
            lblLancamentoValor.Text = string.Empty;
            lblLancamentoValor.Update();
        }

        /// <summary>
        /// Imprime o resultado dos pagamentos no cupom.
        /// </summary>
        /// <param name="meioPagamentoDescricao"></param>
        /// <param name="valorPagamento"></param>
        private void ImprimirPagamentoEfetuado(string meioPagamentoDescricao, decimal valorPagamento)
        {
            // Description and value live in separate labels; every call appends exactly one line
            // to each, which keeps their rows aligned.
            lblLancamentoDescricao.Text += meioPagamentoDescricao + " (R$)" + PanelGenerico.NewLine();
            lblLancamentoDescricao.Update();

            lblLancamentoValor.Text += FormaterUtils.FormatNumber(valorPagamento) + PanelGenerico.NewLine();
            lblLancamentoValor.Update();
        }

        /// <summary>
        /// Setar os valores nos respectivos campos.
        /// </summary>
        private void AtualizarRotulos()
        {
            // Banner, change and final total are visible only when the sale state is free.
            lblVendaConcluida.Visible = EstadoVenda.IsEstadoLivre();
            lblVendaConcluida.Text = MSG_VENDA_CONCLUIDA;
            lblValorTroco.Visible = EstadoVenda.IsEstadoLivre();
            lblValorTrocoInfo.Visible = EstadoVenda.IsEstadoLivre();
            pnlTotalVendaFinal.Visible = EstadoVenda.IsEstadoLivre();

            ValorTotalPago = ValorPagoDinheiro
                + ValorPagoCartao
                + ValorPagoPrazo
                + ValorPagoCheque
                + ValorPagoVale
                + ValorPagoBoleto
                + ValorPagoCredito
                + ValorPagoPix
                + ValorPagoDeposito
                + ValorPagoTroca;

            // Change is the excess over SubTotal: SubTotal 80 and paid 100 give 20, while paid 70
            // gives 0.
            ValorTroco = ValorTotalPago > SubTotal ? ValorTotalPago - SubTotal : 0.0M;
            // A method's value and caption are hidden unless its total is positive.
            lblValorTotalPagoDinheiro.Visible = ValorPagoDinheiro > 0;
            lblValorTotalPagoCartao.Visible = ValorPagoCartao > 0;
            lblValorTotalPagoPrazo.Visible = ValorPagoPrazo > 0;
            lblValorTotalPagoCheque.Visible = ValorPagoCheque > 0;
            lblValorTotalPagoVale.Visible = ValorPagoVale > 0;
            lblValorTotalPagoBoleto.Visible = ValorPagoBoleto > 0;
            lblValorTotalPagoCredito.Visible = ValorPagoCredito > 0;
            lblValorTotalPagoDeposito.Visible = ValorPagoDeposito > 0;
            lblValorTotalPagoPix.Visible = ValorPagoPix > 0;
            lblValorTotalPagoTroca.Visible = ValorPagoTroca > 0;

            lblValorTotalPagoDinheiroInfo.Visible = ValorPagoDinheiro > 0;
            lblValorTotalPagoCartaoInfo.Visible = ValorPagoCartao > 0;
            lblValorTotalPagoPrazoInfo.Visible = ValorPagoPrazo > 0;
            lblValorTotalPagoChequeInfo.Visible = ValorPagoCheque > 0;
            lblValorTotalPagoValeInfo.Visible = ValorPagoVale > 0;
            lblValorTotalPagoBoletoInfo.Visible = ValorPagoBoleto > 0;
            lblValorTotalPagoCreditoInfo.Visible = ValorPagoCredito > 0;
            lblValorTotalPagoPixInfo.Visible = ValorPagoPix > 0;
            lblValorTotalPagoDepositoInfo.Visible = ValorPagoDeposito > 0;
            lblValorTotalPagoTrocaInfo.Visible = ValorPagoTroca > 0;

            lblTotalVenda.Text = FormaterUtils.FormatNumber(SubTotal);
            lblTotalVendaFinal.Text = FormaterUtils.FormatNumber(SubTotal);
            lblValorTotalPagoDinheiro.Text = FormaterUtils.FormatNumber(ValorPagoDinheiro);
            lblValorTotalPagoCartao.Text = FormaterUtils.FormatNumber(ValorPagoCartao);
            lblValorTotalPagoPrazo.Text = FormaterUtils.FormatNumber(ValorPagoPrazo);
            lblValorTotalPagoCheque.Text = FormaterUtils.FormatNumber(ValorPagoCheque);
            lblValorTotalPagoVale.Text = FormaterUtils.FormatNumber(ValorPagoVale);
            lblValorTotalPagoBoleto.Text = FormaterUtils.FormatNumber(ValorPagoBoleto);
            lblValorTotalPagoCredito.Text = FormaterUtils.FormatNumber(ValorPagoCredito);
            lblValorTotalPagoPix.Text = FormaterUtils.FormatNumber(ValorPagoPix);
            lblValorTotalPagoDeposito.Text = FormaterUtils.FormatNumber(ValorPagoDeposito);
            lblValorTotalPagoTroca.Text = FormaterUtils.FormatNumber(ValorPagoTroca);
            lblValorTroco.Text = FormaterUtils.FormatNumber(ValorTroco);
            lblTotalPago.Text = FormaterUtils.FormatNumber(ValorTotalPago);

            // The remaining amount is only touched in sale or payment state.
            if (!EstadoVenda.IsEstadoVendaOuPagamento())
                return;

            // SubTotal 100 and paid 30 give 70. When nothing remains, the method returns and
            // lblRestante keeps whatever text it already had.
            var valor = SubTotal > ValorTotalPago ? SubTotal - ValorTotalPago : 0.0M;
            if (valor <= 0.0M)
                return;

            lblRestante.Text = FormaterUtils.FormatNumber(valor);
        }

        /// <summary>
        /// Builds the header: for a pre-sale, the type description is used, otherwise "Venda"; for
        /// example, id 123 gives "*** Venda Nr. 123 ***". Any exception yields the fixed fallback
        /// text.
        /// </summary>
        private static string GetMsgUltimaVenda(VendaVO venda)
        {
            try
            {
                var tipoVenda = VendaBusiness.IsPreVenda(venda) ? venda.Tipo.Description() : "Venda";
                return $"*** {tipoVenda} Nr. {venda.Id} ***";
            }
            catch
            {
                return MSG_INFORMACOES_ULTIMA_VENDA;
            }
        }

        /// <summary>
        /// Compact mode: the control sizes to its content and hides the totals row and the summary
        /// column, leaving the banner and the payment lines. It is then handed to PanelPdv to
        /// display.
        /// </summary>
        internal void MostrarResumoUltimaVendaNoPnlCupom(VendaVO venda)
        {
            SetAutoSize(true);
            pnlTotais.Visible = false;
            pnlSomaContent.Visible = false;

            // The smaller size applies when the change stays on screen.
            var fontSize = IsMostrarTrocoUltimaVenda ? 12F : 15.75F;
            lblVendaConcluida.Font = new Font(lblVendaConcluida.Font.Name, fontSize, FontStyle.Bold);
            lblVendaConcluida.Text = GetMsgUltimaVenda(venda);

            PanelPdv.CarregarControleNoPnlCupom(this);
            AguardarFecharTela();
        }

        /// <summary>
        /// Counts down from QtdeSegundosFecharTelaTroco to 0 inclusive, one second per step. A
        /// start of 3 shows "(3)...", "(2)...", "(1)...", then the plain text, about four seconds
        /// in all, after which the callback reloads the coupon grid.
        /// </summary>
        private void AguardarFecharTela()
        {
            if (IsMostrarTrocoUltimaVenda)
                return;

            try
            {
                int contadorInicial = AppConfig.Venda.QtdeSegundosFecharTelaTroco;

                async Task Executar()
                {
                    try
                    {
                        // After ConfigureAwait(false), the loop may resume off the UI thread,
                        // which is why DefinirTextoLabel posts its change to the label.
                        var contador = contadorInicial;
                        do
                        {
                            DefinirTextoLabel(contador);
                            await Task.Delay(TimeSpan.FromSeconds(1)).ConfigureAwait(false);
                            // The do-while body runs at least once, so a start value of 0 or below
                            // still shows the plain banner once.
                            contador--;
                        }
                        while (contador >= 0);
                    }
                    catch (Exception ex)
                    {
                        GravarLogTask(ex, $"Falha ao aguardar e fechar tela (PanelMenuPagamento).");
                    }
                }

                // Runs after Executar through TaskUtils.RunContinueWith and replaces this panel
                // with the coupon grid.
                void Callback() => PanelPdv.CarregarGridCupom();
                TaskUtils.RunContinueWith(Executar, Callback);
            }
            catch (Exception ex)
            {
                // Covers failures reading the configuration or starting the task.
                GravarLogTask(ex, $"Falha ao aguardar e fechar tela (PanelMenuPagamento).");
            }
        }

        /// <summary>
        /// Draws a line along the bottom edge of the summary column.
        /// </summary>
        private void PnlSoma_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawBottonLine(e.Graphics);
        }

        /// <summary>
        /// The control, pnlMain and pnlLayout must change together for compact mode to shrink to
        /// content.
        /// </summary>
        private void SetAutoSize(bool b)
        {
            AutoSize = b;
            pnlMain.AutoSize = b;
            pnlLayout.AutoSize = b;
        }

        /// <summary>
        /// Positive counts are appended, for example "(2)..."; zero or below shows the bare
        /// message. PostCallback applies the text to the label.
        /// </summary>
        private void DefinirTextoLabel(int pContador)
        {
            var text = MSG_VENDA_CONCLUIDA;
            if (pContador > 0)
                text = $"{text} ({pContador})...";

            lblVendaConcluida.PostCallback(label => label.Text = text);
        }
        #endregion Métodos e Procedimentos
    }
}
