/*
 * Helpers that change WinForms controls through a SynchronizationContext instead of touching them
 * directly from the calling thread. Enabling, showing, hiding and setting text all go through
 * PostCallback. PostCallback prefers Global.Context and falls back to the current thread's
 * context. Post is asynchronous, so the change takes effect later, not before these methods
 * return.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Veltatec.Win.UI.Extensions;
using PelnoDex.PDV.Sistema;

namespace PelnoDex.PDV.Extensions
{
	internal static class PdvControlExtension
	{
		#region PdvControlExtension

		public static void ClearControls(this Panel panel)
		{
			panel.InvokeIfRequired(p => p.Controls.Clear());
		}

		public static void PostCallback<TControl>(this TControl control, Action<TControl> action) where TControl : Control
		{
			SynchronizationContext syncContext = Global.Context ?? SynchronizationContext.Current;
			PostCallback(control, action, syncContext);
		}

		/// <summary>
		/// The action and control are captured in the posted delegate. Post's state argument is
		/// passed as null and not used.
		/// </summary>
		public static void PostCallback<TControl>(this TControl control, Action<TControl> action, SynchronizationContext context) where TControl : Control
		{
			context.Post(a => action(control), null);
		}

		public static void HabilitarDesabilitarControle(this Control control, bool b)
		{
			control.PostCallback(c => c.Enabled = b);
		}

		public static void MostrarEsconderControle(this Control control, bool b)
		{
			control.PostCallback(c => c.Visible = b);
		}

		public static void MostrarControle(this Control control) => control.MostrarEsconderControle(true);

		public static void EsconderControle(this Control control) => control.MostrarEsconderControle(false);

		public static void AtribuirTexto(this Control control, string texto)
		{
			control.PostCallback(c => c.Text = texto);
		}

		#endregion
	}
}
