/*
 * Starts a server on port 18543 that lives as long as the fixture, and builds the test certificate
 * by running openssl twice in a new temporary folder. The first run makes a self-signed key and
 * certificate; the second packs them into a PFX, which is then loaded back.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Sefaz;
using Veltatec.NFe.SchemaXML.Utils;

namespace Veltatec.NFe.Tests
{
    /// <summary>
    /// The local SEFAZ stand-in and a certificate made for the tests with openssl (A1, CNPJ in the
    /// ICP-Brasil otherName 2.16.76.1.3.3).
    /// </summary>
    public class SefazFixture : IDisposable
    {
        public const string Cnpj = "00000000000191";

        public SefazServer Servidor { get; } = new SefazServer(18543);
        public X509Certificate2 Certificado { get; } = CriarCertificado();

        public SefazFixture()
        {
            // Schemas unpacked by an earlier run are removed, as the programs do at start.
            XsdUtils.ExcluirXSDs(null);
        }

        private static X509Certificate2 CriarCertificado()
        {
            // A GUID-named folder per run keeps files from earlier runs out of the way.
            var dir = Path.Combine(Path.GetTempPath(), "nfe-cert-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "cert.cnf"),
                "[req]\ndistinguished_name=dn\nx509_extensions=ext\nprompt=no\n[dn]\nCN=EMPRESA TESTE LTDA:" + Cnpj +
                "\n[ext]\nsubjectAltName=otherName:2.16.76.1.3.3;OCTETSTRING:" + Cnpj + "\n");
            // Self-signed RSA 2048 key, left unencrypted by -nodes, valid for 30 days.
            Openssl(dir, "req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 30 -config cert.cnf");
            // The PFX password is teste, and SHA1/3DES are chosen for key, certificate and MAC in
            // place of openssl's defaults.
            Openssl(dir, "pkcs12 -export -out cert.pfx -inkey key.pem -in cert.pem -passout pass:teste -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
            // Exportable lets the private key be exported from the loaded certificate.
            return new X509Certificate2(Path.Combine(dir, "cert.pfx"), "teste", X509KeyStorageFlags.Exportable);
        }

        private static void Openssl(string dir, string args)
        {
            var info = new ProcessStartInfo("openssl", args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true };
            using (var process = Process.Start(info))
            {
                // Standard error is read to the end before WaitForExit, so a full pipe cannot
                // block the child; the text goes into the exception on a nonzero exit.
                var erro = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new Exception("openssl " + args + ": " + erro);
            }
        }

        public void Dispose()
        {
            Servidor.Dispose();
        }
    }
}
