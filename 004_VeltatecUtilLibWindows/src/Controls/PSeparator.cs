/*
 * A separator control that draws its Text at the top-left corner. It then draws a horizontal line
 * from just past the text to the right edge, level with the vertical middle of the text. The
 * LineColor, TextLineGap, LineWidth and Text setters each call Invalidate, so the next paint shows
 * the change.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Veltatec.Util.Lib.Windows.Controls
{
    public class PSeparator : Control
    {
        private Color lineColor = Color.Silver;
        private int textLineGap = 5;
        private int lineWidth = 1;

        public PSeparator()
        {
            TabStop = false;
            // This style must be on before a transparent BackColor is assigned, because Control
            // rejects Color.Transparent otherwise.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
        }

        /// <summary>
        /// Size the control takes when it is created without an explicit size.
        /// </summary>
        protected override Size DefaultSize
        {
            get
            {
                return new Size(200, 20);
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);

            //paint separator
            var g = pe.Graphics;
            var textSize = g.MeasureString(this.Text, this.Font);

            //draw text
            using (var brush = new SolidBrush(this.ForeColor))
            {
                g.DrawString(this.Text, this.Font, brush, 0, 0);
            }

            //draw line
            using (var pen = new Pen(lineColor, LineWidth))
            {
                // For example, text measuring 60 by 16 with a gap of 5 draws the line from x = 65
                // to Width at y = 8.
                var y = textSize.Height / 2;
                g.DrawLine(pen, textSize.Width + TextLineGap, y, this.Width, y);
            }
        }

        public virtual Color LineColor
        {
            get { return lineColor; }
            set { lineColor = value; Invalidate(); }
        }

        public virtual int TextLineGap
        {
            get { return textLineGap; }
            set { textLineGap = value; Invalidate(); }
        }

        public virtual int LineWidth
        {
            get { return lineWidth; }
            set { lineWidth = value; Invalidate(); }
        }

        /// <summary>
        /// Declares the designer default; the constructor assigns the Transparent value itself.
        /// </summary>
        [DefaultValue(typeof(Color), "Transparent")]
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
            }
        }

        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
                Invalidate();
            }
        }
    }
}
