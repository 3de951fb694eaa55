/*
 * Shared string constants for property names, a formatting function name, and default custom
 * format strings for CEP, CPF, CNPJ, dates, hours, ids and doubles.
 */
using System.Globalization;

namespace PelnoDex.Common.Info {
    public static class Constants {
        public static readonly string PRIMARY_KEY_PROPERTY = "primaryKey";
        public static readonly string ENTITY_PROPERTY = "entity";
        public static readonly string CPF_CNPJ_FORMAT_FUNCTION = "renderCpfCnpj";
        /// <summary>
        /// Backslashes make the following characters literal in a custom numeric format: 12345678
        /// formats as "12345-678".
        /// </summary>
        public static readonly string CEP_DEFAULT_FORMAT = @"00000\-000";
        public static readonly string CPF_DEFAULT_FORMAT = @"000\.000\.000\-00";
        /// <summary>
        /// 12345678000190 formats as "12.345.678/0001-90".
        /// </summary>
        public static readonly string CNPJ_DEFAULT_FORMAT = @"00\.000\.000\/0000\-00";
        /// <summary>
        /// The date and hour patterns are read once, when the type initializes, so later changes to
        /// the current culture do not affect them.
        /// </summary>
        public static readonly string DATE_DEFAULT_FORMAT = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        public static readonly string HOUR_DEFAULT_FORMAT = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
        /// <summary>
        /// "0" shows an integer without group separators, such as 1234 as "1234".
        /// </summary>
        public static readonly string ID_DEFAULT_FORMAT = "0";
        /// <summary>
        /// Zero placeholders around '.', which a custom format reads as the decimal separator of
        /// the culture used when formatting.
        /// </summary>
        public static readonly string DOUBLE_DEFAULT_FORMAT = "0.00";
    }
}
