/*
 * Lets the user edit the web service host and port and, when receiving sync, the times of day for
 * data reception, all kept in the global preferences. The Shown event loads the saved preferences
 * into the controls. The confirm button rebuilds and checks the URL, collects the checked times
 * and saves them, closing with OK only if saving succeeds. Errors in loading or saving are shown
 * to the user instead of being thrown further.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Extensions;
using PelnoDex.PDV.Domain.Entities.Cadastro.Sistema;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Utils;
using Veltatec.Util.Lib.Windows.Controls;

namespace PelnoDex.PDV.Forms.Data
{
	public partial class FrmDataSyncMonitorConfig : FrmDialogConfirm
	{
		/// <summary>
		/// Set only by the parameterized constructor; with the parameterless one it keeps the
		/// enum's default value, and GravarConfig writes times only when it equals Receber.
		/// </summary>
		private readonly TipoSincronia tipoSincronia;

		public FrmDataSyncMonitorConfig()
		{
			InitializeComponent();
			IniComponent();
		}

		public FrmDataSyncMonitorConfig(TipoSincronia tipoSincronia) : this()
		{
			this.tipoSincronia = tipoSincronia;
			// Times can be edited only when receiving; for other types the list stays disabled,
			// though CarregarConfig still fills it.
			pnlHorarios.Enabled = tipoSincronia == TipoSincronia.Receber;
		}

		public static bool ConfigurarEnvio()
		{
			using (FrmDataSyncMonitorConfig frm = new FrmDataSyncMonitorConfig(TipoSincronia.Enviar))
			{
				frm.ShowDialog();
				// True only if BtnConfirmar_Click saved and set OK; closing the dialog any other
				// way gives false.
				return frm.DialogResult == DialogResult.OK;
			}
		}

		private void IniComponent()
		{
			try
			{
				Title = "Configurações";
				BtnConfirmar.Click += BtnConfirmar_Click;
				btnTestarServico.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnConfirmar);
				ActiveControl = txtIPWebServer;
			}
			catch (Exception ex)
			{
				ShowError(ex);
			}
		}

		private void CarregarConfig()
		{
			SistemaGlobalOperPreferencesVO preferences = PreferencesHelper.GetGlobalPreferences();

			// A missing or malformed stored URL throws here, and FrmDataSyncMonitorConfig_Shown
			// reports it. If the URL has no port, Uri.Port gives the scheme's default, for example
			// 80 for http.
			Uri webService = new Uri(preferences.SistemaWebServiceUrl);
			txtIPWebServer.Text = webService.DnsSafeHost;
			txtPortaWebServer.Text = Convert.ToString(webService.Port);

			// Adds two entries per hour, on the hour and at half past, 48 in all, in ascending
			// order.
			for (int i = 0; i < 24; i++)
			{
				string hora = StringUtils.PadLeftZero(i, 2) + ":00";
				string minutos = StringUtils.PadLeftZero(i, 2) + ":30";

				chkListHorarios.Items.AddRange(new object[] { hora, minutos });
			}

			if (StringUtils.IsEmpty(FormaterUtils.FormatString(preferences.SistemaRecebimentoDadosHoras)))
			{
				return;
			}

			// Stored times are separated by ';'. Each piece must equal a list entry's text
			// exactly, so a piece that matches none, such as the empty one after a trailing ';',
			// checks nothing.
			string[] horarios = FormaterUtils.FormatString(preferences.SistemaRecebimentoDadosHoras).Split(';');

			foreach (string horario in horarios)
			{
				for (int i = 0; i < chkListHorarios.Items.Count; i++)
				{
					if (chkListHorarios.Items[i].Equals(horario))
					{
						chkListHorarios.SetItemChecked(i, true);
						break;
					}
				}
			}
		}


		private void GravarConfig()
		{
			SistemaGlobalOperPreferencesVO preferences = PreferencesHelper.GetGlobalPreferences();

			Uri webService = new Uri(preferences.SistemaWebServiceUrl);
			string novoWebservice = $"{webService.Scheme}://{txtIPWebServer.Text}:{txtPortaWebServer.Text}{webService.AbsolutePath}";

			if (!Uri.TryCreate(novoWebservice, UriKind.Absolute, out _))
			{
				throw new Exception("Endereço ou porta do servidor inválido.");
			}

			preferences.SistemaWebServiceUrl = novoWebservice;

			if (tipoSincronia == TipoSincronia.Receber)
			{
				string horariosEnvioDados = "";

				if (chkListHorarios.CheckedIndices.Count > 0)
				{
					// Each checked entry is followed by ';', for example "08:00;12:30;", which is
					// the format CarregarConfig splits.
					horariosEnvioDados = chkListHorarios.CheckedIndices.Cast<int>().Aggregate(horariosEnvioDados, (current, item) => current + chkListHorarios.Items[item] + ";");
				}

				if (StringUtils.IsEmpty(horariosEnvioDados))
				{
					// Moves to the times tab so the user sees what needs fixing.
					tabControl1.SelectedIndex = 1;
					throw new Exception("É necessário marcar pelo menos um horário.");
				}

				preferences.SistemaRecebimentoDadosHoras = horariosEnvioDados;
			}

			// Nothing is saved if any check above throws.
			PreferencesHelper.SavePreferences(preferences);
		}

		private void BtnConfirmar_Click(object sender, EventArgs e)
		{
			try
			{
				GravarConfig();

				DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception ex)
			{
				ShowError(ex);
			}
		}

		private void FrmDataSyncMonitorConfig_Shown(object sender, EventArgs e)
		{
			try
			{
				CarregarConfig();
			}
			catch (Exception ex)
			{
				ShowError(ex);
			}
		}

		private void BtnTestarServico_Click(object sender, EventArgs e)
		{
			try
			{
				string ip = txtIPWebServer.Text;
				string porta = txtPortaWebServer.Text;

				(bool Sucesso, string Mensagem) = WebServiceUtils.TestarServico(this, ip, porta, "PDVWeb");

				if (!Sucesso)
				{
					ShowWarning(MethodBase.GetCurrentMethod(), Mensagem);
					return;
				}

				ShowInformation(Mensagem);
			}
			catch (Exception ex)
			{
				// A failed test is shown as a warning, not through ShowError like the other
				// handlers.
				ShowWarning(MethodBase.GetCurrentMethod(), ExceptionUtils.GetMessages(ex));
			}
		}
	}
}
