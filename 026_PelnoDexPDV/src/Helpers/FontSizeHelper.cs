/*
 * Extension methods that give a WinForms control a new Font. The font family comes from the
 * configured font name, and each method sets a fixed point size for a role, from 8.25 up to 42.
 * Each method has a default style that callers can override. SetContentFontSize and
 * SetFooterFontSize both use 9.75 and differ only in their default style.
 */
using PelnoDex.PDV.Config;
using System.Drawing;
using System.Windows.Forms;

namespace PelnoDex.PDV.Helpers
{
    public static class FontSizeHelper
    {
        /// <summary>
        /// Called inside every setter, so each new Font uses whatever
        /// AppConfig.Preferences.FontName returns at the moment of the call.
        /// </summary>
        private static string GetFonteName() => AppConfig.Preferences.FontName;

        public static void SetDefaultFontSize(this Control control, FontStyle fontStyle = FontStyle.Regular)
            => control.Font =  new Font(GetFonteName(), 8.25f, fontStyle);

        public static void SetContentFontSize(this Control control, FontStyle fontStyle = FontStyle.Regular)
            => control.Font = new Font(GetFonteName(), 9.75f, fontStyle);

        /// <summary>
        /// Same size as SetContentFontSize. Only the default style differs: Bold here, Regular
        /// there.
        /// </summary>
        public static void SetFooterFontSize(this Control control, FontStyle fontStyle = FontStyle.Bold)
            => control.Font = new Font(GetFonteName(), 9.75f, fontStyle);

        public static void SetTitleFontSize(this Control control, FontStyle fontStyle = FontStyle.Bold)
            => control.Font = new Font(GetFonteName(), 13.8f, fontStyle);

        public static void SetBoldFontSize(this Control control, FontStyle fontStyle = FontStyle.Bold)
            => control.Font = new Font(GetFonteName(), 11.75f, fontStyle);

        public static void SetLargeFontSize(this Control control, FontStyle fontStyle = FontStyle.Regular)
            => control.Font = new Font(GetFonteName(), 15.75f, fontStyle);

        public static void SetTitleContrastFontSize(this Control control, FontStyle fontStyle = FontStyle.Bold)
            => control.Font = new Font(GetFonteName(), 21.75f, fontStyle);

        public static void SetContrastLargeFontSize(this Control control, FontStyle fontStyle = FontStyle.Bold)
            => control.Font = new Font(GetFonteName(), 26.25f, fontStyle);

        public static void SetTotalFontSize(this Control control, FontStyle fontStyle = FontStyle.Bold)
            => control.Font = new Font(GetFonteName(), 36f, fontStyle);

        /// <summary>
        /// Largest size in the set, 42 points, bold by default.
        /// </summary>
        public static void SetTotalLargeFontSize(this Control control, FontStyle fontStyle = FontStyle.Bold)
            => control.Font = new Font(GetFonteName(), 42f, fontStyle);
    }
}
