/*
 * Turns a form into a borderless black overlay, with the given opacity, that covers its owner
 * window and stays out of the taskbar.
 */
using System.Windows.Forms;

namespace Veltatec.Win.UI.Helpers {
    internal static class FormHelper {
        public static void SetDialogDefaults(this Form form, Form owner, double opacity) {
            form.Opacity = opacity;
            form.Owner = owner;
            form.Size = owner.Size;
            form.Location = owner.DesktopLocation;
            form.FormBorderStyle = FormBorderStyle.None;
            // Manual placement makes the form keep the owner's location set above when shown.
            form.StartPosition = FormStartPosition.Manual;
            form.BackColor = System.Drawing.Color.Black;
            form.ShowInTaskbar = false;
        }
    }
}
