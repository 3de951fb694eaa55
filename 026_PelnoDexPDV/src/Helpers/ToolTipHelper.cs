/*
 * Shows info tooltips through one shared WinForms ToolTip and can owner-draw each tip as an icon
 * beside 12-point text on the theme background. Show and SetToolTip store the image, title and
 * owner-draw flag in static state, then either display the tip at once or attach it to a control.
 * The Popup handler sizes the tip and the Draw handler paints it, both using the image stored by
 * the last Show or SetToolTip call. Errors in either handler are shown on the control's form
 * instead of being thrown.
 */
using PelnoDex.PDV.Utils;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Theme;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelnoDex.PDV.Helpers
{
    internal static class ToolTipHelper
    {
        const Int32 MARGIN = 10;

        /// <summary>
        /// One ToolTip serves every control, so title, owner-draw mode and image apply to whichever
        /// tip shows next.
        /// </summary>
        static ToolTip _toolTip;
        /// <summary>
        /// Built once when the class is first used, by applying the UI library's colour
        /// substitution to its info-button image.
        /// </summary>
        static Image _defaultImage = Veltatec.Win.UI.Utils.ControlUtils.ApplyColorSubstitution(Veltatec.Win.UI.Properties.Resources.ImgBtnInfo);
        static Image _image;

        /// <summary>
        /// Sizes the tip as icon column plus text width plus 20. Worked example: a 16x16 image
        /// gives a 36x36 icon box, and text measured at 100x30 gives width 100+20+36=156; height 30
        /// is below 36, so it becomes 36. Text 50 high would instead grow by MARGIN to 60.
        /// </summary>
        static void ToolTip_Popup(object sender, PopupEventArgs e)
        {
            try
            {
                ToolTip toolTip = (ToolTip)sender;
                // With OwnerDraw off, the default size and rendering are kept.
                if (toolTip?.OwnerDraw != true)
                    return;

                Control associatedControl = e.AssociatedControl;
                string toolTipText = toolTip.GetToolTip(associatedControl);

                e.ToolTipSize = TextRenderer.MeasureText(toolTipText, GetFont(associatedControl));

                int widthIcon = 20 + _image.Width;
                int heightIcon = 20 + _image.Height;

                int widthToolTip = e.ToolTipSize.Width + 20 + widthIcon; ;
                int heightToolTip = e.ToolTipSize.Height;
                if (heightToolTip > heightIcon)
                    heightToolTip += MARGIN;
                if (heightToolTip < heightIcon)
                    heightToolTip = heightIcon;

                e.ToolTipSize = new Size(widthToolTip, heightToolTip);
            }
            catch (Exception ex)
            {
                e.AssociatedControl.FindForm().ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Fills the background with the theme colour and draws the icon at (MARGIN, MARGIN). The
        /// text is vertically centred in the area to the right of the icon column.
        /// </summary>
        static void ToolTip_Draw(object sender, DrawToolTipEventArgs e)
        {
            try
            {
                ToolTip toolTip = (ToolTip)sender;
                if (toolTip?.OwnerDraw != true)
                    return;

                using (SolidBrush backgroundBrush = new SolidBrush(VeltatecColorThemeEnviroment.Tema.ContentBackColor))
                {
                    // background
                    e.Graphics.FillRectangle(backgroundBrush, new RectangleF(0, 0, e.Bounds.Width, e.Bounds.Height));
                    // icon
                    e.Graphics.DrawImage(_image, MARGIN, MARGIN);

                    using (StringFormat stringFormat = new StringFormat())
                    {
                        // stringFormat
                        stringFormat.Alignment = StringAlignment.Near;
                        stringFormat.LineAlignment = StringAlignment.Center;

                        // text
                        int widthIcon = 20 + _image.Width;

                        // The text starts at the same icon column width used in Popup, so the
                        // painted layout matches the size computed there.
                        Rectangle rectText = new Rectangle(widthIcon, 0, e.Bounds.Width - widthIcon, e.Bounds.Height);
                        e.Graphics.DrawString(e.ToolTipText, GetFont(e.AssociatedControl), Brushes.Black, rectText, stringFormat);
                    }
                }
            }
            catch (Exception ex)
            {
                e.AssociatedControl.FindForm().ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Creates the shared ToolTip lazily and attaches Popup and Draw exactly once, so later
        /// calls do not add duplicate handlers.
        /// </summary>
        static ToolTip GetInstance()
        {
            if (_toolTip == null)
            {
                _toolTip = new ToolTip
                {
                    IsBalloon = false,
                    ShowAlways = false,
                    ToolTipIcon = ToolTipIcon.Info,
                    AutoPopDelay = 5000,
                    ReshowDelay = 500,
                    ToolTipTitle = "Informação"
                };

                _toolTip.Popup += ToolTip_Popup;
                _toolTip.Draw += ToolTip_Draw;
            }

            return _toolTip;
        }

        private static Font GetFont(Control associatedControl)
        {
            // Keeps the control's font family but fixes the size at 12 regular, so measuring and
            // drawing use the same font.
            return new Font(associatedControl.Font.Name, 12, FontStyle.Regular);
        }

        /// <summary>
        /// Displays the text right away on the given control; a null image means the default info
        /// image and a null title means "Informação".
        /// </summary>
        public static void Show(Control control,
                                string toolTipText,
                                string title = null,
                                bool ownerDraw = true,
                                Image image = null)
        {
            _image = _defaultImage;
            if (image != null)
                _image = image;

            title = title ?? "Informação";

            GetInstance().ToolTipTitle = title;
            GetInstance().OwnerDraw = ownerDraw;

            // show tooltip
            GetInstance().Show(toolTipText, control);
        }

        /// <summary>
        /// Attaches the text to the control so it appears on hover. The image, title and owner-draw
        /// values set here are shared with every other control using this helper.
        /// </summary>
        public static void SetToolTip(Control control,
                                      string toolTipText,
                                      string title = null,
                                      bool ownerDraw = true,
                                      Image image = null)
        {
            _image = _defaultImage;
            if (image != null)
                _image = image;

            title = title ?? "Informação";

            GetInstance().ToolTipTitle = title;
            GetInstance().OwnerDraw = ownerDraw;

            // set on control
            GetInstance().SetToolTip(control, toolTipText);
        }
    }
}
