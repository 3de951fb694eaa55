/*
 * Signs NF-e XML and reads certificate data back out of signed documents and certificates.
 * GetSignature takes a document, or serializes an object into one, has XmlSignUtils sign the
 * element referenced by "#" + id, and turns the resulting Signature element into the model type
 * without touching the document. AssinarXmlNFe instead takes the Id from the infNFe element and
 * appends the signature into the document itself. GetCertificadoFromXml and GetCnpjFromCertificado
 * recover the signing certificate and an identifier stored in its extensions.
 */
using Veltatec.Base.Utils;
using Veltatec.NFe.Model.Assinatura;
using Veltatec.NFe.Util.Utils;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;

namespace Veltatec.NFe.Common.Utils
{
    public static class AssinaturaUtils
    {
        /// <summary>
        /// Assina o objeto informado
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="certificado"></param>
        /// <returns></returns>
        public static Signature GetSignature (XmlDocument xmlDoc, string id, X509Certificate2 certificado)
        {
            try
            {
                // The throw below is inside the try, so the general catch rewraps it with the
                // "Falha ao assinar xml" prefix.
                if (string.IsNullOrEmpty(id))
                {
                    throw new Exception("Não é possível assinar um objeto sem sua respectiva Id.");
                }

                var xmlSignature = XmlSignUtils.GetSignedXml(xmlDoc, "#" + id, certificado);

                // Only the Signature element from GetXml is deserialized and returned; xmlDoc is
                // not changed.
                return SerializerUtils.XmlDeserialize<Signature>(xmlSignature.GetXml().OuterXml);
            }
            catch (System.Security.Cryptography.CryptographicException cex)
            {
                // CryptographicException is caught before the general handler so certificate and
                // key failures get their own message; both handlers keep the original as the inner
                // exception.
                throw new Exception("Falha no certificado:" + NewLine() + cex.Message, cex);
            }
            catch (Exception ex)
            {
                throw new Exception("Falha ao assinar xml:" + NewLine() + ex.Message, ex);
            }
        }


        /// <summary>
        /// Assina o objeto informado
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="certificado"></param>
        /// <returns></returns>
        public static Signature GetSignature<T> (T obj, string id, X509Certificate2 certificado)
        {
            // The object is serialized into a new document, so id must match an Id attribute in
            // that serialized form.
            var xmlDoc = SerializerUtils.XmlSerialize(obj);
            return GetSignature(xmlDoc, id, certificado);
        }

        private static XmlDocument AssinarXml (XmlDocument xmlDoc, string refUri, X509Certificate2 certificado)
        {
            // The Id is read from the element named by refUri, so infNFe with Id="NFe123" gives
            // the reference "#NFe123".
            var id = XmlUtils.GetAttributeValueByTagName(xmlDoc, refUri, "Id");

            if (string.IsNullOrEmpty(id))
            {
                throw new Exception("Valor da Id de assinatura '" + refUri.Trim() + "' inexiste.");
            }

            return XmlSignUtils.AssinarXml(xmlDoc, "#" + id, certificado);
        }

        public static XmlDocument AssinarXmlNFe (XmlDocument xmlDoc, X509Certificate2 certificado)
        {
            return AssinarXml(xmlDoc, "infNFe", certificado);
        }

        private static XmlDocument LoadXml (string xml) => XmlUtils.LoadXml(xml);

        public static X509Certificate2 GetCertificadoFromXml (XmlDocument xml)
        {
            try
            {
                var nodeList = xml.GetElementsByTagName("X509Certificate");
                if (nodeList.Count > 0)
                {
                    // Only the first X509Certificate element is used.
                    var xc = Convert.FromBase64String(nodeList[0].InnerText);
                    var cert = new X509Certificate2(xc);

                    // A certificate decoded from base64 holds no private key, so a certificate
                    // with the same serial number is looked up through SignUtils.
                    if (cert.PrivateKey == null)
                        cert = SignUtils.FindCertificateBySerialNumber(cert.SerialNumber, false, false);
                    return cert;
                }
                return null;
            }
            catch
            {
                // Any failure, such as invalid base64, gives null instead of an exception.
                return null;
            }
        }

        public static X509Certificate2 GetCertificadoFromXml (string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;
            return GetCertificadoFromXml(LoadXml(xml));
        }

        public static string GetCnpjFromCertificado (this X509Certificate2 certificado)
        {
            var extensions = certificado.Extensions.GetEnumerator();
            while (extensions.MoveNext())
            {
                var current = extensions.Current;
                var formatted = current.Format(true);
                var rows = formatted.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < rows.Length; i++)
                {
                    // Each extension's multi-line formatted text is scanned, and the first row
                    // starting with this prefix ends the search.
                    if (!rows[i].Trim().StartsWith("2.16.76.1.3.3"))
                        continue;
                    var info = rows[i].Substring(rows[i].IndexOf('=') + 1);
                    var values = info.Split(' ');
                    // After the '=', the first two space-separated tokens are skipped and the next
                    // fourteen are read as hex bytes, so the tokens "31 32" become the text "12".
                    byte[] s = new byte[14];
                    for (int j = 0; j < s.Length; j++)
                        s[j] = Convert.ToByte(values[j + 2], 16);

                    var cnpj = Encoding.UTF8.GetString(s);
                    return cnpj;
                }
            }
            // Null when no extension has a matching row.
            return null;
        }

        private static string NewLine (int total = 1) => StringUtils.NewLine(total);
    }
}
