using System;
using System.Xml;
using System.Xml.Schema;

namespace Veltatec.NFe.Util.Utils
{
    /// <summary>
    /// Classe utilitária para validação de XML.
    /// </summary>
    public static class XmlValidatorUtils
    {
        /// <summary>
        /// Método para validação do XML com a Schema XSD.
        /// </summary>
        /// <param name="xmlDoc">XML a ser validado com o Schema XSD.</param>
        /// <param name="xsdFileName">Arquivo XSD ('schema.xsd') a realizar a validação.</param>
        /// <param name="rootName">Nome da raíz do xml, atributo 'Namespace' da Tag <see cref="System.Xml.Serialization.XmlRootAttribute"/> do XML.</param>
        public static void ValidarXml(XmlDocument xmlDoc, string xsdFileName, string rootName)
        {
            var validacao = new XmlValidator(xmlDoc, xsdFileName, rootName);
            if (!validacao.IsValid)
            {
                // The validator's own exception is thrown when it has one; otherwise a generic
                // schema exception naming the root is thrown.
                throw validacao.Exception ?? new XmlSchemaValidationException($"Falha de validação de schema XML {rootName}.");
            }
        }
    }
}
