/*
 * Borderless, taskbar-free black form placed over its owner's desktop location at the owner's size
 * and the given opacity. FrmLoader shows it as a dimming layer over the owner.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Veltatec.Win.UI.Helpers
{
    internal class MaskedDialog : Form
    {
        public MaskedDialog(Form owner, double opacity)
        {
            Opacity = opacity;
            Owner = owner;
            Size = owner.Size;
            Location = owner.DesktopLocation;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            BackColor = Color.Black;
            ShowInTaskbar = false;
            Application.DoEvents();
        }
    }
}
