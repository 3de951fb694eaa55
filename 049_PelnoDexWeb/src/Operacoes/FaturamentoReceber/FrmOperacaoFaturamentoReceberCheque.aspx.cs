/*
 * Handles cheque payment for a receivables billing, adding bank, account, issuer and
 * per-installment cheque-number fields to the WMOperacaoFaturamentoReceberDocumento master page
 * through its events. PrepareControls restricts the payment method to Cheque and wires the bank
 * search field, and FillControls loads the stored values into the boxes. Row selection and the
 * alter-installment action move the cheque number between the text box and the chosen installment,
 * while OnLoadGrid shows that number as a grid column. ValidateForm demands a bank, and the
 * billing handler copies the form onto the billing, then rejects any installment that has no
 * cheque number.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using Ext.Net;
using PelnoDex.Business.Enums;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.FaturamentoReceber.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using System;
using System.Collections.Generic;

namespace PelnoDex.Web.Operacoes.FaturamentoReceber
{
    public class FrmOperacaoFaturamentoReceberCheque : WPGenerica
    {
		protected PPanel PPanel1;
		protected CompositeField cpfBanco;
		protected PEntitySearchField txtBanco;
		protected PTextBox txtBancoDescricao;
		protected PTextBox txtAgencia;
		protected PTextBox txtConta;
		protected PTextBox txtEmitente;
		protected PTextBox txtEmitenteCnpjCpf;
		protected PTextBox txtFone;
		protected PTextBox txtNumeroCheque;

		/// <summary>
		/// Typed view of the hosting master; the cast throws if another master type hosts this
		/// page.
		/// </summary>
		public new WMOperacaoFaturamentoReceberDocumento Master
		{
			get
			{
				return (WMOperacaoFaturamentoReceberDocumento)base.Master;
			}
		}

		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

			this.Master.PrepareControls += new global::System.Action(this.PrepareControls);
			this.Master.LancarFaturamento += new Func<IEntityManager, OperacaoFaturamentoReceberVO, List<OperacaoFaturamentoReceberParcelaVO>, bool>(GridBoletoParcelas_Confirmar);
			this.Master.ValidateForm += new Func<bool>(ValidateForm);
			this.Master.AlterarParcelaClick += new global::System.Action<OperacaoFaturamentoReceberParcelaVO>(AlterarParcelaClick);
			this.Master.GridParcelasRowSelect += new global::System.Action<OperacaoFaturamentoReceberParcelaVO>(GridParcelasRowSelect);
			// Besides the events used by the other payment pages, this page also subscribes to
			// installment selection, alteration and grid loading, so it can keep one cheque number
			// per installment.
			this.Master.OnLoadGrid += this.OnLoadGrid;
			this.Master.FillControls += new global::System.Action<OperacaoFaturamentoReceberVO>(this.FillControls);
		}

        protected void FillControls(OperacaoFaturamentoReceberVO operacaoFaturamentoReceber)
        {
            try
            {
                // The bank is set from the entity itself, while the other boxes take plain text.
                // The cheque number is not filled here because it lives on each installment.
                this.txtBanco.SetTextValue(operacaoFaturamentoReceber.Banco);
				this.txtAgencia.SetTextValue(operacaoFaturamentoReceber.Agencia, false);
				this.txtConta.SetTextValue(operacaoFaturamentoReceber.NumeroConta, false);
				this.txtEmitente.SetTextValue(operacaoFaturamentoReceber.Emitente, false);
				this.txtEmitenteCnpjCpf.SetTextValue(operacaoFaturamentoReceber.CpfCnpjEmitente, false);
				this.txtFone.SetTextValue(operacaoFaturamentoReceber.Fone, false);
			}
			catch (global::System.Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

		private void OnLoadGrid(UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments.LoadGridEventArgs args)
		{
			OperacaoFaturamentoReceberParcelaVO entityInstance = new OperacaoFaturamentoReceberParcelaVO();
			// The new instance supplies the lambda's property path for the added NumeroCheque
			// column, which is rendered as plain text.
			ControlUtils.AddColumn(args.Configure, () => entityInstance.NumeroCheque, new ColumnMetaData() { Renderer = new TextRenderer() }, null);
		}
		
		private void AlterarParcelaClick(OperacaoFaturamentoReceberParcelaVO pagarParcela)
		{
			// Writes the box into the installment being altered. It pairs with
			// GridParcelasRowSelect, which loads the number back when a row is picked, so editing
			// runs as select row, change box, alter.
			pagarParcela.NumeroCheque = txtNumeroCheque.Text;
		}

		private void GridParcelasRowSelect(OperacaoFaturamentoReceberParcelaVO pagarParcela)
		{
			txtNumeroCheque.Text = pagarParcela.NumeroCheque;
		}

		private bool ValidateForm()
		{
			FinanceiroBancoVO banco = this.txtBanco.GetEntity<FinanceiroBancoVO>();

			// A missing bank is reported by focusing the field and throwing, not by returning
			// false, so the caller receives an exception carrying the message.
			if (banco == null)
			{
				txtBanco.Focus();
				throw new Exception("É necessário selecionar um banco.");
			}

			return true;
		}
		protected void PrepareControls()
        {
            try
            {
				FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();

				this.Master.TxtFormaPagamento.AddPreFilter(() => formaPagamento.MeioPagamento.Id, MeioPagamentoEnum.Cheque, false);

				FinanceiroBancoVO banco = new FinanceiroBancoVO();

				// Binds the search field to a FinanceiroBancoVO and shows the chosen bank's
				// description in txtBancoDescricao. Lookups open the bank registration page on a
				// trigger click or a special key.
				this.txtBanco.SetDataColumn(() => banco, null);
				this.txtBanco.DefaultTextControl = this.txtBancoDescricao;
				this.txtBanco.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroBanco.aspx";
				this.txtBanco.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
				this.txtBanco.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

				this.Master.PnlDados.Title = "Cheque";
			}
			catch (global::System.Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }


		private bool GridBoletoParcelas_Confirmar(IEntityManager em, OperacaoFaturamentoReceberVO operacaoFaturamentoReceber, List<OperacaoFaturamentoReceberParcelaVO> parcelaList)
		{
			// The header fields are written before the installment loop, so if the loop throws,
			// the billing already holds the form values.
			operacaoFaturamentoReceber.Banco = txtBanco.GetEntity<FinanceiroBancoVO>();
			operacaoFaturamentoReceber.Agencia = this.txtAgencia.Text;
			operacaoFaturamentoReceber.NumeroConta = this.txtConta.Text;
			operacaoFaturamentoReceber.Emitente = this.txtEmitente.Text;
			operacaoFaturamentoReceber.CpfCnpjEmitente = this.txtEmitenteCnpjCpf.Text;
			operacaoFaturamentoReceber.Fone = this.txtFone.Text;
			operacaoFaturamentoReceber.Tipo = FaturamentoTipoEnum.Cheque;

			foreach (OperacaoFaturamentoReceberParcelaVO parcela in parcelaList)
            {
				// Installments are checked in list order. With three installments where the second
				// lacks a number, the first is already typed Cheque when the exception leaves this
				// method uncaught.
				if (StringUtils.IsEmpty(parcela.NumeroCheque))
				{
					throw new Exception("Número do cheque é obrigatório em todas as parcelas.");
				}

				parcela.Tipo = FaturamentoTipoEnum.Cheque;
			}

			return true;
		}
    }
}
