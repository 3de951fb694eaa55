/*
 * Wraps SuspendLayout and ResumeLayout as extension methods and forwards icon recolouring to
 * ControlUtils.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Veltatec.Win.UI.Utils
{
    /// <summary>
    /// Pauses a control's layout while many children change, and recolours icons.
    /// </summary>
    public static class DrawingHelper
    {
        public static void SuspendDrawing(this Control control)
            => control.SuspendLayout();

        /// <summary>
        /// ResumeLayout(true) runs the layout held back since SuspendDrawing, and Refresh then
        /// repaints the control and its children at once. Calls must pair, since layout resumes
        /// only at the last of nested resumes.
        /// </summary>
        public static void ResumeDrawing(this Control control, bool redraw = true)
        {
            control.ResumeLayout(true);

            if (redraw)
                control.Refresh();
        }

        public static Bitmap ApplyColorSubstitution(Image image, Color color)
            => ControlUtils.ApplyColorSubstitution(image, color);

        public static Bitmap ApplyColorSubstitution(Image image)
            => ControlUtils.ApplyColorSubstitution(image);
    }
}
