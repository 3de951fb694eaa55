/*
 * Base user control for a selectable grid row that repaints when its selected state changes and
 * reports clicks, key presses and selection through its own events. On load it subscribes to the
 * clicks and key presses of nested children, except buttons, so input anywhere in the row is
 * raised as the row's Click or KeyDown, with the row as sender. Clicking focuses the row, and
 * gaining focus selects it by raising Select and then setting IsSelected.
 */
using PelnoDex.PDV.Helpers;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelnoDex.PDV.Gui.UserControls.GridRow
{
    /// <summary>
    /// A class that wraps the GridRow basic features
    /// </summary>
    public class UcGridItem : UserControl, IUcGridItem
    {
        private bool isSelected;

        /// <summary>
        /// Implements a onClick event for GridRow
        /// </summary>
        public event EventHandler<EventArgs> Click;

        /// <summary>
        /// Implements a keyDown event for GridRow
        /// </summary>
        public event KeyEventHandler KeyDown;

        /// <summary>
        /// Implements a select event for GridRow
        /// </summary>
        public event EventHandler<EventArgs> Select;

        public bool IsSelected
        {
            get { return isSelected; }
            // Every assignment repaints the control, even when the value does not change.
            set { SetIsSelected(value); }
        }

        protected UcGridItem() : base()
        {
            DoubleBuffered = true;
            TabStop = true;
            // Selectable lets the row receive focus, which OnEnter relies on to select it.
            SetStyle(ControlStyles.Selectable, true);
            FontSizeHelper.SetDefaultFontSize(this, FontStyle.Regular);
        }

        private void SetIsSelected(bool value)
        {
            isSelected = value;
            Invalidate();
        }

        private void ConfigureChildControls(Control controls)
        {
            foreach (Control c in controls.Controls)
            {
                // Buttons, and anything nested inside them, keep their own click handling and
                // never raise the row's events.
                if (c is Button) continue;

                if (c.Controls.Count > 0)
                {
                    c.MouseClick += new MouseEventHandler(Control_MouseClick);
                    c.KeyDown += new System.Windows.Forms.KeyEventHandler(Control_KeyDown);
                    ConfigureChildControls(c);
                    continue;
                }

                c.MouseClick += new MouseEventHandler(Control_MouseClick);
                c.KeyDown += new System.Windows.Forms.KeyEventHandler(Control_KeyDown);
            }
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Children are wired only here, so controls added after load do not forward their
            // input to the row.
            ConfigureChildControls(this);
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            try
            {
                SelectRow();  
            }
            catch 
            {
                // If a Select handler throws, the row is left unselected and the exception goes no
                // further.
                IsSelected = false;
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            Control_MouseClick(this, e);
        }

        protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            base.OnKeyDown(e);
            Control_KeyDown(this, e);
        }

        internal void SelectRow()
        {
            // Handlers run before IsSelected becomes true, so they still see the row as
            // unselected.
            Select?.Invoke(this, EventArgs.Empty);

            IsSelected = true;
            Invalidate();
        }

        protected virtual void Control_MouseClick(object sender, MouseEventArgs e)
        {
            // Focus moves into the row and, when it was elsewhere, selects it through OnEnter
            // before Click is raised.
            Focus();
            ClickInvoke(this, e);
        }

        private void Control_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            KeyDownInvoke(this, e);
        }

        protected void ClickInvoke(object sender, MouseEventArgs e)
        {
            Click?.Invoke(sender, e);
        }

        protected void KeyDownInvoke(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            KeyDown?.Invoke(sender, e);
        }
    }
}
