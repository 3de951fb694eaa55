/*
 * Handles card payment for a receivables billing through events of the
 * WMOperacaoFaturamentoReceberDocumento master page. PrepareControls restricts the payment-method
 * search to methods flagged as card and titles the panel. FillControls copies the stored
 * authorization and document numbers into the two text boxes. The billing handler reads those
 * boxes back onto the billing and stamps the Cartao type on it and on every installment.
 * Validation always passes.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Enums;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.FaturamentoReceber.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Collections.Generic;

namespace PelnoDex.Web.Operacoes.FaturamentoReceber
{
    public class FrmOperacaoFaturamentoReceberCartao : WPGenerica
    {
		protected PPanel PPanel1;
		protected PTextBox txtAutorizacao;
		protected PTextBox txtNumeroDoc;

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
			this.Master.FillControls += new global::System.Action<OperacaoFaturamentoReceberVO>(this.FillControls);
		}
		

        protected void FillControls(OperacaoFaturamentoReceberVO operacaoFaturamentoReceber)
        {
            try
            {
				// Exceptions raised here, such as from a null billing, are caught and shown as an
				// application error rather than escaping the handler.
				this.txtAutorizacao.SetTextValue(operacaoFaturamentoReceber.NumeroAutorizacao, false);
				this.txtNumeroDoc.SetTextValue(operacaoFaturamentoReceber.NumeroDoc, false);
			}
			catch (global::System.Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

		private bool ValidateForm()
		{
			return true;
		}

		protected void PrepareControls()
        {
            try
            {
				FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();

				// Unlike the boleto and cheque pages, which match MeioPagamento.Id against an enum
				// value, this filter matches the boolean Cartao flag against true.
				this.Master.TxtFormaPagamento.AddPreFilter(() => formaPagamento.MeioPagamento.Cartao, true, false);

				this.Master.PnlDados.Title = "Cartão";
			}
			catch (global::System.Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

		private bool GridBoletoParcelas_Confirmar(IEntityManager em, OperacaoFaturamentoReceberVO operacaoFaturamentoReceber, List<OperacaoFaturamentoReceberParcelaVO> parcelaList)
		{
			// The text box values overwrite whatever the billing held, so a cleared box sets an
			// empty value; no format check happens because ValidateForm always returns true.
			operacaoFaturamentoReceber.NumeroAutorizacao = this.txtAutorizacao.Text;
			operacaoFaturamentoReceber.NumeroDoc = this.txtNumeroDoc.Text;
			operacaoFaturamentoReceber.Tipo = FaturamentoTipoEnum.Cartao;

			foreach (OperacaoFaturamentoReceberParcelaVO parcela in parcelaList)
            {
				parcela.Tipo = FaturamentoTipoEnum.Cartao;
            }

			// Always returns true; any exception from the assignments above is not caught here.
			return true;
		}
    }
}
