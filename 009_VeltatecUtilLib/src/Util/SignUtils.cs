/*
 * Signs byte data as CMS/PKCS#7 messages and reads them back, and finds, loads and checks the
 * X.509 certificates used for signing. Each SignFile overload reads a PFX file or a data file into
 * bytes, or wraps a single certificate in a collection, and then calls the collection overload,
 * which does the signing. Certificates are looked up in the Personal ("My") store of the current
 * user or of the local machine, or through a Windows selection dialog when no name is given.
 * ValidarExpiracao, HardwareDevice and SetPinPrivateKey check a certificate's expiry, report
 * whether its RSA key is on a hardware device and pass a PIN to that device.
 */
using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Threading;
using Veltatec.Base.Utils;

namespace Veltatec.Util.Lib.Util
{
    public static class SignUtils
    {
        public static byte[] SignFile(X509Certificate2Collection certs, byte[] data)
        {
            try
            {
                // The content is embedded in the output (detached is false), so the encoded
                // message carries the data as well as the signatures.
                var content = new ContentInfo(data);
                var signedCms = new SignedCms(content, false);
                // If the input already is a validly signed CMS message it is decoded into this
                // object, so each new signature is added alongside the existing ones over the same
                // embedded content instead of signing the encoded bytes as fresh content.
                if (VerifySign(data))
                {
                    signedCms.Decode(data);
                }

                var signers = from X509Certificate2 cert in certs
                              select new CmsSigner(cert);
                foreach (var signer in signers)
                {
                    // Each certificate signs separately, and each signer includes its whole chain
                    // in the message, so three certificates give three signer entries.
                    signer.IncludeOption = X509IncludeOption.WholeChain;
                    signedCms.ComputeSignature(signer);
                }
                return signedCms.Encode();
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception whose message holds only the inner
                // message text.
                throw new Exception("Erro ao assinar arquivo.\n " + ex.Message);
            }
        }

        /// <summary>
        /// The PFX or PKCS#12 bytes are opened with the given password, and the resulting
        /// certificate must carry a private key for signing to succeed.
        /// </summary>
        public static byte[] SignFile(string certFile, string certPass, byte[] data)
        {
            using (var fs = new FileStream(certFile, FileMode.Open, FileAccess.Read))
            {
                var bytes = new byte[fs.Length];
                fs.Read(bytes, 0, bytes.Length);
                var cert = new X509Certificate2(bytes, certPass);
                return SignFile(cert, data);
            }
        }

        public static byte[] SignFile(X509Certificate2 cert, byte[] data)
        {
            var certs = new X509Certificate2Collection(cert);
            return SignFile(certs, data);
        }

        public static byte[] SignFile(X509Certificate2 cert, string fileName)
        {
            // Reads the whole file into memory and signs its bytes.
            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                var bytes = new byte[fs.Length];
                fs.Read(bytes, 0, bytes.Length);
                return SignFile(cert, bytes);
            }
        }

