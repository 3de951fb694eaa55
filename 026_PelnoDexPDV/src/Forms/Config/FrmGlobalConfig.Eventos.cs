/*
 * Event handlers for the global configuration dialog. Checkbox handlers switch dependent controls
 * on or off, and the cash-drawer combos fill in or lock related fields. Two buttons exchange
 * settings with the Sistema Gestor through the IP, port and virtual directory typed on the form:
 * one fetches a parameter set and loads it into the controls, the other builds preferences with
 * GravarConfig and sends them through SalvarCongGestor. Remote calls go through the RunTask
 * wrappers at the end, which hand the work to BackgroundWorkerHelper with this form as owner.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using Veltatec.Win.UI.Helpers;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Sistema;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Model.Models.Cadastros.Empresa;

namespace PelnoDex.PDV.Forms.Config
{
	public partial class FrmGlobalConfig : FrmDialogConfirm
	{
		/// <summary>
		/// A child is enabled only while this checkbox is both enabled and checked. Disabling a
		/// checked parent therefore also disables the receipt options and the copies panel.
		/// </summary>
		private void ChkFinanceiroRecebimentoHabilita_EnabledChanged(object sender, EventArgs e)
		{
			chkFinanceiroRecebimentoImprimirTitulosAbertoAposBaixa.Enabled = ((CheckBox)sender).Enabled && ((CheckBox)sender).Checked;
			chkFinanceiroRecebimentoImprimirDplRefatura.Enabled = ((CheckBox)sender).Enabled && ((CheckBox)sender).Checked;
			chkFinanceiroRecebimentoIncluirDplRefaturaMovimentacaoRegistradora.Enabled = ((CheckBox)sender).Enabled && ((CheckBox)sender).Checked;
			chkFinanceiroRecebimentoRequerSenhaSuperBaixaDpl.Enabled = ((CheckBox)sender).Enabled && ((CheckBox)sender).Checked;
			chkFinanceiroRecebimentoConfirmarImpressaoRecibo.Enabled = ((CheckBox)sender).Enabled && ((CheckBox)sender).Checked;
			chkFinanceiroRecebimentoPermitirVisualizacaoRecibo.Enabled = ((CheckBox)sender).Enabled && ((CheckBox)sender).Checked;
			pnlFinanceiroQtdeViasReciboDpl.Enabled = ((CheckBox)sender).Enabled && ((CheckBox)sender).Checked;
		}

		/// <summary>
		/// Looks only at Checked. The EnabledChanged handler below also covers the case where the
		/// parent itself becomes disabled.
		/// </summary>
		private void ChkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora_CheckedChanged(object sender, EventArgs e)
		{
			chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradoraTotais.Enabled = ((CheckBox)sender).Checked;
		}

		/// <summary>
		/// If the parent is checked but disabled, the totals option still ends up disabled.
		/// </summary>
		private void ChkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora_EnabledChanged(object sender, EventArgs e)
		{
			chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradoraTotais.Enabled = ((CheckBox)sender).Enabled && ((CheckBox)sender).Checked;
		}

		/// <summary>
		/// The whole pnlEPharma panel is hidden while its fields change visibility, then shown
		/// again in finally, so it reappears even if a setter throws. b only controls the fields;
		/// the panel itself is visible afterwards in every case.
		/// </summary>
		private void HabilitarControlesEpharma(bool b)
		{
			try
			{
				base.Cursor = Cursors.WaitCursor;
				pnlEPharma.Visible = false;
				lblEpharmaAmbiente.Visible = b;
				pnlEpharmaAmbiente.Visible = b;
				lblEpharmaUrlHomologacao.Visible = b;
				txtEpharmaUrlHomologacao.Visible = b;
				lblEpharmaUrlProducao.Visible = b;
				txtEpharmaUrlProducao.Visible = b;
				lblEpharmaFtpImagens.Visible = b;
				txtEpharmaFtpImagens.Visible = b;
				lblEpharmaFtpLogin.Visible = b;
				txtEpharmaFtpLogin.Visible = b;
				lblEpharmaFtpSenha.Visible = b;
				txtEpharmaFtpSenha.Visible = b;
			}
			finally
			{
				pnlEPharma.Visible = true;
				base.Cursor = Cursors.Default;
			}
		}

		private void ChkEpharmaHabilitar_CheckedChanged(object sender, EventArgs e)
		{
			HabilitarControlesEpharma(((CheckBox)sender).Checked);
		}

		/// <summary>
		/// Enables or disables the Scanntech caixa label and text box together.
		/// </summary>
		private void HabilitarControlesScantech(bool b)
		{
			lblScanntechCaixaId.Enabled = b;
			txtScanntechCaixaId.Enabled = b;
		}

		private void ChkScanntechHabilitar_CheckedChanged(object sender, EventArgs e)
		{
			HabilitarControlesScantech(((CheckBox)sender).Checked);
		}

		private void BtnConfigGestorObter_Click(object sender, EventArgs e)
		{
			try
			{
				// The four required fields are checked in order, and the handler stops at the
				// first one that ControlUtils.FieldIsNull reports.
				if (ControlUtils.FieldIsNull(txtSistemaEmpresa, "Empresa"))
				{
					return;
				}
				if (ControlUtils.FieldIsNull(txtWsIp, lblWsIp))
				{
					return;
				}
				if (ControlUtils.FieldIsNull(txtWsPorta, lblWsPorta))
				{
					return;
				}
				if (ControlUtils.FieldIsNull(txtWsDiretorioVirtual, lblWsDiretorioVirtual))
				{
					return;
				}
				// A blank id leaves configGestorId null, so no specific configuration is asked
				// for. Non-numeric text aborts with a warning. Zero passes here, unlike in
				// SalvarCongGestor.
				int? configGestorId = null;
				if (txtConfigGestorId.Text.Length > 0)
				{
					if (!int.TryParse(txtConfigGestorId.Text, out var id))
					{
						ShowWarning(MethodBase.GetCurrentMethod(), "Configuração '" + txtConfigGestorId.Text + "' inválida.");
						return;
					}
					configGestorId = id;
				}
				// Non-numeric company text makes Convert.ToInt32 throw, and the outer catch hands
				// it to AnalisarExcecao.
				int empresaId = Convert.ToInt32(txtSistemaEmpresa.Text);
				string ip = txtWsIp.Text;
				string porta = txtWsPorta.Text;
				string diretorioVirtual = txtWsDiretorioVirtual.Text;
				// The lambda captures local copies of the form values instead of reading the text
				// boxes while the task runs.
				IList<PdvParametro> list = RunTask<IList<PdvParametro>>("Recebendo dados", () => SistemaGlobalService.PdvParametros(empresaId, configGestorId, ip, porta, diretorioVirtual));
				// With a blank id the warning reads "Configuração ''", and the form falls back to
				// CarregarConfigDefault.
				if (list == null || list.Count == 0)
				{
					ShowWarning(MethodBase.GetCurrentMethod(), $"Configuração '{configGestorId}' não encontrada no Sistema Gestor.");
					CarregarConfigDefault();
					return;
				}
				SistemaGlobalOperPreferencesVO preferencias;
				if (list.Count == 1)
				{
					preferencias = TransactionSistemaGlobalService.GetConfigOperPreferencesVOByPdvParametro(list[0]);
				}
				else if (list.Count > 1)
				{
					// With several matches the user picks one. If the selection is cancelled,
					// defaults are loaded instead.
					if (!FrmSelecionaConfigGestor.SelecionaConfiguracao(this, list, out var indice))
					{
						CarregarConfigDefault();
						return;
					}
					preferencias = TransactionSistemaGlobalService.GetConfigOperPreferencesVOByPdvParametro(list[indice.Value]);
				}
				else
				{
					preferencias = null;
				}
				// The conversion of the chosen PdvParametro can yield null, and that also falls
				// back to defaults.
				if (preferencias == null)
				{
					CarregarConfigDefault();
					return;
				}
				// These label texts are saved here and written back after CarregarConfig, so the
				// labels keep showing the previous configuration.
				string descricaoAtual = lblConfigGestorDescricao.Text;
				string ipAtual = lblConfigGestorIp.Text;
				int? sistemaConfigGestorId = configGestorId;
				int? sistemaConfigGestorId2 = preferencias.SistemaConfigGestorId;
				// Asks for confirmation when the requested and returned ids differ (null and a
				// value count as different), when the description differs, or when the IP differs.
				// Example: blank id field, returned id 5, gives a prompt. Answering anything but
				// Yes loads defaults.
				if (!((sistemaConfigGestorId.GetValueOrDefault() == sistemaConfigGestorId2.GetValueOrDefault()) & (sistemaConfigGestorId.HasValue == sistemaConfigGestorId2.HasValue) && !(descricaoAtual != preferencias.SistemaConfigGestorDescricao)) || ipAtual != preferencias.SistemaConfigGestorIp)
				{
					DialogResult dialogResult = PMessageBox.Show(this, "Deseja importar as configurações de " + preferencias.SistemaConfigGestorDescricao + " (IP: " + preferencias.SistemaConfigGestorIp + ")?", "Atenção", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					if (dialogResult != DialogResult.Yes)
					{
						CarregarConfigDefault();
						return;
					}
				}
				// After loading, the connection fields are put back to what the user typed, so the
				// imported preferences cannot replace the endpoint used for this request.
				CarregarConfig(preferencias);
				txtWsIp.Text = ip;
				txtWsPorta.Text = porta;
				txtWsDiretorioVirtual.Text = diretorioVirtual;
				lblConfigGestorDescricao.Text = descricaoAtual;
				lblConfigGestorIp.Text = ipAtual;
				ShowInformation($"Configuração '{preferencias.SistemaConfigGestorId}' importada com sucesso.");
				// Reuses the NFC-e button handler with the same sender and arguments to fetch the
				// last number right after the import.
				BtnNfceObterUltimoNumero_Click(sender, e);
			}
			catch (Exception ex)
			{
				AnalisarExcecao(ex);
			}
		}

		private void BtnConfigGestorSalvar_Click(object sender, EventArgs e)
		{
			try
			{
				if (ControlUtils.FieldIsNull(txtSistemaEmpresa, "Empresa"))
				{
					return;
				}
				if (ControlUtils.FieldIsNull(txtWsIp, lblWsIp))
				{
					return;
				}
				if (ControlUtils.FieldIsNull(txtWsPorta, lblWsPorta))
				{
					return;
				}
				if (ControlUtils.FieldIsNull(txtWsDiretorioVirtual, lblWsDiretorioVirtual))
				{
					return;
				}
				// A null result from GravarConfig ends the save before anything is sent.
				SistemaGlobalOperPreferencesVO sistemaGlobalOperPreferencesVO = GravarConfig();
				if (sistemaGlobalOperPreferencesVO == null)
				{
					return;
				}
				(int? configGestorId, Exception ex) tuple = SalvarCongGestor(sistemaGlobalOperPreferencesVO);
				int? configGestorId = tuple.configGestorId;
				Exception erro = tuple.ex;
				// The id box and the success message are updated only when ShowException returns
				// false for the returned error. Writing the id back means a later save or import
				// on this form sends that same id.
				if (!ShowException(erro))
				{
					txtConfigGestorId.Text = Convert.ToString(configGestorId);
					txtConfigGestorId.Focus();
					ShowInformation($"Configuração '{configGestorId}' salva com suscesso no Sistema Gestor.");
				}
			}
			catch (Exception ex)
			{
				AnalisarExcecao(ex);
			}
		}

		/// <summary>
		/// Returns the saved id or an error as a tuple instead of throwing. A blank id field sends
		/// null to PdvClientUtil. Text such as "abc" or "0" returns an InvalidOperationException
		/// without calling the service. Success is decided by whether the returned value has an id,
		/// in which case AtualizarControlesConfigGestor is refreshed first.
		/// </summary>
		private (int? configGestorId, Exception ex) SalvarCongGestor(SistemaGlobalOperPreferencesVO preferences)
		{
			int? configId = null;
			if (txtConfigGestorId.Text.Length > 0)
			{
				if (!int.TryParse(txtConfigGestorId.Text, out var id) || id == 0)
				{
					return (configGestorId: null, ex: new InvalidOperationException("Configuração '" + txtConfigGestorId.Text + "' inválida."));
				}
				configId = id;
			}
			(int? value, Exception ex) tuple = RunTask("Salvando configurações no Sistema Gestor", () => PdvClientUtil.SaveConfigPreferenciasSistemaGlobal(configId, preferences));
			int? novoId = tuple.value;
			Exception erro = tuple.ex;
			if (novoId.HasValue)
			{
				AtualizarControlesConfigGestor(novoId);
				return (configGestorId: novoId, ex: null);
			}
			return (configGestorId: null, ex: erro);
		}

		private void CmbGavetaTipoImpressora_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// The command text comes from the enum member's default value. It stays editable
				// only for Nenhum; any other printer type gets its fixed default and a locked box.
				// On failure the box is cleared and disabled.
				GavetaDinheiroTipoImpressoraEnum selectedItem = GetSelectedItem<GavetaDinheiroTipoImpressoraEnum>((ComboBox)sender);
				string defaultValue = EnumUtils.GetDefaultValue<string>(selectedItem);
				txtGavetaComando.Enabled = selectedItem == GavetaDinheiroTipoImpressoraEnum.Nenhum;
				txtGavetaComando.Text = defaultValue;
			}
			catch (Exception ex)
			{
				txtGavetaComando.Text = string.Empty;
				txtGavetaComando.Enabled = false;
				ShowError(ex);
			}
		}

		private void CmbGavetaTipoComunicacao_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// The port combo is usable only when communication is Porta.
				GavetaDinheiroTipoComunicacaoEnum selectedItem = GetSelectedItem<GavetaDinheiroTipoComunicacaoEnum>((ComboBox)sender);
				cmbGavetaPorta.Enabled = selectedItem == GavetaDinheiroTipoComunicacaoEnum.Porta;
			}
			catch (Exception ex)
			{
				ShowError(ex);
			}
		}

		/// <summary>
		/// Copies the font combo text straight into AppConfig.Preferences.FontName.
		/// </summary>
		private void GravarPreferenciaFontName()
		{
			AppConfig.Preferences.FontName = cmbSistemaFonte.Text;
		}

		private void ChkVendaHabilitarConsultaF9_CheckedChanged(object sender, EventArgs e)
		{
			chkVendaRequerSenhaSupervisorAoConsultarF9.Enabled = ((CheckBox)sender).Checked;
		}

		/// <summary>
		/// Same enabled-and-checked rule as the other EnabledChanged handlers, applied to the
		/// supervisor-password option.
		/// </summary>
		private void ChkVendaHabilitarConsultaF9_EnabledChanged(object sender, EventArgs e)
		{
			chkVendaRequerSenhaSupervisorAoConsultarF9.Enabled = ((CheckBox)sender).Enabled && ((CheckBox)sender).Checked;
		}

		private void ChkVendaIdentificarCanal_CheckedChanged(object sender, EventArgs e)
		{
			chkVendaIdentificarCanalVendaNaAberturaVenda.Enabled = ((CheckBox)sender).Checked;
		}

		/// <summary>
		/// Keeps the "ask at sale opening" option disabled whenever the channel checkbox is
		/// disabled or unchecked.
		/// </summary>
		private void ChkVendaIdentificarCanal_EnabledChanged(object sender, EventArgs e)
		{
			chkVendaIdentificarCanalVendaNaAberturaVenda.Enabled = ((CheckBox)sender).Enabled && ((CheckBox)sender).Checked;
		}

		/// <summary>
		/// The days-before-month-end field is editable only while the pending-check option is on.
		/// </summary>
		private void ChkNfceChecarPendencias_CheckedChanged(object sender, EventArgs e)
		{
			txtNfceQtdeDiasBloqueioAntesEncerrarMes.Enabled = ((CheckBox)sender).Checked;
		}

		/// <summary>
		/// Toggles the Zé Delivery refresh time, copies and printer controls along with their
		/// labels.
		/// </summary>
		private void HabilitarControlesZeDelivery(bool b)
		{
			lblZeDeliveryTempoAtualizarPedidos.Enabled = b;
			txtZeDeliveryTempoAtualizarPedidos.Enabled = b;
			lblZeDeliveryQtdeViasPedido.Enabled = b;
			txtZeDeliveryQtdeViasPedido.Enabled = b;
			lblZeDeliveryImpressora.Enabled = b;
			cmbZeDeliveryImpressora.Enabled = b;
		}

		private void ChkZeDeliveryHabilitar_CheckedChanged(object sender, EventArgs e)
		{
			HabilitarControlesZeDelivery(((CheckBox)sender).Checked);
		}

		/// <summary>
		/// Toggles the VipCommerce refresh time label and text box.
		/// </summary>
		private void HabilitarControlesVipCommerce(bool b)
		{
			lblVipCommerceTempoAtualizarPedidos.Enabled = b;
			txtVipCommerceTempoAtualizarPedidos.Enabled = b;
		}

		private void ChkVipCommerceHabilitar_CheckedChanged(object sender, EventArgs e)
		{
			HabilitarControlesVipCommerce(((CheckBox)sender).Checked);
		}

		/// <summary>
		/// Overloads that pass this form, the message, the delegate, 0.01 and ShowMessage by ref to
		/// BackgroundWorkerHelper. The parameterless-message form passes an empty string.
		/// </summary>
		private void RunTask(Action action)
		{
			RunTask(string.Empty, action);
		}

		private void RunTask(string msg, Action action)
		{
			BackgroundWorkerHelper.RunTask(this, msg, action, 0.01, ref ShowMessage);
		}

		private T RunTask<T>(string msg, Func<T> function)
		{
			return BackgroundWorkerHelper.RunTask(this, msg, function, 0.01, ref ShowMessage);
		}

		/// <summary>
		/// Disposes the components container only when disposing is true, then lets the base form
		/// clean up.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
