/*
 * Extends PTextBox with a row of flat buttons hosted inside the box at its right edge. A
 * FlowLayoutPanel holds TriggerButton plus any buttons added later. A resize recomputes the button
 * heights and the panel position, then sends a message carrying the panel width. Pressing Enter
 * without Shift clicks TriggerButton, which refocuses the box and raises TriggerClick. One shared
 * ToolTip serves the trigger button and any control passed to SetToolTip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Veltatec.Util.Lib.Windows.Controls
{

    public class PTriggerBox : PTextBox
    {
        #region DllImport

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private extern static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);

        #endregion

        #region Fields
        private readonly FlowLayoutPanel pnlTriggersLayout = new FlowLayoutPanel();
        private readonly ToolTip toolTip = new ToolTip();
        #endregion

        #region Propriades

        /// <summary>
        /// Created in the constructor and never replaced; ShowTriggerButton, TriggerImage and
        /// ToolTipText all act on this one button.
        /// </summary>
        [Browsable(false)] public PButton TriggerButton { get; }

        public bool ShowTriggerButton
        {
            get { return TriggerButton.Visible; }

            set { TriggerButton.Visible = value; }
        }

        public Image TriggerImage
        {
            get { return TriggerButton.Image; }

            set { TriggerButton.Image = value; }
        }

        public string ToolTipTitle
        {
            get { return toolTip.ToolTipTitle; }

            set { toolTip.ToolTipTitle = value; }
        }

        public string ToolTipText
        {
            get { return toolTip.GetToolTip(TriggerButton); }

            set { toolTip.SetToolTip(TriggerButton, value); }
        }

        public bool PerformTriggerOnKeyEnter { get; set; } = true;

        #endregion
        #region Events

        public event EventHandler TriggerClick;

        #endregion

        /// <summary>
        /// Builds a new list on each read, so changing it does not change the panel.
        /// </summary>
        [Browsable(false)] public IList<PButton> TriggersButtons => GetTriggersButtons();

        // Constructors

        public PTriggerBox()
            : base()
        {
            IsEnterTab = false;
            this.TextAlign = HorizontalAlignment.Left;

            // Auto-sizing with zero padding and margins keeps the panel as wide as its buttons,
            // the width SetSize and SetMargins read.
            pnlTriggersLayout.FlowDirection = FlowDirection.LeftToRight;
            pnlTriggersLayout.AutoSize = true;
            pnlTriggersLayout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            pnlTriggersLayout.Padding = new Padding(0, 0, 0, 0);
            pnlTriggersLayout.Margin = new Padding(0, 0, 0, 0);

            TriggerButton = NewTriggerButton();

            TriggerButton.Click += new EventHandler(BtnTrigger_Click);

            pnlTriggersLayout.Controls.Add(TriggerButton);

            this.Controls.Add(pnlTriggersLayout);

            // Times are in milliseconds: the tip appears after 1000, stays 5000 and reappears
            // after 500.
            toolTip.ToolTipIcon = ToolTipIcon.Info;
            toolTip.ToolTipTitle = "Informação";
            toolTip.AutoPopDelay = 5000;
            toolTip.InitialDelay = 1000;
            toolTip.ReshowDelay = 500;
            toolTip.ShowAlways = true;
        }

        // Métodos

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // SetSize runs first so that SetMargins reads the panel width after the buttons are
            // laid out.
            SetSize();
            SetMargins();
        }

        protected override void OnTextAlignChanged(EventArgs e)
        {
            base.OnTextAlignChanged(e);
            SetMargins();
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            // Marks Escape and Enter characters handled only when base handling left them
            // unhandled; Escape triggers nothing.
            if (PerformTriggerOnKeyEnter && (e.KeyChar == (Char)(int)Keys.Escape || e.KeyChar == (Char)(int)Keys.Enter) && !e.Handled)
            {
                e.Handled = true;
            }
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Shift+Enter is left to normal processing; plain Enter is suppressed so no character
            // reaches the box.
            if (PerformTriggerOnKeyEnter && !e.Shift && e.KeyCode == Keys.Enter)
            {
                e.SuppressKeyPress = true;
                e.Handled = true;
                PerformTrigger();
            }
        }
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Runs after base handling so the buttons take whatever back color the box has then.
            SetColorTriggersButtons(this.BackColor);
        }
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            SetColorTriggersButtons(this.BackColor);
        }

        /// <summary>
        /// Only TriggerButton is wired to this handler, so added buttons raise TriggerClick only if
        /// the caller attaches it.
        /// </summary>
        private void BtnTrigger_Click(object sender, EventArgs e)
        {
            this.Focus();
            TriggerClick?.Invoke(sender, e);
        }

        public void SetToolTip(Control control, string caption)
        {
            toolTip.SetToolTip(control, caption);
        }

        public void PerformTrigger()
        {
            TriggerButton.PerformClick();
        }

        /// <summary>
        /// Every button made here resets the box back color on click. For TriggerButton this
        /// handler is attached before BtnTrigger_Click, so it runs first.
        /// </summary>
        public PButton NewTriggerButton()
        {
            PButton result = new PButton();
            result.TabStop = false;
            result.FlatStyle = FlatStyle.Flat;
            result.FlatAppearance.BorderSize = 0;
            result.Width = 25;
            result.Padding = new Padding(0, 0, 0, 0);
            result.Margin = new Padding(0, 0, 0, 0);
            result.Cursor = Cursors.Default;
            result.Click += new EventHandler(Button_Click);

            return result;
        }

        private void Button_Click(object sender, EventArgs e)
        {
            this.BackColor = this.Focused ? ColorFocused : ColorEnabled;
        }

        /// <summary>
        /// SetSize runs here; SetMargins waits for the next resize or text-align change.
        /// </summary>
        public void AddTriggerButton(PButton button)
        {
            pnlTriggersLayout.Controls.Add(button);

            SetSize();
        }

        private void SetMargins()
        {
            // Puts the panel width into the high 16 bits: a 25-pixel panel gives 25 << 16 =
            // 1638400. Reading Handle creates the window handle if needed.
            SendMessage(this.Handle, 0xD3, (IntPtr)0x2, (IntPtr)(pnlTriggersLayout.Width << 16));
        }

        private void SetSize()
        {
            RizeTriggersButtons();
            // A 200x24 client with one 25-pixel button gives 22-pixel-high buttons and the panel
            // at (174, 1).
            pnlTriggersLayout.Location = new Point(this.ClientSize.Width - pnlTriggersLayout.Width - 1, 1);
        }

        private void RizeTriggersButtons()
        {
            foreach (var c in pnlTriggersLayout.Controls)
            {
                if (c is PButton b)
                {
                    b.Height = this.ClientSize.Height - 2;
                }
            }
        }

        private void SetColorTriggersButtons(Color backColor)
        {
            foreach (var c in pnlTriggersLayout.Controls)
            {
                if (c is PButton b)
                {
                    b.BackColor = backColor;
                }
            }
        }

        private IList<PButton> GetTriggersButtons()
        {
            var b = new List<PButton>();

            foreach (var c in pnlTriggersLayout.Controls)
            {
                if (c is PButton pButton)
                {
                    b.Add(pButton);
                }
            }

            return b;
        }
    }
}
