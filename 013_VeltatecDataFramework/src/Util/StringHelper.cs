/*
 * String extension helpers: whole-string character-class checks, accent removal by character
 * mapping, and repetition.
 */
using System;
using System.Text.RegularExpressions;
using Veltatec.Base.Utils;

namespace Veltatec.Data.Framework.Util
{
    public static class StringHelper
    {
        public const string ALPHA = @"^[A-Za-z\s_]+$";
        public const string NUMERIC = @"^[0-9]+$";
        public const string ALPHA_NUMERIC = @"^[A-Za-z0-9\s_]+$";

        public const string COM_ACENTO = "áàãâäéèêëíìîïóòõôöúùûüçÁÀÃÂÄÉÈÊËÍÌÎÏÓÒÕÖÔÚÙÛÜÇ";
        public const string COM_ACENTO_REGEX = @"^[áàãâäéèêëíìîïóòõôöúùûüçÁÀÃÂÄÉÈÊËÍÌÎÏÓÒÕÖÔÚÙÛÜÇ]+$";
        public const string SEM_ACENTO = "aaaaaeeeeiiiiooooouuuucAAAAAEEEEIIIIOOOOOUUUUC";

        /// <summary>
        /// These patterns are anchored and need at least one character, so an empty string returns
        /// false.
        /// </summary>
        public static bool HasOnlyAlphaChars(this string value)
        {
            return Regex.IsMatch(value, ALPHA);
        }

        public static bool HasOnlyNumericChars(this string value)
        {
            return Regex.IsMatch(value, NUMERIC);
        }

        public static bool HasOnlyAlphaNumericChars(this string value)
        {
            return Regex.IsMatch(value, ALPHA_NUMERIC);
        }

        /// <summary>
        /// Each character found in COM_ACENTO is replaced by the character at the same index in
        /// SEM_ACENTO. The two strings line up position by position, so ç maps to c and É to E.
        /// Other characters are kept, so ação becomes acao.
        /// </summary>
        public static string RemoveSpecials(this string value)
        {
            string result = "";

            for (int i = 0; i < value.Length; i++)
            {
                if (COM_ACENTO.IndexOf(Convert.ToChar(value.Substring(i, 1))) >= 0)
                {
                    int pos = COM_ACENTO.IndexOf(Convert.ToChar(value.Substring(i, 1)));
                    result += SEM_ACENTO.Substring(pos, 1);
                }
                else
                {
                    result += value.Substring(i, 1);
                }
            }
            return result;
        }

        /// <summary>
        /// A zero or negative count returns an empty string.
        /// </summary>
        public static string Replicate(this string value, int times)
        {
            string result = "";
            for (int i = 0; i < times; i++) result += value;
            return result;
        }
    }
}
