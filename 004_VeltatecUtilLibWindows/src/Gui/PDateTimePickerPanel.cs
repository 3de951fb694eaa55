/*
 * Borderless pop-up that shows a month calendar next to an anchor control and keeps the chosen
 * date in Result. Setting AnchorControl places the form below or above that control and makes the
 * control's form its Owner. Calendar date changes and Enter update Result, while Escape, Enter or
 * a date selection close the form, so the caller reads Result after it closes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Veltatec.Util.Lib.Windows.Gui
{
    public partial class PDateTimePickerPanel : Form
    {
        #region Variaveis
        // The control to which the form should be anchored.
        private Control anchorControl;

        /// <summary>
        /// Stays default(DateTime) until the calendar reports a date.
        /// </summary>
        private DateTime result;
        public DateTime Result
        {
            get { return result; }
            set { result = value; }
        }
        #endregion

        public PDateTimePickerPanel()
            : base()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// KeyPreview lets Escape close the form even while the calendar has focus.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (e.KeyCode == Keys.Escape)
                Close();

        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            HookAnchorEvents(true);

            
        }

        protected override void OnClosed( EventArgs e )
        {
            HookAnchorEvents(false);

            base.OnClosed(e);


        }

        /// <summary>
        /// Only the call with hook set to true changes anything: it sets Owner to the anchor's
        /// form, and does nothing when there is no anchor.
        /// </summary>
        private void HookAnchorEvents(bool hook)
        {
            Control c = this.anchorControl;
            while (c != null)
            {
                c = c.Parent;
            }

            // If hooking events, register the Form that this form will be
            // shown on top of.
            if (hook)
            {
                c = this.anchorControl;
                while (c != null)
                {
                    c = c.Parent;
                }
                c = anchorControl;
                if (c != null)
                    this.Owner = c.FindForm();
            }
        }

        /// <summary>
        /// Adds the offsets of the control and of its containers below the form, then converts the
        /// sum with the form's PointToScreen. A control at (10,5) in a panel at (20,30) gives form
        /// point (30,35). The control must have a parent.
        /// </summary>
        public Point GetScreenLocation( Control ctl )
        {
            if (ctl == null)
                return new Point(0,0);
            int x = ctl.Location.X;
            int y = ctl.Location.Y;
            Control c = ctl.Parent;
            while (c.Parent  != null && !(c is Form))
            {
                x += c.Location.X;
                y += c.Location.Y;
                c = c.Parent;
                if (c != null && c is Form)
                {
                    break;
                }
            }
            Form frm = ctl.FindForm();
            Point p = frm.PointToScreen(new Point(x, y));
            return p;
        }

        // True if the form has already been centered.
        private bool centered = false;
        public void Reposition() 
        {
            Control c = this.anchorControl;
            if (c == null)
                return;

            // Centers the form only once, on the first reposition that has an anchor.
            if (!centered)
            {
                this.CenterToScreen();
                centered = true;
            }

            Point p = GetScreenLocation(c);
            
            // Opens upward when the panel would pass the bottom of the primary screen's working
            // area. With anchor Y 900, anchor height 20 and panel height 161 against a height of
            // 1040, the sum is 1081, so Y becomes 739.
            if (Screen.PrimaryScreen.WorkingArea.Height < p.Y + this.Height + c.Height)
                p = new Point( p.X, p.Y - this.Height);
            else
                p = new Point( p.X, p.Y + c.Height);

            this.Location = p;
        }

        [Browsable( false )]
        public Control AnchorControl
        {
            get
            {
                return this.anchorControl;
            }
            set
            {
                this.anchorControl = value;
                this.Reposition();
                this.HookAnchorEvents(true);
            }
        }

        private void monthCalendar1_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                result = monthCalendar1.SelectionEnd;
                this.Close();
            }
        }

        private void monthCalendar1_DateChanged(object sender, DateRangeEventArgs e)
        {
            // Because every change is tracked, closing with Escape still keeps the last date
            // browsed to.
            this.result = monthCalendar1.SelectionEnd;
            
        }

        private void monthCalendar1_DateSelected(object sender, DateRangeEventArgs e)
        {
            this.Close();
        }
    } // end class DateTimePickerPanel
}
