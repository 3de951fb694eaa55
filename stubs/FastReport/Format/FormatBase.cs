// Stand-in for FastReport's value formats: a .NET format string applied to a text's value.
namespace FastReport.Format
{
    public abstract class FormatBase
    {
        public abstract FormatBase Clone();

        public abstract string FormatValue(object value);
    }

    public class CustomFormat : FormatBase
    {
        public string Format { get; set; } = "G";

        public override FormatBase Clone()
            => new CustomFormat { Format = Format };

        public override string FormatValue(object value)
            => string.Format("{0:" + Format + "}", value is Variant variant ? variant.Value : value);
    }
}
