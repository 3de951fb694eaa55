// Stand-in for FastReport's units: report measures are screen pixels (96 per inch).
namespace FastReport.Utils
{
    public static class Units
    {
        public const float Inches = 96f;
        public const float Centimeters = Inches / 2.54f;
        public const float Millimeters = Centimeters / 10f;
    }
}
