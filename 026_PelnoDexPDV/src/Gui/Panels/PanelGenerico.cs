/*
 * Provides a base WinForms panel that applies the color theme on load and gives subclasses shared
 * helpers for dialogs, toasts, logging, form preferences and background work. Most helpers forward
 * to a static helper such as LogHelper, Toast, BackgroundWorkerHelper or
 * AppConfig.FormPreferences, and each dialog or toast is shown against the global main form.
 * Theming runs once, from OnLoad, so isAplicarTema and AposAplicarTema must be set before the
 * control loads. Every BackgroundWorkerHelper.RunTask call receives ShowMessageAction by
 * reference, so that helper can assign the delegate that ShowMessage later invokes. The error and
 * warning helpers that take an exception or a method name log before showing; the string-only ones
 * only show.
 */
using Veltatec.Win.UI.Gui.Forms;
using Veltatec.Win.UI.Gui.UserControls;
using Veltatec.Win.UI.Helpers;
using Veltatec.Win.UI.Theme;
using Veltatec.Win.UI.Utils;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Extensions;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;
using OpenAC.Net.TEF;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Gui.Panels
{
    public class PanelGenerico : UserControl
    {
        /// <summary>
        /// Reads the shared theme environment on every access, so it always reflects the current
        /// theme; it may be null, which AplicarTema guards against.
        /// </summary>
        [Browsable(false)]
        protected VeltatecColorTheme Tema => VeltatecColorThemeEnviroment.Tema;

        /// <summary>
        /// Callback invoked at the end of AplicarTema with the current theme, which can be null; it
        /// is not called when isAplicarTema is false.
        /// </summary>
        protected Action<VeltatecColorTheme> AposAplicarTema;

        /// <summary>
        /// When false, OnLoad skips the whole theming step: the theme helper, the borderColor
        /// update and the AposAplicarTema callback.
        /// </summary>
        protected bool isAplicarTema = true;
        /// <summary>
        /// Replaced by the theme's ContentBorderColor when the panel loads; stays black if theming
        /// is disabled or no theme is set.
        /// </summary>
        protected Color borderColor = Color.Black;
        /// <summary>
        /// Target of ShowMessage; while it is null, ShowMessage does nothing.
        /// </summary>
        protected Action<string> ShowMessageAction;

        /// <summary>
        /// Fill-docked container created in InitializeComponent.
        /// </summary>
        protected Panel pnlMain;
        private IContainer components = null;

        #region Propriedades

        /// <summary>
        /// Resolved from Global on each access; every dialog and toast helper below depends on it
        /// being set.
        /// </summary>
        [Browsable(false)]
        public FrmMain FrmMain => Global.FrmMain;

        [Browsable(false)]
        public SistemaModoOperacaoTipoEnum? ModoGourmetTipo => Global.ModoOperacaoTipo;

        #endregion

        /// <summary>
        /// AutoScaleMode is set to None again after the designer setup, and FontSizeHelper then
        /// sizes the fonts on the control.
        /// </summary>
        public PanelGenerico()
        {
            InitializeComponent();
            AutoScaleMode = AutoScaleMode.None;
            FontSizeHelper.SetContentFontSize(this);
        }

        #region Métodos

        private void AplicarTema()
        {
            if (!isAplicarTema)
                return;

            VeltatecColorThemeHelper.AplicarTema(this);
            // A null theme falls back to black.
            borderColor = Tema?.ContentBorderColor ?? Color.Black;
            // Runs last, so a subclass callback sees controls that are already themed.
            AposAplicarTema?.Invoke(Tema);
        }

        #endregion

        #region Overrides

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // base.OnLoad raises the Load event first, so Load handlers run before the theme is
            // applied.
            AplicarTema();
        }

        #endregion

        /// <summary>
        /// Logs the exception at the default Erro level, then shows only its Message in an error
        /// dialog.
        /// </summary>
        protected void ShowError(Exception ex)
        {
            GravarLogTask(ex);
            FrmMain.InvokeIfRequired(form => PdvControlUtils.ShowError(form, ex.Message));
        }

        protected void ShowError(string metodo, string msg)
        {
            GravarLogTask(metodo, msg);
            FrmMain.InvokeIfRequired(form => PdvControlUtils.ShowError(form, msg));
        }

        /// <summary>
        /// Shows the dialog without logging anything.
        /// </summary>
        protected void ShowError(string msg)
        {
            FrmMain.InvokeIfRequired(form => PdvControlUtils.ShowError(form, msg));
        }

        /// <summary>
        /// GravarLogTask defaults to Erro, so the log entry is recorded as an error even though the
        /// user sees a warning.
        /// </summary>
        protected void ShowWarning(Exception ex)
        {

            GravarLogTask(ex);
            FrmMain.InvokeIfRequired(form => ControlUtils.ShowWarning(form, ex.Message));
        }

        /// <summary>
        /// Only the method's Name is logged.
        /// </summary>
        protected void ShowWarning(MethodBase metodo, string msg)
        {
            ShowWarning(metodo.Name, msg);
        }

        protected void ShowWarning(string metodo, string msg)
        {

            GravarLogTask(metodo, msg);
            FrmMain.InvokeIfRequired(form => ControlUtils.ShowWarning(form, msg));
        }


        protected void ShowWarning(string msg)
        {
            FrmMain.InvokeIfRequired(form => ControlUtils.ShowWarning(form, msg));
        }

        protected void ShowInformation(string msg)
        {
            FrmMain.InvokeIfRequired(form => ControlUtils.ShowInformation(form, msg));
        }

        /// <summary>
        /// Routes an exception by type. Cancellations, including TaskCanceledException, which
        /// derives from OperationCanceledException, are dropped silently with no log. An
        /// InvalidOperationException or an XmlException becomes a logged warning; for example,
        /// ObjectDisposedException derives from InvalidOperationException and is therefore shown as
        /// a warning. Any other exception is logged and shown as an error.
        /// </summary>
        protected void AnalisarExcecao(Exception ex)
        {
            if (ex is OperationCanceledException)
                return;

            if (ex is InvalidOperationException e)
            {
                ShowWarning(e);
            }
            else if (ex is XmlException xmlException)
            {
                ShowWarning(xmlException);

            }
            else
                ShowError(ex);
        }

        /// <summary>
        /// Thin wrappers over the HabilitarDesabilitarControle and MostrarEsconderControle
        /// extension methods.
        /// </summary>
        protected static void HabilitarControle(Control control, bool b) => control.HabilitarDesabilitarControle(b);

        protected static void HabilitarControle(Control control) => HabilitarControle(control, true);

        protected static void DesabilitarControle(Control control) => HabilitarControle(control, false);

        protected static void MostrarEsconderControle(Control control, bool b) => control.MostrarEsconderControle(b);

        protected static void MostrarControle(Control control) => MostrarEsconderControle(control, true);

        protected static void EsconderControle(Control control) => MostrarEsconderControle(control, false);

        /// <summary>
        /// Every toast overload passes the same 5000 argument and positions the toast using the
        /// main form's X and Y margins.
        /// </summary>
        protected void ShowToast(string msg) => Toast.Show(FrmMain, msg, 5000, FrmMain.GetMargemX(), FrmMain.GetMargemY());

        protected void ShowToastSucess(string msg) => Toast.ShowSucess(FrmMain, msg, 5000, FrmMain.GetMargemX(), FrmMain.GetMargemY());

        protected void ShowToastInfo(string msg) => Toast.ShowInfo(FrmMain, msg, 5000, FrmMain.GetMargemX(), FrmMain.GetMargemY());

        protected void ShowToastWarning(string msg) => Toast.ShowWarning(FrmMain, msg, 5000, FrmMain.GetMargemX(), FrmMain.GetMargemY());

        protected void ShowToastError(string msg) => Toast.ShowError(FrmMain, msg, 5000, FrmMain.GetMargemX(), FrmMain.GetMargemY());

        /// <summary>
        /// Each log overload defaults to Erro when no type is given.
        /// </summary>
        protected static void GravarLogTask(Exception ex, SistemaLogTipoEnum tipoLog = SistemaLogTipoEnum.Erro) => LogHelper.GravarLogTask(ex, tipoLog);

        protected static void GravarLogTask(Exception ex, string msg, SistemaLogTipoEnum tipoLog = SistemaLogTipoEnum.Erro) => LogHelper.GravarLogTask(ex, msg, tipoLog);

        protected static void GravarLogTask(string metodo, string msg, SistemaLogTipoEnum tipoLog = SistemaLogTipoEnum.Erro) => LogHelper.GravarLogTask(metodo, msg, tipoLog);

        protected static void GravarLogTask(MethodBase metodo, string msg, SistemaLogTipoEnum tipoLog = SistemaLogTipoEnum.Erro) => LogHelper.GravarLogTask(metodo, msg, tipoLog);

        protected static void GravarLogOperadorTask(string msg) => LogHelper.GravarLogOperadorTask(msg);

        /// <summary>
        /// Any exception from the preference store is swallowed, so a failed write never reaches
        /// the caller.
        /// </summary>
        protected static void GravarFormPreference(Control control, string name, object value)
        {
            try
            {
                AppConfig.FormPreferences.WriteValue(control, name, value);
            }
            catch
            {
                //Ignora o erro pois isso é apenas um preference
            }
        }

        /// <summary>
        /// Any read failure returns defaultValue instead of throwing.
        /// </summary>
        protected static T LerFormPreference<T>(Control control, string name, T defaultValue)
        {
            try
            {
                return AppConfig.FormPreferences.ReadValue<T>(control, name, defaultValue);
            }
            catch
            {
                return defaultValue;
            }
        }

        protected static string NewLine(int total = 1) => StringUtils.NewLine(total);

        protected void ShowMessage(string msg)
        {
            ShowMessageAction?.Invoke(msg);
        }

        /// <summary>
        /// Passes an empty message; opacity defaults to 0.50 in every RunTask overload.
        /// </summary>
        protected void RunTask(Action action, double opacity = 0.50) => RunTask(string.Empty, action, opacity);

        protected void RunTask(string msg, Action action, double opacity = 0.50)
            => BackgroundWorkerHelper.RunTask(this, msg, action, opacity, ref ShowMessageAction);

        protected void RunTask(string msg, Func<Task> function, double opacity = 0.50)
            => BackgroundWorkerHelper.RunTask(this, msg, function, opacity, ref ShowMessageAction);

        protected void RunTask(Func<Task> function, double opacity = 0.50)
            => BackgroundWorkerHelper.RunTask(this, string.Empty, function, opacity, ref ShowMessageAction);

        /// <summary>
        /// Returns the value that BackgroundWorkerHelper hands back from running the function.
        /// </summary>
        protected T RunTask<T>(Func<T> function, double opacity = 0.5)
            => RunTask(string.Empty, function, opacity);

        protected T RunTask<T>(string msg, Func<T> function, double opacity = 0.5)
            => BackgroundWorkerHelper.RunTask(this, msg, function, opacity, ref ShowMessageAction);

        protected T RunTask<T>(string msg, Func<Task<T>> function, double opacity = 0.5)
            => BackgroundWorkerHelper.RunTask(this, msg, function, opacity, ref ShowMessageAction);

        /// <summary>
        /// Passes no message, opacity or ShowMessageAction to the helper.
        /// </summary>
        protected T RunTaskWithoutLoader<T>(Func<T> function)
            => BackgroundWorkerHelper.RunTaskWithoutLoader(this, function);

        /// <summary>
        /// Unlike RunTask, the outcome is delivered to actionCompleted as a TaskCompletionResult
        /// rather than returned, and no opacity argument is passed.
        /// </summary>
        protected void RunTaskContinueWith(
            string msg,
            Action action,
            Action<TaskCompletionResult> actionCompleted)
            => BackgroundWorkerHelper.RunTaskContinueWith(this, msg, action, actionCompleted);

        protected void RunTaskContinueWith(Action action, Action<TaskCompletionResult> actionCompleted)
            => RunTaskContinueWith(string.Empty, action, actionCompleted);

        protected void RunTaskContinueWith<T>(
            Func<T> function,
            Action<TaskCompletionResult<T>> actionCompleted)
            => RunTaskContinueWith(string.Empty, function, actionCompleted);

        protected void RunTaskContinueWith<T>(
                    Func<Task<T>> function,   // mantém Task<T>
                    Action<TaskCompletionResult<T>> actionCompleted)
            => RunTaskContinueWith(string.Empty, function, actionCompleted);

        protected void RunTaskContinueWith<T>(
            string msg,
            Func<T> function,
            Action<TaskCompletionResult<T>> actionCompleted)
            => BackgroundWorkerHelper.RunTaskContinueWith(this, msg, function, actionCompleted);

        protected void RunTaskContinueWith<T>(
            string msg,
            Func<Task<T>> function,
            Action<TaskCompletionResult<T>> actionCompleted)
            => BackgroundWorkerHelper.RunTaskContinueWith(this, msg, function, actionCompleted);

        /// <summary>
        /// Disposes the designer container, if one exists, before the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: pnlMain fills the 328x156 control, and layout is suspended while it is
        /// added.
        /// </summary>
        private void InitializeComponent()
        {
            pnlMain = new Panel();
            SuspendLayout();
            // 
            // pnlMain
            // 
            pnlMain.Dock = DockStyle.Fill;
            pnlMain.Location = new Point(0, 0);
            pnlMain.Margin = new Padding(0);
            pnlMain.Name = "pnlMain";
            pnlMain.Size = new Size(328, 156);
            pnlMain.TabIndex = 1;
            // 
            // PanelGenerico
            // 
            AutoScaleMode = AutoScaleMode.None;
            Controls.Add(pnlMain);
            Name = "PanelGenerico1";
            Size = new Size(328, 156);
            ResumeLayout(false);
        }
    }

}
