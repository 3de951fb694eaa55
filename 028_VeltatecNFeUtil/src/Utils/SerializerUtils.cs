using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Veltatec.Base.Utils;

namespace Veltatec.NFe.Util.Utils
{
    /// <summary>
    /// Utilitários para serialização e desserialização de XML da NF-e.
    /// </summary>
    public static class SerializerUtils
    {
        #region Métodos Públicos

        /// <summary>
        /// Serializa o objeto informado para retornar um XML.
        /// </summary>
        /// <typeparam name="T">Tipo do objeto fortemente tipado referente a serialização.</typeparam>
        /// <param name="obj">Objeto para ser serializado.</param>
        /// <param name="addDefaultNamespacesInTheTagNFe">Informar Namespaces padrões de criação da Versão 4.0. Não é recomendado utilizar, usado apenas para casos específicos.</param>
        /// <param name="createXmlDeclaration">Informa para inserir o XmlDeclaration ou não. Manter true caso não apresente problemas na validação do XML.</param>
        /// <returns><see cref="XmlDocument"/></returns>
        public static XmlDocument XmlSerialize<T>(T obj, bool addDefaultNamespacesInTheTagNFe = false, bool createXmlDeclaration = true)
        {
            XmlDocument result;

            try
            {
                var ser = new XmlSerializer(typeof(T));

                string xmlString;
                XElement xd;

                // Removendo atributos automaticos da serialização
                using (var stream = new MemoryStream())
                {
                    // Serialization writes UTF-8 to the stream, so the reader is rewound to the
                    // start and reads it with the same encoding.
                    using (var stmReader = new StreamReader(stream, Encoding.UTF8))
                    {
                        ser.Serialize(stream, obj);
                        stream.Position = 0;
                        xd = XElement.Load(stmReader);
                        // This removes the xsi and xsd namespace declarations that XmlSerializer
                        // adds on the root, so they do not end up in the document.
                        xd.Attributes().Where(x => x.Name.LocalName.Equals("xsd") || x.Name.LocalName.Equals("xsi")).Remove();
                    }
                }

                // Formatting is disabled so no whitespace is added; added whitespace would change
                // the signed content.
                xmlString = xd.ToString(SaveOptions.DisableFormatting);

                var xmlDoc = XmlUtils.LoadXml(xmlString);

                // Verificar se o XML possui Root com filhos, se sim replica o namespace da Tag Root no primeiro elemento NFe encontrado.
                if (addDefaultNamespacesInTheTagNFe && xmlDoc.DocumentElement?.ChildNodes.Count > 0)
                {
                    // Only the first direct child named NFe gets the root namespace. Nothing
                    // happens when the root has no xmlns.
                    var xmlns = xmlDoc.DocumentElement.GetAttribute("xmlns");
                    if (!string.IsNullOrEmpty(xmlns))
                    {
                        foreach (var i in xmlDoc.DocumentElement.ChildNodes)
                        {
                            var xmlElement = (XmlElement)i;
                            if (xmlElement.Name == "NFe")
                            {
                                xmlElement.SetAttribute("xmlns", xmlns);
                                break;
                            }
                        }
                    }
                }

                result = createXmlDeclaration ? XmlUtils.CreateXmlDeclaration(xmlDoc, "1.0", "utf-8") : xmlDoc;
            }
            catch (Exception ex)
            {
                throw new Exception($"Falha ao serializar XML referente a {typeof(T).Name}:" + StringUtils.NewLine() + ExceptionUtils.GetMessages(ex), ex);
            }

            return result;
        }

        /// <summary>
        /// Desserializa um XML para um objeto fortemente tipado passado por parâmetro.
        /// </summary>
        /// <typeparam name="T">Tipo do objeto fortemente tipado referente a desserialização.</typeparam>
        /// <param name="data">XML em formato <see cref="string"/>.</param>
        /// <returns>Objeto fortemente tipado desserializado.</returns>
        public static T XmlDeserialize<T>(string data)
        {
            try
            {
                var ser = new XmlSerializer(typeof(T));
                using (var stringReader = new StringReader(data))
                {
                    // The reader is disposed when the method returns; any failure is rewrapped
                    // with the target type name.
                    return (T)ser.Deserialize(stringReader);
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Falha ao desserializar XML referente a {typeof(T).Name}:" + StringUtils.NewLine() + ExceptionUtils.GetMessages(ex), ex);
            }
        }

        #endregion Métodos Públicos
    }
}
