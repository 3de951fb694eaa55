/*
 * Base for the PDV's confirmation dialogs, built on the library FrmDialogConfirm. It has the same
 * setup as the other PDV dialogs: icon, configured font family, default action keys, and a parent
 * panel that is hidden on show and restored when closing is not cancelled. On top of that it
 * offers a yes/no Confirm prompt, ShowException for optional exceptions, and several RunTask
 * overloads that hand work to BackgroundWorkerHelper. Warnings that carry a method name are logged
 * under that name and then routed through the virtual ShowWarning(string), so a subclass can
 * change how every such warning is displayed.
 */
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Utils;
using System.Windows.Forms;
using PelnoDex.PDV.Domain.Enums;
using System;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Config;
using System.Drawing;
using System.Reflection;
using Veltatec.Win.UI.Helpers;
using System.Threading.Tasks;

namespace PelnoDex.PDV.Gui.Forms
{
    public class FrmDialogConfirm : Veltatec.Win.UI.Gui.Forms.FrmDialogConfirm
    {
        protected const float FONT_SIZE_LARGE = 15.75f;
        protected Action<string> ShowMessage = null;

        public FrmDialogConfirm()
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
            GravarLogTask(ex, SistemaLogTipoEnum.Debug);
            this.InvokeIfRequired(form => PdvControlUtils.ShowError(form, ex.Message));
        }

        protected void ShowWarning(Exception ex)
        {
            GravarLogTask(ex, SistemaLogTipoEnum.Debug);
            this.InvokeIfRequired(form => ControlUtils.ShowWarning(form, ex.Message));
        }

        /// <summary>
        /// Virtual so subclasses can replace the display; both ShowWarning overloads that take a
        /// method name end up here after logging.
        /// </summary>
        protected virtual void ShowWarning(string msg)
        {
            this.InvokeIfRequired(form => ControlUtils.ShowWarning(form, msg));
        }

        protected void ShowWarning(string metodo, string msg)
        {
            GravarLogTask(metodo, msg, SistemaLogTipoEnum.Debug);
            ShowWarning(msg);
        }

        /// <summary>
        /// Only metodo.Name is logged, so passing MethodBase.GetCurrentMethod() records the calling
        /// method's name; a null metodo throws before anything is logged or shown.
        /// </summary>
        protected void ShowWarning(MethodBase metodo, string msg)
        {
            GravarLogTask(metodo.Name, msg, SistemaLogTipoEnum.Debug);
            ShowWarning(msg);
        }

        protected void ShowInformation(string msg)
        {
            this.InvokeIfRequired(form => ControlUtils.ShowInformation(form, msg));
        }

        /// <summary>
        /// Returns the answer from PMessageBox.Confirm, shown with the question icon; the caption
        /// defaults to "Atenção".
        /// </summary>
        protected bool Confirm(string text, string caption = "Atenção")
        {
            return this.InvokeIfRequired(form => PMessageBox.Confirm(form, text, caption, MessageBoxIcon.Question));
        }

        /// <summary>
        /// Returns false only when exception is null. Any other exception returns true, even an
        /// OperationCanceledException that AnalisarExcecao ignores without showing anything, so
        /// true means an exception was present, not that a message appeared.
        /// </summary>
        protected bool ShowException(Exception exception)
        {
            if (exception == null)
                return false;

            AnalisarExcecao(exception);

            return true;
        }

        /// <summary>
        /// None of the three checked types derives from another, so the order of the checks does
        /// not change the outcome: cancellation is ignored, InvalidOperationException and
        /// NotImplementedException are logged and shown as warnings, and all others are logged and
        /// shown as errors.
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

        protected static void GravarLogTask(string metodo, string msg, SistemaLogTipoEnum tipoLog = SistemaLogTipoEnum.Debug)
        {
            LogHelper.GravarLogTask(metodo, msg, tipoLog);
        }

        protected static string NewLine(int total = 1)
        {
            return StringUtils.NewLine(total);
        }

        protected static string GetFoneName()
        {
            return AppConfig.Preferences.FontName;
        }

        protected void RunTask(Action action, double opacity = 0.5)
        {
            RunTask(string.Empty, action, opacity);
        }

        protected void RunTask(string msg, Action action, double opacity = 0.5)
        {
            BackgroundWorkerHelper.RunTask(this, msg, action, opacity, ref ShowMessage);
        }

        protected T RunTask<T>(string msg, Func<T> function, double opacity = 0.5)
        {
            return BackgroundWorkerHelper.RunTask<T>(this, msg, function, opacity, ref ShowMessage);
        }

        /// <summary>
        /// Overload for asynchronous work: the function returns a Task&lt;T&gt;, while this method
        /// still returns T to the caller.
        /// </summary>
        protected T RunTask<T>(string msg, Func<Task<T>> function, double opacity = 0.5)
        {
            return BackgroundWorkerHelper.RunTask(this, msg, function, opacity, ref ShowMessage);
        }

        /// <summary>
        /// Runs the function through the helper without a message, opacity or ShowMessage.
        /// </summary>
        protected T RunTaskWithoutLoader<T>(Func<T> function)
        {
            return BackgroundWorkerHelper.RunTaskWithoutLoader(this, function);
        }
    }
}
