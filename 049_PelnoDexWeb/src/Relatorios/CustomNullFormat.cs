/*
 * Formats report values through a composite format pattern, and returns a configurable text
 * instead when the value is null. FastReport Variant values are unwrapped to their inner value
 * before formatting. The constructor sets the pattern to "G", and Clone copies both the pattern
 * and the null text.
 */
using FastReport.Format;
using System;

namespace PelnoDex.Web.Relatorios
{
    public class CustomNullFormat : CustomFormat
    {
        public string NullValue
        {
            get;
            set;
        }

        public override FormatBase Clone()
        {
            var result = new CustomNullFormat();
            result.Format = Format;
            result.NullValue = NullValue;
            return result;
        }

        public override bool Equals(Object obj)
        {
            var obj2 = (obj as CustomNullFormat);
            // Equality looks only at Format, so two instances that differ only in NullValue
            // compare equal.
            return obj2 != null && Format == obj2.Format;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string FormatValue(Object value)
        {
            if (value == null)
            {
                return NullValue;
            }
            else
            {
                if (value is FastReport.Variant)
                {
                    value = ((FastReport.Variant)value).Value;
                }

                // The pattern is placed inside a composite item; for example, Format "N2" builds
                // "{0:N2}" and formats the value with the current culture.
                return string.Format("{0:" + Format + "}", value);
            }
        }

        public CustomNullFormat()
        {
            Format = "G";
        }
    }
}
