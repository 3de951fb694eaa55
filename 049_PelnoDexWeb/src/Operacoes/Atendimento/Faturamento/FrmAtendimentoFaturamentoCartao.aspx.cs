/*
 * Collects the card details for an attendance billing by plugging into a shared billing master
 * page. Page_Load gives the master this page's value textbox and registers callbacks:
 * PrepareControls sets up the lookups, FillControls reloads a stored billing, ValidateForm checks
 * the card network, and the confirm handler writes the entered data onto the billing and its
 * parcels. Two expression lists give the master the billing properties this page uses, one for
 * loading and one for saving. Change is always accepted, and the default payment form is the
 * company's card preference, but only when its means of payment is card.
 */
namespace PelnoDex.Web.Operacoes.Atendimento.Faturamento
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using Veltatec.Base.Utils;
	using Veltatec.Data.Framework.Criteria;
	using Veltatec.Data.Framework.Manager;
	using Veltatec.Data.Utils;
	using PelnoDex.Business.Operacoes.Financeiro;
	using PelnoDex.Business.Preferencias.Empresa.Cadastro;
	using PelnoDex.Business.Preferencias.Empresa.Financeiro;
	using PelnoDex.Domain.Entities.Cadastro.Financeiro;
	using PelnoDex.Domain.Entities.Cadastro.Tabelas;
	using PelnoDex.Domain.Entities.Operacao.Atendimento;
	using PelnoDex.Domain.Enums.Financeiro;
	using PelnoDex.Web.Operacoes.Atendimento.Faturamento.Master.Pages;
	using PelnoDex.Web.UI.Entity.Controls;
	using PelnoDex.Web.UI.Entity.Controls.Utils;
	using PelnoDex.Web.UI.Entity.Extensions;
	using PelnoDex.Web.UI.Utils;
	using PelnoDex.Web.Gui.Web.Pages;

    /// <summary>
    ///		Summary description for FrmAtendimentoFaturamentoCartao.
    /// </summary>
    public class FrmAtendimentoFaturamentoCartao : WPGenerica
	{
		protected PPanel PPanel1;
		protected Ext.Net.CompositeField CompositeField1;
		protected PEntitySearchField txtRedeCartao;
		protected PTextBox txtRedeCartaoDescricao;
		protected Ext.Net.CompositeField CompositeField2;
		protected PEntitySearchField txtBandeiraCartao;
		protected PTextBox txtBandeiraCartaoDescricao;
		protected PTextBox txtAutorizacao;
		protected PTextBox txtNumeroDoc;
		protected PTextBox txtValorParcela;

		/// <summary>
		/// Runs on every request, including postbacks, and subscribes the callbacks again each
		/// time. The preferred card network is loaded only on the first request, so a network the
		/// user picked is not replaced on later postbacks.
		/// </summary>
		protected override void Page_Load(Object sender, EventArgs e)
		{
			base.Page_Load(sender, e);
			this.Master.TxtValorParcela = txtValorParcela;
			this.Master.PrepareControls += PrepareControls;
			this.Master.LancarFaturamento += GridBoletoParcelas_Confirmar;
			this.Master.OnValidateForm += ValidateForm;
			this.Master.FillControls += FillControls;
			this.Master.GetAtendimentoFaturamentoExpressionList = Master_GetAtendimentoFaturamentoExpressionList;
			this.Master.GetAtendimentoFaturamentoExpressionListToSave = Master_GetAtendimentoFaturamentoExpressionListToSave;
			this.Master.GetIsAceitaTroco = Master_GetIsAceitaTroco;
			this.Master.GetFormaPagamentoPadrao = GetFormaPagamentoPadrao;

			if (!IsPostBack)
			{
				EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);
				FinanceiroRedeCartaoVO redeCartao = PreferenciaEmpresaAtendimentoBusiness.GetRedeCartaoCreditoPadrao(empresa);
				if (redeCartao != null)
				{
					txtRedeCartao.SearchEntity(redeCartao);
				}
			}			
		}

		/// <summary>
		/// Card billings always report that change is accepted.
		/// </summary>
		private Boolean Master_GetIsAceitaTroco()
		{
			return true;
		}
		private FinanceiroFormaPagamentoVO GetFormaPagamentoPadrao(EmpresaVO empresa)
		{
			// Returns the company's card payment form only when its means of payment has Cartao
			// set. A missing preference, or one whose means is not card, gives null.
			FinanceiroFormaPagamentoVO formaPagamento = PreferenciaEmpresaFinanceiroBusiness.GetFormaPagamentoCartao(empresa);
			
			// Valida se é meio de pagamento cartão
			return (formaPagamento?.MeioPagamento.Cartao ?? false) ? formaPagamento : null;
		}

		/// <summary>
		/// The new instance is never stored or saved. It only gives each lambda a typed target, so
		/// every entry names a property path such as RedeCartao.Descricao. Unlike the save list,
		/// this one covers the TEF and credit flags and the Id and Descricao of the network and
		/// brand.
		/// </summary>
		private ICollection<Expression<Func<Object>>> Master_GetAtendimentoFaturamentoExpressionList()
		{
			AtendimentoFaturamentoVO atendimentoFaturamento = new AtendimentoFaturamentoVO();

			return ExpressionList.New<Object>
				(
					// AtendimentoFaturamentoVO
					() => atendimentoFaturamento.IsTEF,
					() => atendimentoFaturamento.IsCredito,
					() => atendimentoFaturamento.NumeroAutorizacao,
					() => atendimentoFaturamento.NumeroDoc,
					() => atendimentoFaturamento.RedeCartao.Id,
					() => atendimentoFaturamento.RedeCartao.Descricao,
					() => atendimentoFaturamento.BandeiraCartao.Id,
					() => atendimentoFaturamento.BandeiraCartao.Descricao
				);
		}

		/// <summary>
		/// Save list: whole RedeCartao and BandeiraCartao references plus the two text fields.
		/// IsTEF and IsCredito are not in it.
		/// </summary>
		private ICollection<Expression<Func<Object>>> Master_GetAtendimentoFaturamentoExpressionListToSave()
		{
			AtendimentoFaturamentoVO atendimentoFaturamento = new AtendimentoFaturamentoVO();

			return ExpressionList.New<Object>
				(
					// AtendimentoFaturamentoVO
					() => atendimentoFaturamento.NumeroAutorizacao,
					() => atendimentoFaturamento.NumeroDoc,
					() => atendimentoFaturamento.RedeCartao,
					() => atendimentoFaturamento.BandeiraCartao
				);
		}

		/// <summary>
		/// Turns each field on again before filling it. Any exception is shown as an application
		/// error instead of propagating.
		/// </summary>
		protected void FillControls(AtendimentoFaturamentoVO atendimentoFaturamento) 
		{
			try
			{
				// QUEBRA E REPREENCHE ENTIDADE PARCIAL WS (NECESSÁRIO TERMO EM TOGGLE)
				FinanceiroRedeCartaoVO rede = new FinanceiroRedeCartaoVO();
				txtRedeCartao.Disabled = false;
				// FillEntity gets the stored network together with an Id/Descricao path list, so
				// the lookup is given an entity built from those two values.
				txtRedeCartao.SearchEntity(EntityUtils.FillEntity<FinanceiroRedeCartaoVO>(atendimentoFaturamento.RedeCartao, ExpressionList.New<Object>(() => rede.Id, () => rede.Descricao)));

				// QUEBRA E REPREENCHE ENTIDADE PARCIAL WS (NECESSÁRIO TERMO EM TOGGLE)
				FinanceiroBandeiraCartaoVO bandeira = new FinanceiroBandeiraCartaoVO();
				txtBandeiraCartao.Disabled = false;
				// A billing without a brand passes null, so the brand lookup is cleared instead of
				// being rebuilt.
				txtBandeiraCartao.SearchEntity(atendimentoFaturamento.BandeiraCartao == null ? null : EntityUtils.FillEntity<FinanceiroBandeiraCartaoVO>(atendimentoFaturamento.BandeiraCartao, ExpressionList.New<Object>(() => bandeira.Id, () => bandeira.Descricao)));

				// NumeroAutorizacao
				txtAutorizacao.Disabled = false;
				txtAutorizacao.SetTextValue(atendimentoFaturamento.NumeroAutorizacao);
				
				// NumeroDoc
				txtNumeroDoc.Disabled = false;
				txtNumeroDoc.SetTextValue(atendimentoFaturamento.NumeroDoc);
			}		
			catch (Exception ex) 
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}
		
		/// <summary>
		/// Returns true only after both checks pass. A failure moves focus to the network field and
		/// throws an exception carrying the message for the user.
		/// </summary>
		private Boolean ValidateForm()
		{
			FinanceiroRedeCartaoVO redeCartaoInstance = new FinanceiroRedeCartaoVO();
			// Asks the lookup for the selected network with its Inativo flag, which the second
			// check reads.
			FinanceiroRedeCartaoVO redeCartao = txtRedeCartao.GetEntity<FinanceiroRedeCartaoVO>(ExpressionList.New<Object>(() => redeCartaoInstance.Inativo));
			
			// Valida se há rede de cartão preenchida
			if(redeCartao == null)
			{
				txtRedeCartao.Focus();
				throw new Exception("É necessário selecionar a rede do cartão.");
			}
			if(redeCartao.Inativo)
			{
				txtRedeCartao.Focus();
				throw new Exception("Rede de cartão Inativa.");
			}

			return true;
		}

		/// <summary>
		/// Both lookups filter out inactive records, open their registration page maximized, and
		/// share the common trigger-click and special-key handlers. The master's payment-form
		/// lookup is filtered to card means, and the data panel gets a card title.
		/// </summary>
		protected void PrepareControls()
		{
			try 
			{
				// AtendimentoFaturamentoVO
				// FinanceiroRedeCartaoVO
				FinanceiroRedeCartaoVO rede = new FinanceiroRedeCartaoVO();
				txtRedeCartao.SetDataColumn(() => rede);
				txtRedeCartao.DefaultTextControl = txtRedeCartaoDescricao;
				txtRedeCartao.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroRedeCartao.aspx";				
				txtRedeCartao.AddPreFilter(() => rede.Inativo == false);
				txtRedeCartao.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
				txtRedeCartao.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
				txtRedeCartao.IsConsultaMaximized = true;

				// FinanceiroBandeiraCartaoVO
				FinanceiroBandeiraCartaoVO bandeira = new FinanceiroBandeiraCartaoVO();
				txtBandeiraCartao.SetDataColumn(() => bandeira);
				txtBandeiraCartao.DefaultTextControl = txtBandeiraCartaoDescricao;
				txtBandeiraCartao.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroBandeiraCartao.aspx";				
				txtBandeiraCartao.AddPreFilter(() => bandeira.Inativo == false);
				txtBandeiraCartao.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
				txtBandeiraCartao.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
				txtBandeiraCartao.IsConsultaMaximized = true;

				// Configura o controle para sempre pesquisar pelo meio de pagamento cartão
				FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();
				this.Master.TxtFormaPagamento.AddPreFilter(() => formaPagamento.MeioPagamento.Cartao, true);

				this.Master.PnlDados.Title = "Cartão";
			}
			catch (Exception ex) 
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// Runs when the master posts the billing. It copies the lookups and text fields onto the
		/// billing, marks it as card, and always returns true.
		/// </summary>
		private Boolean GridBoletoParcelas_Confirmar(IEntityManager em, AtendimentoFaturamentoVO atendimentoFaturamento, List<AtendimentoFaturamentoParcelaVO> parcelaList)
		{			
			atendimentoFaturamento.RedeCartao = txtRedeCartao.GetEntity<FinanceiroRedeCartaoVO>();
			atendimentoFaturamento.BandeiraCartao = txtBandeiraCartao.GetEntity<FinanceiroBandeiraCartaoVO>();
			atendimentoFaturamento.NumeroAutorizacao = txtAutorizacao.Text;
			atendimentoFaturamento.NumeroDoc = txtNumeroDoc.Text;
			atendimentoFaturamento.Tipo = FaturamentoTipoEnum.Cartao;
			
			foreach(AtendimentoFaturamentoParcelaVO parcela in parcelaList)
			{
				// Each parcel gets the billing's type. IsCredito is set again on every pass, so
				// the last parcel in the list decides it, and an empty list leaves it unchanged.
				// Example: issued on the 1st and due on the 31st gives 30 days, which is over 5,
				// so it is credit. Due on the 6th gives exactly 5, which is not. TimeSpan.Days
				// drops partial days.
				parcela.Tipo = atendimentoFaturamento.Tipo;

				//caso o número de dias de emissão até o vencimento for maior que 5 dias, então é uma venda no crédito
				if((parcela.Vencimento - parcela.Emissao).Days > 5)
				{
					atendimentoFaturamento.IsCredito = true;
				}
				else
				{
					atendimentoFaturamento.IsCredito = false;
				}
			}

			return true;
		}

		#region Propriedades

        /// <summary>
        /// Casts the page's master, so hosting this page under any other master type throws
        /// InvalidCastException.
        /// </summary>
        public WMAtendimentoFaturamentoDocumento Master
        {
			get { return (WMAtendimentoFaturamentoDocumento)this.Page.Master; }
        }

		#endregion
	}
}
