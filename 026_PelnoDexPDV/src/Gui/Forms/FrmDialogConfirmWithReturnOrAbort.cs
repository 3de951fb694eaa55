/*
 * Adapts the library's return-or-abort confirmation dialog to the PDV. The constructor sets the
 * icon, the configured font family and the parent-panel flag. The lifecycle overrides center the
 * form, hide the parent panel when it is shown, and restore it once closing is not cancelled. The
 * message helpers below show errors, warnings and information on this form; errors, and warnings
 * that carry a method name, are logged at Debug level.
 */
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Utils;
using System.Windows.Forms;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Helpers;
using System;
using System.Drawing;
using System.Reflection;

namespace PelnoDex.PDV.Gui.Forms
{
    public class FrmDialogConfirmWithReturnOrAbort : Veltatec.Win.UI.Gui.Forms.FrmDialogConfirmWithReturnOrAbort
    {
        protected const float FONT_SIZE_LARGE = 15.75f;

        public FrmDialogConfirmWithReturnOrAbort()
        {
            Icon = SistemaUtils.GetDefaultIcon();

            HideParentPanel = SistemaHelper.GetIsFrmFundoVisible();
            Font = new Font(GetFoneName(), Font.Size);
            pnlMain.Font = new Font(GetFoneName(), pnlMain.Font.Size);
        }

        /// <summary>
        /// base.OnLoad runs first, so Load handlers have run before the form is centered, and
        /// centering happens only when CenterForm is set.
        /// </summary>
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

        protected void ShowInformation(string msg)
        {
            this.InvokeIfRequired(form => ControlUtils.ShowInformation(form, msg));
        }

        /// <summary>
        /// Logs under metodo.Name through the string overload, then shows the text; metodo must not
        /// be null.
        /// </summary>
        protected void ShowWarning(MethodBase metodo, string msg)
        {
            ShowWarning(metodo.Name, msg);
        }

        protected void ShowWarning(string metodo, string msg)
        {
            GravarLogTask(metodo, msg, SistemaLogTipoEnum.Debug);
            ShowWarning(msg);
        }

        /// <summary>
        /// Shows the warning without logging; the overloads that take a method name log before
        /// calling it.
        /// </summary>
        protected void ShowWarning(string msg)
        {
            this.InvokeIfRequired(form => ControlUtils.ShowWarning(form, msg));
        }

        protected void GravarLogTask(Exception ex, SistemaLogTipoEnum tipoLog = SistemaLogTipoEnum.Debug)
        {
            LogHelper.GravarLogTask(ex, tipoLog);
        }

        protected void GravarLogTask(string metodo, string msg, SistemaLogTipoEnum tipoLog = SistemaLogTipoEnum.Debug)
        {
            LogHelper.GravarLogTask(metodo, msg, tipoLog);
        }

        protected string GetFoneName()
        {
            return AppConfig.Preferences.FontName;
        }
    }
}
