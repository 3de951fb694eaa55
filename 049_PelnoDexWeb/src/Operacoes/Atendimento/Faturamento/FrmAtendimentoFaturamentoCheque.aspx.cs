/*
 * Collects the cheque details for an attendance billing through the same billing master. Besides
 * the shared callbacks, it adds a cheque-number column to the parcels grid and keeps one textbox
 * in step with the selected parcel: selecting a row loads that parcel's cheque number, and the
 * alter action writes it back. After a parcel simulation the first row is selected. Confirming
 * copies the bank and issuer data onto the billing and requires a cheque number on every parcel.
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
	using PelnoDex.Business.Enums;
	using PelnoDex.Business.Operacoes.Financeiro;
	using PelnoDex.Business.Preferencias.Empresa.Cadastro;
	using PelnoDex.Business.Preferencias.Empresa.Financeiro;
	using PelnoDex.Domain.Entities.Cadastro.Financeiro;
	using PelnoDex.Domain.Entities.Cadastro.Tabelas;
	using PelnoDex.Domain.Entities.Operacao.Atendimento;
	using PelnoDex.Domain.Enums.Financeiro;
	using PelnoDex.Web.Operacoes.Atendimento.Faturamento.Master.Pages;
	using PelnoDex.Web.UI.Entity.Controls;
	using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
	using PelnoDex.Web.UI.Entity.Controls.Utils;
	using PelnoDex.Web.UI.Entity.Extensions;
	using PelnoDex.Web.UI.Rendering;
	using PelnoDex.Web.Gui.Web.Pages;


    /// <summary>
    ///		Summary description for FrmAtendimentoFaturamentoCheque.
    /// </summary>
    public class FrmAtendimentoFaturamentoCheque : WPGenerica
	{
		protected PPanel PPanel1;
		protected Ext.Net.CompositeField cpfBanco;
		protected PEntitySearchField txtBanco;
		protected PTextBox txtBancoDescricao;
		protected PTextBox txtAgencia;
		protected PTextBox txtConta;
		protected PTextBox txtEmitente;
		protected PTextBox txtEmitenteCnpjCpf;
		protected PTextBox txtFone;
		protected PTextBox txtValorParcela;
		protected PTextBox txtNumeroCheque;

		protected override void Page_Load(Object sender, EventArgs e)
		{
			base.Page_Load(sender, e);
			this.Master.TxtValorParcela = txtValorParcela;
			this.Master.PrepareControls += PrepareControls;
			this.Master.LancarFaturamento += GridBoletoParcelas_Confirmar;
			this.Master.OnValidateForm += ValidateForm;
			this.Master.AlterarParcelaClick += AlterarParcelaClick;
			this.Master.GridParcelasRowSelect += GridParcelasRowSelect;
			this.Master.OnAfterSimularParcelas = OnAfterSimularParcelas;
			this.Master.OnLoadGrid += OnLoadGrid;
			this.Master.FillControls += FillControls;
			this.Master.GetAtendimentoFaturamentoExpressionList = Master_GetAtendimentoFaturamentoExpressionList;
			this.Master.GetAtendimentoFaturamentoParcelaExpressionList = Master_GetAtendimentoFaturamentoParcelaExpressionList;
			this.Master.GetIsAceitaTroco = Master_GetIsAceitaTroco;
			this.Master.GetFormaPagamentoPadrao = GetFormaPagamentoPadrao;
		}

		/// <summary>
		/// Starts the user on the first simulated parcel, since the cheque-number box edits
		/// whichever row is selected.
		/// </summary>
		private void OnAfterSimularParcelas(List<ParcelaGeneric> parcelaList)
		{
			// Exibe e seleciona a primeira parcela
			this.Master.GridParcelas.RowSelModel.SelectFirstRow();
		}

		/// <summary>
		/// Cheque billings always report that change is accepted.
		/// </summary>
		private Boolean Master_GetIsAceitaTroco()
		{
			return true;
		}
		private FinanceiroFormaPagamentoVO GetFormaPagamentoPadrao(EmpresaVO empresa)
		{
			// Returns the company's cheque payment form only when its means of payment Id equals
			// the integer value of MeioPagamentoEnum.Cheque. A null preference makes the
			// comparison false, so the method returns null.
			FinanceiroFormaPagamentoVO formaPagamento = PreferenciaEmpresaFinanceiroBusiness.GetFormaPagamentoCheque(empresa);
			if(formaPagamento?.MeioPagamento.Id == ConvertibleUtils.ToInteger(MeioPagamentoEnum.Cheque))
			{
				return formaPagamento;
			}
			return null;
		}

		/// <summary>
		/// Reloads only the billing-level bank and issuer fields. Cheque numbers live on each
		/// parcel and come through the grid selection. Errors are shown instead of thrown.
		/// </summary>
		protected void FillControls(AtendimentoFaturamentoVO atendimentoFaturamento) 
		{
			try
			{				
				// FinanceiroBancoVo
				txtBanco.SetTextValue(atendimentoFaturamento.Banco);

				// PTextBox txtAgencia
				txtAgencia.SetTextValue(atendimentoFaturamento.Agencia);
				
				// PTextBox txtConta
				txtConta.SetTextValue(atendimentoFaturamento.NumeroConta);

				// PTextBox txtEmitente
				txtEmitente.SetTextValue(atendimentoFaturamento.Emitente);
				
				// PTextBox txtCpfCnpjEmitente
				txtEmitenteCnpjCpf.SetTextValue(atendimentoFaturamento.CpfCnpjEmitente);

				// PTextBox txtFone
				txtFone.SetTextValue(atendimentoFaturamento.Fone);
            }		
			catch (Exception ex) 
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// Adds a NumeroCheque column, drawn as plain text, to the master's parcel grid.
		/// </summary>
		private void OnLoadGrid(UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments.LoadGridEventArgs args)
		{
			AtendimentoFaturamentoParcelaVO entityInstance = new AtendimentoFaturamentoParcelaVO();

			ControlUtils.AddColumn(args.Configure, () => entityInstance.NumeroCheque, new ColumnMetaData { Renderer = new TextRenderer() });
		}

		/// <summary>
		/// Billing properties the master loads for this page, using a throwaway instance as the
		/// lambda target. The bank is limited to its Id and Descricao.
		/// </summary>
		private ICollection<Expression<Func<Object>>> Master_GetAtendimentoFaturamentoExpressionList()
		{
			AtendimentoFaturamentoVO atendimentoFaturamento = new AtendimentoFaturamentoVO();

			return ExpressionList.New<Object>
				(
					// AtendimentoFaturamentoVO
					() => atendimentoFaturamento.NumeroConta,
					() => atendimentoFaturamento.Agencia,
					() => atendimentoFaturamento.Banco.Id,
					() => atendimentoFaturamento.Banco.Descricao,
					() => atendimentoFaturamento.Emitente,
					() => atendimentoFaturamento.CpfCnpjEmitente,
					() => atendimentoFaturamento.Fone
				);
		}
		/// <summary>
		/// Adds the per-parcel cheque number to the parcel properties the master handles.
		/// </summary>
		private ICollection<Expression<Func<Object>>> Master_GetAtendimentoFaturamentoParcelaExpressionList()
		{
			AtendimentoFaturamentoParcelaVO atendimentoFaturamentoParcela = new AtendimentoFaturamentoParcelaVO();

			return ExpressionList.New<object>
				(
					// AtendimentoFaturamentoParcelaVO
					() => atendimentoFaturamentoParcela.NumeroCheque
				);
		}
		/// <summary>
		/// Writes the shared textbox into the parcel being changed. Together with
		/// GridParcelasRowSelect, one box edits many parcels.
		/// </summary>
		private void AlterarParcelaClick(AtendimentoFaturamentoParcelaVO parcela)
		{
			parcela.NumeroCheque = txtNumeroCheque.Text;
		}
		private void GridParcelasRowSelect(AtendimentoFaturamentoParcelaVO parcela)
		{
			txtNumeroCheque.Text = parcela.NumeroCheque;
		}

		/// <summary>
		/// Only the bank is required. When it is missing, focus moves to it and an exception
		/// carries the message.
		/// </summary>
		private Boolean ValidateForm()
		{
			FinanceiroBancoVO banco = txtBanco.GetEntity<FinanceiroBancoVO>();
			
			// Valida se há banco preenchido
			if(banco == null)
			{
				txtBanco.Focus();
				throw new Exception("É necessário selecionar um banco.");
			}

			return true;
		}

		/// <summary>
		/// Filters the master's payment-form lookup to the cheque means, wires the bank lookup to
		/// its registration page and the shared event handlers, and shows the parcel-info panel,
		/// which the card page leaves alone.
		/// </summary>
		protected void PrepareControls()
		{
			try 
			{
				// Configura o controle para sempre pesquisar pelo meio de pagamento de cheque
				FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();
				this.Master.TxtFormaPagamento.AddPreFilter(() => formaPagamento.MeioPagamento.Id, MeioPagamentoEnum.Cheque);
				
				// AtendimentoFaturamentoVO				
				// FinanceiroBancoVO
				FinanceiroBancoVO banco = new FinanceiroBancoVO();
				txtBanco.SetDataColumn(() => banco);
				txtBanco.DefaultTextControl = txtBancoDescricao;
				txtBanco.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroBanco.aspx";
				txtBanco.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
				txtBanco.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
				
				this.Master.PnlDados.Title = "Cheque";
				this.Master.PnlInfoParcelas.Hidden = false;
			}
			catch (Exception ex) 
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// Header fields are written before the parcel loop runs, so a failed parcel throws after
		/// the billing has already been changed.
		/// </summary>
		private Boolean GridBoletoParcelas_Confirmar(IEntityManager em, AtendimentoFaturamentoVO atendimentoFaturamento, List<AtendimentoFaturamentoParcelaVO> parcelaList)
		{
			atendimentoFaturamento.Banco = txtBanco.GetEntity<FinanceiroBancoVO>();
			atendimentoFaturamento.Agencia = txtAgencia.Text;
			atendimentoFaturamento.NumeroConta = txtConta.Text;
			atendimentoFaturamento.Emitente = txtEmitente.Text;
			atendimentoFaturamento.CpfCnpjEmitente = txtEmitenteCnpjCpf.Text;
			atendimentoFaturamento.Fone = txtFone.Text;
			atendimentoFaturamento.Tipo = FaturamentoTipoEnum.Cheque;

			foreach(AtendimentoFaturamentoParcelaVO parcela in parcelaList)
			{
				// Stops at the first parcel with an empty cheque number, moving the selection to
				// the first row before throwing. Earlier parcels have already had Tipo set.
				if (StringUtils.IsEmpty(parcela.NumeroCheque))
				{
					this.Master.GridParcelas.RowSelModel.SelectFirstRow();
					throw new Exception("O número de todos os cheques devem ser preenchidos.");
				}

				parcela.Tipo = atendimentoFaturamento.Tipo;
			}

			return true;
		}

		#region Propriedades

        /// <summary>
        /// Same cast as on the card page: any other master type throws InvalidCastException.
        /// </summary>
        public WMAtendimentoFaturamentoDocumento Master
        {
			get { return (WMAtendimentoFaturamentoDocumento)this.Page.Master; }
        }

		#endregion
	}
}
