namespace PelnoDex.PDV.Epharma.Enums
{
    /// <summary>
    /// Kind of agreement in the e-Pharma start-up reply; the PDV reads no member of it. The XML
    /// reader needs a member to read the reply at all: "0000", the industry agreements that
    /// independent pharmacies take part in (see Autorizador.TipoConvenio).
    /// </summary>
    public enum TipoConvenioEnum
    {
        [System.Xml.Serialization.XmlEnum("0000")]
        Industria = 0
    }
}
