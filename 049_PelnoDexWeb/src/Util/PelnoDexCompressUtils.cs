/*
 * Unzips a byte array with CompressUtils.UnZipToBytes and returns the result as Base64; null or
 * empty input gives an empty string.
 */
using Veltatec.Base.Utils;

namespace PelnoDex.Web.Util
{
    internal static class PelnoDexCompressUtils
    {
        public static string GetBase64StringFromZipedBytes(this byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return string.Empty;
            }
            return System.Convert.ToBase64String(CompressUtils.UnZipToBytes(bytes));
        }
    }
}
