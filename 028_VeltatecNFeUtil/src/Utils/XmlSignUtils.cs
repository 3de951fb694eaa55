using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;

namespace Veltatec.NFe.Util.Utils
{
    /// <summary>
    /// Auxiliar para assinatura de documentos XML para que não fique acoplado ao SDK.
    /// </summary>
    internal static class XmlSignUtils
    {
        /// <summary>
        /// Método para obtenção do XML assinado
        /// </summary>
        /// <param name="xmlDoc">XML a ser assinado.</param>
        /// <param name="uriId">Identificador de referência.</param>
        /// <param name="certificado">Certificado a ser utilizado na assinatura.</param>
        /// <returns>Retorna <see cref="SignedXml"/>.</returns>
        public static SignedXml GetSignedXml(System.Xml.XmlDocument xmlDoc, string uriId, X509Certificate2 certificado)
        {
            var rsaKey = certificado.GetRSAPrivateKey();
            var signedXml = new SignedXml(xmlDoc) { SigningKey = rsaKey };

            var reference = new Reference { Uri = uriId };

            // The enveloped transform leaves the Signature element out of the digest, so appending
            // it afterwards does not change the digest.
            var env = new XmlDsigEnvelopedSignatureTransform();
            reference.AddTransform(env);

            var c14 = new XmlDsigC14NTransform();
            reference.AddTransform(c14);

            // The digest and signature use SHA-1 with RSA; the key must be an RSA private key from
            // the certificate.
            reference.DigestMethod = "http://www.w3.org/2000/09/xmldsig#sha1";
            signedXml.AddReference(reference);

            signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";

            var keyInfo = new KeyInfo();
            // The certificate is embedded in KeyInfo so the receiver can check the signature
            // without another lookup.
            keyInfo.AddClause(new KeyInfoX509Data(certificado));
            signedXml.KeyInfo = keyInfo;

            signedXml.ComputeSignature();

            return signedXml;
        }
    }
}
