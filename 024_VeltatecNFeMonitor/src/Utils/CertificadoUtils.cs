/*
 * Resolves the digital certificate for a company, either from a certificate file opened with a
 * password or from the local store by serial number. The first overload chooses between the
 * company's stored values and the caller's serial, then hands off to the second, which loads the
 * certificate and throws when it can't.
 */
using Veltatec.Base.Utils;
using Veltatec.NFe.Monitor.Config;
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace Veltatec.NFe.Monitor.Utils
{
    public static class CertificadoUtils
    {
        /// <summary>
        /// The company's certificate and PIN are used only when both are filled in. If either is
        /// empty, the caller's serial is used with no password; for example, a stored file path
        /// without a PIN falls back to serialNumber.
        /// </summary>
        public static X509Certificate2 GetCertificadoDigital(string serialNumber, Empresa preferences)
        {
            string certSerialOuArquivo;
            string? certSenha;
            if (!string.IsNullOrEmpty(preferences.CertificadoDigital) && !string.IsNullOrEmpty(preferences.CertificadoDigitalPin))
            {
                certSerialOuArquivo = preferences.CertificadoDigital!;
                certSenha = preferences.CertificadoDigitalPin;
            }
            else
            {
                certSerialOuArquivo = serialNumber;
                certSenha = null;
            }

            return GetCertificadoDigital(certSerialOuArquivo, certSenha);
        }

        /// <summary>
        /// Any value whose file name has an extension is treated as a path: "empresa.pfx" is read
        /// from disk, while a serial with no dot is looked up in the store. A file path needs both
        /// an existing file and a password.
        /// </summary>
        public static X509Certificate2 GetCertificadoDigital(string certSerialOuArquivo, string? certSenha)
        {
            if (string.IsNullOrEmpty(certSerialOuArquivo))
            {
                throw new Exception("Serial ou caminho do certificado digital não informado.");
            }

            X509Certificate2? certificado;

            var fileInfo = new FileInfo(certSerialOuArquivo);
            if (!string.IsNullOrEmpty(fileInfo.Extension))
            {
                if (!fileInfo.Exists)
                {
                    throw new Exception($"Certificado '{fileInfo.FullName}' não encontrado.");
                }

                if (string.IsNullOrEmpty(certSenha))
                {
                    throw new Exception("Senha do certificado digital não informada.");
                }

                // Importar certificado de arquivo.
                certificado = SignUtils.GetCertificateFromFile(certSerialOuArquivo, certSenha);
            }
            else
            {
                // Buscar certificado local.
                certificado = SignUtils.FindCertificateBySerialNumber(certSerialOuArquivo, Preferences.IsServico, false);
                // A PIN is applied only to hardware-backed certificates, and only when a password
                // was given; certificates found in the store are otherwise returned as found.
                if (certificado != null && SignUtils.HardwareDevice(certificado) && !string.IsNullOrEmpty(certSenha))
                {
                    SignUtils.SetPinPrivateKey(certificado, certSenha);
                }
            }

            // Both branches end here, so a null from either lookup throws an exception that names
            // the value searched for.
            if (certificado == null)
            {
                throw new Exception($"Certificado '{certSerialOuArquivo}' não é válido ou não está instalado.");
            }

            return certificado;
        }
    }
}
