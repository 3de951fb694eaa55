/*
 * Produces enveloped XML digital signatures: GetSignedXml builds and computes a signature over the
 * referenced element with the certificate's private key, and AssinarXml appends that signature to
 * the document's root element unless a Signature element is already present.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System;

namespace Veltatec.Util.Lib.Util 
{
    public static class XmlSignUtils
    {
        public static SignedXml GetSignedXml(XmlDocument xmlDoc, 
                                             string uriId, 
                                             X509Certificate2 certificado)
        {
            var signedXml = new SignedXml(xmlDoc)
            {
                SigningKey = certificado.PrivateKey
            };

            // The id is used verbatim as the Reference URI, so a fragment needs its leading '#',
            // and an empty string refers to the whole document.
            var reference = new Reference
            {
                Uri = uriId
            };
            // The enveloped transform leaves the signature element out of the digest, so appending
            // it later does not change the digest; C14N then canonicalizes the referenced XML.
            var env = new XmlDsigEnvelopedSignatureTransform();
            reference.AddTransform(env);

            var c14 = new XmlDsigC14NTransform();
            reference.AddTransform(c14);

            signedXml.AddReference(reference);
            
            var keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(certificado));

            signedXml.KeyInfo = keyInfo;

            signedXml.ComputeSignature();

            return signedXml;
        }

        public static XmlDocument AssinarXml(XmlDocument xmlDoc, string id, X509Certificate2 certificado)
        {
            var docXml = xmlDoc;
            // Documents that already contain an element named Signature are returned unchanged;
            // otherwise the passed document itself is changed and the same instance is returned.
            var lists = docXml.GetElementsByTagName("Signature");
            if (lists.Count == 0)
            {
                try
                {
                    var signedXml = GetSignedXml(docXml, id, certificado);
                    docXml.DocumentElement.AppendChild(docXml.ImportNode(signedXml.GetXml(), true));
                }
                catch (CryptographicException ex)
                {
                    throw new Exception("Erro no certificado:\n" + ex.Message);
                }
                catch (Exception ex)
                {
                    throw new Exception("Erro ao assinar o xml:\n" + ex.Message);
                }
            }
            return docXml;
        }
    }
}
