// Stand-in for the vendor's REST servers: the checks and encodings the servers share
// (CPF/CNPJ check digits, gzip+base64 payloads, base64 JSON bodies).
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ApiServers
{
    public static class Docs
    {
        public static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());

        public static bool IsCpf(string cpf) => IsValid(Digits(cpf), 11, new[] { 10, 9, 8, 7, 6, 5, 4, 3, 2 });

        public static bool IsCnpj(string cnpj) => IsValid(Digits(cnpj), 14, new[] { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 });

        public static bool IsCpfCnpj(string doc) => IsCpf(doc) || IsCnpj(doc);

        /// <summary>
        /// Mod-11 check of the last two digits; the weights of the second digit are the first
        /// digit's weights with one more in front.
        /// </summary>
        private static bool IsValid(string d, int length, int[] weights)
        {
            if (d.Length != length || d.All(c => c == d[0]))
                return false;

            for (var k = 0; k < 2; k++)
            {
                var w = k == 0 ? weights : new[] { weights[0] + 1 }.Concat(weights).ToArray();
                var sum = 0;
                for (var i = 0; i < w.Length; i++)
                    sum += (d[i] - '0') * w[i];
                var dv = sum % 11 < 2 ? 0 : 11 - sum % 11;
                if (d[w.Length] - '0' != dv)
                    return false;
            }
            return true;
        }

        public static string ZipToBase64(string text)
        {
            using (var ms = new MemoryStream())
            {
                using (var gz = new GZipStream(ms, CompressionMode.Compress))
                {
                    var bytes = Encoding.UTF8.GetBytes(text);
                    gz.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        public static string UnzipFromBase64(string base64)
        {
            using (var gz = new GZipStream(new MemoryStream(Convert.FromBase64String(base64)), CompressionMode.Decompress))
            using (var reader = new StreamReader(gz, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        public static JObject Base64Json(string base64) => JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(base64)));
    }
}
