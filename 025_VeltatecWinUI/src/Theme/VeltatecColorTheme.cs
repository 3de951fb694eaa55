/*
 * Holds a fixed set of colours for one ColorThemeEnum value. The constructor picks the main,
 * secondary and header bar colours per theme and derives the rest from them, while the content
 * back colour and the Info, Sucess, Warning and Error colours are the same in every theme; Toast
 * reads the message colours from the current theme.
 */
using System.Drawing;
using Veltatec.Win.UI.Enums;

namespace Veltatec.Win.UI.Theme
{
    /// <summary>
    /// Colours of one theme: bars, buttons, tabs, featured text and the message colours.
    /// </summary>
    public class VeltatecColorTheme
    {
        public ColorThemeEnum ColorTheme { get; }
        public Color MainColor { get; }
        public Color SecondaryColor { get; }
        public Color HeaderBarBackColor { get; }
        public Color ButtonMouseOverBackColor { get; }
        public Color ContentBorderColor { get; }
        public Color ContentBackColor { get; } = Color.White;
        public Color ContentFeaturedColor { get; }
        public Color FontFeaturedColor { get; }
        public Color TabBackColor { get; }
        public Color TabHeaderColor { get; }
        public Color InfoColor { get; } = Color.FromArgb(0, 120, 215);
        public Color SucessColor { get; } = Color.FromArgb(0, 150, 70);
        public Color WarningColor { get; } = Color.FromArgb(230, 140, 0);
        public Color ErrorColor { get; } = Color.FromArgb(200, 30, 30);

        /// <summary>
        /// Get-only properties can be set only here, so a theme never changes after construction
        /// and switching theme means building a new instance.
        /// </summary>
        public VeltatecColorTheme(ColorThemeEnum colorTheme)
        {
            ColorTheme = colorTheme;

            switch (colorTheme)
            {
                case ColorThemeEnum.Light:
                    MainColor = Color.FromArgb(64, 64, 64);
                    SecondaryColor = Color.FromArgb(240, 240, 240);
                    HeaderBarBackColor = Color.FromArgb(96, 96, 96);
                    break;
                case ColorThemeEnum.Red:
                    MainColor = Color.FromArgb(192, 0, 0);
                    SecondaryColor = Color.FromArgb(255, 235, 235);
                    // The named colour, so UcHeaderBar can tell a red bar apart.
                    HeaderBarBackColor = Color.Red;
                    break;
                case ColorThemeEnum.VeltatecMain:
                    MainColor = Color.FromArgb(0, 84, 147);
                    SecondaryColor = Color.FromArgb(225, 238, 250);
                    HeaderBarBackColor = Color.FromArgb(0, 84, 147);
                    break;
                case ColorThemeEnum.AzulOpaco:
                    MainColor = Color.FromArgb(44, 62, 80);
                    SecondaryColor = Color.FromArgb(230, 234, 238);
                    HeaderBarBackColor = Color.FromArgb(44, 62, 80);
                    break;
                // Any enum value without its own case gets black bars on a light grey secondary
                // colour.
                default:
                    MainColor = Color.Black;
                    SecondaryColor = Color.FromArgb(235, 235, 235);
                    HeaderBarBackColor = Color.Black;
                    break;
            }

            // Derived after the switch so every theme follows one rule: Red, for example, gives a
            // (192, 0, 0) border, featured colour and featured text, tabs of (255, 235, 235) and
            // tab headers of Color.Red.
            ContentBorderColor = MainColor;
            ContentFeaturedColor = MainColor;
            FontFeaturedColor = MainColor;
            TabBackColor = SecondaryColor;
            TabHeaderColor = HeaderBarBackColor;
            ButtonMouseOverBackColor = SecondaryColor;
        }
    }
}
