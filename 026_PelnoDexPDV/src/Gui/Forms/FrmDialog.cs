/*
 * Base for the PDV's dialog forms, built on the library FrmDialog. It sets the icon, the
 * configured font family and the default action keys, hides the parent panel when the form is
 * shown, and restores it when closing is not cancelled. The rest gives subclasses one place to
 * log, show messages, sort exceptions into warnings or errors, and run work through
 * BackgroundWorkerHelper with a loading message. Each RunTask call hands the ShowMessage field to
 * that helper by reference, so the field holds whatever the helper last stored in it.
 */
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Utils;
using System.Windows.Forms;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Helpers;
using System;
using System.Drawing;
using Veltatec.Win.UI.Helpers;

namespace PelnoDex.PDV.Gui.Forms
{
    public class FrmDialog : Veltatec.Win.UI.Gui.Forms.FrmDialog
    {
        /// <summary>
        /// Font sizes in points offered to subclasses; this class does not apply them itself.
        /// </summary>
        protected const float FONT_SIZE_LARGE = 15.75f;
        protected const float FONT_SIZE_CONTRAST = 26.25f;
        protected Action<string> ShowMessage = null;

        public FrmDialog()
        {
            Icon = SistemaUtils.GetDefaultIcon();

            createDefaultActionsKeys = true;

            HideParentPanel = SistemaHelper.GetIsFrmFundoVisible();
            Font = new Font(GetFoneName(), Font.Size);
            pnlMain.Font = new Font(GetFoneName(), pnlMain.Font.Size);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (CenterForm)
            {
                PdvControlUtils.CenterForm(this);
            }
        }

        protected override void OnShown(EventArgs e)
        {
            // The parent panel is hidden before base.OnShown raises Shown, so Shown handlers
            // already see it hidden.
            PdvControlUtils.HideParentPanel(this, HideParentPanel);
            base.OnShown(e);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);

            if (!e.Cancel)
            {
                PdvControlUtils.ShowParentPanel(this, HideParentPanel);

            }
        }

        protected void ShowError(Exception ex)
        {
            LogHelper.GravarLogTask(ex, SistemaLogTipoEnum.Debug);
            this.InvokeIfRequired(form => PdvControlUtils.ShowError(form, ex.Message));
        }

        protected void ShowError(string message)
        {
            this.InvokeIfRequired(form => ControlUtils.ShowError(form, message));
        }

        protected void ShowWarning(Exception ex)
        {
            LogHelper.GravarLogTask(ex, SistemaLogTipoEnum.Debug);
            this.InvokeIfRequired(form => ControlUtils.ShowWarning(form, ex.Message));
        }

        protected void ShowWarning(string msg)
        {
            this.InvokeIfRequired(form => ControlUtils.ShowWarning(form, msg));
        }

        /// <summary>
        /// Logs the message under the given method name at Debug level, then shows it; the
        /// string-only message overloads do not log.
        /// </summary>
        protected void ShowWarning(string metodo, string msg)
        {
            LogHelper.GravarLogTask(metodo, msg, SistemaLogTipoEnum.Debug);
            ShowWarning(msg);
        }

        protected void ShowInformation(string msg)
        {
            this.InvokeIfRequired(form => ControlUtils.ShowInformation(form, msg));
        }

        /// <summary>
        /// OperationCanceledException, including TaskCanceledException, is ignored.
        /// InvalidOperationException and NotImplementedException are logged and shown as warnings.
        /// Every other exception is logged and shown through PdvControlUtils.ShowError.
        /// </summary>
        protected void AnalisarExcecao(Exception ex)
        {
            if (ex is OperationCanceledException)
                return;

            var iex = ex as InvalidOperationException;

            if (iex != null)
            {
                ShowWarning(iex);
                return;
            }

            var nex = ex as NotImplementedException;

            if (nex != null)
            {
                ShowWarning(nex);
                return;
            }

            ShowError(ex);
        }

        protected static void GravarLogOperadorTask(string msg)
        {
            LogHelper.GravarLogOperadorTask(msg);
        }

        protected static void GravarLogTask(Exception ex, SistemaLogTipoEnum tipoLog = SistemaLogTipoEnum.Debug)
        {
            LogHelper.GravarLogTask(ex, tipoLog);
        }

        protected static void GravarLogTask(Exception ex, string msg, SistemaLogTipoEnum tipoLog = SistemaLogTipoEnum.Debug)
        {
            LogHelper.GravarLogTask(ex, msg, tipoLog);
        }

        protected static string NewLine(int total = 1)
        {
            return StringUtils.NewLine(total);
        }

        protected static string GetFoneName()
        {
            return AppConfig.Preferences.FontName;
        }

        /// <summary>
        /// Both RunTask overloads pass ShowMessage by ref, so the helper can assign the field and
        /// later calls receive its current value.
        /// </summary>
        protected void RunTask(string msg, Action action, double opacity = 0.5)
        {
            BackgroundWorkerHelper.RunTask(this, msg, action, opacity, ref ShowMessage);
        }

        protected T RunTask<T>(string msg, Func<T> function, double opacity = 0.5)
        {
            return BackgroundWorkerHelper.RunTask(this, msg, function, opacity, ref ShowMessage);
        }

        /// <summary>
        /// Takes no opacity and does not pass ShowMessage, unlike the two RunTask overloads; the
        /// outcome is delivered to actionCompleted instead of being returned.
        /// </summary>
        protected void RunTaskContinueWith<T>(string msg, Func<T> function, Action<TaskCompletionResult<T>> actionCompleted)
        {
            BackgroundWorkerHelper.RunTaskContinueWith(this, msg, function, actionCompleted);
        }
    }
}
