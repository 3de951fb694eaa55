/*
 * Builds, once per test process, a self-signed PKCS#12 certificate file by running the openssl
 * command line in a fresh temporary folder. The CNPJ goes both after a colon in the subject's CN
 * and in the subjectAltName otherName. Arquivo is the file's path and Senha its password.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// An A1 certificate file made with openssl for the tests, with the company's CNPJ in the
    /// ICP-Brasil otherName 2.16.76.1.3.3.
    /// </summary>
    public static class Certificado
    {
        public const string Cnpj = "00000000000191";
        public const string Senha = "teste";

        /// <summary>
        /// The static initializer runs Criar on first use of the type, so openssl runs only once,
        /// and a failure there surfaces as a TypeInitializationException.
        /// </summary>
        public static readonly string Arquivo = Criar();

        private static string Criar()
        {
            var dir = Path.Combine(Path.GetTempPath(), "pdv-cert-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "cert.cnf"),
                "[req]\ndistinguished_name=dn\nx509_extensions=ext\nprompt=no\n[dn]\nCN=EMPRESA TESTE LTDA:" + Cnpj +
                "\n[ext]\nsubjectAltName=otherName:2.16.76.1.3.3;OCTETSTRING:" + Cnpj + "\n");
            // The key is written unencrypted (-nodes) because only the .pfx, protected by Senha,
            // is returned; the certificate is valid for 365 days.
            Openssl(dir, "req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 365 -config cert.cnf");
            // The export names the SHA1/3DES encryption and SHA1 MAC explicitly rather than
            // leaving them to the installed openssl's defaults.
            Openssl(dir, "pkcs12 -export -out cert.pfx -inkey key.pem -in cert.pem -passout pass:" + Senha + " -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
            return Path.Combine(dir, "cert.pfx");
        }

        private static void Openssl(string dir, string args)
        {
            var info = new ProcessStartInfo("openssl", args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true };
            using (var process = Process.Start(info))
            {
                // Stderr is read to the end before WaitForExit, so a full error pipe cannot stall
                // the process while this thread waits. A nonzero exit throws with the arguments
                // and that output.
                var erro = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new Exception("openssl " + args + ": " + erro);
            }
        }
    }
}
