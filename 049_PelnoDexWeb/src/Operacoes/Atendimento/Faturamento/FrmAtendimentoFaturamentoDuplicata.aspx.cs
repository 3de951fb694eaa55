/*
 * Supplies the duplicata variant of a shared billing master page. Page_Load gives the master this
 * page's installment-value field and subscribes handlers for preparing, filling, validating and
 * launching the billing, plus a lookup for the default payment method. The master drives the flow;
 * this page limits payment methods to the Duplicata medium, titles the data panel, and tags the
 * billing and each installment as Duplicata when launched.
 */
using System;
using System.Collections.Generic;
using Ext.Net;
using Veltatec.Data.Utils;
using PelnoDex.Core;
using PelnoDex.Business.Enums;
using Veltatec.Data.Framework.Manager;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Web.Operacoes.Atendimento.Faturamento.Master.Pages;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;

namespace PelnoDex.Web.Operacoes.Atendimento.Faturamento
{
    public partial class FrmAtendimentoFaturamentoDuplicata : WPGenerica
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.TxtValorParcela = txtValorParcela;

            // The handlers are attached with += during every Page_Load, so they are in place for
            // each request's events.
            Master.PrepareControls += PrepareControls;
            Master.LancarFaturamento += GridBoletoParcelas_Confirmar;
            Master.OnValidateForm += ValidateForm;
            Master.FillControls += FillControls;

            Master.GetFormaPagamentoPadrao = GetFormaPagamentoPadrao;
        }

        /// <summary>
        /// Returns the company's preferred duplicata payment method only if its medium is
        /// Duplicata. With no preference, or another medium, it returns null.
        /// </summary>
        FinanceiroFormaPagamentoVO GetFormaPagamentoPadrao(EmpresaVO empresa)
        {
            var formaPagamento = PreferenciaEmpresaFinanceiroBusiness.GetFormaPagamentoDuplicata(empresa);
            if (formaPagamento != null && formaPagamento.MeioPagamento.Id == ConvertibleUtils.ToInteger(MeioPagamentoEnum.Duplicata))
            {
                return formaPagamento;
            }
            return null;
        }

        protected void FillControls(AtendimentoFaturamentoVO atendimentoFaturamento)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Adds no checks of its own for this variant; it always returns true.
        /// </summary>
        bool ValidateForm()
        {
            return true;
        }

        protected void PrepareControls()
        {
            try
            {
                // The instance only serves to build the filter expression on MeioPagamento.Id.
                FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();

                // Restricts the master's payment-method lookup to methods whose medium is
                // Duplicata.
                Master.TxtFormaPagamento.AddPreFilter(() => formaPagamento.MeioPagamento.Id, MeioPagamentoEnum.Duplicata);

                Master.PnlDados.Title = "Duplicata";
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        
        /// <summary>
        /// Tags the billing and every installment as Duplicata in place and always returns true;
        /// the entity manager passed in is not used here.
        /// </summary>
        bool GridBoletoParcelas_Confirmar(IEntityManager em, AtendimentoFaturamentoVO atendimentoFaturamento, List<AtendimentoFaturamentoParcelaVO> parcelaList)
        {
            atendimentoFaturamento.Tipo = FaturamentoTipoEnum.Duplicata;

            foreach (var item in parcelaList)
            {
                item.Tipo = FaturamentoTipoEnum.Duplicata;
            }

            return true;
        }

        /// <summary>
        /// Exposes the master page under its concrete type, whose members the handlers above use.
        /// </summary>
        public new WMAtendimentoFaturamentoDocumento Master
        {
            get
            {
                return (WMAtendimentoFaturamentoDocumento)base.Master;
            }
        }
    }
}
