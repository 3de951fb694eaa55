/*
 * Holds a shared text constant that labels report errors.
 */
namespace FastReport.Common.Constants
{
    public static class Consts
    {
        public const string REPORT_ERROR = "FastReport Error";
    }
}
