/*
 * Maps a MessageExtraIcon to text, background and border colors for message displays, in a filled
 * style and an outlined style. Filled gives white text on the icon's color, while outlined gives
 * text in the icon's color on WhiteSmoke. Icons other than Error, Info, Success and Warning get
 * black text and WhiteSmoke background and border.
 */
using PelnoDex.PDV.Forms.Seguranca;
using System.Drawing;

namespace PelnoDex.PDV.Helpers
{
    internal static class MessageExtraExtraHelper
    {
        /// <summary>
        /// Each of these properties builds a new Color from its hex string on every read.
        /// </summary>
        public static Color ErrorColor => ColorTranslator.FromHtml("#FF5252");
        public static Color InfoColor => ColorTranslator.FromHtml("#2196F3");
        public static Color SucessColor => ColorTranslator.FromHtml("#4CAF50");
        public static Color WarningColor => ColorTranslator.FromHtml("#FF9800");
        public static Color DefaultColor => Color.WhiteSmoke;
        /// <summary>
        /// Example: Error with isOutlined false gives white, for use on ErrorColor. With isOutlined
        /// true it gives ErrorColor itself, for use on DefaultColor.
        /// </summary>
        public static Color GetExtraForeColor(this MessageExtraIcon extraIcon, bool isOutlined = false)
        {
            if (isOutlined)
            {
                switch (extraIcon)
                {
                    case MessageExtraIcon.Error: return ErrorColor;
                    case MessageExtraIcon.Info: return InfoColor;
                    case MessageExtraIcon.Success: return SucessColor;
                    case MessageExtraIcon.Warning: return WarningColor;
                    default: return Color.Black;
                }
            }
            else if (extraIcon == MessageExtraIcon.Error ||
                     extraIcon == MessageExtraIcon.Info ||
                     extraIcon == MessageExtraIcon.Success ||
                     extraIcon == MessageExtraIcon.Warning)
                return Color.White;

            return Color.Black;
        }

        /// <summary>
        /// Outlined style returns DefaultColor for every icon before the switch is reached.
        /// </summary>
        public static Color GetExtraBackColor(this MessageExtraIcon extraIcon, bool isOutlined = false)
        {
            if (isOutlined)
                return DefaultColor;
            
            switch (extraIcon)
            {
                case MessageExtraIcon.Error: return ErrorColor;
                case MessageExtraIcon.Info: return InfoColor;
                case MessageExtraIcon.Success: return SucessColor;
                case MessageExtraIcon.Warning: return WarningColor;
            }

            return DefaultColor;
        }

        /// <summary>
        /// Not an extension method, and it has no outline flag. The border is the icon's color, or
        /// DefaultColor for any other icon.
        /// </summary>
        public static Color GetExtraBorderColor(MessageExtraIcon extraIcon)
        {
            switch (extraIcon)
            {
                case MessageExtraIcon.Error: return ErrorColor;
                case MessageExtraIcon.Info: return InfoColor;
                case MessageExtraIcon.Success: return SucessColor;
                case MessageExtraIcon.Warning: return WarningColor;
                default: return DefaultColor;
            }
        }
    }
}
