/*
 * Handles a Pix payment for an operation identified by encrypted query-string values. Every
 * request re-reads those values into fields. On first load the page selects the default Pix bank
 * account and shows its key and QR code. Changing the account on blur refreshes that display. On
 * confirm, the amount is checked against the remaining value. Inside one transaction, any existing
 * billing and its installments are replaced by a new billing with a single installment. Afterwards
 * the page either triggers the parent button script or clears the form.
 */
using System;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Web.Util;
using Veltatec.Base.Validators;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Financeiro;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Operacoes.Financeiro;
using System.Collections.Generic;
using PelnoDex.Web.Operacoes.Atendimento.Faturamento;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Operacoes.Atendimento.Faturamento
{
	public partial class FrmAtendimentoFaturamentoPix : WPGenerica
	{
		#region Definições

		/// <summary>
		/// Filled from the query string on every Page_Load, including direct-event postbacks, so
		/// later event handlers see the same values as the first load.
		/// </summary>
		private string operacaoPrimaryKey;
		private decimal valorRestante;
		private string parentButton;
		private string faturamentoPrimaryKey;
		private bool isConfirmar;
		private bool isConsultar;

		#endregion

		#region Page methods

		protected override void Page_Load(object sender,
										  EventArgs e)
		{
			base.Page_Load(sender,
						   e);

			try
			{
				var txtField =
					new FinanceiroContaBancariaVO();

				txtContaBancaria.SetDataColumn(() => txtField,
											   null);

				txtContaBancaria.DefaultTextControl =
					txtContaBancariaDescricao;

				txtContaBancaria.ConsultaUrl =
					"~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancaria.aspx";

				// The lookup offers only active accounts that have a Pix key.
				txtContaBancaria.AddPreFilter(() => txtField.Ativo,
											  true);

				txtContaBancaria.AddPreFilter(() => txtField.ChavePix != null);


				txtContaBancaria.DirectEvents.TriggerClick.Event +=
					UserControlsExtension.TriggerFieldConsultaClick_Event;

				txtContaBancaria.DirectEvents.SpecialKey.Event +=
					UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

				txtContaBancaria.DirectEvents.Blur.Event +=
					TxtContaBancaria_Blur;

				var queryString =
					Page.Request.QueryString;

				operacaoPrimaryKey =
					EncryptUtils.Decrypt(queryString["Operacao"]);


				// The decrypted value is parsed with ToDecimalPTBR and is the upper limit for the
				// amount at confirmation.
				valorRestante =
					EncryptUtils.Decrypt(queryString["ValorMaximo"]).ToDecimalPTBR();

				// Only the presence of PreVenda matters, not its value; it marks the saved billing
				// as confirmed.
				if (queryString["PreVenda"] != null)
				{
					isConfirmar = true;
				}

				// With a parent button, Back first runs that button's click script and then hides
				// the parent control; without one it only hides.
				if (queryString["ParentButton"] != null)
				{
					parentButton =
						EncryptUtils.Decrypt(queryString["ParentButton"]);

					btnVoltar.Listeners.Click.Handler +=
						ControlUtils.GetParentButtonClick(parentButton);

					btnVoltar.Listeners.Click.Handler +=
						ControlUtils.GetHideParentControl("");
				}
				else
				{
					btnVoltar.Listeners.Click.Handler +=
						ControlUtils.GetHideParentControl("");
				}


				if (queryString["FaturamentoKeys"] != null)
				{
					faturamentoPrimaryKey = EncryptUtils.Decrypt(queryString["FaturamentoKeys"]);
				}

				if (queryString["IsConsulta"] != null)
				{
					isConsultar = EncryptUtils.Decrypt(queryString["IsConsulta"]).ToBoolean();
				}

				// Runs only on the initial request. The panel stays disabled while it is filled,
				// and the amount defaults to the full remaining value.
				if (!IsPostBack)
				{
					formPanel.Disabled = true;

					lblValorRestante.Text = FormaterUtils.FormatDecimal(valorRestante);
					txtValor.Text = FormaterUtils.FormatDecimal(valorRestante);

					// Consult mode locks the amount and hides Confirm, so nothing can be saved
					// from this page.
					if (isConsultar)
					{
						txtValor.Disabled = true;

						btnConfirmar.Visible = false;
					}

					var contaDefault = ContaBancariaBusiness.GetContaBancariaPixPadrao();
					txtContaBancaria.SearchEntity(contaDefault);
					PreencherDadosPix(contaDefault);

					formPanel.Disabled = false;

					txtValor.Focus();

					txtValor.SelectText();
				}
			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// The label is cleared and the QR panel hidden first, so a previous account's data never
		/// stays visible. An empty key returns before the QR step, so no QR code shows either. The
		/// key is tested in order: CPF, then CNPJ, then e-mail; anything else is formatted as a
		/// phone. If formatting throws, the raw key is shown.
		/// </summary>
		private void PreencherDadosPix(FinanceiroContaBancariaVO contaPix)
		{
			try
			{
				lblChave.Text = string.Empty;

				pnlBarCode.Hidden = true;

				if (string.IsNullOrEmpty(contaPix?.ChavePix))
				{
					return;
				}

				if (ValidatorHelper.ValidarCpf(contaPix.ChavePix))
				{
					lblChave.Text =
						contaPix.ChavePix.FormatCpf();
				}
				else if (ValidatorHelper.ValidarCnpj(contaPix.ChavePix))
				{
					lblChave.Text =
						contaPix.ChavePix.FormatCnpj();
				}
				else if (ValidatorHelper.ValidarEmail(contaPix.ChavePix.ToLower()))
				{
					lblChave.Text =
						contaPix.ChavePix.ToLower();
				}
				else
                {
					lblChave.Text =
						contaPix.ChavePix.FormatPhone();
				}
			}
			catch
			{
				lblChave.Text = contaPix?.ChavePix;
			}

			// The QR image is generated at the image's own width and height, and only when the
			// account has QR content.
			if (!string.IsNullOrEmpty(contaPix?.ChavePixQrCode))
			{
				imgBarCode.SetSrc(
					ImageUtils.GerarQRCode(
					imgBarCode.Width,
					imgBarCode.Height,
					contaPix.ChavePixQrCode));

				pnlBarCode.Hidden = false;
			}
		}



		#endregion

		#region Events

		/// <summary>
		/// Re-reads the entity now selected in the search field and redraws the key and QR code.
		/// Errors appear as a message box instead of breaking the page.
		/// </summary>
		private void TxtContaBancaria_Blur(object sender,
										   DirectEventArgs e)
		{
			try
			{
				var contaBancaria =
					(PEntitySearchField)sender;
				
				var conta =
					contaBancaria.GetEntity<FinanceiroContaBancariaVO>();

				PreencherDadosPix(conta);
			}
			catch (Exception ex)
			{
				ControlUtils.ShowMessageBox(ex.Message);
			}
		}

		protected void BtnConfirmar_Click(object sender,
										  DirectEventArgs e)
		{
			try
			{
				var contaBancaria =
					txtContaBancaria.GetEntity<FinanceiroContaBancariaVO>();

				if (contaBancaria == null)
				{
					ControlUtils.ShowMessageBox("Selecione uma conta de Pix.");
					return;
				}

				decimal valor =
					txtValor.GetDecimalValue();

				// Zero and negative amounts are rejected here.
				if (valor <= decimal.Zero)
				{
					ControlUtils.ShowMessageBox("O valor deve ser maior que zero.");
					return;
				}

				// The amount may equal the remaining value but not exceed it: with 100 remaining,
				// 100 passes and 120 is rejected.
				if (valor > valorRestante)
				{
					ControlUtils.ShowMessageBox("O valor não pode ser maior que o valor restante.");

					return;
				}

				var formaPagamento =
					FormaPagamentoBusiness.GetFormaPix();

				if (formaPagamento == null)
				{
					ControlUtils.ShowMessageBox("É necessário configurar pelo menos uma forma de pagamento de pix.");
					return;
				}



				using (IEntityManager em =
					EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
				{
					try
					{
						em.BeginTransaction();

						// The check above already ensures valor does not exceed valorRestante, so
						// this yields valor. For example, 80 of 100 remaining gives 80.
						decimal valorFatura =
							valorRestante > valor ? valor : valorRestante;

						var atendimento =
								new AtendimentoVO();

						// Loads the operation together with its client, keyed by the decrypted
						// operation key.
						atendimento =
							em.GetEntityByCriteria(atendimento,
												   ExpressionList.New(() => atendimento,
																	  () => atendimento.Cliente),
												   DetachedCriteria.NewFromKeys(atendimento,
																				operacaoPrimaryKey));

						var atendimentoFaturamento =
							new AtendimentoFaturamentoVO();

						var atendimentoFaturamentoParcela =
							new AtendimentoFaturamentoParcelaVO();

						// On an edit, the old installments are deleted before their billing row,
						// both scoped by billing, operation and company ids. A fresh object is
						// then created so the save inserts a new record.
						if (faturamentoPrimaryKey != null)
						{
							atendimentoFaturamento =
								em.GetEntityByCriteria(atendimentoFaturamento,
													   ExpressionList.New(() => atendimentoFaturamento.Id,
																		  () => atendimentoFaturamento.Atendimento.Id,
																		  () => atendimentoFaturamento.Atendimento.Empresa.Id),
													   DetachedCriteria.NewFromKeys(atendimentoFaturamento,
																					faturamentoPrimaryKey));

							em.Delete(atendimentoFaturamentoParcela,
									  DetachedCriteria.New(() => atendimentoFaturamentoParcela.AtendimentoFaturamento.Id == atendimentoFaturamento.Id,
														   () => atendimentoFaturamentoParcela.AtendimentoFaturamento.Atendimento.Id == atendimentoFaturamento.Atendimento.Id,
														   () => atendimentoFaturamentoParcela.AtendimentoFaturamento.Atendimento.Empresa.Id == atendimentoFaturamento.Atendimento.Empresa.Id));

							em.Delete(atendimentoFaturamento,
									  DetachedCriteria.NewFromKeys(atendimentoFaturamento,
																   faturamentoPrimaryKey));

							atendimentoFaturamento =
								new AtendimentoFaturamentoVO();
						}


						atendimentoFaturamento.Atendimento =
							atendimento;

						atendimentoFaturamento.FormaPagamento =
							formaPagamento;

						atendimentoFaturamento.QtdParcelas =
							1;

						atendimentoFaturamento.Tipo =
							FaturamentoTipoEnum.Pix;

						atendimentoFaturamento.ValorPago =
							valor;

						atendimentoFaturamento.ValorFatura =
							valorFatura;

						atendimentoFaturamento.ContaBancaria =
							contaBancaria;

						// Runs after all amounts and the account are set, because the
						// apportionment is computed from this billing.
						FormaPagamentoBusiness.SetValorRateio(em,
																  atendimentoFaturamento);

						atendimentoFaturamento.IsConfirmado =
							isConfirmar;

						em.Save(atendimentoFaturamento);

						// Exactly one installment is created, holding the whole billed amount.
						atendimentoFaturamentoParcela =
							new AtendimentoFaturamentoParcelaVO();

						atendimentoFaturamentoParcela.AtendimentoFaturamento =
							atendimentoFaturamento;

						atendimentoFaturamentoParcela.Valor =
							valorFatura;

						// Called after Valor is assigned, since the installment's apportionment
						// depends on it.
						FormaPagamentoBusiness.SerValorRateioParcela(em,
									 new List<AtendimentoFaturamentoParcelaVO>()
									 { atendimentoFaturamentoParcela });

						// Emission and due date are both the current time.
						atendimentoFaturamentoParcela.Emissao =
							DateTime.Now;

						atendimentoFaturamentoParcela.Vencimento =
							DateTime.Now;

						atendimentoFaturamentoParcela.Tipo =
							atendimentoFaturamento.Tipo;

						em.Save(atendimentoFaturamentoParcela);

						em.CommitTransaction();

					}
					catch
					{
						// Undoes any deletes and inserts, then rethrows. The outer catch shows the
						// message, and the navigation below is skipped.
						em.RollbackTransaction();

						throw;
					}
				}

				// Reached only after a successful commit. It either returns to the parent screen
				// or clears the fields for another entry.
				if (parentButton != null)
				{

					ControlUtils.Call(ControlUtils.GetParentButtonClick(parentButton));
					ControlUtils.Call(ControlUtils.GetHideParentControl(""));
				}
				else
				{
					ControlUtils.LimpaTodosOsCamposNoContainer(this.formPanel);
				}

			}
			catch (Exception ex)
			{
				ControlUtils.ShowMessageBox(ex.Message);
			}
		}

		#endregion

		/// <summary>
		/// Exposes the master page as WMGenericBase; the cast throws if the page uses a different
		/// master type.
		/// </summary>
		public new WMGenericBase Master =>
			(WMGenericBase)base.Master;
	}
}
