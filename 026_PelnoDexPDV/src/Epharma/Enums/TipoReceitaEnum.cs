namespace PelnoDex.PDV.Epharma.Enums
{
    /// <summary>
    /// Kind of prescription of an e-Pharma agreement; the PDV reads no member of it. The XML reader
    /// needs a member to read the start-up reply at all: the default, none told.
    /// </summary>
    public enum TipoReceitaEnum
    {
        Nenhum = 0
    }
}
