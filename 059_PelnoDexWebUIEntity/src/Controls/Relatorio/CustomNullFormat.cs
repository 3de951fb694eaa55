/*
 * Provides a FastReport format that prints NullValue when the value is null. Otherwise it unwraps
 * a FastReport.Variant and formats the value with a composite format built from Format, which
 * starts as "G".
 */
using FastReport.Format;
using System.Web.UI.WebControls;
using PelnoDex.Common;

namespace PelnoDex.Web.UI.Entity.Controls.Relatorio
{
    public class CustomNullFormat : CustomFormat
    {
        public string NullValue { get; set; }

        public override FormatBase Clone()
        {
            // Format and NullValue are copied, so a clone prints the same text for missing data.
            var cf = new CustomNullFormat();
            cf.Format = base.Format;
            cf.NullValue = NullValue;
            return cf;
        }
        
        public override bool Equals(object obj)
        {
            var f = obj as CustomNullFormat;
            // Only Format is compared, so two instances with different NullValue texts count as
            // equal.
            return f != null && this.Format == f.Format;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string FormatValue(object value)
        {
            // Returns NullValue as it stands, which is null if it was never set.
            if (value == null)
                return NullValue;

            if (value is FastReport.Variant)
                value = ((FastReport.Variant)value).Value;

            // For example, Format "N2" builds "{0:N2}", so 3.5 prints as "3.50" in a culture that
            // uses a dot as the decimal separator.
            return string.Format("{0:" + this.Format + "}", value);
        }

        public CustomNullFormat()
        {
            base.Format = "G";
        }
    }
}
