using System;
using System.Drawing;
using System.Windows.Forms;
using Veltatec.Win.UI.Theme;

namespace Veltatec.Win.UI.Gui.Controls
{
    /// <summary>
    /// Row of a UcContentListPanel. Clicks and keys on its child controls count as the row's own,
    /// and the selected row is framed in the theme colour.
    /// </summary>
    public class UcListItem : UserControl
    {
        private bool isSelected;

        /// <summary>
        /// Reports the row as sender, whichever child was clicked.
        /// </summary>
        public new event EventHandler<EventArgs> Click;

        public new event KeyEventHandler KeyDown;

        public event EventHandler<EventArgs> Select;

        protected VeltatecColorTheme Tema => VeltatecColorThemeEnviroment.Tema;

        /// <summary>
        /// Set by a child's own click handler: the row's click that follows is not raised.
        /// </summary>
        protected bool SupressClick { get; set; }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                Invalidate();
            }
        }

        public UcListItem()
        {
            DoubleBuffered = true;
            TabStop = true;
            SetStyle(ControlStyles.Selectable, true);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ConfigureChildControls(this);
        }

        /// <summary>
        /// Buttons keep their own clicks.
        /// </summary>
        private void ConfigureChildControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is Button)
                    continue;

                c.MouseClick += Control_MouseClick;
                c.KeyDown += (sender, e) => KeyDownInvoke(this, e);
                ConfigureChildControls(c);
            }
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            SelectItem();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            Control_MouseClick(this, e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            KeyDownInvoke(this, e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (!isSelected)
                return;

            using (var pen = new Pen(Tema.MainColor, 2))
                e.Graphics.DrawRectangle(pen, 1, 1, ClientSize.Width - 2, ClientSize.Height - 2);
        }

        public void SelectItem()
        {
            Select?.Invoke(this, EventArgs.Empty);
            IsSelected = true;
        }

        protected virtual void Control_MouseClick(object sender, MouseEventArgs e)
        {
            if (SupressClick)
            {
                SupressClick = false;
                return;
            }

            if (CanFocus)
                Focus();
            else
                SelectItem();

            ClickInvoke(this, e);
        }

        protected void ClickInvoke(object sender, EventArgs e)
            => Click?.Invoke(sender, e);

        protected void KeyDownInvoke(object sender, KeyEventArgs e)
            => KeyDown?.Invoke(sender, e);
    }
}
