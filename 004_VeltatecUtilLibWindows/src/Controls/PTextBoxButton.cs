/*
 * Builds a composite input: a borderless PTextBox and a flat 20-pixel button sit inside a white
 * panel, and the outer control paints a gray frame around them. The layout is not fixed in the
 * constructor. OnPaint recomputes the text box width and panel bounds on every repaint, and
 * ResizeRedraw makes each resize trigger that repaint. Focus changes on the text box recolor the
 * panel, and Click subscribers are attached to the inner button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Veltatec.Util.Lib.Windows.Controls
{
    public class PTextBoxButton : Control
    {
        #region Attributes

        /// <summary>
        /// Created once in the constructor and exposed read-only; PTextBoxCalculator configures
        /// them after base construction.
        /// </summary>
        protected PTextBox textBox = null;
        protected Button button = null;
        protected Panel panel = null;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the PTextBox of this control
        /// </summary>
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public PTextBox TextBox
        {
            get { return textBox; }
        }

        /// <summary>
        /// Gets the button places in the right of the control
        /// </summary>
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public Button Button
        {
            get { return button; }
        }

        /// <summary>
        /// Gets the panel of the control
        /// </summary>
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public Panel Panel
        {
            get { return panel; }
        }

        #endregion

        public PTextBoxButton() : base()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.ResizeRedraw, true);

            #region  Panel

            panel = new Panel();
            panel.BorderStyle = BorderStyle.None;
            panel.Padding = new Padding(3, 0, 0, 0);
            panel.BackColor = Color.White;

            this.Controls.Add(panel);

            #endregion

            #region TextBox

            textBox = new PTextBox();
            textBox.BorderStyle = BorderStyle.None;

            textBox.Leave += new EventHandler(textBox_Leave);
            textBox.Enter += new EventHandler(textBox_Enter);

            panel.Controls.Add(textBox);

            #endregion

            #region Button

            button = new Button();
            button.Cursor = Cursors.Hand;
            button.Dock = DockStyle.Right;
            button.FlatStyle = FlatStyle.Flat;
            button.Width = 20;
            button.Height = textBox.Height;
            button.FlatAppearance.BorderSize = 0;
            button.TabStop = false;

            button.MouseEnter += new EventHandler(btn_MouseEnter);
            button.MouseDown += new MouseEventHandler(btn_MouseDown);

            panel.Controls.Add(button);

            #endregion

            this.Width = textBox.Width;
            this.Height = 20;
        }

        #region Click

        /// <summary>
        /// Hides Control.Click so handlers go straight to the inner button. Clicks on the text box
        /// or frame never reach them.
        /// </summary>
        public new event EventHandler Click
        {
            add { button.Click += value; }
            remove { button.Click -= value; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Recolors the panel, not the text box, using the text box's own focused and enabled
        /// colors; Leave restores the enabled color.
        /// </summary>
        private void textBox_Enter(object sender, EventArgs e)
        {
            panel.BackColor = textBox.ColorFocused;
        }

        private void textBox_Leave(object sender, EventArgs e)
        {
            panel.BackColor = textBox.ColorEnabled;
        }

        /// <summary>
        /// Hover and pressed colors both copy the text box's current background, so the flat button
        /// shows no highlight. This is redone on each press and enter because that background can
        /// change between them.
        /// </summary>
        private void btn_MouseDown(object sender, MouseEventArgs e)
        {
            button.FlatAppearance.MouseDownBackColor = textBox.BackColor;
            button.FlatAppearance.MouseOverBackColor = textBox.BackColor;
        }

        private void btn_MouseEnter(object sender, EventArgs e)
        {
            button.FlatAppearance.MouseDownBackColor = textBox.BackColor;
            button.FlatAppearance.MouseOverBackColor = textBox.BackColor;
        }
        /// <summary>
        /// Focus landing on the outer control is passed on to the text box; the button has TabStop
        /// false.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);

            textBox.Focus();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Dark line along the top edge, then a light gray box pushed 2 pixels up so mainly its
            // sides and bottom show.
            e.Graphics.DrawLine(new Pen(Color.DarkGray, 1), e.ClipRectangle.Left, e.ClipRectangle.Top, e.ClipRectangle.Width, 0);

            e.Graphics.DrawRectangle(new Pen(Color.LightGray, 1), e.ClipRectangle.Left, e.ClipRectangle.Top - 2, e.ClipRectangle.Width - 1, e.ClipRectangle.Height);

            // With Width 120 the text box gets 120 - 20 - 5 = 95 pixels, and a 120x20 control gets
            // a 117x17 panel at (1,1).
            textBox.Width = this.Width - button.Width - 5;
            textBox.Top = 2;

            this.panel.Location = new Point(1, 1);
            this.panel.Width = this.Width - 3;
            this.panel.Height = this.Height - 3;
        }

        #endregion
    }
}
