namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Printer the cash drawer is wired to.
    /// </summary>
    public enum GavetaDinheiroTipoImpressoraEnum
    {
        Nenhum = 0,
    }
}
