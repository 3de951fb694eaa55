/*
 * Runs a web form that bills a service record (atendimento) in instalments and works out any
 * surcharge tied to the chosen payment form. Picking a payment form or leaving a value field loads
 * the company's discount and surcharge rates. It then checks the atendimento's own adjustments and
 * writes the allowed value, ceiling and resulting value into hidden fields and the label.
 * Simulating validates the form and fills an unpersisted grid with generated instalments, which
 * the user can edit one by one while the remaining ones rebalance. Confirming clears and re-runs
 * the supervisor liberation checks. VerificarLiberacoes and LiberacaoAceita hold the validation
 * and the transactional save, which creates a new faturamento or confirms an existing one. Owner
 * pages extend loading, validation and saving through the public delegates and events.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Base.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.UserControls.Generic;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Master.Pages;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace PelnoDex.Web.Operacoes.Atendimento.Faturamento.Master.Pages {
	/// <summary>
	/// When AtendimentoFaturamentoPrimaryKey is null the page creates a new faturamento. When it is
	/// set, the page shows that record read-only and saving only confirms it.
	/// </summary>
	public class WMAtendimentoFaturamentoDocumento : WMGenericClass {
		/// <summary>
		/// Extra columns appended to the default column list when AfterLoadGrid loads an existing
		/// faturamento.
		/// </summary>
		public System.Func<ICollection<System.Linq.Expressions.Expression<System.Func<object>>>> GetAtendimentoFaturamentoExpressionList;
		/// <summary>
		/// Extra columns appended to the fixed parcel columns (Id, Valor, Tipo, Emissao,
		/// Vencimento) when existing instalments are loaded.
		/// </summary>
		public System.Func<ICollection<System.Linq.Expressions.Expression<System.Func<object>>>> GetAtendimentoFaturamentoParcelaExpressionList;
		/// <summary>
		/// Extra columns saved together with IsConfirmado when an existing faturamento is
		/// confirmed.
		/// </summary>
		public System.Func<ICollection<System.Linq.Expressions.Expression<System.Func<object>>>> GetAtendimentoFaturamentoExpressionListToSave;
		public System.Func<EmpresaVO, FinanceiroFormaPagamentoVO> GetFormaPagamentoPadrao;
		/// <summary>
		/// When this returns true, HandleValidateForm lets the resulting value exceed the computed
		/// ceiling, which allows change to be given. A null delegate counts as false.
		/// </summary>
		public System.Func<bool> GetIsAceitaTroco;
		/// <summary>
		/// Receives the raw generated instalments after SimularParcelas has added them to the grid.
		/// </summary>
		public System.Action<List<ParcelaGeneric>> OnAfterSimularParcelas;

		protected PHidden hiddenValorMaximo;
		protected PHidden hiddenDescontoValor;
		protected PHidden hiddenDescontoPercentual;
		protected PHidden hiddenAcrescimoValor;
		protected PHidden hiddenAcrescimoPercentual;
		protected PHidden HiddenPreFilters;
		protected Viewport Viewport1;
		protected PPanel pnlPrincipal;
		protected Toolbar Toolbar1;
		protected PButton btnConfirmar;
		protected PButton btnVoltar;
		protected BorderLayout BorderLayout1;
		protected PTextBox txtValor;
		protected CompositeField cpfFormaPagamento;
		public PEntitySearchField TxtFormaPagamento;
		protected PTextBox txtFormaPagamentoDescricao;
		protected PTextBox txtParcelas;
		protected PDateBox txtDataPrimeiroVencimento;
		protected PPanel PanelCamposAdicionais;
		protected System.Web.UI.WebControls.ContentPlaceHolder contentInsertCamposAdicionais;
		protected PLabel lblValorResultante;
		protected PHidden hiddenValorResultante;
		protected PFormButton btnSimular;
		protected PPanel PnlParcelas;
		public UcGridUnpersistent GridParcelas;
		public PPanel PnlInfoParcelas;
		public PDateBox txtDataVencimentoParcela;
		protected System.Web.UI.WebControls.ContentPlaceHolder contentAlterarGrid;
		protected PHidden hiddenLiberacaoKeys;
		protected PHidden hiddenLiberacaoPreFilters;

		public String AtendimentoPrimaryKey { get; set; }
		public String AtendimentoFaturamentoPrimaryKey { get; set; }
		public String PreVendaPrimaryKey { get; set; }
		public Boolean IsConfirmar { get; set; }
		public Boolean IsConsultar { get; set; }
		public Boolean IsPagamentoParcial { get; set; }
		public String ParentButton { get; set; }
		public FinanceiroFormaPagamentoVO FormaPagamento { get; set; }
		public NameValueCollection Parametros { get; set; }
		public PFormButton BtnAlterar { get; set; }
		public PTextBox TxtValorParcela { get; set; }
		public System.Action<AtendimentoFaturamentoVO> LoadAtendimentoFaturamentoChild { get; set; }

		protected PelnoDex.Web.Gui.Controls.Operacao.Supervisao.UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }

		/// <summary>
		/// Stored as PT-BR formatted text in a hidden field, and read back by parsing with the same
		/// convention. It is the ceiling for the entered value and includes any surcharge applied.
		/// </summary>
		public decimal ValorMaximo {
			get { return ConvertibleUtils.ToDecimalPTBR(FormaterUtils.FormatString(this.hiddenValorMaximo.StatelessValue)); }
			set { this.hiddenValorMaximo.StatelessValue = FormaterUtils.FormatDecimalPTBR(value); }
		}

		/// <summary>
		/// The amount still open before any surcharge. AplicarValor* clamps to it and uses it as
		/// the fallback value, and HandleValidateForm compares ValorMaximo with it to tell whether
		/// a surcharge is in effect.
		/// </summary>
		public decimal ValorRestanteOriginal { get; set; }

		public decimal DescontoValor {
			get { return ConvertibleUtils.ToDecimalPTBR(FormaterUtils.FormatString(this.hiddenDescontoValor.StatelessValue)); }
			set { this.hiddenDescontoValor.StatelessValue = FormaterUtils.FormatDecimalPTBR(value); }
		}

		public decimal DescontoPercentual {
			get { return ConvertibleUtils.ToDecimalPTBR(FormaterUtils.FormatString(this.hiddenDescontoPercentual.StatelessValue)); }
			set { this.hiddenDescontoPercentual.StatelessValue = FormaterUtils.FormatDecimalPTBR(value); }
		}

		public decimal AcrescimoValor {
			get { return ConvertibleUtils.ToDecimalPTBR(FormaterUtils.FormatString(this.hiddenAcrescimoValor.StatelessValue)); }
			set { this.hiddenAcrescimoValor.StatelessValue = FormaterUtils.FormatDecimalPTBR(value); }
		}

		/// <summary>
		/// Nonzero only after AplicarValorAcrescimo or a reload of an existing faturamento.
		/// SetValorResultante reads it to decide whether to append the percentage to the label.
		/// </summary>
		public decimal AcrescimoPercentual {
			get { return ConvertibleUtils.ToDecimalPTBR(FormaterUtils.FormatString(this.hiddenAcrescimoPercentual.StatelessValue)); }
			set { this.hiddenAcrescimoPercentual.StatelessValue = FormaterUtils.FormatDecimalPTBR(value); }
		}

		#region Eventos

		public event System.Action<AtendimentoFaturamentoVO> FillControls;
		public event System.Action PrepareControls;
		public event System.Action<AtendimentoFaturamentoParcelaVO> GridParcelasRowSelect;
		/// <summary>
		/// Raised only after all built-in checks in HandleValidateForm pass, so subscribers can add
		/// page-specific rules by throwing.
		/// </summary>
		public event System.Func<bool> OnValidateForm;
		public event System.Action<AtendimentoFaturamentoParcelaVO> AlterarParcelaClick;
		/// <summary>
		/// Invoked inside the open transaction with its manager, before the faturamento is saved,
		/// so work done through that manager commits or rolls back together with the faturamento.
		/// </summary>
		public event System.Func<IEntityManager, AtendimentoFaturamentoVO, List<AtendimentoFaturamentoParcelaVO>, bool> LancarFaturamento;
		public event LoadGridEventHandler OnLoadGrid;

		#endregion

		#region EventHandlers

		/// <summary>
		/// Recomputes the surcharge whenever a value field loses focus. Errors are shown to the
		/// user instead of propagating.
		/// </summary>
		private void AtualizarValoresDosCampos_Blur(object sender, DirectEventArgs e) {
			try {
				AtualizarValoresComDescontoEAcrescimo();
			} catch (Exception ex) {
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// Uses the payment form's key only, because VerificarDescontoEAcrescimo needs just its Id
		/// to look up the company-specific rates.
		/// </summary>
		private void AtualizarValoresComDescontoEAcrescimo() {
			var atendimento = this.GetAtendimento();

			var formaPagamento = this.TxtFormaPagamento.GetEntityOnlyWithKeys<FinanceiroFormaPagamentoVO>();
			var quantidadeParcelas = txtParcelas.GetIntegerValue();

			VerificarDescontoEAcrescimo(atendimento, formaPagamento, quantidadeParcelas);
		}

		/// <summary>
		/// When the payment form uses a maximum number of parcels, the user types the count.
		/// Otherwise the count is fixed from the form and the field is locked.
		/// </summary>
		private void TxtFormaPagamento_SearchComplete(IEntity formaPagamentoSearched) {
			try {
				var formaPagamento = (FinanceiroFormaPagamentoVO)formaPagamentoSearched;
				if (formaPagamento == null)
					return;

				if (formaPagamento.UsaMaxParcelas) {
					this.txtParcelas.Disabled = false;
					this.txtParcelas.Focus();
				} else {
					this.txtParcelas.Disabled = true;
					this.txtParcelas.Text = FormaterUtils.FormatInteger(formaPagamento.QuantidadeParcelas);
					this.txtDataPrimeiroVencimento.Focus();
				}

				// A count of zero is passed as null before conversion, so an empty or zero field
				// reaches the surcharge calculation the same way.
				int? quantidadeParcelas = txtParcelas.GetIntegerValue();
				if (quantidadeParcelas == 0) {
					quantidadeParcelas = null;
				}
				var atendimento = this.GetAtendimento();

				this.VerificarDescontoEAcrescimo(atendimento, formaPagamento, ConvertibleUtils.ToInteger(quantidadeParcelas));
			} catch (Exception ex) {
				// Clearing the search field on any failure, including the discount and surcharge
				// rule violations, keeps a rejected payment form from staying selected.
				this.TxtFormaPagamento.Clear();

				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// Builds a key-only AtendimentoVO marked as loaded without querying it.
		/// GetAtendimentoComValoresCarregador later loads the adjustment columns.
		/// </summary>
		private AtendimentoVO GetAtendimento() {
			var atendimento = new AtendimentoVO();
			atendimento.SetPrimaryKey(this.AtendimentoPrimaryKey);
			atendimento.MakeLoaded();
			return atendimento;
		}

		/// <summary>
		/// Enforces the adjustment rules in order. If the company rates yield both a discount and a
		/// surcharge, it throws. Any discount throws as well. A surcharge is refused when the
		/// atendimento already has a discount, a surcharge or other expenses, or when another
		/// faturamento already carries one. With no adjustment, the plain values are restored.
		/// </summary>
		private void VerificarDescontoEAcrescimo(AtendimentoVO atendimento, FinanceiroFormaPagamentoVO formaPagamento, int quantidadeParcelas) {
			var valorInserido = this.GetValorInserido();

			var formaPagamentoEmpresa = GetFormaPagamentoEmpresaDescontoEAcrescimo(atendimento.Empresa, formaPagamento);

			var descontoPercentual = ConvertibleUtils.ToDecimal(formaPagamentoEmpresa?.DescontoPercentual);

			var acrescimoPercentual = ConvertibleUtils.ToDecimal(formaPagamentoEmpresa?.AcrescimoPercentual);
			var acrescimoPorParcelaPercentual = ConvertibleUtils.ToDecimal(formaPagamentoEmpresa?.AcrescimoPorParcelaPercentual);

			var descontoValor = FinanceiroBusiness.GetFormaPagamentoDesconto(descontoPercentual);
			var acrescimoValor = FinanceiroBusiness.GetFormaPagamentoAcrescimo(quantidadeParcelas, acrescimoPercentual, acrescimoPorParcelaPercentual);

			var existeDesconto = descontoValor > 0;
			var existeAcrescimo = acrescimoValor > 0;

			if (existeDesconto && existeAcrescimo) {
				throw new Exception("Não é possível utilizar uma forma de pagamento com desconto e acréscimo ao mesmo tempo.");
			}

			// Reloaded only after the discount and surcharge conflict check, and only the
			// adjustment totals that the surcharge rules below need.
			atendimento = GetAtendimentoComValoresCarregador(atendimento);

			if (existeDesconto) {
				throw new Exception("Ainda não é possível utilizar desconto em formas de pagamento.");
			} else if (existeAcrescimo) {
				if (atendimento.DescontoValor > 0) {
					throw new Exception("Não é possível utilizar uma forma de pagamento com acréscimo em um atendimento que já tem desconto.");
				}

				if (atendimento.AcrescimoValor > 0) {
					throw new Exception("Não é possível utilizar uma forma de pagamento com acréscimo em um atendimento que já tem acréscimo.");
				}

				if (atendimento.OutrasDespesasValor > 0) {
					throw new Exception("Não é possível utilizar uma forma de pagamento com acréscimo em um atendimento que já tem outras despesas.");
				}

				// The current faturamento key is passed so the record being edited is not counted
				// against itself.
				var existeFaturamentoComAcrescimo = UcAtendimentoFaturamento.ExisteFaturamentoComAcrescimo(atendimento, this.AtendimentoFaturamentoPrimaryKey);

				if (existeFaturamentoComAcrescimo) {
					throw new Exception("Já existe algum faturamento lançado com acréscimo.");
				}

				this.AplicarValorAcrescimo(valorInserido, acrescimoValor);
			} else {
				this.AplicarValorSemAcrescimo(valorInserido);
			}
		}

		/// <summary>
		/// Clears every adjustment and resets the ceiling to the open amount. An empty or
		/// non-positive entry falls back to the full open amount.
		/// </summary>
		private void AplicarValorSemAcrescimo(decimal valorInserido) {
			if (valorInserido <= 0) {
				valorInserido = this.ValorRestanteOriginal;
			}

			this.DescontoPercentual = 0;
			this.DescontoValor = 0;

			this.AcrescimoPercentual = 0;
			this.AcrescimoValor = 0;

			this.ValorMaximo = this.ValorRestanteOriginal;

			this.SetValorInserido(valorInserido);
			this.SetValorResultante(valorInserido);
		}

		/// <summary>
		/// The rate from FinanceiroBusiness is applied as a percentage of the entered value, and
		/// the same value is stored in AcrescimoPercentual. Example with 200 open and a rate of 5:
		/// an entry of 250 is clamped to 200, giving a surcharge of 10, a ceiling of 210 and a
		/// result of 210. An entry of 100 gives 5, 205 and 105.
		/// </summary>
		private void AplicarValorAcrescimo(decimal valorInserido, decimal acrescimoPercentual) {
			if (valorInserido <= 0) {
				valorInserido = this.ValorRestanteOriginal;
			}

			if (valorInserido > this.ValorRestanteOriginal) {
				valorInserido = this.ValorRestanteOriginal;
			}

			// The surcharge is computed on the clamped entered value, not on the open amount, and
			// rounded to cents.
			var acrescimoValor = MathUtils.RoundD((valorInserido * (acrescimoPercentual / 100)), 2);

			this.DescontoPercentual = 0;
			this.DescontoValor = 0;

			this.AcrescimoPercentual = acrescimoPercentual;
			this.AcrescimoValor = acrescimoValor;

			// The ceiling adds this entry's surcharge to the full open amount, so the user may
			// raise the value up to the open amount plus the surcharge.
			var valorComAcrescimo = MathUtils.RoundD(this.ValorRestanteOriginal + acrescimoValor, 2);
			var valorResultante = MathUtils.RoundD(valorInserido + acrescimoValor, 2);

			this.ValorMaximo = valorComAcrescimo;

			this.SetValorInserido(valorInserido);
			this.SetValorResultante(valorResultante);
		}

		private void SetValorInserido(decimal value) {
			this.txtValor.SetTextValue(value);
		}

		private decimal GetValorInserido() {
			return this.txtValor.GetDecimalValue(null);
		}

		/// <summary>
		/// The label shows the value plus a "(+x%)" suffix when a surcharge is set. The hidden
		/// field keeps only the formatted number, which is what GetValorResultante parses.
		/// </summary>
		private void SetValorResultante(decimal value) {
			var valorResultanteFormatado = FormaterUtils.FormatDecimalPTBR(value);
			this.lblValorResultante.Text = valorResultanteFormatado;

			if (this.AcrescimoPercentual > 0) {
				this.lblValorResultante.Text += string.Format(" (+{0:0.00}%)", AcrescimoPercentual);
			}

			this.hiddenValorResultante.StatelessValue = valorResultanteFormatado;
		}

		/// <summary>
		/// Parses the hidden field and returns 0 when parsing fails. Validation then rejects that 0
		/// as non-positive.
		/// </summary>
		private decimal GetValorResultante() {
			decimal valor;
			string valorString = FormaterUtils.FormatString(this.hiddenValorResultante.StatelessValue);
			decimal.TryParse(valorString, out valor);
			return valor;
		}

		/// <summary>
		/// Returns null when the company, the payment form or the matching company-specific
		/// configuration row is missing. Only the three rate columns are loaded.
		/// </summary>
		private FinanceiroFormaPagamentoEmpresaVO GetFormaPagamentoEmpresaDescontoEAcrescimo(EmpresaVO empresa, FinanceiroFormaPagamentoVO formaPagamento) {
			if (empresa == null)
				return null;

			if (formaPagamento == null)
				return null;

			var formaPagamentoEmpresa = new FinanceiroFormaPagamentoEmpresaVO();
			formaPagamentoEmpresa = EntityUtils.GetEntityByCriteria(
				formaPagamentoEmpresa,
				ExpressionList.New(
					() => formaPagamentoEmpresa.DescontoPercentual,
					() => formaPagamentoEmpresa.AcrescimoPercentual,
					() => formaPagamentoEmpresa.AcrescimoPorParcelaPercentual
				),
				DetachedCriteria.New(
					() => formaPagamentoEmpresa.FinanceiroFormaPagamento.Id == formaPagamento.Id,
					() => formaPagamentoEmpresa.Empresa.Id == empresa.Id
				)
			);

			if (formaPagamentoEmpresa != null) {
				return formaPagamentoEmpresa;
			}

			return null;
		}

		/// <summary>
		/// Loads only the discount, surcharge and other-expense totals of the atendimento, selected
		/// by its primary key.
		/// </summary>
		private AtendimentoVO GetAtendimentoComValoresCarregador(AtendimentoVO atendimento) {
			atendimento = atendimento.GetEntityByCriteria(
				ExpressionList.New(
					() => atendimento.AcrescimoProdutoValor,
					() => atendimento.AcrescimoServicoValor,
					() => atendimento.AcrescimoValor,
					() => atendimento.DescontoProdutoValor,
					() => atendimento.DescontoServicoValor,
					() => atendimento.DescontoValor,
					() => atendimento.OutrasDespesasProdutoValor,
					() => atendimento.OutrasDespesasServicoValor,
					() => atendimento.OutrasDespesasValor
				), DetachedCriteria.NewFromKeys(atendimento, atendimento.PrimaryKey)
			);

			return atendimento;
		}

		/// <summary>
		/// Spreads the surcharge across service and product items and saves the new atendimento
		/// totals. Nothing happens when AcrescimoValor is zero.
		/// </summary>
		private void AtualizarAcrescimoAtendimento(AtendimentoVO atendimento) {
			if (this.AcrescimoValor > 0) {
				var atendimentoItemServicoList = AtendimentoBusiness.GetAtendimentoServicoList(atendimento);
				var atendimentoItemProdutoList = AtendimentoBusiness.GetAtendimentoItemList(atendimento);

				// The service half is rounded to cents and the product half takes the remainder,
				// so the two always sum exactly to the total.
				var metadeAcrescimoValorServico = MathUtils.RoundD(this.AcrescimoValor / 2, 2);
				var metadeAcrescimoValorProduto = this.AcrescimoValor - metadeAcrescimoValorServico;

				var metadeAcrescimoPercentualServico = MathUtils.RoundD(this.AcrescimoPercentual / 2, 2);
				var metadeAcrescimoPercentualProduto = this.AcrescimoPercentual - metadeAcrescimoPercentualServico;

				// Só um item do grupo
				if (atendimentoItemProdutoList.Count > 0 && atendimentoItemServicoList.Count == 0) {
					metadeAcrescimoValorServico = 0;
					metadeAcrescimoValorProduto = this.AcrescimoValor;

					metadeAcrescimoPercentualServico = 0;
					metadeAcrescimoPercentualProduto = this.AcrescimoPercentual;
				} else if (atendimentoItemProdutoList.Count == 0 && atendimentoItemServicoList.Count > 0) {
					metadeAcrescimoValorServico = this.AcrescimoValor;
					metadeAcrescimoValorProduto = 0;

					metadeAcrescimoPercentualServico = this.AcrescimoPercentual;
					metadeAcrescimoPercentualProduto = 0;
				}

				AtendimentoBusiness.ExecutarLogicaAcrescimoFinalAtendimentoServico(atendimentoItemServicoList, metadeAcrescimoPercentualServico, metadeAcrescimoValorServico);
				AtendimentoBusiness.ExecutarLogicaAcrescimoFinalAtendimentoProduto(atendimentoItemProdutoList, metadeAcrescimoPercentualProduto, metadeAcrescimoValorProduto);

				AtendimentoBusiness.AtualizarESalvarTotaisAtendimento(atendimento);
			}
		}

		/// <summary>
		/// Applies a user edit to one simulated instalment and spreads the rest of the fixed total
		/// over the later instalments. Example with four instalments of 100 and the first set to
		/// 150: the difference is 250, each later one gets RoundDown(250/3) = 83.33, and the
		/// leftover 0.01 is added to the last one, giving 83.34.
		/// </summary>
		private void btnAlterar_Click(object sender, DirectEventArgs e) {
			try {
				if (this.GridParcelas.GetSelectedIndex < 0) {
					ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
					return;
				}

				// The selected grid id is reduced to its digits so it can be compared with the
				// formatted parcel number.
				string id = this.GridParcelas.GetSelectedId.OnlyNumericChars();
				var vencimento = this.txtDataVencimentoParcela.GetDateTime();
				if (!vencimento.HasValue) {
					throw new Exception("A data de vencimento não pode ser vazia.");
				}
				decimal valor = this.TxtValorParcela.GetDecimalValue(null);

				List<AtendimentoFaturamentoParcelaVO> parcelaList = this.GridParcelas.GetEntityList<AtendimentoFaturamentoParcelaVO>();

				decimal valorTotalParcela = parcelaList.Sum(parcela => parcela.Valor);
				// Rejects an edit when the earlier instalments plus the new value already exceed
				// the grand total. Example with three of 100: setting the second to 250 gives 100
				// + 250 = 350 > 300.
				decimal valorAcumuladoPrevioParcela = parcelaList.Where(x => x.Parcela < ConvertibleUtils.ToInteger(id)).Sum(parcela => parcela.Valor);
				valorAcumuladoPrevioParcela += valor;
				if (valorAcumuladoPrevioParcela > valorTotalParcela) {
					throw new Exception("O valor da parcela não pode exceder o total do montande lançado.");
				}

				Dictionary<string, AtendimentoFaturamentoParcelaVO> dictionaryParcela = new Dictionary<string, AtendimentoFaturamentoParcelaVO>();
				decimal diferenca = 0;
				decimal diferencaPorParcele = 0;
				decimal acumuladoParcela = 0;
				decimal novoTotalParcelaPorParcela = 0;

				// Stays null until the edited instalment is reached. Comparing a number with a
				// null int? is false, so instalments before the edited one are left untouched.
				int? parcelaId = null;
				int cont = 0;
				foreach (var parcela in parcelaList) {
					cont++;
					if (FormaterUtils.FormatInteger(parcela.Parcela) == id) {
						parcela.Valor = valor;
						parcela.Vencimento = vencimento.Value;

						parcelaId = parcela.Parcela;

						// The remainder is what is left of the total after the earlier instalments
						// (acumuladoParcela) and the new value. It is split evenly over the
						// instalments after this one, rounded down to cents.
						diferenca = valorTotalParcela - acumuladoParcela - valor;
						novoTotalParcelaPorParcela = diferenca;

						if (diferenca > 0) {
							diferencaPorParcele = MathUtils.RoundDown(diferenca / (parcelaList.Count - cont), 2);

							// A remainder that rounds down to zero per instalment would leave
							// later instalments with nothing, so the edit is rejected.
							if (diferencaPorParcele <= 0) {
								throw new Exception("Não é possível alterar para um valor que deixe outras parcelas com valor zero.");
							}
						}

						dictionaryParcela.AddOverride(FormaterUtils.FormatInteger(parcela.Parcela), parcela);
					}
					// Every later instalment gets the equal share, and each share is subtracted
					// from the running remainder so the leftover cents can be found.
					if (parcela.Parcela > parcelaId) {
						parcela.Valor = diferencaPorParcele;
						novoTotalParcelaPorParcela -= parcela.Valor;

						dictionaryParcela.AddOverride(FormaterUtils.FormatInteger(parcela.Parcela), parcela);
					}

					acumuladoParcela += parcela.Valor;
				}

				// Arredondamento.
				if (novoTotalParcelaPorParcela != 0) {
					var ultimaParcela = parcelaList.Last();
					ultimaParcela.Valor += novoTotalParcelaPorParcela;

					if (ultimaParcela.Valor <= 0) {
						throw new Exception("Não é possível alterar para um valor que deixe outras parcelas com valor zero.");
					}

					dictionaryParcela.AddOverride(FormaterUtils.FormatInteger(ultimaParcela.Parcela), ultimaParcela);
				}

				// The dictionary always holds the edited instalment under its id, so the handler
				// receives the updated row.
				if (this.AlterarParcelaClick != null) {
					this.AlterarParcelaClick.Invoke(dictionaryParcela[id]);
				}

				// Only changed rows are written back to the grid, keyed by their primary keys.
				foreach (var parcela in dictionaryParcela) {
					this.GridParcelas.UpdateGrid(parcela.Value.PrimaryKey, parcela.Value);
				}

				// After the edit the selection either ends and focus moves to confirm, or advances
				// to the next row with focus back on the due-date field, which allows edits to be
				// chained.
				if (this.GridParcelas.RowSelModel.SelectedIndex == GridParcelas.RowSelModel.SelectedRows.Count - 1) {
					this.GridParcelas.RowSelModel.DeselectRow(this.GridParcelas.RowSelModel.SelectedIndex);
					this.btnConfirmar.Focus();
				} else {
					this.GridParcelas.RowSelModel.SelectNext();
					ControlUtils.Call(ExtHelper.SetFocus(this.txtDataVencimentoParcela));
				}
			} catch (Exception ex) {
				ControlUtils.ShowNotificationError(ex.Message);
			}
		}

		#endregion

		#region Métodos

		/// <summary>
		/// Loads the full payment form into FormaPagamento, which later steps read without
		/// reloading. It then checks the parcel count, a positive value, the value ceiling and the
		/// minimum per parcel. On any failure the simulated grid is cleared and the exception is
		/// rethrown.
		/// </summary>
		private void HandleValidateForm() {
			try {
				FormaPagamento = this.TxtFormaPagamento.GetEntity<FinanceiroFormaPagamentoVO>(FinanceiroBusiness.FormaPagamentoExpressionList);
				decimal valor = this.GetValorResultante();
				// An empty parcel field counts as 0, which the check below rejects.
				int quantidadeParcelas = this.txtParcelas.Text.IsEmpty() ? 0 : this.txtParcelas.GetIntegerValue();

				if (this.FormaPagamento == null) {
					this.TxtFormaPagamento.Focus();
					throw new Exception("É necessário selecionar uma forma de pagamento.");
				}

				// parcelas validation
				if (FormaPagamento.UsaMaxParcelas) {
					var parcelas = this.txtParcelas.GetIntegerValue();
					// Only payment forms with a variable count limit the typed count to
					// QuantidadeParcelas. Fixed-count forms already get their count from
					// TxtFormaPagamento_SearchComplete.
					if (parcelas > FormaPagamento.QuantidadeParcelas) {
						txtParcelas.Focus();
						throw new Exception(string.Format("Você não pode adicionar mais que {0} parcelas!", FormaPagamento.QuantidadeParcelas));
					}
				}

				if (quantidadeParcelas == 0) {
					this.txtValor.Focus();
					throw new Exception("A quantidade de parcelas deve ser maior que zero.");
				}

				// valor validation
				if (valor <= 0) {
					this.txtValor.Focus();
					throw new Exception("O valor deve ser maio que zero.");
				}

				decimal valorFatura = 0;
				decimal valorCorrigido = 0;

				var atendimento = new AtendimentoVO();
				atendimento = atendimento.GetEntityByCriteria(
					ExpressionList.New(
						() => atendimento.ValorTotalLiquido
					),
					DetachedCriteria.NewFromKeys(atendimento, this.AtendimentoPrimaryKey)

				);

				var atendimentoFaturamento = new AtendimentoFaturamentoVO();
				atendimentoFaturamento = atendimentoFaturamento.GetEntityByCriteria(
					ExpressionList.New(
						() => atendimentoFaturamento.ValorPago
					),
					DetachedCriteria.NewFromKeys(atendimentoFaturamento, this.AtendimentoFaturamentoPrimaryKey)
				);

				// Both filter arguments are null, so the total includes faturamentos whether
				// confirmed or not.
				valorFatura =
					AtendimentoFaturamentoBusiness.GetTotalLancado(
						atendimento, // Atendimento
						null, // Somente Confirmados
						null  // Somente Não Confirmados
					);

				// When no surcharge raised the ceiling, the limit is recomputed from stored data
				// as total liquid minus everything already billed, plus this faturamento's own
				// paid value. Example: 500 - 300 + 100 = 300 when editing a faturamento of 100.
				// Otherwise the surcharged ValorMaximo is the limit.
				valorCorrigido = ValorMaximo;
				if (this.ValorMaximo == this.ValorRestanteOriginal) {
					valorCorrigido = atendimento.ValorTotalLiquido - valorFatura + (atendimentoFaturamento?.ValorPago ?? 0);
				}

				bool aceitaTroco = ConvertibleUtils.ToBoolean(this.GetIsAceitaTroco?.Invoke());

				if (valor > valorCorrigido && !aceitaTroco) {
					this.txtValor.Focus();
					throw new Exception(string.Format("O valor não pode ser maior que {0}.", valorCorrigido));
				}

				if (FormaPagamento.ValorMinimoParcela > 0) {
					// The division is safe because a zero parcel count was already rejected above.
					decimal valorPorPacele = valor / quantidadeParcelas;

					if (valorPorPacele < FormaPagamento.ValorMinimoParcela) {
						this.txtValor.Focus();
						string minimo = FormaterUtils.FormatDecimal(FormaPagamento.ValorMinimoParcela);
						throw new Exception(string.Format("O valor mínimo por parcela é de {0}!", minimo));
					}
				}
			} catch {
				this.GridParcelas.ClearData();
				throw;
			}

			this.OnValidateForm();
		}

		/// <summary>
		/// Focus moves to confirm first so that, after a successful simulation, the next step is
		/// confirming.
		/// </summary>
		protected void btnSimular_Click(object sender, DirectEventArgs e) {
			btnConfirmar.Focus();
			SimularParcelas();
		}

		/// <summary>
		/// Validates, then replaces the grid contents with instalments generated from the resulting
		/// value, the first due date and the parcel count. Errors appear in a message box and leave
		/// the grid empty.
		/// </summary>
		protected void SimularParcelas() {
			try {
				this.HandleValidateForm();

				decimal valor = this.GetValorResultante();
				int quantidadeParcelas = this.txtParcelas.IsEmpty ? -1 : this.txtParcelas.GetIntegerValue();
				DateTime? vencimento = this.txtDataPrimeiroVencimento.GetDateTime();

				this.GridParcelas.ClearData();
				var atendimento = new AtendimentoVO();
				atendimento = atendimento.GetEntityByCriteria(
					ExpressionList.New(() => atendimento.Cliente.DiaVencimento),
					DetachedCriteria.NewFromKeys(atendimento, this.AtendimentoPrimaryKey)
				);

				EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
				// The client's preferred due day is passed on only when the company preference
				// says to honour it. Otherwise null is passed.
				int? diaVencimento = atendimento.Cliente.DiaVencimento;
				if (!PreferenciaEmpresaFinanceiroBusiness.IsConsiderarDiaVencimentoCliente(empresa)) {
					diaVencimento = null;
				}

				int contador = 1;
				var parcelaList = FinanceiroBusiness.GetParcelasGeneric(FormaPagamento, valor, DateTime.Now, quantidadeParcelas, vencimento, diaVencimento);

				foreach (var parcela in parcelaList) {
					var faturamentoParcela = new AtendimentoFaturamentoParcelaVO();
					// Simulated instalments get sequential ids 1..n, which also serve as their
					// grid keys. They have no stored parent until saved.
					faturamentoParcela.Id = Convert.ToDouble(contador);
					faturamentoParcela.Emissao = DateTime.Now;
					faturamentoParcela.Vencimento = parcela.Vencimento;
					faturamentoParcela.Valor = parcela.Valor;

					this.GridParcelas.AddGrid(Convert.ToString(contador), faturamentoParcela);
					contador++;
				}

				this.OnAfterSimularParcelas?.Invoke(parcelaList);
			} catch (Exception ex) {
				ControlUtils.ShowMessageBox(ex.Message);
			}
		}

		/// <summary>
		/// Confirmation goes through the liberation control. Earlier liberations are cleared first,
		/// so each confirm re-evaluates from scratch.
		/// </summary>
		private void btnConfirmar_Click(object sender, DirectEventArgs e) {
			try {
				this.OperacaoLiberacaoControl.ClearOperacaoLiberacao();
				this.OperacaoLiberacaoControl.OnVerificarLiberacoes();
			} catch (Exception ex) {
				ControlUtils.ShowMessageBox(ex.Message);
			}
		}

		private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao) {
			operacaoLiberacao.Observacao = "Faturamento";
		}

		/// <summary>
		/// Runs full validation, then requests a supervisor liberation for payment forms that
		/// require a supervisor password. The liberation is based on the current resulting value.
		/// </summary>
		private void VerificarLiberacoes() {
			// Verificar se faz parte de alguma liberação.
			this.HandleValidateForm();

			if (this.FormaPagamento.IsPedirSenhaSupervisor) {
				AtendimentoVO atendimento = new AtendimentoVO();
				atendimento = atendimento.GetEntityByCriteria(
					ExpressionList.New(() => atendimento.Id),
					DetachedCriteria.NewFromKeys(atendimento, this.AtendimentoPrimaryKey)
				);

				decimal valorTotalAjustado = this.GetValorResultante();
				OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.FormaPagamentoSupervisionada(FormaPagamento, atendimento, valorTotalAjustado));
			}
		}

		/// <summary>
		/// Persists the faturamento in a single transaction. An existing one is only marked
		/// confirmed and saved with the selected columns. A new one is built from the page values
		/// and saved together with its simulated instalments, an optional partial payment and the
		/// surcharge spread.
		/// </summary>
		private void LiberacaoAceita() {
			try {
				// Existing faturamentos are read-only on this page, so form validation runs only
				// for new ones. Both paths still require a non-empty instalment grid.
				if (this.AtendimentoFaturamentoPrimaryKey == null) {
					this.HandleValidateForm();
				}

				List<AtendimentoFaturamentoParcelaVO> parcelaList = this.GridParcelas.GetEntityList<AtendimentoFaturamentoParcelaVO>();

				if (parcelaList == null || parcelaList.Count == 0) {
					txtValor.Focus();
					throw new Exception("A quantidade de parcelas simuladas deve ser maior que zero.");
				}

				using (var manager = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity))) {
					try {
						manager.BeginTransaction();

						if (this.AtendimentoFaturamentoPrimaryKey != null) {
							var atendimentoFaturamento = new AtendimentoFaturamentoVO();
							var expressionListSaveAtendimentoFaturamento = ExpressionList.NewList(() => atendimentoFaturamento.IsConfirmado);
							atendimentoFaturamento = EntityUtils.GetEntityByCriteria(atendimentoFaturamento, expressionListSaveAtendimentoFaturamento, DetachedCriteria.NewFromKeys(atendimentoFaturamento, this.AtendimentoFaturamentoPrimaryKey));
							atendimentoFaturamento.IsConfirmado = true;

							if (this.LancarFaturamento != null) {
								this.LancarFaturamento.Invoke(manager, atendimentoFaturamento, parcelaList);
							}

							// Configuração de expression list.
							var listAtendimentoFaturamento = ExpressionList.NewList(() => atendimentoFaturamento.IsConfirmado);

							if (this.GetAtendimentoFaturamentoExpressionListToSave != null) {
								var expressionListAtendimentoFaturamento = this.GetAtendimentoFaturamentoExpressionListToSave();

								listAtendimentoFaturamento.AddRange(expressionListAtendimentoFaturamento);
							}

							manager.Save(atendimentoFaturamento, listAtendimentoFaturamento.ToArray());
						} else {
							var valorInserido = this.GetValorResultante();
							// The billed value is capped at the ceiling while ValorPago keeps the
							// full resulting value. The difference occurs when change is accepted.
							var valorFatura = this.ValorMaximo > valorInserido ? valorInserido : this.ValorMaximo;

							var atendimento = new AtendimentoVO();
							atendimento = EntityUtils.GetEntityByCriteria(
								manager,
								atendimento,
								ExpressionList.New(() => atendimento.Id, () => atendimento.Empresa.Id, () => atendimento.Cliente.Id),
								DetachedCriteria.NewFromKeys(atendimento, this.AtendimentoPrimaryKey)
							);

							var atendimentoFaturamento = new AtendimentoFaturamentoVO();
							atendimentoFaturamento.Atendimento = atendimento;
							atendimentoFaturamento.FormaPagamento = this.FormaPagamento;
							atendimentoFaturamento.QtdParcelas = parcelaList.Count;
							atendimentoFaturamento.ValorPago = valorInserido;
							atendimentoFaturamento.ValorFatura = valorFatura;
							atendimentoFaturamento.DescontoPercentual = this.DescontoPercentual;
							atendimentoFaturamento.DescontoValor = this.DescontoValor;
							atendimentoFaturamento.AcrescimoPercentual = this.AcrescimoPercentual;
							atendimentoFaturamento.AcrescimoValor = this.AcrescimoValor;

							// The split amounts are set before the LancarFaturamento hook and the
							// save, so both see them.
							FormaPagamentoBusiness.SetValorRateio(manager, atendimentoFaturamento);

							if (this.LancarFaturamento != null) {
								this.LancarFaturamento.Invoke(manager, atendimentoFaturamento, parcelaList);
							}

							if (this.IsConfirmar) {
								atendimentoFaturamento.IsConfirmado = true;
							}

							manager.Save(atendimentoFaturamento);

							// The per-instalment split needs the saved faturamento, so it runs
							// after the save and before the instalments are linked and saved.
							FormaPagamentoBusiness.SerValorRateioParcela(manager, parcelaList, atendimentoFaturamento);

							foreach (var parcela in parcelaList) {
								parcela.AtendimentoFaturamento = atendimentoFaturamento;
								manager.Save(parcela);
							}
							if (this.IsPagamentoParcial) {
								var args = new AtendimentoFaturamentoParcialArgs() {
									AtendimentoFaturamento = atendimentoFaturamento,
									AtendimentoFaturamentoParcelaList = parcelaList
								};
								VendaBusiness.GerarPagamentoParcial(manager, PageUtils.GetUsuarioLogado(this.Page), atendimento, args, Domain.Enums.Financeiro.TipoOperacaoFinanceiraEnum.VendaParcial);
							}
							AtualizarAcrescimoAtendimento(atendimento);
						}

						manager.CommitTransaction();
					} catch {
						manager.RollbackTransaction();
						throw;
					}
				}

				// After a successful commit the dialog closes. With a parent button it hides the
				// parent and clicks that button, otherwise it destroys the parent control.
				if (ParentButton != null) {
					ControlUtils.Call(ControlUtils.GetHideParentControl());
					ControlUtils.Call(ControlUtils.GetParentButtonClick(ParentButton));
				} else {
					ControlUtils.Call(ControlUtils.GetDestroyParentControl());
				}
			} catch (Exception ex) {
				ControlUtils.ShowMessageBox(ex.Message);
			}
		}

		/// <summary>
		/// Copies the selected instalment's value and due date into the edit fields used by
		/// btnAlterar_Click.
		/// </summary>
		protected void GridParcelas_RowSelect(object sender, DirectEventArgs e) {
			var entity = this.GridParcelas.GetSelectedSerializedEntity<AtendimentoFaturamentoParcelaVO>();
			TxtValorParcela.SetTextValue(entity.Valor);
			this.txtDataVencimentoParcela.SetTextValue(entity.Vencimento);
			ControlUtils.Call(ExtHelper.SetFocus(this.txtDataVencimentoParcela));

			if (this.GridParcelasRowSelect != null) {
				this.GridParcelasRowSelect.Invoke(entity);
			}
		}

		public PPanel PnlDados;

		/// <summary>
		/// On the first load of an existing faturamento, this disables all inputs and reloads the
		/// record and its instalments. The instalments are filtered by faturamento, atendimento and
		/// company.
		/// </summary>
		private void AfterLoadGrid(LoadGridEventArgs args) {
			if (this.AtendimentoFaturamentoPrimaryKey != null) {
				if (!this.IsPostBack) {
					ControlUtils.HabilitaTodosOsCamposNoContainer(this.PnlDados, false);


					this.btnSimular.Disabled = true;
					ControlUtils.HabilitaTodosOsCamposNoContainer(this.PnlInfoParcelas, false);
					if (this.BtnAlterar != null) {
						this.BtnAlterar.Disabled = true;
					}

					var atendimentoFaturamento = new AtendimentoFaturamentoVO();

					var expressionListAtendimentoFaturamento = AtendimentoFaturamentoBusiness.GetAtendimentoFaturamentoDefaultExpressionList();
					if (this.GetAtendimentoFaturamentoExpressionList != null) {
						var listAtendimentoFaturamento = this.GetAtendimentoFaturamentoExpressionList();
						expressionListAtendimentoFaturamento.AddRange(listAtendimentoFaturamento);
					}

					atendimentoFaturamento = atendimentoFaturamento.GetEntityByCriteria(
						expressionListAtendimentoFaturamento,
						DetachedCriteria.NewFromKeys(atendimentoFaturamento, this.AtendimentoFaturamentoPrimaryKey)
					);

					atendimentoFaturamento.FormaPagamento = atendimentoFaturamento.FormaPagamento.FillEntity(FinanceiroBusiness.FormaPagamentoExpressionList);

					var atendimentoFaturamentoParcela = new AtendimentoFaturamentoParcelaVO();

					var expressionListAtendimentoFaturamentoParcela = ExpressionList.NewList(
						() => atendimentoFaturamentoParcela.Id,
						() => atendimentoFaturamentoParcela.Valor,
						() => atendimentoFaturamentoParcela.Tipo,
						() => atendimentoFaturamentoParcela.Emissao,
						() => atendimentoFaturamentoParcela.Vencimento
					);

					if (this.GetAtendimentoFaturamentoParcelaExpressionList != null) {
						var listAtendimentoFaturamentoParcela = this.GetAtendimentoFaturamentoParcelaExpressionList();
						expressionListAtendimentoFaturamentoParcela.AddRange(listAtendimentoFaturamentoParcela);
					}

					var parcelaList = EntityUtils.GetAll<AtendimentoFaturamentoParcelaVO>(atendimentoFaturamentoParcela, expressionListAtendimentoFaturamentoParcela,
						DetachedCriteria.New(
							() => atendimentoFaturamentoParcela.AtendimentoFaturamento.Id == atendimentoFaturamento.Id,
							() => atendimentoFaturamentoParcela.AtendimentoFaturamento.Atendimento.Id == atendimentoFaturamento.Atendimento.Id,
							() => atendimentoFaturamentoParcela.AtendimentoFaturamento.Atendimento.Empresa.Id == atendimentoFaturamento.Atendimento.Empresa.Id
						)
					);

					if (!this.IsConsultar) {
						// The surcharge is set before SetValorResultante so the label shows the
						// percentage. The entered value is rebuilt as ValorPago minus the
						// surcharge, because ValorPago stored the surcharged result.
						this.AcrescimoPercentual = atendimentoFaturamento.AcrescimoPercentual;
						this.AcrescimoValor = atendimentoFaturamento.AcrescimoValor;

						this.SetValorInserido(atendimentoFaturamento.ValorPago - atendimentoFaturamento.AcrescimoValor);
						this.SetValorResultante(atendimentoFaturamento.ValorPago);

						DateTime? dataPrimeiroVencimento = null;
						dataPrimeiroVencimento = parcelaList.FirstOrDefault()?.Vencimento;
						this.txtDataPrimeiroVencimento.SetTextValue(dataPrimeiroVencimento);
						this.txtParcelas.SetTextValue(atendimentoFaturamento.QtdParcelas);

						this.TxtFormaPagamento.SearchEntityWithoutSearch(atendimentoFaturamento.FormaPagamento);
					}

					this.GridParcelas.ClearData();
					foreach (var item in parcelaList) {
						this.GridParcelas.AddGrid(FormaterUtils.FormatInteger(item.Id), item);
					}

					// Subscribers get the fully loaded faturamento after the grid is filled.
					this.FillControls(atendimentoFaturamento);
				}
			}
		}

		/// <summary>
		/// Configures the instalment grid with fixed, unsortable due-date and value columns, and
		/// with AtendimentoFaturamento as the parent link. No data is loaded initially, because
		/// rows come from simulation or AfterLoadGrid.
		/// </summary>
		protected void LoadGrid(LoadGridEventArgs args) {
			var entityInstance = new AtendimentoFaturamentoParcelaVO();

			this.GridParcelas.SetFatherDataColumn(() => entityInstance.AtendimentoFaturamento);

			args.Configure.Title = "Parcela de Documento";
			args.Configure.EntityInstance = entityInstance;
			args.Configure.FatherEntityInstance = new AtendimentoFaturamentoVO();
			args.Configure.HasColumnModel = true;
			args.Configure.IsInitialLoaded = false;
			ControlUtils.AddColumn(args.Configure, () => entityInstance.Vencimento, new ColumnMetaData() {
				Fixed = true,
				Width = 100,
				Sortable = false,
				Renderer = new DateRenderer()
			});
			ControlUtils.AddColumn(args.Configure, () => entityInstance.Valor, new ColumnMetaData() {
				Fixed = true,
				Width = 100,
				Sortable = false,
				Renderer = new DoubleRenderer()
			});

			if (OnLoadGrid != null) {
				this.OnLoadGrid(args);
			}
		}

		/// <summary>
		/// Hides the base Master with a typed cast. The cast fails if the page's master is not a
		/// WMGenericBase.
		/// </summary>
		public WMGenericBase Master {
			get { return (WMGenericBase)base.Master; }
		}

		#endregion
	}
}
