/*
 * Builds argument objects for the Pix client library and forwards them with the caller's
 * cancellation token. One method registers a client for a CNPJ. The other registers an account
 * with bank, Pix key, credential and certificate fields. Each returns the library's string result.
 */
using Veltatec.Api.Pix.Client.Arguments;
using Veltatec.Api.Pix.Client.Helpers;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PelnoDex.Web.Helpers
{
    internal static class VeltatecApiPixHelper
    {
        /// <summary>
        /// Wraps the CNPJ in CriaClientArgs and returns the string the Pix helper produces.
        /// </summary>
        public static async Task<string> CriarClient(string cnpj, CancellationToken cancellationToken = default)
        {
            var args = new CriaClientArgs(cnpj);
            return await PixHelper.CriarClient(args, cancellationToken);
        }

        public static async Task<string> CriarAccount(
            string cnpj,
            string ideClient,
            double bancoId,
            string chavePix,
            string clientId,
            string clientKey,
            string clientSecretId,
            string certificado,
            string certificadoChavePrivada,
            string certificadoSenha,
            CancellationToken cancellationToken = default)
        {
            // The numeric bank id becomes text left-padded with zeros to three characters, so 1
            // becomes "001" and 341 stays "341". Convert.ToString formats with the current
            // culture, so a fractional value would keep its decimal separator.
            var args = new CriaAccountArgs(cnpj)
            {
                IdeClient = ideClient,
                BancoId = Convert.ToString(bancoId).PadLeft(3, '0'),
                ChavePix = chavePix,
                ClientId = clientId,
                ClientKey = clientKey,
                ClientSecretId = clientSecretId,
                Certificado = certificado,
                CertificadoChavePrivada = certificadoChavePrivada,
                CertificadoSenha = certificadoSenha,
            };

            return await PixHelper.CriarAccount(args, cancellationToken);
        }
    }
}
