/*
 * Provides two string extensions for script and JSON text: EscapeString turns quotes, backslashes,
 * control characters and non-ASCII characters into backslash escapes, while PrepareForJson deletes
 * quotes, backslashes and the common whitespace controls instead. Both return null for null.
 */
using System.Text;

namespace PelnoDex.Web.UI.Utils
{
    /// <summary>
    /// A util class for commonly used javascript operations and escapes.
    /// </summary>
    public static class JavaScriptUtils
    {
        /// <summary>
        /// Serialize a piece of text and escape all the chars that may lead to problems when used in a script.
        /// </summary>
        /// <param name="text">Text to be serialized</param>
        /// <returns>Serialized text</returns>
        public static string EscapeString(this string text)
        {
            if (text == null)
            {
                return null;
            }

            StringBuilder builder = new StringBuilder();
            foreach (char caracter in text)
            {
                // Each case appends its escape and continues with the next character, so no
                // character is written twice.
                switch (caracter)
                {
                    case '\'':
                        builder.Append("\\'");
                        continue;
                    case '"':
                        builder.Append("\\\"");
                        continue;
                    case '\\':
                        builder.Append("\\\\");
                        continue;
                    case '\b':
                        builder.Append("\\b");
                        continue;
                    case '\f':
                        builder.Append("\\f");
                        continue;
                    case '\n':
                        builder.Append("\\n");
                        continue;
                    case '\r':
                        builder.Append("\\r");
                        continue;
                    case '\t':
                        builder.Append("\\t");
                        continue;
                    default:
                        int intCaracter = caracter;
                        if (intCaracter < 32 || intCaracter > 127)
                        {
                            builder.AppendFormat("\\u{0:X04}", intCaracter);
                        }
                        else
                        {
                            builder.Append(caracter);
                        }
                        continue;
                }
            }
            return builder.ToString();
        }

        public static string PrepareForJson (this string text)
        {
            if (text == null) { return null; }

            var builder = new StringBuilder ();
            foreach (char caracter in text)
            {
                // Matched characters are dropped rather than escaped, so He said "hi" followed by
                // a newline becomes He said hi. Other control and non-ASCII characters pass
                // through unchanged.
                switch (caracter)
                {
                    case '\'':
                    case '"':
                    case '\\':
                    case '\b':
                    case '\f':
                    case '\n':
                    case '\r':
                    case '\t':
                        continue;
                    default:
                        builder.Append (caracter);
                        continue;
                }
            }
            return builder.ToString ();
        }
    }
}
