// Stand-in for Ext.NET 1.x's string formatting helper that the pages call on format strings.
namespace Ext.Net
{
    public static class StringFormatExtensions
    {
        public static string FormatWith(this string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}
