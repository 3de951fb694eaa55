/*
 * Confirmation dialog base for the monitor; it uses the same icon source as the other monitor
 * forms and adds protected helpers that pass this form, plus an exception or text, to the
 * ControlUtils error, warning and information displays.
 */
namespace Veltatec.NFe.Monitor.Gui.Forms
{
    using Veltatec.Win.UI.Utils;
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class FrmDialogConfirm : Veltatec.Win.UI.Gui.Forms.FrmDialogConfirm
    {
        public FrmDialogConfirm()
        {
            Icon = ControlUtils.ExtractAssociatedIcon(typeof(FrmMonitor));
        }

        protected void ShowError(Exception ex)
        {
            ControlUtils.ShowError(this, ex);
        }

        protected void ShowError(string msg)
        {
            ControlUtils.ShowError(this, msg);
        }

        protected void ShowWarning(string msg)
        {
            ControlUtils.ShowWarning(this, msg);
        }

        protected void ShowInformation(string msg)
        {
            ControlUtils.ShowInformation(this, msg);
        }
    }
}