        public static byte[] SignFile(string certFile, string certPass, string fileName)
        {
            // Reads the data file first, then loads the certificate file inside the
            // single-certificate overload.
            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                var bytes = new byte[fs.Length];
                fs.Read(bytes, 0, bytes.Length);
                return SignFile(certFile, certPass, bytes);
            }
        }

        public static bool VerifySign(byte[] data)
        {
            try
            {
                var signedCms = new SignedCms();
                // Decoding, the content hash check and CheckSignature(true) must all pass; true
                // checks only the signatures and skips chain validation, and any exception,
                // including for data that is not CMS, gives false.
                signedCms.Decode(data);
                signedCms.CheckHash();
                signedCms.CheckSignature(true);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static byte[] GetSignContent(byte[] data)
        {
            // Decode throws a CryptographicException for bytes that are not a CMS message.
            var signedCms = new SignedCms();
            signedCms.Decode(data);
            return signedCms.ContentInfo.Content;
        }

        public static SignerInfoCollection GetSignerInfos(byte[] data)
        {
            var signedCms = new SignedCms();
            signedCms.Decode(data);
            // One entry per signature, including any added through the co-signing path in
            // SignFile.
            return signedCms.SignerInfos;
        }

        public static X509Certificate2 FindCertificateOnStore(X509Certificate2 certificate, StoreLocation location)
        {
            var store = new X509Store(StoreName.My, location);
            store.Open(OpenFlags.ReadOnly);
            // Matching is an exact, case-sensitive comparison of the Subject strings, and the
            // first match or null is returned.
            var cert = store.Certificates.Cast<X509Certificate2>()
                            .FirstOrDefault(c => c.Subject.Equals(certificate.Subject));
            return cert;
        }

        public static X509Certificate2 FindCertificateOnStore(string subject, StoreLocation location)
        {
            var store = new X509Store(StoreName.My, location);
            store.Open(OpenFlags.ReadOnly);
            var cert = store.Certificates.Cast<X509Certificate2>()
                            .FirstOrDefault(c => c.Subject.Equals(subject));
            return cert;
        }

        public static X509Certificate2 FindCertificateOnStore(int index, StoreLocation location)
        {
            var store = new X509Store(StoreName.My, location);
            store.Open(OpenFlags.ReadOnly);
            // The store collection's indexer throws for an index outside its range.
            var certificate = store.Certificates[index];
            store.Close();
            return certificate;
        }

        public static X509Certificate2Collection CertificateCollection(bool service, bool validOnly = true)
        {
            // service chooses the local machine store; otherwise the current user store is used.
            // OpenExistingOnly makes the open fail when the store does not exist.
            var location = service ? StoreLocation.LocalMachine : StoreLocation.CurrentUser;
            var store = new X509Store(StoreName.My, location);
            store.Open(OpenFlags.OpenExistingOnly);
            var certificates = store.Certificates;
            store.Close();
            // validOnly keeps only certificates whose validity window contains the current time;
            // it checks dates only, not the chain or revocation.
            var certs = validOnly ? new X509Certificate2Collection(certificates.OfType<X509Certificate2>()
                                                                               .Where(
                                                                                   x =>
                                                                                   x.NotAfter >= DateTime.Now &&
                                                                                   x.NotBefore <= DateTime.Now).ToArray())
                          : new X509Certificate2Collection(certificates.OfType<X509Certificate2>().ToArray());

            return certs;
        }

        public static X509Certificate2 FindCertificateBySerialNumber(string serialNumer, bool service, bool validOnly = true)
        {
            try
            {
                var certs = CertificateCollection(service, validOnly);
                // Passing validOnly to Find also requires each match to pass chain validation; any
                // exception gives null, as does an empty result.
                var cert = certs.Find(X509FindType.FindBySerialNumber, serialNumer, validOnly);
                return cert.Count == 0 ? null : cert[0];
            }
            catch
            {
                return null;
            }
        }

        public static X509Certificate2 FindCertificateByName(string name, bool service)
        {
            try
            {
                var certs = CertificateCollection(service, false);
                X509Certificate2Collection cert;
                // An empty or null name shows a single-selection dialog over every certificate in
                // the store, valid or not; cancelling returns an empty collection and so null.
                // Otherwise the name is matched against the subject distinguished name.
                if (string.IsNullOrEmpty(name))
                    cert = X509Certificate2UI.SelectFromCollection(certs, "Certificado(s) Digital(is) disponível(is)", "Selecione o Certificado Digital para uso do aplicativo", X509SelectionFlag.SingleSelection);
                else
                    cert = certs.Find(X509FindType.FindBySubjectDistinguishedName, name, false);

                return cert.Count == 0 ? null : cert[0];
            }
            catch
            {
                return null;
            }
        }

        public static X509Certificate2 FindCertificateByName(bool service)
        {
            // Always shows the selection dialog, for the store chosen by service.
            return FindCertificateByName(string.Empty, service);
        }

        public static X509Certificate2 FindCertificateByName()
        {
            // Shows the selection dialog for the current user's store.
            return FindCertificateByName(false);
        }

        public static X509Certificate2 GetCertificateFromFile(string certFile, string certPass)
        {
            using (var fs = new FileStream(certFile, FileMode.Open, FileAccess.Read))
            {
                var bytes = new byte[fs.Length];
                fs.Read(bytes, 0, bytes.Length);
                // The certificate is loaded from the file's bytes with the given password; a wrong
                // password or a bad file throws.
                return new X509Certificate2(bytes, certPass);
            }
        }

        /// <summary>
        /// Valida o vencimento do certificado digital
        /// </summary>
        /// <param name="certificado">Certificado que será validado</param>
        /// <param name="dataExpiracao">Data de vencimento do certificado</param>
        /// <returns>True(É válido) ou Falso(Inválido)</returns>
        public static bool ValidarExpiracao(X509Certificate2 certificado, out DateTime? dataExpiracao)
        {
            if (certificado == null)
                throw new Exception("Certificado digital não pode ser nulo");

            dataExpiracao = null;
            // The expiry string is in local time in the current culture, so it is parsed back with
            // the current thread's culture.
            var dt = Convert.ToDateTime(certificado.GetExpirationDateString(),
                Thread.CurrentThread.CurrentCulture);
            // An expired certificate sets dataExpiracao to its expiry and returns false; a valid
            // one leaves it null and returns true.
            if (dt <= DateTime.Now)
            {
                dataExpiracao = dt;
            }
            return !dataExpiracao.HasValue;
        }

        public static bool HardwareDevice(this X509Certificate2 certificado)
        {
            // The cast requires the private key to be an RSACryptoServiceProvider and throws for
            // any other key type; a certificate without a private key gives null and so false.
            var privateKey = (RSACryptoServiceProvider)certificado.PrivateKey;
            if (privateKey == null)
                return false;
            return privateKey.CspKeyContainerInfo.HardwareDevice;
        }

        public static void SetPinPrivateKey(this X509Certificate2 certificate, string pinPassword)
        {
            // Nothing happens for a null certificate, an empty PIN or a key that is not on a
            // hardware device.
            if (certificate == null)
                return;
            if (StringUtils.IsEmpty(pinPassword))
                return;
            if (!HardwareDevice(certificate))
                return;
            var securePin = new SecureString();
            foreach (var c in pinPassword.ToCharArray())
                securePin.AppendChar(c);
            var rsa = ((RSACryptoServiceProvider)certificate.PrivateKey);
            // Points at the same provider and key container as the certificate's key, with the PIN
            // as key password, KeyNumber 1 for the exchange key and NoPrompt so the provider shows
            // no PIN prompt.
            var parameters = new CspParameters(rsa.CspKeyContainerInfo.ProviderType,
                                               rsa.CspKeyContainerInfo.ProviderName,
                                               rsa.CspKeyContainerInfo.KeyContainerName,
                                               new CryptoKeySecurity(),
                                               securePin) { KeyNumber = 1, Flags = CspProviderFlags.NoPrompt };
            var rsaNew = new RSACryptoServiceProvider(parameters) { PersistKeyInCsp = true };
            // Creating the provider and exporting then re-importing its own public parameters
            // makes it open the container with the supplied PIN; the result is not returned.
            rsaNew.ImportParameters(rsaNew.ExportParameters(false));
        }

    }
}
