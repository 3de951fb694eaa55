/*
 * Runs a modal dialog where the operator confirms the amounts for settling one or more receivable
 * titles. The dialog shows the capital total, an optional discount on that capital, the "Juros +
 * Multa" value and percentage, and the final total. Each input field's Leave handler recomputes
 * the other fields from the one just edited, so the fields stay in step. The caller uses the
 * static ConfirmarValores method. On confirmation, BtnConfirmar_Click checks the values, asks for
 * supervisor authentication when a discount is given, and spreads the accepted interest over the
 * titles' ValorPagoJuros before returning the results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Properties;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Sistema;

namespace PelnoDex.PDV.Forms.Financeiro.ContasReceber
{
	/// <summary>
	/// Fills its layout and buttons through the FrmDialogConfirm base, and reports the outcome
	/// through DialogResult and the private result properties.
	/// </summary>
	public class FrmContasReceberConfirmaValores : FrmDialogConfirm
	{
		#region Propriedades
		/// <summary>
		/// Values passed to the constructor that never change; every recalculation starts from them
		/// rather than from the on-screen text.
		/// </summary>
		private readonly ClienteVO cliente;
		/// <summary>
		/// totalLiquidoSugeridoValor is the undiscounted total, capital plus original interest,
		/// used as the ceiling when the confirmed total is checked.
		/// </summary>
		private readonly decimal totalCapitalValor, totalJurosOriginalValor, totalLiquidoSugeridoValor;
		/// <summary>
		/// Result properties that only hold meaningful values after BtnConfirmar_Click reaches
		/// DialogResult.OK.
		/// </summary>
		private decimal TotalCapitalValor { get; set; }
		private decimal JurosValor { get; set; }
		/// <summary>
		/// The list that ConfirmarValores passes in; confirming changes its items in place.
		/// </summary>
		private IList<FinanceiroContasReceberVW> Titulos { get; set; }
		#endregion

		#region Construtores
		public FrmContasReceberConfirmaValores()
		{
			InitializeComponent();
			this.InitComponents();
		}

		public FrmContasReceberConfirmaValores(ClienteVO cliente, IList<FinanceiroContasReceberVW> titulos,
		                                       decimal totalCapitalValor, decimal totalJurosOriginalValor) : this()
		{
			this.cliente = cliente;
			this.Titulos = titulos;
			this.totalCapitalValor = totalCapitalValor;
			this.totalJurosOriginalValor = totalJurosOriginalValor;
			// For example, capital 100.00 and interest 12.50 give a suggested total of 112.50.
			this.totalLiquidoSugeridoValor = (totalCapitalValor + totalJurosOriginalValor);
			this.txtTotalCapital.Text = Convert.ToString(totalCapitalValor);
			this.txtJurosValor.Text = Convert.ToString(totalJurosOriginalValor);
			// The discount field still holds its designer default, so this sets the interest
			// percentage and a total of capital plus interest.
			this.TxtJurosValor_Leave(this.txtTotalCapital, EventArgs.Empty); //Forçando cálculo dos juros
		}
		#endregion

		#region Métodos
		private void InitComponents()
		{
			Title = "Baixa de Título(s) - Confirmar Valores";
			this.pnlLayout.Font = new Font(this.Font.Name, FONT_SIZE_LARGE, FontStyle.Regular);
			ControlUtils.SetAutoSizeModelWhithAllParents(this.pnlLayout, AutoSizeMode.GrowAndShrink);
			BtnConfirmar.Click += new EventHandler(this.BtnConfirmar_Click);
			this.BtnCancelar.Image = Veltatec.Win.UI.Properties.Resources.ImgBtnVoltar;

			// The capital discount fields are shown only in this environment, and focus opens on
			// the first field the operator can edit.
			var sistemaGestorSafe = AppConfig.Ambiente.IsSistemaGestorSafe;
			this.lblDescontoSobreTotalCapitalValor.Visible = sistemaGestorSafe;
			this.txtDescontoSobreTotalCapitalValor.Visible = sistemaGestorSafe;
			this.lblDescontoSobreTotalCapitalPercentual.Visible = sistemaGestorSafe;
			this.txtDescontoSobreTotalCapitalPercentual.Visible = sistemaGestorSafe;
			if (sistemaGestorSafe)
			{
				this.ActiveControl = this.txtDescontoSobreTotalCapitalValor;
			}
			else
			{
				this.ActiveControl = this.txtJurosValor;
			}
		}

		public static bool ConfirmarValores(ClienteVO cliente, IList<FinanceiroContasReceberVW> titulos,
		                                    decimal totalCapitalValor, decimal totalJurosOriginalValor,
		                                    out decimal totalCapitalValorResult, out decimal jurosValorResult,
		                                    out IList<FinanceiroContasReceberVW> titulosResult)
		{
			// The out values stay at zero and the input list unless the operator confirms, so
			// callers must check the returned bool before using them.
			totalCapitalValorResult = default(decimal);
			jurosValorResult = default(decimal);
			titulosResult = titulos;
			using (var frm = new FrmContasReceberConfirmaValores(cliente, titulos, totalCapitalValor, totalJurosOriginalValor))
			{
				frm.ShowDialog(Global.FrmMain);
				var result = (frm.DialogResult == DialogResult.OK);
				if (result)
				{
					titulosResult = frm.Titulos;
					jurosValorResult = frm.JurosValor;
					totalCapitalValorResult = frm.TotalCapitalValor;
				}
				return result;
			}
		}
		#endregion

		#region Eventos
		private void BtnConfirmar_Click(object sender, EventArgs e)
		{
			try
			{
				this.Cursor = Cursors.WaitCursor;
				// When Enter is pressed in the total field, its Leave event has not fired yet;
				// running it here derives interest and discount from the typed total before
				// validation.
				if (this.txtTotalLiquido.Focused)
				{
					TxtTotalLiquido_Leave(this.txtTotalLiquido, EventArgs.Empty);
				}
				// The results are reset on every attempt so that a rejected earlier attempt leaves
				// no values behind.
				this.JurosValor = 0;
				this.TotalCapitalValor = totalCapitalValor;
				var totalLiquido = MathUtils.Round(txtTotalLiquido.DecimalValue, txtTotalLiquido.Decimals);
				if (totalLiquido <= 0)
				{
					base.ShowWarning("BtnConfirmar_Click", "Valor '" + this.txtTotalLiquido.Text + "' inválido.");
					this.txtDescontoSobreTotalCapitalValor.Text = "0";
					this.TxtDescontoSobreTotalCapitalValor_Leave(this.txtDescontoSobreTotalCapitalValor, e);
					this.txtDescontoSobreTotalCapitalValor.Focus();
					this.txtDescontoSobreTotalCapitalValor.SelectAll();
					return;
				}

				// The suggested total is reduced by any capital discount; e.g. 112.50 with a 10.00
				// discount gives 102.50.
				var totalLiquidoSugerido = this.totalLiquidoSugeridoValor - this.txtDescontoSobreTotalCapitalValor.DecimalValue;
				// This environment rejects any capital discount and any total above the suggested
				// one; each rejection restores the field and recalculates before returning.
				if (AppConfig.Ambiente.IsSistemaGestorZenteBex)
				{
					#region desconto total capital
					if (this.txtDescontoSobreTotalCapitalValor.DecimalValue > 0)
					{
						base.ShowWarning("BtnConfirmar_Click", "Não é permitido desconto sobre o Total Capital.");
						this.txtDescontoSobreTotalCapitalValor.Text = "0";
						this.TxtDescontoSobreTotalCapitalValor_Leave(this.txtDescontoSobreTotalCapitalValor, e);
						this.txtDescontoSobreTotalCapitalValor.Focus();
						this.txtDescontoSobreTotalCapitalValor.SelectAll();
						return;
					}
					#endregion
					else if (totalLiquidoSugerido < this.txtTotalLiquido.DecimalValue)
					{
						base.ShowWarning("BtnConfirmar_Click", "Valor '" + FormaterUtils.FormatCurrency(totalLiquidoSugerido, 2) + "' inválido.");
						this.txtJurosValor.Text = Convert.ToString(totalJurosOriginalValor);
						this.TxtJurosValor_Leave(sender, e);
						this.txtJurosValor.Focus();
						this.txtJurosValor.SelectAll();
						return;
					}
				}

				#region desconto total capital
				// A capital discount needs a supervisor holding the DescontoSobreTotalCapital
				// credential for that percentage; on refusal the discount drops to zero and the
				// totals are recalculated.
				if (this.txtDescontoSobreTotalCapitalValor.DecimalValue > 0)
				{
					var msg = string.Format(
						"Cliente: {0} - {1}\n\n" +
						"Total Capital: {2}\nDesconto sobre Total Capital: {3} ({4}%)",
						cliente.Id, cliente.DefaultText,
						FormaterUtils.FormatCurrency(totalCapitalValor, 2), FormaterUtils.FormatCurrency(txtDescontoSobreTotalCapitalValor.DecimalValue, 2),
						txtDescontoSobreTotalCapitalPercentual.DecimalValue);
					var args = new AutenticaSupervisorBusinessArgs
					{
						Credencial = SupervisorCredencialEnum.DescontoSobreTotalCapital,
						PercentualDescontoConcedido = this.txtDescontoSobreTotalCapitalPercentual.DecimalValue
					};
					if (!FrmAutenticaPessoa.AutenticarSupervisor(this, "Desconto sobre Total Capital", msg, args))
					{
						this.txtDescontoSobreTotalCapitalValor.Text = "0";
						this.TxtDescontoSobreTotalCapitalValor_Leave(sender, e);
						this.txtDescontoSobreTotalCapitalValor.Focus();
						this.txtDescontoSobreTotalCapitalValor.SelectAll();
						return;
					}
				}
				#endregion
				#region desconto sobre juros
				// Interest below the original counts as an interest discount and needs a
				// supervisor with the Desconto credential; the percentage is taken against the
				// original interest to 3 decimals.
				if (this.totalJurosOriginalValor > this.txtJurosValor.DecimalValue)
				{
					decimal valorDescontoJuros = (this.totalJurosOriginalValor - this.txtJurosValor.DecimalValue);
					var percDescontoJuros = FinancialsUtils.GetPercentualValue(this.totalJurosOriginalValor, valorDescontoJuros, 3);

					var totalCapital = this.totalCapitalValor - this.txtDescontoSobreTotalCapitalValor.DecimalValue;
					var msg = string.Format(
						"Cliente: {0} - {1}\n\n" +
						"Total Capital: {2}\nJuros + Multa: {3}\nTotal: {4}\nDesconto: {5} ({6}%)\n\nTotal Final: {7}",
						cliente.Id, cliente.DefaultText, FormaterUtils.FormatCurrency(totalCapital, 2),
						FormaterUtils.FormatCurrency(this.totalJurosOriginalValor, 2),
						FormaterUtils.FormatCurrency(totalLiquidoSugerido, 2), FormaterUtils.FormatCurrency(valorDescontoJuros, 2),
						percDescontoJuros, FormaterUtils.FormatCurrency(this.txtTotalLiquido.NumericValue, 2));
					var argsDescontoJuros = new AutenticaSupervisorBusinessArgs
					{
						Credencial = SupervisorCredencialEnum.Desconto,
						PercentualDescontoConcedido = percDescontoJuros
					};
					if (!FrmAutenticaPessoa.AutenticarSupervisor(this, "Desconto sobre Juros", msg, argsDescontoJuros))
					{
						this.txtJurosValor.Text = Convert.ToString(this.totalJurosOriginalValor);
						this.TxtJurosValor_Leave(sender, e);
						this.txtJurosValor.Focus();
						this.txtJurosValor.SelectAll();
						return;
					}
				}
				#endregion

				// The capital discount is taken out of the interest that gets distributed, floored
				// at zero; e.g. interest 30.00 with discount 10.00 leaves 20.00, and with discount
				// 50.00 leaves 0.
				var jurosDivisaoValor = (this.txtJurosValor.DecimalValue - this.txtDescontoSobreTotalCapitalValor.DecimalValue);
				if (jurosDivisaoValor < 0)
				{
					jurosDivisaoValor = 0;
				}

				// Each title's share is proportional to its own ValorJuros; when the titles carry
				// no interest, all shares are zero.
				var jurosOriginalValorTotal = Titulos.Sum(x => x.ValorJuros);
				// The adjustment target starts as the last title and moves to the last title that
				// receives a positive share.
				var tituloAjuste = Titulos.LastOrDefault();
				for (var i = 0; i < Titulos.Count; i++)
				{
					var tituloCalculo = Titulos[i];
					var jurosValorCalculo = tituloCalculo.ValorJuros;
					if (jurosOriginalValorTotal > 0)
					{
						// For example, titles with 10.00 and 20.00 of interest, when 25.00 is
						// distributed, get 8.33 and 16.67.
						jurosValorCalculo = MathUtils.Round(tituloCalculo.ValorJuros * (jurosDivisaoValor * 100 / jurosOriginalValorTotal / 100), 2);
					}
					else
					{
						jurosValorCalculo = 0;
					}
					if (jurosValorCalculo > 0)
					{
						tituloAjuste = tituloCalculo;
					}
					tituloCalculo.ValorPagoJuros = jurosValorCalculo;
					// The single "Juros + Multa" figure is stored entirely as interest, so the
					// penalty paid is zeroed.
					tituloCalculo.ValorPagoMulta = 0;
				}
				
				this.JurosValor = Titulos.Sum(x => x.ValorPagoJuros);
				//centavos
				if (tituloAjuste != null && jurosDivisaoValor != this.JurosValor)
				{
					tituloAjuste.ValorPagoJuros += (jurosDivisaoValor - JurosValor);
					this.JurosValor = Titulos.Sum(x => x.ValorPagoJuros);
				}
				// A total below the capital means only that much capital is paid; e.g. capital
				// 100.00 and total 90.00 report 90.00.
				if (txtTotalLiquido.DecimalValue < totalCapitalValor)
				{
					TotalCapitalValor = txtTotalLiquido.DecimalValue;
				}
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
			catch (Exception pe)
			{
				this.ShowError(pe);
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Takes the discount as an amount, derives its percentage of the capital, and rebuilds the
		/// total as capital minus discount plus the current interest field. The interest percentage
		/// is not refreshed here.
		/// </summary>
		private void TxtDescontoSobreTotalCapitalValor_Leave(object sender, EventArgs e)
		{
			try
			{
				var descontoSobreTotalCapitalValor = this.txtDescontoSobreTotalCapitalValor.DecimalValue;
				var descontoSobreTotalCapitalPercentual = FinancialsUtils.GetPercentualValue(this.totalCapitalValor, descontoSobreTotalCapitalValor, this.txtDescontoSobreTotalCapitalPercentual.Decimals);
				var totalLiquido = this.totalCapitalValor - descontoSobreTotalCapitalValor + this.txtJurosValor.DecimalValue;

				this.txtDescontoSobreTotalCapitalValor.Text = Convert.ToString(descontoSobreTotalCapitalValor);
				this.txtDescontoSobreTotalCapitalPercentual.Text = Convert.ToString(descontoSobreTotalCapitalPercentual);
				this.txtTotalLiquido.Text = Convert.ToString(totalLiquido);
			}
			catch (Exception pe)
			{
				this.ShowError(pe);
			}
		}

		/// <summary>
		/// The reverse of the handler above: turns the discount percentage into an amount on the
		/// capital, then rebuilds the total the same way.
		/// </summary>
		private void TxtDescontoSobreTotalCapitalPercentual_Leave(object sender, EventArgs e)
		{
			try
			{
				var descontoSobreTotalCapitalPercentual = this.txtDescontoSobreTotalCapitalPercentual.DecimalValue;
				var descontoSobreTotalCapitalValor = FinancialsUtils.GetRealValue(this.totalCapitalValor, descontoSobreTotalCapitalPercentual);
				var totalLiquido = this.totalCapitalValor - descontoSobreTotalCapitalValor + this.txtJurosValor.DecimalValue;

				this.txtDescontoSobreTotalCapitalValor.Text = Convert.ToString(descontoSobreTotalCapitalValor);
				this.txtDescontoSobreTotalCapitalPercentual.Text = Convert.ToString(descontoSobreTotalCapitalPercentual);
				this.txtTotalLiquido.Text = Convert.ToString(totalLiquido);
			}
			catch (Exception pe)
			{
				this.ShowError(pe);
			}
		}

		/// <summary>
		/// Interest is measured against the discounted capital; the total is that base plus
		/// interest, e.g. 100.00 minus 10.00 plus 5.00 gives 95.00.
		/// </summary>
		private void TxtJurosValor_Leave(object sender, EventArgs e)
		{
			try
			{
				var baseCalculo = this.totalCapitalValor - this.txtDescontoSobreTotalCapitalValor.DecimalValue;
				var jurosValor = this.txtJurosValor.DecimalValue;
				var jurosPercentual = FinancialsUtils.GetPercentualValue(baseCalculo, jurosValor, this.txtJurosPercentual.Decimals);
				var totalLiquido = (baseCalculo + jurosValor);

				this.txtJurosValor.Text = Convert.ToString(jurosValor);
				this.txtJurosPercentual.Text = Convert.ToString(jurosPercentual);
				this.txtTotalLiquido.Text = Convert.ToString(totalLiquido);
			}
			catch (Exception pe)
			{
				this.ShowError(pe);
			}
		}

		/// <summary>
		/// Turns the typed interest percentage into an amount on the discounted capital, then
		/// rebuilds the total.
		/// </summary>
		private void TxtJurosPercentual_Leave(object sender, EventArgs e)
		{
			try
			{
				var baseCalculo = this.totalCapitalValor - this.txtDescontoSobreTotalCapitalValor.DecimalValue;
				var jurosPercentual = this.txtJurosPercentual.DecimalValue;
				var jurosValor = FinancialsUtils.GetRealValue(baseCalculo, jurosPercentual);
				var totalLiquido = (baseCalculo + jurosValor);

				this.txtJurosValor.Text = Convert.ToString(jurosValor);
				this.txtJurosPercentual.Text = Convert.ToString(jurosPercentual);
				this.txtTotalLiquido.Text = Convert.ToString(totalLiquido);
			}
			catch (Exception pe)
			{
				this.ShowError(pe);
			}
		}

		/// <summary>
		/// Works backwards from the typed total: the interest is the amount above the discounted
		/// capital, never negative, with its percentage recomputed.
		/// </summary>
		private void TxtTotalLiquido_Leave(object sender, EventArgs e)
		{
			try
			{
				var baseCalculo = this.totalCapitalValor - this.txtDescontoSobreTotalCapitalValor.DecimalValue;

				var jurosPercentual = 0m;
				var jurosValor = (this.txtTotalLiquido.DecimalValue - baseCalculo);
				if (jurosValor < 0)
				{
					jurosValor = 0;
				}
				else
				{
					jurosPercentual = FinancialsUtils.GetPercentualValue(baseCalculo, jurosValor, this.txtJurosPercentual.Decimals);
				}

				this.txtJurosValor.Text = Convert.ToString(jurosValor);
				this.txtJurosPercentual.Text = Convert.ToString(jurosPercentual);

				// A total below the capital with no interest left becomes a capital discount. For
				// example, capital 100.00 with total 90.00 sets the discount to 10.00, then the
				// discount handler recomputes with interest already zero and keeps the total at
				// 90.00. The discount is written even when its fields are hidden, so confirming
				// will then ask for supervisor approval.
				if (this.txtTotalLiquido.DecimalValue < this.totalCapitalValor &&
				    jurosValor == 0)
				{
					this.txtDescontoSobreTotalCapitalValor.Text = Convert.ToString(this.totalCapitalValor - this.txtTotalLiquido.DecimalValue);
					TxtDescontoSobreTotalCapitalValor_Leave(sender, e);
				}
			}
			catch (Exception pe)
			{
				this.ShowError(pe);
			}
		}

		private void TxtTotalLiquido_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter confirms straight from the total field; setting Handled stops the key from
			// being processed further.
			if (e.KeyChar == '\r')
			{
				e.Handled = true;
				this.BtnConfirmar_Click(sender, e);
			}
		}
		#endregion

		#region InitializeComponents

		private System.Windows.Forms.TableLayoutPanel pnlLayout;
		private Veltatec.Util.Lib.Windows.Controls.PTextBox txtTotalLiquido;
		private Veltatec.Util.Lib.Windows.Controls.PTextBox txtJurosValor;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label6;
		private Veltatec.Util.Lib.Windows.Controls.PTextBox txtTotalCapital;
		private Veltatec.Util.Lib.Windows.Controls.PTextBox txtJurosPercentual;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label lblDescontoSobreTotalCapitalValor;
		/// <summary>
		/// This field is read by every calculation even when it is hidden, where it keeps the
		/// designer default unless the total handler writes a discount into it.
		/// </summary>
		private Veltatec.Util.Lib.Windows.Controls.PTextBox txtDescontoSobreTotalCapitalValor;
		private System.Windows.Forms.Label lblDescontoSobreTotalCapitalPercentual;
		private Veltatec.Util.Lib.Windows.Controls.PTextBox txtDescontoSobreTotalCapitalPercentual;

		/// <summary> 
		/// Variável de designer necessária.
		/// </summary>
		private IContainer components = null;

		/// <summary> 
		/// Limpar os recursos que estão sendo usados.
		/// </summary>
		/// <param name="disposing">true se for necessário descartar os recursos gerenciados; caso contrário, false.</param>

		protected override void Dispose(bool disposing)
		{
			// The designer container is released only on an explicit dispose; the base class then
			// disposes the controls.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Método necessário para suporte ao Designer - não modifique 
		/// o conteúdo deste método com o editor de código.
		/// </summary>

		private void InitializeComponent()
		{
			this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
			this.lblDescontoSobreTotalCapitalPercentual = new System.Windows.Forms.Label();
			this.lblDescontoSobreTotalCapitalValor = new System.Windows.Forms.Label();
			this.txtTotalLiquido = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
			this.txtJurosPercentual = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
			this.txtJurosValor = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.txtTotalCapital = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
			this.txtDescontoSobreTotalCapitalValor = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
			this.txtDescontoSobreTotalCapitalPercentual = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
			this.pnlMain.SuspendLayout();
			this.pnlContent.SuspendLayout();
			this.pnlLayout.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlMain
			// 
			this.pnlMain.Size = new System.Drawing.Size(435, 317);
			// 
			// titleBar
			// 
			this.titleBar.Size = new System.Drawing.Size(435, 32);
			// 
			// pnlContent
			// 
			this.pnlContent.Controls.Add(this.pnlLayout);
			this.pnlContent.Size = new System.Drawing.Size(435, 229);
			// 
			// bottomBar
			// 
			this.bottomBar.Location = new System.Drawing.Point(0, 261);
			this.bottomBar.Size = new System.Drawing.Size(435, 56);
			// 
			// pnlLayout
			// 
			this.pnlLayout.ColumnCount = 2;
			this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.pnlLayout.Controls.Add(this.lblDescontoSobreTotalCapitalPercentual, 0, 2);
			this.pnlLayout.Controls.Add(this.lblDescontoSobreTotalCapitalValor, 0, 1);
			this.pnlLayout.Controls.Add(this.txtTotalLiquido, 1, 5);
			this.pnlLayout.Controls.Add(this.txtJurosPercentual, 1, 4);
			this.pnlLayout.Controls.Add(this.txtJurosValor, 1, 3);
			this.pnlLayout.Controls.Add(this.label1, 0, 0);
			this.pnlLayout.Controls.Add(this.label4, 0, 3);
			this.pnlLayout.Controls.Add(this.label5, 0, 4);
			this.pnlLayout.Controls.Add(this.label6, 0, 5);
			this.pnlLayout.Controls.Add(this.txtTotalCapital, 1, 0);
			this.pnlLayout.Controls.Add(this.txtDescontoSobreTotalCapitalValor, 1, 1);
			this.pnlLayout.Controls.Add(this.txtDescontoSobreTotalCapitalPercentual, 1, 2);
			this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlLayout.Location = new System.Drawing.Point(10, 10);
			this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
			this.pnlLayout.Name = "pnlLayout";
			this.pnlLayout.RowCount = 7;
			this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlLayout.Size = new System.Drawing.Size(415, 209);
			this.pnlLayout.TabIndex = 0;
			// 
			// lblDescontoSobreTotalCapitalPercentual
			// 
			this.lblDescontoSobreTotalCapitalPercentual.AutoSize = true;
			this.lblDescontoSobreTotalCapitalPercentual.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblDescontoSobreTotalCapitalPercentual.Location = new System.Drawing.Point(3, 63);
			this.lblDescontoSobreTotalCapitalPercentual.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			this.lblDescontoSobreTotalCapitalPercentual.Name = "lblDescontoSobreTotalCapitalPercentual";
			this.lblDescontoSobreTotalCapitalPercentual.Size = new System.Drawing.Size(155, 29);
			this.lblDescontoSobreTotalCapitalPercentual.TabIndex = 2;
			this.lblDescontoSobreTotalCapitalPercentual.Text = "Descto Total Capital (%):";
			this.lblDescontoSobreTotalCapitalPercentual.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblDescontoSobreTotalCapitalValor
			// 
			this.lblDescontoSobreTotalCapitalValor.AutoSize = true;
			this.lblDescontoSobreTotalCapitalValor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblDescontoSobreTotalCapitalValor.Location = new System.Drawing.Point(3, 32);
			this.lblDescontoSobreTotalCapitalValor.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			this.lblDescontoSobreTotalCapitalValor.Name = "lblDescontoSobreTotalCapitalValor";
			this.lblDescontoSobreTotalCapitalValor.Size = new System.Drawing.Size(155, 29);
			this.lblDescontoSobreTotalCapitalValor.TabIndex = 1;
			this.lblDescontoSobreTotalCapitalValor.Text = "Descto Total Capital (R$):";
			this.lblDescontoSobreTotalCapitalValor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtTotalLiquido
			// 
			this.txtTotalLiquido.BorderColor = System.Drawing.Color.Silver;
			this.txtTotalLiquido.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtTotalLiquido.BorderWidth = 1;
			this.txtTotalLiquido.ColorEnabled = System.Drawing.SystemColors.Window;
			this.txtTotalLiquido.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
			this.txtTotalLiquido.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
			this.txtTotalLiquido.DataType = Veltatec.Base.Enums.DataType.Decimal;
			this.txtTotalLiquido.Decimals = 2;
			this.txtTotalLiquido.IsEnterTab = true;
			this.txtTotalLiquido.IsRequired = false;
			this.txtTotalLiquido.IsSelctAllOnEnter = true;
			this.txtTotalLiquido.Location = new System.Drawing.Point(164, 158);
			this.txtTotalLiquido.Name = "txtTotalLiquido";
			this.txtTotalLiquido.Size = new System.Drawing.Size(245, 25);
			this.txtTotalLiquido.TabIndex = 11;
			this.txtTotalLiquido.Text = "0,00";
			this.txtTotalLiquido.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtTotalLiquido.TextMaxLength = 0;
			this.txtTotalLiquido.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtTotalLiquido_KeyPress);
			this.txtTotalLiquido.Leave += new System.EventHandler(this.TxtTotalLiquido_Leave);
			// 
			// txtJurosPercentual
			// 
			this.txtJurosPercentual.BorderColor = System.Drawing.Color.Silver;
			this.txtJurosPercentual.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtJurosPercentual.BorderWidth = 1;
			this.txtJurosPercentual.ColorEnabled = System.Drawing.SystemColors.Window;
			this.txtJurosPercentual.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
			this.txtJurosPercentual.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
			this.txtJurosPercentual.DataType = Veltatec.Base.Enums.DataType.Decimal;
			this.txtJurosPercentual.Decimals = 3;
			this.txtJurosPercentual.IsEnterTab = true;
			this.txtJurosPercentual.IsRequired = false;
			this.txtJurosPercentual.IsSelctAllOnEnter = true;
			this.txtJurosPercentual.Location = new System.Drawing.Point(164, 127);
			this.txtJurosPercentual.Name = "txtJurosPercentual";
			this.txtJurosPercentual.Size = new System.Drawing.Size(245, 25);
			this.txtJurosPercentual.TabIndex = 10;
			this.txtJurosPercentual.Text = "0,000";
			this.txtJurosPercentual.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtJurosPercentual.TextMaxLength = 0;
			this.txtJurosPercentual.Leave += new System.EventHandler(this.TxtJurosPercentual_Leave);
			// 
			// txtJurosValor
			// 
			this.txtJurosValor.BorderColor = System.Drawing.Color.Silver;
			this.txtJurosValor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtJurosValor.BorderWidth = 1;
			this.txtJurosValor.ColorEnabled = System.Drawing.SystemColors.Window;
			this.txtJurosValor.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
			this.txtJurosValor.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
			this.txtJurosValor.DataType = Veltatec.Base.Enums.DataType.Decimal;
			this.txtJurosValor.Decimals = 2;
			this.txtJurosValor.IsEnterTab = true;
			this.txtJurosValor.IsRequired = false;
			this.txtJurosValor.IsSelctAllOnEnter = true;
			this.txtJurosValor.Location = new System.Drawing.Point(164, 96);
			this.txtJurosValor.Name = "txtJurosValor";
			this.txtJurosValor.Size = new System.Drawing.Size(245, 25);
			this.txtJurosValor.TabIndex = 9;
			this.txtJurosValor.Text = "0,00";
			this.txtJurosValor.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtJurosValor.TextMaxLength = 0;
			this.txtJurosValor.Leave += new System.EventHandler(this.TxtJurosValor_Leave);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label1.Location = new System.Drawing.Point(3, 1);
			this.label1.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(155, 29);
			this.label1.TabIndex = 0;
			this.label1.Text = "Total Capital (R$):";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label4.Location = new System.Drawing.Point(3, 94);
			this.label4.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(155, 29);
			this.label4.TabIndex = 3;
			this.label4.Text = "Juros + Multa (R$):";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label5.Location = new System.Drawing.Point(3, 125);
			this.label5.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(155, 29);
			this.label5.TabIndex = 4;
			this.label5.Text = "Juros + Multa (%):";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label6.Location = new System.Drawing.Point(3, 156);
			this.label6.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(155, 29);
			this.label6.TabIndex = 5;
			this.label6.Text = "Total (R$):";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtTotalCapital
			// 
			this.txtTotalCapital.BorderColor = System.Drawing.Color.Silver;
			this.txtTotalCapital.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtTotalCapital.BorderWidth = 1;
			this.txtTotalCapital.ColorEnabled = System.Drawing.SystemColors.Window;
			this.txtTotalCapital.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
			this.txtTotalCapital.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
			this.txtTotalCapital.DataType = Veltatec.Base.Enums.DataType.Decimal;
			this.txtTotalCapital.Decimals = 2;
			this.txtTotalCapital.Enabled = false;
			this.txtTotalCapital.IsEnterTab = true;
			this.txtTotalCapital.IsRequired = false;
			this.txtTotalCapital.IsSelctAllOnEnter = true;
			this.txtTotalCapital.Location = new System.Drawing.Point(164, 3);
			this.txtTotalCapital.Name = "txtTotalCapital";
			this.txtTotalCapital.Size = new System.Drawing.Size(245, 25);
			this.txtTotalCapital.TabIndex = 6;
			this.txtTotalCapital.Text = "0,00";
			this.txtTotalCapital.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtTotalCapital.TextMaxLength = 0;
			// 
			// txtDescontoSobreTotalCapitalValor
			// 
			this.txtDescontoSobreTotalCapitalValor.BorderColor = System.Drawing.Color.Silver;
			this.txtDescontoSobreTotalCapitalValor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtDescontoSobreTotalCapitalValor.BorderWidth = 1;
			this.txtDescontoSobreTotalCapitalValor.ColorEnabled = System.Drawing.SystemColors.Window;
			this.txtDescontoSobreTotalCapitalValor.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
			this.txtDescontoSobreTotalCapitalValor.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
			this.txtDescontoSobreTotalCapitalValor.DataType = Veltatec.Base.Enums.DataType.Decimal;
			this.txtDescontoSobreTotalCapitalValor.Decimals = 2;
			this.txtDescontoSobreTotalCapitalValor.IsEnterTab = true;
			this.txtDescontoSobreTotalCapitalValor.IsRequired = false;
			this.txtDescontoSobreTotalCapitalValor.IsSelctAllOnEnter = true;
			this.txtDescontoSobreTotalCapitalValor.Location = new System.Drawing.Point(164, 34);
			this.txtDescontoSobreTotalCapitalValor.Name = "txtDescontoSobreTotalCapitalValor";
			this.txtDescontoSobreTotalCapitalValor.Size = new System.Drawing.Size(245, 25);
			this.txtDescontoSobreTotalCapitalValor.TabIndex = 7;
			this.txtDescontoSobreTotalCapitalValor.Text = "0,00";
			this.txtDescontoSobreTotalCapitalValor.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtDescontoSobreTotalCapitalValor.TextMaxLength = 0;
			this.txtDescontoSobreTotalCapitalValor.Leave += new System.EventHandler(this.TxtDescontoSobreTotalCapitalValor_Leave);
			// 
			// txtDescontoSobreTotalCapitalPercentual
			// 
			this.txtDescontoSobreTotalCapitalPercentual.BorderColor = System.Drawing.Color.Silver;
			this.txtDescontoSobreTotalCapitalPercentual.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtDescontoSobreTotalCapitalPercentual.BorderWidth = 1;
			this.txtDescontoSobreTotalCapitalPercentual.ColorEnabled = System.Drawing.SystemColors.Window;
			this.txtDescontoSobreTotalCapitalPercentual.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
			this.txtDescontoSobreTotalCapitalPercentual.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
			this.txtDescontoSobreTotalCapitalPercentual.DataType = Veltatec.Base.Enums.DataType.Decimal;
			this.txtDescontoSobreTotalCapitalPercentual.Decimals = 3;
			this.txtDescontoSobreTotalCapitalPercentual.IsEnterTab = true;
			this.txtDescontoSobreTotalCapitalPercentual.IsRequired = false;
			this.txtDescontoSobreTotalCapitalPercentual.IsSelctAllOnEnter = true;
			this.txtDescontoSobreTotalCapitalPercentual.Location = new System.Drawing.Point(164, 65);
			this.txtDescontoSobreTotalCapitalPercentual.Name = "txtDescontoSobreTotalCapitalPercentual";
			this.txtDescontoSobreTotalCapitalPercentual.Size = new System.Drawing.Size(245, 25);
			this.txtDescontoSobreTotalCapitalPercentual.TabIndex = 8;
			this.txtDescontoSobreTotalCapitalPercentual.Text = "0,000";
			this.txtDescontoSobreTotalCapitalPercentual.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtDescontoSobreTotalCapitalPercentual.TextMaxLength = 0;
			this.txtDescontoSobreTotalCapitalPercentual.Leave += new System.EventHandler(this.TxtDescontoSobreTotalCapitalPercentual_Leave);
			// 
			// FrmContasReceberConfirmaValores
			// 
			this.ClientSize = new System.Drawing.Size(437, 319);
			this.Name = "FrmContasReceberConfirmaValores";
			this.pnlMain.ResumeLayout(false);
			this.pnlMain.PerformLayout();
			this.pnlContent.ResumeLayout(false);
			this.pnlLayout.ResumeLayout(false);
			this.pnlLayout.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
