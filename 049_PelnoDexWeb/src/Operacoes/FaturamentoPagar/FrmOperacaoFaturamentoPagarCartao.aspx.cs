/*
 * Supplies the card part of the payable billing form on the WMOperacaoFaturamentoPagarDocumento
 * master. It limits the payment-form lookup to card entries and loads and saves the header's
 * authorization and document numbers. When the billing is launched, it stamps the card type on the
 * billing and its installments.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Enums;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Enums;
using PelnoDex.Business.Enums.Financeiro;

namespace PelnoDex.Web.Operacoes.FaturamentoPagar
{
    public partial class FrmOperacaoFaturamentoPagarCartao : WPGenerica
    {
        public PelnoDex.Web.Operacoes.FaturamentoPagar.Master.Pages.WMOperacaoFaturamentoPagarDocumento Master
        {
            get { return (PelnoDex.Web.Operacoes.FaturamentoPagar.Master.Pages.WMOperacaoFaturamentoPagarDocumento)base.Master; }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Unlike the boleto and cheque pages, it subscribes no grid, row-select or
            // installment-edit handlers, so card data sits only on the billing header.
            this.Master.TxtValorParcela = txtValorParcela;
            this.Master.PrepareControls += new Action(PrepareControls);
            this.Master.LancarFaturamento += GridBoletoParcelas_Confirmar;
            this.Master.ValidateForm += new Func<bool>(ValidateForm);
            this.Master.FillControls += new Action<OperacaoFaturamentoPagarVO>(FillControls);
        }

        #region PreencherControlesPage
        /// <summary>
        /// Copies the header's authorization and document numbers into the boxes; an exception is
        /// shown as an application error instead of propagating.
        /// </summary>
        protected void FillControls(OperacaoFaturamentoPagarVO operacaoFaturamentoPagar)
        {
            try
            {
                this.txtAutorizacao.SetTextValue(operacaoFaturamentoPagar.NumeroAutorizacao);
                this.txtNumeroDoc.SetTextValue(operacaoFaturamentoPagar.NumeroDoc);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        #endregion

        #region FormValidates

        /// <summary>
        /// Always returns true, so no card field is mandatory here.
        /// </summary>
        private bool ValidateForm()
        {
            return true;
        }

        #endregion

        #region PrepareControls

        protected void PrepareControls()
        {
            try
            {
                var formaPagamento = new FinanceiroFormaPagamentoVO();
                // Filters on the boolean MeioPagamento.Cartao flag being true, not on a
                // MeioPagamento id as the other two pages do, so any means flagged as card
                // qualifies.
                this.Master.TxtFormaPagamento.AddPreFilter(() => formaPagamento.MeioPagamento.Cartao, true);

                this.Master.PnlDados.Title = "Cartão";
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Writes both boxes back as typed and marks the billing and every installment as
        /// FaturamentoTipoEnum.Cartao. The entity manager is unused and the result is always true.
        /// </summary>
        private bool GridBoletoParcelas_Confirmar(IEntityManager em, OperacaoFaturamentoPagarVO operacaoFaturamentoPagar, List<OperacaoFaturamentoPagarParcelaVO> parcelaList)
        {
            operacaoFaturamentoPagar.NumeroAutorizacao = this.txtAutorizacao.Text;
            operacaoFaturamentoPagar.NumeroDoc = this.txtNumeroDoc.Text;
            operacaoFaturamentoPagar.Tipo = FaturamentoTipoEnum.Cartao;

            foreach (OperacaoFaturamentoPagarParcelaVO parcela in parcelaList)
            {
                parcela.Tipo = FaturamentoTipoEnum.Cartao;
            }

            return true;
        }

        #endregion
    }
}
