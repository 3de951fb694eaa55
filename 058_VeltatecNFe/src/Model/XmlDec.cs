using System.Globalization;

namespace Veltatec.NFe.Model
{
    /// <summary>
    /// Text form of the layout's decimal fields: a fixed number of places, invariant culture.
    /// </summary>
    internal static class XmlDec
    {
        public const string D2 = "0.00";
        public const string D3 = "0.000";
        public const string D4 = "0.0000";
        public const string D2a4 = "0.00##";
        public const string D2a10 = "0.00########";

        public static string Format(decimal? value, string format)
        {
            return value?.ToString(format, CultureInfo.InvariantCulture);
        }

        public static decimal? Parse(string value)
        {
            return string.IsNullOrEmpty(value) ? (decimal?)null : decimal.Parse(value, NumberStyles.Number, CultureInfo.InvariantCulture);
        }
    }
}

namespace Veltatec.NFe.Model
{
    /// <summary>
    /// XML namespaces of the NF-e layout and of the XML signature.
    /// </summary>
    internal static class XmlNs
    {
        public const string NFe = "http://www.portalfiscal.inf.br/nfe";
        public const string Dsig = "http://www.w3.org/2000/09/xmldsig#";
    }

    /// <summary>
    /// Date-time fields of the layout (TDateTimeUTC): "yyyy-MM-ddTHH:mm:sszzz".
    /// </summary>
    internal static class XmlDate
    {
        public static string Format(System.DateTime value)
        {
            return value.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);
        }

        public static System.DateTime Parse(string value)
        {
            return string.IsNullOrEmpty(value) ? default(System.DateTime) : System.DateTimeOffset.Parse(value, CultureInfo.InvariantCulture).LocalDateTime;
        }
    }
}
