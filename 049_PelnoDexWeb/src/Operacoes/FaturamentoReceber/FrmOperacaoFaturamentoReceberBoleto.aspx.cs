/*
 * Marks a receivables billing as paid by bank slip by attaching its handlers to events of the
 * WMOperacaoFaturamentoReceberDocumento master page, which provides the shared payment-method
 * field, data panel and installment list. PrepareControls limits the payment-method search to the
 * Boleto medium and titles the panel. The billing handler stamps the Boleto type on the billing
 * and on every installment. Validation always passes, and the page fills no fields of its own.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Enums;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.FaturamentoReceber.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Collections.Generic;

namespace PelnoDex.Web.Operacoes.FaturamentoReceber
{
    public class FrmOperacaoFaturamentoReceberBoleto : WPGenerica
    {
		/// <summary>
		/// Hides the base Master with a typed view; the cast throws if the page is hosted by a
		/// different master type.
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

			// Each subscription ties one master event to the matching handler below; the billing
			// event is wired to GridBoletoParcelas_Confirmar.
			this.Master.PrepareControls += new global::System.Action(this.PrepareControls);
			this.Master.LancarFaturamento += new Func<IEntityManager, OperacaoFaturamentoReceberVO, List<OperacaoFaturamentoReceberParcelaVO>, bool>(GridBoletoParcelas_Confirmar);
			this.Master.ValidateForm += new Func<bool>(ValidateForm);
			this.Master.FillControls += new global::System.Action<OperacaoFaturamentoReceberVO>(this.FillControls);
		}
		

        protected void FillControls(OperacaoFaturamentoReceberVO atendimentoFaturamentoReceber)
        {
            try
            {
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

				// The fresh instance gives the lambda a typed source for the property path; the
				// filter keeps payment methods whose MeioPagamento.Id equals Boleto.
				this.Master.TxtFormaPagamento.AddPreFilter(() => formaPagamento.MeioPagamento.Id, MeioPagamentoEnum.Boleto, false);

                this.Master.PnlDados.Title = "Boleto";
			}
			catch (global::System.Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }


		private bool GridBoletoParcelas_Confirmar(IEntityManager em, OperacaoFaturamentoReceberVO atendimentoFaturamentoReceber, List<OperacaoFaturamentoReceberParcelaVO> parcelaList)
		{
            // Always returns true; with an empty installment list, only the billing itself gets
            // the Boleto type.
            atendimentoFaturamentoReceber.Tipo = FaturamentoTipoEnum.Boleto;

			foreach (OperacaoFaturamentoReceberParcelaVO parcela in parcelaList)
            {
				parcela.Tipo = FaturamentoTipoEnum.Boleto;
            }

			return true;
		}
    }
}
