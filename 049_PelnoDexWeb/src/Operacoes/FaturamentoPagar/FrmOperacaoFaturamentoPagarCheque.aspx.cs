/*
 * Supplies the cheque part of the payable billing form on the WMOperacaoFaturamentoPagarDocumento
 * master. Bank, agency, account, issuer, issuer CPF/CNPJ and phone belong to the billing header:
 * FillControls loads them and the launch handler writes them back. The cheque number belongs to
 * each installment; it is shown as a grid column and moved between txtNumeroCheque and the
 * selected row. Validation requires a bank, and launch requires a cheque number on every
 * installment.
 */
using System;
using Veltatec.Base.Utils;
using System.Collections.Generic;
using System.Linq.Expressions;
using PelnoDex.Business.Enums;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.FaturamentoPagar.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Enums.Financeiro;
using Veltatec.Domain.Contracts.Contracts;

namespace PelnoDex.Web.Operacoes.FaturamentoPagar
{
    public partial class FrmOperacaoFaturamentoPagarCheque : WPGenerica
    {
        public PelnoDex.Web.Operacoes.FaturamentoPagar.Master.Pages.WMOperacaoFaturamentoPagarDocumento Master
        {
            get { return (PelnoDex.Web.Operacoes.FaturamentoPagar.Master.Pages.WMOperacaoFaturamentoPagarDocumento)base.Master; }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            this.Master.TxtValorParcela = txtValorParcela;
            this.Master.PrepareControls += new Action(PrepareControls);
            this.Master.LancarFaturamento += GridBoletoParcelas_Confirmar;
            this.Master.ValidateForm += new Func<bool>(ValidateForm);
            this.Master.FillControls += new Action<OperacaoFaturamentoPagarVO>(FillControls);
            this.Master.AlterarParcelaClick += new Action<OperacaoFaturamentoPagarParcelaVO> (AlterarParcelaClick);
            this.Master.GridParcelasRowSelect += new Action<OperacaoFaturamentoPagarParcelaVO>(GridParcelasRowSelect);
            this.Master.OnLoadGrid += new UI.Entity.Controls.Grids.GridDetail.Delegates.LoadGridEventHandler(OnLoadGrid);
           
        }

        #region PreencherControlesPage
        protected void FillControls(OperacaoFaturamentoPagarVO operacaoFaturamentoPagar)
        {
            try
            {
                this.txtBanco.SetTextValue(operacaoFaturamentoPagar.Banco);

                this.txtAgencia.SetTextValue(operacaoFaturamentoPagar.Agencia);
                this.txtConta.SetTextValue(operacaoFaturamentoPagar.NumeroConta);
                this.txtEmitente.SetTextValue(operacaoFaturamentoPagar.Emitente);
                this.txtEmitenteCnpjCpf.SetTextValue(operacaoFaturamentoPagar.CpfCnpjEmitente);
                this.txtFone.SetTextValue(operacaoFaturamentoPagar.Fone);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        #endregion

        #region OperacaoFaturamentoPagarParcelaGrid

        /// <summary>
        /// Adds one cheque-number column with an explicit TextRenderer. The throwaway instance only
        /// gives the lambda an object to point at.
        /// </summary>
        private void OnLoadGrid(LoadGridEventArgs args)
        {
            var operacaoFaturamentoPagarParcelaEntityInstance = new OperacaoFaturamentoPagarParcelaVO();

            ControlUtils.AddColumn(
                args.Configure,
                () => operacaoFaturamentoPagarParcelaEntityInstance.NumeroCheque,
                new ColumnMetaData() { Renderer = new TextRenderer() },
                null
            );
        }

        /// <summary>
        /// Stores the text as typed, even when empty; emptiness is rejected only later, when the
        /// launch handler checks every installment.
        /// </summary>
        private void AlterarParcelaClick(OperacaoFaturamentoPagarParcelaVO pagarParcela)
        {
            pagarParcela.NumeroCheque = this.txtNumeroCheque.Text;           
        }

        private void GridParcelasRowSelect(OperacaoFaturamentoPagarParcelaVO pagarParcela)
        {
            this.txtNumeroCheque.Text = pagarParcela.NumeroCheque;
        }

        #endregion

        #region FormValidates

        /// <summary>
        /// Never returns false. A missing bank moves focus to txtBanco and throws, so the caller
        /// gets an exception rather than a false result.
        /// </summary>
        private bool ValidateForm()
        {
            FinanceiroBancoVO banco = this.txtBanco.GetEntity<FinanceiroBancoVO>();

            if (banco == null)
            {
                this.txtBanco.Focus();
                throw new Exception("É necessário selecionar um banco.");
            }

            return true;
        }

        #endregion

        #region PrepareControls

        protected void PrepareControls()
        {
            try
            {
                var formaPagamento = new FinanceiroFormaPagamentoVO();
                // Keeps only payment forms whose MeioPagamento.Id equals MeioPagamentoEnum.Cheque.
                this.Master.TxtFormaPagamento.AddPreFilter(() => formaPagamento.MeioPagamento.Id, MeioPagamentoEnum.Cheque);

                // Binds the bank search field to FinanceiroBancoVO and uses txtBancoDescricao as
                // its default text control. Lookups open the bank registry page, and trigger
                // clicks and special keys go to the shared UserControlsExtension handlers.
                var banco = new FinanceiroBancoVO();
                this.txtBanco.SetDataColumn(() => banco);
                this.txtBanco.DefaultTextControl = this.txtBancoDescricao;
                this.txtBanco.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroBanco.aspx";
                this.txtBanco.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event); 
                this.txtBanco.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                this.Master.PnlDados.Title = "Cheque";
                // Unhides the master's installment info panel, which the boleto and card pages
                // leave untouched.
                this.Master.PnlInfoParcelas.Hidden = false;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Header fields are copied first, so a failed cheque-number check leaves the billing
        /// already holding the form's bank data. Earlier installments also keep the Cheque type.
        /// For example, with three installments where the second has no number, the first is
        /// stamped and the exception stops the loop before the third. An empty list passes with no
        /// check.
        /// </summary>
        private bool GridBoletoParcelas_Confirmar(IEntityManager em, OperacaoFaturamentoPagarVO operacaoFaturamentoPagar, List<OperacaoFaturamentoPagarParcelaVO> parcelaList)
        {
            operacaoFaturamentoPagar.Banco = this.txtBanco.GetEntity<FinanceiroBancoVO>();
            operacaoFaturamentoPagar.Agencia = this.txtAgencia.Text;
            operacaoFaturamentoPagar.NumeroConta = this.txtConta.Text;
            operacaoFaturamentoPagar.Emitente = this.txtEmitente.Text;
            operacaoFaturamentoPagar.CpfCnpjEmitente = this.txtEmitenteCnpjCpf.Text;
            operacaoFaturamentoPagar.Fone = this.txtFone.Text;
            operacaoFaturamentoPagar.Tipo = FaturamentoTipoEnum.Cheque;

            foreach (OperacaoFaturamentoPagarParcelaVO parcela in parcelaList)
            {
                if (StringUtils.IsEmpty(parcela.NumeroCheque))
                {
                    throw new Exception("Número do cheque é obrigatório em todas as parcelas.");
                }
                
                parcela.Tipo = FaturamentoTipoEnum.Cheque;
            }

            return true;
        }

        #endregion
    }
}
