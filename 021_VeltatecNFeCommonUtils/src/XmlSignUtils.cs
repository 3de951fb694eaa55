/*
 * Builds enveloped XML-DSig signatures with the .NET SignedXml API. GetSignedXml signs the element
 * whose Id matches the "#id" URI using the certificate's private key. AssinarXml embeds that
 * signature into the document unless the document already contains one.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace Veltatec.NFe.Common.Utils
{
    public static class XmlSignUtils
    {
        public static SignedXml GetSignedXml(XmlDocument xmlDoc, string uriId, X509Certificate2 certificado)
        {
            var signedXml = new SignedXml(xmlDoc) { SigningKey = certificado.PrivateKey };
            var reference = new Reference { Uri = uriId };
            // The enveloped transform leaves the Signature element out of the digest, so appending
            // it later does not break the signature; C14N canonicalization is then applied to what
            // remains.
            var env = new XmlDsigEnvelopedSignatureTransform();
            reference.AddTransform(env);
            var c14 = new XmlDsigC14NTransform();
            reference.AddTransform(c14);
            // NF-e signatures are RSA-SHA1 with a SHA-1 digest; set here since newer frameworks default to SHA-256.
            reference.DigestMethod = SignedXml.XmlDsigSHA1Url;
            signedXml.AddReference(reference);
            signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA1Url;
            var keyInfo = new KeyInfo();
            // The certificate goes into KeyInfo so anyone reading the signed XML,
            // GetCertificadoFromXml included, can get it from the X509Certificate element.
            keyInfo.AddClause(new KeyInfoX509Data(certificado));
            signedXml.KeyInfo = keyInfo;
            signedXml.ComputeSignature();
            return signedXml;
        }

        public static XmlDocument AssinarXml(XmlDocument xmlDoc, string id, X509Certificate2 certificado)
        {
            var nl = xmlDoc.GetElementsByTagName("Signature");

            // If a Signature element exists anywhere in the document, the document is returned
            // unchanged.
            if (nl.Count == 0)
            {
                try
                {
                    var signedXml = GetSignedXml(xmlDoc, id, certificado);
                    // ImportNode is needed because the element from GetXml belongs to another
                    // document; the signature becomes the root's last child.
                    xmlDoc.DocumentElement.AppendChild(xmlDoc.ImportNode(signedXml.GetXml(), true));
                }
                catch (System.Security.Cryptography.CryptographicException cex)
                {
                    throw new Exception("Erro no certificado:\n" + cex.Message);
                }
                catch (System.Exception ex)
                {
                    throw new Exception("Erro ao assinar o xml:\n" + ex.Message);
                }
            }
            return xmlDoc;
        }
    }
}
