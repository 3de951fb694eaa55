/*
 * Reversible text encoding with DES, written as uppercase hex, and with a repeating-key XOR,
 * written as Base64. It also produces MD5 and SHA-1 digests, rendered through
 * ConvertibleUtils.ToHexadecimal. Encrypt and Decrypt derive the same key from _keyString and the
 * same IV from _keyBytes, and Decrypt expects exactly the hex text that GetString produces. The
 * string-based encrypt and decrypt methods turn every failure into an empty string, so an empty
 * result stands for both empty input and failure.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Veltatec.Base.Utils
{
    public static class EncryptUtils
    {
        private const string _keyString = "KEY_PLACEHOLDER";

        private static readonly byte[] _keyBytes = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Unlike the string overloads this one does not catch, so any failure here, such as a null
        /// array, reaches the caller.
        /// </summary>
        public static string Encrypt(byte[] bytes)
        {
            // The DES key is the UTF-8 bytes of the first eight characters of _keyString, and
            // _keyBytes is the IV. Decrypt must derive both the same way to reverse the output.
            var Key = Encoding.UTF8.GetBytes(_keyString.Substring(0, 8));
            using (var des = new DESCryptoServiceProvider())
            using (var ms = new MemoryStream())
            using (var cs = new CryptoStream(ms, des.CreateEncryptor(Key, _keyBytes), CryptoStreamMode.Write))
            {
                cs.Write(bytes, 0, bytes.Length);
                // FlushFinalBlock writes the padded last block. With the default CBC mode and
                // PKCS7 padding, a 5-byte input yields 8 bytes (16 hex characters), and an 8-byte
                // input yields 16 bytes.
                cs.FlushFinalBlock();
                return GetString(ms.ToArray());
            }
        }

        public static string Encrypt(this string text)
        {
            try
            {
                if (string.IsNullOrEmpty(text)) return string.Empty;

                var bytes = Encoding.UTF8.GetBytes(text);
                return Encrypt(bytes);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static string Decrypt(this string text)
        {
            try
            {
                if (string.IsNullOrEmpty(text)) return string.Empty;

                var Key = Encoding.UTF8.GetBytes(_keyString.Substring(0, 8));
                using var des = new DESCryptoServiceProvider();
                // GetBytes fails on an odd-length or non-hex string, and a wrong key or damaged
                // padding fails in FlushFinalBlock. The catch turns each of these into an empty
                // string.
                var bytes = GetBytes(text);
                using var ms = new MemoryStream();
                using var cs = new CryptoStream(ms, des.CreateDecryptor(Key, _keyBytes), CryptoStreamMode.Write);
                cs.Write(bytes, 0, bytes.Length);
                cs.FlushFinalBlock();

                return Encoding.UTF8.GetString(ms.ToArray());
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static string GetString(System.Collections.Generic.IEnumerable<byte> data)
        {
            var encodeCrypt = new StringBuilder();
            foreach (var b in data)
            {
                // X2 gives two uppercase hex digits per byte, so byte 10 becomes 0A and the text
                // is twice the byte count.
                encodeCrypt.Append(b.ToString("X2"));
            }
            return encodeCrypt.ToString();
        }

        private static byte[] GetBytes(string data)
        {
            // Each pair of characters is read as one base-16 byte. With an odd length, the last
            // Substring runs past the end and throws.
            var bytes = new byte[data.Length / 2];
            int n = 0;
            for (var i = 0; i < data.Length; i = i + 2)
                bytes[n++] = Convert.ToByte(data.Substring(i, 2), 16);

            return bytes;
        }

        public static string EncryptMd5(this Stream input)
        {
            using var md5 = MD5.Create();
            // Hashes from the stream's current position to its end and leaves the stream open for
            // the caller.
            var hash = md5.ComputeHash(input);
            return ConvertibleUtils.ToHexadecimal(hash, false);
        }

        public static string EncryptMd5(this byte[] input)
        {
            using var md5 = MD5.Create();
            var hash = md5.ComputeHash(input);
            return ConvertibleUtils.ToHexadecimal(hash, false);
        }

        public static string EncryptMd5(this string input)
        {
            using var md5 = MD5.Create();
            // Encoding.Default depends on the runtime and machine, so the same text can give
            // different bytes, and a different hash, than the UTF-8 used by the DES and XOR
            // methods.
            var hash = md5.ComputeHash(Encoding.Default.GetBytes(input));
            return ConvertibleUtils.ToHexadecimal(hash, false);
        }

        public static string EncryptMd5FromFile(string filename)
        {
            using var md5 = MD5.Create();
            using var stream = File.OpenRead(filename);
            var hash = md5.ComputeHash(stream);
            return ConvertibleUtils.ToHexadecimal(hash, false);
        }

        public static string EncryptMd5FromFile(this FileInfo fileInfo)
        {
            return EncryptMd5FromFile(fileInfo.FullName);
        }

        public static string EncryptSha1(this string input)
        {
            using var sha1 = SHA1.Create();
            var hash = sha1.ComputeHash(Encoding.Default.GetBytes(input));
            return ConvertibleUtils.ToHexadecimal(hash, false);
        }

        public static string EncryptXor(this string text)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;

            var textBytes = Encoding.UTF8.GetBytes(text);
            var keyBytes = Encoding.UTF8.GetBytes(_keyString);

            var encryptedBytes = new byte[textBytes.Length];
            for (int i = 0; i < textBytes.Length; i++)
            {
                // The key bytes repeat every keyBytes.Length positions. Applying the same XOR
                // again restores the input, which DecryptXor relies on.
                encryptedBytes[i] = (byte)(textBytes[i] ^ keyBytes[i % keyBytes.Length]);
            }
            return Convert.ToBase64String(encryptedBytes);
        }

        public static string DecryptXor(this string text)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;

            try
            {
                // Invalid Base64 throws here, and the catch turns it into an empty string.
                var encryptedBytes = Convert.FromBase64String(text);
                var keyBytes = Encoding.UTF8.GetBytes(_keyString);
                var decryptedBytes = new byte[encryptedBytes.Length];
                for (int i = 0; i < encryptedBytes.Length; i++)
                {
                    decryptedBytes[i] = (byte)(encryptedBytes[i] ^ keyBytes[i % keyBytes.Length]);
                }
                return Encoding.UTF8.GetString(decryptedBytes);
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
