using Veltatec.NFe.Model.Assinatura;
using System;
using System.Security.Cryptography.X509Certificates;
using Veltatec.Base.Utils;
using System.Xml;

namespace Veltatec.NFe.Util.Utils
{
    /// <summary>
    /// Classe utilitária com os métodos relacionados ao assinamento do XML e certificado digital.
    /// </summary>
    public static class AssinaturaUtils
    {
        #region Métodos Públicos

        /// <summary>
        /// Método para serialização do objeto em um XML e retorno da <see cref="Signature"/> do XML.
        /// </summary>
        /// <typeparam name="T">Tipo a ser serializado e assinado.</typeparam>
        /// <param name="obj">Objeto a ser serializado e assinado.</param>
        /// <param name="id">Id do objeto já no formato final dentro do XML.</param>
        /// <param name="certificado">Certificado digital para assinatura.</param>
        /// <returns>Informações e Dados da Assinatura.</returns>
        public static Signature GetSignature<T>(T obj, string id, X509Certificate2 certificado)
        {
            // The XML declaration is requested here so the signed document is built from the same
            // shape the serializer produces for transmission.
            var xmlDoc = SerializerUtils.XmlSerialize(obj, createXmlDeclaration: true);
            return GetSignature(xmlDoc, id, certificado);
        }

        /// <summary>
        /// Método para retorno da <see cref="Signature"/> do XML.
        /// </summary>
        /// <param name="xmlDoc">XML referido.</param>
        /// <param name="id">Id do objeto já no formato final dentro do XML.</param>
        /// <param name="certificado">Certificado digital para assinatura.</param>
        /// <returns>Informações e Dados da Assinatura.</returns>
        public static Signature GetSignature(XmlDocument xmlDoc, string id, X509Certificate2 certificado)
        {
            // Signing needs a reference URI of the form "#Id"; an empty id would make the
            // reference point at nothing, so it is rejected before any certificate work.
            if (string.IsNullOrEmpty(id))
            {
                throw new Exception("Não é possível assinar um objeto sem sua respectiva Id.");
            }

            try
            {
                // Only the Signature element is kept; the document itself is left unchanged, and
                // the element is deserialized into the model type.
                var signedXml = XmlSignUtils.GetSignedXml(xmlDoc, "#" + id, certificado);

                return SerializerUtils.XmlDeserialize<Signature>(signedXml.GetXml().OuterXml);
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                // Certificate problems are caught first so they get their own message; any other
                // failure falls to the general handler below, and both keep the original exception
                // as inner.
                throw new Exception("Falha no certificado:" + StringUtils.NewLine() + ex.Message, ex);
            }
            catch (Exception ex)
            {
                throw new Exception("Falha ao assinar xml:" + StringUtils.NewLine() + ex.Message, ex);
            }
        }

        /// <summary>
        /// Método específico para assinar XML de NFe, caso ainda não possua a TAG Signature.
        /// </summary>
        /// <param name="xmlDoc">XML a ser assinado.</param>
        /// <param name="certificado">Certificado digital para assinatura.</param>
        /// <returns>XML assinado.</returns>
        public static XmlDocument AssinarXmlNFe(XmlDocument xmlDoc, X509Certificate2 certificado)
        {
            // The signed element is always infNFe, so its Id attribute becomes the reference URI.
            var id = XmlUtils.GetAttributeValueByTagName(xmlDoc, "infNFe", "Id");
            if (string.IsNullOrEmpty(id))
            {
                throw new Exception("Valor da Id de assinatura 'infNFe' inexiste.");
            }

            // A document that already has any Signature element, anywhere in it, is returned
            // untouched, so calling this twice never adds a second signature.
            var nodeList = xmlDoc.GetElementsByTagName("Signature");
            if (nodeList.Count == 0)
            {
                try
                {
                    var signedXml = XmlSignUtils.GetSignedXml(xmlDoc, "#" + id, certificado);

                    // The signature is imported into this document and appended as the last child
                    // of the root, which makes it an enveloped signature next to infNFe.
                    xmlDoc.DocumentElement!.AppendChild(xmlDoc.ImportNode(signedXml.GetXml(), true));
                }
                catch (System.Security.Cryptography.CryptographicException ex)
                {
                    throw new Exception("Falha no certificado:" + StringUtils.NewLine() + ex.Message, ex);
                }
                catch (Exception ex)
                {
                    throw new Exception("Falha ao assinar xml:" + StringUtils.NewLine() + ex.Message, ex);
                }
            }

            return xmlDoc;
        }

        /// <summary>
        /// Método para obter o CNPJ presente no certificado digital da A1.
        /// </summary>
        /// <param name="certificado">Certificado a extrair o CNPJ.</param>
        /// <returns>CNPJ obtido na extensão do certificado.</returns>
        public static string? GetCnpjFromCertificado(X509Certificate2 certificado)
        {
            // Every extension is scanned as formatted multi-line text; the first line starting
            // with the OID 2.16.76.1.3.3 ends the search.
            var extensionEnumerator = certificado.Extensions.GetEnumerator();
            while (extensionEnumerator.MoveNext())
            {
                var current = extensionEnumerator.Current;
                var s = current.Format(true);
                var strArray = s.Split(new[]
                {
                    '\n',
                    '\r'
                }, StringSplitOptions.RemoveEmptyEntries);
                for (var index = 0; index < strArray.Length; ++index)
                {
                    if (!strArray[index].Trim().StartsWith("2.16.76.1.3.3"))
                        continue;
                    // The text after '=' is taken as space-separated hex bytes; the first two
                    // tokens are skipped and the next 14 are read as the CNPJ characters.
                    var str1 = strArray[index].Substring(strArray[index].IndexOf('=') + 1);
                    var strArray1 = str1.Split(' ');
                    var bytes = new byte[14];
                    for (var i = 0; i < bytes.Length; i++)
                        bytes[i] = Convert.ToByte(strArray1[i + 2], 16);
                    // The 14 bytes are decoded as UTF-8 text, giving the 14-digit CNPJ string.
                    // Null is returned when no extension carries that OID.
                    return System.Text.Encoding.UTF8.GetString(bytes);
                }
            }

            return null;
        }

        #endregion Métodos Públicos
    }
}
