/*
 * Collects a cash payment and can split the change between cash and a voucher ("vale"). The base
 * form calls HabilitarMultiplosTrocos with the computed change and BtnConfirmar_Click on confirm,
 * through the delegates set in InitComponent. The split is only offered after the Shown handler
 * has read the configuration and set isLoaded. The two change boxes update each other so that
 * together they add up to the stored trocoValor. The info label or F11 shows or hides them.
 */
using System;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Utils;

namespace PelnoDex.PDV.Forms.Pagamento
{
    public partial class FrmPagamentoDinheiro : FrmPagamento
    {
        /// <summary>
        /// Set once in the Shown handler: true only if the configuration allows change as a voucher
        /// and a voucher payment method exists.
        /// </summary>
        private bool isPermiteTrocoValeNoPagamentoDinheiro;
        /// <summary>
        /// Recomputed on every change update; decides whether clicking the label or pressing F11
        /// may reveal the split fields.
        /// </summary>
        private bool isPodeMostrarTrocoEmVale;
        /// <summary>
        /// Last change amount received from the base form, which the two TextChanged handlers split
        /// against.
        /// </summary>
        private decimal trocoValor;
        /// <summary>
        /// Stays false until the Shown handler finishes, so change updates that arrive during
        /// construction are ignored.
        /// </summary>
        private bool isLoaded;

        public FrmPagamentoDinheiro()
        {
            InitializeComponent();
            InitComponent();
        }

        public FrmPagamentoDinheiro(FinanceiroFormaPagamentoVO formaPagamento)
            : this()
        {
            FormaPagamento = formaPagamento;
        }

        public FrmPagamentoDinheiro(bool isPermitePagamentoMenorQueValorRestante)
            : this()
        {
            IsPermitePagamentoMenorQueValoreRestante = isPermitePagamentoMenorQueValorRestante;
        }

        /// <summary>
        /// Wires this form into the base payment form. Change updates go to
        /// HabilitarMultiplosTrocos and confirmation goes to BtnConfirmar_Click. The split fields
        /// start hidden.
        /// </summary>
        private void InitComponent()
        {
            Title = "Pagamento em Dinheiro";

            IsPermitePagamentoMaiorQueValoreRestante = true;

            SetImgPagamento(Properties.Resources.ImgPagDinheiro);

            // Width is the minimum and the panel grows or shrinks with its parents, so showing or
            // hiding rows resizes the form.
            pnlLayout.MinimumSize = new System.Drawing.Size(Width, 0);
            ControlUtils.SetAutoSizeModelWhithAllParents(pnlLayout, AutoSizeMode.GrowAndShrink);

            lblTrocoVale.Visible = false;
            txtTrocoVale.Visible = false;
            lblTrocoDinheiro.Visible = false;
            txtTrocoDinheiro.Visible = false;

            LblInfoTroco.Click += LblInfoTroco_Click;

            ConfigureTxtPagamento(txtValor, lblValorPagamento, false);

            OnMostraValorDoTroco = HabilitarMultiplosTrocos;
            OnConfirmaClick = BtnConfirmar_Click;

            ActiveControl = txtValor;
        }

        /// <summary>
        /// When the payment exceeds what is owed and a positive voucher amount is visible, the
        /// voucher method is recorded and the cash change is subtracted from the payment. Example:
        /// owed 50, paid 100, cash change 20 gives ValorPagamento 80.
        /// </summary>
        private void BtnConfirmar_Click(ConfirmaEventArgs e)
        {
            try
            {
                decimal valorPagamento = txtValor.DecimalValue;
                FinanceiroMeioPagamentoVO meioPagamentoTroco = null;

                if (valorPagamento > ValorRestante)
                {
                    if (txtTrocoVale.Visible && txtTrocoVale.DecimalValue > decimal.Zero)
                    {
                        meioPagamentoTroco = FinanceiroFormaPagamentoBusiness.GetMeioPagamentoVale();
                        valorPagamento -= txtTrocoDinheiro.DecimalValue;
                    }
                }

                // Falls back to the default cash method when no payment method was passed to the
                // constructor.
                FinanceiroFormaPagamentoVO formaPagamentoDinheiro = (FormaPagamento ?? FinanceiroFormaPagamentoBusiness.GetFormaPagamentoDinheiroPadrao());

                EfetuaPagamentoArgs.ValorPagamento = valorPagamento;
                EfetuaPagamentoArgs.MeioPagamentoEnum = MenuPagamentoItemEnum.Dinheiro;
                EfetuaPagamentoArgs.FormaPagamento = formaPagamentoDinheiro;
                EfetuaPagamentoArgs.QuantidadeParcelas = 1;
                EfetuaPagamentoArgs.MeioPagamentoTroco = meioPagamentoTroco;
                EfetuaPagamentoArgs.IdOrigemControle = FormatVendaValeIdOrigem(meioPagamentoTroco);

                e.IsConfirmado = true;
            }
            catch (OperationCanceledException)
            {
                // A cancellation from any call above returns focus to the amount box before the
                // exception propagates.
                txtValor.Focus();
                throw;
            }
        }

