/*
 * General-purpose form base for the monitor; it sets the shared icon and a thin padding, and adds
 * protected helpers that hand this form and an exception or message text to the ControlUtils
 * error, warning and information displays.
 */
namespace Veltatec.NFe.Monitor.Gui.Forms
{
    using Veltatec.Win.UI.Utils;
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class FrmGenerico : Veltatec.Win.UI.Gui.Forms.FrmGenerico
    {
        public FrmGenerico()
        {
            // One pixel of padding on every side keeps docked child controls one pixel in from the
            // form's edges.
            Padding = new Padding(1);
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
