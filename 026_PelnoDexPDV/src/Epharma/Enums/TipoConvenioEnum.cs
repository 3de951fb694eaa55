namespace PelnoDex.PDV.Epharma.Enums
{
    /// <summary>
    /// Kind of agreement in the e-Pharma start-up reply; the PDV reads no member of it.
    /// </summary>
    public enum TipoConvenioEnum
    {
    }
}
