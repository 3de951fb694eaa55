using System.Drawing;
using System.Windows.Forms;
using Veltatec.Win.UI.Gui.UserControls.Bars;

namespace Veltatec.Win.UI.Gui.Forms
{
    /// <summary>
    /// Layout shared by the dialog bases: a borderless form with room for its frame, the title bar on
    /// top, the button bar at the bottom and the content panel filling the rest.
    /// </summary>
    internal static class FrmDialogLayout
    {
        internal const int TITLE_BAR_HEIGHT = 32;
        internal const int BOTTOM_BAR_HEIGHT = 56;

        internal static void Montar(Form form, Panel pnlMain, UcHeaderBar titleBar, Panel pnlContent, ComponentBottomBar bottomBar)
        {
            pnlMain.SuspendLayout();
            form.SuspendLayout();

            pnlContent.Dock = DockStyle.Fill;
            pnlContent.Margin = new Padding(0);
            pnlContent.Padding = new Padding(10);
            pnlContent.Name = "pnlContent";

            bottomBar.Dock = DockStyle.Bottom;
            bottomBar.Height = BOTTOM_BAR_HEIGHT;
            bottomBar.Margin = new Padding(0);
            bottomBar.Padding = new Padding(10, 0, 10, 10);
            bottomBar.Name = "bottomBar";

            titleBar.Dock = DockStyle.Top;
            titleBar.Height = TITLE_BAR_HEIGHT;
            titleBar.Name = "titleBar";

            // Docking goes from the last control added to the first, so the bars take their edges
            // before the content fills what is left.
            pnlMain.Controls.Add(pnlContent);
            pnlMain.Controls.Add(bottomBar);
            pnlMain.Controls.Add(titleBar);
            pnlMain.Dock = DockStyle.Fill;
            pnlMain.Margin = new Padding(0);
            pnlMain.BackColor = Color.White;
            pnlMain.Name = "pnlMain";

            form.Controls.Add(pnlMain);
            form.FormBorderStyle = FormBorderStyle.None;
            form.Padding = new Padding(1);
            form.ShowInTaskbar = false;
            form.ClientSize = new Size(491, 300);

            pnlMain.ResumeLayout(false);
            form.ResumeLayout(false);
        }
    }
}
