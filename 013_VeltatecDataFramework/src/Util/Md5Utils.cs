using System;
using System.Text;
using System.Security.Cryptography;

namespace Veltatec.Data.Framework.Util
{
    public static class Md5Utils
    {
        /// <summary>
        /// Returns 32 lowercase hex characters. Encoding.Default depends on the platform, so
        /// non-ASCII input can hash differently on other machines.
        /// </summary>
        public static string EncryptMd5(string input)
        {
            // Create a new instance of the MD5 object.
            MD5 md5Hasher = MD5.Create();

            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hasher.ComputeHash(Encoding.Default.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder stringBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                stringBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return stringBuilder.ToString();
        }
    }
}
