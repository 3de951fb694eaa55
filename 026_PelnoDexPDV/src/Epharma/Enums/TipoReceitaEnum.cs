namespace PelnoDex.PDV.Epharma.Enums
{
    /// <summary>
    /// Kind of prescription of an e-Pharma agreement; the PDV reads no member of it.
    /// </summary>
    public enum TipoReceitaEnum
    {
    }
}
