/*
 * Wraps a private borderless, auto-sized Form so that any control can be shown as a popup next to
 * another control. Show places the form against the target control's screen position and then
 * moves focus into it. The form hides itself when Escape is pressed or, while AutoHide is true,
 * when it loses activation. A close request made while the popup is the active form is turned into
 * a hide, so the same form can be shown again. Hiding brings the owner form forward and gives it
 * focus.
 */
using System.Drawing;
using System.Windows.Forms;
using Veltatec.Win.UI.Utils;

namespace Veltatec.Win.UI.Gui.Forms
{
    public class FrmPopup1
    {
        public enum PopUpPosition
        {
            Left,
            Right,
            /// <summary>Under the control, left edges aligned (as Left).</summary>
            UnderLeft,
            /// <summary>Above the control, centred on it.</summary>
            AboveCenter
        }
        /// <summary>
        /// The one window behind every Show and Hide call; it is created with the object and never
        /// replaced.
        /// </summary>
        private readonly Form form = new Form();
        private IWin32Window owner;

        public event KeyEventHandler KeyDown
        {
            add { form.KeyDown += value; }
            remove { form.KeyDown -= value; }
        }

        public bool AutoHide { get; set; }

        public FrmPopup1()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Docks the content so that it fills the popup, whose GrowAndShrink auto-size then follows
        /// the content's size.
        /// </summary>
        public FrmPopup1(Control content)
            : this()
        {
            content.Dock = DockStyle.Fill;
            form.Controls.Add(content);
        }

        private void InitializeComponent()
        {
            AutoHide = true;

            form.AutoSize = true;
            form.AutoSizeMode = AutoSizeMode.GrowAndShrink;

            form.Margin = Padding.Empty;
            form.Padding = Padding.Empty;
            form.KeyPreview = true;
            form.ShowInTaskbar = false;
            form.FormBorderStyle = FormBorderStyle.None;
            form.StartPosition = FormStartPosition.Manual;

            form.Shown += FormShown;
            form.Deactivate += FormDeactivate;
            form.KeyDown += FormKeyDown;
            form.FormClosing += FormClosing;
        }

        private void FormShown(object sender, System.EventArgs e)
        {
            form.Focus();
        }

        /// <summary>
        /// KeyPreview is on, so this runs before the focused child sees the key. Escape is consumed
        /// and hides the popup; any key still unhandled is passed to
        /// ControlUtils.InvokeKeyDownMethod with the active control.
        /// </summary>
        private void FormKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                this.Hide();
            }

            if (!e.Handled)
                ControlUtils.InvokeKeyDownMethod(form.ActiveControl, e);
        }

        private void FormDeactivate(object sender, System.EventArgs e)
        {
            if (this.AutoHide)
                this.Hide();
        }

        /// <summary>
        /// When the popup itself is the active form, the close is cancelled and the form only
        /// hidden. With no active form, or another form active, the close goes ahead.
        /// </summary>
        private void FormClosing(object sender, FormClosingEventArgs e)
        {
            Form activeForm = Form.ActiveForm;
            if (activeForm == null)
                return;

            if (activeForm == form)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        /// <summary>
        /// Left and UnderLeft both put the popup's top-left corner at the control's bottom-left.
        /// Right shifts it left so the right edges line up. AboveCenter, for a 100-wide control and
        /// a 200-wide popup, places it form.Height higher and moves X by (100-200)/2 = -50. If
        /// positioning throws, the last computed point is used.
        /// </summary>
        public void Show(Control control, PopUpPosition position = PopUpPosition.Left)
        {
            var point = form.Location;
            try
            {
                point = control.PointToScreen(Point.Empty);
                if (position == PopUpPosition.AboveCenter)
                {
                    point.Y -= form.Height;
                    point.X += (control.Width - form.Width) / 2;
                }
                else
                    point.Y += control.Height;
                if (position == PopUpPosition.Right)
                    point.X -= form.Width - control.Width;

                form.Location = point;
            }
            catch
            {
                form.Location = point;
            }

            // A null control gives a null owner, and Hide then has no form to bring forward.
            this.owner = control?.FindForm();
            form.Update();
            form.Show(owner);

            if (form.ActiveControl != null)
                form.ActiveControl.Focus();
            else if (form.Controls.Count > 0)
                ControlUtils.SendTab(form);
        }

        private void ShowOwner()
        {
            (owner as Form)?.BringToFront();
            (owner as Form)?.Focus();
        }

        public void Hide()
        {
            form.Hide();
            this.ShowOwner();
        }
    }
}
