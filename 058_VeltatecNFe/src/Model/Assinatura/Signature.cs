/*
 * Describes an XML digital signature for XmlSerializer. Signature holds SignedInfo, the signature
 * value and KeyInfo. SignedInfo holds the two algorithms and one Reference, and KeyInfo carries
 * one X509 certificate as text. Every type shares the xmldsig namespace kept in Ns.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Veltatec.NFe.Model.Assinatura
{
    /// <summary>
    /// Assinatura XML (xmldsig) que acompanha os documentos assinados.
    /// </summary>
    [XmlRoot(Namespace = Ns, ElementName = "Signature")]
    [XmlType(Namespace = Ns)]
    public class Signature
    {
        public const string Ns = "http://www.w3.org/2000/09/xmldsig#";

        public SignedInfo SignedInfo { get; set; }
        public string SignatureValue { get; set; }
        public KeyInfo KeyInfo { get; set; }
    }

    /// <summary>
    /// Each nested type repeats the Ns namespace, so its child elements are also read and written
    /// in the xmldsig namespace.
    /// </summary>
    [XmlType(Namespace = Signature.Ns)]
    public class SignedInfo
    {
        public AlgorithmItem CanonicalizationMethod { get; set; }
        public AlgorithmItem SignatureMethod { get; set; }
        public Reference Reference { get; set; }
    }

    [XmlType(Namespace = Signature.Ns)]
    public class AlgorithmItem
    {
        [XmlAttribute] public string Algorithm { get; set; }
    }

    [XmlType(Namespace = Signature.Ns)]
    public class Reference
    {
        [XmlAttribute] public string URI { get; set; }
        /// <summary>
        /// Written as one Transforms element that wraps one Transform element per item.
        /// </summary>
        [XmlArrayItem("Transform")] public List<AlgorithmItem> Transforms { get; set; }
        public AlgorithmItem DigestMethod { get; set; }
        public string DigestValue { get; set; }
    }

    [XmlType(Namespace = Signature.Ns)]
    public class KeyInfo
    {
        public X509Data X509Data { get; set; }
    }

    [XmlType(Namespace = Signature.Ns)]
    public class X509Data
    {
        public string X509Certificate { get; set; }
    }
}
