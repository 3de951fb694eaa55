/*
 * Takes a card or Pix payment through TEF. The user types an amount, or for a billing record the
 * amount is filled in and locked. Confirming runs a CRT transaction through FrmTef.Crt. The
 * handler then reconciles the preselected payment form with the one TEF returned and validates the
 * price table and discount permission. On success it fills EfetuaPagamentoArgs and flags the
 * confirmation. If validation fails after TEF returns, pending TEF transactions are cancelled.
 * When the form is shown, it checks the card-payment registrations and the TEF model, and closes
 * if either check fails.
 */
using OpenAC.Net.TEF;
using PelnoDex.PDV.BusinessResult;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Enums;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Forms.TEF;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Properties;
using PelnoDex.PDV.Sistema;
using System;
using System.Text;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Pagamento
{
    public class FrmPagamentoTef : FrmPagamento
    {
        #region ATRIBUTOS

        TableLayoutPanel pnlLayout;
        Veltatec.Util.Lib.Windows.Controls.PTextBox txtValor;
        Label lblValorPagamento;
        System.ComponentModel.IContainer components = null;

        #endregion

        #region CONSTRUTOR

        /// <summary>
        /// The other constructors chain here, so InitComponent sets the card title first and
        /// SetTitlePixSeNecessario can then replace it.
        /// </summary>
        public FrmPagamentoTef()
        {
            InitializeComponent();
            InitComponent();
        }

        public FrmPagamentoTef(FinanceiroFormaPagamentoVO formaPagamento) : this()
        {
            SetTitlePixSeNecessario(formaPagamento);

            FormaPagamento = formaPagamento;
        }

        /// <summary>
        /// Reads atendimentoFaturamento.FormaPagamento directly, so a null record throws here. Adds
        /// a second Shown handler after the one the designer wires.
        /// </summary>
        public FrmPagamentoTef(AtendimentoFaturamentoTempVO atendimentoFaturamento) : this()
        {
            SetTitlePixSeNecessario(atendimentoFaturamento.FormaPagamento);

            AtendimentoFaturamento = atendimentoFaturamento;
            this.Shown += FrmPagamentoTefComFaturamento_Shown;
        }

        #endregion

        #region METODOS

        void InitComponent()
        {
            Title = "Pagamento com Cartão (TEF)";
            IsPermitePagamentoMaiorQueValoreRestante = false;

            SetImgPagamento(Properties.Resources.ImgPagTef);
            ConfigureTxtPagamento(txtValor, lblValorPagamento);

            // The base form calls this delegate on confirm, and setting IsConfirmado on its args
            // is how success is reported back.
            OnConfirmaClick = BtnConfirmar_Click;
            ActiveControl = txtValor;
        }

        void FrmPagamentoTef_Shown(object sender, EventArgs e)
        {
            try
            {
                // Forces any pending repaint before the checks run.
                this.Update();

                FinanceiroFormaPagamentoBusiness.ChecarSeContemCadastrosNecessariosParaPagamentoEmCartao();
                SistemaHelper.ChecarModeloTef();
            }
            catch (Exception ex)
            {
                // Any failure in the checks is reported and the dialog closes without taking a
                // payment.
                AnalisarExcecao(ex);
                Close();
            }
        }

        void FrmPagamentoTefComFaturamento_Shown(object sender, EventArgs e)
        {
            try
            {
                // Formats the billing amount with the text box's own culture so it parses back
                // through DecimalValue, and locks it so the TEF charge matches the billing.
                txtValor.Text = AtendimentoFaturamento.Valor.ToString(txtValor.Culture);
                txtValor.ReadOnly = true;
                txtValor.SelectAll();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        void BtnConfirmar_Click(ConfirmaEventArgs e)
        {
            try
            {
                // Throws before any TEF call when a sale exists and its state is not a sale or
                // payment state.
                ChecarEstadoVenda();

                // The global TEF state follows the sale state, or Livre when no sale is loaded.
                Global.EstadoTef = GetEstado();

                var valorPagamento = txtValor.DecimalValue;
                var documentoVinculado = GetDocumentoVinculado();
                var operacao = GetOperacaoCrt();

                // When Crt returns false the handler exits without setting IsConfirmado, so
                // nothing is recorded.
                if (!FrmTef.Crt(this, valorPagamento, documentoVinculado, operacao, 0.5, out RespostaTefCrtResult crtResult))
                    return;

                // The transaction has already gone through, so parse errors only raise a warning
                // and are logged on the sale; the payment still proceeds.
                if (crtResult.Erros?.Length > 0)
                {
                    var text = $"TEF{FrmDialogConfirm.NewLine()}Transação efetuada, porém houve falha ao processar a resposta:{FrmDialogConfirm.NewLine(2)}{crtResult.Erros}";

                    ShowWarning(System.Reflection.MethodInfo.GetCurrentMethod(), text);
                    IncluirFalhaVenda(crtResult.Erros);
                }

                var formaPagamento = FormaPagamento;

                // Forms are compared by their MeioPagamento Id. On a mismatch the form TEF
                // returned replaces the preselected one.
                if (formaPagamento?.MeioPagamento != null && formaPagamento.MeioPagamento.Id != crtResult.FormaPagamento.MeioPagamento.Id)
                {
                    var builder = new StringBuilder();

                    builder.AppendLine("Forma de pagamento pré-selecionada inválida." + FrmDialogConfirm.NewLine());
                    builder.AppendLine($"Forma de pagamento: '{formaPagamento.Id}' ({formaPagamento.DefaultText}).");
                    builder.AppendLine($"Forma de pagamento TEF: '{crtResult.FormaPagamento.Id}' ({crtResult.FormaPagamento.DefaultText}).{FrmDialogConfirm.NewLine()}");
                    builder.AppendLine("Será mantida a forma de pagamento do TEF.");

                    ShowWarning(System.Reflection.MethodInfo.GetCurrentMethod(), builder.ToString());
                    formaPagamento = crtResult.FormaPagamento;
                }

                // With no preselected form, the TEF one is used.
                formaPagamento = formaPagamento ?? crtResult.FormaPagamento;

                // A failed validation cancels the pending TEF transactions, returns focus to the
                // amount and leaves the payment unconfirmed.
                if (!ValidarVendaItemComTabelaPrecoFormaPagamento(formaPagamento))
                {
                    EnviarComandoCancelarTransacoesPendentes();

                    txtValor.Focus();
                    return;
                }

                // Fails when the result does not deconstruct into a pair or its first item is
                // false. Both cases take the same cancel path.
                if (!(ValidarPermissaoDescontoDinamicoOuPrecoPromocional(formaPagamento) is (var valido, var controleVenda)) || !valido)
                {
                    EnviarComandoCancelarTransacoesPendentes();

                    txtValor.Focus();
                    return;
                }

                // A true second item also cancels the pending transactions, but then closes the
                // dialog instead of letting the user retry.
                if (controleVenda)
                {
                    EnviarComandoCancelarTransacoesPendentes();

                    Close();
                    return;
                }

                var saqueValor = crtResult.Saque;
                var descontoValor = crtResult.Desconto;

                var pagamentoCartaoArgs = new PagamentoCartaoBusinessArgs
                {
                    FormaPagamento = formaPagamento,
                    RedeCartao = crtResult.RedeCartao,
                    BandeiraCartao = crtResult.BandeiraCartao,
                    QuantidadeParcelas = crtResult.QuantidadeParcelas,
                    NrAutorizacao = crtResult.NrAutorizacao,
                    NrNsu = crtResult.NrNsu,
                    NrCartao = crtResult.NrCartao,
                    Rede = crtResult.Rede,
                    Administradora = crtResult.Administradora,
                    Fone = crtResult.Fone,
                    ImagemComprovante1aVia = crtResult.ImagemComprovante1aVia,
                    ImagemComprovante2aVia = crtResult.ImagemComprovante2aVia,
                    ImagemArquivo = crtResult.ImagemArquivo,
                    IsTef = crtResult.ModalidaPagamentoTef != null,
                    IsPix = crtResult.ModalidaPagamentoTef == ModalidaPagamentoTefEnum.Pix,
                    EndToEndIdPix = crtResult.EndToEndPix
                };

                // Charged amount = typed amount minus TEF discount plus cash withdrawal, e.g. 100
                // − 5 + 20 = 115.
                EfetuaPagamentoArgs.ValorPagamento = valorPagamento - descontoValor + saqueValor;
                EfetuaPagamentoArgs.SaqueValor = saqueValor;
                EfetuaPagamentoArgs.DescontoValor = descontoValor;
                EfetuaPagamentoArgs.FormaPagamento = formaPagamento;
                EfetuaPagamentoArgs.QuantidadeParcelas = crtResult.QuantidadeParcelas;
                EfetuaPagamentoArgs.PagamentoCartaoArgs = pagamentoCartaoArgs;

                EfetuaPagamentoArgs.ValorPagamento = valorPagamento - descontoValor + saqueValor;
                // Marks the payment as coming from the TEF menu item.
                EfetuaPagamentoArgs.MeioPagamentoEnum = MenuPagamentoItemEnum.Tef;
                EfetuaPagamentoArgs.QuantidadeParcelas = crtResult.QuantidadeParcelas;

                e.IsConfirmado = true;
            }
            catch (OperationCanceledException ex)
            {
                // On cancellation, pending transactions are cancelled and the error is rethrown as
                // InvalidOperationException with the original as its inner exception. Other
                // exception types propagate without this cancel step.
                EnviarComandoCancelarTransacoesPendentes();
                throw new InvalidOperationException("Falha ao efetuar pagamento TEF:" + FrmDialogConfirm.NewLine() + ex.Message, ex);
            }
        }

        /// <summary>
        /// The linked document is the sale Id as text, or an empty string when there is no sale.
        /// </summary>
        string GetDocumentoVinculado()
        {
            if (Venda == null)
                return string.Empty;

            return Convert.ToString(Venda.Id);
        }

        int GetOperacaoCrt()
        {
            return 0;
        }

        /// <summary>
        /// Does nothing without a sale or when the error text is empty.
        /// </summary>
        void IncluirFalhaVenda(StringBuilder builder)
        {
            if (Venda == null || builder.Length == 0)
                return;

            VendaHelper.IncluirFalhaVenda(Venda, builder.ToString());
        }

        EstadoVenda GetEstado()
        {
            if (Venda == null)
                return EstadoVenda.Livre;

            return Global.EstadoVenda;
        }

        void ChecarEstadoVenda()
        {
            if (Venda == null)
            { }
            else if (!Global.EstadoVenda.IsEstadoVendaOuPagamento())
                throw new InvalidOperationException($"Estado '{Global.EstadoVenda}' não permite está operação.");
        }

        /// <summary>
        /// Null-safe: the Pix title applies only when MeioPagamento.Pix is true.
        /// </summary>
        void SetTitlePixSeNecessario(FinanceiroFormaPagamentoVO formaPagamento)
        {
            if (formaPagamento?.MeioPagamento?.Pix == true)
            {
                Title = "Pagamento com Pix (TEF)";
            }
        }

        /// <summary>
        /// Cancels through the shared global TEF instance.
        /// </summary>
        static void EnviarComandoCancelarTransacoesPendentes() => AcbrTefHelper.EnviarComandoCancelarTransacoesPendentes(Global.OpenTef);

        #endregion

        #region DESIGNER

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The outer percentage columns centre the label and amount box in row 1. The amount starts
        /// at "0,00". The card-check Shown handler is wired here, so it runs before the billing
        /// handler.
        /// </summary>
        void InitializeComponent()
        {
            pnlLayout = new TableLayoutPanel();
            lblValorPagamento = new Label();
            txtValor = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            pnlPagamentoContent.SuspendLayout();
            pnlMain.SuspendLayout();
            pnlContent.SuspendLayout();
            pnlLayout.SuspendLayout();
            SuspendLayout();
            // 
            // pnlPagamentoContent
            // 
            pnlPagamentoContent.Controls.Add(pnlLayout);
            pnlPagamentoContent.Size = new System.Drawing.Size(474, 93);
            // 
            // pnlMain
            // 
            pnlMain.Size = new System.Drawing.Size(494, 292);
            // 
            // pnlContent
            // 
            pnlContent.Size = new System.Drawing.Size(494, 204);
            // 
            // bottomBar
            // 
            bottomBar.Location = new System.Drawing.Point(0, 236);
            // 
            // pnlLayout
            // 
            pnlLayout.ColumnCount = 4;
            pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333F));
            pnlLayout.ColumnStyles.Add(new ColumnStyle());
            pnlLayout.ColumnStyles.Add(new ColumnStyle());
            pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 66.66667F));
            pnlLayout.Controls.Add(lblValorPagamento, 1, 1);
            pnlLayout.Controls.Add(txtValor, 2, 1);
            pnlLayout.Dock = DockStyle.Fill;
            pnlLayout.Location = new System.Drawing.Point(0, 10);
            pnlLayout.Margin = new Padding(0);
            pnlLayout.Name = "pnlLayout";
            pnlLayout.RowCount = 4;
            pnlLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.Size = new System.Drawing.Size(474, 83);
            pnlLayout.TabIndex = 2;
            // 
            // lblValorPagamento
            // 
            lblValorPagamento.AutoSize = true;
            lblValorPagamento.Dock = DockStyle.Fill;
            lblValorPagamento.Location = new System.Drawing.Point(38, 21);
            lblValorPagamento.Margin = new Padding(3, 1, 3, 1);
            lblValorPagamento.Name = "lblValorPagamento";
            lblValorPagamento.Size = new System.Drawing.Size(159, 39);
            lblValorPagamento.TabIndex = 1;
            lblValorPagamento.Text = "Vlr. Pagamento:";
            lblValorPagamento.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtValor
            // 
            txtValor.BorderColor = System.Drawing.Color.Silver;
            txtValor.BorderColorFocused = System.Drawing.Color.Silver;
            txtValor.BorderStyle = BorderStyle.FixedSingle;
            txtValor.BorderWidth = 1;
            txtValor.ColorEnabled = System.Drawing.SystemColors.Window;
            txtValor.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            txtValor.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            txtValor.DataType = Veltatec.Base.Enums.DataType.Money;
            txtValor.Decimals = 2;
            txtValor.Dock = DockStyle.Fill;
            txtValor.IsEnterTab = true;
            txtValor.IsRequired = false;
            txtValor.IsSelctAllOnEnter = true;
            txtValor.Location = new System.Drawing.Point(203, 23);
            txtValor.Name = "txtValor";
            txtValor.Size = new System.Drawing.Size(195, 35);
            txtValor.TabIndex = 3;
            txtValor.Text = "0,00";
            txtValor.TextAlign = HorizontalAlignment.Right;
            txtValor.TextMaxLength = 0;
            // 
            // FrmPagamentoTef
            // 
            ClientSize = new System.Drawing.Size(496, 294);
            Name = "FrmPagamentoTef";
            Shown += FrmPagamentoTef_Shown;
            pnlPagamentoContent.ResumeLayout(false);
            pnlMain.ResumeLayout(false);
            pnlMain.PerformLayout();
            pnlContent.ResumeLayout(false);
            pnlContent.PerformLayout();
            pnlLayout.ResumeLayout(false);
            pnlLayout.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
