/*
 * Compile-time font name and font sizes for content text in the UI.
 */
using System;

namespace Veltatec.Win.UI.Constants
{
    public static class Consts
    {
        public const string FONT_NAME = "Ubuntu";
        public const Single CONTENT_FONT_SIZE = 9.75f;
        public const Single BALCAO_CONTENT_LARGE_FONT_SIZE = 12f;
    }
}
