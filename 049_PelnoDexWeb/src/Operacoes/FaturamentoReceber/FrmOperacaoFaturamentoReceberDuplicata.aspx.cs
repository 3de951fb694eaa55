/*
 * Configures the receivable billing document master page for duplicates. Page_Load subscribes this
 * page's handlers to the master's events, and the master decides when each one runs.
 * PrepareControls limits the payment-method lookup to the Duplicata method and titles the data
 * panel. The LancarFaturamento handler tags the billing and each of its installments as Duplicata
 * and returns true. ValidateForm always accepts, and FillControls does nothing with the billing it
 * receives.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.FaturamentoReceber.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Domain.Entities.Operacao;

namespace PelnoDex.Web.Operacoes.FaturamentoReceber
{
    public partial class FrmOperacaoFaturamentoReceberDuplicata : WPGenerica
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Page_Load runs on every request, so the handlers are attached to the master's events
            // again on each request, postbacks included.
            this.Master.PrepareControls += this.PrepareControls;
            this.Master.LancarFaturamento += this.GridBoletoParcelas_Confirmar;
            this.Master.ValidateForm += this.ValidateForm;
            this.Master.FillControls += this.FillControls;
        }

        protected void FillControls(OperacaoFaturamentoReceberVO operacaoFaturamentoReceber)
        {
            try
            {

            }
            catch (Exception ex)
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
                var formaPagamento = new FinanceiroFormaPagamentoVO();
                // Only payment methods whose MeioPagamento Id equals Duplicata can be chosen.
                this.Master.TxtFormaPagamento.AddPreFilter(() => formaPagamento.MeioPagamento.Id, Business.Enums.MeioPagamentoEnum.Duplicata);
                this.Master.PnlDados.Title = "Duplicata";
               
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

      
      

        /// <summary>
        /// Changes only the type on the objects passed in and does no database work with em; an
        /// empty list leaves only the billing tagged.
        /// </summary>
        private bool GridBoletoParcelas_Confirmar(IEntityManager em, OperacaoFaturamentoReceberVO operacaoFaturamentoReceber, List<OperacaoFaturamentoReceberParcelaVO> parcelaList)
        {
            operacaoFaturamentoReceber.Tipo = PelnoDex.Domain.Enums.Financeiro.FaturamentoTipoEnum.Duplicata;

            foreach(OperacaoFaturamentoReceberParcelaVO p in parcelaList)
            {
                p.Tipo = PelnoDex.Domain.Enums.Financeiro.FaturamentoTipoEnum.Duplicata;
            }
            
            return true;
        }
     
     

        /// <summary>
        /// Retorna a Master Page respectiva
        /// </summary>
        public new WMOperacaoFaturamentoReceberDocumento Master
        {
            // Casts the base master page to WMOperacaoFaturamentoReceberDocumento, whose events
            // and controls this page uses.
            get { return (WMOperacaoFaturamentoReceberDocumento)base.Master; }
        }
    }
}
