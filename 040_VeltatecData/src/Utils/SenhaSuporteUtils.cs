using System;
using System.Security.Cryptography;
using System.Text;

namespace Veltatec.Data.Utils
{
    /// <summary>
    /// The support passwords of an installation (the back office's and the PDV's alike), derived
    /// from the database password of the current configuration.
    /// </summary>
    public static class SenhaSuporteUtils
    {
        /// <summary>
        /// The support password of this installation.
        /// </summary>
        public static string GetVeltatecPassword()
        {
            return GetSenhaDerivada("veltatec");
        }

        /// <summary>
        /// The support password for one login.
        /// </summary>
        public static string GetVeltatecPassword(string login)
        {
            return GetSenhaDerivada("veltatec", login);
        }

        /// <summary>
        /// Eight digits of an HMAC-SHA1 over the parts, keyed with the database password of the
        /// current configuration; without a configured database password there is none and the
        /// call throws.
        /// </summary>
        public static string GetSenhaDerivada(params string[] partes)
        {
            string chave = EntityManagerHelper.HasConfiguration() ? EntityManagerHelper.GetCurrentConfiguration()?.Password : null;

            if (string.IsNullOrEmpty(chave))
                throw new InvalidOperationException("Senha de suporte indisponível: o banco de dados não tem senha configurada.");

            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(chave)))
            {
                byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(string.Join("|", partes)));

                return (BitConverter.ToUInt32(hash, 0) % 100000000).ToString("00000000");
            }
        }
    }
}
