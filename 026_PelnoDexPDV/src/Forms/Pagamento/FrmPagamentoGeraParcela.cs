/*
 * Walks the user through a list of installment records one at a time, letting them edit each
 * record's document number, due date and amount before confirming the payment. parcelaAtual is the
 * shared cursor: FillForm shows the record at that index, and AtualizarParcelaAtual validates the
 * inputs and writes them back. Avancar, Voltar and Confirmar each save first and only move or
 * close if that succeeds. Whatever part of ValorPagamento the amounts leave unassigned goes into
 * the last record, both when it is shown and on confirmation. Changing the first due date can
 * replace the whole list, so callers should read Parcelas after the dialog returns OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Gui;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;

namespace PelnoDex.PDV.Forms.Pagamento
{
    public partial class FrmPagamentoGeraParcela : FrmDialogConfirm
    {
        internal readonly ControleObrigatorioBuilder controleObrigatorioBuilder = new ControleObrigatorioBuilder();
        private PButton btnAvancar;
        private PButton btnVoltar;
        /// <summary>
        /// Zero-based index into Parcelas of the record on screen; it starts at 0 and changes only
        /// in Avancar and Voltar.
        /// </summary>
        private int parcelaAtual;

        public FrmPagamentoGeraParcela()
        {
            InitializeComponent();
            InitComponents();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the controls and buttons exist before the
        /// data is stored; the fields are filled later, in the Shown handler.
        /// </summary>
        public FrmPagamentoGeraParcela(FinanceiroFormaPagamentoVO formaPagamento, decimal valorPagamento, IList<PagamentoParcelaBusinessArgs> parcelas, bool isFaturamento) : this()
        {
            FormaPagamento = formaPagamento;
            ValorPagamento = valorPagamento;
            Parcelas = parcelas;
            IsFaturamento = isFaturamento;
        }

        private bool IsFaturamento { get; }

        private decimal ValorPagamento { get; }

        internal FinanceiroFormaPagamentoVO FormaPagamento { get; private set; }

        internal IList<PagamentoParcelaBusinessArgs> Parcelas { get; private set; }

        internal Label LblNumeroDocumento => lblNumeroDocumento;

        internal PTextBox TxtNumeroDocumento => txtNumeroDocumento;

        internal Label LblVencimento => lblVencimento;

        internal PTextBox TxtVencimento => txtVencimento;

        /// <summary>
        /// Treats a null list as empty, so a form built with the parameterless constructor shows
        /// "Parcela 0 de 0" and FillForm returns early instead of indexing.
        /// </summary>
        private int ParcelasCount => Parcelas?.Count ?? 0;

        private void InitComponents()
        {
            ActiveControl = txtNumeroDocumento;

            // Fixes the minimum width at the designer width but leaves the minimum height at 0, so
            // the auto-sized layout can shrink vertically but not horizontally.
            MinimumSize = new Size(Width, 0);

            ControlUtils.SetAutoSizeModelWhithAllParents(pnlLayout, AutoSizeMode.GrowAndShrink);

            FontSizeHelper.SetLargeFontSize(pnlLayout, FontStyle.Regular);

            FontSizeHelper.SetTitleFontSize(lblInfo, FontStyle.Bold);

            // Both navigation buttons start disabled; HabilitarDesabilitarNavegacao enables them
            // once the record count is known.
            btnVoltar = new PButton
            {
                Text = "<",
                Enabled = false
            };

            btnVoltar.Click += BtnVoltar_Click;

            bottomBar.AddButton(btnVoltar);

            btnVoltar.Width = 58;

            btnAvancar = new PButton
            {
                Text = ">",
                Enabled = false
            };

            btnAvancar.Click += BtnAvancar_Click;

            bottomBar.AddButton(btnAvancar);

            btnAvancar.Width = 58;

            BtnConfirmar.Click += BtnConfirmar_Click;
        }

        public override void OnFormKeyPress(object sender, KeyPressEventArgs e)
        {
            this.CloseFormWhenEscapeKeyPress(e);
        }

        private void SetInfoText()
        {
            // Shows a one-based position: index 1 of 3 records reads "Parcela 2 de 3", and an
            // empty list reads "Parcela 0 de 0".
            int parcelaAtualFormatada = ParcelasCount == 0 ? 0 : parcelaAtual + 1;
            lblInfo.Text = $"Parcela {parcelaAtualFormatada} de {ParcelasCount}";
        }

        private void FillForm()
        {
            SetInfoText();

            if (ParcelasCount == 0) return;

            PagamentoParcelaBusinessArgs parcela = Parcelas[parcelaAtual];
            if (parcelaAtual == ParcelasCount - 1) // Na ultima parcela, o valor será o valor restante, conforme a soma das parcels anteriores
            {
                // Example: ValorPagamento 100 with records of 33.33 each sums to 99.99, so the
                // last becomes 33.34. The sum includes the last record itself, so when the totals
                // already match nothing changes.
                parcela.Valor += (ValorPagamento - Parcelas.Sum(p => p.Valor));
            }

            txtNumeroDocumento.Text = parcela.Id ?? string.Empty;
            txtVencimento.SetValue(parcela.Vencimento);
            txtValor.SetValue(parcela.Valor);
            txtValor.ReadOnly = // Na ultima parcela, nao é permitido alterar o valor, pois este é o valor restante.
                (parcelaAtual >= ParcelasCount - 1);
        }

        private bool AtualizarParcelaAtual()
        {
            // Any failing required-field check stops here, before anything is written to the
            // record.
            if (!controleObrigatorioBuilder.ValidarControles()) return false;

            DateTime? vencimentoAnterior = null;
            if (!IsFaturamento && Parcelas.Count > 1 && parcelaAtual == 0) // Apenas na primeira parcela, para nao atualizar as demais parcelas para a data de vencimento anterior
            {
                vencimentoAnterior = Parcelas[parcelaAtual].Vencimento;                                              
            }

            DateTime dataEmissao = Parcelas[parcelaAtual].Emissao;
            DateTime vencimento = txtVencimento.ToDateTime();

            // A due date earlier than the record's issue date is rejected and focus returns to the
            // date box; the record is left unchanged because the writes come after this check.
            if (vencimento < dataEmissao)
            {
                ShowWarning($"A data de vencimento ({vencimento.FormatDate()}) não pode ser menor que a data de emissão ({dataEmissao.FormatDate()}).");
                txtVencimento.Focus();
                return false;
            }
            
            Parcelas[parcelaAtual].Id = txtNumeroDocumento.Text;                        
            Parcelas[parcelaAtual].Vencimento = vencimento;
            Parcelas[parcelaAtual].Valor = txtValor.ToDecimal();
                        
            // When the first due date was changed, the list is rebuilt by GerarParcelas from the
            // same payment method, total, count and issue date plus the new due date. Parcelas
            // then points to the new list, which is built from these arguments and not from the
            // old records.
            if (vencimentoAnterior != null && vencimentoAnterior != vencimento)
            {                                
                Parcelas = FinanceiroContasReceberBusiness.GerarParcelas(FormaPagamento, ValorPagamento, Parcelas.Count, dataEmissao, vencimento, null);
            }

            return true;
        }

        private void TxtValor_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                // Enter is marked handled so the box does not process it further; on the last
                // record it confirms the dialog, and on any other record it moves to the next one.
                if (e.KeyChar == '\r')
                {
                    e.Handled = true;
                    if (parcelaAtual == ParcelasCount - 1)
                    {
                        Confirmar();
                    }
                    else
                    {
                        Avancar();
                    }
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BtnAvancar_Click(object sender, EventArgs e)
        {
            try
            {
                Avancar();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BtnVoltar_Click(object sender, EventArgs e)
        {
            try
            {
                Voltar();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                Confirmar();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void Avancar()
        {
            if (!AtualizarParcelaAtual()) return;

            // Moving forward reloads the form, and reaching the last record makes FillForm give it
            // the remaining amount and lock its value box.
            if (parcelaAtual < ParcelasCount && ParcelasCount > 1)
            {
                ++parcelaAtual;
                FillForm();
            }

            HabilitarDesabilitarNavegacao();
            txtNumeroDocumento.Focus();
        }

        private void Voltar()
        {
            if (!AtualizarParcelaAtual()) return;

            // Steps back one record; the back button is disabled at index 0, so this is not
            // reached from the first record.
            if (!(parcelaAtual > (ParcelasCount - 1)))
            {
                --parcelaAtual;
                FillForm();
            }

            HabilitarDesabilitarNavegacao();
            txtNumeroDocumento.Focus();
        }

        private void HabilitarDesabilitarNavegacao()
        {
            // Example with three records: index 0 enables only forward, index 1 enables both,
            // index 2 enables only back. With one record both buttons stay disabled.
            btnVoltar.Enabled = parcelaAtual > 0;
            btnAvancar.Enabled = parcelaAtual >= 0 && parcelaAtual < ParcelasCount - 1;
        }

        private void Confirmar()
        {
            if (!AtualizarParcelaAtual()) return;
            if (ParcelasCount > 0) // A ultima parcela recebe o valor restante, mesmo sem ter sido visitada
            {
                Parcelas[ParcelasCount - 1].Valor += (ValorPagamento - Parcelas.Sum(p => p.Valor));
            }
            // OK marks the edited Parcelas as accepted for the code that opened the dialog.
            DialogResult = DialogResult.OK;
            Close();
        }



        private void FrmPagamentoGeraParcela_Shown(object sender, EventArgs e)
        {
            try
            {
                // Filling waits for Shown so the data stored by the constructor is available, and
                // the first record's number is selected so typing replaces it.
                FillForm();
                HabilitarDesabilitarNavegacao();                
                txtNumeroDocumento.SelectAll();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }
    }
}
