using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace Veltatec.Base.Utils
{
    /// <summary>
    /// Text helpers. Unless a method says otherwise, a null text comes back as null.
    /// </summary>
    public static class StringUtils
    {
        private const string COM_ACENTO = "áàãâäéèêëíìîïóòõôöúùûüçÁÀÃÂÄÉÈÊËÍÌÎÏÓÒÕÖÔÚÙÛÜÇ";
        private const string SEM_ACENTO = "aaaaaeeeeiiiiooooouuuucAAAAAEEEEIIIIOOOOOUUUUC";

        /// <summary>
        /// Characters that break the fiscal XML, SQL text or the ';' separated files written from
        /// the text. Line breaks are left to RemoveNewLines.
        /// </summary>
        private const string INVALID_CHARS = "<>&\"';";

        /// <summary>
        /// Null or "" counts as empty. Whitespace does not: callers trim first when it should.
        /// </summary>
        public static bool IsEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNotEmpty(this string value)
        {
            return !IsEmpty(value);
        }

        public static bool NotEmpty(this string value)
        {
            return !IsEmpty(value);
        }

        public static string GetNullIfEmpty(this string value)
        {
            return IsEmpty(value) ? null : value;
        }

        /// <summary>
        /// Null has length 0.
        /// </summary>
        public static int Len(string value)
        {
            return value == null ? 0 : value.Length;
        }

        public static string Trim(string value)
        {
            return value?.Trim();
        }

        /// <summary>
        /// total line breaks in a row; 0 or less gives "".
        /// </summary>
        public static string NewLine(int total = 1)
        {
            var builder = new StringBuilder();
            for (var i = 0; i < total; i++)
                builder.Append(Environment.NewLine);
            return builder.ToString();
        }

        /// <summary>
        /// Keeps the digits 0 to 9 only: "01310-100" gives "01310100" and "R$ -1,50" gives "150".
        /// </summary>
        public static string OnlyNumericChars(this string value)
        {
            return Keep(value, c => c >= '0' && c <= '9');
        }

        /// <summary>
        /// Same as OnlyNumericChars.
        /// </summary>
        public static string OnlyNumber(this string value)
        {
            return OnlyNumericChars(value);
        }

        /// <summary>
        /// True only for a text made of at least one digit and nothing else, so "" and null give
        /// false.
        /// </summary>
        public static bool HasOnlyNumericChars(this string value)
        {
            return !IsEmpty(value) && value.All(c => c >= '0' && c <= '9');
        }

        /// <summary>
        /// Keeps letters only, accented ones included: " kg1 " gives "kg".
        /// </summary>
        public static string OnlyAlphaChars(this string value)
        {
            return Keep(value, char.IsLetter);
        }

        /// <summary>
        /// Keeps letters, digits and spaces, so words stay apart: "Rua A, 12-B" gives "Rua A 12B".
        /// </summary>
        public static string OnlyAlphaNumericChars(this string value)
        {
            return Keep(value, c => char.IsLetterOrDigit(c) || c == ' ');
        }

        /// <summary>
        /// Replaces accented letters and ç with the plain letter: "São João" gives "Sao Joao".
        /// Every other character is kept.
        /// </summary>
        public static string RemoveSpecials(this string value)
        {
            if (value == null)
                return null;

            var builder = new StringBuilder(value.Length);
            foreach (var c in value)
            {
                var pos = COM_ACENTO.IndexOf(c);
                builder.Append(pos >= 0 ? SEM_ACENTO[pos] : c);
            }
            return builder.ToString();
        }

        /// <summary>
        /// RemoveSpecials, then every whitespace character is dropped. Dashes and other symbols
        /// stay.
        /// </summary>
        public static string RemoveSpecialsAndSpace(string value)
        {
            return Keep(RemoveSpecials(value), c => !char.IsWhiteSpace(c));
        }

        /// <summary>
        /// Drops every character that is not a letter, a digit or whitespace: "123.456.789-09"
        /// gives "12345678909".
        /// </summary>
        public static string RemoveSimbols(this string value)
        {
            return Keep(value, c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c));
        }

        /// <summary>
        /// Drops &lt; &gt; &amp; quotes, ';' and control characters other than line breaks.
        /// Slashes, dashes and the other symbols stay.
        /// </summary>
        public static string RemoveInvalidChars(this string value)
        {
            return Keep(value, c => INVALID_CHARS.IndexOf(c) < 0 && (!char.IsControl(c) || c == '\r' || c == '\n'));
        }

        /// <summary>
        /// Each line break, "\r\n", "\n" or "\r", becomes one space.
        /// </summary>
        public static string RemoveNewLines(this string value)
        {
            return value?.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
        }

        /// <summary>
        /// Removes every occurrence of each character of characters.
        /// </summary>
        public static string RemoveCharacters(string value, string characters)
        {
            if (IsEmpty(characters))
                return value;

            return Keep(value, c => characters.IndexOf(c) < 0);
        }

        /// <summary>
        /// Cuts the text to its first maxLength characters. A shorter text is returned as it is.
        /// </summary>
        public static string StrMax(this string value, int maxLength)
        {
            // A length of 0 or less is no limit: a column declared without a Length keeps its value.
            if (value == null || maxLength <= 0 || value.Length <= maxLength)
                return value;

            return value.Substring(0, maxLength);
        }

        /// <summary>
        /// Exactly length characters: cut by StrMax, then padded on the left. Null counts as "".
        /// </summary>
        public static string StrMaxPadLeft(this string value, int length, char paddingChar)
        {
            return StrMax(value ?? string.Empty, length).PadLeft(length, paddingChar);
        }

        /// <summary>
        /// Exactly length characters: cut by StrMax, then padded on the right. Null counts as "".
        /// </summary>
        public static string StrMaxPadRight(this string value, int length, char paddingChar)
        {
            return StrMax(value ?? string.Empty, length).PadRight(length, paddingChar);
        }

        /// <summary>
        /// Pads with zeros on the left up to length; a longer text is not cut. "7" with 3 gives
        /// "007". Null stays null.
        /// </summary>
        public static string PadLeftZero(this string value, int length)
        {
            return value?.PadLeft(length, '0');
        }

        /// <summary>
        /// Without a length the number takes four positions: 12 gives "0012".
        /// </summary>
        public static string PadLeftZero(this int value, int length = 4)
        {
            return PadLeftZero(value.ToString(), length);
        }

        /// <summary>
        /// The number is written without decimals, rounded half away from zero, then padded: 12.0
        /// with 6 gives "000012".
        /// </summary>
        public static string PadLeftZero(this double value, int length = 4)
        {
            return PadLeftZero(value.ToString("0", CultureInfo.InvariantCulture), length);
        }

        /// <summary>
        /// Pads on the left with the first character of padding up to totalWidth.
        /// </summary>
        public static string PadLeft(string value, int totalWidth, string padding)
        {
            value = value ?? string.Empty;
            return IsEmpty(padding) ? value : value.PadLeft(totalWidth, padding[0]);
        }

        /// <summary>
        /// Pads on the right with the first character of padding up to totalWidth.
        /// </summary>
        public static string PadRight(string value, int totalWidth, string padding)
        {
            value = value ?? string.Empty;
            return IsEmpty(padding) ? value : value.PadRight(totalWidth, padding[0]);
        }

        /// <summary>
        /// The first length characters, or the whole text when it is shorter. 0 or less gives "".
        /// </summary>
        public static string Left(this string value, int length)
        {
            if (value == null)
                return null;
            if (length <= 0)
                return string.Empty;

            return value.Length <= length ? value : value.Substring(0, length);
        }

        /// <summary>
        /// The last length characters, or the whole text when it is shorter. 0 or less gives "".
        /// </summary>
        public static string Right(this string value, int length)
        {
            if (value == null)
                return null;
            if (length <= 0)
                return string.Empty;

            return value.Length <= length ? value : value.Substring(value.Length - length);
        }

        /// <summary>
        /// All but the last length characters: "a.b." with 1 gives "a.b".
        /// </summary>
        public static string LeftBut(this string value, int length)
        {
            if (value == null)
                return null;

            return value.Length <= length ? string.Empty : value.Substring(0, value.Length - Math.Max(length, 0));
        }

        /// <summary>
        /// All but the first length characters: "$Tipo" with 1 gives "Tipo".
        /// </summary>
        public static string RightBut(string value, int length)
        {
            if (value == null)
                return null;

            return value.Length <= length ? string.Empty : value.Substring(Math.Max(length, 0));
        }

        /// <summary>
        /// The single character at index: "060" with 0 gives "0".
        /// </summary>
        public static string GetStringInterval(string value, int index)
        {
            return GetStringInterval(value, index, index);
        }

        /// <summary>
        /// The characters from startIndex to endIndex, both included: "060" with 1 and 2 gives
        /// "60".
        /// </summary>
        public static string GetStringInterval(string value, int startIndex, int endIndex)
        {
            if (value == null)
                return null;

            return value.Substring(startIndex, endIndex - startIndex + 1);
        }

        /// <summary>
        /// Breaks the text into pieces of maxLength characters; the last one may be shorter. Null
        /// or "" gives no piece.
        /// </summary>
        public static IEnumerable<string> Split(string value, int maxLength)
        {
            var parts = new List<string>();
            if (IsEmpty(value))
                return parts;
            if (maxLength <= 0)
            {
                parts.Add(value);
                return parts;
            }

            for (var i = 0; i < value.Length; i += maxLength)
                parts.Add(value.Substring(i, Math.Min(maxLength, value.Length - i)));
            return parts;
        }

        /// <summary>
        /// The text repeated times times: "0" with 3 gives "000".
        /// </summary>
        public static string Replicate(this string value, int times)
        {
            var builder = new StringBuilder();
            for (var i = 0; i < times; i++)
                builder.Append(value);
            return builder.ToString();
        }

        public static string Format(string format, params object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// Wraps the text in single quotes; quotes inside it are not escaped.
        /// </summary>
        public static string QuotedStr(string value)
        {
            return "'" + value + "'";
        }

        /// <summary>
        /// Appends complement through format ("{0}" marks where it goes) only when complement is
        /// not empty: "A", "B" and " - {0}" give "A - B"; "A", "" gives "A".
        /// </summary>
        public static string ConcatNotEmpty(string value, string complement, string format)
        {
            if (IsEmpty(complement))
                return value;

            return value + string.Format(format, complement);
        }

        /// <summary>
        /// A byte count in the largest unit that keeps it at 1 or more: 1536 gives "1.5 KB" (in
        /// the current culture's number format).
        /// </summary>
        public static string BytesToString(long bytes)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB", "PB", "EB" };
            if (bytes == 0)
                return "0 " + units[0];

            var absolute = Math.Abs((double)bytes);
            var place = Math.Min((int)Math.Floor(Math.Log(absolute, 1024)), units.Length - 1);
            var number = Math.Round(absolute / Math.Pow(1024, place), 1);
            return (Math.Sign(bytes) * number).ToString("0.#") + " " + units[place];
        }

        /// <summary>
        /// The names of the members the expressions point at, in order: x => x.Nome gives "Nome".
        /// </summary>
        public static string[] GetColumnNames<T>(params Expression<Func<T, object>>[] expressions)
        {
            return expressions.Select(expression =>
            {
                var body = expression.Body;
                if (body is UnaryExpression unary && unary.NodeType == ExpressionType.Convert)
                    body = unary.Operand;
                if (body is MemberExpression member)
                    return member.Member.Name;

                throw new ArgumentException("A expressão deve indicar uma propriedade: " + expression, nameof(expressions));
            }).ToArray();
        }

        private static string Keep(string value, Func<char, bool> keep)
        {
            if (value == null)
                return null;

            var builder = new StringBuilder(value.Length);
            foreach (var c in value)
            {
                if (keep(c))
                    builder.Append(c);
            }
            return builder.ToString();
        }

        /// <summary>
        /// The text with its first letter in lower case, as JSON property names are written:
        /// "NomeRazao" becomes "nomeRazao".
        /// </summary>
        public static string ToCamelCase(this string value)
        {
            if (string.IsNullOrEmpty(value) || !char.IsUpper(value[0]))
                return value;

            return char.ToLowerInvariant(value[0]) + value.Substring(1);
        }
    }
}
