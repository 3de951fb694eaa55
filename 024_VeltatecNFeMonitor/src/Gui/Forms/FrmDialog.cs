/*
 * Base dialog for the monitor's forms; it takes its icon from ControlUtils.ExtractAssociatedIcon
 * for FrmMonitor's type and gives subclasses error and warning helpers that pass this form to
 * ControlUtils.
 */
namespace Veltatec.NFe.Monitor.Gui.Forms
{
    using Veltatec.Win.UI.Utils;
    using System.Drawing;
    using System.Windows.Forms;

    public class FrmDialog : Veltatec.Win.UI.Gui.Forms.FrmDialog
    {
        public FrmDialog()
        {
            Icon = ControlUtils.ExtractAssociatedIcon(typeof(FrmMonitor));
        }

        protected void ShowError(string msg)
        {
            ControlUtils.ShowError(this, msg);
        }

        protected void ShowWarning(string msg)
        {
            ControlUtils.ShowWarning(this, msg);
        }
    }
}