        private void LblInfoTroco_Click(object sender, EventArgs e)
        {
            try
            {
                LblInfoTrocoClick();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Reveals the split only when isPodeMostrarTrocoEmVale allows it. Otherwise it hides the
        /// fields and resets them, then reselects the amount.
        /// </summary>
        private void LblInfoTrocoClick()
        {
            if (!txtTrocoVale.Visible) { MostrarEsconderTrocoEmVale(isPodeMostrarTrocoEmVale); }
            else { EsconderTrocoEmVale(); }

            txtValor.SelectAll();
        }

        private void EsconderTrocoEmVale() => MostrarEsconderTrocoEmVale(false);
        private void MostrarEsconderTrocoEmVale(bool b)
        {
            lblTrocoVale.Visible = b;
            txtTrocoVale.Visible = b;
            lblTrocoDinheiro.Visible = b;
            txtTrocoDinheiro.Visible = b;

            // Hiding resets both change boxes so the next reveal starts empty.
            if (!b)
            {
                txtTrocoVale.Text = "0";
                txtTrocoDinheiro.Text = "0";
            }

            // Recentred because the auto-sized layout changes the form's size.
            PdvControlUtils.CenterForm(this);
        }

        /// <summary>
        /// Prefills the voucher box with the whole change and cash with zero, then opens the
        /// drawer. It does not make the fields visible. Zero change hides them; negative change
        /// leaves everything as it was.
        /// </summary>
        private void HabilitarMultiplosTrocos(decimal trocoValor)
        {
            if (!isLoaded) { return; }
            if (Venda == null) { return; }

            this.trocoValor = trocoValor;

            isPodeMostrarTrocoEmVale = trocoValor > decimal.Zero && isPermiteTrocoValeNoPagamentoDinheiro;

            if (isPodeMostrarTrocoEmVale)
            {
                LblInfoTroco.Text = "Troco [Falta Moéda (F11)]:";
                LblInfoTroco.Cursor = Cursors.Hand;
                txtTrocoVale.Text = trocoValor.ToString(txtTrocoVale.Culture);
                txtTrocoDinheiro.Text = "0";

                AcbrEcfHelper.EnviarComandoAbrirGaveta(this);
            }
            else if (trocoValor == decimal.Zero) { EsconderTrocoEmVale(); }
        }

        private void FrmPagamentoDinheiro_Shown(object sender, EventArgs e)
        {
            try
            {
                // Any failure while checking disables the voucher option, and finally marks the
                // form as loaded either way.
                isPermiteTrocoValeNoPagamentoDinheiro = (AppConfig.Venda.IsPermiteTrocoValePagamentoDinheiro && FinanceiroFormaPagamentoBusiness.ContemMeioPagamentoVale());
            }
            catch { isPermiteTrocoValeNoPagamentoDinheiro = false; }
            finally { isLoaded = true; }
        }

        /// <summary>
        /// Reacts only to typing in the focused box, which stops this handler and the voucher
        /// handler from triggering each other when they set text. Example: change 50, cash 20 gives
        /// voucher 30. Cash 60 warns, sets voucher to 0 and cash back to 50.
        /// </summary>
        private void TxtTrocoDinheiro_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (!txtTrocoDinheiro.Focused) { return; }

                decimal trocoDinheiro = txtTrocoDinheiro.DecimalValue;
                if (trocoDinheiro > decimal.Zero)
                {
                    decimal trocoVale = (trocoValor - trocoDinheiro);
                    if (trocoVale < decimal.Zero)
                    {
                        ShowWarning(nameof(TxtTrocoVale_TextChanged), $"Troco em dinheiro '{FormaterUtils.FormatCurrency(trocoDinheiro, 2)}' inválido.");
                        txtTrocoVale.Text = "0";
                        txtTrocoDinheiro.Text = trocoValor.ToString(txtTrocoVale.Culture);
                        txtTrocoDinheiro.SelectAll();
                        return;
                    }

                    txtTrocoVale.Text = trocoVale.ToString(txtTrocoVale.Culture);
                }
            }
            catch (Exception ex) { ShowError(ex); }
        }

        /// <summary>
        /// Mirror of the cash handler: the voucher amount typed sets cash to trocoValor minus
        /// voucher. A voucher above the change is reset to the full change. Zero or less changes
        /// nothing.
        /// </summary>
        private void TxtTrocoVale_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (!txtTrocoVale.Focused) { return; }

                decimal trocoVale = txtTrocoVale.DecimalValue;
                if (trocoVale > decimal.Zero)
                {
                    decimal trocoDinheiro = (trocoValor - trocoVale);
                    if (trocoDinheiro < decimal.Zero)
                    {
                        ShowWarning(nameof(TxtTrocoVale_TextChanged), $"Troco em vale '{FormaterUtils.FormatCurrency(trocoVale, 2)}' inválido.");
                        txtTrocoDinheiro.Text = "0";
                        txtTrocoVale.Text = trocoValor.ToString(txtTrocoVale.Culture);
                        txtTrocoVale.SelectAll();
                        return;
                    }

                    txtTrocoDinheiro.Text = trocoDinheiro.ToString(txtTrocoVale.Culture);
                }
            }
            catch (Exception ex) { ShowError(ex); }
        }

        /// <summary>
        /// The base key handling for the amount box runs only while the split fields are hidden.
        /// </summary>
        private void TxtValor_KeyDown(object sender, KeyEventArgs e)
        {
            if (!txtTrocoVale.Visible)
            {
                TxtPagamento_KeyDown(sender, e);
            }
        }

        private void TxtTrocoVale_KeyDown(object sender, KeyEventArgs e)
        {
            TxtPagamento_KeyDown(sender, e);
        }

        /// <summary>
        /// F11 does the same as clicking the info label and marks the key as handled.
        /// </summary>
        private void FrmPagamentoDinheiro_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.F11)
                {
                    e.Handled = true;
                    LblInfoTrocoClick();
                }
            }
            catch (Exception ex) { ShowError(ex); }
        }
    }
}
