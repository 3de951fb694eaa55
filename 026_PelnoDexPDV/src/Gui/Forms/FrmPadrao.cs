using PelnoDex.PDV.Config;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Utils;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelnoDex.PDV.Gui.Forms
{
	/// <summary>
	/// Formulário base por padrão do sistema.
	/// </summary>
	public class FrmPadrao : Veltatec.Win.UI.Gui.Forms.FrmPadrao
	{
		/// <summary>
		/// Construtor default.
		/// </summary>
		public FrmPadrao()
		{
			Icon = SistemaUtils.GetDefaultIcon();
			HideParentPanel = SistemaHelper.GetIsFrmFundoVisible();
			Font = new Font(GetFoneName(), Font.Size);
		}

		/// <summary>
		/// Evento disparado antes de o formulário ser exibido.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if (CenterForm)
			{
				PdvControlUtils.CenterForm(this);
			}
		}

		/// <summary>
		/// Evento disparado depois do formulário estar visível
		/// </summary>
		/// <param name="e"></param>
		protected override void OnShown(EventArgs e)
		{
			PdvControlUtils.HideParentPanel(this, HideParentPanel);

			base.OnShown(e);
		}

		/// <summary>
		/// Evento disparado quando o formulário está sendo fechado.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);

			// The background is restored only when the close is not cancelled, so it stays dimmed
			// while this form remains open.
			if (!e.Cancel)
			{
				PdvControlUtils.ShowParentPanel(this, HideParentPanel);
			}
		}

		/// <summary>
		/// Método para retornar o nome da fonte padrão do sistema.
		/// </summary>
		/// <returns></returns>
		protected string GetFoneName()
		{
			return AppConfig.Preferences.FontName;
		}
	}
}
