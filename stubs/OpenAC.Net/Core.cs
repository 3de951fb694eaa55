// Stand-in for OpenAC.Net.Core (the conversion extensions the PDV calls).
namespace OpenAC.Net.Core.Extensions
{
    public static class ConvertExtensions
    {
        /// <summary>The text as an int, or the default where it is no whole number.</summary>
        public static int ToInt32(this string value, int defaultValue)
        {
            return int.TryParse(value?.Trim(), out int result) ? result : defaultValue;
        }
    }
}
