/*
 * Borderless, taskbar-free loading window that hosts a LeftSingleLoader inside a padded white flow
 * panel. ShowMaskedDialog shows it over an owner form, optionally on top of a semi-transparent
 * MaskedDialog layer that CloseMaskedDialog later disposes. ShowMessage forwards text to the
 * loader. CenterForm re-centers the window through BeginInvokeIfRequired.
 */
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.UserControls.Loaders;
using Veltatec.Win.UI.Utils;
using System.Drawing;
using System.Windows.Forms;

namespace Veltatec.Win.UI.Helpers
{
    internal class FrmLoader : Form
    {
        private MaskedDialog maskedDialog;

        private readonly LeftSingleLoader loader;
        private readonly FlowLayoutPanel pnlLayout;

        /// <summary>
        /// Lets the loader appear without taking focus from the form that opened it.
        /// </summary>
        protected override bool ShowWithoutActivation => true;

        internal FrmLoader()
        {
            loader = new LeftSingleLoader();
            pnlLayout = new FlowLayoutPanel();

            pnlLayout.SuspendLayout();
            loader.SuspendLayout();
            SuspendLayout();

            ShowInTaskbar = false;

            // The form shrinks to fit the loader plus padding but never below 140×40.
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Margin = Padding.Empty;
            MinimumSize = new Size(140, 40);
            // The 1-pixel padding exposes the silver form background around the white panel,
            // drawing a 1-pixel frame.
            Padding = new Padding(1);
            BackColor = Color.Silver;

            Name = "frmLoader";
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;

            loader.AutoSize = true;
            loader.AutoSizeMode = AutoSizeMode.GrowAndShrink;

            pnlLayout.AutoSize = true;
            pnlLayout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            pnlLayout.Dock = DockStyle.Fill;
            pnlLayout.Padding = new Padding(9);
            pnlLayout.BackColor = Color.White;
            pnlLayout.Controls.Add(loader);

            Controls.Add(pnlLayout);

            pnlLayout.ResumeLayout(false);
            loader.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Does nothing when no mask exists. Clearing the field lets a later ShowMaskedDialog
        /// create a fresh mask.
        /// </summary>
        internal void CloseMaskedDialog()
        {
            if (maskedDialog != null)
            {
                maskedDialog.Close();
                maskedDialog.Dispose();
                maskedDialog = null;
            }
        }

        internal void ShowMaskedDialog(Form owner, double opacity)
        {
            // An already visible loader returns at once, leaving owner, position and mask
            // unchanged.
            if (Visible)
                return;

            Owner = owner;

            // Runs before Show, using the Owner just assigned, so the window first appears already
            // centered on that form.
            CenterToParent();

            // With an opacity such as 0.5, a mask covers the owner and the loader is owned by the
            // mask so it stays above it. An opacity of 0 or less shows the loader directly over
            // the owner with no mask.
            if (opacity > 0.0)
            {
                maskedDialog = new MaskedDialog(owner, opacity);
                maskedDialog.Show(owner);
                Show(maskedDialog);
                BringToFront();
            }
            else
            {
                Show(owner);
            }
        }

        internal void ShowMessage(string msg)
            => loader?.ShowMessage(msg);

        /// <summary>
        /// Centers on the screen when there is no owner, otherwise on the owner, going through
        /// BeginInvokeIfRequired for both cases.
        /// </summary>
        internal void CenterForm()
        {
            if (Owner == null)
                this.BeginInvokeIfRequired<FrmLoader>(control => control.CenterToScreen());
            else
                this.BeginInvokeIfRequired<FrmLoader>(control => control.CenterToParent());
        }
    }
}
