/*
 * Validates an XML document against an XSD file inside the constructor and reports the outcome
 * through IsValid and a composed XmlSchemaValidationException. Every error-severity message is
 * gathered into one text buffer. When the failing node is an element with a parent, its message
 * also carries the element path from the root, where each step is an element name plus its
 * non-excluded attributes. The schema path segment containing "PL_" is added to the exception
 * message when one is found.
 */
using System.Xml.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System;
using Veltatec.Base.Utils;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Veltatec.NFe.Util.Utils
{
    internal class XmlValidator
    {
        private string PacoteLiberacaoName { get; }

        private string RootName { get; }
        public bool IsValid { get; }
        public XmlSchemaValidationException Exception { get; }

        public XmlValidator(XmlDocument xmlDoc, string xsdFileName, string rootName)
        {
            IsValid = true;
            RootName = rootName;
            // The path is split on backslashes only, and the first segment containing "PL_" is
            // kept; with no match the value is null. For example, "xsd\PL_a\nfe.xsd" yields
            // "PL_a".
            PacoteLiberacaoName = Array.Find(xsdFileName.Split('\\'), x => x.Contains("PL_"));
            // A null document leaves IsValid true and Exception null.
            if (xmlDoc == null) return;

            var falhas = new StringBuilder();

            var schemas = new XmlSchemaSet();

            schemas.XmlResolver = new XmlUrlResolver();
            schemas.Add(null, xsdFileName);

            // The document is reparsed as an XDocument so that the validation callback receives
            // XElement senders, whose parents give the path.
            using (StringReader stringReader = new StringReader(xmlDoc.OuterXml))
            using (var xmlFile = XmlReader.Create(stringReader))
            {
                XDocument doc = XDocument.Load(xmlFile);

                doc.Validate(schemas, (sender, e) =>
                {
                    // Warnings are ignored, so a document with only warnings is still valid.
                    if (e.Severity == XmlSeverityType.Error)
                    {
                        string caminho = string.Empty;
                        try
                        {
                            if (sender is XElement s)
                            {
                                if (s.Parent != null)
                                {
                                    // The names come ordered from the element up through its
                                    // parents, so reversing them gives root-first order, such as
                                    // "NFe/infNFe/ide".
                                    var nomes = GetParentsNames(s).ToList();
                                    nomes.Reverse();
                                    var caminhoStr = new StringBuilder();
                                    foreach (var item in nomes)
                                    {
                                        caminhoStr.AppendFormat("{0}/", item);
                                    }

                                    if (caminhoStr.Length > 0)
                                    {
                                        // Removes the trailing slash left by the loop.
                                        caminhoStr.Remove(caminhoStr.Length - 1, 1);
                                    }

                                    caminho = string.Format("(Caminho: {0} - Valor: '{1}').", caminhoStr.ToString(), s.Value);
                                }
                            }
                        }
                        catch
                        {
                            // If building the path fails, the bare schema message is recorded
                            // instead.
                            caminho = string.Empty;
                        }

                        if (caminho.Length > 0)
                        {
                            falhas.AppendLine(e.Exception.Message + " " + caminho);
                        }
                        else
                        {
                            falhas.AppendLine(e.Exception.Message);
                        }
                    }
                });
            }
            IsValid = falhas.Length == 0;

            if (!IsValid)
            {
                if (string.IsNullOrEmpty(PacoteLiberacaoName))
                {
                    Exception = new XmlSchemaValidationException(string.Format("Falha de validação de schema XML {0}:{1}{2}", rootName, NewLine(), falhas));
                }
                else
                {
                    Exception = new XmlSchemaValidationException(string.Format("Falha de validação de schema XML {0} ({1}):{2}{3}", rootName, PacoteLiberacaoName, NewLine(), falhas));
                }
            }
        }

        private static string NewLine(int total = 1) { return StringUtils.NewLine(total); }

        private static string GetName(XElement el)
        {
            var retorno = new StringBuilder(el.Name.LocalName);

            // xmlns, versao and Id are left out of the name, so an element det with nItem="1"
            // becomes "det nItem[1]".
            var attributes = from attr in el.Attributes()
                             where attr.Name != "xmlns" && attr.Name != "versao" && attr.Name != "Id"
                             select attr;

            foreach (XAttribute item in attributes)
            {
                retorno.AppendFormat(" {0}[{1}]", item.Name.LocalName, item.Value);
            }

            var fim = retorno.ToString();

            return fim;
        }

        private static IEnumerable<string> GetParentsNames(XElement element)
        {
            return EnumerableUtils.FromHierarchy(element, nextItem => nextItem.Parent).Select(el => GetName(el));
        }

        public override string ToString()
        {
            // Falls back to the type name when no root name was given.
            if (string.IsNullOrEmpty(RootName))
            {
                return base.ToString();
            }
            else
            {
                return RootName;
            }
        }
    }
}
