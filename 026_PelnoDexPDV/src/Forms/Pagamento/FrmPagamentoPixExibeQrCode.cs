/*
 * Shows a Pix QR code in a modal dialog and, for a dynamic charge, waits for the bank to report
 * the payment before closing. The static entry point shows the code and lets the operator confirm
 * receipt by hand. The dynamic entry point hides Confirmar and, once the form is shown, starts
 * waiting through VeltatecApiPixHelper. The completion callback closes the form with the paid
 * value and end-to-end id. The Cancel button and that wait share one cancellation token, and every
 * path sets PodeFechar to true before calling Close.
 */
using Veltatec.Api.Pix.Client.Results;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Forms.PagamentoQrCode;
using PelnoDex.PDV.Helpers;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Pagamento
{
    public class FrmPagamentoPixExibeQrCode : FrmPagamentoQrCode
    {
        private readonly TipoPix tipoPix;
        private readonly FinanceiroContaBancariaVO contaPix;
        private readonly string idePix;

        /// <summary>
        /// Dynamic charge: returns true only when the dialog ends with OK and the reported paid
        /// value is above zero. If the dialog ends any other way, endToEndId stays null and
        /// valorPago stays 0. For example, OK with ValorPago 0 still returns false.
        /// </summary>
        internal static bool GerarExibirQrCode(IWin32Window owner, FinanceiroContaBancariaVO contaPix, string dados, decimal valor, string idePix, out string endToEndId, out decimal valorPago)
        {
            endToEndId = null;
            valorPago = 0;

            using (var frmQrCode = new FrmPagamentoPixExibeQrCode(contaPix, dados, valor, idePix, TipoPix.Dinamico))
            {
                var dialogResult = frmQrCode.ShowDialog(owner);
                if (dialogResult != DialogResult.OK)
                    return false;

                endToEndId = frmQrCode.EndToEndId;
                valorPago = frmQrCode.ValorPago;
            }

            return valorPago > 0;
        }

        /// <summary>
        /// Static code: no payment is checked, so the result only says whether the operator closed
        /// the dialog with OK through Confirmar.
        /// </summary>
        internal static bool GerarExibirQrCode(IWin32Window owner, FinanceiroContaBancariaVO contaPix, string dados, decimal valor)
        {
            using (var frmQrCode = new FrmPagamentoPixExibeQrCode(contaPix, dados, valor, null, TipoPix.Estatico))
            {
                var dialogResult = frmQrCode.ShowDialog(owner);
                return dialogResult == DialogResult.OK;
            }
        }

        private decimal ValorPago { get; set; }
        private string EndToEndId { get; set; }

        /// <summary>
        /// Cancelled by the Cancel button to stop the wait started in the Shown handler; the wait's
        /// completion callback then closes the form.
        /// </summary>
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        public FrmPagamentoPixExibeQrCode()
        {
            InitializeComponent();

            this.BtnConfirmar.Click += BtnConfirmar_Click;
            this.BtnCancelar.Click += BtnCancelar_Click;
        }

        public FrmPagamentoPixExibeQrCode(FinanceiroContaBancariaVO contaPix, string dados, decimal valor, string idePix, TipoPix tipoPix) : this()
        {
            this.Dados = dados;
            this.Valor = valor;

            this.contaPix = contaPix;
            this.tipoPix = tipoPix;
            this.idePix = idePix;

            // Confirmar is shown only for static codes, because a dynamic form closes when the
            // payment result arrives.
            this.BtnConfirmar.Visible = (tipoPix == TipoPix.Estatico);
        }

        private void FrmPagamentoPixExibeQrCode_Shown(object sender, EventArgs e)
        {
            try
            {
                this.Update();

                // A dynamic form starts with PodeFechar false; only the callback or an error here
                // sets it back to true.
                this.PodeFechar = tipoPix == TipoPix.Estatico;

                //Exibe QrCode de pagamento do PIX
                this.ExibirQrCode(tipoPix == TipoPix.Dinamico);

                this.CenterToParent();

                if (tipoPix == TipoPix.Estatico)
                    this.BtnConfirmar.Focus();
                else
                {
                    this.BtnCancelar.Focus();
                    // The wait starts only after the QR code is shown and focus is set; its result
                    // arrives in AguardarPagamentoCobrancaCompleted.
                    VeltatecApiPixHelper.AguardarPagamentoCobranca(contaPix, idePix, AguardarPagamentoCobrancaCompleted, cancellationTokenSource.Token);
                }
            }
            catch (Exception ex)
            {
                // On any failure the form is made closable and closed without OK, so
                // GerarExibirQrCode returns false.
                AnalisarExcecao(ex);
                this.PodeFechar = true;
                this.Close();
            }
        }

        private void AguardarPagamentoCobrancaCompleted(ConsultaCobrancaResult resp, Exception exception)
        {
            try
            {
                this.PodeFechar = true;
                // Only a TaskCanceledException or a null response closes with Cancel; otherwise
                // the response fields are copied and the dialog closes with OK.
                if (exception is TaskCanceledException || resp is null)
                {
                    this.DialogResult = DialogResult.Cancel;
                    this.Close();
                    return;
                }

                this.EndToEndId = resp.EndToEndId;
                this.ValorPago = resp.ValorPago;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                this.PodeFechar = true;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnCancelar_Click(object sender, EventArgs e)
        {
            try
            {
                // For a dynamic charge the operator must confirm first; answering no keeps the
                // wait running.
                if (tipoPix == TipoPix.Dinamico && !Confirm("Tem certeza que não quer continuar aguardando o pagamento da cobrança?", "Atenção"))
                    return;

                if (tipoPix == TipoPix.Estatico)
                {
                    this.PodeFechar = true;
                    this.DialogResult = DialogResult.Cancel;
                    this.Close();
                    return;
                }

                // A dynamic form is not closed here; the button is disabled and relabelled while
                // the cancelled wait reports back through the callback, which closes the form.
                this.BtnCancelar.Enabled = false;
                this.BtnCancelar.Width = 150;
                this.BtnCancelar.Text = "Cancelando...";

                this.cancellationTokenSource?.Cancel();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        #region Dispose

        /// <summary>
        /// Disposes the designer container, if any, before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private IContainer components = null;

        private void InitializeComponent()
        {
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // FrmPagamentoPixExibeQrCode
            // 
            this.Name = "FrmPagamentoPixExibeQrCode";
            this.Shown += new System.EventHandler(this.FrmPagamentoPixExibeQrCode_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
