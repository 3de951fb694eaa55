/*
 * Runs a non-fiscal payment dialog for the ContasReceber or Atendimento type. The static entry
 * points create the form, attach the caller's callbacks and report whether it closed with OK. Each
 * payment button opens a sub-form, and the accepted result is queued in memory. The first accepted
 * payment also opens a non-fiscal entry and its operation in a separate committed transaction.
 * Totals are recomputed from the whole queue after every payment, and once the total is covered
 * the form confirms by itself. Concluding saves every queued payment, per installment, in one
 * transaction through the callbacks; the steps after the commit only raise warnings when they
 * fail.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Utils;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui;
using Veltatec.Win.UI.Theme;
using Veltatec.Win.UI.Utils;

using OpenAC.Net.TEF;

using PelnoDex.PDV.Business;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Operacoes.ECF;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Generic;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Sistema;


namespace PelnoDex.PDV.Forms.Pagamento
{
    public partial class FrmPagamentoNaoFiscal : FrmDialogConfirm
    {
        /// <summary>
        /// Payments accepted by the sub-forms, in the order they were taken. Nothing here is saved
        /// until ConcluirPagamento drains the queue, and only the last entry is reduced by the
        /// change. The queue is emptied on a cancelled conclusion and rebuilt from a snapshot when
        /// saving fails.
        /// </summary>
        private Queue<EfetuaPagamentoBusinessArgs> pagamentoArgsQueue;

        /// <summary>
        /// Chooses the ContasReceber or Atendimento variant of each cost center, whether Prazo is
        /// offered, the online check and the auto-close after concluding. It is set once in the
        /// typed constructor.
        /// </summary>
        private readonly PagamentoNaoFiscalTipoEnum pagamentoNaoFiscalTipo;
        /// <summary>
        /// Capital plus interest, fixed for the life of the dialog.
        /// </summary>
        private readonly decimal valorTotal;
        /// <summary>
        /// Sum of every queued payment, recomputed from the queue rather than accumulated, so it
        /// matches the queue contents after each payment.
        /// </summary>
        private decimal valorPago;
        /// <summary>
        /// Amount still open, clamped at zero. It starts equal to valorTotal and is what the static
        /// entry point reports as contemValorRestante.
        /// </summary>
        private decimal valorRestante;
        /// <summary>
        /// Overpayment, valorPago minus valorTotal, set only once the total is covered.
        /// </summary>
        private decimal valorTroco;
        private readonly Image imgVoltar;
        private readonly Image imgCancelar;
        /// <summary>
        /// Set only after ConcluirPagamento returns without throwing; FormClosing turns it into
        /// DialogResult.OK.
        /// </summary>
        private bool isPagamentoConcluido;
        /// <summary>
        /// Result of the payment-means lookup in HabilitarBotoes. When it is false, the Shown
        /// handler warns and closes the form with Cancel.
        /// </summary>
        private bool contemAlgumMeioPagamentoPadrao;
        /// <summary>
        /// Created lazily on the first accepted payment, then replaced by whatever
        /// OnConcretizaPagamento returns.
        /// </summary>
        private EcfLancamentoNaoFiscalVO lancamentoNaoFiscal;

        /// <summary>
        /// Entry point for the ContasReceber type. The remaining-value flag is discarded, so the
        /// result only tells whether the dialog closed with OK.
        /// </summary>
        public static bool EfetuarBaixaTitulosContasReceber(ClienteVO cliente, decimal capital, decimal juros, EfetuaPagamentoNaoFiscalActionBusinessArgs actions)
        {
            return EfetuarPagamento(PagamentoNaoFiscalTipoEnum.ContasReceber, cliente, capital, juros, actions, out var _);
        }

        /// <summary>
        /// Entry point for the Atendimento type. Interest is zero, so the total is just capital,
        /// and contemValorRestante reports whether the dialog closed with part of it unpaid.
        /// </summary>
        public static bool EfetuarPagamentoAtendimento(ClienteVO cliente, decimal capital, EfetuaPagamentoNaoFiscalActionBusinessArgs actions, out bool contemValorRestante)
        {
            return EfetuarPagamento(PagamentoNaoFiscalTipoEnum.Atendimento, cliente, capital, decimal.Zero, actions, out contemValorRestante);
        }

        private static bool EfetuarPagamento(PagamentoNaoFiscalTipoEnum tipo, ClienteVO cliente, decimal capital, decimal juros, EfetuaPagamentoNaoFiscalActionBusinessArgs actions, out bool contemValorRestante)
        {
            // Cleared first so it is false on every path that does not end in OK.
            contemValorRestante = false;

            using (var frmPagamento = new FrmPagamentoNaoFiscal(tipo, capital, juros))
            {
                // Cliente and all the callbacks are copied only when actions is given. With null
                // actions the form runs with no callbacks and no client.
                if (actions != null)
                {
                    frmPagamento.Cliente = cliente;
                    frmPagamento.OnSetTitle = actions.OnSetTitle;
                    frmPagamento.OnConcluiPagamento = actions.OnConcluiPagamento;
                    frmPagamento.OnEfetuaPagamento = actions.OnEfetuaPagamento;
                    frmPagamento.OnConcretizaPagamento = actions.OnConcretizaPagamento;
                    frmPagamento.OnImprimiComprovantesPagamento = actions.OnImprimiComprovantesPagamento;
                    frmPagamento.OnPagamentoConcluido = actions.OnPagamentoConcluido;
                    frmPagamento.OnEfetuaPagamentoSistemaGestor = actions.OnEfetuaPagamentoSistemaGestor;
                }

                // OK comes from FormClosing once the payment is concluded; any other way of
                // closing yields false. Example: total 100 with 60 paid and concluded gives true,
                // with contemValorRestante true because 40 is still open.
                if (frmPagamento.ShowDialog(Global.FrmMain) == DialogResult.OK)
                {
                    contemValorRestante = frmPagamento.valorRestante > 0;
                    return true;
                }
            }

            return false;
        }


        [Browsable(false)]
        private string NumeroSerie => AppConfig.Ambiente.NumeroSerie;
        [Browsable(false)]
        private OperadorVO Operador => AppConfig.Ambiente.Operador;
        [Browsable(false)]
        private FinanceiroRegistradoraVO Registradora => AppConfig.Ambiente.Registradora;
        [Browsable(false)]
        internal ClienteVO Cliente { get; set; }

        /// <summary>
        /// Supplies the title shown once the form appears, replacing the enum description set in
        /// the constructor.
        /// </summary>
        public Func<string> OnSetTitle { get; private set; }

        /// <summary>
        /// Called at the start of ConcluirPagamento, before any transaction opens, with the total,
        /// remaining and paid amounts.
        /// </summary>
        public Action<ConcluiPagamentoNaoFiscalBusinessArgs> OnConcluiPagamento { get; private set; }

        /// <summary>
        /// Called inside the saving transaction with the live payment queue, before the queue is
        /// snapshotted and drained.
        /// </summary>
        public Action<EfetuaPagamentoNaoFiscalBusinessArgs> OnEfetuaPagamento { get; private set; }

        /// <summary>
        /// Called last inside the transaction, so an exception here rolls back every saved payment.
        /// Its return value replaces lancamentoNaoFiscal.
        /// </summary>
        public Func<ConcretizaPagamentoNaoFiscalBusinessArgs, EcfLancamentoNaoFiscalVO> OnConcretizaPagamento { get; private set; }

        /// <summary>
        /// Called after the commit with the per-payment summaries; a failure only shows a warning
        /// asking for a reprint.
        /// </summary>
        public Action<ImprimiComprovantesPagamentoNaoFiscalBusinessArgs> OnImprimiComprovantesPagamento { get; private set; }

        /// <summary>
        /// Called after the commit; its return value is handed on to OnPagamentoConcluido.
        /// </summary>
        public Func<EfetuaPagamentoNaoFiscalSistemaGestorBusinessArgs, double?> OnEfetuaPagamentoSistemaGestor { get; private set; }

        /// <summary>
        /// Called after the commit with the concretized entry and the value from
        /// OnEfetuaPagamentoSistemaGestor. That value is null when the callback is unset or failed.
        /// </summary>
        public Action<EcfLancamentoNaoFiscalVO, double?> OnPagamentoConcluido { get; private set; }

        /// <summary>
        /// Builds the controls only; totals, button tags and visible buttons are set by the typed
        /// constructor.
        /// </summary>
        public FrmPagamentoNaoFiscal()
        {
            InitializeComponent();
            InitComponents();
        }

        public FrmPagamentoNaoFiscal(PagamentoNaoFiscalTipoEnum pagamentoNaoFiscalTipo, decimal capital, decimal juros) : this()
        {
            Title = EnumUtils.Description(pagamentoNaoFiscalTipo);
            this.pagamentoNaoFiscalTipo = pagamentoNaoFiscalTipo;
            ActiveControl = btnDinheiro;
            btnTef.Visible = AppConfig.Tef.Tipo != OpenAC.Net.TEF.TEFTipo.NenhumTEF;

            // The confirm button starts disabled. EfetuarPagamento enables it after the first
            // accepted payment, and until then the cancel button reads Voltar.
            BtnConfirmar.Text = "Concluir";
            BtnConfirmar.Enabled = false;
            BtnConfirmar.Click += BtnConfirmar_Click;         
            BtnCancelar.Text = "Voltar";
            BtnCancelar.Image = Veltatec.Win.UI.Properties.Resources.ImgBtnVoltar;

            // Both images are prepared once and swapped onto the cancel button later: imgCancelar
            // while payments are pending, imgVoltar after concluding.
            imgVoltar = ControlUtils.ApplyColorSubstitution(Veltatec.Win.UI.Properties.Resources.ImgBtnVoltar);
            imgCancelar = ControlUtils.ApplyColorSubstitution(Veltatec.Win.UI.Properties.Resources.ImgBtnCancelar);

            // Tags drive the switch in Button_Click. The keyboard handler reuses them by passing
            // the buttons themselves.
            btnDinheiro.Tag = MenuPagamentoItemEnum.Dinheiro;
            btnCartao.Tag = MenuPagamentoItemEnum.Cartao;
            btnTef.Tag = MenuPagamentoItemEnum.Tef;
            btnCheque.Tag = MenuPagamentoItemEnum.Cheque;
            btnPrazo.Tag = MenuPagamentoItemEnum.Prazo;
            btnVale.Tag = MenuPagamentoItemEnum.Vale;
            btnBoleto.Tag = MenuPagamentoItemEnum.Boleto;
            btnCredito.Tag = MenuPagamentoItemEnum.Credito;
            btnPix.Tag = MenuPagamentoItemEnum.Pix;

            // Example: capital 100.00 and juros 5.50 give a total and initial remaining value of
            // 105.50, while the paid amount shows 0.
            this.valorTotal = capital + juros;
            this.valorRestante = valorTotal;
            this.lblSubTotal.Text = valorTotal.FormatCurrency();
            this.lblSubTotal.ForeColor = Tema.FontFeaturedColor;
            this.lblValorPago.Text = 0.FormatCurrency();
            this.lblValorPago.ForeColor = Tema.FontFeaturedColor;
            this.lblValorRestante.Text = valorRestante.FormatCurrency();
            this.lblValorRestante.ForeColor = Tema.MainColor;
            this.lblValorRestante.Font = new Font(lblValorRestante.Font, FontStyle.Bold);

            // Runs last, so its visibility rules override the TEF visibility set above.
            HabilitarBotoes();
        }

        /// <summary>
        /// Called from the parameterless constructor, so the queue exists before the typed
        /// constructor runs.
        /// </summary>
        private void InitComponents()
        {
            pagamentoArgsQueue = new Queue<EfetuaPagamentoBusinessArgs>();
            pnlTopo.Font = new Font(Font.Name, FONT_SIZE_LARGE, FontStyle.Regular);
            pnlLayout.SetAutoSizeModelWhithAllParents();
            pnlBotoes.HeaderLabel.Font = new Font(pnlBotoes.HeaderLabel.Font, FontStyle.Bold);
            Veltatec.Win.UI.Theme.VeltatecColorThemeHelper.AplicarTemaMenuLateral(pnlBotoesContent);
            imgPagamento.Image = ControlUtils.ApplyColorSubstitution(PelnoDex.PDV.Properties.Resources.ImgPagNaoFiscal);
        }

        /// <summary>
        /// Hides every payment button, then shows only the means reported by
        /// ContemAlgumMeioPagamentoNaoFiscal. When none is reported, all stay hidden and the Shown
        /// handler closes the form.
        /// </summary>
        private void HabilitarBotoes()
        {
            btnDinheiro.Visible = false;
            btnCartao.Visible = false;
            btnCheque.Visible = false;
            btnTef.Visible = false;
            btnPrazo.Visible = false;
            btnPix.Visible = false;
            btnBoleto.Visible = false;
            btnVale.Visible = false;
            btnCredito.Visible = false;

            contemAlgumMeioPagamentoPadrao = FinanceiroFormaPagamentoBusiness.ContemAlgumMeioPagamentoNaoFiscal(out var dinheiro, out var cartao, out var prazo, out var cheque, out var credito, out var pix);

            if (contemAlgumMeioPagamentoPadrao)
            {
                btnDinheiro.Visible = dinheiro;
                btnCartao.Visible = cartao;
                btnCheque.Visible = cheque;
                // TEF needs card payments to be available and a configured TEF type other than
                // NenhumTEF.
                btnTef.Visible = cartao && (AppConfig.Tef.Tipo != OpenAC.Net.TEF.TEFTipo.NenhumTEF);
                // Prazo is offered only for the Atendimento type, never for ContasReceber.
                btnPrazo.Visible = prazo
                    && pagamentoNaoFiscalTipo == PagamentoNaoFiscalTipoEnum.Atendimento;
                btnCredito.Visible = credito;
                btnPix.Visible = pix;
            }
        }

        private void FrmPagamentoNaoFiscal_Shown(object sender, EventArgs e)
        {
            try
            {
                // Freezes the current size as the minimum, so the form cannot shrink below the
                // laid-out size.
                MinimumSize = Size;

                if (OnSetTitle != null)
                {
                    Title = OnSetTitle();
                }

                // Checked here rather than in the constructor, so the warning appears with the
                // form on screen and the static caller receives Cancel.
                if (!contemAlgumMeioPagamentoPadrao)
                {
                    ShowWarning(MethodBase.GetCurrentMethod(), "Não contém nenhum plano para " + EnumUtils.Description(pagamentoNaoFiscalTipo) + ".");
                    DialogResult = DialogResult.Cancel;
                    Close();
                    return;
                }

            }
            catch (Exception ex)
            {
                // Any error while showing closes the dialog. DialogResult is not OK, so the caller
                // gets false.
                ShowError(ex);
                Close();
            }
        }

        private void PnlTopo_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawBottonLine(e.Graphics);
        }

        private void Button_Click(object sender, EventArgs e)
        {
            try
            {
                var btn = (Button)sender;
                // Guards keyboard shortcuts aimed at hidden buttons, and at buttons disabled
                // through a parent. In WinForms, Enabled reads false when any parent is disabled.
                if (!btn.Visible || !btn.Enabled)
                {
                    return;
                }

                FrmPagamento frm;
                // Tags not listed, Dinheiro among them, open the cash sub-form. Pix receives the
                // dialog title and Credito the client set by the static entry point.
                switch ((MenuPagamentoItemEnum)btn.Tag)
                {
                    case MenuPagamentoItemEnum.Cartao:
                        frm = new FrmPagamentoCartao();
                        break;
                    case MenuPagamentoItemEnum.Tef:
                        frm = new FrmPagamentoTef();
                        break;
                    case MenuPagamentoItemEnum.Cheque:
                        frm = new FrmPagamentoCheque();
                        break;
                    case MenuPagamentoItemEnum.Prazo:
                        frm = new FrmPagamentoPrazo();
                        break;
                    case MenuPagamentoItemEnum.Credito:
                        frm = new FrmPagamentoCredito(Cliente);
                        break;
                    case MenuPagamentoItemEnum.Pix:
                        frm = new FrmPagamentoPix(Title);
                        break;
                    default: // Dinheiro
                        frm = new FrmPagamentoDinheiro();
                        break;
                }

                // Every sub-form is then handled through IFrmPagamento by the shared
                // EfetuarPagamento below.
                EfetuarPagamento(frm);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Saves a new operation labelled with the title and starts the non-fiscal entry on it in
        /// one transaction, so either both exist or neither does. On error it rolls back and
        /// rethrows to the caller's handler.
        /// </summary>
        private EcfLancamentoNaoFiscalVO IniciarLancamento()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    var operacao = OperacaoBusiness.GerarOperacao(Operador, "Pagamento - " + Title);
                    em.Save(operacao);

                    var lancamento = ComprovanteNaoFiscalBusiness.IniciarLancamento(em, Operador, Registradora, NumeroSerie, operacao);

                    em.CommitTransaction();

                    return lancamento;
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        private void EfetuarPagamento(IFrmPagamento frmPagamento)
        {
            try
            {
                // The entry is opened once, on the first payment attempt, and reused for later
                // payments and for concluding.
                if (lancamentoNaoFiscal == null)
                {
                    lancamentoNaoFiscal = IniciarLancamento();
                }
                // The dialog hides while the sub-form runs and reappears afterwards; the catch
                // block shows it again if the sub-form threw.
                Hide();
                var pagamento = frmPagamento.EfetuarPagamento(this, valorTotal, valorRestante, out var args);
                Show();

                // A cancelled sub-form, or a zero or negative amount, leaves the queue and the
                // totals untouched.
                if (!pagamento || args.ValorPagamento <= 0)
                {
                    pnlBotoes.Focus();
                    return;
                }

                pagamentoArgsQueue.Enqueue(args);

                // Example: total 100, then a 30 card payment and a 50 cash payment, give valorPago
                // 80 and valorRestante 20. Paying 120 instead leaves valorRestante 0.
                valorPago = pagamentoArgsQueue.Sum(x => x.ValorPagamento);
                valorRestante = valorTotal > valorPago ? valorTotal - valorPago : 0;

                lblValorPago.Text = valorPago.FormatCurrency();
                lblValorPago.Font = new Font(lblValorPago.Font, valorPago > 0 ? FontStyle.Bold : FontStyle.Regular);
                // After the first accepted payment, leaving requires confirmation in FormClosing,
                // so the button changes to Cancelar.
                BtnCancelar.Text = "Cancelar (Esc)";
                BtnCancelar.Image = imgCancelar;
                BtnCancelar.Enabled = true;
                BtnConfirmar.Enabled = true;

                // Once the total is covered, further payments are blocked, the change replaces the
                // open amount on screen and concluding starts by itself. Example: total 100 with
                // 30 by card and 80 in cash gives change 10, shown bold.
                if (valorPago >= valorTotal)
                {
                    pnlBotoesContent.Enabled = false;
                    valorTroco = valorPago - valorTotal;
                    lblValorRestanteInfo.Text = "Troco:";
                    lblValorRestante.Text = valorTroco.FormatCurrency();
                    lblValorRestante.ForeColor = valorTroco > 0 ? Tema.MainColor : SystemColors.ControlText;
                    lblValorRestante.Font = new Font(lblValorRestante.Font, valorTroco > 0 ? FontStyle.Bold : FontStyle.Regular);

                    BtnConfirmar.Focus();
                    BtnConfirmar.PerformClick();
                    return;
                }

                // On a partial payment only the open amount changes, and focus returns to the
                // active control for the next payment.
                lblValorRestante.Text = valorRestante.FormatCurrency();
                ActiveControl.Focus();
            }
            catch (Exception ex)
            {
                // Errors from IniciarLancamento or from the sub-form land here. The form is made
                // visible again before AnalisarExcecao handles them.
                if (!Visible)
                {
                    Show();
                }
                AnalisarExcecao(ex);
            }
        }

        private FinanceiroCentroCustoVO GetCentroCustoDinheiro()
        {
            // Cash uses the receiving cost center for ContasReceber and the sale cost center
            // otherwise.
            return pagamentoNaoFiscalTipo == PagamentoNaoFiscalTipoEnum.ContasReceber ?
                FinanceiroCentroCustoBusiness.GetCentroCustoRecebimentoDinheiro() : FinanceiroCentroCustoBusiness.GetCentroCustoVendaPagamentoDinheiro();
        }

        private FinanceiroCentroCustoVO GetCentroCustoCheque(int parcelas, DateTime? emissao = null, DateTime? vencimento = null)
        {
            // Cheques in several installments count as Prazo, and so does a single cheque due
            // after its issue date; everything else counts as Vista. Example: one cheque issued on
            // the 10th and due on the 20th is Prazo, while one due the same day is Vista. With no
            // installment both dates stay null, so it is Vista.
            if (parcelas > 1)
            {
                return pagamentoNaoFiscalTipo == PagamentoNaoFiscalTipoEnum.ContasReceber ?
                    FinanceiroCentroCustoBusiness.GetCentroCustoRecebimentoChequePrazo() : FinanceiroCentroCustoBusiness.GetCentroCustoVendaPagamentoChequePrazo();
            }
            else if (emissao.HasValue && vencimento.HasValue && vencimento.Value.Date > emissao.Value.Date)
            {
                return pagamentoNaoFiscalTipo == PagamentoNaoFiscalTipoEnum.ContasReceber ?
                    FinanceiroCentroCustoBusiness.GetCentroCustoRecebimentoChequePrazo() : FinanceiroCentroCustoBusiness.GetCentroCustoVendaPagamentoChequePrazo();
            }

            return pagamentoNaoFiscalTipo == PagamentoNaoFiscalTipoEnum.ContasReceber ?
                FinanceiroCentroCustoBusiness.GetCentroCustoRecebimentoChequeVista() : FinanceiroCentroCustoBusiness.GetCentroCustoVendaPagamentoChequeVista();
        }

        private FinanceiroCentroCustoVO GetCentroCustoCartao(bool isCredito)
        {
            // The credit and debit card cost centers are each split again by payment type.
            if (isCredito)
            {
                return pagamentoNaoFiscalTipo == PagamentoNaoFiscalTipoEnum.ContasReceber ?
                    FinanceiroCentroCustoBusiness.GetCentroCustoRecebimentoCartaoCredito() : FinanceiroCentroCustoBusiness.GetCentroCustoVendaPagamentoCartaoCredito();
            }

            return pagamentoNaoFiscalTipo == PagamentoNaoFiscalTipoEnum.ContasReceber ?
                FinanceiroCentroCustoBusiness.GetCentroCustoRecebimentoCartaoDebito() : FinanceiroCentroCustoBusiness.GetCentroCustoVendaPagamentoCartaoDebito();
        }

        public FinanceiroCentroCustoVO GetCentroCustoPrazo()
        {
            // Unlike the other cost-center helpers, this one is public. ContasReceber maps to the
            // Refatura center and every other type to the Crediario one.
            return pagamentoNaoFiscalTipo == PagamentoNaoFiscalTipoEnum.ContasReceber ?
                FinanceiroCentroCustoBusiness.GetCentroCustoRecebimentoRefatura() : FinanceiroCentroCustoBusiness.GetCentroCustoVendaPagamentoCrediario();
        }

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                // The Atendimento type can only be concluded while online, and the form stays open
                // so the user can retry.
                if (pagamentoNaoFiscalTipo == PagamentoNaoFiscalTipoEnum.Atendimento && !AppConfig.Ambiente.IsOnline)
                {
                    ShowWarning(MethodBase.GetCurrentMethod(), "Para executar esta ação é necessário estar on-line.");
                    return;
                }

                // Both buttons are locked while saving. Cancelar is always unlocked again in
                // finally, but Confirmar only on failure.
                BtnConfirmar.Enabled = false;
                BtnCancelar.Enabled = false;
                isPagamentoConcluido = false;
                try
                {
                    // ConcluirPagamento runs through RunTask; its exceptions are rethrown here and
                    // reach the catch blocks below.
                    RunTask(ConcluirPagamento, 0.5);
                }
                catch (Exception)
                {
                    BtnConfirmar.Enabled = true;
                    BtnConfirmar.Focus();
                    throw;
                }
                finally
                {
                    BtnCancelar.Enabled = true;
                }

                // Reached only when saving succeeded; this flag is what makes FormClosing answer
                // OK.
                isPagamentoConcluido = true;

                pnlBotoes.Enabled = false;
                BtnCancelar.Text = "Fechar (Esc)";
                BtnCancelar.Image = imgVoltar;
                BtnCancelar.Focus();
                // An Atendimento payment with nothing left open closes at once; otherwise the user
                // closes with Fechar.
                if (pagamentoNaoFiscalTipo == PagamentoNaoFiscalTipoEnum.Atendimento && valorRestante <= 0)
                {
                    BtnCancelar.PerformClick();
                }
            }
            catch (OperationCanceledException)
            {
                // A cancelled conclusion drops every pending payment before triggering Cancelar,
                // so FormClosing no longer asks whether to abandon them.
                pagamentoArgsQueue.Clear();
                BtnCancelar.PerformClick();
            }
            catch (InvalidOperationException ex)
            {
                // Validation failures from ConcluirPagamento, such as a missing entry or
                // operation, arrive here and are shown as warnings.
                ShowWarning(ex);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private FinanceiroRegistradoraAberturaVO GetAbertura(Veltatec.Data.Framework.Manager.IEntityManager em)
        {
            // Only ContasReceber passes the operator's open register session to
            // OnConcretizaPagamento; every other type passes null.
            if (pagamentoNaoFiscalTipo == PagamentoNaoFiscalTipoEnum.ContasReceber)
            {
                return FinanceiroRegistradoraMovimentoBusiness.GetAberturaNaoEncerrada(em, Operador, null);
            }
            return null;
        }

        private void ConcluirPagamento()
        {
            // Both checks fail when no payment was ever accepted, because the entry is created
            // with the first payment.
            if (lancamentoNaoFiscal == null)
            {
                throw new InvalidOperationException("Pagamento (" + Title + ") inválido ou não iniciado.");
            }

            if (lancamentoNaoFiscal.Operacao == null)
            {
                throw new InvalidOperationException("Operação de Pagamento (" + Title + ") inválido ou não iniciado.");
            }

            // Runs before any transaction opens, so an exception here saves nothing and leaves the
            // queue intact.
            OnConcluiPagamento?.Invoke(new ConcluiPagamentoNaoFiscalBusinessArgs(valorTotal, valorRestante, valorPago));

            ShowMessage?.Invoke("Concluindo pagamento");

            // pagamentoArgs gets one summary per queued payment, with the change already taken
            // out. pagamentos gets one saved record per installment and is passed to the
            // management-system callback.
            var pagamentoArgs = new List<PagamentoNaoFiscalBusinessArgs>();
            var pagamentos = new List<OperacaoPagamentoGenericVO>();

            var operacao = lancamentoNaoFiscal.Operacao;
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                // Null until the snapshot is taken. If OnEfetuaPagamento throws first, the queue
                // is not restored from it.
                EfetuaPagamentoBusinessArgs[] pagamentosPendentes = null;
                try
                {
                    em.BeginTransaction();

                    OnEfetuaPagamento?.Invoke(new EfetuaPagamentoNaoFiscalBusinessArgs(em, operacao, pagamentoArgsQueue, valorRestante));
                    // The snapshot is taken after OnEfetuaPagamento, which receives the live
                    // queue, so a restore on failure matches what was about to be saved.
                    pagamentosPendentes = pagamentoArgsQueue.ToArray();

                    while (pagamentoArgsQueue.Count > 0)
                    {
                        var efetuaPagamento = pagamentoArgsQueue.Dequeue();
                        FinanceiroFormaPagamentoVO formaPagamento;
                        FinanceiroMeioPagamentoVO meioPagamento;
                        FinanceiroCentroCustoVO centroCusto;
                        decimal valorPagamento = efetuaPagamento.ValorPagamento;
                        var incluirEmRegistradora = true;

                        // Only the last payment absorbs the change. Example: total 100 paid with
                        // 30 by card and then 80 in cash gives valorPago 110 and change 10, so the
                        // cash payment is saved as 70.
                        if (pagamentoArgsQueue.Count == 0)
                        {
                            decimal troco = valorPago > valorTotal ? valorPago - valorTotal : 0;
                            valorPagamento = efetuaPagamento.ValorPagamento - troco;
                        }

                        switch (efetuaPagamento.MeioPagamentoEnum)
                        {
                            case MenuPagamentoItemEnum.Dinheiro:
                                // Cash uses the default cash payment form and is saved as one
                                // installment linked to its payment operation.
                                formaPagamento = FinanceiroFormaPagamentoBusiness.GetFormaPagamentoDinheiroPadrao(em);
                                meioPagamento = formaPagamento.MeioPagamento;
                                centroCusto = GetCentroCustoDinheiro();

                                var pagamentoOperacaoDinheiro = OperacaoBusiness.GerarOperacaoPagamento(operacao, formaPagamento, valorPagamento, 1);
                                em.Save(pagamentoOperacaoDinheiro);

                                var operacaoPagamentoDinheiro = new OperacaoPagamentoDinheiroVO
                                {
                                    Operacao = operacao,
                                    FormaPagamento = formaPagamento,
                                    CentroCusto = centroCusto,
                                    Valor = valorPagamento,
                                    ValorPagamento = valorPagamento,
                                    IsPagamentoConcretizado = true,
                                    Emissao = DateTime.Now,
                                    OperacaoPagamento = pagamentoOperacaoDinheiro,
                                };
                                em.Save(operacaoPagamentoDinheiro);

                                pagamentos.Add(operacaoPagamentoDinheiro);
                                break;
                            case MenuPagamentoItemEnum.Cheque:
                                var chequeArgs = efetuaPagamento.PagamentoChequeArgs;
                                formaPagamento = efetuaPagamento.FormaPagamento;
                                meioPagamento = formaPagamento.MeioPagamento.FillEntity(em);

                                // The cost center is chosen from the installment count and the
                                // first installment's dates.
                                var parcelas = chequeArgs.PagamentoParcelas;
                                DateTime? emissao = null, vencimento = null;

                                var pagamentoCheque = parcelas.FirstOrDefault();
                                if (pagamentoCheque != null)
                                {
                                    vencimento = pagamentoCheque.Vencimento;
                                    emissao = pagamentoCheque.Emissao;
                                }

                                centroCusto = GetCentroCustoCheque(parcelas.Count, emissao, vencimento);

                                var pagamentoOperacaoCheque = OperacaoBusiness.GerarOperacaoPagamento(operacao, formaPagamento, valorPagamento, parcelas.Count);
                                em.Save(pagamentoOperacaoCheque);

                                // One cheque record is saved per installment, each with its own
                                // value and dates; the payment operation above carries the whole
                                // amount.
                                foreach (var parcela in parcelas)
                                {
                                    // The document number and phone are reduced to digits and
                                    // stored as null when nothing remains; the holder name is
                                    // uppercased.
                                    string cpfCnpj = StringUtils.OnlyNumericChars(chequeArgs.TitularCpfCnpj);
                                    string fone = StringUtils.OnlyNumericChars(chequeArgs.TitularFone);

                                    var operacaoPagamentoCheque = new OperacaoPagamentoChequeVO
                                    {
                                        Operacao = operacao,
                                        FormaPagamento = formaPagamento,
                                        CentroCusto = centroCusto,
                                        Valor = parcela.Valor,
                                        ValorPagamento = parcela.Valor,
                                        IsPagamentoConcretizado = true,
                                        QuantidadeParcelas = parcelas.Count,
                                        Parcela = parcela.Parcela,
                                        Emissao = parcela.Emissao,
                                        Vencimento = parcela.Vencimento,
                                        Cliente = EntityUtils.NewLoaded<ClienteVO>(chequeArgs.ClienteId),
                                        Banco = EntityUtils.NewLoaded<FinanceiroBancoVO>(chequeArgs.BancoId),
                                        Agencia = chequeArgs.Agencia,
                                        NumeroConta = chequeArgs.NumeroConta,
                                        NumeroCheque = parcela.Id,
                                        TitularCpfCnpj = cpfCnpj.IsEmpty() ? null : cpfCnpj,
                                        TitularNome = chequeArgs.TitularNome.FormatString().ToUpper(),
                                        TitularFone = string.IsNullOrEmpty(fone) ? null : fone,
                                        OperacaoPagamento = pagamentoOperacaoCheque,
                                    };
                                    em.Save(operacaoPagamentoCheque);

                                    pagamentos.Add(operacaoPagamentoCheque);
                                }
                                break;
                            case MenuPagamentoItemEnum.Cartao:
                            case MenuPagamentoItemEnum.Tef:
                                var cartaoArgs = efetuaPagamento.PagamentoCartaoArgs;
                                formaPagamento = cartaoArgs.FormaPagamento;
                                meioPagamento = formaPagamento.MeioPagamento.FillEntity(em);

                                // Card and TEF share this branch. A card result flagged IsPix uses
                                // the Pix cost center instead of the credit or debit one.
                                if (cartaoArgs.IsPix)
                                {
                                    centroCusto = FinanceiroCentroCustoBusiness.GetCentroCustoRecebimentoPix();
                                }
                                else
                                {
                                    centroCusto = GetCentroCustoCartao(formaPagamento.IsCartaoCredito);
                                }
                                // Installments are generated from the forma de pagamento, the
                                // payment's ValorPagamento and the installment count chosen in the
                                // sub-form.
                                var parcelasCartao = FinanceiroContasReceberBusiness.GerarParcelas(formaPagamento, efetuaPagamento.ValorPagamento, cartaoArgs.QuantidadeParcelas);

                                var pagamentoOperacaoCartao = OperacaoBusiness.GerarOperacaoPagamento(operacao, formaPagamento, valorPagamento, parcelasCartao.Count);
                                em.Save(pagamentoOperacaoCartao);

                                foreach (var parcela in parcelasCartao)
                                {
                                    string fone = StringUtils.OnlyNumericChars(cartaoArgs.Fone);

                                    var operacaoPagamentoCartao = new OperacaoPagamentoCartaoVO
                                    {
                                        Operacao = operacao,
                                        FormaPagamento = formaPagamento,
                                        CentroCusto = centroCusto,
                                        Valor = parcela.Valor,
                                        ValorPagamento = parcela.Valor,
                                        IsPagamentoConcretizado = true,
                                        QuantidadeParcelas = parcelasCartao.Count,
                                        Parcela = parcela.Parcela,
                                        Emissao = parcela.Emissao,
                                        Vencimento = parcela.Vencimento,
                                        RedeCartao = cartaoArgs.RedeCartao,
                                        BandeiraCartao = cartaoArgs.BandeiraCartao,
                                        NrAutorizacao = cartaoArgs.NrAutorizacao,
                                        NrDoc = cartaoArgs.NrNsu,
                                        NrCartao = cartaoArgs.NrCartao,
                                        Rede = cartaoArgs.Rede,
                                        Administradora = cartaoArgs.Administradora,
                                        Fone = string.IsNullOrEmpty(fone) ? null : fone,
                                        ImagemComprovante1aVia = cartaoArgs.ImagemComprovante1aVia,
                                        ImagemComprovante2aVia = cartaoArgs.ImagemComprovante2aVia,
                                        IsCredito = formaPagamento.IsCartaoCredito,
                                        IsTef = cartaoArgs.IsTef,
                                        IsPix = cartaoArgs.IsPix,
                                        OperacaoPagamento = pagamentoOperacaoCartao,
                                    };
                                    em.Save(operacaoPagamentoCartao);

                                    pagamentos.Add(operacaoPagamentoCartao);
                                }
                                break;
                            case MenuPagamentoItemEnum.Prazo:
                                formaPagamento = efetuaPagamento.FormaPagamento;
                                meioPagamento = formaPagamento.MeioPagamento.FillEntity(em);
                                centroCusto = GetCentroCustoPrazo();
                                // Only for the cost center whose Id is 24 does this configuration
                                // flag decide whether the installments enter the register
                                // movement; every other case keeps true.
                                if (centroCusto.Id == 24)
                                {
                                    incluirEmRegistradora = AppConfig.Recebimento.IsIncluirDplRefaturaMovimentacaoRegistradora;
                                }


                                IList<PagamentoParcelaBusinessArgs> parcelasPrazo;
                                // Installments supplied by the sub-form are used as given, unless
                                // regeneration is requested or none were supplied.
                                if (efetuaPagamento.IsGerarParcela || efetuaPagamento.Parcelas == null || efetuaPagamento.Parcelas.Count == 0)
                                {
                                    parcelasPrazo = FinanceiroContasReceberBusiness.GerarParcelas(formaPagamento, efetuaPagamento.ValorPagamento, efetuaPagamento.QuantidadeParcelas);
                                }
                                else
                                {
                                    parcelasPrazo = efetuaPagamento.Parcelas;
                                }

                                var pagamentoOperacaoPrazo = OperacaoBusiness.GerarOperacaoPagamento(operacao, formaPagamento, valorPagamento, parcelasPrazo.Count);
                                em.Save(pagamentoOperacaoPrazo);

                                foreach (var parcela in parcelasPrazo)
                                {
                                    // Each installment record takes its client from the payment
                                    // arguments and its document number from the installment Id.
                                    var operacaoPagamentoPrazo = new OperacaoPagamentoPrazoVO
                                    {
                                        Operacao = operacao,
                                        FormaPagamento = formaPagamento,
                                        CentroCusto = centroCusto,
                                        Valor = parcela.Valor,
                                        ValorPagamento = parcela.Valor,
                                        IsPagamentoConcretizado = true,
                                        QuantidadeParcelas = parcelasPrazo.Count,
                                        Parcela = parcela.Parcela,
                                        Emissao = parcela.Emissao,
                                        Vencimento = parcela.Vencimento,
                                        Cliente = efetuaPagamento.Cliente,
                                        OperacaoPagamento = pagamentoOperacaoPrazo,
                                        IsInlcuirMovimentacaoRegistradora = incluirEmRegistradora,
                                        NumeroDocumento = parcela.Id,
                                    };
                                    em.Save(operacaoPagamentoPrazo);

                                    pagamentos.Add(operacaoPagamentoPrazo);
                                }
                                break;
                            case MenuPagamentoItemEnum.Credito:
                                // Credit is saved as a single installment under the fixed
                                // receiving-credit cost center, whatever the payment type.
                                formaPagamento = efetuaPagamento.FormaPagamento;
                                meioPagamento = formaPagamento.MeioPagamento.FillEntity(em);
                                centroCusto = FinanceiroCentroCustoBusiness.GetCentroCustoRecebimentoCredito();

                                var pagamentoOperacaoCredito = OperacaoBusiness.GerarOperacaoPagamento(operacao, formaPagamento, valorPagamento, 1);
                                em.Save(pagamentoOperacaoCredito);

                                var operacaoPagamentoCredito = new OperacaoPagamentoCreditoVO
                                {
                                    Operacao = operacao,
                                    FormaPagamento = formaPagamento,
                                    CentroCusto = centroCusto,
                                    Valor = valorPagamento,
                                    ValorPagamento = valorPagamento,
                                    IsPagamentoConcretizado = true,
                                    Emissao = DateTime.Now,
                                    OperacaoPagamento = pagamentoOperacaoCredito,
                                };
                                em.Save(operacaoPagamentoCredito);

                                pagamentos.Add(operacaoPagamentoCredito);
                                break;
                            case MenuPagamentoItemEnum.Pix:
                                // Pix is saved as a single installment carrying the account, the
                                // payer description and the Pix identifier from the sub-form,
                                // marked as not reversed.
                                formaPagamento = efetuaPagamento.FormaPagamento;
                                meioPagamento = formaPagamento.MeioPagamento.FillEntity(em);
                                centroCusto = FinanceiroCentroCustoBusiness.GetCentroCustoRecebimentoPix();

                                var pagamentoOperacaoPix = OperacaoBusiness.GerarOperacaoPagamento(operacao, formaPagamento, valorPagamento, 1);
                                em.Save(pagamentoOperacaoPix);

                                var operacaoPagamentoPix = new OperacaoPagamentoPixVO
                                {
                                    Operacao = operacao,
                                    FormaPagamento = formaPagamento,
                                    CentroCusto = centroCusto,
                                    Valor = valorPagamento,
                                    ValorPagamento = valorPagamento,
                                    IsPagamentoConcretizado = true,
                                    Emissao = DateTime.Now,
                                    OperacaoPagamento = pagamentoOperacaoPix,
                                    ContaBancaria = efetuaPagamento.ContaBancaria,
                                    DescricaoPagador = efetuaPagamento.DescricaoPagador,
                                    IdePix = efetuaPagamento.IdePix,
                                    IsPixEstornado = false
                                };
                                em.Save(operacaoPagamentoPix);

                                pagamentos.Add(operacaoPagamentoPix);
                                break;
                            default:
                                // Any other means aborts the whole transaction through the catch
                                // block below.
                                throw new InvalidOperationException("Meio de pagamento '" + EnumUtils.Description(efetuaPagamento.MeioPagamentoEnum) + "' inválido.");
                        }

                        // The summary uses the adjusted value, so the callbacks never see the
                        // change as income.
                        pagamentoArgs.Add(new PagamentoNaoFiscalBusinessArgs(meioPagamento, centroCusto, valorPagamento, incluirEmRegistradora));
                    }

                    // The TEF sale state is reset before the entry is concretized.
                    Global.EstadoTef = EstadoVenda.Nenhum;
                    // Runs inside the same transaction. With no callback set, the result is null.
                    lancamentoNaoFiscal = OnConcretizaPagamento?.Invoke(new ConcretizaPagamentoNaoFiscalBusinessArgs(em, Operador, GetAbertura(em), operacao, lancamentoNaoFiscal, pagamentoArgs));

                    em.CommitTransaction();
                }
                catch (Exception)
                {
                    // On any failure every saved row is rolled back and the queue is refilled from
                    // the snapshot, so the user can confirm again. Pending TEF transactions are
                    // then cancelled and the error is rethrown.
                    em.RollbackTransaction();
                    if (pagamentosPendentes != null)
                    {
                        pagamentoArgsQueue.Clear();
                        foreach (var pendente in pagamentosPendentes)
                        {
                            pagamentoArgsQueue.Enqueue(pendente);
                        }
                    }
                    EnviarComandoCancelarTransacoesPendentes();
                    throw;
                }
            }

            // From here on the data is committed, so each step catches its own failure and reports
            // it as a warning instead of undoing the payment.
            try
            {
                // Evita que se iniciem envio de dados para o Gestor enquanto é efetuado o pagamento
                SendData.PordeEnviar = false;

                // Stays null when the callback is unset or throws, and is passed to
                // OnPagamentoConcluido either way.
                double? ideWelmevia = null;

                try
                {
                    ShowMessage?.Invoke("Efetuando pagamento no Sistema Gestor");
                    ideWelmevia = OnEfetuaPagamentoSistemaGestor?.Invoke(new EfetuaPagamentoNaoFiscalSistemaGestorBusinessArgs(operacao, lancamentoNaoFiscal, pagamentos));
                }
                catch (Exception ex)
                {
                    ShowWarning(MethodBase.GetCurrentMethod(), $"Operação ({Title}) concluída, porém houve falha ao efetuar operação no o Sistema Gestor:{NewLine(1)}{ex.Message}");
                }

                try
                {
                    // Prints the pending TEF transactions; the lambda only updates the progress
                    // message.
                    AcbrTefHelper.EnviarComandoImprimirTransacoesPendentes(() => ShowMessage?.Invoke($"Concluindo TEF ({EnumUtils.Description(AppConfig.Tef.Tipo)})"));
                }
                catch (Exception ex)
                {
                    ShowWarning(MethodBase.GetCurrentMethod(), $"Operação ({Title}) concluída, porém houve falha ao imprimir comprovante TEF:{NewLine(1)}{ex.Message}{NewLine(2)}Favor reimprimir último comprovante através do Menu ADM.");
                }

                // This callback has its own try, so an exception from it only raises a warning,
                // since the data is already committed.
                try
                {
                    OnPagamentoConcluido?.Invoke(lancamentoNaoFiscal, ideWelmevia);
                }
                catch (Exception ex)
                {
                    ShowWarning(MethodBase.GetCurrentMethod(), $"Operação ({Title}) concluída, porém houve falha ao finalizar o pagamento:{NewLine(1)}{ex.Message}");
                }

                try
                {
                    ShowMessage?.Invoke($"Imprimindo comprovantes");
                    // Receipts get the per-payment summaries and the remaining value, so a partial
                    // payment prints what is still open.
                    OnImprimiComprovantesPagamento?.Invoke(new ImprimiComprovantesPagamentoNaoFiscalBusinessArgs(Operador, operacao, pagamentoArgs, valorRestante));
                }
                catch (Exception ex)
                {
                    ShowWarning(MethodBase.GetCurrentMethod(), $"Operação ({Title}) concluída, porém houve falha imprimir recibo:{NewLine(1)}{ex.Message}{NewLine(2)}Favor reimprimir o recibo no Sistema Gestor.");
                }
            }
            finally
            {
                // Sending is turned back on even when a step above throws past its own catch.
                SendData.PordeEnviar = true;
            }
        }

        private void FrmPagamentoNaoFiscal_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // A concluded payment closes as OK without asking anything.
                if (isPagamentoConcluido)
                {
                    DialogResult = DialogResult.OK;
                    return;
                }

                // Only pending, unsaved payments trigger the confirmation; with an empty queue the
                // form closes freely.
                if (pagamentoArgsQueue?.Count > 0)
                {
                    var resp = Veltatec.Win.UI.Gui.CustomMessageBox.PMessageBox.Show(this, $"Deseja abandonar a operação ({Title})?", "Atenção", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (resp != DialogResult.Yes)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // When the user confirms abandoning the operation, pending TEF transactions
                    // are cancelled, passing this form.
                    AcbrTefHelper.EnviarComandoCancelarTransacoesPendentes(this);
                }
            }
            catch (OperationCanceledException)
            {
                // A cancellation raised by the TEF command keeps the form open.
                e.Cancel = true;
                return;
            }
            catch (Exception ex)
            {
                // Any other error is logged, and the form still closes.
                GravarLogTask(ex);
            }
        }

        private void FrmContasReceberBaixa_KeyDown(object sender, KeyEventArgs e)
        {
            // Shortcuts stop once the total is covered, because EfetuarPagamento disables
            // pnlBotoesContent at that point.
            if (!pnlBotoesContent.Enabled)
            {
                return;
            }

            // Digits 1 to 9, on the top row or the keypad, match the numbers in the button
            // captions. Button_Click ignores hidden or disabled buttons, so the key for a hidden
            // means does nothing.
            switch (e.KeyCode)
            {
                case Keys.D1:
                case Keys.NumPad1:
                    Button_Click(btnDinheiro, e);
                    break;
                case Keys.D2:
                case Keys.NumPad2:
                    Button_Click(btnCartao, e);
                    break;
                case Keys.D3:
                case Keys.NumPad3:
                    Button_Click(btnTef, e);
                    break;
                case Keys.D4:
                case Keys.NumPad4:
                    Button_Click(btnPrazo, e);
                    break;
                case Keys.D5:
                case Keys.NumPad5:
                    Button_Click(btnCheque, e);
                    break;
                case Keys.D6:
                case Keys.NumPad6:
                    Button_Click(btnVale, e);
                    break;
                case Keys.D7:
                case Keys.NumPad7:
                    Button_Click(btnBoleto, e);
                    break;
                case Keys.D8:
                case Keys.NumPad8:
                    Button_Click(btnCredito, e);
                    break;
                case Keys.D9:
                case Keys.NumPad9:
                    Button_Click(btnPix, e);
                    break;

                default:
                    break;
            }
        }

        private void EnviarComandoCancelarTransacoesPendentes()
        {
            // Used by the rollback in ConcluirPagamento. FormClosing calls the same helper with
            // the form instead of Global.OpenTef.
            AcbrTefHelper.EnviarComandoCancelarTransacoesPendentes(Global.OpenTef);
        }
    }
}
