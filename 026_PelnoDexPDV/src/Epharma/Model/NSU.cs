/*
 * Wraps a 12-character zero-padded value written as element text; for example, "987" becomes
 * "000000000987".
 */
using System.Xml.Serialization;

namespace PelnoDex.PDV.Epharma.Model;

public class NSU
{
    private string nsuHost;
    [XmlText]
    public string? NSUHost
    {
        get => nsuHost;
        set => nsuHost = (value ?? "").PadLeft(12, '0');
    }

}
