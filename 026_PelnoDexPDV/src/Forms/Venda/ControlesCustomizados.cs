/*
 * Two WinForms controls with custom painting. RoundPictureBox lets the base class draw the image,
 * then clips the control to an ellipse that fills its client area. PGroupBox draws its own group
 * box: a solid border whose top edge runs through the middle of the title, then the title text in
 * its own colors. Each PGroupBox property setter calls Invalidate, so a change shows up on the
 * next repaint.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Venda
{
    /// <summary>
    /// PictureBox redondo.
    /// </summary>
    public class RoundPictureBox : PictureBox
    {
        public bool Rounded { get; set; } = true;

        public RoundPictureBox()
        {
            // Makes painting go through OnPaint, which is where the elliptical clip is applied.
            SetStyle(ControlStyles.UserPaint, true);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // The image is drawn first, and the Region set below then hides whatever falls outside
            // the ellipse.
            base.OnPaint(pe);

            if (Rounded)
            {
                // Recorte para ficar redondo
                using (var gp = new System.Drawing.Drawing2D.GraphicsPath())
                {
                    // The ellipse spans the whole client area, so a 100x100 control becomes a
                    // circle and a 100x60 control becomes an oval.
                    gp.AddEllipse(0, 0, ClientSize.Width, ClientSize.Height);
                    // The Region is rebuilt on every paint, so after a resize the clip follows the
                    // new size.
                    Region = new Region(gp);
                }
            }
        }
    }

    /// <summary>
    /// GroupBox que permite personalizar a cor do texto e da borda.
    /// </summary>
    public class PGroupBox : GroupBox
    {
        /// <summary>
        /// Each DefaultValue matches its field's initializer, so the designer does not serialize
        /// the property while it keeps its default.
        /// </summary>
        [DefaultValue(typeof(Color), "Silver")]
        public Color BorderColor
        {
            get { return borderColor; }
            set
            {
                borderColor = value;
                this.Invalidate();
            }
        }

        [DefaultValue(typeof(Color), "Black")]
        public Color TextColor
        {
            get { return textColor; }
            set
            {
                textColor = value;
                this.Invalidate();
            }
        }

        [DefaultValue(typeof(bool), "True")]
        public bool ShowBorder
        {
            get { return showBorder; }
            set
            {
                showBorder = value;
                this.Invalidate();
            }
        }

        private Color borderColor = Color.Silver;
        private Color textColor = Color.Black;
        private bool showBorder = true;

        protected override void OnPaint(PaintEventArgs e)
        {
            TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.LeftAndRightPadding;

            Color tColor = TextColor;
            // With keyboard cues hidden, an '&' in the text is not shown as an underlined
            // mnemonic.
            if (!ShowKeyboardCues)
                flags |= TextFormatFlags.HidePrefix;

            if (RightToLeft == RightToLeft.Yes)
                flags |= TextFormatFlags.Right | TextFormatFlags.RightToLeft;

            // A disabled control draws its title in GrayText whatever TextColor is set to.
            if (!Enabled)
                tColor = SystemColors.GrayText;

            // This is half the title height plus 2. For example, a 26-pixel-high title gives 15,
            // so the border's top edge runs through the middle of the text.
            int textSize = TextRenderer.MeasureText(e.Graphics, Text, Font, ClientSize).Height / 2 + 2;

            if (ShowBorder)
            {
                // Desenha a borda do grupo (caixa)
                Rectangle borderRect = new Rectangle(0, textSize, ClientSize.Width, ClientSize.Height - textSize);
                ControlPaint.DrawBorder(e.Graphics, borderRect, BorderColor, ButtonBorderStyle.Solid);
            }

            // Desenha o título
            Rectangle textRect = Rectangle.Inflate(ClientRectangle, -4, -4);
            // The title is drawn after the border, with BackColor behind the text, so it covers
            // the stretch of border line under the title.
            TextRenderer.DrawText(e.Graphics, Text, Font, textRect, tColor, BackColor, flags);

            // Dispara o paint do container
            RaisePaintEvent(this, e);
        }
    }
}
